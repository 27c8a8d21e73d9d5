/*
 * Turns the notch events of a compliance event summary into table rows. NotchSummaryViewModel
 * walks each rule summary's event list and adds one NotchEventRow per event to the inherited Rules
 * collection, and GetAllHeaders supplies the five matching column titles. Each row converts its
 * event once, in its constructor: it joins the phase descriptions, wraps the start time and
 * duration in PQZ time types, and formats deviation and notch area as text. After construction the
 * rows are plain values, so later changes to the number format settings affect only rows built
 * afterwards.
 */
using FENROBEX.Translator;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism.ViewModel;
using TelroLor;
using FENROBEX.Data.Configurations.Enums;


namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// One notch event line: phases joined by commas, start, duration, deviation and notch area in
    /// the user's number format.
    /// </summary>
    public class NotchEventRow : NotificationObject
    {
        public NotchEventRow(EventsData ed)
        {
            // Without a phase set, Phase stays null.
            if (ed.TagConfigTypeSet != null)
            {
                StringBuilder builder = new StringBuilder(50);
                foreach (var num in ed.TagConfigTypeSet)
                {
                    builder.Append(Translator.EnumHelper.Description((Enum)num));
                    builder.Append(",");
                }
                // Drops the trailing comma; for example phases A and B give "A,B".
                if (builder.Length > 0)
                    builder.Remove(builder.Length - 1, 1);
                Phase = builder.ToString();
            }
            // Start time and duration stay typed values rather than strings, so their text format
            // is decided where they are displayed.
            StartTime = new PQZDateTime(ed.StartTime);
            Duration = new PQZTimeSpan(ed.Duration);
            // Culture and decimal places are read from the global localization settings at this
            // moment, so the deviation string is fixed for the row's lifetime.
            Deviation = NumericFormatUtils.Format(ed.Deviation, "",
                     LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                     LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
            // Notch area is not a field of the event itself; it is looked up in AdditionalData
            // through EventBaseSummary.FindNotchArea and then formatted in the same way as the
            // deviation.
            NotchArea = NumericFormatUtils.Format(EventBaseSummary.FindNotchArea(ed.AdditionalData), "",
                                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
        }
        /// <summary>
        /// Null when the event has no phase set, and an empty string when the set exists but is
        /// empty, because the builder then stays at length 0.
        /// </summary>
        public string Phase
        {
            get;
            set;
        }
        public PQZDateTime StartTime
        {
            get;
            set;
        }
        public PQZTimeSpan Duration
        {
            get;
            set;
        }
        public string Deviation
        {
            get;
            set;
        }
        public string NotchArea
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Flattens every notch event from all rule summaries into one table in their given order.
    /// </summary>
    public class NotchSummaryViewModel : RuleTableBaseViewModel
    {
        private ComplianceEventParamSummary parameterSummary;
        public NotchSummaryViewModel(ComplianceEventParamSummary parameterSummary)
        {
            this.parameterSummary = parameterSummary;

            foreach (EventBaseSummary ebs in parameterSummary.EventRulesSummaryList)
            {
                var events = ebs.EventDataList;
                foreach (var e in events)
                    Rules.Add(new NotchEventRow(e));
            }
        }
        /// <summary>
        /// Header order must match the column order of NotchEventRow.
        /// </summary>
        public override string[] GetAllHeaders()
        {
            return new string[] { TranslationManager.Instance.TranslateOrSetDefault("PQ_Events_EventList_Phase", "Phase"),
                                TranslationManager.Instance.TranslateOrSetDefault("PQ_Events_StartTime", "Start time"),
                                TranslationManager.Instance.TranslateOrSetDefault("PQ_Events_Duration", "Duration"),
                                TranslationManager.Instance.TranslateOrSetDefault("PQ_Events_EventList_Deviation", "Deviation"),
                                TranslationManager.Instance.TranslateOrSetDefault("PQ_Compliance_NotchArea", "Notch area") };
        }
    }
}
