/*
 * Lays out a power-quality compliance report on MasterReportBase by placing labels and tables in
 * the Detail band at computed coordinates. AddFirstPage works from its own local coordinates that
 * start at zero. AddSecondPage and AddThirdPage read and advance the inherited PositionY, so each
 * block they add lands below the one before it. Both hand the band to base helpers,
 * AddComplianceHeaderLabels and AddSummaryTables, and take the Y value those return as the new
 * absolute position. Vertical steps come from each control's HeightF at the moment it is read,
 * plus fixed gaps of 10, 20, 100 and 400 units.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using TelroLor;
using FENROBEX.PowerQuality.Results;
using FENROBEX.CommonReport;
using FENROBEX.PowerQuality;
using FENROBEX.Data.PowerQuality;
using FENROBEX.Tasks.ExportGOSTTask;

namespace FENROBEX.Tasks.ExportGOSTTask
{
    /// <summary>
    /// Builds the compliance report as three parts on one base report: a title page with an
    /// approval block, a test protocol with client and instrument tables, and a results page. All
    /// controls go into the Detail band, including the approval block. Every cell value is static
    /// text or left blank for filling in by hand.
    /// </summary>
    public class GOSTMasterReport : MasterReportBase
    {        
        /// <summary>
        /// Blank underline printed wherever a value is to be written in by hand. Its measured width
        /// also sets the column width and spacing of the approval block, so changing its length
        /// moves that whole block.
        /// </summary>
        private const string EMPTY_FILED_TO_FILL = "___________________";

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Adds no setup of its own and passes the style set, side margin and orientation to the
        /// base. Content appears only once the Add...Page methods are called.
        /// </summary>
        public GOSTMasterReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin, bool reportInLandscape = false)
            : base(styleContainer, sideMargin, reportInLandscape)
        { }

        /// <summary>
        /// Places the title, the standard reference, the method note and the measuring-point line
        /// down the left edge, then a two-column approval block lower and to the right. Positions
        /// come from the local labelY starting at 0, so this method neither reads nor changes
        /// PositionY.
        /// </summary>
        public void AddFirstPage()
        {
            #region Добавление заголовка

            float lablelX = 0;
            float labelY = 0;

            XRControlStyle bigTextStyle;
            // The bool result is ignored, so a missing LabelStyle_BigText entry is not reported
            // here and the label simply takes whatever the out variable holds.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.LabelStyle_BigText, out bigTextStyle);

            XRLabel headerLabel = new XRLabel();
            Detail.Controls.Add(headerLabel);
            headerLabel.Styles.Style = bigTextStyle;
            headerLabel.LocationF = new PointF(lablelX, labelY);
            headerLabel.TextAlignment = TextAlignment.MiddleCenter;
            headerLabel.WidthF = _pageWidth;
            headerLabel.Multiline = true;
            headerLabel.CanGrow = true;

            headerLabel.Text = "Oтчет по качеству электрической энергии";            
            // HeightF is read before printing, so the step uses the label's design height. Any
            // growth allowed by CanGrow happens only when the report is rendered and is not
            // counted in labelY.
            labelY += headerLabel.HeightF;

            XRLabel standartLabel = new XRLabel();
            Detail.Controls.Add(standartLabel);
            standartLabel.Styles.Style = bigTextStyle;
            
            standartLabel.TextAlignment = TextAlignment.MiddleCenter;
            standartLabel.LocationF = new PointF(lablelX, labelY);
            standartLabel.WidthF = _pageWidth;
            standartLabel.Multiline = true;
            standartLabel.CanGrow = true;

            standartLabel.Text = "В соответствии с ГОСТ 32144-2013";            
            labelY += standartLabel.HeightF;

            labelY += 10;

            #endregion

            #region Добавление паспорта Методы измерений показателей качества электрической энергии 
            // Unlike the two title labels, this one gets no style. It joins Detail only in the
            // AddRange at the end of the method, but its position is fixed here all the same.
            XRLabel methodsLabel = new XRLabel();

            methodsLabel.LocationF = new PointF(lablelX, labelY);
            methodsLabel.WidthF = _pageWidth;

            methodsLabel.Multiline = true;
            methodsLabel.CanGrow = true;

            methodsLabel.Text = "Методы измерений показателей качества электрической энергии в соответствии с ГОСТ 30804.4.30-2013 (IEC 61000-4-30:2008, MOD), степень соответствия – модифицированная.";
            labelY += methodsLabel.HeightF;

            XRLabel measuringPointLabel = new XRLabel();

            measuringPointLabel.LocationF = new PointF(lablelX, labelY);
            measuringPointLabel.WidthF = _pageWidth;
            measuringPointLabel.Multiline = true;
            measuringPointLabel.CanGrow = true;

            measuringPointLabel.Text = "Точка измерений: " + EMPTY_FILED_TO_FILL;
            labelY += measuringPointLabel.HeightF;

            // Width of the blank underline as measured by the printing system's graphics. It is
            // used both as the width of a fill-in column and as the distance from the left column
            // to the right column.
            float signXStep = PrintingSystem.Graph.MeasureString(EMPTY_FILED_TO_FILL).Width;            

            // Leaves a large vertical gap so the approval block sits well below the title text
            // rather than directly under it.
            labelY += 400;

            // Right-aligns the block: two columns of signXStep plus a 20-unit gap, with the
            // remaining margin taken from the extra half step. For example, with _pageWidth 650
            // and signXStep 150, X = 650 - 375 = 275. The right column then starts at 275 + 150 +
            // 20 = 445 and ends at 595, which leaves 55 before the edge.
            lablelX = _pageWidth - 2.5f * signXStep;

            XRLabel approveLabel = new XRLabel();
            approveLabel.LocationF = new PointF(lablelX, labelY);
            approveLabel.WordWrap = true;
            approveLabel.Text = "Утверждаю";

            labelY += approveLabel.HeightF;
                        
            XRLabel directorPosLabel = new XRLabel();
            directorPosLabel.LocationF = new PointF(lablelX, labelY);
            directorPosLabel.WordWrap = true;
            directorPosLabel.Text = "Руководитель";
            
            labelY += directorPosLabel.HeightF;
            
            XRLabel organizationLabel = new XRLabel();
            organizationLabel.LocationF = new PointF(lablelX, labelY);
            organizationLabel.WordWrap = true;
            organizationLabel.Text = "Организация";

            labelY += organizationLabel.HeightF;

            // The signature blank and the blank in the right column share one Y. From here down,
            // each row holds a left item at lablelX and a right item at lablelX + signXStep + 20.
            XRLabel signLabel = new XRLabel();
            signLabel.LocationF = new PointF(lablelX, labelY);
            signLabel.WidthF = signXStep;
            signLabel.CanGrow = true;
            signLabel.WordWrap = true;
            signLabel.Text = EMPTY_FILED_TO_FILL;

            XRLabel organizationLabel2 = new XRLabel();
            organizationLabel2.LocationF = new PointF(lablelX + signXStep + 20, labelY);
            organizationLabel2.WidthF = signXStep;
            organizationLabel2.Text = EMPTY_FILED_TO_FILL;

            labelY += organizationLabel.HeightF;

            XRLabel signLabel2 = new XRLabel();
            signLabel2.LocationF = new PointF(lablelX , labelY);
            signLabel2.WordWrap = true;
            signLabel2.Text = "Подпись";

            // Captions for the row above: "Подпись" under the signature line and "Ф.И.О" under the
            // right blank.
            XRLabel nameLabel = new XRLabel();
            nameLabel.LocationF = new PointF(lablelX + signXStep + 20, labelY);
            nameLabel.WordWrap = true;
            nameLabel.Text = "Ф.И.О";

            labelY += nameLabel.HeightF;

            XRLabel signLabel3 = new XRLabel();
            signLabel3.LocationF = new PointF(lablelX, labelY);
            signLabel3.WidthF = signXStep;
            signLabel3.WordWrap = true;
            signLabel3.CanGrow = true;
            signLabel3.Text = EMPTY_FILED_TO_FILL;
            
            // The year blank shares the row with the left underline signLabel3. The caption "Дата"
            // is placed under the left column on the next row.
            XRLabel nameLabel2 = new XRLabel();
            nameLabel2.LocationF = new PointF(lablelX + signXStep + 20, labelY);
            nameLabel2.WordWrap = true;
            nameLabel2.CanGrow = true;
            nameLabel2.Text = "20___г.";

            labelY += nameLabel2.HeightF;

            XRLabel signLabel4 = new XRLabel();
            signLabel4.LocationF = new PointF(lablelX, labelY);
            signLabel4.WordWrap = true;
            signLabel4.CanGrow = true;
            signLabel4.Text = "Дата";

            labelY += signLabel4.HeightF;

            // The approval block sits in the Detail band with the title labels. labelY is not
            // reset, so these controls keep the offsets built up from the title labels plus the
            // 400 gap.
            Detail.Controls.AddRange(new XRControl[] { approveLabel, directorPosLabel, organizationLabel, signLabel, organizationLabel2, signLabel2, nameLabel, signLabel3, nameLabel2, signLabel4 });
            
            // Title and note labels are attached after the approval block. Their positions were
            // already fixed above, so the order of attachment does not change the layout.
            Detail.Controls.AddRange(new XRControl[] { headerLabel, standartLabel, methodsLabel, measuringPointLabel});
            #endregion
        }

        /// <summary>
        /// Adds the protocol heading, a note, and the seven-row client table. It then lets
        /// AddComplianceHeaderLabels add its content and finishes with a blank instrument table of
        /// a header and three rows. PositionY is advanced after each block, so the next caller
        /// continues below the instrument table.
        /// </summary>
        public void AddSecondPage (ComplianceSummary complianceSummary, PQZTimeSpan GMTOffset, 
            string componentVirualName, string feederName, string componentUnitType, string reportVersion, 
            string limitNumOfDigitsAfterPointDouble, string preTranslationStr, BaseReportTask baseReport)
        {
            #region Добавлние номера протокола
            float lablelX = 0;
            
            XRControlStyle bigTextStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.LabelStyle_BigText, out bigTextStyle);

            XRLabel protocolHeaderLabel = new XRLabel();
            Detail.Controls.Add(protocolHeaderLabel);
            protocolHeaderLabel.Styles.Style = bigTextStyle;
            // Starts at the shared PositionY rather than at 0, so this content follows whatever
            // was placed before the call.
            protocolHeaderLabel.LocationF = new PointF(lablelX, PositionY);
            protocolHeaderLabel.WidthF = _pageWidth;
            protocolHeaderLabel.Multiline = true;
            protocolHeaderLabel.CanGrow = true;

            protocolHeaderLabel.Text = "Протокол испытания электрической энергии";
            protocolHeaderLabel.TextAlignment = TextAlignment.MiddleCenter;
            PositionY += protocolHeaderLabel.HeightF;

            PositionY += 10;
            #endregion

            #region Разяснительный текст

            XRLabel protocolTestLabel = new XRLabel();
            protocolTestLabel.LocationF = new PointF(lablelX, PositionY);
            protocolTestLabel.WidthF = _pageWidth;
            protocolTestLabel.Multiline = true;
            protocolTestLabel.CanGrow = true;

            protocolTestLabel.Text = @"Настоящий протокол испытаний относится только к пункту контроля  и срокам проведения испытаний указанным в разделе 4 «Показатели и нормы качества электрической энергии».";            
            PositionY += protocolTestLabel.HeightF;

            // The label is attached after PositionY has moved on, which does no harm because its
            // LocationF was already taken from the earlier value.
            Detail.Controls.Add(protocolTestLabel);

            PositionY += 20;
            #endregion

            #region Заказчик
            XRControlStyle defaultTableCellStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableCellStyle_Default, out defaultTableCellStyle);

            XRTable clientIfnoTable = new XRTable();
            Detail.Controls.Add(clientIfnoTable);
            clientIfnoTable.LocationF = new PointF(lablelX, PositionY);
            clientIfnoTable.WidthF = _pageWidth;
            clientIfnoTable.TextAlignment = TextAlignment.MiddleCenter;
            // KeepTogether false lets the table split across a page break instead of jumping whole
            // to the next page.
            clientIfnoTable.KeepTogether = false;
            clientIfnoTable.CanGrow = true;
            clientIfnoTable.Borders = BorderSide.All;

            // У нас это табличка 7х3 ( 7 строк 3 столбцов).
            XRControlStyle reportTableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle_Voltage, out reportTableHeaderStyle);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out reportTableHeaderStyle);
            // A narrow number column, with the label and value columns sharing the rest equally.
            // For example, with _pageWidth 650 each of the two is (650 - 20) / 2 = 315, so the
            // widths add back to 20 + 315 + 315 = 650.
            float firstColumnWidth = 20f;
            float secondColumnWidth = (_pageWidth - firstColumnWidth) / 2.0f;
            // BeginInit holds off the table's own resizing of cells while rows and cells are
            // added, so the WidthF values set below take effect together at EndInit.
            clientIfnoTable.BeginInit();            
            XRTableRow tableRow = null;

            tableRow = new XRTableRow();

            XRTableCell tableCell = new XRTableCell();
            tableCell.Text = "1";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Заказчик (Название организации)";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);           

            tableCell = new XRTableCell();
            // Value cells are left empty for filling in by hand. Rows 3 and 7 are the only ones
            // whose value column carries fixed text.
            tableCell.Text = "";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            clientIfnoTable.Rows.Add(tableRow);
            
            tableRow = new XRTableRow();

            tableCell = new XRTableCell();
            tableCell.Text = "2";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Адрес организации";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            clientIfnoTable.Rows.Add(tableRow);

            tableRow = new XRTableRow();

            tableCell = new XRTableCell();
            tableCell.Text = "3";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Цель испытания";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Испытания на соответствие требованиям ГОСТ 32144-2013";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            clientIfnoTable.Rows.Add(tableRow);

            tableRow = new XRTableRow();

            tableCell = new XRTableCell();
            tableCell.Text = "4";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Адрес проведения испытаний (данные пункта контроля КЭ)";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            clientIfnoTable.Rows.Add(tableRow);

            tableRow = new XRTableRow();

            tableCell = new XRTableCell();
            tableCell.Text = "5";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Место проведения испытаний (обозначение на схеме)";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            clientIfnoTable.Rows.Add(tableRow);

            tableRow = new XRTableRow();

            tableCell = new XRTableCell();
            tableCell.Text = "6";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Центр питания:";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            clientIfnoTable.Rows.Add(tableRow);

            tableRow = new XRTableRow();

            tableCell = new XRTableCell();
            tableCell.Text = "7";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Методика контроля КЭ";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Методы измерений показателей качества электрической энергии в соответствии с ГОСТ 30804.4.30-2013 (IEC 61000-4-30:2008, MOD), степень соответствия – модифицированная.";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            clientIfnoTable.Rows.Add(tableRow);            

            clientIfnoTable.EndInit();

            // Read after EndInit, when the table's height covers all seven rows. The 20 added next
            // is the gap before the following block.
            PositionY += clientIfnoTable.HeightF;

            PositionY += 20;
            #endregion 
            #region Средства измерений
            // The base helper draws into the same Detail band and returns a Y coordinate.
            // Everything placed after this call depends on that return value.
            float labelY = AddComplianceHeaderLabels (Detail, complianceSummary, GMTOffset,
            componentVirualName, feederName, componentUnitType, reportVersion, preTranslationStr,
            baseReport);

            // The returned value replaces PositionY outright, so it is treated as an absolute
            // position in the band and not as an increment.
            this.PositionY = labelY ;

            // Integer division, so the five columns can fall slightly short of the page. For
            // example, with _pageWidth 652 each cell is 130, and 5 × 130 = 650 leaves 2 units
            // uncovered.
            int tableCellWidth = _pageWidth / 5;
            
            // Reuses the variable for a new instrument table. The client table created earlier
            // stays in Detail, since it was already added.
            clientIfnoTable = new XRTable();
            Detail.Controls.Add(clientIfnoTable);
            clientIfnoTable.LocationF = new PointF(lablelX, PositionY);
            clientIfnoTable.HeightF = 100;
            clientIfnoTable.WidthF = _pageWidth;
            clientIfnoTable.TextAlignment = TextAlignment.MiddleCenter;
            clientIfnoTable.KeepTogether = false;
            clientIfnoTable.CanGrow = true;
            clientIfnoTable.Borders = BorderSide.All;

           clientIfnoTable.BeginInit();
            
            tableRow = new XRTableRow();

            clientIfnoTable.Rows.Add(tableRow);            

            // The default cell style is applied to the header row only. The blank rows below keep
            // the table's own settings.
            tableRow.Styles.Style = defaultTableCellStyle;

            tableCell = new XRTableCell();
            tableCell.Text = "Наименование СИ";
            ((XRLabel)tableCell).Multiline = true;
            tableCell.WidthF = tableCellWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Тип СИ";
            ((XRLabel)tableCell).Multiline = true;
            tableCell.WidthF = tableCellWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Заводской номер ,год выпуска";
            ((XRLabel)tableCell).Multiline = true;
            tableCell.WidthF = tableCellWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Номер свидетельства о проверке и дата проверки";
            ((XRLabel)tableCell).Multiline = true;
            tableCell.WidthF = tableCellWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Дата очередной проверки";
            ((XRLabel)tableCell).Multiline = true;
            tableCell.WidthF = tableCellWidth;
            tableRow.Cells.Add(tableCell);

            // Three blank rows for instrument entries. Each has a fixed height of 50, with CanGrow
            // and CanShrink off, so the space stays the same whether or not text is present.
            for (int i = 0; i < 3; i++)
            {
                tableRow = new XRTableRow();
                tableRow.CanShrink = false;
                tableRow.CanGrow = false;
                tableRow.HeightF = 50;
                clientIfnoTable.Rows.Add(tableRow);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = tableCellWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = tableCellWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = tableCellWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = tableCellWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = tableCellWidth;
                tableRow.Cells.Add(tableCell);
            }

            clientIfnoTable.EndInit();
            // Leaves PositionY below the instrument table, which is where a later AddThirdPage
            // call begins.
            PositionY += clientIfnoTable.HeightF;
            #endregion
        }

        /// <summary>
        /// Adds the results heading, the test-conditions caption and a blank conditions table. It
        /// then places the base summary tables, followed by the conclusion and signature lines.
        /// Each block advances PositionY, and the gap after the summary tables is measured from the
        /// Y that AddSummaryTables returns.
        /// </summary>
        public void AddThirdPage(ComplianceSummary complianceSummary,
            ComplianceParametersSelection complianceParametersSelection, string preTranslationStr, BaseReportTask baseReport)
        {
            #region Добавление заголовка
            float lablelX = 0;

            XRControlStyle bigTextStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.LabelStyle_BigText, out bigTextStyle);

            XRLabel protocolHeaderLabel = new XRLabel();
            Detail.Controls.Add(protocolHeaderLabel);
            protocolHeaderLabel.Styles.Style = bigTextStyle;
            // Begins at the shared PositionY, so the output follows the previous method's content
            // rather than the top of the band.
            protocolHeaderLabel.LocationF = new PointF(lablelX, PositionY);
            protocolHeaderLabel.WidthF = _pageWidth;
            protocolHeaderLabel.Multiline = true;
            protocolHeaderLabel.CanGrow = true;

            protocolHeaderLabel.Text = "Результаты измерений показателей качества электрической энергии";
            protocolHeaderLabel.TextAlignment = TextAlignment.MiddleCenter;
            PositionY += protocolHeaderLabel.HeightF;

            PositionY += 10;
            #endregion

            #region Условия проведения испытаний

            XRLabel conditionLabel = new XRLabel();
            conditionLabel.LocationF = new PointF(lablelX, PositionY);
            conditionLabel.WidthF = _pageWidth;
            conditionLabel.Multiline = true;
            conditionLabel.CanGrow = true;

            conditionLabel.Text = "Условия проведения испытаний (за весь период)";
            PositionY += conditionLabel.HeightF;

            Detail.Controls.Add(conditionLabel);
            #endregion


            #region Условия проведения испытаний
            XRControlStyle defaultTableCellStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableCellStyle_Default, out defaultTableCellStyle);

            XRTable conditionsTable = new XRTable();
            Detail.Controls.Add(conditionsTable);
            conditionsTable.LocationF = new PointF(lablelX, PositionY);
            // Initial height only. With CanGrow on, the table's height after EndInit is what
            // advances PositionY.
            conditionsTable.HeightF = 100;
            conditionsTable.WidthF = _pageWidth;
            conditionsTable.TextAlignment = TextAlignment.MiddleCenter;
            conditionsTable.KeepTogether = false;
            conditionsTable.CanGrow = true;
            conditionsTable.Borders = BorderSide.All;

            XRControlStyle reportTableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle_Voltage, out reportTableHeaderStyle);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out reportTableHeaderStyle);
            // Header cells are a fifth of the width and sub-cells a tenth, so each quantity header
            // sits over exactly one "Мин"/"Макс" pair. For example, with _pageWidth 650 the
            // headers are 130 each and the sub-cells 65 each, and both rows add up to 650.
            float firstColumnWidth = _pageWidth / 5.0f;
            float secondColumnWidth = _pageWidth / 10.0f;
            conditionsTable.BeginInit();

            XRTableCell tableCell;
            XRTableRow tableRow = null;

            // The first row gets the default cell style, while the "Мин"/"Макс" row added next
            // keeps the table's settings.
            tableRow = new XRTableRow();
            conditionsTable.Rows.Add(tableRow);
            tableRow.Styles.Style = defaultTableCellStyle;

            tableCell = new XRTableCell();
            tableCell.Text = "Температура [C]";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Атмосферное давление, Па [мм.рт.ст]";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Относителная влажность [%]";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Частота сети электропитания";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Напряжение питания, [B]";
            tableCell.WidthF = firstColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableRow = new XRTableRow();
            conditionsTable.Rows.Add(tableRow);

            tableCell = new XRTableCell();
            tableCell.Text = "Мин";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Макс";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Мин";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Макс";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Мин";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Макс";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Мин";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Макс";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Мин";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            tableCell = new XRTableCell();
            tableCell.Text = "Макс";
            tableCell.WidthF = secondColumnWidth;
            tableRow.Cells.Add(tableCell);

            // Two blank rows of ten cells each, height 50, matching the "Мин"/"Макс" column layout
            // above for hand-entered readings.
            for (int i = 0; i < 2; i++)
            {
                tableRow = new XRTableRow();
                tableRow.HeightF = 50;
                conditionsTable.Rows.Add(tableRow);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                tableCell.Text = "";
                tableCell.CanGrow = false;
                tableCell.CanShrink = false;
                tableCell.WidthF = secondColumnWidth;
                tableRow.Cells.Add(tableCell);
            }

            conditionsTable.EndInit();
            PositionY += conditionsTable.HeightF;
            #endregion

            // Gap between the conditions table and the tables added by AddSummaryTables.
            PositionY += 20;

            #region Добавление норм нв ПКЭ и результатов измерений
            // Like AddComplianceHeaderLabels, this base helper draws into Detail and returns a Y
            // coordinate. That value plus a 100-unit gap becomes the absolute PositionY for the
            // conclusion block.
            float labelY = AddSummaryTables(Detail, complianceSummary, complianceParametersSelection, preTranslationStr, baseReport);
            PositionY = labelY + 100;
            #endregion 

            #region Добавление ЗАКЛЮЧЕНИЯ
            // Conclusion and signature lines are stacked one under another, each starting at the
            // current PositionY and moving it down by its own design height.
            XRLabel conditionLabel1 = new XRLabel();
            
            Detail.Controls.Add(conditionLabel1);
            
            conditionLabel1.LocationF = new PointF(lablelX, PositionY);
            conditionLabel1.WidthF = _pageWidth;
            conditionLabel1.Multiline = true;
            conditionLabel1.CanGrow = true;

            conditionLabel1.Text = "Заключение ___________________";
            PositionY += conditionLabel1.HeightF;

            XRLabel conditionLabel2 = new XRLabel();

            Detail.Controls.Add(conditionLabel2);

            conditionLabel2.LocationF = new PointF(lablelX, PositionY);
            conditionLabel2.WidthF = _pageWidth;
            conditionLabel2.Multiline = true;
            conditionLabel2.CanGrow = true;

            conditionLabel2.Text = "Инженер –испытатель (Ф.И.О) ___________________";
            PositionY += conditionLabel2.HeightF;

            XRLabel conditionLabel3 = new XRLabel();

            Detail.Controls.Add(conditionLabel3);

            conditionLabel3.LocationF = new PointF(lablelX, PositionY);
            conditionLabel3.WidthF = _pageWidth;
            conditionLabel3.Multiline = true;
            conditionLabel3.CanGrow = true;

            conditionLabel3.Text = "Техник -испытатель (Ф.И.О) ___________________";
            // PositionY ends below the last signature line, so any later content added by a caller
            // continues from there.
            PositionY += conditionLabel3.HeightF;
            #endregion 
        }
    }
}
