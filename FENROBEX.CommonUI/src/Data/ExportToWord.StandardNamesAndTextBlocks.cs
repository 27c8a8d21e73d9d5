/*
 * Fills bracketed placeholder tokens in Word export template text with values from investigation,
 * view, chart, billing-widget or table-widget providers, and builds the OpenXML paragraphs, runs,
 * run formatting and page breaks for the export. A text block becomes one Paragraph whose child
 * elements are built through CreateWordElements and appended in order. A text item becomes one
 * Run: its content goes through ReplaceStandardNamesWithActualValues, and its style name is looked
 * up in stylesMap and turned into run properties by CreateRunStyleElements. Most times are shifted
 * from UTC with LocalizationSettings and then formatted with its general date-time format. A
 * compare token with no compare data empties the whole text, so that line drops out of the
 * document.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;
using TelroLor;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.Translator;

#endregion

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        #region Export Support Methods

        /// <summary>
        /// Resolves each known token in turn, and each step works on the output of the step before
        /// it. A token is replaced only when a suitable provider is passed. A token with no
        /// matching provider stays in the text unchanged. For most tokens the provider priority is
        /// view, then billing widget, then table widget, then chart. The compare tokens check
        /// billing, then table, then chart. tableLayout is optional, so callers without a table
        /// widget can leave it out.
        /// </summary>
        string ReplaceStandardNamesWithActualValues(string text,
            IInvestigationLayoutProvider investigationProvider,
            IViewLayoutProvider viewLayoutProvider,
            IChartLayoutProvider chartLayoutProvider,
            IWidgetBillingLayoutProvider billingWidgetLayoutProvider,
            IWidgetTableLayoutProvider tableLayout = null)
        {
            // Each placeholder is the ExportStandardNames member's text inside square brackets.
            // string.Replace swaps every occurrence of a token, not just the first one.
            string investigationTemp = "[" + ExportStandardNames.InvestigationName.ToString() + "]";
            string viewNameTemp = "[" + ExportStandardNames.ViewName.ToString() + "]";
            string viewIndexTemp = "[" + ExportStandardNames.ViewIndex.ToString() + "]";
            string viewStartTimeTemp = "[" + ExportStandardNames.ViewStartTime.ToString() + "]";
            string viewCompareStartTimeTemp = "[" + ExportStandardNames.ViewCompareStartTime.ToString() + "]";
            string viewCompareEndTimeTemp = "[" + ExportStandardNames.ViewCompareEndTime.ToString() + "]";
            string viewEndTimeTemp = "[" + ExportStandardNames.ViewEndTime.ToString() + "]";
            string chartNameTemp = "[" + ExportStandardNames.ChartName.ToString() + "]";
            string widgetName = "[" + ExportStandardNames.WidgetName.ToString() + "]";
            string widgetResolution = "[" + ExportStandardNames.WidgetResolution.ToString() + "]";
            string widgetSubResolution = "[" + ExportStandardNames.WidgetSubResolution.ToString() + "]";
            string widgetCompareResolution = "[" + ExportStandardNames.WidgetCompareResolution.ToString() + "]";
            // The translate token has no closing bracket here because its arguments follow it. It
            // is matched as the prefix plus a colon and a space.
            string translateTemp = "[" + ExportStandardNames.TRANSLATE.ToString() + ": ";

            // Translation runs first, so a translated string that contains other tokens is still
            // resolved by the steps below.
            if (text.Contains(translateTemp))
            {
                // Any exception in this block, such as too few quote-separated pieces, leaves text
                // exactly as it was, because text is only reassigned on the last line.
                try
                {
                    // For a text ending in "Key","Default"], splitting on double quotes gives the
                    // pieces [prefix, Key, ",", Default, "]"]. Index 1 is the translation key and
                    // index 3 is the default value.
                    string[] splited = text.Split('"');
                    StringBuilder strBld = new StringBuilder(text);
                    // Removes the translate prefix everywhere. The quoted pair and the trailing
                    // bracket piece are still in the text after this.
                    strBld.Replace(translateTemp, "");
                    // Looks up the key and passes the default, so unknown keys still produce
                    // readable text.
                    string temp = TranslationManager.Instance.TranslateOrSetDefault(splited[1], splited[3]);
                    // Rebuilds the quoted pair exactly as it appears, "Key","Default", so the
                    // whole pair can be swapped for the translated string.
                    string Present = "\"" + splited[1] + "\",\"" + splited[3] + "\"";
                    strBld.Replace(Present, temp);
                    // Drops the first character of the fifth piece. In the example that is the
                    // closing bracket, so "]" becomes empty. Every occurrence of that piece in the
                    // text is then replaced, which leaves only the translation.
                    string temp1 = splited[4].Remove(0, 1);
                    strBld.Replace(splited[4], temp1);
                    text = strBld.ToString();
                }
                catch { }
            }

            if (text.Contains(investigationTemp) && investigationProvider != null)
            {
                text = text.Replace(investigationTemp, investigationProvider.InvestigationDataSource.DisplayName);
            }

            if (text.Contains(viewNameTemp) && viewLayoutProvider != null)
            {
                // An export-specific display name wins when it is set. The plain display name is
                // used when it is null or empty.
                string viewName = string.IsNullOrEmpty(viewLayoutProvider.ViewDataSource.ExportDisplayName)
                    ? viewLayoutProvider.ViewDataSource.DisplayName
                    : viewLayoutProvider.ViewDataSource.ExportDisplayName;
                text = text.Replace(viewNameTemp, viewName);
            }

            // Needs both providers, because the index is the view's position as known to the
            // investigation.
            if (text.Contains(viewIndexTemp) && investigationProvider != null && viewLayoutProvider != null)
            {
                text = text.Replace(viewIndexTemp, investigationProvider.GetViewIndex(viewLayoutProvider).ToString());
            }

            // The source is chosen by priority. If none of the four sources applies, the token
            // stays in the text.
            if (text.Contains(viewStartTimeTemp))
            {
                if (viewLayoutProvider != null)
                {
                    // View times are stored in UTC and shifted to the configured offset before
                    // formatting.
                    var startTime = viewLayoutProvider.ViewDataSource.StartTime;
                    var startTimeUTC = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                    var startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewStartTimeTemp, startTimeUTC.ToString(startTimeFormat));
                }
                else if (billingWidgetLayoutProvider != null)
                {
                    // Billing widgets give their own time range, which is also shifted from UTC.
                    TelroLor.PQZDateTime startTime = billingWidgetLayoutProvider.GetWidgetStartTime();
                    TelroLor.PQZDateTime startTimeUTC =
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                    string startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewStartTimeTemp, startTimeUTC.ToString(startTimeFormat));
                }
                else if (tableLayout != null)
                {
                    // The table widget's start time is formatted as returned, with no
                    // ConvertFromUTC step, unlike the view and billing branches.
                    TelroLor.PQZDateTime startTime = tableLayout.GetWidgetStartTime();
                    string startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewStartTimeTemp, startTime.ToString(startTimeFormat));
                }
                else if (chartLayoutProvider != null &&
                         chartLayoutProvider.ChartDataSource is CustomWidgetChartDataSourceBase &&
                         (chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase).Series.First().Points.Any())
                {
                    // For custom widget charts, the first point of the first series stands for the
                    // start. The condition above requires that series to have at least one point.
                    // First() on an empty Series collection would throw there.
                    Point firstDatapoint = (((chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase)
                        .Series).First().Points).First();

                    // UtcTimeStamp is nullable, and .Value throws if the point has no timestamp.
                    var startTime = firstDatapoint.UtcTimeStamp.Value;
                    var startTimeUTC = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                    var startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewStartTimeTemp, startTimeUTC.ToString(startTimeFormat));
                }
            }

            // Mirrors the start-time logic with the same source priority, but uses the end of each
            // range.
            if (text.Contains(viewEndTimeTemp))
            {
                if (viewLayoutProvider != null)
                {
                    var endTime = viewLayoutProvider.ViewDataSource.EndTime;
                    var endTimeUTC = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTime);
                    var endTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewEndTimeTemp, endTimeUTC.ToString(endTimeFormat));
                }
                else if (billingWidgetLayoutProvider != null)
                {
                    TelroLor.PQZDateTime endTimeRaw = billingWidgetLayoutProvider.GetWidgetEndTime();
                    TelroLor.PQZDateTime endTimeUTC =
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTimeRaw);
                    string endTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewEndTimeTemp, endTimeUTC.ToString(endTimeFormat));
                }
                else if (tableLayout != null)
                {
                    TelroLor.PQZDateTime endTime = tableLayout.GetWidgetEndTime();
                    string endTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewEndTimeTemp, endTime.ToString(endTimeFormat));
                }
                else if (chartLayoutProvider != null &&
                         chartLayoutProvider.ChartDataSource is CustomWidgetChartDataSourceBase &&
                         (chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase).Series.First().Points.Any())
                {
                    // Despite the variable name, this is the last point of the first series, which
                    // gives the end of the plotted range.
                    Point firstDatapoint = (((chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase)
                        .Series).First().Points).Last();

                    TelroLor.PQZDateTime startTime = firstDatapoint.UtcTimeStamp.Value;
                    TelroLor.PQZDateTime startTimeUTC =
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                    string startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    text = text.Replace(viewEndTimeTemp, startTimeUTC.ToString(startTimeFormat));
                }
            }

            // Uses the same display name that the widget-name token below uses for charts.
            if (text.Contains(chartNameTemp) && chartLayoutProvider != null)
            {
                text = text.Replace(chartNameTemp, chartLayoutProvider.ChartDisplayName);
            }

            // A chart provider is checked first, so when both a chart and a widget provider are
            // passed, the chart's name is used.
            if (text.Contains(widgetName))
            {
                if (chartLayoutProvider != null)
                {
                    text = text.Replace(widgetName, chartLayoutProvider.ChartDisplayName);
                }
                else if (billingWidgetLayoutProvider != null)
                {
                    text = text.Replace(widgetName, billingWidgetLayoutProvider.GetWidgetName());
                }
                else if (tableLayout != null)
                {
                    text = text.Replace(widgetName, tableLayout.GetWidgetName());
                }
            }

            if (text.Contains(widgetResolution))
            {
                // Resolution is only read from charts that also implement IWidgetLayoutProvider. A
                // plain chart falls through to the billing and table providers.
                if (chartLayoutProvider != null && chartLayoutProvider is IWidgetLayoutProvider)
                {
                    IWidgetLayoutProvider widget = chartLayoutProvider as IWidgetLayoutProvider;
                    text = text.Replace(widgetResolution, widget.GetResolution());
                }
                else if (billingWidgetLayoutProvider != null)
                {
                    text = text.Replace(widgetResolution, billingWidgetLayoutProvider.GetResolution());
                }
                else if (tableLayout != null)
                {
                    text = text.Replace(widgetResolution, tableLayout.GetResolution());
                }
            }

            // Same source priority and fallthrough as the resolution token.
            if (text.Contains(widgetSubResolution))
            {
                if (chartLayoutProvider != null && chartLayoutProvider is IWidgetLayoutProvider)
                {
                    IWidgetLayoutProvider widget = chartLayoutProvider as IWidgetLayoutProvider;
                    text = text.Replace(widgetSubResolution, widget.GetSubResolution());
                }
                else if (billingWidgetLayoutProvider != null)
                {
                    text = text.Replace(widgetSubResolution, billingWidgetLayoutProvider.GetSubResolution());
                }
                else if (tableLayout != null)
                {
                    text = text.Replace(widgetSubResolution, tableLayout.GetSubResolution());
                }
            }

            // When the chosen source has no compare resolution, the whole text becomes empty
            // instead of showing a blank value. Every later Contains check then fails on the empty
            // string.
            if (text.Contains(widgetCompareResolution))
            {
                // Holds the chosen source's compare resolution so it can be checked for null or
                // empty before it replaces the token.
                string tempWidgetCompareResolution = String.Empty;
                if (chartLayoutProvider != null && chartLayoutProvider is IWidgetLayoutProvider)
                {
                    tempWidgetCompareResolution = ((IWidgetLayoutProvider)chartLayoutProvider).GetCompareResolution();
                    if (!string.IsNullOrEmpty(tempWidgetCompareResolution))
                    {
                        text = text.Replace(widgetCompareResolution, tempWidgetCompareResolution);
                    }
                    else
                    {
                        // Clears the whole line, not just the token. For example, "Compared with
                        // [token]" vanishes completely when no compare resolution exists.
                        text = string.Empty;
                    }
                }
                else if (billingWidgetLayoutProvider != null)
                {
                    tempWidgetCompareResolution = billingWidgetLayoutProvider.GetCompareResolution();
                    if (!string.IsNullOrEmpty(tempWidgetCompareResolution))
                    {
                        text = text.Replace(widgetCompareResolution, tempWidgetCompareResolution);
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
                else if (tableLayout != null)
                {
                    tempWidgetCompareResolution = tableLayout.GetCompareResolution();
                    if (!string.IsNullOrEmpty(tempWidgetCompareResolution))
                    {
                        text = text.Replace(widgetCompareResolution, tempWidgetCompareResolution);
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
            }

            // The compare start time is written only when the source has a non-zero compare
            // offset. A zero offset means nothing is compared, and the text is emptied.
            if (text.Contains(viewCompareStartTimeTemp))
            {
                if (billingWidgetLayoutProvider != null)
                {
                    TelroLor.PQZDateTime startTime = billingWidgetLayoutProvider.GetWidgetCompareStartTime();
                    TelroLor.PQZDateTime startTimeUTC =
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                    string startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    // The time is computed and formatted before this check, but it is only used
                    // when the offset is not zero.
                    if (billingWidgetLayoutProvider.GetCompareOffset() != PQZTimeSpan.Zero)
                    {
                        text = text.Replace(viewCompareStartTimeTemp, startTimeUTC.ToString(startTimeFormat));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
                else if (tableLayout != null)
                {
                    // As with the table's view times, the compare time from the table widget is
                    // formatted without ConvertFromUTC.
                    TelroLor.PQZDateTime startTime = tableLayout.GetWidgetCompareStartTime();
                    string startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    if (tableLayout.GetCompareOffset() != PQZTimeSpan.Zero)
                    {
                        text = text.Replace(viewCompareStartTimeTemp, startTime.ToString(startTimeFormat));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
                else if (chartLayoutProvider != null && chartLayoutProvider is IWidgetLayoutProvider &&
                         (chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase).Series.First().Points.Any())
                {
                    // The chart data source is assumed to be a CustomWidgetChartDataSourceBase,
                    // because the result of the cast is used directly.
                    CustomWidgetChartDataSourceBase chart =
                        chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase;
                    // The widget interface supplies the compare offset that the first point's time
                    // is shifted by.
                    IWidgetLayoutProvider widget = chartLayoutProvider as IWidgetLayoutProvider;

                    Point firstDatapoint = (chart.Series.First().Points).First();

                    // Charts hold no compare time, so it is derived by subtracting the compare
                    // offset's ticks from the first point's UTC ticks. For example, a first point
                    // at 10:00 with a one-day offset gives 10:00 on the previous day, which is
                    // then shifted from UTC.
                    TelroLor.PQZDateTime startTime =
                        new TelroLor.PQZDateTime(firstDatapoint.UtcTimeStamp.Value.TicksTelroLor -
                                            widget.GetCompareOffset().TicksTelroLor);

                    TelroLor.PQZDateTime startTimeUTC =
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                    string startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    // With a zero offset the subtraction above would leave the start time
                    // unchanged, but the text is emptied instead.
                    if (widget.GetCompareOffset() != PQZTimeSpan.Zero)
                    {
                        text = text.Replace(viewCompareStartTimeTemp, startTimeUTC.ToString(startTimeFormat));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
            }

            // Mirrors the compare start time: the source order is the same, and a zero compare
            // offset empties the text.
            if (text.Contains(viewCompareEndTimeTemp))
            {
                if (billingWidgetLayoutProvider != null)
                {
                    TelroLor.PQZDateTime endTimeRaw = billingWidgetLayoutProvider.GetWidgetCompareEndTime();
                    TelroLor.PQZDateTime endTimeUTC =
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTimeRaw);
                    string endTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    if (billingWidgetLayoutProvider.GetCompareOffset() != PQZTimeSpan.Zero)
                    {
                        text = text.Replace(viewCompareEndTimeTemp, endTimeUTC.ToString(endTimeFormat));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
                else if (tableLayout != null)
                {
                    TelroLor.PQZDateTime endTime = tableLayout.GetWidgetCompareEndTime();
                    string endTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    if (tableLayout.GetCompareOffset() != PQZTimeSpan.Zero)
                    {
                        text = text.Replace(viewCompareEndTimeTemp, endTime.ToString(endTimeFormat));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
                else if (chartLayoutProvider != null && chartLayoutProvider is IWidgetLayoutProvider &&
                         (chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase).Series.First().Points.Any())
                {
                    CustomWidgetChartDataSourceBase chart =
                        chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase;
                    IWidgetLayoutProvider widget = chartLayoutProvider as IWidgetLayoutProvider;
                    
                    // The last point of the first series, moved back by the compare offset, marks
                    // the end of the compared range.
                    Point firstDatapoint = (chart.Series.First().Points).Last();

                    TelroLor.PQZDateTime startTime =
                        new TelroLor.PQZDateTime(firstDatapoint.UtcTimeStamp.Value.TicksTelroLor -
                                            widget.GetCompareOffset().TicksTelroLor);

                    TelroLor.PQZDateTime startTimeUTC =
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                    string startTimeFormat =
                        LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.General, true);
                    if (widget.GetCompareOffset() != PQZTimeSpan.Zero)
                    {
                        text = text.Replace(viewCompareEndTimeTemp, startTimeUTC.ToString(startTimeFormat));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
            }

            // The result may be the original text, a partly filled text, or an empty string if a
            // compare token had no data.
            return text;
        }

        /// <summary>
        /// Returns null for anything that is not a ContainerElement, so callers must handle a null
        /// result. Otherwise it returns a list with exactly one paragraph.
        /// </summary>
        IEnumerable<OpenXmlElement> CreateTextBlockElement(OpenXmlPart part, WordElementBase wordElement, Dictionary<string, WordStyle> stylesMap,
            IInvestigationLayoutProvider investigationProvider,
            IViewLayoutProvider viewLayoutProvider,
            IChartLayoutProvider chartLayoutProvider)
        {
            ContainerElement containerElement = wordElement as ContainerElement;
            if (containerElement == null)
                return null;

            Paragraph paragraphElement = new Paragraph();

            // Only the Indentation and Style properties shape the paragraph. Any other property
            // type is ignored here.
            foreach (WordElementPropertyType elementPropertyType in wordElement.GetElementProperties())
            {
                string elementPropertyValue;
                // The return value of TryGetPropertyValue is not checked. A missing value makes
                // the parse below fail, so no indentation is applied.
                wordElement.TryGetPropertyValue(elementPropertyType, out elementPropertyValue);

                switch (elementPropertyType)
                {
                    case WordElementPropertyType.Indentation:
                        double indentationValue;
                        // The value -1 marks "no usable indentation", which the greater-than-zero
                        // check below filters out.
                        int parsedIndentationValue = -1;
                        // This parse uses the invariant culture, like the font-size parse, so the
                        // decimal separator is the same on every locale.
                        if (double.TryParse(elementPropertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out indentationValue))
                        {
                            // The parsed value is a multiplier of DEFAULT_INDENTATION, and the
                            // cast truncates toward zero. For example, 0.5 gives half of
                            // DEFAULT_INDENTATION with any fraction dropped.
                            parsedIndentationValue = (int)(indentationValue * DEFAULT_INDENTATION);
                        }

                        // Paragraph properties are created even when no indentation is added, so a
                        // zero or unparsable value still leaves an empty properties element.
                        if (paragraphElement.ParagraphProperties == null)
                            paragraphElement.ParagraphProperties = new ParagraphProperties();

                        // Zero, negative and unparsable values add no Indentation element.
                        if (parsedIndentationValue > 0)
                        {
                            // Only the first line is indented. OpenXML expects this value as an
                            // invariant-culture integer string.
                            Indentation indentation = new Indentation()
                            {
                                FirstLine = parsedIndentationValue.ToString(CultureInfo.InvariantCulture)
                            };

                            paragraphElement.ParagraphProperties.Append(indentation);
                        }

                        break;

                    case WordElementPropertyType.Style:
                        // The raw style name is adjusted before it is written, so the same
                        // adjusted id is used for both paragraphs and runs.
                        string styleID = GetAdjustedStyleID(elementPropertyValue);
                        if (paragraphElement.ParagraphProperties == null)
                            paragraphElement.ParagraphProperties = new ParagraphProperties();
                        // Assigning the ParagraphStyleId replaces any earlier one, so if the style
                        // property appears more than once, the last one wins.
                        paragraphElement.ParagraphProperties.ParagraphStyleId = new ParagraphStyleId()
                        {
                            Val = styleID
                        };
                        break;
                }
            }

            // Each child goes through the shared CreateWordElements dispatcher with this method's
            // three providers. Its results are appended to the paragraph in the children's order.
            foreach (WordElementBase wordElementContent in containerElement.GetAllElements())
            {
                IEnumerable<OpenXmlElement> wordContentElements = CreateWordElements(
                    part,
                    wordElementContent,
                    stylesMap,
                    investigationProvider,
                    viewLayoutProvider,
                    chartLayoutProvider,
                    null,
                    null, null, null, null, null, null, null);
                // Children that produce null or no elements are skipped without affecting the
                // paragraph.
                if (wordContentElements != null && wordContentElements.Count() != 0)
                {
                    foreach (OpenXmlElement openXmlElement in wordContentElements)
                    {
                        paragraphElement.Append(openXmlElement);
                    }
                }
                
            }

            return new List<OpenXmlElement>() { paragraphElement };
        }
        /// <summary>
        /// Builds a single Run from a text item. The billing provider arrives here under the name
        /// tableWidgetLayoutProvider and is passed on as the billing argument.
        /// </summary>
        IEnumerable<OpenXmlElement> CreateTextBlockItemElement(OpenXmlPart part, WordElementBase wordElement,
            Dictionary<string, WordStyle> stylesMap,
            IInvestigationLayoutProvider investigationProvider,
            IViewLayoutProvider viewLayoutProvider,
            IChartLayoutProvider chartLayoutProvider,
            IWidgetBillingLayoutProvider tableWidgetLayoutProvider,
            IWidgetTableLayoutProvider tableLayout)
        {
            Run runElement = new Run();

            // Content and Style are handled in the order the element lists them. Other property
            // types are ignored.
            foreach (WordElementPropertyType elementPropertyType in wordElement.GetElementProperties())
            {
                string elementPropertyValue;
                wordElement.TryGetPropertyValue(elementPropertyType, out elementPropertyValue);

                switch (elementPropertyType)
                {
                    case WordElementPropertyType.Content:
                        // Placeholders are resolved before the Text node is created, so the
                        // document only ever holds the substituted value.
                        elementPropertyValue = ReplaceStandardNamesWithActualValues(elementPropertyValue,
                            investigationProvider, viewLayoutProvider,
                            chartLayoutProvider, tableWidgetLayoutProvider, tableLayout);
                        // Preserve keeps leading, trailing and repeated spaces, which Word would
                        // otherwise collapse.
                        Text textElementOld = new Text() { Text = elementPropertyValue, Space = SpaceProcessingModeValues.Preserve };
                        runElement.Append(textElementOld);
                        break;

                    case WordElementPropertyType.Style:
                        // The adjusted id is the key into stylesMap, so the map must be keyed by
                        // adjusted ids.
                        string styleID = GetAdjustedStyleID(elementPropertyValue);
                        // Run properties are created even when the style is not found in
                        // stylesMap. In that case the run gets an empty properties element.
                        if (runElement.RunProperties == null)
                            runElement.RunProperties = new RunProperties();
                        WordStyle wordStyle;
                        if (stylesMap.TryGetValue(styleID, out wordStyle))
                        {
                            // Each formatting element from the style is appended in the order
                            // CreateRunStyleElements returns it.
                            foreach (OpenXmlElement runStyleElement in CreateRunStyleElements(wordStyle))
                            {
                                runElement.RunProperties.Append(runStyleElement);
                            }
                        }
                        break;
                }
            }

            return new List<OpenXmlElement>() { runElement };
        }

        /// <summary>
        /// Turns a WordStyle's properties into loose OpenXML run-formatting elements. The caller
        /// appends them into RunProperties. Unrecognised property types and non-matching values add
        /// nothing.
        /// </summary>
        IEnumerable<OpenXmlElement> CreateRunStyleElements(WordStyle wordStyle)
        {
            List<OpenXmlElement> outputElements = new List<OpenXmlElement>();

            foreach (WordStylePropertyType runStylePropertyType in wordStyle.GetStyleProperties())
            {
                string runStylePropertyValue;
                wordStyle.TryGetPropertyValue(runStylePropertyType, out runStylePropertyValue);

                switch (runStylePropertyType)
                {
                    case WordStylePropertyType.FontSize:
                        // Falls back to DEFAULT_FONT_SIZE when the stored value does not parse.
                        // NumberStyles.Any also accepts signs, thousands separators and currency
                        // symbols.
                        float sizeValue = DEFAULT_FONT_SIZE;
                        float parsedSizeValue;
                        if (float.TryParse(runStylePropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedSizeValue))
                        {
                            sizeValue = parsedSizeValue;
                        }
                        // Word stores font sizes in half-points, so 11 points is written as 22.
                        sizeValue *= 2;

                        FontSize fontSize = new FontSize() { Val = sizeValue.ToString() };
                        // The complex-script size is set to the same value, so scripts such as
                        // Arabic or Hebrew render at the same size.
                        FontSizeComplexScript fontSizeComplexScript = new FontSizeComplexScript() { Val = sizeValue.ToString() };

                        outputElements.Add(fontSize);
                        outputElements.Add(fontSizeComplexScript);
                        break;

                    case WordStylePropertyType.FontWeight:
                        // Matches BOLD_STR without regard to case. Any other weight adds no
                        // element, which leaves the text non-bold.
                        if (runStylePropertyValue.ToLower() == BOLD_STR.ToLower())
                        {
                            Bold bold = new Bold();
                            BoldComplexScript boldComplexScript = new BoldComplexScript();

                            outputElements.Add(bold);
                            outputElements.Add(boldComplexScript);
                        }

                        break;

                    case WordStylePropertyType.FontFamily:
                        // The same font is set for ASCII, high-ANSI and complex-script text, so
                        // every character range uses this family.
                        RunFonts fontType = new RunFonts()
                        {
                            Ascii = runStylePropertyValue,
                            HighAnsi = runStylePropertyValue,
                            ComplexScript = runStylePropertyValue
                        };

                        outputElements.Add(fontType);
                        break;

                    case WordStylePropertyType.FontStyle:
                        // Matches ITALIC_STR without regard to case. Any other style value adds
                        // nothing.
                        if (runStylePropertyValue.ToLower() == ITALIC_STR.ToLower())
                        {
                            Italic italic = new Italic();
                            ItalicComplexScript italicComplexScript = new ItalicComplexScript();

                            outputElements.Add(italic);
                            outputElements.Add(italicComplexScript);
                        }

                        break;

                    case WordStylePropertyType.Foreground:
                        // The value is placed straight into the color attribute. OOXML expects a
                        // hex RGB value such as FF0000, or auto.
                        Color fontForeColor = new Color() { Val = runStylePropertyValue };

                        outputElements.Add(fontForeColor);
                        break;

                    case WordStylePropertyType.RightToLeftText:
                        bool RTLValue;
                        // Only a value that parses as true adds the right-to-left marker. False
                        // and unparsable values add nothing.
                        if (bool.TryParse(runStylePropertyValue, out RTLValue))
                        {
                            if (RTLValue)
                            {
                                RightToLeftText textRTL = new RightToLeftText();
                                outputElements.Add(textRTL);
                            }
                        }
                        break;
                }
            }

            return outputElements;
        }

        /// <summary>
        /// Wraps a page break in a run and a paragraph, because breaks must sit inside a run. The
        /// list matches the IEnumerable shape that the other Create methods return.
        /// </summary>
        IEnumerable<OpenXmlElement> CreatePageBreak()
        {
            var paragraph = new Paragraph(new Run(new Break() { Type = BreakValues.Page }));
            return new List<OpenXmlElement>() { paragraph };
        }

        #endregion
    }
}
