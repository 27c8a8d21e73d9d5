/*
 * Root node for one component that shows whether the component is connected. The constructor first
 * checks through the investigation service that the component's data service, server and component
 * exist, and marks the node RecordingStatus if any of them is missing. It then subscribes to
 * server data events. UpdateData keeps only events for this node's server and component, and it
 * hands every status or name change to the UI dispatcher captured at construction. CleanUp must be
 * called to detach that handler.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Translator;
using FENROBEX.Client.Investigation.Services;
using System.Linq;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Root tree node for one monitored component. It has no parent and tracks connection status
    /// from server data events.
    /// </summary>
    public class InvestigationComponentTreeItemViewModel : CommonInvestigationTreeViewModel
    {
        private Dispatcher _dispatcher;
        private readonly IInvestigationService _investigationService;
        /// <summary>
        /// Status and IsStatusVisible both read this field, and UpdateComponentStatus is the only
        /// method that writes it.
        /// </summary>
        private PQZStatus _status;

        public InvestigationComponentTreeItemViewModel(string serverURL, Guid compID, string compName, Guid chartID, Guid viewID, IInvestigationService investigationService, IsCheckSettings isCheckSettings = null)
            : base(serverURL, compID, chartID, viewID, InvestigationTreeItemType.MonitorItem, compName, null, isCheckSettings)
        {
            // The dispatcher captured here must belong to the UI thread, because data events are
            // marshalled back to it.
            _dispatcher = Dispatcher.CurrentDispatcher;
            // This is assigned before Init runs, because Init calls GetDataService on it right
            // away.
            _investigationService = investigationService;

            // Init runs before the subscription, so the starting status is set before any server
            // event can reach this node.
            Init();

            // The subscription keeps this node alive through the aggregator until CleanUp
            // unsubscribes.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(UpdateData);
        }

        #region ========  Properties  ========

        public BitmapImage ImageSource { get; set; }

        public string Status => EnumHelper.Description(_status);

        /// <summary>
        /// This is true for every status except Connected, so RecordingStatus makes the status
        /// visible.
        /// </summary>
        public bool IsStatusVisible => _status != PQZStatus.Connected;

        #endregion

        #region ========  Methods  ========

        /// <summary>
        /// If the data service, the server, or the component cannot be found, the node shows
        /// RecordingStatus; otherwise the status keeps its default.
        /// </summary>
        void Init()
        {
            var dataService = _investigationService.GetDataService();
            if (dataService == null)
            {
                UpdateComponentStatus(PQZStatus.RecordingStatus);
                return;
            }
            
            var server = dataService.GetRootServerByURL(this.ServerURL);
            if (server == null)
            {
                UpdateComponentStatus(PQZStatus.RecordingStatus);
                return;
            }

            Component component;
            // Only whether the lookup succeeds matters here; the component that comes out is not
            // used.
            if (!server.TryGetComponent(this.CompID, out component))
            {
                UpdateComponentStatus(PQZStatus.RecordingStatus);
                return;
            }
        }

        /// <summary>
        /// The checks run in a fixed order: server removal, then added, updated and removed
        /// components. An early return stops all later checks for the same event.
        /// </summary>
        private void UpdateData(BaseDataUpdatedEventArgs args)
        {
            // Events for other servers are ignored by comparing the root URL exactly.
            if (!args.ServerKey.RootURL.Equals(this.ServerURL))
            {
                return;
            }

            if (args is ServerRemovedEventArgs)
            {
                // Removing the server affects this node whatever its CompID.
                _dispatcher.Invoke(new Action<PQZStatus>(UpdateComponentStatus), PQZStatus.RecordingStatus);
                return;
            }

            if (args is ComponentsDataUpdatedEventArgs)
            {
                ComponentsDataUpdatedEventArgs eventArgs = args as ComponentsDataUpdatedEventArgs;

                //find added components
                var addedComponent = eventArgs.AddedComponents.Find(x => x.Item1 == this.CompID);

                if (addedComponent != null)
                {
                    // Connected is set before the name is examined, so an added component is
                    // Connected even when it carries no name.
                    _dispatcher.Invoke(new Action<PQZStatus>(UpdateComponentStatus), PQZStatus.Connected);

                    var infoValueList = addedComponent.Item2;
                    // A name parameter key is built here and matched against the component's
                    // values with Equals.
                    var nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.StringValueList);
                    ConfigurationParameterAndValue nameParmValue = infoValueList.Find(p => p.ConfigurationParameter.Equals(nameParm));
                    if (nameParmValue == null)
                    {
                        // A node that was added but has no name parameter keeps its old name and
                        // skips the updated and removed checks below.
                        return;
                    }

                    // A value that is not a FENROBEXValue<string> makes the cast return null, and
                    // the name is then left unchanged without any error.
                    FENROBEXValue<string> nameParamValue = nameParmValue.ConfigurationValue as FENROBEXValue<string>;
                    if (nameParamValue != null)
                    {
                        _dispatcher.Invoke(new Action<string>(UpdateComponentName), nameParamValue.Value);
                    }
                }

                //find updated components
                var updatedComponent = eventArgs.UpdatedComponents.Find(x => x.Item1 == this.CompID);
                if (updatedComponent != null)
                {
                    var infoValueList = updatedComponent.Item2;
                    var nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.StringValueList);
                    // Entries in the updated list wrap the parameter-value pair in Item1, unlike
                    // entries in the added list.
                    var nameParmValue = infoValueList.Find(p => p.Item1.ConfigurationParameter.Equals(nameParm));
                    if (nameParmValue == null)
                    {
                        // Like the return above, this also skips the removed-components check for
                        // this event.
                        return;
                    }

                    FENROBEXValue<string> nameParamValue = nameParmValue.Item1.ConfigurationValue as FENROBEXValue<string>;
                    if (nameParamValue != null)
                    {
                        // An update that carries a name also marks the component Connected,
                        // because UpdateComponentName sets that status.
                        _dispatcher.Invoke(new Action<string>(UpdateComponentName), nameParamValue.Value);
                    }
                }

                //find removed components
                if (eventArgs.RemovedComponents.Contains(this.CompID))
                {
                    // Because this check runs last, a component listed as both added and removed
                    // in one event ends with RecordingStatus, as long as no early return happens
                    // first.
                    _dispatcher.Invoke(new Action<PQZStatus>(UpdateComponentStatus), PQZStatus.RecordingStatus);
                }
            }
        }

        /// <summary>
        /// A rename also marks the component as Connected.
        /// </summary>
        private void UpdateComponentName(string displayName)
        {
            try
            {
                this.DisplayName = displayName;
                UpdateComponentStatus(PQZStatus.Connected);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Init calls this directly during construction, and UpdateData calls it on the UI thread
        /// through the dispatcher. It raises both Status and IsStatusVisible, since both are
        /// derived from _status.
        /// </summary>
        public void UpdateComponentStatus(PQZStatus status)
        {
            try
            {
                _status = status;
                this.RaisePropertyChanged("Status", "IsStatusVisible");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        public override void CleanUp()
        {
            // Detaching UpdateData here means later server events no longer reach this node.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(UpdateData);
            base.CleanUp();
        }

        public override string GetCode()
        {
            // For example, the result is "MonitorItem_" followed by the component GUID in its
            // default format, so components with the same type still get different codes.
            return this.Type.ToString() + '_' + this.CompID.ToString();
        }
    }
}
