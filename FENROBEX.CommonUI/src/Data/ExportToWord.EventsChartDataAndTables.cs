/*
 * Turns chart data into Word export tables and turns a table description into an OpenXML Word
 * table. Three builders read extra data from an IChartLayoutProvider through GetAdditionalData and
 * fill WordTableData headers and rows: an events list filtered by visibility, masking and event
 * type; a trend summary with min, max and average values formatted as percent of nominal, angles
 * or power factor; and two UNIPEDE tables for dips and swells. CreateTable then takes a container
 * element with a TableLayoutSettings child and HeaderRow/Row children. It works out the table
 * width and equal column widths, then appends the properties, the grid, the header row and the
 * body rows, in that order.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
using System.Globalization;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;

#endregion

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        #region Private Methods

        /// <summary>
        /// Creates a <see cref="WordTableData"/> instance representing data to be used for export to Word document.
        /// </summary>
        /// <param name="chartLayoutProvider">The provider of the chart layout from where the data has to be extracted.</param>
        /// <returns>new instance of <see cref="WordTableData"/> containing columns headers and data rows.</returns>
        private static WordTableData CreateChartExportDataForEventsChartDataSource(IChartLayoutProvider chartLayoutProvider, string eventTypeToFilterBy)
        {
            // The provider's data source is expected to be an EventsChartDataSource; the `as` cast
            // gives null for any other type.
            var chartDataSource = chartLayoutProvider.ChartDataSource as EventsChartDataSource;

            WordTableData tableData = new WordTableData();
            // GetAdditionalData returns a task that is blocked on with .Result. The order of this
            // list drives both the headers and the cells of every row, so cell i of a row sits
            // under header i.
            List<EventColumnType> columnsToExport = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.ChartColumnsToExport)?.Result as List<EventColumnType>;

            foreach (var colToExport in columnsToExport)
            {
                tableData.ColumnsHeaders.Add(colToExport.Description());   
            }

            // Masked events are exported unless the provider returns a boxed true; a null result
            // or a non-bool result leaves this false.
            var hideMaskedEvents = false;
            var hideMsakedResult = chartLayoutProvider
                .GetAdditionalData(ExportAdditionalDataType.EventChartHideMaskedEvent).Result;
            if (hideMsakedResult != null && hideMsakedResult is bool)
                hideMaskedEvents = (bool)hideMsakedResult;

            foreach (var item in chartDataSource.GetAllEventsDataSourceList())
            {
                // Items hidden on the chart are skipped before any other check, so a hidden masked
                // event never reaches the mask test.
                if (!item.IsVisible)
                    continue;

                //if hideMaskedEvents is true and the event is masked then we don't export it
                if(hideMaskedEvents && item.Event.IsMask)
                    continue;

                // An event whose component cannot be resolved still gets exported, with the
                // translated "not available" text, or "N/A" by default, as its component name.
                if (!chartDataSource.TryGetComponentName(item.ComponentID, out string componentName))
                {
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }

                # region Check if event type is the same as evenType (if not it is displayed on RMS but not included in History Chart)
            
                // One list of strings is built per exported event and becomes one row of the
                // table.
                var colVal = new List<string>();
                // GetEventData turns the item into display strings for Word. An empty filter
                // exports every type. Otherwise the type comparison ignores case through ToLower,
                // so a filter of "dip" also keeps an event whose Type is "Dip".
                EventItem eventData = ExportDataUtils.GetEventData(item, componentName, ExportDataType.Word);
                
                //do not export events that are not of type eventTypeToFilterBy
                if (eventTypeToFilterBy != string.Empty && eventData.Type.ToLower() != eventTypeToFilterBy.ToLower())
                    continue;

                #endregion

                #region Column Names
                // Cells are appended in the same column order used for the headers. Each column
                // type with a case below adds the matching string field from eventData.
                foreach (var colToExport in columnsToExport)
                {
                    switch (colToExport)
                    {
                        case EventColumnType.ID:
                            colVal.Add(eventData.ID);
                            break;
                        case EventColumnType.Name:
                            colVal.Add(eventData.Name);
                            break;
                        case EventColumnType.Type:
                            colVal.Add(eventData.Type);
                            break;
                        case EventColumnType.Phase:
                            colVal.Add(eventData.Phase);
                            break;
                        case EventColumnType.Severity:
                            colVal.Add(eventData.Severity);
                            break;
                        case EventColumnType.StartTime:
                            colVal.Add(eventData.StartTime);
                            break;
                        case EventColumnType.EndTime:
                            colVal.Add(eventData.EndTime);
                            break;
                        case EventColumnType.Duration:
                            colVal.Add(eventData.Duration);
                            break;
                        case EventColumnType.Value:
                            colVal.Add(eventData.Value);
                            break;
                        case EventColumnType.Deviation:
                            colVal.Add(eventData.Deviation);
                            break;
                        case EventColumnType.EventSource:
                            colVal.Add(eventData.EventSource);
                            break;
                        case EventColumnType.ComponentName:
                            colVal.Add(eventData.ComponentName);
                            break;
                        case EventColumnType.Message:
                            colVal.Add(eventData.Message);
                            break;
                    }
                    #endregion
                }
                // The row is added only after every requested column has been visited.
                tableData.DataRows.Add(colVal);
            }
            return tableData;
        }

        /// <summary>
        /// Builds Word table data for Trend Summary list.
        /// </summary>
        private async Task<WordTableData> CreateTrendSummaryData(IChartLayoutProvider chartLayoutProvider)
        {
            // This culture is used for every number formatted below, including the angle values
            // turned into strings with ToString.
            var currentCulture = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            // These number decimal places are used only for rounding angle values. Percent and
            // power-factor values use decimalDigits instead.
            int percision = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

            WordTableData tableData = new WordTableData();
            // There are five fixed headers, and every row added below has exactly five cells in
            // this order: component, parameter, min, max, average.
            tableData.ColumnsHeaders.Add(SummaryChartColumnType.Component.Description());
            tableData.ColumnsHeaders.Add(SummaryChartColumnType.Parameter.Description());
            tableData.ColumnsHeaders.Add(SummaryChartColumnType.Min.Description());
            tableData.ColumnsHeaders.Add(SummaryChartColumnType.Max.Description());
            tableData.ColumnsHeaders.Add(SummaryChartColumnType.Average.Description());

            // Awaits the provider's trend summary. A missing result or one that is not a parameter
            // list gives a table that has headers but no rows.
            var msParameters = await chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.TrendSummary) as List<MeasurementParameterDataSource>;
            if (msParameters == null) return tableData;

            // These values are declared outside the loop, so item2 to item4 are cleared at the
            // start of each pass. Without that, a parameter without SummaryData would repeat the
            // previous parameter's values.
            string componentID = string.Empty, item1 = string.Empty, item2 = string.Empty, item3 = string.Empty, item4 = string.Empty;

            foreach (var msParameter in msParameters)
            {
                // Despite its name, componentID receives the component's display name, or the "not
                // available" text.
                componentID = GetComponentName(msParameter.ComponentID, chartLayoutProvider);
                item2 = item3 = item4 = string.Empty;
                // item1 holds the parameter's legend name. When values are shown as percent, the
                // nominal value is appended to it further down.
                item1 = CommonChartUtils.CreateParameterLegendName(chartLayoutProvider.ChartDataSource, msParameter, false, true, true, false);

                // Decides whether min, max and average are shown relative to the nominal value,
                // based on the chart display mode, the chart type and the parameter's units code.
                bool isNominalizationAllowed = CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, msParameter.GetUnitsCode());

                // When values are shown as percent, units becomes the percent description.
                // decimalDigits then uses the percentage decimal places, and otherwise the number
                // decimal places.
                string units = isNominalizationAllowed ? UnitsEnum.STD_PERCENT.Description() : msParameter.Units;

                //Load Decimals According to Units
                ushort decimalDigits = units == UnitsEnum.STD_PERCENT.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                // Only SummaryData carries Min, Max, Avg and Nominal. Any other data type leaves
                // the three value cells empty.
                var data = msParameter.Data as SummaryData;
                if (data != null)
                {
                    // When nominalization is allowed, units is already the percent description, so
                    // the nominal is formatted with the parameter's own unit and number decimals.
                    if (isNominalizationAllowed)
                    {
                        // The nominal is written in the parameter's own units with number
                        // decimals, so the reader can turn the percentages back into absolute
                        // values.
                        string formattedNominal = NumericFormatUtils.Format(data.Nominal, msParameter.Units, currentCulture, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                        item1 += " (" + NOMINAL_CAPTION + ": " + formattedNominal + ")";

                        //Set Decimals According to Units
                        decimalDigits = units == UnitsEnum.STD_PERCENT.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                        // Each value is divided by the nominal and scaled by
                        // ONE_HUNDRED_PERCENTAGE. For example, if that constant is 100, a Min of
                        // 207 with a Nominal of 230 gives 90.
                        float minPercent = (data.Min / data.Nominal) * ONE_HUNDRED_PERCENTAGE;
                        float maxPercent = (data.Max / data.Nominal) * ONE_HUNDRED_PERCENTAGE;
                        float avgPercent = (data.Avg / data.Nominal) * ONE_HUNDRED_PERCENTAGE;
                        string percentUnits = UnitsEnum.STD_PERCENT.Description();
                        // The three percentages share the percent unit, the culture and
                        // decimalDigits. A space is placed between the value and the unit.
                        item2 = NumericFormatUtils.Format(minPercent, percentUnits, currentCulture, decimalDigits, addSpaceBetweenValueAndUnits: true);
                        item3 = NumericFormatUtils.Format(maxPercent, percentUnits, currentCulture, decimalDigits, addSpaceBetweenValueAndUnits: true);
                        item4 = NumericFormatUtils.Format(avgPercent, percentUnits, currentCulture, decimalDigits, addSpaceBetweenValueAndUnits: true);
                    }
                    else
                    {
                        //Deal With Angle Radian Values
                        if (units == UnitsEnum.STD_RADIANS.Description().ToString())
                        {
                            // From0To360Degrees is used when the provider returns no angle mode. A
                            // non-null result is parsed from its ToString text into the enum.
                            AngleModeEnum selectedAngleMode = AngleModeEnum.From0To360Degrees;
                            var angleMode = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
                            if (angleMode != null) Enum.TryParse(angleMode.ToString(), out selectedAngleMode);
                            // The radian unit is replaced by the description for the chosen angle
                            // mode. It is then appended straight after each value, with no space.
                            units = CommonChartUtils.GetAngleDescription(selectedAngleMode);
                            // Math.Round drops trailing zeros in the text. For example, 89.99543
                            // rounded to 2 places becomes 90, which is written as "90" followed by
                            // the angle unit.
                            item2 = Math.Round(CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(data.Min, selectedAngleMode), percision).ToString(currentCulture) + units;
                            item3 = Math.Round(CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(data.Max, selectedAngleMode), percision).ToString(currentCulture) + units;
                            item4 = Math.Round(CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(data.Avg, selectedAngleMode), percision).ToString(currentCulture) + units;
                        }
                        else
                        {
                            //Deal With Power Factor Values
                            PowerFactorDisplayModeEnum selectedPowerFactorDisplayMode = PowerFactorDisplayModeEnum.Load;
                            // Load is used when the provider returns no display mode. Otherwise
                            // the mode is parsed from the result's text.
                            var powerfactorMode = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;
                            if (powerfactorMode != null) Enum.TryParse(powerfactorMode.ToString(), out selectedPowerFactorDisplayMode);
                            double convPowerFactorMin = data.Min;
                            string convPowerFactorMinUnits = units;
                            // NormalizeToCapIndIfNeeded may change both the value and its unit
                            // through ref. Min, max and average each start from their own copy of
                            // units, so a unit change made for one value does not carry over to
                            // the next.
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref convPowerFactorMinUnits, ref convPowerFactorMin, selectedPowerFactorDisplayMode);
                            item2 = NumericFormatUtils.Format(convPowerFactorMin, convPowerFactorMinUnits, currentCulture, decimalDigits,addSpaceBetweenValueAndUnits: true);
                            double convPowerFactorMax = data.Max;
                            string convPowerFactorMaxUnits = units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref convPowerFactorMaxUnits, ref convPowerFactorMax, selectedPowerFactorDisplayMode);
                            item3 = NumericFormatUtils.Format(convPowerFactorMax, convPowerFactorMaxUnits, currentCulture, decimalDigits,addSpaceBetweenValueAndUnits: true);
                            double convPowerFactorAvg = data.Avg;
                            string convPowerFactorAvgUnits = units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref convPowerFactorAvgUnits, ref convPowerFactorAvg, selectedPowerFactorDisplayMode);
                            item4 = NumericFormatUtils.Format(convPowerFactorAvg, convPowerFactorAvgUnits, currentCulture, decimalDigits, addSpaceBetweenValueAndUnits: true);
                        }
                    }
                }
                // A row is added even when Data is not SummaryData. In that case Min, Max and
                // Average stay empty.
                tableData.DataRows.Add(new List<string>() { componentID, item1, item2, item3, item4 });
            }

            return tableData;
        }

        /// <summary>
        /// Returns the component's name from the chart data source. If the lookup fails, it returns
        /// the translated "not available" text, defaulting to "N/A".
        /// </summary>
        private string GetComponentName(Guid compID, IChartLayoutProvider chartLayoutProvider)
        {
             if (!chartLayoutProvider.ChartDataSource.TryGetComponentName(compID, out string compName))
                {
                    compName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }
            return compName;
        }

        /// <summary>
        /// Creates a list of <see cref="WordTableData"/> instances representing data to be used for export to Word document.
        /// </summary>
        /// <param name="chartLayoutProvider">The provider of the chart layout from where the data has to be extracted.</param>
        /// <returns>new instance of <see cref="WordTableData"/> containing columns headers and data rows.</returns>
        private static List<WordTableData> CreateChartExportDataForUnipedeChartDataSource(IChartLayoutProvider chartLayoutProvider)
        {            
            var chartDataSource = chartLayoutProvider.ChartDataSource;

            // Blocks on the provider task for the UNIPEDE data. The result is expected to be a
            // UnipedeDataSource, since its header lists and row lists are read directly below.
            var result = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.UnipedeData)?.Result;
            var unipedeDataSource = result as UnipedeDataSource;

            // The returned list always has two entries: the dips table first, then the swells
            // table.
            var table = new List<WordTableData>();

            List<EventColumnType> dipsColumns = new List<EventColumnType>();
            WordTableData dipsTable = new WordTableData();

            // Headers follow DipsColunmnsHeader. The five duration-bucket columns get a translated
            // millisecond suffix, so a description D becomes "D (ms)" to match the UNIPEDE chart.
            foreach (EventColumnType eColType in unipedeDataSource.DipsColunmnsHeader)
            {
                var colName = eColType.Description();

                //add a space followed by the same of ms so that the export of time will be in line with UNIPEDE chart
                if (eColType == EventColumnType.EventsCount_10_200_ms
                || eColType == EventColumnType.EventsCount_200_500_ms
                || eColType == EventColumnType.EventsCount_500_1000_ms
                || eColType == EventColumnType.EventsCount_1000_5000_ms
                || eColType == EventColumnType.EventsCount_5000_60000_ms)
                {
                    colName += " (" + TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_ms", "ms") + ")";
                }

                dipsTable.ColumnsHeaders.Add(colName);
            }
            // Each dip row is filled by walking the same header list, so its cells line up with
            // the headers. Event counts are written with ToString.
            foreach (UnipedeDipsRowItemData row in unipedeDataSource.DipRows)
            {
                var dipRow = new List<string>();

                foreach (EventColumnType eColType in unipedeDataSource.DipsColunmnsHeader)
                {
                    switch(eColType)
                    {
                        case EventColumnType.ValueRangeCaption:
                            dipRow.Add(row.ValueRangeCaption);
                            break;
                        case EventColumnType.EventsCount_10_200_ms:
                            dipRow.Add(row.EventsCount_10_200_ms.ToString());
                            break;
                        case EventColumnType.EventsCount_200_500_ms:
                            dipRow.Add(row.EventsCount_200_500_ms.ToString());
                            break;
                        case EventColumnType.EventsCount_500_1000_ms:
                            dipRow.Add(row.EventsCount_500_1000_ms.ToString());
                            break;
                        case EventColumnType.EventsCount_1000_5000_ms:
                            dipRow.Add(row.EventsCount_1000_5000_ms.ToString());
                            break;
                        case EventColumnType.EventsCount_5000_60000_ms:
                            dipRow.Add(row.EventsCount_5000_60000_ms.ToString());
                            break;
                    }
                }
                // Each dip row is stored as one list of strings per range caption.
                dipsTable.DataRows.Add(dipRow);       
            }
            table.Add(dipsTable);
            
            // The swells table is built the same way as the dips table, but uses its own header
            // list and three duration buckets.
            WordTableData swellsTable = new WordTableData();

            // Only the 10–500, 500–5000 and 5000–60000 ms buckets get the translated millisecond
            // suffix. The value range caption column keeps its plain description.
            foreach (EventColumnType eColType in unipedeDataSource.SwellsColunmnsHeader)
            {
                var colName = eColType.Description();

                //add a space followed by the same of ms so that the export of time will be in line with UNIPEDE chart
                if (eColType == EventColumnType.EventsCount_10_500_ms
                || eColType == EventColumnType.EventsCount_500_5000_ms
                || eColType == EventColumnType.EventsCount_5000_60000_ms)
                {
                    colName += " (" + TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_ms", "ms") + ")";
                }
                swellsTable.ColumnsHeaders.Add(colName);
            }

            // Each swell row is filled in the order of SwellsColunmnsHeader, with the caption as
            // text and the event counts turned into strings.
            foreach (UnipedeSwellRowItemData row in unipedeDataSource.SwellRows)
            {
                var swellRow = new List<string>();

                foreach (EventColumnType eColType in unipedeDataSource.SwellsColunmnsHeader)
                {
                    switch (eColType)
                    {
                        case EventColumnType.ValueRangeCaption:
                            swellRow.Add(row.ValueRangeCaption);
                            break;
                        case EventColumnType.EventsCount_10_500_ms:
                            swellRow.Add(row.EventsCount_10_500_ms.ToString());
                            break;
                        case EventColumnType.EventsCount_500_5000_ms:
                            swellRow.Add(row.EventsCount_500_5000_ms.ToString());
                            break;
                        case EventColumnType.EventsCount_5000_60000_ms:
                            swellRow.Add(row.EventsCount_5000_60000_ms.ToString());
                            break;
                    }
                }
                swellsTable.DataRows.Add(swellRow);
            }

            // Adding the swells table second keeps the dips-then-swells order that callers
            // receive.
            table.Add(swellsTable);
            return table;
        }

        #region CreateTable
        /// <summary>
        /// Returns an empty list when the element is not a container or no row has any cells.
        /// Otherwise it returns a list holding one finished Table.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateTable(OpenXmlPart part, WordElementBase wordElement)
        {
            List<OpenXmlElement> returnOpenXmlElements = new List<OpenXmlElement>();
            ContainerElement containerWordElement = wordElement as ContainerElement;
            if (containerWordElement == null) return returnOpenXmlElements;

            // The TableLayoutSettings child supplies the borders, width, header style and header
            // background used for the whole table.
            WordElementBase tableSettings = containerWordElement.GetAllElements().FirstOrDefault(x => x.ElementType == WordElementType.TableLayoutSettings);

            Table table = new Table();
            TableProperties tableProperties = new TableProperties();

            var borders = CreateTableBorder(tableSettings);
            tableProperties.Append(borders);

            // Column width
            string widthPercent = string.Empty;
            // The width setting is read as a percentage string such as "80%".
            tableSettings.TryGetPropertyValue(WordElementPropertyType.Width, out widthPercent);

            double columnWidth;
            // The percent sign is removed before parsing. "80%" becomes 80 and then 0.8, and the
            // layout is set to fixed. When there is no width or it cannot be parsed, the table
            // uses the full width and no layout type is set.
            if (!double.TryParse((widthPercent ?? string.Empty).Replace("%", "").Trim(), out columnWidth))
            {
                columnWidth = 1.0;
            }
            else
            {
                columnWidth = columnWidth / 100;    //to change to 100%
                tableProperties.TableLayout = new TableLayout() { Type = TableLayoutValues.Fixed };
            }

            // The table width is the fraction times DEFAULT_MAX_PAGE_WIDTH_IN_DXA, truncated to an
            // integer. Dxa is twentieths of a point, the unit Word uses for table widths.
            int tableWidth = (int)(columnWidth * DEFAULT_MAX_PAGE_WIDTH_IN_DXA);
            tableProperties.Append(new TableWidth() { Width = tableWidth.ToString(CultureInfo.InvariantCulture), Type = TableWidthUnitValues.Dxa }); // Page width
            table.AppendChild(tableProperties);

            // Column grid
            int maxNumberOfColumnsInTable = GetMaxNumberOfColumnsInTable(containerWordElement);
            // A table without cells is dropped here, which also keeps the division below from
            // using zero.
            if (maxNumberOfColumnsInTable == 0) return returnOpenXmlElements;

            // Integer division gives equal widths and drops the remainder. For example, 7200 dxa
            // over 7 columns gives 1028 per column, so the columns fill 7196 dxa.
            int cellWidth = tableWidth / maxNumberOfColumnsInTable;

            // The order matters: WordprocessingML expects the table properties first, then the
            // grid, then the rows, and the header row must come before the body rows.
            CreateTableGrid(maxNumberOfColumnsInTable, cellWidth, table);
            CreateTableHeader(containerWordElement, tableSettings, cellWidth, table);
            CreateTableRows(containerWordElement, tableSettings, cellWidth, table);

            return new List<OpenXmlElement>() { table };
        }

        /// <summary>
        /// Adds one grid column per column, each with the same width, written with the invariant
        /// culture so the number has no culture-specific separators.
        /// </summary>
        private void CreateTableGrid(int maxNumberOfColums, int columnWidth, Table table)
        {
            TableGrid tableGrid = new TableGrid();
            for (int i = 0; i < maxNumberOfColums; i++)
            {
                GridColumn gridColumn = new GridColumn()
                {
                    Width = columnWidth.ToString(CultureInfo.InvariantCulture)
                };
                tableGrid.Append(gridColumn);
            }
            table.Append(tableGrid);
        }

        /// <summary>
        /// Finds the widest row by counting the children of every HeaderRow and Row. A cell with a
        /// column span still counts as one.
        /// </summary>
        private int GetMaxNumberOfColumnsInTable(ContainerElement tableWordElement)
        {
            int result = 0;

            foreach (WordElementBase wordElement in tableWordElement.GetAllElements())
            {
                if (wordElement.ElementType == WordElementType.HeaderRow || wordElement.ElementType == WordElementType.Row)
                {
                    // Each HeaderRow or Row is expected to be a ContainerElement whose children
                    // are its cells.
                    int numberOfColumnsInCurrentRow = (wordElement as ContainerElement).GetAllElements().Count();
                    if (numberOfColumnsInCurrentRow > result)
                    {
                        result = numberOfColumnsInCurrentRow;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the header row of the <paramref name="table"/>.
        /// </summary>
        /// <param name="tableWordElement">The parent table element.</param>
        /// <param name="tableSettings">The table settings element.</param>
        /// <param name="columnWidth">The width in dxa of each column.</param>
        /// <param name="table">The table instance, to which header will be added.</param>
        private static void CreateTableHeader(ContainerElement tableWordElement, WordElementBase tableSettings, int columnWidth, Table table)
        {
            string headerTextStyle = string.Empty;
            string headerTextBackgroundColor = string.Empty;
            // The table-level header style and background are read once and apply to every header
            // cell that does not set its own style.
            tableSettings.TryGetPropertyValue(WordElementPropertyType.HeaderTextStyle, out headerTextStyle);
            tableSettings.TryGetPropertyValue(WordElementPropertyType.HeaderBackgroundColor, out headerTextBackgroundColor);

            // First needs at least one HeaderRow child. The null check only covers a header row
            // that is not a ContainerElement.
            ContainerElement headerElement = tableWordElement.GetAllElements().Where(x => x.ElementType == WordElementType.HeaderRow).First() as ContainerElement;
            if (headerElement == null) return;

            IEnumerable<WordElementBase> headerColumnNames = headerElement.GetAllElements();

            TableRow tableRow = new TableRow() {};
            // TableHeader marks this row as a header row, which Word repeats at the top of each
            // page the table spans.
            tableRow.Append(new TableRowProperties( new TableHeader() ));

            // Header
            foreach (var columnName in headerColumnNames)
            {
                string textStyle = headerTextStyle;
                string columnContent = string.Empty;
                columnName.TryGetPropertyValue(WordElementPropertyType.Content, out columnContent);
                Run run = new Run(                    
                    new Text(columnContent) { }
                    );
                Paragraph para = new Paragraph(run);

                // A Style set on the cell overrides the table-level header style. When the
                // resulting style is empty, the paragraph gets no style.
                if (!columnName.TryGetPropertyValue(WordElementPropertyType.Style, out textStyle))
                {
                    textStyle = headerTextStyle;
                }
                if (!string.IsNullOrEmpty(textStyle))
                {
                    para.ParagraphProperties = new ParagraphProperties() { ParagraphStyleId = new ParagraphStyleId() { Val = textStyle } };
                }

                TableCell tableCell = new TableCell { };
                tableCell.Append(para);

                string colSpanString = string.Empty;
                int colSpanNumber = 1;
                // A missing or non-numeric ColSpan is treated as 1.
                if (columnName.TryGetPropertyValue(WordElementPropertyType.ColSpan, out colSpanString))
                {
                    //Format string to integer value
                    if (!int.TryParse(colSpanString, out colSpanNumber))
                    {
                        colSpanNumber = 1;
                    }
                }

                // A spanning cell's width is the span times the column width. For example, a span
                // of 2 with 1028-dxa columns gives 2056.
                TableCellProperties tableCellProperties = new TableCellProperties( 
                    new TableCellWidth() { 
                        Width = (colSpanNumber * columnWidth).ToString( CultureInfo.InvariantCulture), Type = TableWidthUnitValues.Dxa 
                    }
                )
                ;
                // GridSpan is written only when the cell spans more than one grid column.
                if (colSpanNumber != 1)
                {
                    tableCellProperties.Append(new GridSpan() { Val = colSpanNumber });
                }
                if (!string.IsNullOrEmpty(headerTextBackgroundColor))
                {
                    // Clear shading with the same color and fill paints the cell background in the
                    // header color.
                    tableCellProperties.Append(new Shading() { Val = ShadingPatternValues.Clear, Color = headerTextBackgroundColor, Fill = headerTextBackgroundColor });
                }
                // PrependChild puts the cell properties ahead of the paragraph, since a table
                // cell's properties must be its first child.
                tableCell.PrependChild(tableCellProperties);
                tableRow.Append(tableCell);
            }
            // The finished header row is appended after the grid and before CreateTableRows adds
            // the body rows.
            table.Append(tableRow);
        }
        #endregion
        #endregion
    }
}
