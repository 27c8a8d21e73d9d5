using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms {
	/// <summary>
	/// DravoTec.WebForms.Axis holds a common set of properties for DravoTec.WebForms.AxisX and DravoTec.WebForms.AxisY axes.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IUIObject, IScrollBarContainer, IRequiresAmbient, IRequiresIndex, IDisposable {
		// NOTE: All property descriptions are inside resources.
		//

		/// <summary>
		/// Gets or Sets the maximum value of this axis.
		/// </summary>
		[EldevexDescription("Axis.Max")]
		[TypeConverter(typeof(MinMaxConverter))]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		public double Max
		{
			get
			{
				return this.maxValue;
			}
			set
			{
				// A value that fails IsValidValue is not stored as given: the max goes back to its
				// unset sentinel and auto-scaling is turned back on.
				if(IsValidValue(value))
				{
					this.maxValue = value;
					// Setting a real maximum turns auto-scaling off, so ShouldSerializeMax will
					// then persist it.
					this.styles &= ~AxisStyles.AutoScale;
				}
				else
				{
					// Lowest double used as the unset sentinel for the max; ResetScale and
					// ShouldSerializeMax compare against this same literal.
					this.maxValue = -1.79769313486231E+308;
					this.styles |= AxisStyles.AutoScale;
				}

				// In design mode an extra repaint is requested before the usual layout repaint.
				if(Ambient != null && Ambient.DesignMode)
				{
					Repaint((RepaintFlags)0x800000);
				}

				this.RequestLayoutRepaint();
			}
		}

		/// <summary>
		/// Gets or Sets if this axis is visible or hidden.
		/// </summary>
		[DefaultValue(true)]
		[EldevexDescriptionAttribute("Axis.Visible")]
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get
			{
				// Visibility is stored inverted, as the Hide style bit.
				return (this.styles & AxisStyles.Hide) == 0;
			}
			set
			{
				this.SetStyle(AxisStyles.Hide, ! value);
				Repaint(this.repaintFlags | (RepaintFlags)0x20);
			}
		}

		/// <summary>
		/// Get a DravoTec.WebForms.ValueFormat object, which can be modified to change the way values are formatted.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		[EldevexDescription("Axis.LabelsFormat")]
		public ValueFormat LabelsFormat
		{
			get
			{
				return this.valueFormat;
			}
		}
		/// <summary>
		/// Gets or Sets the axis title object.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter))
		]
		[EldevexDescription("Axis.Title")]
		public Title Title
		{
			get
			{
				// The title is created lazily on first read, so reading Title has side effects.
				if(this.title == null)
				{
					this.title = new Title();

					// Without an ambient, the new title gets no dock, ambient or owner.
					if(Ambient != null)
					{
						this.ApplyTitleDock(Ambient.ScaleInfo);
						AmbientUtils.SetAmbient(this.title, Ambient);
						this.title.Owner = this;
						Repaint((RepaintFlags)0x10 | this.repaintFlags);
					}
				}

				return title;
			}
			set
			{
				this.title = value;
				Repaint((RepaintFlags)0x20);
			}
		}

		/// <summary>
		/// If true, the DravoTec.WebForms auto-scaler will adjust the maximum and minimum scale for this axis to include zero 
		/// if possible.
		/// </summary>
		[DefaultValue(true)]
		[EldevexDescription("Axis.ForceZero")]
		[NotifyParentProperty(true)]
		public bool ForceZero
		{
			get
			{
				return this.HasStyle(AxisStyles.ForceZero);
			}
			set
			{
				this.SetStyle(AxisStyles.ForceZero, value);
			}
		}

		/// <summary>
		/// Gets or Sets the position (placement) of the axis. Can be near, far of center.
		/// </summary>
		[EldevexDescription("Axis.Position")]
		[NotifyParentProperty(true)]
		public AxisPosition Position
		{
			get
			{
				return this.axisPosition;
			}

			set
			{
				this.axisPosition = value;

				Repaint((RepaintFlags)0x2F);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int DistanceToPixel(double distance)
		{
			// The 0.5 rounds to the nearest pixel for non-negative results, e.g. 2.4 units at 10
			// px per unit gives 24, while 2.46 gives 25.
			return (int) (this.ToLog(distance) * this.calculatedPixelsPerUnitValue + 0.5);
		}
		public int ValueToPixel(double value)
		{
			// Requires Ambient to be set, since its ScaleInfo is read.
			return this.ValueToPixel(Ambient.ScaleInfo, value);
		}

		public double PixelToValue(int pixel)
		{
			return this.PixelToValue(Ambient.ScaleInfo, pixel);
		}

		public void ResetScale()
		{
			// Min and max are set to opposite extremes to mark the range as unset, so AdjustScale
			// and the ShouldSerialize methods can tell it is undefined.
			this.minValue = double.MaxValue;
			this.maxValue = -1.79769313486231E+308;
			this.styles |= AxisStyles.AutoScale;
			Repaint((RepaintFlags)0x20 | this.repaintFlags);
		}

		public void AdjustScale()
		{
			this.styles |= AxisStyles.AutoScale;

			// With no range set yet there is nothing to adjust; auto-scaling stays on.
			if(this.minValue == double.MaxValue)
			{
				return;
			}

			// The range is put in ascending order for the sections and the label formatter, then
			// swapped back so a reversed range keeps its orientation.
			bool swapped = this.minValue > this.maxValue;

			if(swapped)
			{
				DrawingHelper.SwapDoubles(ref this.minValue, ref this.maxValue);
			}

			this.UpdateSections(Ambient.ScaleInfo);
			this.labelFormatter.AdjustRange(ref this.minValue, ref this.maxValue);

			if(swapped)
			{
				DrawingHelper.SwapDoubles(ref this.minValue, ref this.maxValue);
			}

			Repaint(this.repaintFlags | (RepaintFlags)0x20);
		}

		protected internal virtual AxisFlags Flags
		{
			get
			{
				return 0;
			}
		}
		protected internal virtual int GetDistance(int xyDist, int point)
		{
			return xyDist;
		}
		protected internal virtual AttributesBase ApplyAttributes(AttributesBase attributes)
		{
			return null;
		}
		
		/// <summary>
		/// This method returns a boolean value indicating that the <see cref="Min"/> property should be serialized.
		/// </summary>
		/// <returns>
		/// <b>true</b> if and only if the axis if not being auto scaled and has a value that is not "undefined"
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMin()
		{
			// Min is persisted only when it was set explicitly and is not the unset sentinel.
			return ((this.styles & AxisStyles.AutoScale) == 0) && this.minValue != double.MaxValue;
		}
		/// <summary>
		/// This method returns a boolean value indicating that the <see cref="Max"/> property should be serialized.
		/// </summary>
		/// <returns>
		/// <b>true</b> if and only if the axis if not being auto scaled and has a value that is not "undefined"
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMax()
		{
			return ((this.styles & AxisStyles.AutoScale) == 0) && this.maxValue != -1.79769313486231E+308;
		}
		/// <summary>
		/// This method returns a boolean value indicating that the <see cref="Position"/> property should be serialized.
		/// </summary>
		/// <returns>
		/// <b>true</b> if and only if there are differences between this element and its defaults.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePosition()
		{
			// Persisted only when the position differs from the default: the first axis defaults
			// to Near, others to a non-Near position.
			return this.IsFirstAxis() == !(this.axisPosition == AxisPosition.Near);
		}

		private enum AxisStateKind : int
		{
			Unset = 0,
			Minimal = 1,
			Partial = 2,
			Full = 3,
			Extended = 4,
		}
	}
}
