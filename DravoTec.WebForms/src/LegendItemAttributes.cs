namespace DravoTec.WebForms
{
    using DravoTec.WebForms.Internal;
    using System.Drawing;
    using System.Drawing.Drawing2D;


    /// <summary>
    /// Provides properties of a concrete legend item.
    /// </summary>
    public class LegendItemAttributes : IRequiresAmbient, IPersistable
    {
        /// <summary>
        /// -1 is outside the FontStyle flag values and marks "not set", distinct from Regular (0).
        /// </summary>
        private const FontStyle DefFontStyle = (FontStyle)(-1);
        private IAmbient m_ambient;
        private bool m_visible = true;
        /// <summary>
        /// Defaults to the empty Color, which is also what serialization compares against.
        /// </summary>
        private Color m_textBrush;
        private FontStyle m_fontStyle = DefFontStyle;
        /// <summary>
        /// -1 means no explicit order; the comparer treats a missing entry the same way.
        /// </summary>
        private int m_orderIndex = -1;
        private bool m_inverted = false;

        /// <summary>
        /// Creates a new instance of the <see cref="LegendItemAttributes"/> class.
        /// </summary>
        public LegendItemAttributes()
        {
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            m_ambient = ambient;
        }

        /// <summary>
        /// Each value is written only when it differs from the given default and restored to it
        /// when absent.
        /// </summary>
        void IPersistable.Serialize(bool serializing, IPersistBase base_)
        {
            base_.Serialize("Visible", ref m_visible, true);
            base_.Serialize("Inverted", ref m_inverted, false);
            base_.Serialize("OrderIndex", ref m_orderIndex, -1);
            base_.Serialize("TextColor", ref m_textBrush);
            // FontStyle goes through the object overload and is cast back, since the enum cannot
            // be passed by ref.
            m_fontStyle = (FontStyle)base_.Serialize("FontStyle", m_fontStyle, DefFontStyle);
        }

        private void SetRepaint(RepaintFlags flag)
        {
            // Without an ambient the change is stored silently and no redraw is requested.
            if (m_ambient != null)
                m_ambient.Repaint(flag);
        }

        /// <summary>
        /// Gets or sets a value whether the legend item is visible or not.
        /// </summary>
        public bool Visible
        {
            get => m_visible;
            set
            {
                m_visible = value;
                // Visibility and order also repaint series, since they affect which series the
                // legend shows and in what order.
                SetRepaint(RepaintFlags.PlotLegend | RepaintFlags.SeriesBoth);
            }
        }

        /// <summary>Gets or sets the brush for drawing the legend item text.</summary>
        /// <value>A <see cref="Color"/> representing Brush that will be used to draw legend item text.</value>
        public Color TextColor
        {
            get => m_textBrush;
            set
            {
                m_textBrush = value;
                SetRepaint(RepaintFlags.PlotLegend);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontStyle"/> instance to be used to draw
        /// text for the legend item.
        /// </summary>
        public FontStyle FontStyle
        {
            get => m_fontStyle;
            set
            {
                m_fontStyle = value;
                SetRepaint(RepaintFlags.PlotLegend);
            }
        }

        /// <summary>
        /// Get or set the order index of the legend item.
        /// </summary>
        public int OrderIndex
        {
            get => m_orderIndex;
            set
            {
                m_orderIndex = value;
                SetRepaint(RepaintFlags.PlotLegend | RepaintFlags.SeriesBoth);
            }
        }

        /// <summary>Controls wether or not the order of the Legend Item matches that of the Serie.</summary>
        public bool Inverted
        {
            get => m_inverted;
            set
            {
                m_inverted = value;
                SetRepaint(RepaintFlags.PlotLegend);
            }
        }
    }
}
