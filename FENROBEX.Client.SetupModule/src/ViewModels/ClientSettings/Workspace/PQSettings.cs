/*
 * Edits two flags on the shared FENROBEXClientWorkspace instance, module synchronization and
 * running one report per window, and keeps the stored values as baselines. A change is any
 * difference from those baselines. Saving writes both flags back, persists the workspace and moves
 * the baselines, and CleanUp puts the edited flags back to the baselines.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class PQSettings : ClientSettingsWorkspaceViewModel
    {
        /// <summary>
        /// Baselines for the two flags, each paired with the backing field that follows it.
        /// </summary>
        private bool _oldValue;
        private bool _synchronizePQModule;
        private bool _oldValueSingleRep;
        private bool _runSingleReportForEachWindow;

        public PQSettings() : base(ClientSettingsTreeItemType.PQSettings.Description())
        {
            _oldValue = FENROBEXClientWorkspace.Instance.SynchronizePQModule;
            SynchronizePQModule = FENROBEXClientWorkspace.Instance.SynchronizePQModule;
            RunSingleReportForEachWindow = FENROBEXClientWorkspace.Instance.RunSingleReportForEachWindow;
            _oldValueSingleRep = RunSingleReportForEachWindow;
        }

        public bool SynchronizePQModule
        {
            get => _synchronizePQModule;
            set
            {
                _synchronizePQModule = value;
                RaisePropertyChanged("SynchronizePQModule");
            }
        }

        public bool RunSingleReportForEachWindow
        {
            get => _runSingleReportForEachWindow;
            set
            {
                _runSingleReportForEachWindow = value;
                RaisePropertyChanged("RunSingleReportForEachWindow");
            }
        }

        protected override bool IsChangesExistImpl()
        {
            return _oldValue != SynchronizePQModule
                || (_oldValueSingleRep != RunSingleReportForEachWindow);
        }

        protected override bool IsWorkspaceCanBeSaved()
        {
            // Uses the same test as IsChangesExistImpl, so the page can be saved exactly when
            // either flag differs from its baseline.
            return _oldValue != SynchronizePQModule
                || (_oldValueSingleRep != RunSingleReportForEachWindow);
        }

        protected override System.Tuple<PQZStatus, string> SaveWorkspace(object data, System.Threading.CancellationToken cancelToken, System.Action<string, double> updateCallback)
        {
            FENROBEXClientWorkspace.Instance.SynchronizePQModule = SynchronizePQModule;
            FENROBEXClientWorkspace.Instance.RunSingleReportForEachWindow = RunSingleReportForEachWindow;
            // Both flags are assigned before the single Save call, and the baselines are updated
            // only after it.
            FENROBEXClientWorkspace.Instance.Save();
            _oldValue = SynchronizePQModule;
            _oldValueSingleRep = RunSingleReportForEachWindow;
            Clear();
            return new System.Tuple<PQZStatus, string>(PQZStatus.InProcess, "");
        }

        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            return null;
        }

        protected override string SaveWorkspaceMessage => string.Empty;

        public override void CleanUp()
        {
            base.CleanUp();
            // The resets run after base.CleanUp and raise property changes. After a save the
            // baselines equal the saved values, so nothing visible changes, while unsaved edits
            // are dropped.
            SynchronizePQModule = _oldValue;
            RunSingleReportForEachWindow = _oldValueSingleRep;
        }
    }
}
