/*
 * Draws a chart grid line at a fixed value on a value axis, with an optional label, and exposes it
 * to the chart's menus, persistence, hit testing and highlighting. Property setters change fields
 * and then ask the ambient chart to repaint, either plainly or with a layout pass when text or
 * margins may move. The chart assigns the ambient, owner and index through the interfaces before
 * drawing. The painter calls DrawGridLine, which draws the line and then places the label around
 * the pixel position the line came back with. GetRepaintFlags tells the layout which plot margin
 * an outside label needs.
 */
namespace DravoTec.WebForms
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;
    using DravoTec.WebForms.Internal;
    using DravoTec.WebForms.Internal.Highlight;

    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public class CustomGridLine : Line, 
        IRequiresAmbient, 
        IRequiresIndex, 
        ILabelItem, 
        IPersistable, 
        IUIObject, 
        IDisposable, 
        IHighlightObject, 
        ILegendBoxItem
    {
        /// <summary>
        /// Bit mask behind ShowText, ShowLine and OutsideText, and read directly by drawing and
        /// layout for the BackOnly, ShowValue and ColorText bits.
        /// </summary>
        private CustomGridLineStyles styles;
        private string text;
        /// <summary>
        /// Both the text colour and the font can come from the ambient chart or be set on the line;
        /// the ShouldSerialize methods at the end rely on that difference.
        /// </summary>
        private AmbientColor textColor;
        private AmbientFont font;
        private Link link;
        private StringAlignment alignment;
        private StringAlignment lineAlignment;
        /// <summary>
        /// Position of this line in its collection, set by the owner; it goes into the Identifier
        /// string and is passed to the label owner when Text changes.
        /// </summary>
        private int index;
        /// <summary>
        /// Value on the axis where the line is drawn; it is persisted under "Value" with 0.0 as its
        /// default.
        /// </summary>
        private double gridValue;
        private Axis axis;
        private ConditionalHighlightAttributes highlight;
        private ILabelTextOwner labelOwner;

        public CustomGridLine() : base(ElementColor.CustomGridLine)
        {
            this.text = string.Empty;
            this.textColor = new AmbientColor(ElementColor.CustomGridLineText);
            this.font = default(AmbientFont);
            this.highlight = new ConditionalHighlightAttributes();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the colour, font and highlight defaults exist
        /// before value and text are overwritten; a null text still works because ToString tests
        /// IsNullOrEmpty and a StringBuilder built from null is empty.
        /// </summary>
        public CustomGridLine(double value, string text) : this()
        {
            this.gridValue = value;
            this.text = text;
        }

        void IDisposable.Dispose()
        {
            this.font.Dispose();
        }

        /// <summary>
        /// The base ambient is set first, then an existing link is rebound to the new host. A link
        /// made earlier by the Link getter, perhaps with no ambient, is fixed up here; the cast
        /// throws if the ambient is not an ILinkHost.
        /// </summary>
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.SetAmbient(ambient);
            if (this.link != null)
            {
                this.link.Init(this, (ILinkHost) ambient);
            }
        }

        void ILabelItem.SetOwner(ILabelTextOwner owner)
        {
            this.labelOwner = owner;
        }

        void IRequiresIndex.SetIndex(int index)
        {
            this.index = index;
        }

        /// <summary>
        /// One method both loads and saves, depending on loading. Each block runs only when its
        /// FileContents bit is requested, so a partial save or load touches only those groups. The
        /// key names are the stored names and must not change.
        /// </summary>
        void IPersistable.Serialize(bool loading, IPersistBase persist)
        {
            FileContents fileContents = (FileContents) persist.FileContents;
            if ((fileContents & FileContents.Scale) != 0)
            {
                persist.Serialize("Value", ref this.gridValue, 0.0);
            }
            if ((fileContents & FileContents.Text) != 0)
            {
                persist.Serialize("Text", ref this.text);
            }
            if ((fileContents & FileContents.General) != 0)
            {
                // The whole style mask is stored as one value; when the persist flags ask for
                // comments, each named entry below also reads or writes one bit of that mask and
                // the result is written back.
                this.styles = (CustomGridLineStyles) persist.Serialize("Flags", this.styles, CustomGridLineStyles.None);
                if ((persist.Flags & PersFlags.Comment) != PersFlags.None)
                {
                    uint flags = (uint) this.styles;
                    flags = DrawingHelper.SerializeFlags(persist, "ShowText", flags, 1, true, false);
                    flags = DrawingHelper.SerializeFlags(persist, "ShowLine", flags, 0x20, true, false);
                    flags = DrawingHelper.SerializeFlags(persist, "OutsideText", flags, 0x40, false, true);
                    this.styles = (CustomGridLineStyles) flags;
                }
                this.alignment = (StringAlignment) persist.Serialize("Alignment", this.alignment, StringAlignment.Near);
                this.lineAlignment = (StringAlignment) persist.Serialize("LineAlignment", this.lineAlignment, StringAlignment.Near);
                this.link = Link.SerializeLink(persist, this.link);
                this.highlight = (ConditionalHighlightAttributes) persist.Serialize("Highlight", this.highlight, "ConditionalHighlightAttributes", ObjFlags.None);
            }
            if ((fileContents & FileContents.Fonts) != 0)
            {
                this.font.Serialize("Font", persist);
            }
            if ((fileContents & FileContents.ColorsAndStyles) != 0)
            {
                this.textColor.Serialize("TextColor", persist);
                // Base Line colours and styles, persisted in the same group as the text colour.
                this.Serialize(persist);
            }
        }

        /// <summary>
        /// Builds the label text. Without ShowValue the text is returned unchanged. With it, the
        /// axis's active number format is added after an "=" when there is text. For example,
        /// "Target" and 50 give "Target=50", and empty text gives just "50". A null axis adds
        /// nothing, which is how the UI Text string gets the bare text.
        /// </summary>
        internal string GetValueLabel(Axis valueAxis)
        {
            StringBuilder sb = null;
            if ((this.styles & CustomGridLineStyles.ShowValue) != CustomGridLineStyles.None)
            {
                sb = new StringBuilder(this.text);
                if (valueAxis != null)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append("=");
                    }
                    sb.Append(valueAxis.GetActiveValueFormat().FormatNumber(this.gridValue));
                }
                return sb.ToString();
            }
            return this.text;
        }

        /// <summary>
        /// Called for a back pass and a front pass. A BackOnly line draws only in the back pass.
        /// Other lines draw in the front pass, and also in the back pass when the chart is 3D. The
        /// label is drawn only when a line was drawn and returned a position other than -1, the
        /// text is not hidden and the view is not rotated.
        /// </summary>
        internal void DrawGridLine(MarkerPainter painter, Axis valueAxis, bool back)
        {
            if ((this.styles & CustomGridLineStyles.Hide) == CustomGridLineStyles.None)
            {
                IGraphicsEx gx = painter.m_gx;
                ScaleInfoBase scaleInfo = painter.m_scaleInfo;
                gx.CurrentObject = this;
                bool bHorz = valueAxis.IsHorizontal(scaleInfo);
                HighlightState highlightState = HighlightState.Normal;
                if (painter.IsHighlightActive)
                {
                    highlightState = painter.m_highlightManager.GetState(HighlightType.CustomGridLine, this);
                }
                int position = -1;
                bool backOnly = (this.styles & CustomGridLineStyles.BackOnly) != CustomGridLineStyles.None;
                if (back ? (backOnly || painter.IsFlag(AttributesFlags.Show3D)) : !backOnly)
                {
                    position = painter.DrawGridLine(back, this.gridValue, valueAxis, bHorz, this, (this.styles & CustomGridLineStyles.HideLine) == CustomGridLineStyles.None, highlightState);
                }
                if (((this.styles & CustomGridLineStyles.HideText) == CustomGridLineStyles.None) && !painter.m_rotatedView && (position != -1))
                {
                    Font font = this.Font;
                    // A horizontal value axis makes the line vertical, so its label is drawn with
                    // rotation 900 and the text size is later swapped to match.
                    int textRotation = bHorz ? 900 : 0;
                    Color textColor;
                    // Monochrome wins over ColorText, which takes the line colour instead of
                    // TextColor; an active highlight then adjusts whichever colour was chosen.
                    if (painter.IsStyle(ChartStyles.Monochrome))
                    {
                        textColor = Color.Black;
                    }
                    else
                    {
                        textColor = ((this.styles & CustomGridLineStyles.ColorText) == CustomGridLineStyles.None) ? this.TextColor : this.Color;
                    }
                    if (painter.IsHighlightActive)
                    {
                        textColor = painter.ApplyHighlightColor(textColor, highlightState);
                    }
                    StringAlignment textAlignment = this.alignment;
                    Rectangle clipRectangle;
                    // Outside text moves the label into the margin next to the plot and flips its
                    // alignment so it sits against the plot edge. Near uses margin 3 or 0 and Far
                    // uses margin 1 or 2; GetRepaintFlags pairs the same cases with the
                    // bottom/left and top/right margin updates. Centered or inside text uses the
                    // whole chart rectangle.
                    if (((this.styles & CustomGridLineStyles.OutsideText) != CustomGridLineStyles.None) && (this.alignment != StringAlignment.Center))
                    {
                        Rectangle[] margins = scaleInfo.GetMarginsArray();
                        if (this.alignment == StringAlignment.Near)
                        {
                            textAlignment = StringAlignment.Far;
                            clipRectangle = bHorz ? margins[3] : margins[0];
                        }
                        else
                        {
                            textAlignment = StringAlignment.Near;
                            clipRectangle = bHorz ? margins[1] : margins[2];
                        }
                    }
                    else
                    {
                        clipRectangle = (Rectangle) scaleInfo.m_rcChart;
                    }
                    DrawText drawText = new DrawText(textColor, textAlignment, this.lineAlignment, DrawTextStyles.SingleLine, textRotation, true);
                    string value = this.GetValueLabel(valueAxis);
                    SizeF measured = gx.MeasureString(value, font);
                    Size textSize = measured.ToSize();
                    // The clip rectangle becomes a band centred on the line's position and twice
                    // the text height across. For example, position 100 and height 12 give 88 to
                    // 112. It is then pulled in by two logical units, converted to pixels, at both
                    // ends along the line.
                    int padding = scaleInfo.LogicalToPhysical(2);
                    if (bHorz)
                    {
                        clipRectangle.X = position - textSize.Height;
                        clipRectangle.Width = textSize.Height * 2;
                        clipRectangle.Inflate(0, -padding);
                    }
                    else
                    {
                        clipRectangle.Y = position - textSize.Height;
                        clipRectangle.Height = textSize.Height * 2;
                        clipRectangle.Inflate(-padding, 0);
                    }
                    // During hit detection only the aligned text rectangle is filled with the
                    // painter's fill brush, so the label area maps to this line. In normal
                    // painting the same rectangle is filled transparently while this line is still
                    // the current object. The current object is then cleared before the text
                    // itself is drawn.
                    if (painter.m_bDetecting)
                    {
                        if (bHorz)
                        {
                            DrawingHelper.SwapSizeDimensions(ref textSize);
                        }
                        gx.FillRectangle(painter.m_brushFill, DrawingHelper.AlignRectangle(ref clipRectangle, ref textSize, bHorz ? this.lineAlignment : textAlignment, bHorz ? textAlignment : this.lineAlignment, bHorz, false));
                    }
                    else
                    {
                        if (bHorz)
                        {
                            DrawingHelper.SwapSizeDimensions(ref textSize);
                        }
                        gx.FillRectangle(Brushes.Transparent, DrawingHelper.AlignRectangle(ref clipRectangle, ref textSize, bHorz ? this.lineAlignment : textAlignment, bHorz ? textAlignment : this.lineAlignment, bHorz, false));
                        gx.CurrentObject = null;
                        if (bHorz)
                        {
                            DrawingHelper.MakeSquare(ref clipRectangle);
                        }
                        drawText.DrawString(gx, font, value, ref clipRectangle);
                    }
                    drawText.Dispose();
                }
                gx.CurrentObject = null;
            }
        }

        /// <summary>
        /// Used by setters that can change label size or margins; it asks for legend, data, zoom
        /// limit, scale font updates and a full invalidate. It does nothing until an ambient is
        /// set.
        /// </summary>
        private void RepaintLayout()
        {
            if (this.Ambient != null)
            {
                this.Ambient.Repaint(RepaintFlags.UpdateLegend | RepaintFlags.UpdateData | RepaintFlags.UpdateZoomLimits | RepaintFlags.UpdateScalesFonts | RepaintFlags.InvalidateAll);
            }
        }

        /// <summary>
        /// Tells layout which margin outside text occupies: Near on a horizontal axis gives the
        /// bottom margin, Near on a vertical one the left, and Far gives the top or right. Inside,
        /// centered or hidden text needs no margin.
        /// </summary>
        internal RepaintFlags GetRepaintFlags(ScaleInfoBase scaleInfo, Axis valueAxis)
        {
            RepaintFlags none = RepaintFlags.None;
            if ((this.styles & CustomGridLineStyles.OutsideText) != CustomGridLineStyles.None)
            {
                if (this.alignment == StringAlignment.Center)
                {
                    return none;
                }
                if ((this.styles & CustomGridLineStyles.HideText) != CustomGridLineStyles.None)
                {
                    return none;
                }
                bool bHorz = valueAxis.IsHorizontal(scaleInfo);
                if (this.alignment == StringAlignment.Near)
                {
                    if (bHorz)
                    {
                        return RepaintFlags.UpdateBottomMargin;
                    }
                    return RepaintFlags.UpdateLeftMargin;
                }
                if (bHorz)
                {
                    return RepaintFlags.UpdateTopMargin;
                }
                return RepaintFlags.UpdateRightMargin;
            }
            return none;
        }

        HitType IHitTestElement.HitType
        {
            get
            {
                return HitType.CustomGridLine;
            }
        }

        object IHitTestElement.ContextData
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Syncs the ShowText command's check mark with this line before returning the menu id; an
        /// ambient is required.
        /// </summary>
        int IUIObject.GetCommandMenu()
        {
            this.Ambient.GetCommand(CommandId.ShowText).Checked = this.ShowText;
            return 0x27;
        }

        /// <summary>
        /// Colour commands take the palette entry but keep the current alpha, so a text colour with
        /// alpha 128 stays at 128 after a palette pick. Commands not handled here set bContinue so
        /// the caller can go on with them.
        /// </summary>
        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool handled)
        {
            CommandId nID = (CommandId) args.nID;
            switch (nID)
            {
                case CommandId.TextColor:
                {
                    Color currentTextColor = this.TextColor;
                    this.TextColor = Color.FromArgb(currentTextColor.A, this.Ambient.GetPaletteColor(args.nID2));
                    return;
                }
                case CommandId.Color:
                {
                    Color currentColor = this.Color;
                    this.Color = Color.FromArgb(currentColor.A, this.Ambient.GetPaletteColor(args.nID2));
                    return;
                }
                case CommandId.Font:
                    this.Font = DrawingHelper.PassThroughFont(this.Font, ref handled);
                    return;

                case CommandId.ShowText:
                    this.ShowText = !this.ShowText;
                    return;

                case CommandId.PointLabels:
                case CommandId.Gallery:
                default:
                    args.bContinue = true;
                    return;
            }
        }

        /// <summary>
        /// Identifier is "G", the index and the axis's own identifier joined by commas, for example
        /// "G,3,Y". It is null while no axis is assigned.
        /// </summary>
        string IUIObject.GetString(UIString kind)
        {
            switch (kind)
            {
                case UIString.Text:
                    return this.GetValueLabel(null);

                case UIString.Identifier:
                    if (this.axis != null)
                    {
                        string str = ((IUIObject) this.axis).GetString(UIString.Identifier);
                        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", new object[] { 'G', this.index, str });
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Link returns the raw field, which may be null; unlike the Link property, it never
        /// creates one.
        /// </summary>
        object IUIObject.GetValue(UIValue kind)
        {
            switch (kind)
            {
                case UIValue.Link:
                    return this.link;

                case UIValue.TextColor:
                    return this.TextColor;

                case UIValue.Color:
                    return this.Color;
            }
            return null;
        }

        bool IUIObject.MouseTrack(int x, int y)
        {
            return false;
        }

        /// <summary>
        /// Always reports a match and installs a resolver bound to this line, which does the actual
        /// highlight matching.
        /// </summary>
        bool IHighlightObject.IsHighlight(Chart chart, object item, HighlightEventArgs args)
        {
            args.Resolver = new CustomGridLineResolver(chart, this);
            return true;
        }

        /// <summary>
        /// Falls back to "Constant" plus the value in the current culture, e.g. "Constant 12.5",
        /// when the text is null or empty.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.text))
            {
                return this.text;
            }
            return string.Format(CultureInfo.CurrentCulture, "Constant {0}", this.gridValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Axis Axis
        {
            get
            {
                return this.axis;
            }
            internal set
            {
                this.axis = value;
            }
        }

        /// <summary>
        /// Moving the line only repaints; unlike Text or Font, it does not ask for a layout pass.
        /// </summary>
        [DefaultValue(0.0)]
        public double Value
        {
            get
            {
                return this.gridValue;
            }
            set
            {
                this.gridValue = value;
                this.Repaint();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public CustomGridLineStyles ExtraStyle
        {
            get
            {
                return this.styles;
            }
            set
            {
                this.styles = value;
                this.RepaintLayout();
            }
        }

        public Color TextColor
        {
            get
            {
                return this.textColor.Get(this.Ambient);
            }
            set
            {
                this.textColor.Set(value);
                this.Repaint();
            }
        }

        /// <summary>
        /// The previous text and the index go to the label owner's a method before the field
        /// changes, so the owner sees the old value.
        /// </summary>
        [DefaultValue("")]
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                if (this.labelOwner != null)
                {
                    this.labelOwner.a(this.index, this.text);
                }
                this.text = value;
                this.RepaintLayout();
            }
        }

        [DefaultValue(StringAlignment.Near)]
        public StringAlignment Alignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                this.alignment = value;
                this.RepaintLayout();
            }
        }

        [DefaultValue(StringAlignment.Near)]
        public StringAlignment LineAlignment
        {
            get
            {
                return this.lineAlignment;
            }
            set
            {
                this.lineAlignment = value;
                this.Repaint();
            }
        }

        public Font Font
        {
            get
            {
                return this.font.Get(this.Ambient);
            }
            set
            {
                this.font.Set(value);
                this.RepaintLayout();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ConditionalHighlightAttributes Highlight
        {
            get
            {
                return this.highlight;
            }
        }

        /// <summary>
        /// ShowText is the inverse of the HideText bit. It asks for a layout pass because hidden
        /// text frees an outside margin, while ShowLine only repaints.
        /// </summary>
        [DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowText
        {
            get
            {
                return ((this.styles & CustomGridLineStyles.HideText) == CustomGridLineStyles.None);
            }
            set
            {
                if (value)
                {
                    this.styles &= ~CustomGridLineStyles.HideText;
                }
                else
                {
                    this.styles |= CustomGridLineStyles.HideText;
                }
                this.RepaintLayout();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true)]
        public bool ShowLine
        {
            get
            {
                return ((this.styles & CustomGridLineStyles.HideLine) == CustomGridLineStyles.None);
            }
            set
            {
                if (value)
                {
                    this.styles &= ~CustomGridLineStyles.HideLine;
                }
                else
                {
                    this.styles |= CustomGridLineStyles.HideLine;
                }
                this.Repaint();
            }
        }

        /// <summary>
        /// Setting this bit changes which margin GetRepaintFlags reports, hence the layout repaint.
        /// </summary>
        [DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool OutsideText
        {
            get
            {
                return ((this.styles & CustomGridLineStyles.OutsideText) != CustomGridLineStyles.None);
            }
            set
            {
                if (value)
                {
                    this.styles |= CustomGridLineStyles.OutsideText;
                }
                else
                {
                    this.styles &= ~CustomGridLineStyles.OutsideText;
                }
                this.RepaintLayout();
            }
        }

        /// <summary>
        /// Created on first access against the current ambient; SetAmbient later rebinds it if the
        /// ambient changes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Link Link
        {
            get
            {
                if (this.link == null)
                {
                    this.link = new Link(this, (ILinkHost) this.Ambient, false);
                }
                return this.link;
            }
        }

        /// <summary>
        /// Designer serialization writes the font, and the text colour below, only when it was set
        /// on this line rather than taken from the ambient chart.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFont()
        {
            return !this.font.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTextColor()
        {
            return !this.textColor.IsFromAmbient;
        }
    }
}
