namespace DravoTec.WebForms
{
    using DravoTec.WebForms.Internal;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Represents a custom item within chart area's legend.
    /// </summary>
    public sealed class CustomLegendItem : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IDisposable, ILegendItem, ILabelItem
    {
        /// <summary>
        /// Set by the owning label container; null until then, in which case text changes are not
        /// forwarded.
        /// </summary>
        private ILabelTextOwner m_parent;
        private PointAttributes m_attrs;
        /// <summary>
        /// Position assigned by the owning collection, passed back to the parent when the text
        /// changes.
        /// </summary>
        private int m_itemIndex;
        private bool m_showLine;

        /// <summary>
        /// Creates a new instance of the <see cref="CustomLegendItem"/> class.
        /// </summary>
        public CustomLegendItem() : this(null)
        {
        }

        /// <summary>
        /// Every visual property except the line flag lives in this attributes object.
        /// </summary>
        internal CustomLegendItem(IAmbient ambient)
        {
            m_attrs = new PointAttributes(ambient);
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            AmbientUtils.SetAmbient(m_attrs, ambient);
        }

        /// <summary>
        /// The attributes are serialized first, then ShowLine, so the stored order must stay the
        /// same for reading and writing.
        /// </summary>
        void IPersistable.Serialize(bool serializing, IPersistBase base_)
        {
            ((IPersistable)m_attrs).Serialize(serializing, base_);
            //
            // Ignore ShowLine item if the serialization has version 6 (or earlier one)
            //
            if (base_.FileVersion >= 7)
                base_.Serialize("ShowLine", ref m_showLine, false);
        }

        /// <summary>
        /// Disposing the item only disposes its attributes; the parent reference is left alone.
        /// </summary>
        void IDisposable.Dispose()
        {
            ((IDisposable)m_attrs).Dispose();
        }

        void IRequiresIndex.SetIndex(int index)
        {
            m_itemIndex = index;
        }

        void ILabelItem.SetOwner(ILabelTextOwner parent)
        {
            m_parent = parent;
        }

        /// <summary>
        /// This method is required for internal purposes.
        /// </summary>
        PointAttributes ILegendItem.Attributes => m_attrs;

        private void SetRepaint()
        {
            // Flags differ from the collection's Legend flag, so changing the line flag also
            // repaints the plot legend.
            m_attrs.Repaint(RepaintFlags.PlotLegend | RepaintFlags.Simple);
        }

        /// <summary>
        /// Gets or sets the color to be used to draw an legend item marker and part of the legend item negative background.
        /// </summary>
        public Color Color
        {
            get => m_attrs.Color;
            set => m_attrs.Color = value;
        }

        /// <summary>
        /// Gets or sets a predefined series marker shape.
        /// </summary>
        public MarkerShape MarkerShape
        {
            get => m_attrs.MarkerShape;
            set => m_attrs.MarkerShape = value;
        }

        /// <summary>
        /// Gets the membership <see cref="Border"/> settings for this element.
        /// </summary>
        public BorderAttributes Border => m_attrs.Border;

        /// <summary>
        /// Gets or sets the legend item text.
        /// </summary>
        public string Text
        {
            get => m_attrs.Text;
            set
            {
                //
                // Send request to the parent if possible
                //
                if (m_parent != null)
                {
                    // The parent is notified before the text is stored, so it sees the new value
                    // while the item still holds the old one.
                    m_parent.a(m_itemIndex, value);
                }

                m_attrs.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets a picture for series text.
        /// </summary>
        /// <remarks>Setting the picture causes MarkerShape to be set to MarkerShape.Picture</remarks>
        public Image Picture
        {
            get => m_attrs.Picture;
            set
            {
                m_attrs.Picture = value;
                // Assigning any picture, including null, switches the marker to Picture; setting
                // MarkerShape afterwards overrides this.
                m_attrs.MarkerShape = MarkerShape.Picture;
            }
        }

        /// <summary>
        /// Gets or sets the alternate color of the legend item.
        /// </summary>
        public Color AlternateColor
        {
            get => m_attrs.AlternateColor;
            set => m_attrs.AlternateColor = value;
        }

        /// <summary>
        /// Gets or sets the <see cref="HatchStyle"/> of the legend item.
        /// Set it to default to use the pattern set at the level of the series
        /// owning this attributes.
        /// </summary>
        public HatchStyle Pattern
        {
            get => m_attrs.Pattern;
            set
            {
                m_attrs.Pattern = value;
                // The value -1 acts as the "no pattern" marker and selects a solid fill; any other
                // value selects pattern fill.
                if (value == (HatchStyle)(-1))
                    m_attrs.FillMode = FillMode.Solid;
                else
                    m_attrs.FillMode = FillMode.Pattern;
            }
        }

        /// <summary>
        /// Gets the <see cref="Link"/> attributes for this item.
        /// </summary>
        public Link Link => m_attrs.Link;

        /// <summary>
        /// Gets or sets a value whether to draw a line across the series item or not.
        /// </summary>
        public bool ShowLine
        {
            get => m_showLine;
            set
            {
                m_showLine = value;
                SetRepaint();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PointAttributes"/> associated with the legend item.
        /// </summary>
        public PointAttributes Attributes
        {
            get => m_attrs;
            set
            {
                // The replacement is not given this item's ambient, and a null value is stored as
                // is, so later property access would fail.
                m_attrs = value;
                SetRepaint();
            }
        }
    }
}
