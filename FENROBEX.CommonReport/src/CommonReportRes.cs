/*
 * Builds DevExpress report table cells that show a compliance verdict for a statistics table. Each
 * public GetStatisticResCell overload creates a new cell and appends it to the given row. It then
 * switches on the verdict to choose the text and style, and finally clears style-priority flags
 * and sets borders, back colour and centred alignment. Styles are looked up in the shared
 * CustomStyles.ControlStyleContainer by StyleTypeEnum key. Text comes either from
 * EnumHelper.Description or from the report task's translations through the private
 * GetResultTranslation helpers. The first overload takes explicit borders and colours and can show
 * a raw percent, while the second copies its look from a template style and can add a formatted
 * valid-data percentage.
 */
using System.Collections.Generic;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share nothing except the global style
    /// container and the localization settings singleton.
    /// </summary>
    public class CommonReportRes
    {
        /// <summary>
        /// Adds a new result cell to the row and fills it by verdict. A negative percent means show
        /// a verdict text, not a percentage; -1 is also the "no percent" marker checked after the
        /// switch.
        /// </summary>
        public static XRTableCell GetStatisticResCell(BaseReportTask baseReportTask, XRTableRow dataRow, 
            ComplianceResultEnum complianceResultType,
            string resultTag,
            BorderSide borders, 
            System.Drawing.Color backColor,
            string preTranslationStr,
            double percent = -1,
            bool hasErrorInData = false)
        {
            // The cell is added to the row before it is filled, so the row already holds it even
            // if a later step throws.
            XRTableCell dataCell = new XRTableCell();
            dataRow.Cells.Add(dataCell);

            // There is no default case, so a verdict missing from the list below leaves the text
            // at its initial value, while the border, colour and alignment steps after the switch
            // still run.
            switch (complianceResultType)
            {
                case ComplianceResultEnum.Absent:
                {
                    // Plain verdicts like this one show the enum description directly, with no
                    // translation through the report task and no style.
                    string result = EnumHelper.Description(ComplianceResultEnum.Absent);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.Fail:
                {

                    XRControlStyle dataCellStyle;
                    // Stays null unless the verdict-text branch copies the looked-up style into
                    // it.
                    XRControlStyle dataCellStyleFNew = null;
                    // TryGetValue leaves the style null if it is not registered, so the cell then
                    // gets no style.
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableFailResultStyle, out dataCellStyle);

                    // With a percent the cell keeps a null style and gets explicit red and black
                    // colours, so the style cannot override them.
                    if (percent >= 0)
                    {
                        // Explicit fail colour; the cell's style is set to null at the end of this
                        // case, so nothing in a style can replace it.
                        dataCell.BackColor =
                            System.Drawing.Color.FromArgb(222, 67, 77);
                        dataCell.ForeColor = System.Drawing.Color.Black;

                        // One optional '#' per decimal place, so with 2 places the format is
                        // "0.##": 12.5 shows as "12.5%" and 12 as "12%", with no trailing zeros.
                        string formatString = string.Empty;
                        // The decimal-place count is read from the global localization singleton
                        // on every call, so a change to that setting affects the next cell built.
                        int digitAfterPoint = Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
	                    // With zero decimal places the loop adds nothing and the format becomes
	                    // "0.", so the percent is rounded to a whole number.
	                    for (int k = 0; k < digitAfterPoint; k++)
	                    {
		                    formatString += "#";
	                    }

	                    formatString = string.Format("0.{0}", formatString);
	                    // The value is shown as given, not multiplied by 100, because the format
	                    // has no percent placeholder and the sign is appended as text; ToString
	                    // here uses the current thread culture. Example: 87.24 with one place
	                    // gives "87.2%".
	                    dataCell.Text = (percent).ToString(formatString) + "%";

                    }
                    else
                    {
	                    // Only the verdict-text path carries the fail style through to the
	                    // assignment at the end of the case.
	                    dataCellStyleFNew = dataCellStyle;
                        // When resultTag is given, its translation replaces the standard Fail
                        // wording.
                        dataCell.Text = GetResultTranslation(ComplianceResultEnum.Fail, resultTag, preTranslationStr, baseReportTask);
                    }
                    // A data error blanks the text but keeps the fail colour.
                    if (hasErrorInData)
                    {
                        // Uses the same colour as the percent branch, so a data error shows red
                        // even when no percent was passed, and the caller's back colour is then
                        // not applied after the switch.
                        dataCell.BackColor = System.Drawing.Color.FromArgb(222, 67, 77);
                        dataCell.Text = string.Empty;
                    }
                    // This is null in the percent branch, which clears any style set earlier.
                    dataCell.Styles.Style = dataCellStyleFNew;
                    break;
                }
                // FailRange shows no percent in this overload, and hasErrorInData does not blank
                // its text; those two arguments only affect the back-colour step after the switch.
                case ComplianceResultEnum.FailRange:
                {
                    XRControlStyle dataCellStyle;
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableFailByTargetResultStyle, out dataCellStyle);
		            // The by-target style is applied in every case here, unlike Fail and Pass,
		            // which drop their style when a percent is shown.
		            dataCell.Styles.Style = dataCellStyle;

		            dataCell.Text = GetResultTranslation(ComplianceResultEnum.FailRange, resultTag, preTranslationStr, baseReportTask);
		            break;
                }
                // Pass mirrors Fail, with green in place of red, but it treats a data error
                // differently.
                case ComplianceResultEnum.Pass:
                {
                    XRControlStyle dataCellStyle;
                    XRControlStyle dataCellStyleNew = null;
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TablePassResultStyle, out dataCellStyle);
		            // With a percent the Pass cell gets an explicit green back colour and no
		            // style, the same as the Fail branch does with red.
		            if (percent >= 0)
		            {
                        // Same format building as the Fail branch: one optional digit per
                        // configured decimal place, with the current thread culture.
                        string formatString = string.Empty;
                        int digitAfterPoint = Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                        for (int k = 0; k < digitAfterPoint; k++)
                        {
                            formatString += "#";
                        }

                        formatString = string.Format("0.{0}", formatString);
                        dataCell.Text = (percent).ToString(formatString) + "%";

                        dataCell.ForeColor = System.Drawing.Color.Black;
		                // The green is set after the text; its place in the branch does not
		                // matter, because the style is cleared at the end of the case.
		                dataCell.BackColor = System.Drawing.Color.FromArgb(82, 191, 124);
		            }
		            else
		            {
		                // Only the verdict-text path keeps the pass style.
		                dataCellStyleNew = dataCellStyle;
			            dataCell.Text = GetResultTranslation(ComplianceResultEnum.Pass, resultTag, preTranslationStr, baseReportTask);
		            }

                    // Unlike Fail, a data error here only blanks the text. With no percent the
                    // cell then gets neither green nor the caller's back colour, and it keeps the
                    // pass style.
                    if (hasErrorInData)
                    {
	                    dataCell.Text = string.Empty;
                    }
		            // This is overwritten by the UseBackColor = false after the switch, so it has
		            // no lasting effect.
		            dataCell.StylePriority.UseBackColor = true;

		            // Null in the percent branch, the same as Fail, so the explicit colours stay
		            // in force.
		            dataCell.Styles.Style = dataCellStyleNew;
		            break;
                }

                case ComplianceResultEnum.Ignored:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Ignored);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.Suspect:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Suspect);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.Unit:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Unit);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.SuspectEventExcluded:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.SuspectEventExcluded);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.NotRelevant:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotRelevant);
                    dataCell.Text = result;
                    break;
                }
                // WithUnacceptable borrows the pass style rather than a style of its own, and
                // shows its untranslated description.
                case ComplianceResultEnum.WithUnacceptable:
                {
                    XRControlStyle dataCellStyle;
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TablePassResultStyle, out dataCellStyle);
                    // The style is assigned even if the lookup found nothing, in which case it is
                    // null.
                    dataCell.Styles.Style = dataCellStyle;
                    string result = EnumHelper.Description(ComplianceResultEnum.WithUnacceptable);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.NoData:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NoData);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.NotMonitored:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotMonitored);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.NotSupported:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotSupported);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.NotEnoughData:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotEnoughData);
                    dataCell.Text = result;
                    break;
                }
                case ComplianceResultEnum.Partial:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Partial);
                    dataCell.Text = result;
                    break;
                }
                // All of these verdicts show the NoMonitored description, not their own.
                case ComplianceResultEnum.QualificationError:
                case ComplianceResultEnum.NoMonitored:
                case ComplianceResultEnum.PresenceOrNone:
                case ComplianceResultEnum.Custom:
                case ComplianceResultEnum.ScorePercentGreater:
                case ComplianceResultEnum.ScorePercentEqualToOrLessThan:
                case ComplianceResultEnum.Presence:
                case ComplianceResultEnum.NONE:
                case ComplianceResultEnum.Warning:
                case ComplianceResultEnum.Unknown:
                case ComplianceResultEnum.Error:
                case ComplianceResultEnum.ScorePercent:
                case ComplianceResultEnum.Inconclusive:
                case ComplianceResultEnum.Invalid:
                case ComplianceResultEnum.NotApplicable:
                {
                    // The description of NoMonitored is used here; the separate NotMonitored value
                    // is handled by its own case above.
                    string result = EnumHelper.Description(ComplianceResultEnum.NoMonitored);
                    dataCell.Text = result;
                    break;
                }
            }

            // These flags are cleared so the cell's own colours and alignment take priority over
            // the assigned style.
            dataCell.StylePriority.UseBorderColor = false;
            dataCell.StylePriority.UseBackColor = false;
	        dataCell.StylePriority.UseTextAlignment = false;

            // In this overload the borders come straight from the caller, whatever the verdict.
            dataCell.Borders = borders;
            // The caller's back colour is used only when there is no percent and no data error;
            // otherwise the red or green set above is kept. A percent other than -1 that is still
            // negative skips this too.
            if (percent == -1 && !hasErrorInData)
            {
                dataCell.BackColor = backColor;
            }

            // Every verdict ends centred, because UseTextAlignment was cleared just above.
            dataCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;

            // The returned cell is the same object already added to the row, so callers must not
            // add it again.
            return dataCell;
        }

        /// <summary>
        /// Overload that takes the look from a template style and writes the verdict with a
        /// valid-data percentage. Fail uses validDataPercent, FailRange uses
        /// validDataPercentByTarget, and Pass shows validDataPercent even when it is -1.
        /// </summary>
        public static XRTableCell GetStatisticResCell(BaseReportTask baseReportTask, XRTableRow detailRow, 
            ComplianceResultEnum complianceResultType,
            string resultTag,
            float validDataPercent,
            float validDataPercentByTarget,
            string limitNumOfDigitsAfterPointDouble,
            XRControlStyle controlStyle,
            string preTranslationStr,
            bool isShowPercentageInResult = true)
        {
            // As in the first overload, the cell joins the row before its content is decided.
            XRTableCell dataCell = new XRTableCell();
            detailRow.Cells.Add(dataCell);

            // The case list and the plain-verdict texts match the first overload; only Fail, Pass
            // and FailRange behave differently.
            switch (complianceResultType)
	        {
		        case ComplianceResultEnum.Absent:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Absent);
                    dataCell.Text = result;
                    break;
                }

		        case ComplianceResultEnum.Fail:
                {
                    XRControlStyle dataCellStyle;
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableFailResultStyle, out dataCellStyle);
                    // Here the fail style is applied whether or not a percentage is shown; colours
                    // are never set per verdict in this overload.
                    dataCell.Styles.Style = dataCellStyle;

                    // The non-short-circuit & evaluates both sides; this makes no difference here
                    // because both sides are plain bool values.
                    if (!(validDataPercent == -1) & isShowPercentageInResult)
                    {
                        // Formatting goes through NumericFormatUtils with the localization culture
                        // and the percentage decimal places, not the digit loop and current
                        // culture of the first overload.
                        string percentageAsStr = NumericFormatUtils.FormatPercentValueWithoutUnits((double)validDataPercent, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                           LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        dataCell.Text = GetResultTranslationWithPercentage(ComplianceResultEnum.Fail, resultTag, preTranslationStr, percentageAsStr, 
                            baseReportTask);
                    }
                    else
                    {
                        // This branch is taken when the percentage is -1 or hidden; it shows the
                        // untranslated Fail description, and resultTag is not used.
                        dataCell.Text = EnumHelper.Description(ComplianceResultEnum.Fail);
                    }
                    break;
                }

			    case ComplianceResultEnum.Pass:
                {
                    XRControlStyle dataCellStyle;
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TablePassResultStyle, out dataCellStyle);
                    dataCell.Styles.Style = dataCellStyle;

                    // There is no -1 check here, so a -1 value is formatted and shown like any
                    // other percentage.
                    if (isShowPercentageInResult)
                    {
                        string percentageAsStr = NumericFormatUtils.FormatPercentValueWithoutUnits((double)validDataPercent, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                            LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        dataCell.Text = GetResultTranslationWithPercentage(ComplianceResultEnum.Pass, resultTag, preTranslationStr, percentageAsStr, 
                            baseReportTask);
                    }
                    else
                    {
                        // As with Fail, hiding the percentage also bypasses resultTag and its
                        // translation.
                        dataCell.Text = EnumHelper.Description(ComplianceResultEnum.Pass);
                    }

                    break;
                }

                case ComplianceResultEnum.FailRange:
                {
                    XRControlStyle dataCellStyle;
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableFailByTargetResultStyle, out dataCellStyle);
                    dataCell.Styles.Style = dataCellStyle;

                    if (isShowPercentageInResult)
                    {
                        // FailRange reads validDataPercentByTarget, not validDataPercent, and has
                        // no -1 check either.
                        string percentageAsStr = NumericFormatUtils.FormatPercentValueWithoutUnits((double)validDataPercentByTarget, 
                            LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                            LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        dataCell.Text = GetResultTranslationWithPercentage(ComplianceResultEnum.FailRange, 
                            resultTag, preTranslationStr, percentageAsStr, baseReportTask);
                    }
                    else
                    {
                        // The untranslated FailRange description is shown, with no tag lookup.
                        dataCell.Text = EnumHelper.Description(ComplianceResultEnum.FailRange);
                    }
                    break;
                }

                case ComplianceResultEnum.Ignored:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Ignored);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.Suspect:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Suspect);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.Unit:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Unit);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.SuspectEventExcluded:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.SuspectEventExcluded);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.NotRelevant:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotRelevant);
                    dataCell.Text = result;
                    break;
                }
                
                case ComplianceResultEnum.WithUnacceptable:
                {
                    XRControlStyle dataCellStyle;
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TablePassResultStyle, out dataCellStyle);
                    // The pass style is reused, the same as in the first overload.
                    dataCell.Styles.Style = dataCellStyle;

                    string result = EnumHelper.Description(ComplianceResultEnum.WithUnacceptable);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.NoData:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NoData);
                    dataCell.Text = result;
                    break;
                }

		        case ComplianceResultEnum.NotMonitored:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotMonitored);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.NotSupported:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotSupported);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.NotEnoughData:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.NotEnoughData);
                    dataCell.Text = result;
                    break;
                }

                case ComplianceResultEnum.Partial:
                {
                    string result = EnumHelper.Description(ComplianceResultEnum.Partial);
                    dataCell.Text = result;
                    break;
                }
                
                case ComplianceResultEnum.QualificationError:
                case ComplianceResultEnum.NoMonitored:
                case ComplianceResultEnum.PresenceOrNone:
                case ComplianceResultEnum.Custom:
                case ComplianceResultEnum.ScorePercentGreater:
                case ComplianceResultEnum.ScorePercentEqualToOrLessThan:
                case ComplianceResultEnum.Presence:
                case ComplianceResultEnum.NONE:
                case ComplianceResultEnum.Warning:
                case ComplianceResultEnum.Unknown:
                case ComplianceResultEnum.Error:
                case ComplianceResultEnum.ScorePercent:
                case ComplianceResultEnum.Inconclusive:
                case ComplianceResultEnum.Invalid:
                case ComplianceResultEnum.NotApplicable:
                {
                    // The description of NoMonitored is used for every verdict grouped here.
                    string result = EnumHelper.Description(ComplianceResultEnum.NoMonitored);
                    dataCell.Text = result;
                    break;
                }
	        }

            dataCell.StylePriority.UseBorderColor = false;
            // Because the back colour no longer comes from the style, the controlStyle colour
            // below takes effect even on cells that use the fail or pass styles.
            dataCell.StylePriority.UseBackColor = false;
	        dataCell.StylePriority.UseTextAlignment = false;

            // Borders and back colour always come from controlStyle, whatever the verdict;
            // controlStyle must not be null.
            dataCell.Borders = controlStyle.Borders;
            dataCell.BackColor = controlStyle.BackColor;
            // Alignment is fixed and is not taken from controlStyle, unlike the borders and back
            // colour.
            dataCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;

            // The same cell is both appended to the row and returned.
            return dataCell;
        }

        /// <summary>
        /// A non-null tag is translated, with the tag itself as the fallback; otherwise the enum
        /// description is used. preTranslationStr is not read.
        /// </summary>
        private static string GetResultTranslation(ComplianceResultEnum complianceResultEnum, string resultTag, 
            string preTranslationStr,
            BaseReportTask baseReportTask)
        {
            string resultTemplateString;
            // Only null counts as having no tag; an empty tag is still passed on for lookup.
            if (resultTag != null)
            {
                // The tag is both the lookup key and the fallback, so an untranslated tag is shown
                // exactly as given.
                resultTemplateString = baseReportTask.TranslateOrSetDefault(resultTag, resultTag);
            }
            else
            {
                // Without a tag, the untranslated enum description is the result.
                resultTemplateString = EnumHelper.Description(complianceResultEnum);
            }

            return resultTemplateString;
        }

        private static string GetResultTranslationWithPercentage(ComplianceResultEnum complianceResultEnum, string resultTag, 
            string preTranslationStr,
            string validDataPercentStr,
            BaseReportTask baseReportTask)
        {
            string resultTemplateString;
            // The same null-only tag test as the helper above.
            if (resultTag != null)
            {
                // The formatted percentage argument is not used on this path.
                resultTemplateString = baseReportTask.TranslateOrSetDefault(resultTag, resultTag);
            }
            else
            {
                // The percentage is only appended when there is no tag; a translated tag is
                // returned without it. Example: "Pass (95.5%)".
                resultTemplateString = EnumHelper.Description(complianceResultEnum) + 
                                       " (" + validDataPercentStr + "%)";
            }

            // The result is plain text, ready to assign to a cell.
            return resultTemplateString;
        }

        /// <summary>
        /// Here preTranslationStr is the lookup key and the tag is the fallback, the reverse of the
        /// overloads above.
        /// </summary>
        private static string GetResultTranslation(string resultTag, string preTranslationStr, BaseReportTask baseReportTask)
        {
            // Both strings are passed straight to the report task, which decides the fallback; no
            // null check is made here.
            return baseReportTask.TranslateOrSetDefault(preTranslationStr, resultTag);
        }

	    /// <summary>
	    /// Values of 1000 and above are custom results. The cell text is filled only when the code
	    /// is found in the map; a null map or a missing code leaves the cell unchanged.
	    /// </summary>
	    private static void GetCustomResult(XRTableCell dataCell, ComplianceResultEnum customResultType, 
            Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfo, string preTranslationStr, 
            BaseReportTask baseReportTask)
	    {
			// custom results are >= 1000
			int customResultIndex = (int)customResultType;
	        // Receives the map entry when the lookup succeeds.
	        CustomResultInfo customResultInfo;

		    // The cast gives the enum's underlying integer, which is also the map key; for
		    // example, a value of 1005 looks up key 1005.
		    if (1000 <= customResultIndex)
		    {
                // The map is checked for null before the lookup, so a missing map is skipped
                // rather than throwing.
                if (resultCodeToCustomResultInfo != null && resultCodeToCustomResultInfo.TryGetValue(customResultIndex, out customResultInfo))
                {
                    // The custom tag is both the key and the fallback, so the cell shows the raw
                    // tag when no translation exists.
                    dataCell.Text = baseReportTask.TranslateOrSetDefault(customResultInfo.ResultTag, customResultInfo.ResultTag);
                    // Styling follows the custom result's base verdict; any other verdict keeps
                    // the translated text with no style.
                    switch (customResultInfo.ComplianceResultType)
			        {
                            // fail
				        case ComplianceResultEnum.Fail:
					    {
						    XRControlStyle dataCellStyle;
						    // These are the same style keys the standard verdicts use, so a custom
						    // result looks like its base verdict.
						    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableFailResultStyle, out dataCellStyle);
						    dataCell.Styles.Style = dataCellStyle;
						    break;
					    }

				        case ComplianceResultEnum.FailRange:
					    {
                            XRControlStyle dataCellStyle;
                            // By-target style, as for a plain FailRange cell.
                            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableFailByTargetResultStyle, out dataCellStyle);
                            dataCell.Styles.Style = dataCellStyle;

                            break;
					    }
                        
					    case ComplianceResultEnum.Pass:
					    {
						    XRControlStyle dataCellStyle;
						    // Pass style, as for a plain Pass cell.
						    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TablePassResultStyle, out dataCellStyle);
						    dataCell.Styles.Style = dataCellStyle;
						    break;
					    }
			        }
                }



		    }
	    }

        /// <summary>
        /// Whole numbers use the default format; fractions use the given format. Example: 3.0 gives
        /// "3", and 3.25 with "0.0" gives "3.3".
        /// </summary>
        private static string GetRealNumberStringRepresanation(string limitNumOfDigitsAfterPointDouble, float realNumber)
        {
            // The cast truncates toward zero, so any fractional part makes the two sides differ;
            // for example, 3.25 casts to 3, which is not equal to 3.25.
            if ((int)realNumber != realNumber)
            {
                // The caller's format string goes straight to float.ToString under the current
                // thread culture.
                return realNumber.ToString(limitNumOfDigitsAfterPointDouble);
            }

            // Whole values use the default float formatting, so they show no decimal separator.
            return realNumber.ToString();
        }
    }
}
