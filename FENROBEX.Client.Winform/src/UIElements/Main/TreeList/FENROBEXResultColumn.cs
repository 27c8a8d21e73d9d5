/*
 * Turns a job's stored status strings into the text shown in two job tree-list columns. Each
 * column has two hooks. One returns its translated header. The other reads one status key from the
 * JobRecord through TryGetJobStatus. That cell hook first fills every out parameter with a
 * default. Only when ReturnDisplayCell is true does it replace the placeholder with translated
 * text. Its return value is the raw stored string, or empty when the key is missing or no display
 * cell was requested.
 */
using System;
using DevExpress.XtraTreeList.Columns;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// Column that maps the "LastResult" status word to a translated label.
    /// </summary>
    public class LastResultColumn : ColumnBase
    {
        public LastResultColumn()
        {
        }
        #region implementation

        protected override string OnLoadLanguage()
        {
            return FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"JobTreeList_Column_LastResult");
        }

        /// <summary>
        /// DisplayCell gets the translated label, while the method returns the untouched stored
        /// word, for example "Failed". ReturnDisplayTooltip is not read, so the tooltip always
        /// stays empty, progress stays 0.0 and the style stays Normal.
        /// </summary>
        protected override string OnGetStatusForCell(
            string ServerPhysicalName, 
            JobRecord job, 
            out System.Object DisplayCell, 
            out double DisplayProgress, 
            out string DisplayTooltip, 
            out ucMainTreeList.CellStatusStyle CellStyle, 
            bool ReturnDisplayCell, 
            bool ReturnDisplayTooltip)
        {
            string length = string.Empty;
            string strCellObject = string.Empty;
            // "###" remains the cell text whenever ReturnDisplayCell is false.
            DisplayCell = (object)"###";
            DisplayTooltip = string.Empty;
            DisplayProgress = 0.0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;
            if (ReturnDisplayCell)
            {
                // A missing key shows the "unavailable" label and returns an empty string.
                if (!job.TryGetJobStatus("LastResult", out strCellObject))
                {
                    length = string.Empty;
                    DisplayCell = (object)FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_LastOperation_StatusUnavailable");
                }
                else
                {
                    string strBuf = strCellObject;

                    switch ( strBuf )
                    {
                        case "Succeeded":

                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_LastOperation_StatusSucceeded");
                            break;

                        case "Failed":

                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_LastOperation_StatusFailed");
                            break;

                        // This case and the later ones, except "Error", use keys from the
                        // NextOperation group of the language pack.
                        case "NoData":

                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_NextOperation_StatusNoData");
                            break;

                        // "Error" shows the same label as "Failed", but the returned raw string
                        // still tells the two apart.
                        case "Error":

                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_LastOperation_StatusFailed");
                            break;

                        case "Interrupted":

                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_NextOperation_StatusInterrupted");
                            break;

                        case "Crashed":

                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_NextOperation_StatusCrashed");
                            break;

                        case "NeverFired":

                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_NextOperation_StatusNeverFired");
                            break;
                        case "CompleteWithErrors":


                            DisplayCell = FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_NextOperation_StatusCompleteWithErrors");
                            break;

                        // Any unlisted value, including an empty one, shows a blank cell, yet it
                        // is still returned.
                        default:

                            DisplayCell = string.Empty;
                            break;
                    }

                    length = strCellObject;
                }

            }

            return length;
        }
        #endregion
    }
    /// <summary>
    /// Column that shows when the job last ran, read from the "LastExecution" status key.
    /// </summary>
    public class LastOperationColumn : ColumnBase
    {
        public LastOperationColumn()
        {
        }
        #region implementation
        protected override string OnLoadLanguage()
        {
            return FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"JobTreeList_Column_LastOperation");
        }

        protected override string OnGetStatusForCell(
            string ServerPhysicalName, 
            JobRecord job, 
            out System.Object DisplayCell, 
            out double DisplayProgress, 
            out string DisplayTooltip, 
            out ucMainTreeList.CellStatusStyle CellStyle, 
            bool ReturnDisplayCell, 
            bool ReturnDisplayTooltip)
        {
            string length = string.Empty;
            string strCellObject = string.Empty;
            DisplayCell = (object)"###";
            DisplayTooltip = string.Empty;
            DisplayProgress = 0.0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;
            if (ReturnDisplayCell)
            {
                if (!job.TryGetJobStatus("LastExecution", out strCellObject))
                {
                    length = string.Empty;
                    DisplayCell = (object)FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_LastOperation_StatusUnavailable");
                }
                else
                {
                    // The stored value is parsed as a tick count, and zero ticks equals
                    // DateTime.MinValue, which is shown as "never". A non-numeric value makes
                    // long.Parse throw here, outside the try block below.
                    if (DateTime.MinValue == new DateTime(long.Parse(strCellObject)))
                    {
                        DisplayCell = (object)FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_LastOperation_StatusNever");
                    }
                    else
                    {
                        // The ticks pass through Globals.FromUTCToLocalTime before being split
                        // into short date and time strings in the current culture.
                        DateTime convertedDate = Globals.FromUTCToLocalTime(new DateTime(long.Parse(strCellObject)));
                        string dateString = convertedDate.ToShortDateString();
                        string timeString = convertedDate.ToShortTimeString();
                        // The translated template takes the date as {0} and the time as {1}. If
                        // string.Format throws, for example on a template that references {2}, the
                        // catch builds text from the unconverted DateTime followed by " at " and
                        // the converted date.
                        try
                        {
                            DisplayCell = (object)string.Format(FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"MAIN_Jobs_NextOperation_StatusDateTime"), (object)dateString, (object)timeString);
                        }
                        catch
                        {
                            DisplayCell = (object)(new DateTime(long.Parse(strCellObject)).ToString() + " at " + dateString);
                        }
                    }
                    // The raw tick string is returned for every stored value, including the
                    // "never" case.
                    length = strCellObject;
                }
            }
            return length;
        }
        #endregion
    }
}
