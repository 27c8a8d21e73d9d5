/*
 * Models a shaded value range on a chart axis, from From to To, with a fill color that falls back
 * to an ambient default, an optional label and a visibility flag. Most property setters trigger
 * Repaint. The Text setter also reports the change, with the section's index, to the label
 * collection that registered itself as owner. PaintSection fills the range and records the painted
 * axis as the fallback UI object, which later command, menu and hint-string calls defer to.
 * Serialization reads and writes through one method, with groups of fields gated by the persist
 * object's FileContents flags.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
	public class AxisSection : AxisSectionBase, IPersistable, IRequiresIndex, IRequiresAmbient, IUIObject, IHighlightObject, ILabelItem, ILegendBoxItem
	{
		/// <summary>
		/// Stays null until ILabelItem.SetOwner is called, and the Text setter only notifies it
		/// when set.
		/// </summary>
		private ILabelTextOwner labelOwner;

		private FontStyle fontStyle;

		private double from;

		private double to;

		private AmbientColor backColor;

		private int series;

		private int point;

		private IUIObject fallbackUIObject;

		/// <summary>
		/// Assigned through IRequiresIndex.SetIndex; sent to the label owner on text changes and
		/// embedded in the HintProp string.
		/// </summary>
		private int index;

		private bool visible;

		private string text;

		private Axis axis;

		/// <summary>
		/// When set and an axis is attached, IsHighlight matches by axis value instead of by this
		/// section.
		/// </summary>
		internal bool suppressHighlight;

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Axis Axis
		{
			get
			{
				return axis;
			}
			internal set
			{
				axis = value;
			}
		}

		[EldevexDescription("AxisSection.From")]
		[DefaultValue(double.NegativeInfinity)]
		[NotifyParentProperty(true)]
		public double From
		{
			get
			{
				return from;
			}
			set
			{
				from = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(double.PositiveInfinity)]
		[EldevexDescription("AxisSection.To")]
		public double To
		{
			get
			{
				return to;
			}
			set
			{
				to = value;
				Repaint();
			}
		}

		[EldevexDescription("AxisSection.FontStyle")]
		[NotifyParentProperty(true)]
		[DefaultValue(FontStyle.Regular)]
		public FontStyle FontStyle
		{
			get
			{
				return fontStyle;
			}
			set
			{
				fontStyle = value;
				Repaint();
			}
		}

		[EldevexDescription("AxisSection.BackColor")]
		public Color BackColor
		{
			get
			{
				return backColor.Get(Ambient);
			}
			set
			{
				backColor.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("AxisSection.Visible")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
				Repaint();
			}
		}

		[EldevexDescription("AxisSection.Text")]
		[NotifyParentProperty(true)]
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				// The owner is told after the field is stored and before repainting, so its label
				// count and extent caches are updated for the coming paint.
				text = value;
				if (labelOwner != null)
				{
					labelOwner.a(index, text);
				}
				Repaint();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Series
		{
			get
			{
				return series;
			}
			set
			{
				series = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Point
		{
			get
			{
				return point;
			}
			set
			{
				point = value;
			}
		}

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.AxisSection;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return axis.LastHitValue;
			}
		}

		internal IUIObject FallBackUIObject
		{
			set
			{
				fallbackUIObject = value;
			}
		}

		public AxisSection()
			: base(null)
		{
			// The infinite bounds make a default section span the whole axis.
			fontStyle = FontStyle.Regular;
			from = double.NegativeInfinity;
			to = double.PositiveInfinity;
			point = (series = -3);
			backColor = new AmbientColor(ElementColor.AxisSection);
			visible = true;
		}

		public AxisSection(double from, double to, Color backColor)
			: this()
		{
			// Fields are assigned directly, so this constructor does not call Repaint.
			this.from = from;
			this.to = to;
			this.backColor.Set(backColor);
		}

		public override string ToString()
		{
			// With no text, a section from 2 to 5 describes itself as "From 2 To 5", with numbers
			// formatted for the current culture.
			if (string.IsNullOrEmpty(text))
			{
				return string.Format(CultureInfo.CurrentCulture, "From {0} To {1}", new object[2] { from, to });
			}
			return text;
		}

		/// <summary>
		/// Designer serialization convention: BackColor is persisted only when it was set
		/// explicitly rather than taken from the ambient.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			return !backColor.IsFromAmbient;
		}

		/// <summary>
		/// The same call loads or saves, because each value is passed by ref together with its
		/// default. Visible and Text are always handled; range, font and color only when their
		/// FileContents flag is set.
		/// </summary>
		void IPersistable.Serialize(bool forSaving, IPersistBase persist)
		{
			FileContents fileContents = (FileContents)persist.FileContents;
			SerializeSectionBase(persist);
			persist.Serialize("Visible", ref visible, true);
			persist.Serialize("Text", ref text);
			if ((fileContents & FileContents.Scale) != 0)
			{
				persist.Serialize("From", ref from, double.NegativeInfinity);
				persist.Serialize("To", ref to, double.PositiveInfinity);
			}
			if ((fileContents & FileContents.Fonts) != 0)
			{
				fontStyle = (FontStyle)persist.Serialize("FontStyle", fontStyle, FontStyle.Regular);
			}
			if ((fileContents & FileContents.ColorsAndStyles) != 0)
			{
				backColor.Serialize("BackColor", persist);
			}
		}

		void IRequiresIndex.SetIndex(int index)
		{
			this.index = index;
		}

		void ILabelItem.SetOwner(ILabelTextOwner owner)
		{
			labelOwner = owner;
		}

		/// <summary>
		/// The fallback's menu is built first, then the grid command's check state is synced to the
		/// major grid's visibility.
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			fallbackUIObject.GetCommandMenu();
			Ambient.GetCommand(CommandId.AxisGrid).Checked = Grids.Major.Visible;
			return 35;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool keepMenusOpen)
		{
			// The section handles the command first. Only if it leaves bContinue set does the
			// fallback get it, with bContinue cleared beforehand so the fallback's own handling
			// decides.
			HandleCommand(sender, e);
			if (e.bContinue)
			{
				if (fallbackUIObject != null)
				{
					e.bContinue = false;
					fallbackUIObject.OnCommandEvent(sender, e, ref keepMenusOpen);
				}
			}
		}

		string IUIObject.GetString(UIString type)
		{
			switch (type)
			{
			case UIString.Description:
				return ToString();
			case UIString.HintProp:
			{
				string @string = fallbackUIObject.GetString(UIString.HintProp);
				// Invariant culture keeps the format fixed: index 2 and fallback hint "X" give
				// "S,2,X".
				return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'S', index, @string);
			}
			default:
				return fallbackUIObject.GetString(type);
			}
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		bool IHighlightObject.IsHighlight(Chart sender, object value, HighlightEventArgs args)
		{
			if (suppressHighlight && axis != null)
			{
				args.Resolver = new AxisValueResolver(sender, axis, (double)value, HighlightCondition.GreaterThan, true);
			}
			else
			{
				args.Resolver = new AxisSectionResolver(sender, axis, this);
			}
			// Immediate mode is added on both paths, and the method reports a highlight every
			// time.
			args.Mode |= HighlightModes.Immediate;
			return true;
		}

		internal bool GetHighlightStates(MarkerPainter painter, out HighlightState sectionState, out HighlightState textState)
		{
			// When no highlight is active, both states come back Normal and the method returns
			// false.
			if (painter.IsHighlightActive)
			{
				AxisSectionTest test = new AxisSectionTest(axis, this);
				sectionState = painter.m_highlightManager.GetState(HighlightType.AxisSection, test);
				textState = painter.m_highlightManager.GetState(HighlightType.AxisSectionText, test);
				return true;
			}
			sectionState = (textState = HighlightState.Normal);
			return false;
		}

		internal void PaintSection(MarkerPainter painter, Axis sectionAxis, HighlightState state)
		{
			// Hidden or transparent sections draw nothing and leave the fallback UI object
			// unchanged.
			if (!visible)
			{
				return;
			}
			Color color = BackColor;
			if (color == Color.Transparent)
			{
				return;
			}
			object currentObject = null;
			// The section is the current graphics object during the fill, so the painted area is
			// attributed to it, then the field is reset to null.
			painter.m_gx.CurrentObject = this;
			fallbackUIObject = sectionAxis;
			if (painter.IsStyle(ChartStyles.Monochrome))
			{
				// Monochrome replaces the color before the highlight adjustment, so highlighting
				// still applies in that style.
				color = Color.LightGray;
			}
			color = painter.ApplyHighlightColor(color, state);
			using (Brush brush = new SolidBrush(color))
			{
				painter.FillAxisRange(brush, color, from, to, sectionAxis);
			}
			painter.m_gx.CurrentObject = currentObject;
		}
	}
}
