using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms 
	{
	/// <summary>
	/// Attributes of any chart like element that can contain points and draw lines among them.
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))] 
	public sealed class LineAttributes
		{
		/// <summary>
		/// Creates an instance of LineAttributes.
		/// </summary>
		/// <param name="point">The PointAttributes object from which this class will read and write attributes from.</param>
		internal LineAttributes(PointAttributes point)
			{
			this.point = point;
			}

		/// <summary>
		/// Not owned by this object; every property reads from and writes to this point, so several
		/// wrappers over one point share one set of values.
		/// </summary>
		private PointAttributes point;

		/// <summary>
		/// Converts this instance in a string.
		/// </summary>
		/// <returns>The string representation of this object.</returns>
		public override string ToString()
			{
			return "Line (Between Markers)";
			}

		/// <summary>
		/// With useFallbackAttributes false, null means the point has no value of its own; the
		/// ShouldSerialize methods rely on this.
		/// </summary>
		private object GetAttribute(AttributeCode attribute, bool useFallbackAttributes)
			{
			return this.point.GetAttribute(attribute, useFallbackAttributes);
			}

		private void SetAttribute(AttributeCode attribute, object value)
			{
			this.point.SetAttribute(attribute, value);
			}

		private void Repaint(RepaintFlags flags)
			{
			this.point.Repaint(flags);
			}

		#region LineProperties

		[NotifyParentPropertyAttribute(true)] 
		/// <summary>
		/// Gets or sets the line width.
		/// </summary>
		public short Width
			{
			// The getters pass true so a point without its own value shows the inherited one; the
			// cast assumes the result is never null.
			get { return (short)GetAttribute(AttributeCode.Line_Width, true); }
			set { SetAttribute(AttributeCode.Line_Width, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); }
			}

		[NotifyParentPropertyAttribute(true)] 
		/// <summary>
		/// Gets or sets the line style.
		/// </summary>
		public DashStyle Style
			{
			get { return (DashStyle)GetAttribute(AttributeCode.Line_Style, true); }
			set { SetAttribute(AttributeCode.Line_Style, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); }
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		[Browsable(false)] 
		/// <summary>
		/// Gets or sets the start cap style.
		/// </summary>
		public LineCap StartCap
			{
			get { return (LineCap)GetAttribute(AttributeCode.Line_StartCap, true); }
			set { SetAttribute(AttributeCode.Line_StartCap, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); }
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		[Browsable(false)] 
		/// <summary>
		/// Gets or sets the end cap style.
		/// </summary>
		public LineCap EndCap
			{
			get { return (LineCap)GetAttribute(AttributeCode.Line_EndCap, true); }
			set { SetAttribute(AttributeCode.Line_EndCap, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); }
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Returns whether the Width property has changed from its default value.
		/// </summary>
		public bool ShouldSerializeWidth()
			{
			// The global attributes hold the defaults, so a value counts as changed only when it
			// differs from the built-in default of 2.
			if (this.point is GlobalAttributes)
				{
				return Width != 2;
				}
			// A point keeps a width for serialization only when it has one of its own, even if
			// that width equals the inherited one.
			return GetAttribute(AttributeCode.Line_Width, false) != null;
			}


		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Returns whether the Style property has changed from its default value.
		/// </summary>
		public bool ShouldSerializeStyle()
			{
			if (this.point is GlobalAttributes)
				{
				// Solid is the built-in default for the global attributes.
				return Style != DashStyle.Solid;
				}
			return GetAttribute(AttributeCode.Line_Style, false) != null;
			}
		#endregion
		}
	}
