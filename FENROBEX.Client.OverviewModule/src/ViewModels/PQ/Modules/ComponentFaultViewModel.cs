/*
 * Represents one PQ event row for a component, built from the PQEvent it came from. The
 * constructor copies the event class and system index out of the event, and FaultsContainer
 * combines them with the component ID to key the row. It also builds the details view model from
 * the channel and feeder name maps and the server's root URL. Deviation, Value and Duration are
 * recomputed from EventSource and the current localization settings on every read, so nothing
 * formatted is stored.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.Infrastructers.ViewModels.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Windows;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    public class ComponentFaultViewModel : PQComponentBase
    {
        private bool _showDetails;
        public ComponentFaultViewModel(ServerCompositeKey key, Guid id, string name, EventClass eventClass, PQEvent eventSource, Dictionary<uint, string> channelToNameas, Dictionary<uint, string> feedersToNames)
            : base(key, id,name)
        {          
            EventClass = eventClass;
            // EventType holds the display text of the event class as it is at construction, so
            // setting EventClass later does not refresh it.
            EventType = FENROBEX.Translator.EnumHelper.Description(EventClass);
            this.EventSource = eventSource;
            SystemIndex = eventSource.SystemIndex;
            Details = new EventsDetailsViewModel(eventSource, channelToNameas, feedersToNames,key.RootURL,true,true,true);
        }

        public string EventType { get; set; }
        public double Location { get; set; }                  
        public PQEvent EventSource { get; set; }       
        public long SystemIndex { get; set; }
        public EventClass EventClass { get; set; }
        public string Deviation
        {
            // Formats the deviation as a percentage, using the configured percentage decimal
            // places and the culture from the number format settings.
            get { return NumericFormatUtils.Format(EventSource.Deviation, "%", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces, default(double?),false); }
        }

        public string Value
        {
            // Uses the same formatting as Deviation, but with no unit and the general number of
            // decimal places.
            get { return NumericFormatUtils.Format(EventSource.Value,"", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, default(double?),false); }
        }
        public string Phase
        {
            get {
                // A null EventSource gives an empty string. The setter ignores assigned values, so
                // Phase always reflects EventSource.
                if (EventSource != null)
                {
                    return PQUtils.ConvertPhasesToString(EventSource);
                }
                return string.Empty;
            }
            set
            {               
            }
        }

        public bool ShowDetails
        {
            get { return _showDetails; }
            set {
                _showDetails = value;
                RaisePropertyChanged(nameof(ShowDetails));
            }
        }

        public string Duration
        {
            get { return EventsDataUtility.ToEventDurationFormattedString(this.EventSource); }
        }

        public EventsDetailsViewModel Details { get; set; }
    }

}
