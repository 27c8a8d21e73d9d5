/*
 * Turns one PQEvent into display-ready strings and flags for an event-details view. It uses the
 * channel and feeder name maps, plus the localization settings for time and number formats.
 * Everything is computed once in the constructor inside a try block, so an exception stops filling
 * the remaining fields and is only logged. The event, server URL and dialog controller are kept
 * afterwards for two things: opening attachments through OpenAttachmentCommand, and masking or
 * unmasking the event through IsMasked. IsMasked sends every system index that GetAllEvents
 * returns to the dialog controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Events
{
    public class EventsDetailsViewModel :
        NotificationObject
    {
        #region Private Fields
        /// <summary>
        /// Used for durations of up to an hour: minutes, seconds and six fractional digits, for
        /// example "05:03.250000".
        /// </summary>
        private static string EVENT_DURATION_FORMAT = @"mm\:ss\.ffffff";
        /// <summary>
        /// Used for longer durations, where total minutes are written in front of this seconds part
        /// so hours never appear.
        /// </summary>
        private static string EVENT_DURATION_SECONDS_PART_FORMAT = @"\:ss\.ffffff";
        /// <summary>
        /// Kept after construction because masking and attachment downloads need its ObjectID,
        /// ConfigurationID and SystemIndexSet.
        /// </summary>
        PQEvent _event;
        /// <summary>
        /// Server address, passed unchanged to the download dialog and placed in every tuple built
        /// by GetAllEvents.
        /// </summary>
        private string _url;
        private IDialogController _dialogController;
        #endregion Private Fields

        public RangeObservableCollection<EventAttachmentViewModule> Attachments { get; private set; }

        public DelegateCommand<EventAttachmentViewModule> OpenAttachmentCommand { get; private set; }

        #region Constructor

        /// <summary>
        /// The name maps may be null, and then channel and feeder numbers are shown as plain
        /// numbers. The display flags only switch rows in the view on or off and do not change what
        /// is computed.
        /// </summary>
        public EventsDetailsViewModel(PQEvent ev,
                                      Dictionary<uint, string> channelNumToNameMap,
                                      Dictionary<uint, string> feederToNameMap,
                                      string serverURL,
                                      bool displayID,
                                      bool displaySeverity,
                                      bool dispalyGeneratedBy)
        {
            try
            {
                this.ID = ev.SystemIndex;
                // Name starts as the class description and is overridden below, while Type keeps
                // the class description.
                this.Name = EnumHelper.Description(ev.Class);
                this.Type = EnumHelper.Description(ev.Class);
                this.IsDisplayEventID = displayID;
                this.IsDisplayGeneratedBy = dispalyGeneratedBy;
                this.IsDisplaySeverity = displaySeverity;
                this._url = serverURL;
                this.Attachments = new RangeObservableCollection<EventAttachmentViewModule>();


                // Name takes the event's description first. Otherwise it takes AdditionalData, but
                // only when IsGeneratedByScada is explicitly false. When IsGeneratedByScada is
                // null, the class description stays.
                if (!String.IsNullOrWhiteSpace(ev.Description))
                    this.Name = ev.Description;
                else if (ev.IsGeneratedByScada.HasValue && !ev.IsGeneratedByScada.Value && !string.IsNullOrWhiteSpace(ev.AdditionalData)) // not a parametric event
                    this.Name = ev.AdditionalData;
              
                this._event = ev;
                this._dialogController = ServiceLocator.Current.GetInstance<IDialogController>();
                this.Phase = PQUtils.ConvertPhasesToString(ev);

                this.Severity = Convert.ToInt32(ev.Severity);
                this.IsPQEvent = true;

                LocalizationSettings localizationSettings = LocalizationSettings.Instance;

                var shortDateTimeFormat = localizationSettings.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Short, true);

                // The minimum PQZDateTime means there is no start time, so an empty string is
                // shown instead of a converted date.
                if (ev.StartTime.Equals(TelroLor.PQZDateTime.MinValue))
                {
                    StartTime = String.Empty;
                }
                else
                {
                    var startTime = localizationSettings.UtcOffset.ConvertFromUTC(ev.StartTime);
                    this.StartTime = startTime.ToString(shortDateTimeFormat);
                }

                // Both the maximum and the minimum PQZDateTime mean there is no end time and leave
                // EndTime empty.
                if (ev.EndTime.Equals(TelroLor.PQZDateTime.MaxValue))
                {
                    EndTime = String.Empty;
                }
                else
                {
                    var eventTime = localizationSettings.UtcOffset.ConvertFromUTC(ev.EndTime);
                    EndTime = ev.EndTime.Equals(TelroLor.PQZDateTime.MinValue) ? String.Empty : eventTime.ToString(shortDateTimeFormat);
                }

                // A zero duration is shown as blank instead of as zeros.
                if (ev.Duration.Equals(TelroLor.PQZTimeSpan.Zero))
                {
                    this.Duration = String.Empty;
                }
                else
                {
                    // Example: 1 h 5 min 3.25 s has TotalMinutes 65, which is written as
                    // "65:03.250000" instead of an hour-based form.
                    if (ev.Duration > TelroLor.PQZTimeSpan.FromHours(1))
                    {
                        Duration = String.Format("{0}{1}",
                            (int)ev.Duration.TotalMinutes,
                            ev.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_SECONDS_PART_FORMAT));
                    }
                    else
                    {
                        Duration = ev.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_FORMAT);
                    }
                }

                GeneratedByEnum value;
                // A GeneratedBy string that names an enum member is shown as that member's
                // description, and any other string is shown as it is. A null string fails to
                // parse and leaves EventSource null.
                if (Enum.TryParse<GeneratedByEnum>(ev.GeneratedBy, out value))
                {
                    EventSource = EnumHelper.Description(value);
                }
                else
                {
                    EventSource = ev.GeneratedBy;
                }

                Value = string.Format(localizationSettings.NumberFormatSettings.NumbersPercisionFormat, ev.Value);
                Deviation = string.Format(localizationSettings.NumberFormatSettings.PercentagePercigionFormat, ev.Deviation);

                // A user tag of 0 means none, so the row stays hidden.
                if (ev.UserTag != 0)
                {
                    this.UserTag = ev.UserTag;
                    this.IsDisplayUserTag = true;
                }

                // NaN means no activation threshold was recorded.
                if (!Single.IsNaN(ev.ActivateThreshold))
                {
                    this.ActiveThreshold = ev.ActivateThreshold;
                    this.IsDisplayActiveThreshold = true;
                }

                //[Channels]
                this.Channels = string.Empty;
                if (ev.Channels != null)
                {
                    List<String> chList = new List<string>();
                    foreach (int chNUm in ev.Channels)
                    {
                        string chName = string.Empty;
                        // The lookup falls back to the channel number when there is no map or no
                        // entry for it.
                        if (channelNumToNameMap == null || !channelNumToNameMap.TryGetValue((uint)chNUm, out chName))
                            chName = chNUm.ToString();

                        chList.Add(chName);
                    }

                    // The list is sorted as strings, so fallback numbers order like text: "10"
                    // comes before "2".
                    chList.Sort();
                    this.Channels = string.Join(", ", chList);
                }
                this.IsDisplayChannels = !string.IsNullOrEmpty(this.Channels);

                // The field is set directly so that the IsMasked setter, which calls the server,
                // does not run during construction.
                this._isMasked = _event.IsMask;

                String addData = ev.AdditionalData;

                if (!string.IsNullOrEmpty(addData))
                {
                    try
                    {
                        // Data that starts with "THD=" is not parsed as a configuration container.
                        // Anything else is read for a fault-distance value.
                        if (!addData.StartsWith("THD="))
                        {
                            ConfigurationParameterAndValueContainer parametersContainer = PQZxmlReader.ReadConfigurationAndValueContainer(addData);

                            double config522Value;
                            if (parametersContainer.TryGetConfigurationValue<double>(StandardConfigurationEnum.EventDetection_FaultDistance, out config522Value))
                            {
                                this.IsDisplayFaultDistance = true;

                                // A distance of 0 is shown as the translated "not detected" text.
                                // Any other value is rounded to two decimals, so 12.3456 becomes
                                // "12.35".
                                if (config522Value == 0)//No fault detected or PQDS error
                                {
                                    this.FaultDistance = TranslationManager.Instance.TranslateOrSetDefault("Inf_EventDetails_FaultDistanceError", "Not detected");
                                }
                                else
                                    this.FaultDistance = Math.Round(config522Value, 2).ToString();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //do not show fault locator
                    }
                }

                ConfigurationParameterAndValueContainer additionalData;
                try
                {
                    // Message stays null when the data cannot be converted. Conversion errors are
                    // logged here so the feeder and attachment steps still run.
                    if (ev.TryConvertMessageToConfigurations(out additionalData))
                        this.Message = _event.Class.GetTranslatedCompositeMessage(additionalData);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }

                // [Feeders]
                this.Feeders = string.Empty;
                if (ev.Feeders != null)
                {
                    List<String> feederList = new List<string>();
                    foreach (uint feederID in ev.Feeders)
                    {
                        string feederName = string.Empty;
                        // Same fallback as for channels, except that feeder IDs are used as keys
                        // without a cast.
                        if (feederToNameMap == null || !feederToNameMap.TryGetValue(feederID, out feederName))
                            feederName = feederID.ToString();

                        feederList.Add(feederName);
                    }

                    feederList.Sort();
                    this.Feeders = string.Join(", ", feederList);
                }
                this.IsDisplayFeeders = !string.IsNullOrEmpty(this.Feeders);


                // [Attached files]
                if (!string.IsNullOrEmpty(_event.Attachments))
                {
                    // Attachments is a comma-separated list of paths. Empty entries, such as the
                    // one after a trailing comma, are skipped.
                    var filesPatch = _event.Attachments.Split(',');
                    foreach (var file in filesPatch)
                    {
                        if (!string.IsNullOrEmpty(file))
                        {
                            // FileInfo only supplies the bare file name for display, while the
                            // full original path is kept for the download. A path that FileInfo
                            // rejects leaves that one attachment out.
                            try
                            {
                                var fileInfo = new FileInfo(file);
                                Attachments.Add(new EventAttachmentViewModule(fileInfo.Name, file));
                            }
                            catch
                            {

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure at any earlier step leaves the properties after it at their defaults
                // and their display flags false.
                UILoggerUtils.LogException(ex, false);
            }

            // This is created outside the try block, so the command exists even when building the
            // details failed.
            this.OpenAttachmentCommand = new DelegateCommand<EventAttachmentViewModule>(new Action<EventAttachmentViewModule>(this.OpenAttachmentCommandHandler));
        }
        #endregion Constructor

        void OpenAttachmentCommandHandler(EventAttachmentViewModule attachment)
        {
            // The download dialog gets the server, object and configuration IDs together with the
            // stored path, so it can fetch the file from the event's source.
            this._dialogController.OpenDownloadFileFromEventDialog(_url, this._event.ObjectID, _event.ConfigurationID, attachment.FilePath);
        }

        #region Properties
        public long ID { get; private set; }

        public String Name { get; private set; }
        public String Type { get; private set; }

        public String Phase { get; private set; }

        public int Severity { get; private set; }

        public String StartTime { get; private set; }
        public String EndTime { get; private set; }
        public String Duration { get; private set; }

        public String Value { get; private set; }
        public String Deviation { get; private set; }

        public String EventSource { get; private set; }
        public String ComponentName { get; private set; }
        public String Message { get; private set; }

        public int UserTag { get; private set; }
        public bool IsDisplayUserTag { get; private set; }

        public float ActiveThreshold { get; private set; }

        public bool IsDisplayActiveThreshold { get; private set; }

        public String Channels { get; private set; }

        public bool IsDisplayChannels { get; private set; }

        public String Feeders { get; private set; }

        public bool IsDisplayFeeders { get; private set; }

        /// <summary>
        /// Set to true by the constructor for every PQEvent shown.
        /// </summary>
        public bool IsPQEvent { get; set; }
        public bool IsDisplaySeverity { get; set; }
        public bool IsDisplayEventID { get; set; }

        public bool IsDisplayGeneratedBy { get; set; }

        public bool IsDisplayFaultDistance { get; set; }

        public String FaultDistance { get; set; }
        #endregion Properties

        #region Mask event
        public event EventHandler MaskBitChanged;
        private bool _isMasked;
        public bool IsMasked
        {
            get
            {
                return _isMasked;
            }
            set
            {
                // The change is sent first, and the local state only follows when the call returns
                // OK.
                PQZStatus result = _dialogController.MaskUnmaskEvents(GetAllEvents(), value);

                // On success MaskBitChanged is raised instead of PropertyChanged, leaving any
                // refresh to the listeners.
                if (result == PQZStatus.OK)
                {
                    _isMasked = value;
                    MaskBitChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                        {
                            // On failure the field keeps its old value. Raising PropertyChanged
                            // makes a bound control read back that unchanged value instead of
                            // keeping the user's click.
                            RaisePropertyChanged("IsMasked");
                        }));
            }
        }

        /// <summary>
        /// Get all official events that participated in the filter of the event that currently shown in the dialog.
        /// </summary>
        /// <returns></returns>
        public List<Tuple<string, Guid, long>> GetAllEvents()
        {
            //check against null for backwards compatibility.
            List<Tuple<string, Guid, long>> events = new List<Tuple<string, Guid, long>>();
            // Example: a SystemIndexSet of {5, 7} gives two tuples (url, ObjectID, 5) and (url,
            // ObjectID, 7). A null or empty set gives one tuple with the event's own SystemIndex.
            if (_event.SystemIndexSet != null && _event.SystemIndexSet.Count > 0)
            {
                foreach (long index in _event.SystemIndexSet)
                {
                    events.Add(new Tuple<string, Guid, long>(this._url, _event.ObjectID, index));
                }
            }
            else
            {
                events.Add(new Tuple<string, Guid, long>(this._url, _event.ObjectID, this.ID));
            }
            return events;
        }

        #endregion
    }

}
