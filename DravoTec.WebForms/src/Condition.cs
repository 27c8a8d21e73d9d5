/*
 * Tests a value against a range from From to To, where each end can be open or closed, with an
 * optional inversion and an Active switch, applied to the X, Y or YFrom data of a series point.
 * Every property setter asks the owner, if there is one, to reinitialize. Serialize reads or
 * writes every field against the same defaults as the field initializers.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Dhtml;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace DravoTec.WebForms
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Condition : MarshalByRefObject, DravoTec.WebForms.Internal.IPersistable
	{
		/// <summary>
		/// The defaults span minus to plus infinity with closed ends, so a new condition matches
		/// any value except NaN.
		/// </summary>
		double flo = double.NegativeInfinity;
		double fhi = double.PositiveInfinity; 
		bool fopenl;
		bool fopenh;
		bool finverse;
		bool factive = true;
		DataElement operand = DataElement.YValue;
		internal IAmbientAware owner;

		public Condition()
			: this(double.NegativeInfinity, double.PositiveInfinity)
		{
		}

		internal Condition( double iLo,double iHi )
		{
			flo = iLo;
			fhi = iHi;
			factive = true;
			operand = DataElement.YValue;
		}

		internal Condition( IAmbientAware owner )
			: this()
		{
			this.owner = owner;
		}

		/// <summary>
		/// The same calls serve both directions, because each field is passed by ref to p.
		/// </summary>
		void IPersistable.Serialize(bool fWrite, DravoTec.WebForms.Internal.IPersistBase p)
		{
			p.Serialize("From", ref flo, double.NegativeInfinity);
			p.Serialize("To", ref fhi, double.PositiveInfinity);
			p.Serialize("FromOpen", ref fopenl, false);
			p.Serialize("ToOpen", ref fopenh, false);
			p.Serialize("Inverse", ref finverse, false);
			p.Serialize("Active", ref factive, true);
			operand = (DataElement)p.Serialize("DataElement", (Enum)operand, (Enum)DataElement.YValue);
		}

		public override string ToString()
		{
			return "Condition";
		}

		#region Public properties

		[
		EldevexDescription("Condition.From"),
		DefaultValue(double.NegativeInfinity),
		NotifyParentProperty(true)
		]
		public double From
		{
			get { return flo; }
			set { flo = value; DoChartLayout(); }
		}

		[
		EldevexDescription("Condition.FromOpen"),
		DefaultValue(false),
		NotifyParentProperty(true)
		]
		public bool FromOpen
		{
			get { return fopenl; }
			set { fopenl = value; DoChartLayout(); }
		}

		[
		EldevexDescription("Condition.To"),
		DefaultValue(double.PositiveInfinity),
		NotifyParentProperty(true)
		]
		public double To
		{
			get { return fhi; }
			set { fhi = value; DoChartLayout(); }
		}

		[
		EldevexDescription("Condition.ToOpen"),
		DefaultValue(false),
		NotifyParentProperty(true)
		]
		public bool ToOpen
		{
			get { return fopenh; }
			set { fopenh = value; DoChartLayout(); }
		}

		[
		EldevexDescription("Condition.Inverse"),
		DefaultValue(false),
		NotifyParentProperty(true)
		]
		public bool Inverse
		{
			get { return finverse; }
			set { finverse = value; DoChartLayout(); }
		}

		[
		EldevexDescription("Condition.Active"),
		DefaultValue(true),
		NotifyParentProperty(true)
		]
		public bool Active
		{
			get { return factive; }
			set { factive = value; DoChartLayout(); }
		}

		[
		EldevexDescription("Condition.DataElement"),
		DefaultValue(DataElement.YValue),
		NotifyParentProperty(true)
		]
		public DataElement DataElement
		{
			get { return this.operand; }
			set { operand = value; DoChartLayout(); }
		}
		#endregion

		public bool Evaluate(double value)
		{
			// With From 0, To 10 and FromOpen set, 0 fails and both 5 and 10 pass. With Inverse
			// set, the test matches values outside the range instead. NaN fails every comparison,
			// so it gives false normally and true when inverted.
			bool aboveLow = this.fopenl ? value > flo : value >= flo;
			bool belowHigh = this.fopenh ? value < fhi : value <= fhi;
			if (finverse)
				return !aboveLow || !belowHigh;
			return aboveLow && belowHigh;
		}

		/// <summary>
		/// Without an owner, setting a property only stores the value.
		/// </summary>
		void DoChartLayout()
		{
			if (owner != null)
				owner.Initialize();
		}

		internal bool EvaluateData( IData d,int series,int point )
		{
			IDataArray ya;
			double v=double.NaN;
			DataElement de = this.operand;
			// An inactive condition matches nothing.
			if (!factive)
				return false;
			switch (de)
			{
				case DataElement.YValue:
					ya = d.Y;
					break;
				case DataElement.XValue:
					ya = d.X;
					// When the X array has no data, the 1-based point position stands in as the
					// value; for example, point 4 is tested as 5.
					v = (point+1);
					break;
				// Every data element other than YValue and XValue reads the YFrom array.
				default:
					ya = d.YFrom;
					break;
			}
			if (ya.HasData)
				v = ya[series,point];
			else if (double.IsNaN(v))
				return false;
			return Evaluate( v );
		}
	}
}
