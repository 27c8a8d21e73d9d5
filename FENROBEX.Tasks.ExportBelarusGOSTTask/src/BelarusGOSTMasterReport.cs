/*
 * Builds a fill-in test protocol for power-quality measurements as a DevExpress report derived
 * from MasterReportBase. A caller calls the public page methods in turn, and each one adds labels,
 * tables or subreports to a band. AddFirstPage lays out its block from a local y of zero. The
 * second and third pages place their controls starting from the inherited PositionY cursor and
 * push it down, and AddFourPage resets that cursor below its own title. The order of the calls
 * therefore decides where each block lands. The AddSummaryTables override splits the compliance
 * summaries into a statistics subreport and an events subreport, and a footer label numbers the
 * sheets from the page index while the document is printed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using System.Drawing.Printing;
using FENROBEX.CommonReport;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using TelroLor;

namespace FENROBEX.Tasks.ExportBelarusGOSTTask
{
    public partial class BelarusGOSTMasterReport : MasterReportBase
    {
        #region Constants
        /// <summary>
        /// Placeholder blank that AddFirstPage only measures: its printed width sets how wide the
        /// approval block in the right margin is.
        /// </summary>
        private const string EMPTY_FILED_TO_FILL = @"_______________";
        #endregion

        /// <summary>
        /// Passes the style set, side margin and orientation to the base report unchanged and adds
        /// no setup of its own.
        /// </summary>
        public BelarusGOSTMasterReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin, bool reportInLandscape = false) : 
            base(styleContainer, sideMargin, reportInLandscape)
        {

        }

        /// <summary>
        /// Print every page separately.
        /// </summary>
        public void AddFirstPage()
        {
            // Tracks placement in local variables starting at zero and never reads or writes
            // PositionY, so this block is laid out from the top of the Detail band whatever the
            // cursor holds.
            float xLocationInReportHeader = 0;
            float yLocationInReportHeader = 0;

            float maxStringWidth = 0;

            // Width of the placeholder text as measured by the printing system's graphics, used
            // below as the unit for the approval block width.
            float constPageStringSize = PrintingSystem.Graph.MeasureString(EMPTY_FILED_TO_FILL).Width;
            // Left edge of the approval block: the block keeps 2.5 placeholder widths at the right
            // edge. For example, with _pageWidth 750 and a measured width of 100, this gives 500,
            // so the label sits at x 500 and is 250 wide.
            maxStringWidth = _pageWidth - 2.5f*constPageStringSize;
            //Подпись центра питания
            String[] reportSignTxt = new string[]
            {
                "«Утверждаю»:",
                "Начальник ОУКЭ",
                "РУП «Примерсеть»",
                @"_______________ __________",
                @"«_____» ___________20___г."
            };

            // Five-line approval stamp, right-aligned on the page by its LocationF and centred
            // inside its own box, with one array entry per printed line.
            var reportSign = new XRLabel
            {
                WidthF = _pageWidth - maxStringWidth ,
                LocationF = new PointF(maxStringWidth, yLocationInReportHeader),
                WordWrap = true,
                Multiline =  true,
                CanGrow = true,
                TextAlignment = TextAlignment.MiddleCenter,
                Lines = reportSignTxt

            };
            // Advances by the label's current HeightF, not by any height it gains through CanGrow
            // while printing, then leaves a fixed 60-unit gap before the title.
            yLocationInReportHeader += reportSign.HeightF;
            yLocationInReportHeader += 60;

            //Текст протокола
            xLocationInReportHeader = 0;
            XRControlStyle СontrolStyle;
            // If the style key is missing, TryGetValue leaves the out variable null, and PageTitle
            // then assigns a null style.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.FormatBelarusGOST, out СontrolStyle);
            // The shared protocol title spans the full page width at the running y, so it comes
            // out centred under the approval block.
            XRLabel pageReportName = PageTitle(xLocationInReportHeader, yLocationInReportHeader, СontrolStyle, _pageWidth);
            yLocationInReportHeader += pageReportName.HeightF;
            yLocationInReportHeader += 20;


            // Full-width paragraph that names the standards and subsections used for the measuring
            // methods. The embedded line break forces the text to wrap after the first phrase.
            var protocolMetrixMethric = new XRLabel
            {
                TextAlignment = TextAlignment.MiddleLeft,
                LocationF = new PointF(xLocationInReportHeader, yLocationInReportHeader),
                WidthF = _pageWidth,
                WordWrap = true,
                Multiline = true,
                CanGrow = true,
                Text = 
                "Методы измерений показателей качества электрической энергии в соответствуют\n ГОСТ 30804.4.30"+
                "(подразделы 5.1, 5.3 - 5.5, 5.7 - 5.9, 5.12), ГОСТ 32144"+
                "(подразделы 4.2.1 - 4.2.6, 4.3.1 - 4.3.2), ГОСТ 33073(подраздел 6).",
            };

            // A fixed 20-unit gap separates the methods paragraph from the measurement-point line.
            yLocationInReportHeader += protocolMetrixMethric.HeightF;
            yLocationInReportHeader += 20;

            // Blank measurement-point line to be filled in by hand, placed directly under the
            // methods paragraph with no extra gap.
            var protocolSynchPoint = new XRLabel
            {
                LocationF = new PointF(xLocationInReportHeader, yLocationInReportHeader),
                WidthF = _pageWidth,
                Multiline = true,
                CanGrow = true,
                Text = "Точка измерений: _________________________________________________________.",
            };
            yLocationInReportHeader += protocolSynchPoint.HeightF;

            // All four controls go into Detail in one call. Their positions were fixed when they
            // were created, so the order in the array does not affect the layout.
            Detail.Controls.AddRange(new XRControl[] { reportSign, pageReportName, protocolMetrixMethric, protocolSynchPoint});         
        }

        /// <summary>
        /// Print every page separately.
        /// </summary>
        public void AddSecondPage(ComplianceSummary complianceSummary,
            PQZTimeSpan GMTOffset,
            string componentVirualName,
            string feederName,
            string componentUnitType,
            string reportVersion,
            string limitNumOfDigitsAfterPointDouble,
            string preTranslationStr,
            BaseReportTask baseReport)
        {
            // The x coordinate stays zero for every control. The y variable only places the title,
            // and everything after it uses PositionY.
            float xLocationInReportHeader = 0;
            float yLocationInReportHeader = 0;

            //Текст протокола
            XRControlStyle СontrolStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.FormatBelarusGOST, out СontrolStyle);
            // The title goes at y zero regardless of PositionY, while the controls after it are
            // stacked from PositionY. They line up under the title only when PositionY is zero on
            // entry.
            XRLabel pageReportName = PageTitle(xLocationInReportHeader, yLocationInReportHeader, СontrolStyle, _pageWidth);
            Detail.Controls.Add(pageReportName);
            // The cursor moves past the title plus a 40-unit gap before the disclaimer paragraph
            // is placed.
            PositionY += pageReportName.HeightF;
            PositionY += 40;

            // Full-width disclaimer saying the protocol covers only the energy at the checkpoint
            // and over the period named in later items, and that it may not be reprinted without
            // permission.
            var ttext = new XRLabel
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = _pageWidth,
                Multiline = true,
                CanGrow = true,
                Text =
                "Настоящий протокол испытаний относится только к электрической энергии в пункте контроля, указанном в пунктах 4-6 протокола, "+
                "за период испытаний, определенный в пункте 9 протокола. Полная или частичная перепечатка настоящего протокола испытаний без разрешения "+
                "электротехнической лаборатории отдела учета и качества электроэнергии РУП «Примерсеть» не допускается.",
            };
            PositionY += ttext.HeightF;
            Detail.Controls.Add(ttext);
            PositionY += 20;

            //Описание таблицы с верхней информацией
            XRControlStyle tableStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableData, out tableStyle);
            // Borders on all sides draw the grid of the numbered details table. KeepTogether false
            // lets DevExpress split the table across a page boundary instead of moving it whole to
            // the next page.
            var detailsTable = new XRTable
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = _pageWidth,
                TextAlignment = TextAlignment.MiddleLeft,
                KeepTogether = false,
                CanGrow = true,
                Borders = BorderSide.All
            };
            Detail.Controls.Add(detailsTable);

            XRControlStyle rowStyleLeft;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.RowDataLeft, out rowStyleLeft);
            XRControlStyle rowStyleRight;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.RowDataRight, out rowStyleRight);

            //Описание таблицы с верхней информацией
            int leftPadding = 4;
            float columnADataWidth = 20;
            // Three columns: a narrow number column and two equal halves of what remains. For
            // example, with _pageWidth 750 each half is (750 - 20) / 2 = 365.
            float columnWidth = (_pageWidth - columnADataWidth) / 2;
            // Rows and cells are added between BeginInit and EndInit, so the table lays them out
            // once instead of after each addition.
            detailsTable.BeginInit();

            // Each row follows the same pattern: a centred item number, a left-padded caption, and
            // a value cell. The headerCell and styleRow variables are reused and reassigned for
            // every cell and row.
            XRTableCell headerCell;
            XRTableRow styleRow = null;
            styleRow = new XRTableRow();
            headerCell = new XRTableCell();
            headerCell.Text = "1";
            headerCell.TextAlignment = TextAlignment.MiddleCenter;
            headerCell.WidthF = columnADataWidth;
            styleRow.Cells.Add(headerCell);

            // Captions get a 4-unit left padding so their text does not touch the cell border.
            headerCell = new XRTableCell();
            headerCell.Text = "Заказчик (Название организации)";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;

            styleRow.Cells.Add(headerCell);

            // An empty value cell leaves space for the customer name to be written in by hand.
            headerCell = new XRTableCell();
            headerCell.Text = "";
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);
            detailsTable.Rows.Add(styleRow);

            styleRow = new XRTableRow();
            headerCell = new XRTableCell();
            headerCell.Text = "2";
            headerCell.TextAlignment = TextAlignment.MiddleCenter;
            headerCell.WidthF = columnADataWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Адрес организации";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "";
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);
            detailsTable.Rows.Add(styleRow);

            styleRow = new XRTableRow();
            headerCell = new XRTableCell();
            headerCell.Text = "3";
            headerCell.TextAlignment = TextAlignment.MiddleCenter;
            headerCell.WidthF = columnADataWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Цель испытания";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            // Item 3 is the only value cell prefilled in this block. It lists the power-quality
            // parameters under test, each with its subsection of the standard, and it relies on
            // CanGrow on the table to fit the long text.
            headerCell = new XRTableCell();
            headerCell.Text = "Определение значений показателей качества электрической энергии и их сопоставимости с установленными требованиями "+
            "к качеству электроэнергии в интервале времени мониторинга (отклонение частоты подраздел 4.2.1 ГОСТ 32144, медленные изменения "+
            "напряжения подраздел 4.2.2 ГОСТ 32144, колебания напряжения и фликер подраздел 4.2.3 ГОСТ 32144, несинусоидальность напряжения "+
            "подраздел 4.2.4 ГОСТ 32144, несимметрия напряжений в трехфазных системах подраздел 4.2.5 ГОСТ 32144, прерывания напряжения "+
            "подраздел 4.3.1 ГОСТ 32144, провалы напряжения и перенапряжения подраздел 4.3.2 ГОСТ 32144).";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);
            detailsTable.Rows.Add(styleRow);

            styleRow = new XRTableRow();
            headerCell = new XRTableCell();
            headerCell.Text = "4";
            headerCell.TextAlignment = TextAlignment.MiddleCenter;
            headerCell.WidthF = columnADataWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Адрес проведения испытаний (данные пункта контроля КЭ)";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "";     
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);
            detailsTable.Rows.Add(styleRow);


            styleRow = new XRTableRow();
            headerCell = new XRTableCell();
            headerCell.Text = "5";
            headerCell.TextAlignment = TextAlignment.MiddleCenter;
            headerCell.WidthF = columnADataWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Место проведения испытаний (обозначение на схеме)";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "";
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);
            detailsTable.Rows.Add(styleRow);

            styleRow = new XRTableRow();
            headerCell = new XRTableCell();
            headerCell.Text = "6";
            headerCell.TextAlignment = TextAlignment.MiddleCenter;
            // Unlike the other rows, the number cell of item 6 also gets the left padding, so its
            // digit shifts slightly inside the centred cell.
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnADataWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Центр питания:";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "";
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);
            detailsTable.Rows.Add(styleRow);

            styleRow = new XRTableRow();
            headerCell = new XRTableCell();
            headerCell.Text = "7";
            headerCell.TextAlignment = TextAlignment.MiddleCenter;
            headerCell.WidthF = columnADataWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Методика испытаний";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            // The method row's value cell is prefilled with the standards applied and, unlike the
            // other value cells, gets the same left padding as the captions.
            headerCell = new XRTableCell();
            headerCell.Text = "Испытания проводились в соответствии с ГОСТ 32144, ГОСТ 30804.4.30 и 33073-2014";
            headerCell.Padding = new PaddingInfo(leftPadding, 0, 0, 0);
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);
            detailsTable.Rows.Add(styleRow);
            detailsTable.EndInit();
           

            //Формиирование Протокола с таблицами сопоставимости
            PositionY += detailsTable.HeightF ;
            PositionY += 20;   //coord between tables

            // Base-class routine that adds the compliance header labels to Detail. The value it
            // returns is used as an absolute y, not as a height to add.
            float yLocationInReportHeaderPreviousPage = AddComplianceHeaderLabels(Detail, complianceSummary, GMTOffset, componentVirualName, feederName,
                                                                                  componentUnitType, reportVersion, preTranslationStr, baseReport);

            // Replaces the cursor with the position the header labels ended at, so the third page
            // continues below them.
            PositionY = yLocationInReportHeaderPreviousPage;
        }

        /// <summary>
        /// Adds sections 10 to 12: an instrument list with blank rows, an instrument error table, a
        /// summed-error note, and a test-conditions grid. Every block is stacked from the current
        /// PositionY.
        /// </summary>
        public void AddThirdPage(ComplianceSummary complianceSummary, ComplianceParametersSelection complianceParametersSelection, string preTranslationStr, BaseReportTask baseReport)
        {
            // All blocks on this page start at the left edge, so only PositionY changes between
            // them.
            float xLocationInReportHeader = 0;

            //Текст протокола
            XRControlStyle headerLabelStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.FormatBelarusGOST, out headerLabelStyle);
            // Heading for section 10. Its style is set after the control is added to the band,
            // through Styles.Style.
            var xrMethric = new XRLabel
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = _pageWidth,
                Multiline = true,
                CanGrow = true,
                Text = "10 Перечень средств измерений (СИ)",
                TextAlignment = TextAlignment.MiddleLeft
            };
            Detail.Controls.Add(xrMethric);
            // Applies the heading style looked up above. If that key was missing, this assigns
            // null.
            xrMethric.Styles.Style = headerLabelStyle;

            PositionY += xrMethric.HeightF;
            PositionY += 4;
                        
            //Описание таблицы с верхней информацией
            XRControlStyle tableStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableData, out tableStyle);
            // Five equal columns fill the page width. For example, with _pageWidth 750 each is
            // 150.
            float metricColumnWidth = _pageWidth / 5;

            
            // The explicit HeightF of 100 is a starting size. The rows added below carry their own
            // heights: 50 for the header and 40 for each blank row.
            var detailsTable = new XRTable
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                HeightF = 100,
                WidthF = _pageWidth,
                TextAlignment = TextAlignment.MiddleCenter,
                KeepTogether = false,
                CanGrow = true,
                Borders = BorderSide.All
            };
            Detail.Controls.Add(detailsTable);

            detailsTable.BeginInit();
            XRTableRow styleRow = new XRTableRow();
            // A fixed 50-unit header row holds the wrapped column captions. The row is added to
            // the table before its style and cells are set.
            styleRow.HeightF = 50;
            detailsTable.Rows.Add(styleRow);
            styleRow.Styles.Style = tableStyle;
            XRTableCell headerCell;
            headerCell = new XRTableCell();
            headerCell.Text = "Наименование СИ";
            headerCell.Multiline = true;
            headerCell.WidthF = metricColumnWidth;
            styleRow.Cells.Add(headerCell);
            headerCell = new XRTableCell();
            headerCell.Text = "Тип СИ";
            headerCell.Multiline = true;
            headerCell.WidthF = metricColumnWidth;
            styleRow.Cells.Add(headerCell);
            headerCell = new XRTableCell();
            headerCell.Text = "Заводской номер ,год выпуска";
            headerCell.Multiline = true;
            headerCell.WidthF = metricColumnWidth;
            styleRow.Cells.Add(headerCell);
            headerCell = new XRTableCell();
            headerCell.Text = "Номер свидетельства о проверке и дата проверки";
            headerCell.Multiline = true;
            headerCell.WidthF = metricColumnWidth;
            styleRow.Cells.Add(headerCell);
            headerCell = new XRTableCell();
            headerCell.Text = "Дата очередной проверки";
            headerCell.Multiline = true;
            headerCell.WidthF = metricColumnWidth;
            styleRow.Cells.Add(headerCell);
                        
            // Adds exactly two blank rows for instruments. CanGrow and CanShrink are off on both
            // rows and cells, so each row keeps its 40 units as space for writing by hand.
            for (int i = 0; i < 2; i++)
            {
                styleRow = new XRTableRow();
                styleRow.CanShrink = false;
                styleRow.CanGrow = false;
                styleRow.HeightF = 40;
                detailsTable.Rows.Add(styleRow);
                headerCell = new XRTableCell();
                headerCell.Text = "";
                headerCell.CanGrow = false;
                headerCell.CanShrink = false;
                headerCell.WidthF = metricColumnWidth;
                styleRow.Cells.Add(headerCell);
                headerCell = new XRTableCell();
                headerCell.Text = "";
                headerCell.CanGrow = false;
                headerCell.CanShrink = false;
                headerCell.WidthF = metricColumnWidth;
                styleRow.Cells.Add(headerCell);
                headerCell = new XRTableCell();
                headerCell.Text = "";
                headerCell.CanGrow = false;
                headerCell.CanShrink = false;
                headerCell.WidthF = metricColumnWidth;
                styleRow.Cells.Add(headerCell);
                headerCell = new XRTableCell();
                headerCell.Text = "";
                headerCell.CanGrow = false;
                headerCell.CanShrink = false;
                headerCell.WidthF = metricColumnWidth;
                styleRow.Cells.Add(headerCell);
                headerCell = new XRTableCell();
                headerCell.Text = "";
                headerCell.CanGrow = false;
                headerCell.CanShrink = false;
                headerCell.WidthF = metricColumnWidth;
                styleRow.Cells.Add(headerCell);

            }
            detailsTable.EndInit();
            // Advances past the instrument table plus a 6-unit gap before the section 11 heading.
            PositionY += detailsTable.HeightF+6;

            //11 Границы допу
            var xrMethric11 = new XRLabel
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = _pageWidth,
                Multiline = true,
                CanGrow = true,
                Text = "11 Границы допускаемой погрешности СИ",
                TextAlignment = TextAlignment.MiddleLeft
            };
            // The section 11 heading reuses the section 10 style. The table below starts right
            // under it with no gap.
            Detail.Controls.Add(xrMethric11);
            xrMethric11.Styles.Style = headerLabelStyle;
            PositionY +=  xrMethric11.HeightF;

            //Таблица с границами допу
            detailsTable = new XRTable
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = _pageWidth,
                TextAlignment = TextAlignment.MiddleCenter,
                KeepTogether = false,
                CanGrow = true,
                Borders = BorderSide.All
            };
            // The error-limit table is added to Detail before its rows exist. Its cells are built
            // between BeginInit and EndInit below.
            Detail.Controls.Add(detailsTable);

            //Описание таблицы с ограниченнями
            float firstColWidth = 26;
            // A 26-unit number column followed by four equal columns. For example, with _pageWidth
            // 750 each is (750 - 26) / 4 = 181.
            float columnWidth = (_pageWidth - firstColWidth) / 4;
            // Extra height added to the measured line height so the rich text is not clipped at
            // the bottom of each row.
            int precisionMargin = 10;
            int columnWidthInPixels = (int)columnWidth;
            // Converts the truncated column width from report units to pixels. Despite the
            // variable name, the value is a width and is passed to the measuring call as the
            // wrapping width.
            int heightForSubheaderInPixels = ConvertFromReportUnitToPixels(columnWidthInPixels);
            // The longest header caption, tags included, is measured as the worst case. Its height
            // then sets one height for every row in the table.
            string testStirngWithEverySize = "<p align=\"center\">Дополнительная температурная погрешность Δдоп.Т</p>";
            // Measures with the font of headerCell, which at this point is the last cell created
            // in the instrument table, and wraps at the column width in pixels.
            float metricsLineHeightInPixels = PrintingSystem.Graph.MeasureString(testStirngWithEverySize, headerCell.Font, heightForSubheaderInPixels, StringFormat.GenericDefault).Height;
            // Converts the measured height back to report units and adds the 10-unit margin. For
            // example, at 96 pixels per inch with hundredths of an inch, 48 px becomes 50 and then
            // 60.
            float metricsLineHeight = ConvertFromPixelsToReportUnit((int)metricsLineHeightInPixels) + precisionMargin;
            detailsTable.BeginInit();
            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            // Every row in this table gets the same precomputed height instead of measuring its
            // own text.
            styleRow.HeightF = metricsLineHeight;

            // The number column holds plain cell text. The four wider columns hold their text in a
            // nested rich-text control created by the helper.
            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = firstColWidth;
            headerCell.Text = "№ п/п";
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            string htmltxt = "<p align=\"center\">Наименование измеряемого показателя</p>";

            // The helper places an 8-point rich-text control inside the cell and sets both to the
            // column width. The HTML paragraph alignment then centres the caption.
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);

            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">Основная погрешность Δосн</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">Температура окружающего воздуха Т, (<sup>о</sup>С)</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">Дополнительная температурная погрешность Δдоп.Т</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            // Each of the nine data rows repeats the same pattern: a plain number cell, then
            // rich-text cells for the quantity, its basic error, the ambient temperature range,
            // and the added error per degree.
            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "1";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            // Quantity names are passed without a paragraph tag. They still go through the
            // rich-text Html property, so sub and sup tags in later rows render as formatting.
            htmltxt = "Действующее (среднеквадратичное) значение напряжения переменного тока U, В";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            // Error limits are fixed text written into the template, not values taken from the
            // compliance data.
            htmltxt = "<p align=\"center\">±0,1 %Uн</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "2";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Действующее (среднеквадратичное) значение напряжения переменного тока (прерывания, провалы и перенапряжение) U, В";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,2 %Uн</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "3";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Частота переменного тока f, Гц";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">абсолютная ±0,01</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "4";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Коэффициент n-ной гармонической составляющей напряжения K<sub>U(n)</sub>, % (n=2…40)";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            // The harmonic row states two error rules in one cell: an absolute limit below a level
            // relative to the fundamental and a relative limit at or above it. The cell relies on
            // CanGrow for the extra length.
            htmltxt = "<p align=\"center\">абсолютная ±0,1 (K<sub>U(n)</sub><5% K<sub>U(1)</sub>) относительная ±5(K<sub>U(n)</sub>≥5 % K<sub>U(1)</sub>)</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "5";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Коэффициент суммарных гармонических составляющих напряжения K<sub>U,</sub> %";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">абсолютная ±0,25</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "6";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Коэффициент несимметрии напряжений по обратной последовательности K<sub>2U,</sub>, %";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">абсолютная ±0,15</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "7";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Коэффициент несимметрии напряжений по нулевой последовательности K<sub>0U,</sub> %";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">абсолютная ±0,15</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "8";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Кратковременная доза фликера Pst";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">относительная ±5 %</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.HeightF = metricsLineHeight;

            headerCell = new XRTableCell();
            headerCell.Text = "9";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.TextAlignment = TextAlignment.MiddleLeft;
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "Длительная доза фликера Plt";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">относительная ±5 %</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">От 20 <sup>о</sup>С до 26 <sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.CanGrow = true;
            headerCell.WidthF = columnWidth;
            htmltxt = "<p align=\"center\">±0,005 %/<sup>о</sup>С</p>";
            AddRichTextBoxToTableCell(headerCell, htmltxt, metricsLineHeight, columnWidth);
            styleRow.Cells.Add(headerCell);

            // Ends the error table's batch initialisation before its height is read to move the
            // cursor.
            detailsTable.EndInit();
            // No gap is added, so the summed-error note below starts flush with the bottom of the
            // table.
            PositionY += detailsTable.HeightF;

            // Rich-text line giving the summed instrument error as basic plus added temperature
            // error. It takes the font of the last cell built, not the 8-point font inside the
            // cells.
            var xrMethric14 = new XRRichText
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = _pageWidth,
                CanGrow = true,
                Html = "Границы суммарной погрешности СИ в соответствии с паспортом: ±Δ<sub>сумм</sub> = ±Δ(±Δ<sub>осн</sub> + ±Δ<sub>доп.Т</sub>)",
                TextAlignment = TextAlignment.MiddleLeft,
                Font = headerCell.Font
            };
            Detail.Controls.Add(xrMethric14);
            PositionY += xrMethric14.HeightF;

            // The section 12 heading sets its style inside the object initializer, unlike the
            // section 10 and 11 headings, which set it after creation.
            var xrMethric12 = new XRLabel
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                Styles = { Style = headerLabelStyle },
                WidthF = _pageWidth,
                Multiline = true,
                CanGrow = true,
                Text = "12 Условия проведения испытаний (за весь период)",
                TextAlignment = TextAlignment.MiddleLeft
            };
            Detail.Controls.Add(xrMethric12);
            PositionY += xrMethric12.HeightF;
                       
            //UsloviyaIspitaniy
            detailsTable = new XRTable
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = _pageWidth,
                TextAlignment = TextAlignment.MiddleCenter,
                KeepTogether = true,
                CanGrow = true,
                Borders = BorderSide.All
            };
            // KeepTogether is true for this conditions table, so DevExpress moves it whole to the
            // next page if it would be split.
            Detail.Controls.Add(detailsTable);

            //Описание таблицы
            firstColWidth = _pageWidth / 11;
            // Splits the page into 11 units: a label column of one unit and five quantity columns
            // of two units each. For example, with _pageWidth 770 this gives 70 and 140.
            columnWidth = firstColWidth * 2;
            
            // All four rows of the conditions grid are built between BeginInit and EndInit.
            detailsTable.BeginInit();

            // Only the caption row takes the table data style. The min/max row and the data rows
            // keep the defaults.
            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            styleRow.Styles.Style = tableStyle;
                       
            // Empty corner cell that lines up with the row labels in the first column below it.
            headerCell = new XRTableCell();
            headerCell.Text = "";      //Первая за места под длину
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Температура [C]";      
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Атмосферное давление, кПа";           
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Относителная влажность [%]";       
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Частота сети электропитания, Гц";          
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Напряжение питания, [B]";         
            headerCell.WidthF = columnWidth;
            styleRow.Cells.Add(headerCell);

            // Second header row: one empty unit, then a Min and a Max cell for each of the five
            // quantities. That is eleven single units, matching the caption row above, where each
            // quantity spans two units.
            styleRow = new XRTableRow();
            detailsTable.Rows.Add(styleRow);
            headerCell = new XRTableCell();
            headerCell.Text = "";      //Первая за места под длину
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Мин";      
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Макс";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Мин";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Макс";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Мин";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Макс";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Мин";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Макс";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Мин";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            headerCell = new XRTableCell();
            headerCell.Text = "Макс";
            headerCell.WidthF = firstColWidth;
            styleRow.Cells.Add(headerCell);

            // Labels for the two data rows: the measured result and the rated operating
            // conditions.
            string[] rowsItems = new string[]
            {
                @"Результат",
                @"Рабочие условия",
            };

            // Builds one row per label, each with the label cell followed by blank cells for the
            // min and max of every quantity.
            for (int i = 0; i < 2; i++)
            {
                styleRow = new XRTableRow();
                detailsTable.Rows.Add(styleRow);

                headerCell = new XRTableCell();
                headerCell.Text = rowsItems[i];      
                headerCell.WidthF = firstColWidth;
                styleRow.Cells.Add(headerCell);
                // Ten blank cells, two for each of the five quantities, keep the row at the same
                // 11 units as the header rows.
                for (int j = 0; j < 10; j++)
                {
                    headerCell = new XRTableCell();
                    headerCell.Text = "";
                    headerCell.WidthF = firstColWidth;
                    styleRow.Cells.Add(headerCell);
                }   
            }
            // PositionY is not advanced past this table when the method ends.
            detailsTable.EndInit();
        }

        /// <summary>
        /// Builds the conclusion page: the title at the top, a highlighted conclusion paragraph,
        /// the compliance summary subreports, the signature block, and a footnote. PositionY is
        /// reset to follow this layout.
        /// </summary>
        public void AddFourPage(ComplianceSummary complianceSummary, ComplianceParametersSelection complianceParametersSelection, string preTranslationStr, BaseReportTask baseReport)
        {
            float xLocationInReportHeader = 0;
            float yLocationInReportHeader = 0;

            XRControlStyle headerLabelStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.FormatBelarusGOST, out headerLabelStyle);
            // The title is placed at y zero and sized by its own HeightF, independent of where
            // earlier pages left the cursor.
            XRLabel pageReportName = PageTitle(xLocationInReportHeader, yLocationInReportHeader, headerLabelStyle, _pageWidth);
            Detail.Controls.Add(pageReportName);
            yLocationInReportHeader += pageReportName.HeightF;
            yLocationInReportHeader += 18;
            // Overwrites the cursor with the position below the title, discarding any value left
            // by earlier page methods.
            PositionY = yLocationInReportHeader;

            // Rich-text conclusion paragraph with a bold lead word, blue text on a light grey
            // background, set to the full page width.
            XRRichText resultLabel = new XRRichText();
            Detail.Controls.Add(resultLabel);
            resultLabel.BackColor = Color.LightGray;
            resultLabel.LocationF = new PointF(xLocationInReportHeader, PositionY);
            resultLabel.Html = 
                 "<b>Заключение.</b>Измерения проведены в соответствии с требованиями ГОСТ 30804.4.30, класс А. "+
                 "Из результатов испытаний ЭЭ на соответствие требованиям ГОСТ 32144 в пункте контроля, указанном в пунктах 4-6 протокола, за период "+
                 "времени, установленного в пункте 9 протокола, следует, что значения показателей качества электроэнергии:";
            resultLabel.ForeColor = Color.Blue;
            resultLabel.WidthF = (float)_pageWidth;

            // A 2-unit gap is kept after the conclusion paragraph, so the summary subreports start
            // almost directly below it.
            PositionY += resultLabel.HeightF + 2;

            xLocationInReportHeader = 0;
            // Таблица сопоставимости

            float summaryTablesHeight = AddSummaryTables(Detail, complianceSummary, complianceParametersSelection, preTranslationStr, baseReport);

            // AddSummaryTables returns an absolute Y position that already includes PositionY;
            // it replaces PositionY rather than being added to it.
            PositionY = summaryTablesHeight + 14;
                       
            // The signature block starts 14 units below the last subreport. The cursor then moves
            // past the block plus 8 units.
            var manualSignLabel = BuildManualSignLabel(xLocationInReportHeader, PositionY, _pageWidth);
            Detail.Controls.Add(manualSignLabel);
            PositionY += manualSignLabel.HeightF + 8;

            // Footnote pointing to an appendix page number left blank for manual entry. It is the
            // last control on the page, and the cursor is not advanced after it.
            XRLabel resultsCategoryLabel = new XRLabel
            {
                LocationF = new PointF(xLocationInReportHeader, PositionY),
                WidthF = (float)_pageWidth,
                Multiline = true,
                CanGrow = true,
                Text = "*Результаты измерений см. Приложение 1, стр._______________(выдаются по требованию заказчика).",
            };
            Detail.Controls.Add(resultsCategoryLabel);
        }

        /// <summary>
        /// Places another report as a subreport in the ReportHeader band at the current cursor, so
        /// successive calls stack subreports vertically.
        /// </summary>
        public void AddSubReportToHeaderGroupMasterReport(XtraReport baseReport, bool isSubReportOnlyOnPgae)
        {
            // The subreport keeps the HeightF it is created with. Only the cursor movement below
            // depends on the flag.
            XRSubreport subReport = new XRSubreport
            {
                LocationF = new PointF(0, PositionY),
                ReportSource = baseReport
            };

            // To prevent appear left over reports we set their height to 1 pixels.
            if (isSubReportOnlyOnPgae == true)
                PositionY++;
            else
                PositionY += subReport.HeightF;
            
            // Added to ReportHeader, not Detail, so these subreports and the page methods' Detail
            // controls go into different bands.
            ReportHeader.Controls.Add(subReport);
        }
        /// <summary>
        /// Nests a rich-text control inside a table cell so the cell can show HTML-formatted text.
        /// The height argument is not used when sizing the control.
        /// </summary>
        private void AddRichTextBoxToTableCell(XRTableCell dataCell, string htmltxt, float height, float width)
        {
           var richText = new XRRichText();
           dataCell.Controls.Add(richText);
           // The nested text always uses 8 points in the cell's font family, whatever size the
           // cell's own font has.
           richText.Font = new Font(dataCell.Font.FontFamily, 8);
           dataCell.CanGrow = true;
           dataCell.TextAlignment = TextAlignment.MiddleCenter;
           // The cell and the rich text get the same width, so the text wraps at the column edge.
           dataCell.WidthF = width;

           richText.CanGrow = true;
           richText.WidthF = width;
           richText.Html = htmltxt;
           // Borders on the nested control are removed, so only the table's cell borders are
           // drawn.
           richText.Borders = BorderSide.None;
           richText.TextAlignment = TextAlignment.MiddleCenter;
        }
        /// <summary>
        /// Splits the compliance summaries into statistics and events, builds a report for each,
        /// and places them as two subreports in the given band starting at PositionY. Returns the
        /// absolute y just below both.
        /// </summary>
        protected override float AddSummaryTables(Band reportContainer, ComplianceSummary complianceSummary, ComplianceParametersSelection complianceParametersSelection, string preTranslationStr, BaseReportTask baseReport)
        {
            // Starts from the cursor, so the return value is an absolute position and not a
            // height.
            float heightFirstPartArea = PositionY;
            float xLocationInReportHeader = 0;

            #region Statistics parameters
            List<ComplianceStatisticParamSummary> statisticParamSummaryList = new List<ComplianceStatisticParamSummary>();
            List<ComplianceEventParamSummary> eventParamSummaryList = new List<ComplianceEventParamSummary>();

            // Only items typed Statistics or Events are kept. Items of any other parameter type
            // are skipped without error.
            foreach (ComplianceBaseParamSummary currentParamSummery in complianceSummary.ParamsSummaryList)
            {
                if (currentParamSummery.ComplianceParameterType == FENROBEX.PowerQuality.Enums.ComplianceParameterEnum.Statistics)
                {
                    // The as-cast yields null if an item typed Statistics is not actually a
                    // ComplianceStatisticParamSummary, and that null is added to the list. The
                    // event branch does the same.
                    ComplianceStatisticParamSummary statisticParamSummery = currentParamSummery as ComplianceStatisticParamSummary;
                    statisticParamSummaryList.Add(statisticParamSummery);
                }
                else if (currentParamSummery.ComplianceParameterType == FENROBEX.PowerQuality.Enums.ComplianceParameterEnum.Events)
                {
                    ComplianceEventParamSummary evaluationParamSummery = currentParamSummery as ComplianceEventParamSummary;
                    eventParamSummaryList.Add(evaluationParamSummery);
                }
            }
            // The base implementation is called explicitly, so any override of AddStatisticTable
            // in this class would not be used here.
            XtraReport statisticTable = base.AddStatisticTable(statisticParamSummaryList, complianceParametersSelection, preTranslationStr, baseReport);
            #endregion
            #region Event parameters
            // The event table is built through a plain call, so an override of AddEventTable would
            // be the one used.
            XtraReport evaluationTable = AddEventTable(eventParamSummaryList, preTranslationStr, baseReport);
            #endregion

            XRSubreport statusSubreport = new XRSubreport();
            XRSubreport evaluationSubReport = new XRSubreport();

            statusSubreport.ReportSource = statisticTable;
            evaluationSubReport.ReportSource = evaluationTable;

            // The statistics subreport takes its height from the generated report's Detail band,
            // which that report must have. This keeps the evaluation subreport from being placed
            // over it.
            statusSubreport.HeightF = statisticTable.Bands[BandKind.Detail].HeightF;
            statusSubreport.LocationF = new PointF(xLocationInReportHeader, heightFirstPartArea);
            heightFirstPartArea += statusSubreport.HeightF;
            heightFirstPartArea += 10;

            // The evaluation subreport keeps its default height. The offset below uses that value,
            // not the real size of the event table.
            evaluationSubReport.LocationF = new PointF(xLocationInReportHeader, heightFirstPartArea);
            heightFirstPartArea += evaluationSubReport.HeightF;
            heightFirstPartArea += 10;

            // Both subreports go into the band that was passed in, which AddFourPage passes as
            // Detail.
            reportContainer.Controls.AddRange(new XRControl[] { statusSubreport, evaluationSubReport });
            // For example, with a cursor of 200, a Detail band of 300 and a default subreport
            // height of h, this returns 200 + 300 + 10 + h + 10.
            return heightFirstPartArea;
        }
       
        /// <summary>
        /// Shared title label with blank fields for the protocol number and date, centred across
        /// the given width. Called at the top of the first, second and fourth pages.
        /// </summary>
        public static XRLabel PageTitle(float xLocationInReportHeader, float yLocationInReportHeader, XRControlStyle titleControlStyle, float pageWidth)
        {
            var pageReportLabel = new XRLabel
            {
                Styles = { Style = titleControlStyle },
                TextAlignment =  TextAlignment.MiddleCenter,
                LocationF = new PointF(xLocationInReportHeader, yLocationInReportHeader),
                WidthF = pageWidth,
                Multiline = true,
                CanGrow = true,
                Text = 
                "Протокол №____________от «____» _____________ 20___ г.\n"+
                "испытаний электрической энергии на соответствие требованиям\nГОСТ 32144-2013",
            };
            return pageReportLabel;
        }

        /// <summary>
        /// Signature block with two blank lines for the people who did the measurements. Blank
        /// lines between the entries give room for handwritten signatures.
        /// </summary>
        public static XRLabel BuildManualSignLabel(float xLocationInReportHeader, float yLocationInReportHeader, float pageWidth)
        {
            var manualSignLabel = new XRLabel
            {
                LocationF = new PointF(xLocationInReportHeader, yLocationInReportHeader),
                WidthF = pageWidth,
                Multiline = true,
                CanGrow = true,
                Text = "Измерения произвели: \n\n_____________ / ______________________\n\n______________ /_______________________",
            };
            return manualSignLabel;
        }
        #region Auto resize
        /// <summary>
        /// Before a row prints, stretches the first child control of each cell to the row's height,
        /// so nested rich text fills the cell vertically.
        /// </summary>
        private void xrTableRow_BeforePrint(object sender, PrintEventArgs e)
        {
            // Throws InvalidCastException if the sender is not an XRTableRow, and likewise below
            // if a cell's first child is not XRRichText.
            XRTableRow row = (XRTableRow)sender;
            foreach (XRTableCell c in row.Cells)
            {
                // Assume only an XRRickText control contains in the table cell.
                if (c.Controls != null && 0 < c.Controls.Count)
                {
                    ((XRRichText)c.Controls[0]).HeightF = row.HeightF;
                }
            }
        }

        /// <summary>
        /// Before printing, sets a rich-text control's height to that of its grandparent. For a
        /// control nested in a table cell, that is the row.
        /// </summary>
        private void xrRichText1_BeforePrint(object sender, PrintEventArgs e)
        {
            XRRichText rtb = (XRRichText)sender;

            // Needs a parent and grandparent. A control placed directly in a band would have no
            // row above it, and the chained Parent access would fail.
            rtb.HeightF = ((XRRichText)sender).Parent.Parent.HeightF;
        }

        /// <summary>
        /// Measures the height that a rich-text control's text needs at the control's width, in the
        /// current ReportUnit, rounded to a whole number after adding one unit.
        /// </summary>
        private int GetTextHeight(XRRichText label)
        {
            // Clones the shared typographic format so the measurement does not change the static
            // instance.
            StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();

            // Calculate text height.
            string text = label.Text;
            SizeF sizeWithoutPadding = SizeF.Empty;
            float textHeight = 0.0f;
            float labelWidthWithoutPadding = 0.0f;

            // Each branch converts the width from report units to document units, measures there,
            // and converts the height back. Any ReportUnit not listed leaves the height at zero,
            // so the result is 1.
            switch (ReportUnit)
            {
                case ReportUnit.HundredthsOfAnInch:
                    // Hundredths of an inch are treated as inches and divided by 100, and padding
                    // is not subtracted in this branch. For example, WidthF 200 gives 2 in, which
                    // is 600 document units at 1/300 inch each.
                    labelWidthWithoutPadding = GraphicsUnitConverter.Convert(label.WidthF, GraphicsUnit.Inch, GraphicsUnit.Document) / 100f;
                    sizeWithoutPadding = BrickGraphics.MeasureString(text, label.Font, (int)labelWidthWithoutPadding, stringFormat, GraphicsUnit.Document);
                    textHeight = GraphicsUnitConverter.Convert(sizeWithoutPadding.Height, GraphicsUnit.Document, GraphicsUnit.Inch) * 100;
                    break;
                case ReportUnit.TenthsOfAMillimeter:
                    // Tenths of a millimetre: padding is subtracted first, then the value is
                    // converted as millimetres and divided by 10. The height is multiplied by 10
                    // on the way back.
                    labelWidthWithoutPadding = GraphicsUnitConverter.Convert(label.WidthF - label.Padding.Left - label.Padding.Right, GraphicsUnit.Millimeter, GraphicsUnit.Document) / 10f;
                    sizeWithoutPadding = BrickGraphics.MeasureString(text, label.Font, (int)labelWidthWithoutPadding, stringFormat, GraphicsUnit.Document);
                    textHeight = GraphicsUnitConverter.Convert(sizeWithoutPadding.Height, GraphicsUnit.Document, GraphicsUnit.Millimeter) * 10;
                    break;
                case ReportUnit.Pixels:
                    // In pixel units the width converts directly, with padding removed, and the
                    // height returns in pixels without scaling.
                    labelWidthWithoutPadding = GraphicsUnitConverter.Convert(label.WidthF - label.Padding.Left - label.Padding.Right, GraphicsUnit.Pixel, GraphicsUnit.Document);
                    sizeWithoutPadding = BrickGraphics.MeasureString(text, label.Font, (int)labelWidthWithoutPadding, stringFormat, GraphicsUnit.Document);
                    textHeight = GraphicsUnitConverter.Convert(sizeWithoutPadding.Height, GraphicsUnit.Document, GraphicsUnit.Pixel);
                    break;
            }

            // Round text height to the top.
            return (int)Math.Round(textHeight + 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Convert from ReportUnit to pixels.
        /// </summary>
        /// <param name="value">Input value.</param>
        /// <returns>Return pixels.</returns>
        private int ConvertFromReportUnitToPixels(float value)
        {
            // Only HundredthsOfAnInch is handled as inches. Every other ReportUnit is handled as
            // tenths of a millimetre.
            GraphicsUnit gu = (this.ReportUnit == ReportUnit.HundredthsOfAnInch) ? GraphicsUnit.Inch : GraphicsUnit.Millimeter;
            float divider = (gu == GraphicsUnit.Inch) ? 100 : 10;
            // Converts the value as whole inches or millimetres, then divides by 100 or 10. For
            // example, at 96 pixels per inch, 181 hundredths gives 17376 / 100, which rounds to
            // 174.
            return (int)Math.Round(GraphicsUnitConverter.Convert(value, gu, GraphicsUnit.Pixel) / divider);
        }

        /// <summary>
        /// Convert from pixels to ReportUnit.
        /// </summary>
        /// <param name="value">Input value.</param>
        /// <returns>Return ReportUnit.</returns>
        private float ConvertFromPixelsToReportUnit(int value)
        {
            // Uses the same unit choice as the pixel conversion above, so a round trip returns to
            // the same ReportUnit.
            GraphicsUnit gu = (this.ReportUnit == ReportUnit.HundredthsOfAnInch) ? GraphicsUnit.Inch : GraphicsUnit.Millimeter;
            int divider = (gu == GraphicsUnit.Inch) ? 100 : 10;
            // Reverse of the pixel conversion. For example, at 96 pixels per inch, 48 px is 0.5
            // in, which becomes 50 hundredths.
            return GraphicsUnitConverter.Convert(value, GraphicsUnit.Pixel, gu) * divider;
        }
        #endregion
        /// <summary>
        /// Ignores every argument and adds one page-number label to the bottom margin. The label's
        /// text is chosen for each page while printing.
        /// </summary>
        public override void AddCompliancePageInfo(string complianceName, string footerTag, string[] confVals, string preTranslationStr, BaseReportTask baseReport)
        {
            // The label is built with its PrintOnPage handler already attached.
            XRLabel xrPageInfo = CreateBelarusXRPageInfo();
            BottomMargin.Controls.Add(xrPageInfo);
        }

        /*
        It is an easy way to avoid making much changes in report engine...
        */
        public void AddPageBreakToHeaderMasterReport()
        {
            // Page break placed in ReportHeader at the current cursor, so content after it starts
            // on a new page.
            XRPageBreak pageBreak = new XRPageBreak();
            pageBreak.LocationF = new PointF(0, PositionY);
            // Moving the cursor by one unit puts the next control below the break and not at the
            // same y.
            PositionY++;
            ReportHeader.Controls.Add(pageBreak);
        }

        /// <summary>
        /// Full-width label, 25 units high, at the top-left of the margin band, with text aligned
        /// to its bottom-right corner and a white background.
        /// </summary>
        protected XRLabel CreateBelarusXRPageInfo()
        {
            var belarusPageInfo = new XRLabel
            {
                TextAlignment = TextAlignment.BottomRight,
                SizeF = new SizeF(_pageWidth, 25),
                LocationF = new PointF(0, 0),
                BackColor = Color.White
            };
            // Ties the label's text to the page index of each printed page.
            belarusPageInfo.PrintOnPage += xrLabel1_PrintOnPage;
            return belarusPageInfo;
        }

        /// <summary>
        /// Sets the footer text for each page index: the total sheet count on the first page, then
        /// sheet numbers that start again after the fifth page.
        /// </summary>
        private void xrLabel1_PrintOnPage(object sender, PrintOnPageEventArgs e)
        {
            XRLabel rtb = sender as XRLabel;

            // Index 0 is the first page, which shows the fixed total of five sheets instead of a
            // number.
            if (e.PageIndex == 0)
                rtb.Text = @"Всего листов: 5";
            else if (e.PageIndex > 0 && e.PageIndex <= 4)
            {
                // Indices 1 to 4 show 2 to 5, so the first page counts as sheet 1 without printing
                // the number.
                rtb.Text = $"{e.PageIndex+1}";
            }   
            else
            {
                // From index 5 on, numbering restarts: index 5 shows 1 and index 6 shows 2.
                rtb.Text = $"{e.PageIndex - 4}";
            }
        }
    }
}
