/*
 * Paints a rectangular background as a GDI+ gradient and persists its settings. RecalcLayout
 * stores the total layout rectangle, and Draw uses it to size the brush, so one gradient can span
 * a whole group of areas. Draw chooses a brush from Type: one of four linear modes, an angled
 * linear brush, or an elliptical path brush. With more than two colors it builds a multi-color
 * ColorBlend; otherwise it builds a Blend from Position/Factor or from EffectArea. Property
 * setters tell the host the adornment is dirty. Unset endpoint colors fall back to the host's
 * ambient background colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Collections;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// Gradient based background adornment.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class GradientBackground : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment {

#region Members

		const int DefEffectiveArea = 20;
		const float DefAngle = 45f;
		
		#region IAdornment members

		Rectangle m_rect;
		IAdornmentHost m_host;

		#endregion

		GradientType m_type;
		float m_fAngle;
		int m_nEffectiveArea;
		ColorCollection m_colors;
		FloatCollection m_position, m_factor;

#endregion

#region Constructors

		public GradientBackground()
			: this(GradientType.Vertical) {
		}

		public GradientBackground(GradientType type)
		{
			m_colors = new ColorCollection();
			m_type = type;
			m_fAngle = DefAngle;
			m_nEffectiveArea = DefEffectiveArea;
		}

		#endregion

#region Overrides

		public override string ToString() {
			return "Gradient";
		}

		/// <summary>
		/// The same call both loads and saves, so every field is assigned back from the return
		/// value; the collections can be created during a load.
		/// </summary>
		void IPersistable.Serialize(bool bSave, IPersistBase pb) {
			m_type = (GradientType) pb.Serialize("Type", m_type, GradientType.Vertical);
			pb.Serialize("Angle", ref m_fAngle, DefAngle);
			pb.Serialize("EffectArea", ref m_nEffectiveArea, DefEffectiveArea);
			m_colors = (ColorCollection) pb.Serialize("Colors", m_colors, null, ObjFlags.Persist | ObjFlags.CreateInstance);
			m_position = (FloatCollection) pb.Serialize("Position", m_position, null, ObjFlags.Persist | ObjFlags.CreateInstance);
			m_factor = (FloatCollection) pb.Serialize("Factor", m_factor, null, ObjFlags.Persist | ObjFlags.CreateInstance);
		}

#endregion

#region IAdornment implementation

		/// <summary>
		/// Wraps the plain Graphics in a GraphicsEx and paints it as the Background item.
		/// Afterwards it clears the wrapper's Graphics reference so the wrapper stops referring to
		/// the caller's object.
		/// </summary>
		public void Draw(Graphics g, Rectangle r, Color clrExternal) {
			GraphicsEx gx = new GraphicsEx(g);
			AdornmentInfo info = new AdornmentInfo();
			info.clrExternal = clrExternal;
			PaintInfo pi = new PaintInfo();
			pi.adornment = this;
			pi.gx = gx;
			((IAdornment) this).Draw(AdornmentItem.Background, gx, ref r, ref info, ref pi);
			gx.Graphics = null;
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle rect, ref AdornmentInfo info, 
			ref PaintInfo pi) {
			Rectangle r;
			// Without a stored layout rectangle the brush uses the target rect. When painting
			// outside a group, the stored rectangle is moved relative to the target and its
			// offset, so the gradient lines up across separately painted pieces. In a group paint
			// without the Background flag, the target rect is used.
			if (m_rect.IsEmpty) r = rect; else {
				r = m_rect;
				if ((pi.paintBar & PaintBar.Group) != PaintBar.Group ) {
					r.X = m_rect.X - (rect.X + info.ptOffset.X);
					r.Y = m_rect.Y - (rect.Y + info.ptOffset.Y);
				}
				else if ((pi.paintBar & PaintBar.Background) != PaintBar.Background) r = rect;
			}  
			// GDI+ gradient brushes cannot be built on an empty rectangle.
			if (r.Width == 0 || r.Height == 0) return AdornmentFlags.None;
			Blend blend = null;
			ColorBlend colorBlend = null;
			Color[] colorArray = null;
			float[] posArray = null, factArray = null;
			// More than two colors need a ColorBlend. With two or fewer, only ColorFrom and
			// ColorTo are used, shaped by a Blend.
			if (m_colors != null && m_colors.Count > 2) {
					colorArray = new Color[m_colors.Count];
					m_colors.CopyTo(colorArray, 0);
					// Explicit positions are used only when there is one per color; otherwise they
					// are spaced evenly.
					if (m_position != null && m_position.Count == colorArray.Length) {
						posArray = new float[m_position.Count];
						m_position.CopyTo(posArray, 0);
					}
					else {
						posArray = new float[colorArray.Length];
						float fstep = 1f / (posArray.Length - 1);
						for (int n = 0; n < posArray.Length; n++) posArray[n] = n * fstep;
						// Forces the end stop to exactly 1; ColorBlend requires the last position
						// to be 1.0, and step sums can drift. For four colors the step is 1/3,
						// giving 0, 0.333, 0.667, 1.
						posArray[posArray.Length - 1] = 1f;
					}
					colorBlend = new ColorBlend(colorArray.Length);
					colorBlend.Colors = colorArray;
					colorBlend.Positions = posArray;
			}
			else {
				posArray = null;
				factArray = null;
				if (m_position != null) {
					posArray = new float[m_position.Count];
					m_position.CopyTo(posArray, 0);
				}
				else if (m_nEffectiveArea != 100) {
					posArray = new float[3];
					posArray[1] = m_nEffectiveArea / 100F;
					posArray[2] = 1;
				}
				if (m_factor != null) {
					factArray = new float[m_factor.Count];
					m_factor.CopyTo(factArray, 0);
				}
				else if (m_nEffectiveArea != 100) {
					factArray = new float[3];
					factArray[1] = 1;
					factArray[2] = 1;
				}
				// A Blend is applied only when factors and positions have the same length;
				// otherwise the brush keeps its default even fade.
				if (posArray != null && factArray != null && factArray.Length == posArray.Length) {
					blend = new Blend(posArray.Length);
					blend.Factors = factArray;
					blend.Positions = posArray;
				}
			}
			Brush brush = null;
			Color clrFrom = ColorFrom, clrTo = ColorTo;
			bool bPathBrush = false;
			// Type values from 0 to 3 map to the four linear modes. Other values take this branch,
			// and any of them that is neither Angled nor Radial leaves brush null and nothing is
			// painted.
			if ((int) m_type < 0 || (int) m_type > 3) {
				if (m_type == GradientType.Angled) {
					// The final true makes the angle scale with the rectangle's proportions.
					LinearGradientBrush brushAngled = new LinearGradientBrush(r, clrFrom, clrTo, m_fAngle, true);
					if (blend != null) brushAngled.Blend = blend;
					else if (colorBlend != null) brushAngled.InterpolationColors = colorBlend;
					brush = brushAngled;
				}
				else if (m_type == GradientType.Radial) {
					GraphicsPath graphPath = new GraphicsPath();
					graphPath.AddEllipse(r);
					PathGradientBrush brushPath = new PathGradientBrush(graphPath);
					if (blend != null) brushPath.Blend = blend;
					else if (colorBlend != null) brushPath.InterpolationColors = colorBlend;
					brush = brushPath;
					// These are set after the blend, so ColorFrom lies on the ellipse edge and
					// ColorTo lies at the center.
					brushPath.SurroundColors = new Color[] { clrFrom };
					brushPath.CenterColor = clrTo;
					// The brush keeps its own copy of the path data, so the path can be disposed
					// here.
					graphPath.Dispose();
					bPathBrush = true;
				}
			}
			else {
				LinearGradientMode mode = LinearGradientMode.Horizontal;
				switch (m_type) {
					case GradientType.Horizontal:
						mode = LinearGradientMode.Horizontal;
						break;
					case GradientType.BackwardDiagonal:
						mode = LinearGradientMode.BackwardDiagonal;
						break;
					case GradientType.ForwardDiagonal:
						mode = LinearGradientMode.ForwardDiagonal;
						break;
					case GradientType.Vertical:
						mode = LinearGradientMode.Vertical;
						break;
				}
				LinearGradientBrush brushLinear = new LinearGradientBrush(r, clrFrom, clrTo, mode);
				if (blend != null) brushLinear.Blend = blend;
				else if (colorBlend != null) brushLinear.InterpolationColors = colorBlend;
				brush = brushLinear;
			}
			if (brush == null) return AdornmentFlags.None;
			// The ellipse leaves the corners of the rectangle unpainted, so they are first filled
			// solid with the edge color.
			if (bPathBrush) {
				SolidBrush sb = new SolidBrush(clrFrom);
				gx.FillRectangle(sb, rect);
				sb.Dispose();
			}
			// The brush geometry comes from r, but the fill covers only the target rect, so a
			// shared gradient is clipped to this piece.
			gx.FillRectangle(brush, rect);
			brush.Dispose();
			return AdornmentFlags.None;
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rect, ref Rectangle rectTotal, int nSeqIndex) {
			// Stores the full layout area that the next Draw uses to size the gradient.
			m_rect = rectTotal;
		}

		void IAdornment.GetInternalOffset(IAdornment adornmentBottom, DockArea areaDock, out int ptLeft, out int ptTop) {
			ptLeft = 0;
			ptTop = 0;
		}

		AdornmentFlags IAdornment.Flags {
			get	{
				return 0;
			}
		}

		IAdornmentHost IAdornment.Host {
			get	{ return m_host; }
			set	{
				m_host = value;
				// Passes the host on to the color collection as well.
				m_colors.ownerHost = value;
			}
		}

		Color IAdornment.Color {
			get	{ return m_colors.ColorFrom; }
			set	{ m_colors.ColorFrom = value; }
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName {
			get { return GetType().Assembly.GetName().Name; }
			set {}
		}

		void IDisposable.Dispose() {
		}

#endregion

#region Fields

		[NotifyParentProperty(true)]
		[EldevexDescriptionAttribute("GradientBackground.ColorFrom")]
		public Color ColorFrom {
			// An empty first color falls back to the host's ambient Background color, when a host
			// and ambient exist.
			get { return (m_colors.ColorFrom.IsEmpty && m_host != null && m_host.FrameAmbient != null ?
				(Color) ((IAmbientDisplay) m_host.FrameAmbient).GetElementColor(ElementColor.Background) : m_colors.ColorFrom); }
			set { 
				m_colors.ColorFrom = value;
				if (m_host != null) m_host.OnAdornmentDirty(false, false);
			}
		}

		[NotifyParentProperty(true)]
		[EldevexDescriptionAttribute("GradientBackground.ColorTo")]
		public Color ColorTo {
			// An empty last color falls back to the ambient BackgroundSecondary color.
			get { return (m_colors.ColorTo.IsEmpty && m_host != null && m_host.FrameAmbient != null ?
				(Color) ((IAmbientDisplay) m_host.FrameAmbient).GetElementColor(ElementColor.BackgroundSecondary) : m_colors.ColorTo); }
			set { 
				m_colors.ColorTo = value;
				if (m_host != null) m_host.OnAdornmentDirty(false, false);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public ColorCollection Colors { get { return m_colors; } }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FloatCollection Position { 
			get {
				if (m_position == null) m_position = new FloatCollection();
				return m_position;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FloatCollection Factor {
			get {
				if (m_factor == null) m_factor = new FloatCollection();
				return m_factor;
			}
		}

		[NotifyParentProperty(true)]
		[EldevexDescriptionAttribute("GradientBackground.Angle")]
		[DefaultValue(45f)]
		public float Angle {
			get { return m_fAngle; }
			set {
				m_fAngle = value;
				if (m_host != null) m_host.OnAdornmentDirty(false, false);
			}
		}

		[EldevexDescriptionAttribute("GradientBackground.Type")]
		[DefaultValue(GradientType.Vertical), NotifyParentProperty(true)]
		public GradientType Type {
			get { return m_type; }
			set {
				m_type = value;
				if (m_host != null) m_host.OnAdornmentDirty(false, false);
			}
		}

		[EldevexDescriptionAttribute("GradientBackground.Type"), NotifyParentProperty(true), DefaultValue(DefEffectiveArea)]
		public int EffectArea {
			get { return m_nEffectiveArea; }
			set	{
				// Clamps to 0 to 100: for example, 150 becomes 100 and -5 becomes 0.
				m_nEffectiveArea = Math.Min(value, 100);
						m_nEffectiveArea = Math.Max(m_nEffectiveArea, 0);
						if (m_host != null) m_host.OnAdornmentDirty(false, false);
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColorFrom() {
			// Serialized only when a first color exists and is not empty.
			if (m_colors.Count == 0) return false;
			return !m_colors[0].IsEmpty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColorFrom() {
			if (m_colors.Count != 0) m_colors[0] = Color.Empty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColorTo() {
			int n = m_colors.Count;
			// ColorTo is the last entry and needs at least two entries, so a single color is never
			// treated as ColorTo.
			if (n <= 1) return false;
			return !m_colors[n - 1].IsEmpty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColorTo() {
			int n = m_colors.Count;
			if (n > 1) m_colors[n - 1] = Color.Empty;
		}

#endregion

#region ColorCollection

		/// <summary>
		/// Colors array.
		/// </summary>
		public class ColorCollection : ICollection
		{
			/// <summary>
			/// Set from the adornment's Host setter.
			/// </summary>
			internal IAdornmentHost ownerHost;
			internal ArrayList colorItems;

			/// <summary>
			/// Constructs a ColorCollection.
			/// </summary>
			public ColorCollection() {
				colorItems = new ArrayList();
			}

			/// <summary>
			/// This property allows direct indexer access to the element of the array.<br />
			/// Negative index values are not allowed.<br />
			/// Any exceeding positive index value will lead to the automatic allocation of the appropriate
			/// size for this array.
			/// </summary>
			public Color this[int n] {
				get	{
					// Reading past the end returns Color.Empty instead of throwing.
					if (n < colorItems.Count) return (Color) colorItems[n];
					return Color.Empty;
				}
				set {
					int count = colorItems.Count;
					// Pads with empty colors up to the index. With Count 1, setting [3] adds three
					// entries, then writes index 3.
					while (count <= n) { colorItems.Add(Color.Empty); count++; }
					colorItems[n] = value;
				}
			}

			internal Color ColorFrom {
				get	{ 
					if (colorItems.Count > 0) return (Color) colorItems[0];
					return Color.Empty;
				}
				set {
					// On an empty collection, appending makes the color index 0.
					if (colorItems.Count > 0) colorItems[0] = value;
					else colorItems.Add(value);
				}
			}

			internal Color ColorTo { 
				get {
					if (colorItems.Count > 1) return (Color) colorItems[colorItems.Count - 1];
					return Color.Empty;
				}
				set	{
					if (colorItems.Count > 1) colorItems[colorItems.Count - 1] = value;
					else {
						// On an empty collection an empty placeholder is added first, so ColorTo
						// lands at index 1 and never overwrites ColorFrom. With one entry, it is
						// simply appended.
						if (colorItems.Count == 0) colorItems.Add(Color.Empty);
						colorItems.Add(value);
					}
				}
			}

			/// <summary>
			/// Returns a typed copy; changing it leaves the collection unchanged.
			/// </summary>
			internal Color[] Array { get { return (Color[]) colorItems.ToArray(typeof(Color)); } }

			/// <summary>
			/// Clears the color array.
			/// </summary>
			public void Clear() {
				colorItems.Clear();
			}

			/// <summary>
			/// Adds a color to the end.
			/// </summary>
			/// <param name="color">The color to add.</param>
			public void Add(Color color) {
				colorItems.Add(color);
			}

			void ICollection.CopyTo(System.Array array, int index) {
				colorItems.CopyTo(array, index);
			}

			/// <summary>
			/// Number of elements in this array.
			/// </summary>
			public int Count { get { return colorItems.Count; } }

			bool ICollection.IsSynchronized { get { return colorItems.IsSynchronized;		} }

			object ICollection.SyncRoot { get { return colorItems.SyncRoot; } }

			IEnumerator IEnumerable.GetEnumerator() {
				return colorItems.GetEnumerator();
			}

			/// <summary>
			/// Copy this collection to the given array.
			/// </summary>
			public void CopyTo(Color[] array, int index) {
				colorItems.CopyTo(array, index);
			}
		}


#endregion

#region FloatCollection

		/// <summary>
		/// A Collection of floats.
		/// </summary>
		public class FloatCollection : ICollection	{
			internal ArrayList floatItems;

			/// <summary>
			/// Construct a FloatCollection.
			/// </summary>
			public FloatCollection()  {
				floatItems = new ArrayList();
			}

			/// <summary>
			/// This property allows direct indexer access to the element of the array.<br />
			/// Negative index values are not allowed.<br />
			/// Any exceeding positive index value will lead to the automatic allocation of the appropriate
			/// size for this array.
			/// </summary>
			public float this[int n] {
				get	{
					// Reading past the end returns 0 instead of throwing.
					if (n < floatItems.Count) return (float) floatItems[n];
					return 0;
				}
				set	{
					int count = floatItems.Count;
					// Pads with zeros up to the index, the same way as the color indexer.
					while (count <= n) { floatItems.Add(0f); count++; }
					floatItems[n] = value;
				}
			}

			/// <summary>
			/// Clear the array.
			/// </summary>
			public void Clear()	{
				floatItems.Clear();
			}

			/// <summary>
			/// Add an element to this array.
			/// </summary>
			public void Add(float f)	{
				floatItems.Add(f);
			}

			void ICollection.CopyTo(Array array, int index) {
				floatItems.CopyTo(array, index);
			}

			/// <summary>
			/// Number of elements in this array.
			/// </summary>
			public int Count { get { return floatItems.Count; } }

			bool ICollection.IsSynchronized { get { return floatItems.IsSynchronized; } }

			object ICollection.SyncRoot { get { return floatItems.SyncRoot; } }

			IEnumerator IEnumerable.GetEnumerator() {
				return floatItems.GetEnumerator();
			}

			/// <summary>
			/// Copy this collection to the given float array.
			/// </summary>
			public void CopyTo(float[] array, int index) {
				floatItems.CopyTo(array, index);
			}
		}

#endregion
	}
}
