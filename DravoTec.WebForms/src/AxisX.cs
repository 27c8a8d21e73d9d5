using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Web;
using System.Web.UI;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// DravoTec.WebForms.AxisX is the object used, in the case of 2 or 3-dimensional cross graphs, to configure the X (horizontal) axis.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AxisX : Axis
	{
		public AxisX() : this(false)
		{
		}

		internal AxisX(bool isMain) : base(false, isMain)
		{
		}

		public override string ToString()
		{
			// Index 0 is the main axis and index 1 the secondary; later axes are numbered from
			// one, e.g. index 2 shows "X Axis #3".
			if (Index == 0)
				return "Main X Axis";

			if (Index == 1)
				return "Secondary X Axis";

			return string.Format(CultureInfo.InvariantCulture, "X Axis #{0}", Index + 1);
		}
	}

	/// <summary>
	/// DravoTec.WebForms.AxisY is the object used, in the case of 2 and 3-dimensional cross graphs, to configure the Y (vertical)
	/// axis.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AxisY : Axis
	{
		private Pane pane;
		internal AxisY(bool isMain) : base(true, isMain)
		{
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		public AxisY() : this(false)
		{
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		public AxisY(int index) : this(false)
		{
			((IRequiresIndex)this).SetIndex(index);
		}

		/// <summary>
		/// Returns null until the owning collection calls SetPane.
		/// </summary>
		internal override Pane GetPane()
		{
			return this.pane;
		}

		public override string ToString()
		{
			// Names follow the same numbering as AxisX.ToString.
			if (Index == 0)
				return "Main Y Axis";

			if (Index == 1)
				return "Secondary Y Axis";

			return string.Format(CultureInfo.InvariantCulture, "Y Axis #{0}", Index + 1);
		}

		/// <summary>
		/// Gets the axis pane
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Pane Pane
		{
			get
			{
				return this.pane;
			}
		}

		internal void SetPane(Pane pane)
		{
			this.pane = pane;
		}
	}
}
