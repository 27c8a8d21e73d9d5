/*
 * Base class for a configuration group whose parameters load lazily in the background. Selecting
 * the group (IsSelected set to true) starts LoadConfigurations on a thread-pool task the first
 * time. If the group is already loaded and SupportRefreshOnSelection is set, selecting it starts
 * the periodic refresh instead. Deselecting cancels the refresh, and with AlwaysReloadOnSelection
 * it also forces a fresh load on the next selection. Subclasses supply LoadConfigurationImpl and
 * StartRefresh(CancellationToken) and override the virtual change-tracking hooks. Services come
 * from the ServiceLocator, and SaveConfigurationsEvent is routed to OnExit.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Threading;
using FENROBEX.Client.Infrastructers.Services;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public abstract class DynamicLoadedConfigurationGroupBase : VisualStateViewModel
    {
        /// <summary>
        /// Called only through LoadConfigurations, which catches its exceptions and turns them into
        /// the Error state.
        /// </summary>
        protected abstract Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf);

        protected IEventAggregator ji;

        bool _showExport;

        /// <summary>
        /// configuration must not be null, because GroupCode and IsEditable are read from it here.
        /// </summary>
        public DynamicLoadedConfigurationGroupBase(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher)
        {
            this.DisplayName = groupName;
            this.Configuration = configuration;
            this.GroupCode = configuration.GroupCode;

            this.Dispatcher = dispatcher;
            this.ConfigurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();

            this.ji = ServiceLocator.Current.GetInstance<IEventAggregator>();
            this.ji.GetEvent<SaveConfigurationsEvent>().Subscribe(this.OnExit);

            this._isInValidState = true;
            // The IsEditable setter calls the virtual ValidateEdit, so a subclass override runs
            // here, before the subclass constructor body has run.
            this.IsEditable = configuration.IsEditable;
            ConfigurationGroupState = Enums.ConfigurationGroupState.Valid;
            this.ShowExport = false;
        }

        /// <summary>
        /// Runs whenever SaveConfigurationsEvent is published; the base implementation does
        /// nothing.
        /// </summary>
        protected virtual void OnExit(object arg)
        {

        }

        /// <summary>
        /// Replaced by each call to StartRefresh; StopRefresh cancels whichever source is current.
        /// </summary>
        public CancellationTokenSource RefreshCancelTokenSource { get; set; }

        public IEventAggregator EventAggregator
        {
            get { return ji; }
        }

        public string DisplayName { get; private set; }

        public string GroupCode { get; private set; }

        public bool ShowExport 
        {
	        get { return _showExport;}
	        protected set 
            {
                _showExport = value;
                RaisePropertyChanged("ShowExport");
            }
        }

        public ConfigurationGroupState ConfigurationGroupState { get; set; }

        public bool IsLoaded { get; set; }

        bool _isInValidState;
        public bool IsInValidState
        {
            get
            { return _isInValidState; }
            set
            {
                _isInValidState = value;
                RaisePropertyChanged("IsInValidState");
            }
        }
        public IConfigurationService ConfigurationService { get; protected set; }
        public BaseDataSourceConfiguration Configuration { get; private set; }

        public virtual bool IsConfigurationChanged()
        { return false; }

        public event EventHandler ConfigurationChanged;

        bool _isEditable;
        public bool IsEditable
        { 
            get{return _isEditable;}
            set
            {
                _isEditable = value;
                RaisePropertyChanged("IsEditable");
                ValidateEdit();
            }
        }

        protected virtual void ValidateEdit() { }
        /// <summary>
        /// When true, selecting an unloaded group does not start a load.
        /// </summary>
        bool LockLoad { get; set; }
        public Dispatcher Dispatcher { get; set; }
        bool _isSelected;

        /// <summary>
        /// The Busy check stops a second selection from starting another load while the first is
        /// running, because IsLoaded only becomes true when the load finishes. The load task is
        /// started and not awaited, so the setter returns at once.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (value)
                {
                    if (!IsLoaded)
                    {
                        if (VisualState != WizardVisualState.Busy && !LockLoad)
                        {
                            VisualState = WizardVisualState.Busy;
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                            Task.Run(async () =>
                            {
                                await this.LoadConfigurations();
                            });
                        }
                    }
                    else if(SupportRefreshOnSelection)
                    {
                        this.StartRefresh();
                    }
                }
                else
                {
                    this.StopRefresh();
                    if (AlwaysReloadOnSelection)
                    {
                        IsLoaded = false;
                    }
                }
            }
        }

        public DelegateCommand ExportCommand
        {
            get;
            protected set;
        }
     
        public virtual void ClearChanges() { }
        public virtual void CancelChanged() { }
        public virtual bool HasInvalidValues() { return false; }

        public bool SupportRefreshOnSelection { get; set; }
        public bool AlwaysReloadOnSelection { get; set; }
        public string InvalidMessage { get; set; }

        public virtual ChangedConfigurationsBase GetUpdatedValues() { return null; }
        public virtual void GetAllParams(ComponentChangedConfiguration ccc) { }


        /// <summary>
        /// IsLoaded is set in finally, so a failed load also counts as loaded. Reselecting the
        /// group will not retry unless AlwaysReloadOnSelection or SetConfiguration clears IsLoaded.
        /// </summary>
        protected async Task LoadConfigurations()
        {
            try
            {
                await this.LoadConfigurationImpl(this.Configuration);
            }
            catch (Exception e)
            {
                this.VisualState = WizardVisualState.Error;
                this.NotificationMessage = e.Message;
            }
            finally
            {
                this.IsLoaded = true;
            }
        }

        protected abstract Task StartRefresh(CancellationToken ct);

        public virtual void RestoreOldValues() {}

        public virtual void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues) { }

        /// <summary>
        /// With reload false the new configuration is only stored and IsLoaded cleared, so the load
        /// happens on the next selection. With reload true it starts at once, whatever the
        /// selection state.
        /// </summary>
        public virtual void SetConfiguration(BaseDataSourceConfiguration configuration, bool reload)
        {
            this.Configuration = configuration;
            this.IsLoaded = false;
            if (reload)
            {
                this.VisualState = WizardVisualState.Busy;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                Task.Run(async () =>
                {
                    await this.LoadConfigurations();
                });
            }
        }

        /// <summary>
        /// The token is taken before the task starts, so the subclass loop watches this source even
        /// if a later call replaces the property.
        /// </summary>
        public void StartRefresh()
        {
            this.RefreshCancelTokenSource = new CancellationTokenSource();
            var token = this.RefreshCancelTokenSource.Token;

            Task.Run(async () =>
            {
                await this.StartRefresh(token);
            });
        }

        /// <summary>
        /// Does nothing if no refresh was ever started.
        /// </summary>
        public void StopRefresh()
        {
            if (RefreshCancelTokenSource != null)
            { this.RefreshCancelTokenSource.Cancel(); }
        }

        /// <summary>
        /// Editing is turned off only if the group was editable when the delete began, and on
        /// leaving it is turned back on only if this method turned it off. For example, a group
        /// that was already read-only when a delete starts records nothing and stays read-only
        /// afterwards.
        /// </summary>
        public void SetDataDeleteStatus(bool isInDeleteDataProcess)
        {
            if (_isInDeleteData)
            {
                if (!isInDeleteDataProcess)
                {
                    _isInDeleteData = false;
                    this.IsEditable = true;
                }
            }
            else
            {
                if (this.IsEditable)
                {
                    if (isInDeleteDataProcess)
                    {
                        _isInDeleteData = true;
                        this.IsEditable = false;
                    }
                }
            }
        }
        /// <summary>
        /// True only while this method has disabled editing for an ongoing delete.
        /// </summary>
        bool _isInDeleteData;

    }
}
