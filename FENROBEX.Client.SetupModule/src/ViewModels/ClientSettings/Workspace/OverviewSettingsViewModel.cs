/*
 * Edits the overview options held on the shared FENROBEXClientWorkspace instance. These are
 * whether the popup component is disabled on status changes, the period used to search for
 * compensation system events, and the electrical diagram settings held by a child view model. The
 * constructor snapshots the stored values as baselines, and change detection compares the edited
 * values with them and asks the child. Saving writes everything back and moves the baselines.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    internal class OverviewSettingsViewModel : ClientSettingsWorkspaceViewModel
    {
        /// <summary>
        /// Baseline for DisablePopupComponentOnChangingStatus, taken from the workspace at
        /// construction and after each save.
        /// </summary>
        private bool _oldValue;
        /// <summary>
        /// Baseline for SelectedTimePeriod, refreshed the same way as _oldValue.
        /// </summary>
        private FaultLocationTimePeriod _oldCompensationSystemFetchEventsTime;
        private FaultLocationTimePeriod _timeToSearchForCompensationSystemEvents;
        private FaultLocationTimePeriod _selectedInterval;


        public OverviewSettingsViewModel(IEventAggregator eAgg, ISetupDialogController setupDialogController) : base(
            TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettingsTreeItemType_Overview",
                "Overview settings"))
        {
            _oldValue = FENROBEXClientWorkspace.Instance.DisablePopupComponentOnChangingStatus;
            DisablePopupComponentOnChangingStatus = FENROBEXClientWorkspace.Instance.DisablePopupComponentOnChangingStatus;
            _oldCompensationSystemFetchEventsTime = FENROBEXClientWorkspace.Instance.TimeToSearchForCompensationSystemEvents;
            SelectedTimePeriod = FENROBEXClientWorkspace.Instance.TimeToSearchForCompensationSystemEvents;

            ElectricalDiagramSetting = new ElectricalDiagramSettingsViewModel(setupDialogController);
        }

        public bool DisablePopupComponentOnChangingStatus { get; set; }

        public double LineDiagramFontSize { get; set; }

        public ElectricalDiagramSettingsViewModel ElectricalDiagramSetting { get; }

        public FaultLocationTimePeriod SelectedTimePeriod
        {
            get { return _selectedInterval; }
            set
            {
                _selectedInterval = value;
                RaisePropertyChanged("SelectedTimePeriod");
            }
        }

        public IEnumerable<ValueAndDescription> AvailableTimeIntervals => EnumHelper.GetAllValuesAndDescriptions<FaultLocationTimePeriod>();

        protected override bool IsChangesExistImpl()
        {
            // Any single difference is enough, and the electrical diagram part reports its own
            // changes through IsChanged.
            return _oldValue != DisablePopupComponentOnChangingStatus 
                || _oldCompensationSystemFetchEventsTime != SelectedTimePeriod 
                || ElectricalDiagramSetting.IsChanged();
        }

        protected override bool IsWorkspaceCanBeSaved()
        {
            return IsChangesExistImpl();
        }

        protected override System.Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken,
            System.Action<string, double> updateCallback)
        {
            // The child saves its own settings first. The two workspace values are then assigned
            // and the baselines moved so IsChangesExistImpl turns false. Finally the workspace is
            // persisted once for both values.
            ElectricalDiagramSetting.Save();
            FENROBEXClientWorkspace.Instance.DisablePopupComponentOnChangingStatus = DisablePopupComponentOnChangingStatus;
            FENROBEXClientWorkspace.Instance.TimeToSearchForCompensationSystemEvents = SelectedTimePeriod;

            _oldValue = DisablePopupComponentOnChangingStatus;
            _oldCompensationSystemFetchEventsTime = SelectedTimePeriod;

            FENROBEXClientWorkspace.Instance.Save();
            Clear();
            return new System.Tuple<PQZStatus, string>(PQZStatus.InProcess, "");
        }
    }
}
