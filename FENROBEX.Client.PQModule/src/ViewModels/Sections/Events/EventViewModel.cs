using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Windows;

namespace FENROBEX.Client.PQModule.ViewModels.Sections.Events
{
    public class EventViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject, ITimeOrderViewModel
    {

        #region Private members

        bool _showDetails;

        #endregion

        #region Constructor

        /// <summary>
        /// Wraps one PQEvent for a row. startTime and endTime are stored twice, as
        /// StartTime/EndTime and StartTimePQZ/EndTimePQZ.
        /// </summary>
        public EventViewModel(long systemIndex, EventClass eventType, TelroLor.PQZDateTime startTime, TelroLor.PQZDateTime endTime, TelroLor.PQZTimeSpan duration, int severity, ServerCompositeKey serverKey, Guid componentID, PQEvent ev, Dictionary<uint, string> channelToNameas, Dictionary<uint, string> feedersToNames, EventsViewModel parent)
        {
            ID = systemIndex;
            this.EventType = eventType;
            this.StartTime = startTime;
            this.EndTime = endTime;
            StartTimePQZ = startTime;
            EndTimePQZ = endTime;
            this.Severity = severity;
            this.ServerKey = serverKey;
            this.ComponentID = componentID;
            this.Event = ev;
            this.Details = new EventsDetailsViewModel(ev, channelToNameas, feedersToNames, serverKey.RootURL, false, false, false);
            // A mask change in the details re-runs the parent's whole query, because masking is
            // part of the server-side event data.
            Details.MaskBitChanged += new EventHandler(Details_MaskBitChanged);
            this.DeviationStr = NumericFormatUtils.Format(ev.Deviation, string.Empty, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces, null, false);
            this.EventTypeStr = eventType.Description();
            this.ValueStr = NumericFormatUtils.Format(ev.Value, string.Empty, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces, null, false);

            this.Parent = parent;
        }

        void Details_MaskBitChanged(object sender, EventArgs e)
        {
            Parent.ReloadEvents();
        }

        #endregion

        #region public Properties

        public EventsViewModel Parent { get; set; }

        public string EventName
        {
            get
            {
                return Details.Name;
            }
        }

        public bool ShowDetails
        {
            get
            {
                return _showDetails;
            }
            set
            {
                _showDetails = value;
                this.RaisePropertyChanged("ShowDetails");
            }
        }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>The details.</value>
        public EventsDetailsViewModel Details { get; set; }

        public long ID { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string ComponentName { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public EventClass EventType { get; set; }

        public string EventTypeStr { get; set; }
        /// <summary>
        /// Gets the phases.
        /// </summary>
        public string Phase { get { return CommonUI.Utils.PQUtils.ConvertPhasesToString(this.Event); } set { } }


        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public TelroLor.PQZDateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public string StartTimeStr { get { return ConvertDateTimeToString(StartTime); } }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <value>The end time.</value>
        public string EndTimeStr { get { return ConvertDateTimeToString(EndTime); } }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public long StartTimeInTicks { get { return StartTime.TicksTelroLor; } }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <value>The end time.</value>
        public long EndTimeInTicks { get { return EndTime.TicksTelroLor; } }


        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <value>The end time.</value>
        public TelroLor.PQZDateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public string Duration { get { return EventsDataUtility.ToEventDurationFormattedString(this.Event); } }

        /// <summary>
        /// Gets or sets the severity.
        /// </summary>
        /// <value>The severity.</value>
        public int Severity { get; set; }

        /// <summary>
        /// Gets or sets the key of the server where this object belong to.
        /// </summary>
        public ServerCompositeKey ServerKey { get; set; }

        /// <summary>
        /// Gets or sets the component id.
        /// </summary>
        /// <value>The component ID.</value>
        public Guid ComponentID { get; set; }

        public PQEvent Event { get; set; }

        public string ValueStr { get; private set; }
        public float Deviation { get; set; }
        public string DeviationStr { get; set; }

        public string Source
        {
            get
            {
                // A GeneratedBy value that is not a known enum name is shown as it is, not as a
                // description.
                if (Enum.TryParse(Event.GeneratedBy, out GeneratedByEnum generatedByEnum))
                {
                    return generatedByEnum.Description();
                }
                // As we did not find it to be a generator by enum - we return  the value - so we do not lose it's content.
                return Event.GeneratedBy;
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Converts a DateTime object to its string representation. Note that this overload will use the DateTimeFormat of the local language.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The string representation of the input.</returns>
        private string ConvertDateTimeToString(TelroLor.PQZDateTime value)
        {

            try
            {
                // The min and max sentinel times mean no time is set, so they show as empty.
                if (value.TicksTelroLor == TelroLor.PQZDateTime.MaxValue.TicksTelroLor || value.TicksTelroLor == TelroLor.PQZDateTime.MinValue.TicksTelroLor)
                {
                    return string.Empty;
                }

                string format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DayMonthYearHoursMinSecMiliSec, true);
                // Times are stored in UTC and shown in the configured local offset.
                TelroLor.PQZDateTime dt = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(value);
                return dt.ToString(format, 0);
            }
            catch (Exception)
            {

            }

            return string.Empty;
        }
        #endregion

        public TelroLor.PQZDateTime StartTimePQZ { get; set; }

        public TelroLor.PQZDateTime EndTimePQZ { get; set; }
        public string UserTag
        {
            get
            {
                // A user tag of zero means no tag, and the cell is left blank.
                if (Event.UserTag == 0)
                    return string.Empty;

                return Event.UserTag.ToString();
            }
        }

        public RangeObservableCollection<EventViewModel> AggragatedEvents { get; internal set; }

        public bool ShowAggregatedEvents
        {
            get
            {
                // A collection with a single child is not shown as an aggregation, even though it
                // is only created when the set has more than one index.
                return AggragatedEvents != null && AggragatedEvents.Count > 1;
            }
        }
    }
}
