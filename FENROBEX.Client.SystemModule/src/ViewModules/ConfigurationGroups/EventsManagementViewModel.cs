/*
 * Shows the event definitions of a server configuration and lets the user create, edit, delete and
 * apply them through the system controller. Each controller call that answers OK starts a reload
 * on a background task. The load fetches the configuration, clears SupportedEvents on the
 * dispatcher and refills it from the parsed event list. Errors surface through VisualState and
 * NotificationMessage rather than exceptions.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class EventsManagementViewModel : DynamicLoadedConfigurationGroupBase
    {
        public ICommand ApplyNewEventsDefenitions { get; set; }
        public ICommand CreateNewEventDefinitionsCommand { get; set; }
        public DelegateCommand<EventViewModel> DeleteEventDefinitionsCommand { get; set; }
        public DelegateCommand<EventViewModel> EditEventDefinitionsCommand { get; set; }
        public ObservableCollection<EventViewModel> SupportedEvents { get; set; }

        private ISystemController _systemController;

        public EventsManagementViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher) :
            base(configuration, TranslationManager.Instance.TranslateOrSetDefault("Setup_Title_EventsMenagementView", "Events"), dispatcher)
        {
            SupportedEvents = new ObservableCollection<EventViewModel>();
            _systemController = ServiceLocator.Current.GetInstance<ISystemController>();

            // Apply and create are enabled only while IsEditable is true; the delete and edit
            // commands have no such check.
            ApplyNewEventsDefenitions = new RelayCommand(LoadConfiguration, () => IsEditable);
            CreateNewEventDefinitionsCommand = new RelayCommand(CreateNewEvent, () => IsEditable);
            // The server identifies the event by its EventTypeID; the list reloads only on an OK
            // answer, so a failed delete leaves it unchanged.
            DeleteEventDefinitionsCommand = new DelegateCommand<EventViewModel>((ev) =>
            {
                if(_systemController.DeleteEventDefinition(this.Configuration.ServerKey, ev.EventTypeID) == PQZStatus.OK)
                {
                    Task.Run(async () =>
                    {
					    await LoadConfigurations();
                    });
                }
            });

            EditEventDefinitionsCommand = new DelegateCommand<EventViewModel>((ev) =>
            {
                if (_systemController.EditEventDefinition(this.Configuration.ServerKey, ev.EventTypeID, SupportedEvents) == PQZStatus.OK)
                {
                    Task.Run(async () =>
                    {
					    await LoadConfigurations();
                    });
                }

            });
        }

        private void CreateNewEvent()
        {
            // Passes null where edit passes an event ID, together with the current list; a reload
            // follows only on OK.
            if(_systemController.CreateUpdateEventDefinition(this.Configuration.ServerKey, null, SupportedEvents) == PQZStatus.OK)
            {
                Task.Run(async () =>
                {
					await LoadConfigurations();
                });
            }
        }


        private void LoadConfiguration()
        {
            try
            {
                // Result blocks the calling thread until the controller's task completes; an
                // exception from it arrives wrapped in an AggregateException and is caught and
                // logged below.
                bool res = _systemController.SetNewEventsDefinitions(this.Configuration.ServerKey).Result;

                if (res == true)
                {

                    // The busy state and message are set only after a true answer, just before the
                    // reload starts; a false answer changes nothing.
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Busy;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

                    Task.Run(async () =>
                    {
						await LoadConfigurations();
                    });
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            // The collection is bound to the view, so it is cleared on the dispatcher thread,
            // because this method can run on a background task started by the commands.
            Dispatcher.Invoke(() =>
            {
                this.SupportedEvents.Clear();
            });
            var ret = await this.ConfigurationService.GetConfiguration(this.Configuration);

            if(ret.ResponseStatus == PQZStatus.OK)
            {
                this.ParseResponse(ret);
            }
            else
            {
                // A failed fetch leaves the collection empty and shows the status description
                // instead.
                VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                NotificationMessage = EnumHelper.Description(ret.ResponseStatus);
                return;
            }
        }
        private void ParseResponse(FENROBEX.CommonUI.Data.FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>> res)
        {
            // An empty response leaves the list empty and shows no error; only the first entry is
            // checked for status and value.
            if (res.Response.Count() > 0)
            {
                if (res.Response.First().Status != PQZStatus.OK)
                {
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description(res.Response.First().Status);
                    return;
                }

                // The value must be a list of strings; any other type is reported as an unexpected
                // exception.
                var val = res.Response.First().ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;
                if (val == null)
                {
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description(PQZStatus.ErrorUnexpectedException);
                    return;
                }

                ListValuesContainer<string> code = val.Value;
                try
                {
                    // Each tuple gives the ID in Item1, the name in Item2, the class in Item3, the
                    // aggregation in Item4 and the shared flag in Item5. Items are added one at a
                    // time on the dispatcher, so if parsing throws, any entries already added
                    // stay.
                    foreach (var item in EventsDataUtility.ParseEventsCodeAndNames(code))
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.SupportedEvents.Add(new EventViewModel((string)item.Item2, (int)item.Item1, item.Item3, item.Item4, item.Item5));
                        }));
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    return;
                }
            }
        }

        /// <summary>
        /// This group has no periodic refresh; the method completes at once.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            return;
        }
    }

    /// <summary>
    /// Display wrapper for one event definition; its properties are set in the constructor and
    /// raise no change notifications.
    /// </summary>
    public class EventViewModel: NotificationObject
    {
        public EventViewModel(string name, int etid, EventClass type, AggregationEnum isAggregated, bool isSharedEvent = false)
        {
            this.Name = name;
            this.EventTypeID = etid;
            // Only Aggreagatable maps to true; every other aggregation value gives false.
            if(isAggregated == AggregationEnum.Aggreagatable)
            {
                this.IsAggregated = true;
            }
            else
            {
                this.IsAggregated = false;
            }

            NotSharedEvent = !isSharedEvent;
            // PQevent takes its text from EventClassEventConfigEnum.PqEvent, the same label the
            // event type wizard shows; other classes use their own description.
            if(type == FENROBEX.Data.Events.Enums.EventClass.PQevent)
            {
                EventTypeDesc = 
                    EnumHelper.Description(EventClassEventConfigEnum.PqEvent);
            }
            else
            {
                EventTypeDesc = EnumHelper.Description(type);
            }
        }

        public bool IsAggregated { get; set; }
        public string Name { get; set; }
        public int EventTypeID { get; set; }
        public bool NotSharedEvent { get; set; }

        public string EventTypeDesc { get; set; }

        /// <summary>
        /// IDs 100 through 106 inclusive cannot be edited: 100 and 106 give false, while 99 and 107
        /// give true.
        /// </summary>
        public bool IsEditEventEnabled
        {
            get
            {
                if (this.EventTypeID >= 100 && this.EventTypeID <= 106)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
