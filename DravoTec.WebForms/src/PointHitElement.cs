using System.Drawing;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
    /// <summary>
    /// Element for one clicked or hovered data point; it reads attributes through per-point,
    /// per-index and per-series layers before the chart defaults.
    /// </summary>
    internal sealed class PointHitElement : IHighlightObject, IUIObject
    {
        private Chart m_chart;
        private IAmbient m_ambient;
        private PointAttributes[] m_attributes;
        private int m_series;
        private int m_point;
        private HitType m_hitType;
        private bool m_option;

        public PointHitElement(Chart chart, int series, int point, bool between, bool option)
        {
            m_ambient = chart;
            m_chart = chart;
            SeriesAttributesCollection seriesList = chart.Series;
            PointAttributesCollection  pointList = chart.Points;
            m_series = series;
            m_point = point;
            m_hitType = between ? HitType.Between : HitType.Point;
            this.m_option = option;

            if (pointList != null || seriesList != null)
            {
                int count = 0;

                // Up to three layers, most specific first: the point in this series, the point
                // index across all series, then the series. Unused slots stay null and are
                // skipped.
                m_attributes = new PointAttributes[3];

                if (pointList != null && point != -1)
                {
                    if (series != -1)
                        m_attributes[count++] = pointList.a(series, point);

                    m_attributes[count++] = pointList.a(-1, point);
                }

                if (seriesList != null && series != -1)
                    m_attributes[count++] = seriesList.a(series);
            }
        }

        private void Repaint (RepaintFlags flags)
        {
            if (m_chart != null)
                m_chart.ProcessRepaint(flags);
        }

        /// <summary>
        /// Returns the first non-null value in layer order; when no layer holds the attribute, the
        /// chart default for this series and point is used.
        /// </summary>
        public object GetAttribute(AttributeCode code)
        {
            object value = null;

            if (m_attributes != null)
            {
                foreach (PointAttributes attributes in m_attributes)
                {
                    if (attributes != null)
                    {
                        value = attributes.GetAttribute(code, false);

                        if (value != null)
                            return value;
                    }
                }
            }

            return m_chart.AllSeries.GetFinalValue(code, m_series, m_point, this);
        }

        /// <summary>
        /// Writes to the most specific layer that already holds the attribute, so an existing
        /// override is changed rather than shadowed.
        /// </summary>
        private void SetAttribute(AttributeCode code, object value)
        {
            if (m_attributes != null)
            {
                foreach (PointAttributes attributes in m_attributes)
                {
                    if (attributes != null)
                    {
                        if (attributes.GetAttribute(code, false) != null)
                        {
                            attributes.SetAttribute(code, value);
                            Repaint(RepaintFlags.DoFullPipe);
                            return;
                        }
                    }
                }
            }

            // With no layer holding it, the value goes to the series; color goes to the point
            // instead when the chart colors each point on its own.
            if (code != AttributeCode.Color)
                m_chart.Series[m_series].SetAttribute(code, value);
            else if (m_chart.AllSeries.IsOneSeriesOrEachBar())
                m_chart.Points[m_point].Color = (Color)value;
            else
                m_chart.Series[m_series].Color = (Color)value;
        }

        public int SeriesIndex()
        {
            return m_series;
        }

        public int PointIndex()
        {
            return m_point;
        }


        #region DravoTec.WebForms.Internal.IHitTestElement

        HitType IHitTestElement.HitType
        {
            get
            {
                return this.m_hitType;
            }
        }

        object IHitTestElement.ContextData
        {
            get
            {
                return new SeriesPointIndex(m_series, m_point);
            }
        }

        #endregion


        #region DravoTec.WebForms.Internal.IUIObject

        int IUIObject.GetCommandMenu()
        {
            // The gallery command is enabled only when series gallery changes are allowed, and the
            // labels check mark mirrors the resolved value.
            m_ambient.GetCommand(CommandId.Gallery).Enabled = m_ambient.ScaleInfo.IsChangeAllowed(AllowChanges.SeriesGallery);
            m_ambient.GetCommand(CommandId.PointLabels).Checked = (bool)GetAttribute(AttributeCode.PointLabels_Visible);
            return 33;
        }

        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool handled)
        {
            switch (args.nID)
            {
                case (int)CommandId.Line:
                    // The submenu item id is offset by 29481 to form the gallery value.
                    m_chart.SetGalleryForSeries(m_series, 29481 + args.nID2);
                    break;

                case (int)CommandId.PointLabels:
                    // Toggles the resolved value, so an inherited setting is flipped and written
                    // back through SetAttribute.
                    SetAttribute(AttributeCode.PointLabels_Visible, !(bool)GetAttribute(AttributeCode.PointLabels_Visible));
                    m_chart.RepaintIfReady(RepaintFlags.InvalidatePointLabels);
                    break;
                    
                case (int)CommandId.Gallery:
                    // Only a click changes the gallery; other notifications for this command are
                    // ignored.
                    if (args.nNotify == CommandEventNotify.Clicked)
                        m_chart.SetGalleryForSeries(m_series, args.nID2);
                    break;

                case (int)CommandId.Color:
                    Color color = (Color)GetAttribute(AttributeCode.Color);
                    // The palette supplies the color while the current alpha is kept, so
                    // transparency survives a color change.
                    SetAttribute(AttributeCode.Color, Color.FromArgb(color.A, m_ambient.GetPaletteColor(args.nID2)));
                    break;

                case (int)CommandId.TextColor:
                    Color textColor = (Color)GetAttribute(AttributeCode.PointLabels_TextColor);
                    SetAttribute(AttributeCode.PointLabels_TextColor, Color.FromArgb(textColor.A, m_ambient.GetPaletteColor(args.nID2)));
                    break;

                case (int)CommandId.SendSeriesToBack:
                    m_chart.Series[m_series].SendToBack();
                    break;

                case (int)CommandId.BringSeriesToFront:
                    m_chart.Series[m_series].BringToFront();
                    break;

                default:
                    // Unhandled commands are passed on for other handlers.
                    args.bContinue = true;
                    break;
            }
        }

        object IUIObject.GetValue(UIValue kind)
        {
            switch (kind)
            {
                case UIValue.Series:
                    return m_series;

                case UIValue.Point:
                    return m_point;

                case UIValue.Link:
                    return (Link)GetAttribute(AttributeCode.Link);

                case UIValue.Color:
                    return (Color)GetAttribute(AttributeCode.Color);
            }

            return null;
        }

        string IUIObject.GetString(UIString kind)
        {
            switch (kind)
            {
                case UIString.Tooltip:
                    // A tooltip needs both a real series and a real point; a negative index yields
                    // null.
                    if (m_series >= 0 && m_point >= 0)
                        return m_chart.GetInfoString(m_chart.ToolTipFormat, m_hitType, m_series, m_point, GetInfoStringFlag.Title);

                    break;

                case UIString.Id:
                    // Id is "P,series,point", e.g. "P,2,5", formatted with the invariant culture
                    // so it reads the same in any locale.
                    return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "{0},{1},{2}", 'P', m_series, m_point);
            }

            return null;
        }

        bool IUIObject.MouseTrack(int x, int y)
        {
            return false;
        }

        #endregion


        #region DravoTec.WebForms.Internal.Highlight.IHighlightObject

        bool IHighlightObject.IsHighlight(Chart chart, object data, HighlightEventArgs args)
        {
            SeriesPointIndex index = (SeriesPointIndex)data;
            int series = index.series,
                point = index.point;

            // Point-level attributes take precedence over the highlight rules unless the chart is
            // set to ignore them.
            if (m_chart.ShouldSerializePoint() && !m_chart.Highlight.IgnorePointAttributes)
            {
                PointAttributes attributes = m_chart.Points.a(series, point);

                if (attributes != null)
                    args.Resolver = new PointAttributesResolver(m_chart, attributes);
            }

            // With no point attributes, decide whether to highlight the whole point index, the
            // series, or the single point.
            if (args.Resolver == null)
            {
                Pane pane = null;
                ScaleInfoBase scaleInfo = m_ambient.ScaleInfo;

                // One-series galleries, charts at or below the count returned by PaintSeriesCount(), and hits
                // with no series highlight immediately across all series at this point.
                if (   (scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0
                    || scaleInfo.m_seriesCount <= m_chart.AllSeries.PaintSeriesCount()
                    || series < 0)
                {
                    args.Mode = HighlightModes.Immediate;
                    series = -1;
                }
                else
                {
                    if (scaleInfo.m_paneInfo != null)
                        pane = m_chart.Series[series].Pane;

                    // In a pane with a single series, or when each bar is colored separately, the
                    // point index is highlighted; otherwise the whole series.
                    if (pane != null && scaleInfo.m_paneInfo[pane.Index].seriesCount == 1)
                        series = -1;
                    else if (scaleInfo.IsFlag(AttributesFlags.EachBar))
                        series = -1;
                    else
                        point = -1;
                }

                // The original point index is always passed as well, since point may have been set
                // to -1 above.
                args.Resolver = new SeriesPointResolver(m_chart, series, point, pane, m_hitType == HitType.Point, m_option, index.point);
            }

            return true;
        }
        #endregion
    }
}
