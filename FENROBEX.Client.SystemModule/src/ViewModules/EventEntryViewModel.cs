/*
 * Wraps one SystemEvent for the event log view, exposing its time, severity, source and texts as
 * display properties and flattening them into a list of strings. Events of the custom class 25650
 * are handled apart. For them the constructor parses the configuration message once into a name
 * and a details part, and EventDescription and Details return those cached parts instead of the
 * class description or translated message. All other properties read the wrapped event on every
 * access. GetValues builds a row by asking for properties by name in the caller's column order.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class EventEntryViewModel
    {
        #region Members

        /// <summary>
        /// Event class value that marks a custom event whose name and details travel inside the
        /// event's configuration message.
        /// </summary>
        private const int CustomDspToMasterEventClass = 25650;

        private readonly SystemEvent _systemEvent;
        /// <summary>
        /// Both stay null unless the constructor finds a custom event whose first custom-name entry
        /// splits into exactly two parts.
        /// </summary>
        private string _customNameAsDescription;
        private string _customDetails;

        #endregion

        #region Construction

        public EventEntryViewModel(SystemEvent e, string sourceName)
        {
            _systemEvent = e;
            SourceName = sourceName;
            // Parsing happens once here, so the two getters below only return stored strings.
            if ((int)e.Class == CustomDspToMasterEventClass)
            {
                try
                {
                    // In case of a custom event, the event configurations has the custom name and the description - "Custom name%Description".
                    ConfigurationParameterAndValueContainer configurationContainer;
                    ListValuesContainer<string> customList;
                    // Both the message conversion and the custom-name lookup must succeed; any
                    // other outcome leaves the custom fields null.
                    if (e.TryConvertMessageToConfigurations(out configurationContainer) &&
                        configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.SERIAL_STRUCT_CUTOM_NAME, out customList))
                    {
                        List<string> customs = new List<string>(customList);
                        if (customs.Count > 0)
                        {
                            // Only the first list entry is used. For example "Pump%Overheat" gives
                            // the description "Pump" and the details "Overheat", while "A%B%C" or
                            // a text without '%' leaves both null.
                            var split = customs[0].Split('%');
                            if (split.Count() == 2)
                            {
                                _customNameAsDescription = split[0];
                                _customDetails = split[1];
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures are logged and the view model is still built, with null
                    // custom texts.
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Build the severity of the log based on the event class.
        /// </summary>
        public EventLogSeverity LogSeverity
        {
            get
            {
                // The class is taken as an unsigned 16-bit number and checked against the ranges
                // in order, and the first match wins; e.g. 21500 gives Logging, 30990 gives
                // Logging, and 5000 matches no range and gives Error.
                var eventClass = (ushort)_systemEvent.Class;

                if (eventClass < 1000 || (eventClass >= 20000 && eventClass < 21000))
                {
                    return EventLogSeverity.Events;
                }
                if ((eventClass >= 1000 && eventClass < 2000) || (eventClass >= 21000 && eventClass < 22000) || eventClass == 30990)
                {
                    return EventLogSeverity.Logging;
                }
                if ((eventClass >= 2000 && eventClass < 3000) || (eventClass >= 22000 && eventClass < 23000))
                {
                    return EventLogSeverity.Warning;
                }
                if ((eventClass >= 10000 && eventClass < 10999) || (eventClass >= 25000 && eventClass < 26000))
                {
                    return EventLogSeverity.Events;
                }
                if ((eventClass >= 11000 && eventClass < 12000) || (eventClass >= 26000 && eventClass < 27000))
                {
                    return EventLogSeverity.Logging;
                }
                if ((eventClass >= 12000 && eventClass < 13000) || (eventClass >= 27000 && eventClass < 28000))
                {
                    return EventLogSeverity.Warning;
                }
                return EventLogSeverity.Error;
            }
        }

        /// <summary>
        /// Gets the time this event was logged
        /// </summary>
        public long LoggedTimeInTicks
        {
            get
            {
                return _systemEvent.StartTime.TicksTelroLor;
            }
        }

        /// <summary>
        /// Gets the time this event was logged
        /// </summary>
        public TelroLor.PQZDateTime LoggedTime
        {
            get
            {
                return _systemEvent.StartTime;
            }
        }

        /// <summary>
        /// Gets the internal SystemEvent holed by this instance
        /// </summary>
        public SystemEvent SystemEvent
        {
            get
            {
                return _systemEvent;
            }
        }

        /// <summary>
        /// Gets the event Type
        /// </summary>
        public EventClass Type
        {
            get
            {
                return _systemEvent.Class;
            }
        }

        /// <summary>
        /// Gets the event description 
        /// </summary>
        public string EventDescription
        {
            get
            {
                // Custom events return the parsed name, which may be null; other classes use the
                // description of their EventClass.
                if ((int)_systemEvent.Class == CustomDspToMasterEventClass)
                {
                    return _customNameAsDescription;
                }
                else
                {
                    return Type.Description();
                }
            }
        }

        /// <summary>
        /// Gets a string representing event time sent to view
        /// </summary>
        public string DateTimeDesc
        {
            get
            {
                try
                {
                    // Start times whose ticks equal MaxValue or MinValue give an empty string
                    // instead of a formatted date.
                    var dateTime = _systemEvent.StartTime.TicksTelroLor;
                    if (dateTime != TelroLor.PQZDateTime.MaxValue.TicksTelroLor &&
                        dateTime != TelroLor.PQZDateTime.MinValue.TicksTelroLor)
                    {
                        var dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.ShortDateTime, true);
                        // The stored start time is taken as UTC and shifted by the localization
                        // offset before it is formatted with the short date-time pattern.
                        var timeFormat = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_systemEvent.StartTime);
                        return timeFormat.ToString(dateTimeFormat);
                    }
                    return string.Empty;
                }
                catch (Exception)
                {

                }
                // Reached only when formatting throws; the caller then gets null rather than an
                // empty string.
                return null;
            }
        }

        /// <summary>
        /// Gets the index ID of the event
        /// </summary>
        public long ID
        {
            get
            {
                return _systemEvent.SystemIndex;
            }
        }

        /// <summary>
        /// Gets the device or name of system that this event was originated from
        /// </summary>
        public string Source
        {
            get
            {
                GeneratedByEnum generatedBy;
                // GeneratedBy is a string; when it parses as a GeneratedByEnum, that enum's
                // description is shown, otherwise the raw string.
                if (Enum.TryParse(_systemEvent.GeneratedBy, out generatedBy))
                {
                    return generatedBy.Description();
                }
                return _systemEvent.GeneratedBy;
            }
        }

        /// <summary>
        /// Gets the device or name of system that this event was originated from
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Gets the Id of the Device or system that this event was originated from
        /// </summary>
        public Guid SourceID
        {
            get
            {
                return _systemEvent.ObjectID;
            }
        }

        /// <summary>
        /// Gets the detailed message of the event.
        /// </summary>
        public string Details
        {
            get
            {
                // Custom events return their parsed details; other events try to build a
                // translated message from the configurations in the message, and fall back to the
                // raw message text.
                if ((int)_systemEvent.Class == CustomDspToMasterEventClass)
                {
                    return _customDetails;
                }
                else
                {
                    ConfigurationParameterAndValueContainer c;
                    if (_systemEvent.TryConvertMessageToConfigurations(out c))
                    {
                        return AttributeHelper.GetTranslatedCompositeMessage(Type, c);
                    }
                    else
                    {
                        return _systemEvent.Message;
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Convert display value.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        internal IEnumerable<string> GetValues(IEnumerable<string> e)
        {
            // Values are appended in the order of the requested column names; names not matched
            // below add nothing, so the row can be shorter than the input.
            List<string> GetValues = new List<string>();
            if (e != null)
            {
                foreach (var col in e)
                {
                    switch (col)
                    {
                        case nameof(ID):
                            GetValues.Add(ID.ToString());
                            break;
                        case nameof(DateTimeDesc):
                            GetValues.Add(DateTimeDesc + "\t");
                            break;
                        case nameof(LogSeverity):
                            GetValues.Add(LogSeverity.Description());
                            break;
                        case nameof(Source):
                            GetValues.Add(Source);
                            break;
                        case nameof(EventDescription):
                            GetValues.Add(EventDescription);
                            break;
                        case nameof(SourceName):
                            GetValues.Add(SourceName);
                            break;
                        case nameof(SourceID):
                            GetValues.Add(SourceID.ToString());
                            break;
                    }
                }
                // Details is always added as the last element, as an empty string when there are
                // none; so columns ID and Source give the row [id, source, details].
                if (!string.IsNullOrEmpty(Details))
                {
                    GetValues.Add(Details);
                }
                else
                {
                    GetValues.Add(string.Empty);
                }
            }

            // A null column list gives an empty list, without the details element.
            return GetValues;
        }

        #endregion
    }
}
