using System.ComponentModel;
using System.Globalization;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms {
	/// <summary>
	/// This class represents control margins and provides a type converter to the properties window.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Margins : DravoTec.WebForms.Internal.IPersistable {
		/// <summary>
		/// Each setter stores its value and then asks the chart for a repaint. The flags differ by
		/// side: left checks the legend, top checks the title, right skips the X fit and bottom
		/// skips the Y fit.
		/// </summary>
		IAmbient m_ambient;
		int m_iLeft;
		int m_iTop;
		int m_iRight;
		int m_iBottom;

		public Margins(IAmbient ambient) {
			m_ambient = ambient;
		}

		/// <summary>
		/// The same calls both load and save. A default of 0 means margins left at zero count as
		/// defaults.
		/// </summary>
		void DravoTec.WebForms.Internal.IPersistable.Serialize(bool save, DravoTec.WebForms.Internal.IPersistBase pb) {
			pb.Serialize("Left", ref this.m_iLeft, 0);
			pb.Serialize("Top", ref this.m_iTop, 0);
			pb.Serialize("Right", ref this.m_iRight, 0);
			pb.Serialize("Bottom", ref this.m_iBottom, 0);
		}

		/// <summary>
		/// All four margins at zero means automatic margins. ToString shows this as "Auto".
		/// </summary>
		internal bool Auto {
			get { return this.m_iLeft == 0 && this.m_iTop == 0 && this.m_iRight == 0 && this.m_iBottom == 0; }
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString() {
			if (Auto) {
				return "Auto";
			} else {
				return string.Format(CultureInfo.InvariantCulture, "Left={0},Top={1},Right={2},Bottom={3}", this.m_iLeft, this.m_iTop, this.m_iRight, this.Bottom);
			}
		}

		/// <summary>
		/// Gets or sets the left margin.
		/// </summary>
		[DefaultValue(0), NotifyParentProperty(true), EldevexDescriptionAttribute("Margins.Left")]
		public int Left {
			get {
				return this.m_iLeft;
			}
			set {
				m_iLeft = value;
				m_ambient.Repaint(RepaintFlags.NotFit | RepaintFlags.NoTitleRecalc | RepaintFlags.ChkLegend);
			}
		}
		/// <summary>
		/// Gets or sets the right margin.
		/// </summary>
		[DefaultValue(0), NotifyParentProperty(true), EldevexDescriptionAttribute("Margins.Right")]
		public int Right {
			get {
				return this.m_iRight;
			}
			set {
				m_iRight = value;
				m_ambient.Repaint(RepaintFlags.NotFit | RepaintFlags.NoTitleRecalc | RepaintFlags.NoFitX);
			}
		}
		/// <summary>
		/// Gets or sets the top margin.
		/// </summary>
		[DefaultValue(0), NotifyParentProperty(true), EldevexDescriptionAttribute("Margins.Top")]
		public int Top {
			get {
				return this.m_iTop;
			}
			set {
				m_iTop = value;
				m_ambient.Repaint(RepaintFlags.NotFit | RepaintFlags.NoTitleRecalc | RepaintFlags.ChkTitle);
			}
		}
		/// <summary>
		/// Gets or sets the bottom margin.
		/// </summary>
		[DefaultValue(0), NotifyParentProperty(true), EldevexDescriptionAttribute("Margins.Bottom")]
		public int Bottom {
			get {
				return this.m_iBottom;
			}
			set {
				m_iBottom = value;
				m_ambient.Repaint(RepaintFlags.NotFit | RepaintFlags.NoTitleRecalc | RepaintFlags.NoFitY);
			}
		}


		/// <summary>
		/// Zeroes all four margins and then repaints once, with the union of the four setters'
		/// flags, instead of repainting four times.
		/// </summary>
		public void Reset() {
			this.m_iLeft = this.m_iRight = this.m_iTop = this.m_iBottom = 0;
			m_ambient.Repaint(RepaintFlags.NotFit | RepaintFlags.NoTitleRecalc | RepaintFlags.ChkLegend | RepaintFlags.ChkTitle | RepaintFlags.NoFitX | RepaintFlags.NoFitY);
		}
	}
}
