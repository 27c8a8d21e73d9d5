using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms 
	{
	/// <summary>
	/// Attributes of the border drawn where the element is a marker like element.
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))] 
	public sealed class BorderAttributes
		{
		/// <summary>
		/// Creates an instance of BorderAttributes.
		/// </summary>
		/// <param name="point">The PointAttributes object from which this class will read and write attributes from.</param>
		internal BorderAttributes(PointAttributes point)
			{
			this.point = point;
			}

		private PointAttributes point;

		/// <summary>
		/// Converts this instance in a string.
		/// </summary>
		/// <returns>The string representation of this object.</returns>
		public override string ToString()
			{
			return "Border (Markers)";
			}

		private object GetAttribute(AttributeCode attribute, bool useFallbackAttributes)
			{
			return this.point.GetAttribute(attribute, useFallbackAttributes);
			}

		private void SetAttribute(AttributeCode attribute, object value)
			{
			this.point.SetAttribute(attribute, value);
			}

		private void RemoveAttribute(AttributeCode attribute)
			{
			this.point.RemoveAttribute(attribute);
			}

		private void Repaint(RepaintFlags flags)
			{
			this.point.Repaint(flags);
			}

		#region Properties
		[NotifyParentPropertyAttribute(true)] 
		/// <summary>
		/// Gets or sets a value indicating whether to draw or not a border for this element.
		/// </summary>
		public bool Visible
			{
			get { return (bool)GetAttribute(AttributeCode.Border_Visible, true); }
			set { SetAttribute(AttributeCode.Border_Visible, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); }
			}

		[NotifyParentPropertyAttribute(true)] 
		/// <summary>
		/// Gets or sets the border rendering effect.
		/// </summary>
		public BorderEffect Effect
			{
			get { return (BorderEffect)GetAttribute(AttributeCode.Border_Effect, true); }
			set { SetAttribute(AttributeCode.Border_Effect, value); 
				// Only the effect also asks for the axes to be redrawn, besides the recalculation
				// that every other property requests.
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RedrawAxes | RepaintFlags.RecalcAxes); }
			}

		[NotifyParentPropertyAttribute(true)] 
		/// <summary>
		/// Gets or sets the border color.
		/// </summary>
		public Color Color
			{
			get { return (Color)GetAttribute(AttributeCode.Border_Color, true); }
			set 
				{ 
				// Reading without fallback means only an effect set on this point is forced to
				// None; an inherited effect stays as it is.
				if (GetAttribute(AttributeCode.Border_Effect, false) != null && (BorderEffect)GetAttribute(AttributeCode.Border_Effect, false) != BorderEffect.None)
					{
					// The effect is cleared before the colour is stored so that an explicit colour
					// is drawn as given rather than through a border effect.
					SetAttribute(AttributeCode.Border_Effect, BorderEffect.None); 
					}
				// The repaint comes after both writes so that a single redraw shows the new effect
				// and colour together.
				SetAttribute(AttributeCode.Border_Color, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); 
				}
			}

		[NotifyParentPropertyAttribute(true)] 
		/// <summary>
		/// Gets or sets the border width.
		/// </summary>
		public short Width
			{
			get { return (short)GetAttribute(AttributeCode.Border_Width, true); }
			set { SetAttribute(AttributeCode.Border_Width, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); }
			}

		[NotifyParentPropertyAttribute(true)] 
		/// <summary>
		/// Gets or sets the border style.
		/// </summary>
		public DashStyle Style
			{
			get { return (DashStyle)GetAttribute(AttributeCode.Border_Style, true); }
			set { SetAttribute(AttributeCode.Border_Style, value); 
				Repaint(RepaintFlags.RepaintScreen | RepaintFlags.RecalcAxes); }
			}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		[Browsable(false)] 
		/// <summary>
		/// Gets or sets a value indicating whether to draw the border between markers or not.
		/// </summary>
		public bool BetweenSegments
			{
			get { return (bool)GetAttribute(AttributeCode.Border_BetweenSegments, true); }
			set { SetAttribute(AttributeCode.Border_BetweenSegments, value); 
				// These two only repaint the screen and skip axis recalculation.
				Repaint(RepaintFlags.RepaintScreen); }
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		[Browsable(false)] 
		/// <summary>
		/// Gets or sets a value indicating whether border attributes are applied also to lines or not.
		/// </summary>
		public bool UseForLines
			{
			get { return (bool)GetAttribute(AttributeCode.Border_UseForLines, true); }
			set { SetAttribute(AttributeCode.Border_UseForLines, value); 
				Repaint(RepaintFlags.RepaintScreen); }
			}
		#endregion

		#region Shouldserialize
		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Returns whether the Visible property has been changed from its default value.
		/// </summary>
		public bool ShouldSerializeVisible()
			{
			if (this.point is GlobalAttributes)
				{
				// On the global attributes each test compares the current value with the built-in
				// default: visible true, effect Dark, width 1, style Solid.
				return Visible != true;
				}
			// On a point, a value counts as changed whenever the point holds its own value,
			// whether or not it equals the inherited one.
			return GetAttribute(AttributeCode.Border_Visible, false) != null;
			}


		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Returns whether the Effect property has been changed from its default value.
		/// </summary>
		public bool ShouldSerializeEffect()
			{
			if (this.point is GlobalAttributes)
				{
				return Effect != BorderEffect.Dark;
				}
			return GetAttribute(AttributeCode.Border_Effect, false) != null;
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Returns whether the Color property has been changed from its default value.
		/// </summary>
		public bool ShouldSerializeColor()
			{
			if (this.point is GlobalAttributes)
				{
				// The colour is tested on the fallback store directly, where Color.Empty marks an
				// unset colour.
				return this.point.FallBackAttributes.border.color != Color.Empty;
				}
			return GetAttribute(AttributeCode.Border_Color, false) != null;
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Returns whether the Width property has been changed from its default value.
		/// </summary>
		public bool ShouldSerializeWidth()
			{
			if (this.point is GlobalAttributes)
				{
				return Width != 1;
				}
			return GetAttribute(AttributeCode.Border_Width, false) != null;
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Returns whether the Style property has been changed from its default value.
		/// </summary>
		public bool ShouldSerializeStyle()
			{
			if (this.point is GlobalAttributes)
				{
				return Style != DashStyle.Solid;
				}
			return GetAttribute(AttributeCode.Border_Style, false) != null;
			}
		#endregion

		#region Reset
		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Resets the Color property to its default value.
		/// </summary>
		public void ResetColor()
			{
			// The reset must undo what the Color setter did to the effect, so the colour and the
			// effect are always restored together.
			if (this.point is GlobalAttributes)
				{
				// On the global attributes the defaults are written back into the fallback store:
				// no colour and the Dark effect.
				this.point.FallBackAttributes.border.color = Color.Empty;
				this.point.FallBackAttributes.borderEffect = BorderEffect.Dark;
				}
			else 
				{
				// On a point both values are removed instead of being set, so the colour and
				// effect are inherited from the fallback values again.
				RemoveAttribute(AttributeCode.Border_Color);
				RemoveAttribute(AttributeCode.Border_Effect);
				}
			}
		#endregion
		}
	}
