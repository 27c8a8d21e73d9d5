/*
 * Lays out IEEE 519 event results as stacked tables in the detail band of a DevExpress XtraReports
 * report. Each of the six table methods places a caption label and then a styled XRTable at the
 * running vertical offset DetailBandPostionY, then moves that offset down by the label and table
 * heights plus fixed margins, so tables appear in the order the methods are called. Every data row
 * starts with the start time, duration and channels written by BuildPartOfEventTable, followed by
 * the values for that event type. Header and caption texts are fetched through
 * TranslateOrSetDefault on the passed task, using keys built from preTranslationStr.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;
using FENROBEX.Data;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.Tasks.ExportIEEE519
{
    /// <summary>
    /// ייצוא אירועים לפי פרמטר FENROBEX XML
    /// </summary>
    public class EventParamReportIEEE519 : EventParamReportBase
    {
        /// <summary>
        /// Vertical gap, in report units, left between a caption label and the table placed under
        /// it.
        /// </summary>
        private const int MARGIN_BETWEEN_LABEL_TO_TABLE = 4;
        /// <summary>
        /// Vertical gap added after each table, so the next caption starts this far below the
        /// previous table's bottom edge.
        /// </summary>
        private const int MARGIN_BETWEEN_TWO_TABLES = 6;

        /// <summary>
        /// Component container released by Dispose when disposing is true and the field is not
        /// null.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// CTOR.
        /// </summary>
        public EventParamReportIEEE519(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
            : base(styleContainer, sideMargin)
        {
        }


        /// <summary>
        /// Adds the notch depth section: a caption stating the depth limit in percent, then a
        /// four-column table (start time, duration, channels, depth) with one row per entry of
        /// notchDepthList. With an empty list only the caption and the header row are added. It
        /// reads and advances DetailBandPostionY, so it must run after any section meant to appear
        /// above it.
        /// </summary>
        private void AddNotchDepthTable(List<NotchEvent> notchDepthList, 
                                        float notchDepthPercentLimit, 
                                        PQZTimeSpan GMTOffset, 
                                        string preTranslationStr,
                                        ExportIEEE519Task IEEE519Report)
        {
            
            // The caption is placed at the current offset before the offset moves, so it sits
            // directly above the table. For example, a limit of 10 gives the default text "Notch
            // depth limit is 10 %".
            var notchDepthPercentLimitLabel = new XRLabel
            {
                LocationF = new System.Drawing.PointF(0, DetailBandPostionY),
                Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch depth limit is " + notchDepthPercentLimit.ToString() + " %"),
                WidthF = _pageWidth,
            };

            // Worked example: with the offset at 100 and a label height of 23, the offset becomes
            // 100 + 23 + 4 = 127, which is where the table is placed.
            DetailBandPostionY += notchDepthPercentLimitLabel.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_LABEL_TO_TABLE;
            Detail.Controls.Add(notchDepthPercentLimitLabel);

            var notchDepthTable = new XRTable
            {
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true,
                WidthF = _pageWidth
            };
            // The table is attached to the band first, and its rows and cells are then added
            // between BeginInit and EndInit.
            Detail.Controls.Add(notchDepthTable);
            
            // BeginInit suspends the table's layout updates while rows and cells are added.
            // EndInit below resumes them, so the table is laid out once.
            notchDepthTable.BeginInit();
            // The location uses the offset already advanced past the caption and the
            // label-to-table margin.
            notchDepthTable.LocationF = new System.Drawing.PointF(0, DetailBandPostionY);

            XRControlStyle detailReportStyleGray;
            // The gray and pink styles are looked up by kind. Their Name is read for every data
            // row, so both must be registered in the container whenever the list is not empty.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleGray, out detailReportStyleGray);

            XRControlStyle detailReportStylePink;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStylePink, out detailReportStylePink);

            XRControlStyle detailReportStyleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleHeader, out detailReportStyleHeader);

            // The header row is added first so it becomes the top row of the table. Its cell order
            // has to match the data cells that BuildPartOfEventTable and the loop append.
            var headerRow = new XRTableRow();
            notchDepthTable.Rows.Add(headerRow);
            headerRow.Styles.Style = detailReportStyleHeader;

            var cell = new XRTableCell();
            // Every header text is looked up with the same key, preTranslationStr plus an
            // underscore, and the English text is passed as the default.
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Start time");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            headerRow.Cells.Add(cell);
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch duration [ms]");

            cell = new XRTableCell();
            headerRow.Cells.Add(cell);
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Channels");

            cell = new XRTableCell();
            headerRow.Cells.Add(cell);
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch Depth [%]");

            // Resets the detail band's own position to the page origin. Among the six table
            // methods, only this one does so.
            Detail.LocationFloat = new DevExpress.Utils.PointFloat(0, 0);
            
            // One data row per notch event, in list order.
            for (int i = 0; i < notchDepthList.Count; i++)
            {
                var detailRow = new XRTableRow();
                notchDepthTable.Rows.Add(detailRow);

                // The row index parity picks the style: row 0 is gray, row 1 pink, row 2 gray
                // again, giving alternating bands.
                if (i % 2 == 0)
                    detailRow.EvenStyleName = detailReportStyleGray.Name;
                else
                    detailRow.EvenStyleName = detailReportStylePink.Name;

                // The wrapped event data supplies both the shared columns and the Deviation shown
                // as notch depth.
                var curEvent = notchDepthList[i].NotchEventData;
                // Appends the three shared cells. The depth cell added next lands in the fourth
                // column, under "Notch Depth [%]".
                BuildPartOfEventTable(GMTOffset, curEvent, ref detailRow);

                cell = new XRTableCell();
                // Deviation is formatted with its default ToString, so the number format follows
                // the current culture.
                cell.Text = curEvent.Deviation.ToString();
                detailRow.Cells.Add(cell);
            }
            // EndInit ends the batched update. HeightF is read after it so that the value includes
            // every added row.
            notchDepthTable.EndInit();

            // Worked example: a table placed at 127 with a height of 80 moves the offset to 127 +
            // 80 + 6 = 213, where the next caption will start.
            DetailBandPostionY += notchDepthTable.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_TWO_TABLES;
        }

        /// <summary>
        /// Adds the notch THD section in the same layout as the depth table. The last column shows
        /// the voltage THD, which is stored on the NotchEvent wrapper itself rather than on its
        /// event data.
        /// </summary>
        private void AddNotchTHDTable(List<NotchEvent> notchTHDList,
                                        float notchTHDPercentLimit,
                                        PQZTimeSpan GMTOffset,
                                        string preTranslationStr,
                                        ExportIEEE519Task IEEE519Report)
        {

            // For example, a limit of 5 gives the default caption "Notch THD limit is 5 %". The
            // translation key is the bare prefix plus an underscore.
            var notchTHDPercentLimitLabel = new XRLabel
            {
                LocationF = new System.Drawing.PointF(0, DetailBandPostionY),
                Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch THD limit is " + notchTHDPercentLimit.ToString() + " %"),
                WidthF = _pageWidth,
            };

            // Moves the offset past the caption and the label-to-table margin before the table is
            // positioned.
            DetailBandPostionY += notchTHDPercentLimitLabel.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_LABEL_TO_TABLE;
            Detail.Controls.Add(notchTHDPercentLimitLabel);

            var notchTHDTable = new XRTable
            {
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true,
                WidthF = _pageWidth
            };
            // Attached before BeginInit, as in the other sections, so the rows added below belong
            // to a table already in the band.
            Detail.Controls.Add(notchTHDTable);

            notchTHDTable.BeginInit();
            notchTHDTable.LocationF = new System.Drawing.PointF(0, DetailBandPostionY);

            XRControlStyle detailReportStyleGray;
            // Style lookup by kind. The gray and pink names are read inside the loop, so both must
            // exist when rows are present.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleGray, out detailReportStyleGray);

            XRControlStyle detailReportStylePink;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStylePink, out detailReportStylePink);

            XRControlStyle detailReportStyleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleHeader, out detailReportStyleHeader);

            var headerRow = new XRTableRow();
            notchTHDTable.Rows.Add(headerRow);
            headerRow.Styles.Style = detailReportStyleHeader;

            // Header cells are added in column order: start time, duration, channels, then THD,
            // matching the data cells added below.
            var cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Start time");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch duration [ms]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Channels");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Voltage THD [%]");
            headerRow.Cells.Add(cell);


            for (int i = 0; i < notchTHDList.Count; i++)
            {
                var detailRow = new XRTableRow();
                notchTHDTable.Rows.Add(detailRow);

                // Even indexes get gray and odd indexes get pink, so consecutive rows alternate.
                if (i % 2 == 0)
                    detailRow.EvenStyleName = detailReportStyleGray.Name;
                else
                    detailRow.EvenStyleName = detailReportStylePink.Name;

                // Only the shared columns come from NotchEventData. The THD value is read from the
                // wrapper two lines down.
                var curEvent = notchTHDList[i].NotchEventData;
                BuildPartOfEventTable(GMTOffset, curEvent, ref detailRow);

                cell = new XRTableCell();
                // NotchTHD is formatted with default ToString, so no rounding or fixed precision
                // is applied.
                cell.Text = notchTHDList[i].NotchTHD.ToString();
                detailRow.Cells.Add(cell);
            }
            notchTHDTable.EndInit();

            // Advances the offset by the finished table height plus the inter-table margin, which
            // fixes where the next section begins.
            DetailBandPostionY += notchTHDTable.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_TWO_TABLES;
        }

        /// <summary>
        /// Adds the notch area section in the same four-column layout. The last column shows
        /// NotchArea from the wrapper, and the caption gives the area limit without a percent sign.
        /// </summary>
        private void AddNotchAreaTable(List<NotchEvent> notchAreaList,
                                        float notchAreaLimit,
                                        PQZTimeSpan GMTOffset,
                                        string preTranslationStr,
                                        ExportIEEE519Task IEEE519Report)
        {

            // For example, a limit of 22800 gives the default text "Notch area limit is 22800".
            var notchAreaLimitLabel = new XRLabel
            {
                LocationF = new System.Drawing.PointF(0, DetailBandPostionY),
                Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch area limit is " + notchAreaLimit.ToString()),
                WidthF = _pageWidth,
            };

            // Offset arithmetic matches the other sections: label height plus the label-to-table
            // margin.
            DetailBandPostionY += notchAreaLimitLabel.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_LABEL_TO_TABLE;
            Detail.Controls.Add(notchAreaLimitLabel);

            var notchAreaTable = new XRTable
            {
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true,
                WidthF = _pageWidth
            };
            Detail.Controls.Add(notchAreaTable);

            notchAreaTable.BeginInit();
            // The table's top edge is the offset after the caption, so the caption and table never
            // overlap.
            notchAreaTable.LocationF = new System.Drawing.PointF(0, DetailBandPostionY);

            XRControlStyle detailReportStyleGray;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleGray, out detailReportStyleGray);

            XRControlStyle detailReportStylePink;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStylePink, out detailReportStylePink);

            XRControlStyle detailReportStyleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleHeader, out detailReportStyleHeader);

            var headerRow = new XRTableRow();
            notchAreaTable.Rows.Add(headerRow);
            // The header row uses the header style, while data rows get their style names set per
            // index in the loop.
            headerRow.Styles.Style = detailReportStyleHeader;

            var cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Start time");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch duration [ms]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Channels");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            // The area column header carries no unit, unlike the depth and THD headers, which show
            // [%].
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Notch Area (A_N)");
            headerRow.Cells.Add(cell);


            for (int i = 0; i < notchAreaList.Count; i++)
            {
                var detailRow = new XRTableRow();
                notchAreaTable.Rows.Add(detailRow);

                // Alternation depends only on position in the list, not on any event value.
                if (i % 2 == 0)
                    detailRow.EvenStyleName = detailReportStyleGray.Name;
                else
                    detailRow.EvenStyleName = detailReportStylePink.Name;

                var curEvent = notchAreaList[i].NotchEventData;
                // The row receives start time, duration and channels before the area cell is
                // appended, keeping four cells per row.
                BuildPartOfEventTable(GMTOffset, curEvent, ref detailRow);

                cell = new XRTableCell();
                // NotchArea is printed with default formatting next to the shared event columns.
                cell.Text = notchAreaList[i].NotchArea.ToString();
                detailRow.Cells.Add(cell);
            }
            notchAreaTable.EndInit();

            // The offset after this call is the table bottom plus 6, where the next caption
            // starts.
            DetailBandPostionY += notchAreaTable.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_TWO_TABLES;
        }

        /// <summary>
        /// Adds a current TDD section whose caption is supplied by the caller. labelStr is the
        /// default text and translation is appended to the prefix to form its key. Rows have five
        /// cells: the three shared ones, the measured TDD value and the allowed limit.
        /// </summary>
        private void AddCurrentDistortionTDDTable(List<CurrentDistortionEvent> currentDistortionTDDList,
                                                PQZTimeSpan GMTOffset,
                                                string labelStr,
                                                string translation, 
                                                string preTranslationStr,
                                                ExportIEEE519Task IEEE519Report)
        {
            // Unlike the notch captions, this key includes the caller's translation suffix, so
            // each caller can provide its own caption text.
            var currentDistortionTDDLabel = new XRLabel
            {
                LocationF = new System.Drawing.PointF(0, DetailBandPostionY),
                Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_" + translation, labelStr),
                WidthF = _pageWidth,
            };

            // The caption height plus the margin becomes the gap before the table.
            DetailBandPostionY += currentDistortionTDDLabel.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_LABEL_TO_TABLE;
            Detail.Controls.Add(currentDistortionTDDLabel);

            var currentDistortionTDDTable = new XRTable
            {
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true,
                WidthF = _pageWidth
            };
            Detail.Controls.Add(currentDistortionTDDTable);

            currentDistortionTDDTable.BeginInit();
            // Placed at the updated offset, with the same width as the caption.
            currentDistortionTDDTable.LocationF = new System.Drawing.PointF(0, DetailBandPostionY);

            XRControlStyle detailReportStyleGray;
            // Gray and pink styles are fetched as in every section. Both are needed once the list
            // has at least one event.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleGray, out detailReportStyleGray);

            XRControlStyle detailReportStylePink;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStylePink, out detailReportStylePink);

            XRControlStyle detailReportStyleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleHeader, out detailReportStyleHeader);

            var headerRow = new XRTableRow();
            currentDistortionTDDTable.Rows.Add(headerRow);
            headerRow.Styles.Style = detailReportStyleHeader;

            var cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Start time");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Duration [ms]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Channels");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            // The fourth header labels the event's measured value, and the fifth labels the limit
            // from the wrapper.
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "TDD [% of I_L]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Allowed [% of I_L]");
            headerRow.Cells.Add(cell);


            for (int i = 0; i < currentDistortionTDDList.Count; i++)
            {
                var detailRow = new XRTableRow();
                currentDistortionTDDTable.Rows.Add(detailRow);

                // Alternating gray and pink rows by index parity, as in the other sections.
                if (i % 2 == 0)
                    detailRow.EvenStyleName = detailReportStyleGray.Name;
                else
                    detailRow.EvenStyleName = detailReportStylePink.Name;

                // CurrentDistortionEventData provides the shared columns and the measured Value.
                // EventLimit comes from the wrapper.
                var curEvent = currentDistortionTDDList[i].CurrentDistortionEventData;
                BuildPartOfEventTable(GMTOffset, curEvent, ref detailRow);

                cell = new XRTableCell();
                // The measured TDD value goes in the fourth column, under the TDD header.
                cell.Text = curEvent.Value.ToString();
                detailRow.Cells.Add(cell);

                cell = new XRTableCell();
                // The allowed limit goes in the fifth column, so each row shows value and limit
                // side by side.
                cell.Text = currentDistortionTDDList[i].EventLimit.ToString();
                detailRow.Cells.Add(cell);
            }
            currentDistortionTDDTable.EndInit();

            // Offset advances by the table height and margin, ready for the following section.
            DetailBandPostionY += currentDistortionTDDTable.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_TWO_TABLES;
        }

        /// <summary>
        /// Adds a current THD section laid out like the TDD section: a caller-supplied caption,
        /// then five columns ending with the measured THD and its allowed value.
        /// </summary>
        private void AddCurrentDistortionTHDTable(List<CurrentDistortionEvent> currentDistortionTHDList,
                                                PQZTimeSpan GMTOffset,
                                                string labelStr,
                                                string translation, 
                                                string preTranslationStr,
                                                ExportIEEE519Task IEEE519Report)
        {
            var currentDistortionTHDLabel = new XRLabel
            {
                LocationF = new System.Drawing.PointF(0, DetailBandPostionY),
                Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_" + translation, labelStr),
                WidthF = _pageWidth,
            };

            // Moves the offset below the caption before the table's location is set.
            DetailBandPostionY += currentDistortionTHDLabel.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_LABEL_TO_TABLE;
            Detail.Controls.Add(currentDistortionTHDLabel);

            var currentDistortionTHDTable = new XRTable
            {
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true,
                WidthF = _pageWidth
            };
            Detail.Controls.Add(currentDistortionTHDTable);

            currentDistortionTHDTable.BeginInit();
            // The table starts at the offset after the caption and margin.
            currentDistortionTHDTable.LocationF = new System.Drawing.PointF(0, DetailBandPostionY);

            XRControlStyle detailReportStyleGray;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleGray, out detailReportStyleGray);

            XRControlStyle detailReportStylePink;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStylePink, out detailReportStylePink);

            XRControlStyle detailReportStyleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleHeader, out detailReportStyleHeader);

            var headerRow = new XRTableRow();
            currentDistortionTHDTable.Rows.Add(headerRow);
            // The header style applies only to this first row.
            headerRow.Styles.Style = detailReportStyleHeader;

            var cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Start time");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Duration [ms]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Channels");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            // The THD columns are headed in plain percent, whereas the TDD and harmonic tables
            // head theirs as a percentage of I_L.
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "THD [%]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Allowed [%]");
            headerRow.Cells.Add(cell);


            for (int i = 0; i < currentDistortionTHDList.Count; i++)
            {
                var detailRow = new XRTableRow();
                currentDistortionTHDTable.Rows.Add(detailRow);

                // Row index parity selects gray or pink for each data row.
                if (i % 2 == 0)
                    detailRow.EvenStyleName = detailReportStyleGray.Name;
                else
                    detailRow.EvenStyleName = detailReportStylePink.Name;

                var curEvent = currentDistortionTHDList[i].CurrentDistortionEventData;
                // The shared cells are added first, so the measured value and limit fall under the
                // last two headers.
                BuildPartOfEventTable(GMTOffset, curEvent, ref detailRow);

                cell = new XRTableCell();
                // Measured THD from the event data, in default number format.
                cell.Text = curEvent.Value.ToString();
                detailRow.Cells.Add(cell);

                cell = new XRTableCell();
                // Allowed THD comes from the wrapper's EventLimit rather than from the event data.
                cell.Text = currentDistortionTHDList[i].EventLimit.ToString();
                detailRow.Cells.Add(cell);
            }
            currentDistortionTHDTable.EndInit();

            // The offset ends at the table bottom plus the inter-table margin.
            DetailBandPostionY += currentDistortionTHDTable.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_TWO_TABLES;
        }

        /// <summary>
        /// Adds a per-harmonic current distortion section with six columns: the three shared ones,
        /// the harmonic number, the measured level and the allowed level. Caption and key are built
        /// from the caller's labelStr and translation, as in the TDD and THD sections.
        /// </summary>
        private void AddCurrentDistortionHarmonicTable(List<CurrentDistortionEvent> currentDistortionHarmonicList,
                                                PQZTimeSpan GMTOffset,
                                                string labelStr,
                                                string translation,
                                                string preTranslationStr,
                                                ExportIEEE519Task IEEE519Report)
        {
            // The caption sits at the current offset, and the offset moves below it right after.
            var currentDistortionHarmonicLabel = new XRLabel
            {
                LocationF = new System.Drawing.PointF(0, DetailBandPostionY),
                Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_" + translation, labelStr),
                WidthF = _pageWidth,
            };

            // Label height plus margin, as in every section.
            DetailBandPostionY += currentDistortionHarmonicLabel.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_LABEL_TO_TABLE;
            Detail.Controls.Add(currentDistortionHarmonicLabel);

            var currentDistortionHarmonicTable = new XRTable
            {
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true,
                WidthF = _pageWidth
            };
            Detail.Controls.Add(currentDistortionHarmonicTable);

            currentDistortionHarmonicTable.BeginInit();
            // The table's top edge is the offset just computed.
            currentDistortionHarmonicTable.LocationF = new System.Drawing.PointF(0, DetailBandPostionY);

            XRControlStyle detailReportStyleGray;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleGray, out detailReportStyleGray);

            XRControlStyle detailReportStylePink;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStylePink, out detailReportStylePink);

            XRControlStyle detailReportStyleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DetailReportStyleHeader, out detailReportStyleHeader);

            var headerRow = new XRTableRow();
            currentDistortionHarmonicTable.Rows.Add(headerRow);
            // The header row sits above the data rows that follow.
            headerRow.Styles.Style = detailReportStyleHeader;

            var cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Start time");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Duration [ms]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Channels");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            // Column that holds the harmonic number for each row.
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "#");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Distortion level [% of I_L]");
            headerRow.Cells.Add(cell);

            cell = new XRTableCell();
            cell.Text = IEEE519Report.TranslateOrSetDefault(preTranslationStr + "_", "Allowed [% of I_L]");
            headerRow.Cells.Add(cell);


            for (int i = 0; i < currentDistortionHarmonicList.Count; i++)
            {
                var detailRow = new XRTableRow();
                currentDistortionHarmonicTable.Rows.Add(detailRow);

                // Alternating gray and pink by row index.
                if (i % 2 == 0)
                    detailRow.EvenStyleName = detailReportStyleGray.Name;
                else
                    detailRow.EvenStyleName = detailReportStylePink.Name;

                var curEvent = currentDistortionHarmonicList[i].CurrentDistortionEventData;
                // The three shared cells come first, and the harmonic number cell is appended
                // right after them.
                BuildPartOfEventTable(GMTOffset, curEvent, ref detailRow);
                
                cell = new XRTableCell();
                // The harmonic number comes from the wrapper and goes in the fourth column, before
                // the measured level.
                cell.Text = currentDistortionHarmonicList[i].EventHarmonicNum.ToString();
                detailRow.Cells.Add(cell);

                cell = new XRTableCell();
                // The measured distortion level from the event data fills the fifth column.
                cell.Text = curEvent.Value.ToString();
                detailRow.Cells.Add(cell);

                cell = new XRTableCell();
                // The allowed level for that harmonic fills the sixth and last column.
                cell.Text = currentDistortionHarmonicList[i].EventLimit.ToString();
                detailRow.Cells.Add(cell);
            }
            currentDistortionHarmonicTable.EndInit();

            // Final offset update, leaving the margin before any section added next.
            DetailBandPostionY += currentDistortionHarmonicTable.HeightF;
            DetailBandPostionY += MARGIN_BETWEEN_TWO_TABLES;
        }


        /// <summary>
        /// Create the common part of the event details,
        /// that show together in all event types of the report.
        /// </summary>
        /// <param name="GMTOffset">Time offset.</param>
        /// <param name="curEvent">Event to show.</param>
        /// <param name="detailRow">Detail row to build.</param>
        private void BuildPartOfEventTable(PQZTimeSpan GMTOffset, PQEvent curEvent, ref XRTableRow detailRow)
        {
            // The stored start time is shifted by the caller's offset before formatting. For
            // example, a start of 10:00:00.000 with a +2 h offset is printed as 12:00:00.000.
            PQZDateTime dateTime = curEvent.StartTime + GMTOffset;

            // The format string comes from the shared localization settings and includes the date
            // and milliseconds, so the printed time follows the configured locale.
            string format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.FullDateMilisec, true);
            string strDateTime = dateTime.DateTime.ToString(format);

            var cell = new XRTableCell();
            cell.Text = strDateTime;
            detailRow.Cells.Add(cell);

            cell = new XRTableCell();
            // The duration is printed as total milliseconds, including any fraction. For example,
            // 1.5 s prints as 1500.
            cell.Text = curEvent.Duration.TotalMilliseconds.ToString();
            detailRow.Cells.Add(cell);

            cell = new XRTableCell();
            // Channels are joined with commas and no spaces, so three channels print as three
            // values separated by two commas. An empty collection gives an empty cell.
            cell.Text = string.Join(",", curEvent.Channels);
            detailRow.Cells.Add(cell);
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the component container only during explicit disposal and only if it was
            // set. The base class is always disposed afterward.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
