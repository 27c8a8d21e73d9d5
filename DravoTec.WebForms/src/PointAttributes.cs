namespace DravoTec.WebForms
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Text;
	using System.Globalization;
	using DravoTec.WebForms.Internal;
	/// <summary>
	/// Series attributes that determine the appearance of the columns, bars, points, pies, etc... 
	/// </summary>
	public class PointAttributes: MarshalByRefObject, IPersistable, System.IDisposable, IRequiresAmbient, IUIObject
	{
		#region Constructors and service methods

		/// <summary>
		/// Public Ctor Service.
		/// </summary>
		public PointAttributes()
		{
			// Default ctor: does not associate it to a chart.
			this.series = point = -1;
		}

		internal PointAttributes(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		/// <summary>
		/// Sets the component ambient.
		/// </summary>
		/// <param name="ambient"></param>
		protected void SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;

			if (this.attrs != null)
			{
				SeriesPointIndex alx;
				Link link;
				object delayed;

				// Trigger delayed flags.
				if ((delayed = this.attrs[AttributeCode.DelayedMultiMask]) != null)
				{
					FallBackAttributes.multiMask |= (MultiFlag)delayed;
					this.attrs.Remove(AttributeCode.DelayedMultiMask); // Don't want to keep it around
				}
				// Map links.
				if ((link = (Link)GetAttribute(AttributeCode.Link, false)) != null)
				{
					link.Init(this, (ILinkHost)ambient);
				}
				// Map axes from user indexes to internal axes.
				if ((alx = GetAttribute(AttributeCode.AxisY, false) as SeriesPointIndex) != null)
				{
					SetAttribute(AttributeCode.AxisY, ((Chart)ambient).Panes[alx.series].Axes[alx.point]);
				}
				if ((alx = GetAttribute(AttributeCode.AxisX, false) as SeriesPointIndex) != null)
				{
					SetAttribute(AttributeCode.AxisX, ((Chart)ambient).AxesX[alx.point]);
				}
			}
		}

		/// <summary>
		/// Used to access the ambient component properties from within the attributes class.
		/// </summary>
		protected internal IAmbient Ambient
		{
			get
			{
				return ambient;
			}
		}

		/// <summary>
		/// Provides attribute fall back.
		/// </summary>
		internal AttributesBase FallBackAttributes
		{
			get
			{
				return ambient != null ? ambient.GlobalAttributes : null;
			}
		}

		#endregion

		#region Cleanup management

		/// <summary>
		/// Releases the resources used by the PointAttributes.
		/// </summary>
		protected virtual void Dispose()
		{
			// Stored values such as images and fonts are disposed along with this object.
			if (this.attrs != null)
			{
				foreach (DictionaryEntry de in this.attrs)
				{
					DrawingHelper.DisposeIfPossible(de.Value);
				}
			}
		}
		void IDisposable.Dispose()
		{
			Dispose();
		}

		#endregion

		#region IUIObject Members

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.Point;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return new SeriesPointIndex(series, point);
			}
		}

		object IUIObject.GetValue(UIValue val)
		{
			switch (val)
			{
				case UIValue.ElementIndex:
					return point;
				case UIValue.Link:
					return Link;
				case UIValue.Series:
					return series;
			}
			return null;
		}

		string IUIObject.GetString(UIString val)
		{
			if (val == UIString.Instance)
			{
				// The instance string has the form "P,series,point", for example "P,1,4",
				// formatted invariantly.
				return string.Format(CultureInfo.InvariantCulture,
									 "{0},{1},{2}", 'P',
									 series,
									 point);
			}
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void IUIObject.OnCommandEvent(object sender, DravoTec.WebForms.Internal.CommandsEventArgs ce, ref bool ok)
		{
		}

		#endregion

		#region Internals
		/// <summary>
		/// The number of patterns cycled through when no pattern is set.
		/// </summary>
		internal const int ColorCycleLength = 53;
		/// <summary>
		/// Inherited attributes flags.
		/// </summary>
		internal void UpdateMultiMask()
		{
			// At startup, be sure that we don't flag more flags than needed.
			if (attrs != null)
			{
				foreach (AttributeCode code in attrs.Keys)
				{
					if (FallBackAttributes != null)
					{
						FallBackAttributes.multiMask |= AttributesBase.AttributeCodeToMultiFlag(code);
					}
				}
			}
		}

		/// <summary>
		/// Holds the optional attributes hast table .
		/// </summary>
		private Hashtable attrs;
		private IAmbient ambient;
		private int series;
		private int point;
		private PointLabelAttributes pointLabels;
		private BorderAttributes border;
		private LineAttributes line;

		#region Attribute Access

		/// <summary>
		/// Returns the attribute (with or without fallback).
		/// </summary>
		/// <param name="attributeCode"></param>
		/// <param name="fallback">true to include fallback.</param>
		/// <returns></returns>
		protected internal virtual object GetAttribute(AttributeCode attributeCode, bool fallback)
		{
			object v = null;
			if (attrs != null)
			{
				v = attrs[attributeCode];
			}
			if (v == null && fallback)
			{
				return GetFinalValue(attributeCode, series, point, this);
			}
			return v;
		}

		/// <summary>
		/// Sets an attribute. A null value removes the attribute.
		/// </summary>
		/// <param name="attributeCode">The attribute to set.</param>
		/// <param name="attributeValue">The value to set.</param>
		/// <returns></returns>
		protected internal virtual bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// is it being removed?
			if (attributeValue == null)
			{
				RemoveAttribute(attributeCode);
				return true;
			}

			// adding an attribute
			if (this.attrs == null)
			{
				this.attrs = new Hashtable();
			}

			this.attrs[attributeCode] = attributeValue;

			// Find the flags to set, and keep them until there is a fallback.
			MultiFlag flags = AttributesBase.AttributeCodeToMultiFlag(attributeCode);

			if (FallBackAttributes == null)
			{
				object delayedFlags = this.attrs[AttributeCode.DelayedMultiMask];
				if (delayedFlags != null)
				{
					flags |= (MultiFlag)delayedFlags;
				}
				this.attrs[AttributeCode.DelayedMultiMask] = flags;
			}
			else
			{
				FallBackAttributes.multiMask |= flags;
			}

			Repaint(RepaintFlags.LegendContent);
			return true;

		}
		#endregion

		/// <summary>
		/// Returns the value that would be used for the specified attribute, taking into account 
		/// multiple line objects, line styles and defaults paramters.
		/// </summary>
		/// <param name="aidx"></param>
		/// <param name="series"></param>
		/// <param name="point"></param>
		/// <param name="sender"></param>
		/// <returns></returns>
		internal object GetFinalValue(AttributeCode aidx, int series, int point, IUIObject sender)
		{
			// FallBackAttributes is dereferenced without a check, so this needs an ambient. Empty
			// colors, null fonts and negative patterns mean "not set globally" and fall through to
			// the ambient defaults.
			object v = null;
			switch (aidx)
			{
				default:
					v = FallBackAttributes.GetAttribute(aidx);
					break;
				case AttributeCode.PointLabels_Font:
					if ((v = FallBackAttributes.pointLabels.font) == null)
					{
						v = ((IAmbientDisplay)ambient).AmbientFont;
					}
					break;
				case AttributeCode.Border_Color:
					if (!FallBackAttributes.border.color.IsEmpty)
						v = FallBackAttributes.border.color;
					else
						v = ((IAmbientDisplay)ambient).GetElementColor(ElementColor.GalleryBorder);
					break;
				case AttributeCode.Color:
					if (!FallBackAttributes.color.IsEmpty)
						v = FallBackAttributes.color;
					else
						v = ambient.GetDefaultSeriesColor(IsOneSeriesOrEachBar() ? point : series);
					break;
				case AttributeCode.AlternateColor:
					if (!FallBackAttributes.alternateColor.IsEmpty)
						v = FallBackAttributes.alternateColor;
					else
						v = DrawingHelper.GetBorderColor(BorderEffect.Opposite, ambient.GetDefaultSeriesColor(IsOneSeriesOrEachBar() ? point : series));
					break;
				case AttributeCode.Pattern:
					HatchStyle hs;
					if ((int)(hs = FallBackAttributes.pattern) >= 0)
						v = (short)hs;
					else
						v = (short)(series % ColorCycleLength);
					break;
				case AttributeCode.MarkerFont:
					if ((v = FallBackAttributes.markerFont) == null)
					{
						v = ((IAmbientDisplay)ambient).AmbientFont;
					}
					break;
				case AttributeCode.PointLabels_TextColor:
					Color textColor;
					if (!(textColor = FallBackAttributes.pointLabels.textColor).IsEmpty)
					{
						v = textColor;
					}
					else
					{
						v = ((IAmbientDisplay)ambient).GetElementColor(ElementColor.MarkerText);

					}
					break;
				case AttributeCode.Link:
					// Every lookup returns a new Link bound to the sender, not the shared global
					// link.
					v = GetLink(sender, FallBackAttributes.link); // Link with no mappers
					break;
			}
			return v;

		}

		internal bool IsOneSeriesOrEachBar()
		{
			// Either a one-series gallery or the EachBar flag makes colors vary per point.
			if ((FallBackAttributes.typeProp & GalleryProp.OneSeries) != 0)
				return true;
			return (FallBackAttributes.flags & AttributesFlags.EachBar) != 0;
		}

		/// <summary>
		/// Returns a copy of the given link bound to the sender, or a new link when there is none.
		/// </summary>
		private Link GetLink(IUIObject sender, Link link)
		{
			if (link != null)
				return link.CloneWith(sender, (ILinkHost)ambient);
			return new Link(sender, (ILinkHost)ambient, ambient != null ? ambient.HasEvent : false);
		}

		/// <summary>
		/// Removes the attribute.
		/// </summary>
		/// <param name="attributeCode">The attribute to remove.</param>
		/// <returns>false when other attributes are still set.</returns>
		protected internal virtual bool RemoveAttribute(AttributeCode attributeCode)
		{
			if (this.attrs != null)
			{
				// removing an existing attribute. If nothing is left, delete the hash table.
				this.attrs.Remove(attributeCode);
				if (this.attrs.Count == 0)
				{
					this.attrs = null;
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Applies the attributes.
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns></returns>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool Apply(AttributesBase attributes)
		{
			bool changed = false;
			// Every stored attribute overwrites the target and marks its flag in the target's
			// multiMask; the result is true when at least one attribute was copied.
			if (this.attrs != null)
			{
				changed = false;
				attributes.source = this;
				foreach (DictionaryEntry de in this.attrs)
				{
					AttributeCode attributeCode;
					object v;
					attributeCode = (AttributeCode)de.Key;
					v = de.Value;
					attributes.SetAttribute(attributeCode, v);
					attributes.multiMask |= AttributesBase.AttributeCodeToMultiFlag(attributeCode);
					changed = true;
				}
			}
			return changed;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persistence)
		{
			SerializeAttributes(saving, persistence);
		}

		/// <summary>
		/// Reads or write values from/to the persistence.
		/// </summary>
		/// <param name="saving"></param>
		/// <param name="persistence"></param>
		protected void SerializeAttributes(bool saving, IPersistBase persistence)
		{
			int i;
			int count = 0;
			AttributeCode ac;
			string key = null;
			bool localized;
			object v;
			localized = ((persistence.Flags & PersFlags.Localized) != 0);
			if (saving)
			{
				if (!localized)
				{
					if (attrs != null)
						count = attrs.Count;
					persistence.Serialize(null, ref count, 0);
				}
				if (attrs == null)
					return;
				foreach (DictionaryEntry de in attrs)
				{
					ac = (AttributeCode)de.Key;
					v = de.Value;
					if (!localized)
					{
						persistence.Serialize(null, (Enum)ac, (Enum)null);
					}
					else
					{
						key = ac.ToString();
						key = key.Replace('_', '.');
					}
					if ((int)ac < attributeTypes.Length)
					{
						Serialize(saving, persistence, key, ref v, attributeTypes[(int)ac]);
					}
				}
			}
			else
			{
				// Loading replaces all per-point attributes; nothing set before the load survives
				// it.
				if (attrs != null)
					attrs.Clear();
				else
					attrs = new Hashtable();
				if (localized)
					count = attributeTypes.Length;
				else
					persistence.Serialize(null, ref count, 0);
				// In localized mode there is no stored count or code, so every code from BarShape
				// up to the table length is tried in order by key name. The loop advances code
				// together with i so that attributeTypes[i] matches code.
				AttributeCode code = AttributeCode.BarShape;
				for (i = 0; i < count; i++, code++)
				{
					ac = AttributeCode.BarShape;
					v = null;
					if (!localized)
					{
						// The non-localized format is a count followed by pairs of code and value;
						// an unknown code is skipped with no value read, so it must not be
						// followed by a stored value.
						ac = (AttributeCode)persistence.Serialize(null, (Enum)ac, (Enum)null);
						if ((int)ac >= attributeTypes.Length)
							continue;
						Serialize(saving, persistence, null, ref v, attributeTypes[(int)ac]);
						attrs[ac] = v;
					}
					else
					{
						ac = code;
						key = code.ToString();
						key = key.Replace('_', '.');
						// A key that is absent from a localized store returns false and leaves the
						// attribute untouched; a null value removes it.
						if (!Serialize(saving, persistence, key, ref v, attributeTypes[i]))
							continue;
						if (v == null)
							RemoveAttribute(ac);
						else
							SetAttribute(ac, v);
					}
				}
			}
		}

		static bool Serialize(bool saving, IPersistBase persistence, string key, ref object v, System.Type type)
		{
			bool r = false;
			if (type == typeof(short))
			{
				short s = saving ? (short)v : (short)0;
				// The default never matches the value, so it is always written.
				if (r = persistence.Serialize(key, ref s, (short)(s + 1)))
					v = s;
			}
			else if (type == typeof(bool))
			{
				bool b = saving ? (bool)v : false;
				// Passing !b as the default forces a bool to be written for the same reason.
				if (r = persistence.Serialize(key, ref b, !b))
					v = b;
			}
			else if (type == typeof(Color))
			{
				Color c = saving ? (Color)v : Color.Black;
				if (r = persistence.Serialize(key, ref c))
					v = c;
			}
			else if (type == typeof(string))
			{
				string s = (string)(saving ? v : null);
				if (r = persistence.Serialize(key, ref s))
					v = s;
			}
			else if (type == typeof(Image))
			{
				Image image = (Image)(saving ? v : null);
				if (r = persistence.Serialize(key, ref image))
					v = image;
			}
			else if (type == typeof(Font))
			{
				Font font = (Font)(saving ? v : null);
				if (r = persistence.Serialize(key, ref font))
					v = font;
			}
			else if (type == typeof(System.Drawing.Point))
			{
				System.Drawing.Point pt = (System.Drawing.Point)(saving ? v : System.Drawing.Point.Empty);
				if (r = persistence.Serialize(key, ref pt))
					v = pt;
			}
			else if (type.IsEnum)
			{
				// When loading, the first declared name of the enum seeds the value. NoValue.None
				// (-1) is passed as the default, so no real member is taken as the default and
				// skipped.
				Enum e = saving ? (Enum)v : (Enum)Enum.Parse(type, Enum.GetNames(type)[0]);
				v = persistence.Serialize(key, e, (Enum)NoValue.None);
				// A load counts as successful only when the persistence returns a new object, not
				// the seed it was given.
				r = v != null && (object)e != v;
			}
			else if (type == typeof(object))
			{
				// Attributes stored as object are persisted as their ToString text, so on load
				// they come back as strings and not as the original type.
				string s = saving ? v.ToString() : null;
				if (r = persistence.Serialize(key, ref s))
					v = s;
			}
			else if ((persistence.Flags & PersFlags.Localized) == 0)
			{
				v = persistence.Serialize(key, v, null, ObjFlags.StoreType);
				r = true;
			}
			else if (type.IsSubclassOf(typeof(Axis)))
			{
				// Axes are stored by index, and the pane index for Y axes.
				int index = 0;
				int pane = 0;
				if (saving)
				{
					Axis axis = (Axis)v;
					index = axis.Index;
					AxisY axisY = axis as AxisY;
					if (axisY != null)
						pane = axisY.Pane.Index;
				}
				persistence.Serialize(key, ref index, 0);
				persistence.Serialize("Pane", ref pane, 0);
				if (!saving)
					v = new SeriesPointIndex(pane, index);
				r = true;
			}
			else
			{
				v = persistence.Serialize(key, v, null, ObjFlags.None);
				r = true;
			}
			return r;
		}

		/// <summary>
		/// Series index.
		/// </summary>
		protected internal int Series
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

		/// <summary>
		/// Point index;
		/// </summary>
		internal int Point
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

		///<summary>Chains the repaint request to an ambient interface.</summary>
		internal void Repaint(RepaintFlags what)
		{
			if (ambient != null)
			{
				ambient.Repaint(what);
			}
		}

		#endregion

		#region Attributes Properties

		/// <summary>
		/// The border attributes of the block.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentPropertyAttribute(true)]
		public BorderAttributes Border
		{
			get
			{
				if (border == null)
				{
					border = new BorderAttributes(this);
				}
				return border;
			}
		}

		/// <summary>
		/// The bars line attributes.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentPropertyAttribute(true)]
		public LineAttributes Line
		{
			get
			{
				if (line == null)
				{
					line = new LineAttributes(this);
				}
				return line;
			}
		}

		/// <summary>
		/// Bar shape.
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public BarShape BarShape
		{
			get
			{
				return (BarShape)GetAttribute(AttributeCode.BarShape, true);
			}
			set
			{
				SetAttribute(AttributeCode.BarShape, value);
				Repaint(RepaintFlags.SeriesLook);
			}
		}

		/// <summary>
		/// Bar fill mode for 3D bars.
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public FillMode FillMode
		{
			get
			{
				return (FillMode)GetAttribute(AttributeCode.FillMode, true);
			}
			set
			{
				SetAttribute(AttributeCode.FillMode, value);
				Repaint((RepaintFlags.SeriesLook | RepaintFlags.PointLook));
			}
		}

		/// <summary>
		/// Marker shape.
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public MarkerShape MarkerShape
		{
			get
			{
				return (MarkerShape)GetAttribute(AttributeCode.MarkerShape, true);
			}
			set
			{
				SetAttribute(AttributeCode.MarkerShape, value);
				Repaint((RepaintFlags.SeriesLook | RepaintFlags.PointLook));
			}
		}

		/// <summary>
		/// Marker size.
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public short MarkerSize
		{
			get
			{
				return (short)GetAttribute(AttributeCode.MarkerSize, true);
			}
			set
			{
				SetAttribute(AttributeCode.MarkerSize, value);
				Repaint(RepaintFlags.SeriesLook);
			}
		}

		/// <summary>
		/// The 3D drop and rotate volume (0-100)
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public short Volume
		{
			get
			{
				return (short)GetAttribute(AttributeCode.Volume, true);
			}
			set
			{
				// The value is clamped to 0..100 before it is stored. For example 150 becomes 100
				// and -5 becomes 0.
				SetAttribute(AttributeCode.Volume, Math.Max((short)0, Math.Min(value, (short)100)));
				Repaint(RepaintFlags.SeriesLook);
			}
		}

		/// <summary>
		/// The image to draw inside the series.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public Image Picture
		{
			get
			{
				return (Image)GetAttribute(AttributeCode.Picture, true);
			}
			set
			{
				// The previous image owned by this point is disposed before it is replaced.
				object oldPicture = GetAttribute(AttributeCode.Picture, false);
				if (!object.ReferenceEquals(oldPicture, value))
					DrawingHelper.DisposeIfPossible(oldPicture);

				SetAttribute(AttributeCode.Picture, value);
				Repaint((RepaintFlags.SeriesLook | RepaintFlags.PointLook));
			}
		}

		/// <summary>
		/// Sets or retrieves the primary color of this point.
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public virtual Color Color
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.Color, true);
			}
			set
			{
				// An empty color removes the override so the fallback color applies again.
				SetAttribute(AttributeCode.Color, (value.IsEmpty) ? null : (object)value);
				Repaint((RepaintFlags.SeriesLook | RepaintFlags.PointLook));
			}
		}

		/// <summary>
		/// Second color for 2 color fill modes.
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public Color AlternateColor
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.AlternateColor, true);
			}
			set
			{
				SetAttribute(AttributeCode.AlternateColor, (value.IsEmpty) ? null : (object)value);
				Repaint((RepaintFlags.SeriesLook | RepaintFlags.PointLook));
			}
		}

		/// <summary>
		/// Bar hatch pattern. When none is set, the pattern is chosen from the series index.
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public HatchStyle Pattern
		{
			get
			{
				// Stored patterns and the fallback are both shorts, so the unboxing cast must stay
				// short.
				return (HatchStyle)(short)GetAttribute(AttributeCode.Pattern, true);
			}
			set
			{
				SetAttribute(AttributeCode.Pattern, (short)value);
				Repaint((RepaintFlags.SeriesLook | RepaintFlags.PointLook));
			}
		}

		/// <summary>
		/// Sets an url or javascript function.
		/// </summary>
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Link Link
		{
			get
			{
				Link l;
				l = (Link)GetAttribute(AttributeCode.Link, false);
				if (l == null)
				{
					// The first read creates and stores a per-point link, so from then on
					// ShouldSerializeLink is true.
					SetAttribute(AttributeCode.Link, (l = GetLink(this, (FallBackAttributes != null) ? FallBackAttributes.link : null)));
				}
				return l;
			}
		}

		/// <summary>
		/// The separation of the 'active' slice of a pie. 
		/// </summary>
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public short SeparateSlice
		{
			get
			{
				return (short)GetAttribute(AttributeCode.SeparateSlice, true);
			}
			set
			{
				SetAttribute(AttributeCode.SeparateSlice, value);
				Repaint(RepaintFlags.SeriesLook);
			}
		}

		/// <summary>
		/// Sets or retrieves the point text (x axis label).
		/// </summary>
		[NotifyParentPropertyAttribute(true)]
		public string Text
		{
			get
			{
				// Text has no fallback; it is null until set.
				return (string)GetAttribute(AttributeCode.Text, false);
			}
			set
			{
				// Null is stored as an empty string so the text override is kept and not removed.
				if (value == null)
					value = string.Empty;

				SetAttribute(AttributeCode.Text, value);
				Repaint((RepaintFlags.SeriesLook | RepaintFlags.AxisX));
			}
		}

		/// <summary>
		/// User assignable.
		/// </summary>
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object Tag
		{
			get
			{
				return GetAttribute(AttributeCode.Tag, true);
			}
			set
			{
				SetAttribute(AttributeCode.Tag, value);
				Repaint(RepaintFlags.SeriesLook);
			}
		}

		/// <summary>
		/// Sets or gets all the point labels specific attributes.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentPropertyAttribute(true)]
		public PointLabelAttributes PointLabels
		{
			get
			{
				if (pointLabels == null)
				{
					pointLabels = new PointLabelAttributes(this);
				}
				return pointLabels;
			}
		}

		#endregion

		#region Serialization Control

		/// <summary>
		/// Serialization filter for the bar shape.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>	
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeBarShape()
		{
			object val = GetAttribute(AttributeCode.BarShape, false);
			return (val != null);
		}
		/// <summary>
		/// Serialization filter for the marker shape.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeMarkerShape()
		{
			object val = GetAttribute(AttributeCode.MarkerShape, false);
			return (val != null);
		}
		/// <summary>
		/// Serialization filter for the marker size.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeMarkerSize()
		{
			object val = GetAttribute(AttributeCode.MarkerSize, false);
			return (val != null);
		}

		/// <summary>
		/// Serialization filter for the bar pattern.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializePattern()
		{
			object val = GetAttribute(AttributeCode.Pattern, false);
			return (val != null);
		}
		/// <summary>
		/// Serialization filter for the fill mode.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeFillMode()
		{
			object val = GetAttribute(AttributeCode.FillMode, false);
			return (val != null);
		}

		/// <summary>
		/// Serialization filter for the volume.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeVolume()
		{
			object val = GetAttribute(AttributeCode.Volume, false);
			return (val != null);
		}

		/// <summary>
		/// Serialization filter for the alternate color.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeAlternateColor()
		{
			object val = GetAttribute(AttributeCode.AlternateColor, false);
			return (val != null);
		}

		/// <summary>
		/// Serialization filter for the color.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeColor()
		{
			object val = GetAttribute(AttributeCode.Color, false);
			return (val != null);
		}

		/// <summary>
		/// Serialization filter for the point texts.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeText()
		{
			object val = GetAttribute(AttributeCode.Text, false);
			return (val != null);
		}

		/// <summary>
		/// Serialization filter for the point link.
		/// </summary>
		/// <returns>true when the property is to be serialized.</returns>		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializeLink()
		{
			object val = GetAttribute(AttributeCode.Link, false);
			return (val != null);
		}

		#endregion

		#region Static data
		/// <summary>
		/// attributeTypes is indexed by the integer value of AttributeCode, so entries must stay in
		/// enum order starting at BarShape. Reordering or inserting a type shifts every later code
		/// and breaks reading of stored state; codes at or past the array length are skipped on
		/// save and load.
		/// </summary>
		static PointAttributes()
		{
			// Persisted type of each attribute, indexed by attribute code.
			attributeTypes = new System.Type[] {
												 typeof(BarShape),
												 typeof(MarkerShape),
												 typeof(short),
												 typeof(System.Drawing.Image),
												 typeof(short),
												 typeof(short),
												 typeof(DashStyle),
												 typeof(short),
												 typeof(DashStyle),
												 typeof(Color),
												 typeof(StringAlignment),
												 typeof(short),
												 typeof(FillMode),
												 typeof(BorderEffect),
												 typeof(Color),
												 typeof(Color),
												 typeof(Link),
												 typeof(short),
												 typeof(Stacked),
												 typeof(AxisY),
												 typeof(AxisX),
												 typeof(Gallery),
												 typeof(short),
												 typeof(bool),
												 typeof(bool),
												 typeof(bool),
												 typeof(short),
												 typeof(Color),
												 typeof(Color),
												 typeof(Color),
												 typeof(short),
												 typeof(Font),
												 typeof(object),
												 typeof(string),
												 typeof(LineCap),
												 typeof(LineCap),
												 typeof(bool),
												 typeof(Font),
												 typeof(StringAlignment),
												 typeof(System.Drawing.Point),
												 typeof(string),
												 typeof(bool),
												 typeof(bool),
											 };
		}
		private static System.Type[] attributeTypes;

		private enum NoValue : int
		{
			None = -1,
		}

		#endregion
	}
}
