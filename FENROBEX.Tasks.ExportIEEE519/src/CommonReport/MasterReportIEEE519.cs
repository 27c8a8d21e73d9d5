/*
 * Builds the header block of a compliance report by placing DevExpress report controls on a band
 * from top to bottom, and returns the Y coordinate where it stops. A running Y position starts at
 * the inherited PositionY and grows by each control's height. The rows are a title bar, a
 * two-column caption/value block, a load-current row, a report-information bar, a two-row time
 * table, an optional data-availability row and at most one red warning box. Captions come from
 * baseReport.TranslateOrSetDefault, using the preTranslationStr prefix plus a key suffix, with an
 * English fallback. Numbers are formatted through NumericFormatUtils using the culture and decimal
 * places from the LocalizationSettings singleton.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.CommonTask;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENROBEX.CommonReport
{
    public class MasterReportIEEE519 : MasterReportBase
    {
        public MasterReportIEEE519(IEnumerable<XRControlStyle> styleContainer, int sideMargin, bool reportInLandscape = false)
            : base(styleContainer, sideMargin, reportInLandscape)
        {

        }

        /// <summary>
        /// Every control gets an absolute LocationF. posX stays 0 and posY is the only cursor that
        /// moves, so the order of the posY increments fixes the vertical layout.
        /// </summary>
        protected override float AddComplianceHeaderLabels(Band reportContainer, ComplianceSummary complianceSummary, PQZTimeSpan GMTOffset, string componentVirualName, string feederName, string componentUnitType, string reportVersion, string preTranslationStr, BaseReportTask baseReport)
        {
            float posX = 0;
            float posY = PositionY;
            // isGeneration stays false when there is no additional data or the IsGeneration value
            // is not found, and the title then uses the customer-load wording.
            bool isGeneration = false;
            if (complianceSummary.ComplianceAdditionalData != null)
            {
                complianceSummary.ComplianceAdditionalData.TryGetConfigurationValue(StandardConfigurationEnum.IsGeneration, out isGeneration);
            }

            string customerLoadStr = null;
            // The title suffix picks one of two translated words, so with the fallback texts the
            // title reads "Configuration - Generation" or "Configuration - Customer Load".
            if (isGeneration)
            {
                customerLoadStr = " - " + baseReport.TranslateOrSetDefault(preTranslationStr + "_Generation", "Generation");
            }
            else
            {
                customerLoadStr = " - " + baseReport.TranslateOrSetDefault(preTranslationStr + "_CustomerLoad", "Customer Load");
            }
            /* Setting report title */
            XRLabel rtitle = new XRLabel()
            {
                LocationF = new PointF(posX, posY),
                Text = $"{baseReport.TranslateOrSetDefault(preTranslationStr + "_Configuration", "Configuration")}{customerLoadStr}",
                WidthF = _pageWidth,
                BackColor = Color.LightGray,
                ForeColor = Color.Blue
            };

            posY += rtitle.HeightF;

            // The six caption lines here and the six value lines built below sit in two
            // side-by-side multiline labels and are matched only by position, so both lists must
            // keep the same order and length.
            var captionsWithData = new List<string>();
            captionsWithData.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Component_Name", "Component Name") + ":");
            captionsWithData.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Feeder_Name", "Feeder Name") + ":");
            captionsWithData.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Network_Topology", "Network Topology") + ":");
            captionsWithData.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Network_Nominal", "Network Nominal") + ":");
            captionsWithData.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Device_Type", "Device Type") + ":");
            captionsWithData.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Current_Short_Circuit", "Current Short Circuit") + ":");

            // The caption column runs from x 0 to 260; the value column starts at 260 and takes
            // the rest of the page width.
            var labelCaptioned = new XRLabel()
            {
                LocationF = new PointF(posX, posY),
                WidthF = 260f,
                Multiline = true,
                Lines = captionsWithData.ToArray()
            };

            /* Adding configuration values */
            captionsWithData = new List<string>();
            captionsWithData.Add(componentVirualName);
            captionsWithData.Add(feederName);

            //topology
            captionsWithData.Add(complianceSummary.ComplianceTopology.Description());

            //network norminal
            if (float.IsNaN(complianceSummary.NetworkNominal))
            {
                captionsWithData.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_NoData", "No Data"));
            }
            else
            {
                var networkNormnalStr = NumericFormatUtils.FormatValueWithoutUnits(complianceSummary.NetworkNominal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                        null,
                       LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, false);
                captionsWithData.Add(networkNormnalStr + NumericFormatUtils.GetPrefixKey(complianceSummary.NetworkNominal) + "V (LL)");
            }

            string deviceType = componentUnitType;
            // Enum.TryParse succeeds when the string names a ComponentUnitTypeEnum member or holds
            // a number, and then the enum's description is shown. Any other string, null included,
            // is shown as given.
            if (Enum.TryParse(componentUnitType, out ComponentUnitTypeEnum devType))
            {
                deviceType = devType.Description();
            }

            captionsWithData.Add(deviceType);

            // deviceRating receives SHORT_CIRCUIT_CURRENTS and shortCircuit receives
            // UNIT_CURRENT_RATING. Both stay NaN when there is no additional data, and a NaN value
            // produces empty text further down.
            float deviceRating = float.NaN;
            float shortCircuit = float.NaN;
            if (complianceSummary.ComplianceAdditionalData != null)
            {
                complianceSummary.ComplianceAdditionalData.TryGetConfigurationValue(StandardConfigurationEnum.SHORT_CIRCUIT_CURRENTS, out deviceRating);
                complianceSummary.ComplianceAdditionalData.TryGetConfigurationValue(StandardConfigurationEnum.UNIT_CURRENT_RATING, out shortCircuit);
            }

            // The sixth value line is filled from the short-circuit current to match its caption
            // "Current Short Circuit"; the unit current rating goes on its own row below.
            if (!float.IsNaN(deviceRating))
            {
                var deviceRatingStr = NumericFormatUtils.FormatValueWithoutUnits(deviceRating, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                        null,
                       LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, false);

                captionsWithData.Add(deviceRatingStr + NumericFormatUtils.GetPrefixKey(deviceRating) + "A");
            }
            else
            {
                // The empty string keeps the value list at six lines, so it stays aligned with the
                // captions.
                captionsWithData.Add("");
            }

            // This label sits at the same Y as the caption label, because posY was not advanced
            // between the two.
            var labelData = new XRLabel()
            {
                LocationF = new PointF(260f, posY),
                WidthF = _pageWidth - 260,
                Multiline = true,
                Lines = captionsWithData.ToArray()
            };
            // The load-current (I_L) row, filled from the unit current rating, sits under the data
            // label; its Y depends on the data label's height, not on the caption label's.
            posY += labelData.HeightF;

            // The RTF draws "I" with "L:" as a subscript for the row caption.
            XRRichText labelUnit = new XRRichText()
            {
                LocationF = new PointF(0, posY),
                WidthF = 260f,
                Rtf = @"{\rtf1 I{\sub L:}}",
            };

            XRLabel labelShortCircuitValue = new XRLabel()
            {
                LocationF = new PointF(260f, posY),
                WidthF = _pageWidth - 260
            };

            // The same NaN-to-empty rule as the sixth value line applies here; a present value
            // gets its prefix key and "A".
            if (!float.IsNaN(shortCircuit))
            {
                var shortCircuitStr = NumericFormatUtils.FormatValueWithoutUnits(shortCircuit, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                        null,
                       LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, false);
                labelShortCircuitValue.Text = shortCircuitStr + NumericFormatUtils.GetPrefixKey(shortCircuit) + "A";
            }
            else
            {
                labelShortCircuitValue.Text = "";
            }

            posY += labelShortCircuitValue.HeightF;


            /* Adding report information title */
            XRLabel rsubtitle = new XRLabel()
            {
                LocationF = new PointF(posX, posY),
                Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report_information", "Report information"),
                WidthF = _pageWidth,
                BackColor = Color.LightGray,
                ForeColor = Color.Blue
            };

            // The cursor advances by the title label's height. Neither bar sets a height, so both
            // use the default label height.
            posY += rtitle.HeightF;

            /* Adding report info table */
            XRTable configurationTable = new XRTable()
            {
                LocationF = new PointF(posX, posY),
                WidthF = _pageWidth
            };

            // The report-information table has two rows of four cells each, laid out as caption,
            // value, caption, value.
            var row1 = new XRTableRow();
            var cell = new XRTableCell()
            {
                Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time") + ":"
            };
            row1.Cells.Add(cell);
            // Start and end instants are shifted by the GMT offset before formatting, so the table
            // shows offset-adjusted times in the long date format with milliseconds.
            var dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.FullDateMillisecondsMonthNameDay, true);
            cell = new XRTableCell()
            {
                Text = (complianceSummary.StartComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat).ToString(dateFormat)
            };
            row1.Cells.Add(cell);
            cell = new XRTableCell()
            {
                Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time") + ":"
            };

            row1.Cells.Add(cell);
            cell = new XRTableCell()
            {
                Text = (complianceSummary.EndComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat).ToString(dateFormat)
            };
            row1.Cells.Add(cell);
            configurationTable.Rows.Add(row1);

            var row2 = new XRTableRow();
            cell = new XRTableCell()
            {
                Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_GMT", "GMT") + ":"
            };
            row2.Cells.Add(cell);
            cell = new XRTableCell();
            var timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.Short);
            var timeSpan = GMTOffset.TimeSpanDateTimeFormat;
            // The sign is written by hand: a positive offset gets "+", a negative one "-", and a
            // zero offset gets none.
            if (timeSpan > TimeSpan.Zero)
            {
                cell.Text = "+" + (timeSpan).ToString(timeFormat);
            }
            else if (timeSpan < TimeSpan.Zero)
            {
                cell.Text = "-" + (timeSpan).ToString(timeFormat);
            }
            else
            {
                cell.Text = timeSpan.ToString(timeFormat);
            }
            row2.Cells.Add(cell);
            cell = new XRTableCell()
            {
                Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report_Version", "Report Version") + ":"
            };

            row2.Cells.Add(cell);
            cell = new XRTableCell()
            {
                Text = reportVersion
            };
            row2.Cells.Add(cell);
            configurationTable.Rows.Add(row2);

            // The cursor moves below the two-row table.
            posY += configurationTable.HeightF;


            //data available
            XRLabel dataAvailabilitiListText = null;
            XRLabel dataAvailabilitPresentListText = null;

            // The two availability labels are created only when this flag is set and stay null
            // otherwise. That is why the final AddRange comes in two variants that must test the
            // same flag.
            if (complianceSummary.AdditionalReportInfo.IsShowDataAvailability)
            {
                dataAvailabilitiListText = new XRLabel()
                {
                    LocationF = new PointF(posX, posY),
                    Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Data_Availability", "Data Availability") + ":",
                };

                // The value label starts 10 units right of the caption label. It shows the
                // availability percent using the percentage decimal places, followed by a "%"
                // sign.
                dataAvailabilitPresentListText = new XRLabel()
                {
                    LocationF = new PointF(dataAvailabilitiListText.WidthF + 10, posY),
                    WidthF = _pageWidth - dataAvailabilitiListText.WidthF,
                    Text = NumericFormatUtils.FormatPercentValueWithoutUnits(complianceSummary.DataAvailablePercent,
                        LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                        LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces) + "%"
                };
                posY += configurationTable.HeightF;
            }

            //add error message if any
            var reportTimespan = complianceSummary.EndComplianceTime - complianceSummary.StartComplianceTime;
            // At most one warning is shown. A NoData result takes precedence; the short-interval
            // warning appears only when there is data and end minus start is shorter than
            // ComplianceEvaluationPeriod, for example a 1-day report against a 7-day period.
            if (complianceSummary.Result == ComplianceResultEnum.NoData)
            {
                XRLabel lError = new XRLabel()
                {
                    LocationF = new PointF(0, posY),
                    CanGrow = true,
                    CanShrink = true,
                    WidthF = _pageWidth,
                    Borders = DevExpress.XtraPrinting.BorderSide.All,
                    BorderColor = Color.Red,
                    BorderWidth = 4,
                    Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoDataAndConfig", "Warning! There is no data at all in requested report time range."),
                    Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 6, 6),
                    TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                    ForeColor = Color.Red
                };
                // This leaves a 10-unit gap below the warning box. The box is added to the
                // container at once, so it comes before the other header controls in the Controls
                // collection.
                posY += lError.HeightF + 10;

                reportContainer.Controls.Add(lError);
            }
            else if (reportTimespan < complianceSummary.ComplianceEvaluationPeriod)
            {
                XRLabel lError = new XRLabel()
                {
                    LocationF = new PointF(0, posY),
                    CanGrow = true,
                    CanShrink = true,
                    WidthF = _pageWidth,
                    Borders = DevExpress.XtraPrinting.BorderSide.All,
                    BorderColor = Color.Red,
                    BorderWidth = 4,
                    Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Short_Run_Time", "Warning! The time interval of the report is less than it's evaluation period."),
                    Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 6, 6),
                    TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                    ForeColor = Color.Red
                };
                posY += lError.HeightF + 10;

                reportContainer.Controls.Add(lError);
            }

            // The remaining controls go in together here. Their positions were already fixed
            // above, so adding them last does not move them.
            if (complianceSummary.AdditionalReportInfo.IsShowDataAvailability)
            {
                reportContainer.Controls.AddRange(new XRControl[]{ rtitle,
                 labelCaptioned,
                 labelUnit,
                 labelShortCircuitValue,
                 labelData,
                 rsubtitle,
                 configurationTable,
                 dataAvailabilitiListText,
                 dataAvailabilitPresentListText});
            }
            else
            {
                reportContainer.Controls.AddRange(new XRControl[]{ rtitle,
                labelCaptioned,
                labelUnit,
                labelShortCircuitValue,
                labelData,
                rsubtitle,
                configurationTable});
            }

            // Returns the Y reached after the last row, including any warning gap.
            return posY;
        }

    }
}
