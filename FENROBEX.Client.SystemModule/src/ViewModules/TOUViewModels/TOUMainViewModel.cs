/*
 * Holds one time-of-use configuration being edited and the tab view models built around its
 * DataModel. The constructors wrap the configuration in a DataModel and build six tabs in a fixed
 * order. The configuration info tab is the first selected workspace. Each tab has an error list
 * set from outside through properties. GetAllErrors joins those lists into one translated report,
 * and HasInvalidValues asks every tab whether it is invalid. Selecting a calendar workspace
 * rebuilds its calendar first.
 */
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.TOU;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    #region TOU Main ViewModel

    public class TOUMainViewModel : ViewModelBase
    {
        private DataModel _dataModel;
        private ViewModelBase _selectedWorkspace;
        private ConfigurationInfoViewModel _configurationInfoViewModel;
        private TarrifListViewModel _tarrifViewModel;
        private PlanBaseListViewModel _seasonListViewModel;
        private PlanBaseListViewModel _specialDaysListViewModel;
        private ChargesListViewModel _chargesListViewModel;
        private ShiftsViewModel _shiftsViewModel;

        /// <summary>
        /// One error list per tab, all starting empty. GetAllErrors reads them through the public
        /// properties below.
        /// </summary>
        private List<string> _configurationInfoErrorList;
        private List<string> _tarrifErrorList;
        private List<string> _seasonErrorList;
        private List<string> _specialDaysErrorList;
        private List<string> _chargesErrorList;
        private List<string> _shiftsErrorList;

        private bool _isConfChanged;
        /// <summary>
        /// Set only by the first constructor.
        /// </summary>
        private Guid _confId;
        /// <summary>
        /// A new configuration starts marked as changed. Otherwise IsConfigurationChanged keeps its
        /// false default.
        /// </summary>
        public TOUMainViewModel(TOUConfigurationData dc, IDialogController dialogController, ISetupDialogController setupDialogController, bool isNewConf = false)
        {
            DisplayName = dc.Name;
            IsNew = isNewConf;
            DialogController = dialogController;
            SetupDialogController = setupDialogController;
            if (isNewConf)
            {
                IsConfigurationChanged = isNewConf;
            }
            _confId = dc.TouConfigurationID;
            _dataModel = new DataModel(dc);
            TariffUnits = new ObservableCollection<string>();
            InitTabsAndWorkspaces();

            _selectedWorkspace = _configurationInfoViewModel;
        }

        /// <summary>
        /// Only DisplayName, DialogController and the data model are taken from the other instance.
        /// The identifier, SetupDialogController and IsNew keep their defaults, and the tabs are
        /// built fresh.
        /// </summary>
        public TOUMainViewModel(TOUMainViewModel mainViewModel)
        {
            DisplayName = mainViewModel.DisplayName;
            DialogController = mainViewModel.DialogController;
            _dataModel = mainViewModel.DataModel;
            InitTabsAndWorkspaces();

            _selectedWorkspace = _configurationInfoViewModel;
            TariffUnits = new ObservableCollection<string>();
        }

        public IDialogController DialogController { get; set; }
        public ISetupDialogController SetupDialogController { get; set; }

        public ViewModelBase SelectedWorkspace
        {
            get
            {
                return _selectedWorkspace;
            }

            // SetCalendar runs before the workspace is stored, so a calendar opens on its starting
            // year preview in tariff mode each time it is selected.
            set
            {
                if (value is CalendarViewModel)
                {
                    (value as CalendarViewModel).SetCalendar(_dataModel);
                }
                _selectedWorkspace = value;
                RaisePropertyChanged(nameof(SelectedWorkspace));
            }
        }

        public ObservableCollection<ViewModelBase> Tabs { get; set; }
        public DataModel DataModel { get { return _dataModel; } }

        public bool IsConfigurationChanged
        {
            get
            {
                return _isConfChanged;
            }
            set
            {
                _isConfChanged = value;
                RaisePropertyChanged(nameof(IsConfigurationChanged));
            }
        }

        public ObservableCollection<string> TariffUnits { get; set; }

        public Guid GetConfigurationID
        {
            get
            {
                return _confId;
            }
        }
        public String GetConfigurationIDAsString
        {
            get
            {
                return _confId.ToString();
            }
        }
        public PlanBaseListViewModel SeasonListVM
        {
            get
            {
                return _seasonListViewModel;
            }
        }
        public PlanBaseListViewModel SpecialDaysListVM
        {
            get
            {
                return _specialDaysListViewModel;
            }
        }
        public ChargesListViewModel ChargesListVM
        {
            get
            {
                return _chargesListViewModel;
            }
        }
        public TarrifListViewModel TariffsVM
        {
            get
            {
                return _tarrifViewModel;
            }
        }

        #region UI

        /// <summary>
        /// Any exception while building a tab is logged and swallowed. SetTabsPane is then skipped,
        /// so Tabs stays unset and HasInvalidValues reports the configuration as invalid.
        /// </summary>
        private void InitTabsAndWorkspaces()
        {
            try
            {

                _configurationInfoViewModel = new ConfigurationInfoViewModel(_dataModel, this);
                _configurationInfoErrorList = new List<string>();

                _tarrifViewModel = new TarrifListViewModel(_dataModel, this);
                _tarrifErrorList = new List<string>()
;
                string seasonsTabTitle = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonsTab_Title", "Seasons");
                _seasonListViewModel = new PlanBaseListViewModel(_dataModel, this, seasonsTabTitle, false);
                _seasonErrorList = new List<string>();

                string specialDaysTabTitle = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SpecialDaysTab_Title", "Special Days");
                _specialDaysListViewModel = new PlanBaseListViewModel(_dataModel, this, specialDaysTabTitle, true);
                _specialDaysErrorList = new List<string>();

                _shiftsViewModel = new ShiftsViewModel(_dataModel, this);
                _shiftsErrorList = new List<string>();

                _chargesListViewModel = new ChargesListViewModel(_dataModel, this);
                _chargesErrorList = new List<string>();

                SetTabsPane();

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// The method sets the tabs workspace (6 tabs)
        /// </summary>
        private void SetTabsPane()
        {
            // The tab order is General, Tariffs, Seasons, Special Days, Shifts and Charges. The
            // same PlanBaseListViewModel type serves both seasons and special days, and its last
            // argument tells them apart.
            Tabs = new ObservableCollection<ViewModelBase>();
            if (_configurationInfoViewModel != null) Tabs.Add(_configurationInfoViewModel);
            if (_tarrifViewModel != null) Tabs.Add(_tarrifViewModel);
            if (_seasonListViewModel != null) Tabs.Add(_seasonListViewModel);
            if (_specialDaysListViewModel != null) Tabs.Add(_specialDaysListViewModel);
            if (_shiftsViewModel != null) Tabs.Add(_shiftsViewModel);
            if (_chargesListViewModel != null) Tabs.Add(_chargesListViewModel);
        }

        #endregion UI

        #region Tabs

        public ConfigurationInfoViewModel ConfigurationInfoViewModel { get { return _configurationInfoViewModel; } }

        #endregion Tabs

        #region Common Commands

        /// <summary>
        /// Replaces the first unit with the given symbol. The collection must hold at least one
        /// item, because RemoveAt(0) on an empty ObservableCollection throws, and both constructors
        /// create it empty.
        /// </summary>
        public void SetCurrecncyValue(string symbol)
        {
            TariffUnits.RemoveAt(0);
            TariffUnits.Insert(0, symbol);
        }
        public bool IsNewConfiguration()
        {
            return this.IsNew;
        }

        /// <summary>
        /// DisplayName is a plain auto property in the base class, so this change is not announced.
        /// FireChanges raises the notification.
        /// </summary>
        public void SetConfName()
        {
            DisplayName = _configurationInfoViewModel.Name;
        }
        /// <summary>
        /// Clears IsNew and notifies bindings that DisplayName changed, for example after
        /// SetConfName.
        /// </summary>
        internal void FireChanges()
        {
            this.IsNew = false;
            RaisePropertyChanged("DisplayName");
        }

        public override bool HasInvalidValues()

        {
            // A missing or empty tab list counts as invalid. Otherwise any invalid tab, or IsValid
            // being false, makes the whole configuration invalid.
            if (Tabs == null || Tabs.Count == 0) return true;
            return Tabs.Any(tab => tab.HasInvalidValues()) || base.HasInvalidValues();
        }

        public List<string> ConfigurationInfoErrorList
        {
            get
            {
                return _configurationInfoErrorList;
            }
            set
            {
                _configurationInfoErrorList = value;
                RaisePropertyChanged(nameof(ConfigurationInfoErrorList));
            }
        }
        public List<string> TarrifErrorList
        {
            get
            {
                return _tarrifErrorList;
            }
            set
            {
                _tarrifErrorList = value;
                RaisePropertyChanged(nameof(TarrifErrorList));
            }
        }
        public List<string> ChargesErrorList
        {
            get
            {
                return _chargesErrorList;
            }
            set
            {
                _chargesErrorList = value;
                RaisePropertyChanged(nameof(ChargesErrorList));
            }
        }
        public List<string> SeasonErrorList
        {
            get
            {
                return _seasonErrorList;
            }
            set
            {
                _seasonErrorList = value;
                RaisePropertyChanged(nameof(SeasonErrorList));
            }
        }
        public List<string> ShiftsErrorList
        {
            get
            {
                return _shiftsErrorList;
            }
            set
            {
                _shiftsErrorList = value;
                RaisePropertyChanged(nameof(ShiftsErrorList));
            }
        }
        public List<string> SpecialDaysErrorList
        {
            get
            {
                return _specialDaysErrorList;
            }
            set
            {
                _specialDaysErrorList = value;
                RaisePropertyChanged(nameof(SpecialDaysErrorList));
            }
        }
        /// <summary>
        /// Builds a report that starts with a header line and adds a translated section only for
        /// each non-empty list. The order is General, Tariffs, Charges, Seasons, Shifts, Special
        /// Days. Example: DisplayName "Plan A" with one tariff error "Missing color" and default
        /// translations gives "Plan A Billing:\nTariffs tab errors:\n* Missing color\n". With no
        /// errors, only the header line is returned.
        /// </summary>
        public String GetAllErrors()
        {
            string Text = DisplayName + " " + TranslationManager.Instance.TranslateOrSetDefault("System_TimeOfUse_Title", "Billing") + ":\n";

            // This shared suffix follows each tab's title in its section heading.
            string TabErrors = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_TabError", "tab errors");

            if (ConfigurationInfoErrorList != null && ConfigurationInfoErrorList.Count > 0)
            {
                Text += TranslationManager.Instance.TranslateOrSetDefault("System_TOU_GeneralTab_Title", "General") + " " +
                    TabErrors + ":\n";
                foreach (String error in ConfigurationInfoErrorList)
                {
                    Text += "* " + error + "\n";
                }
            }
            if (TarrifErrorList != null && TarrifErrorList.Count > 0)
            {
                Text +=
                TranslationManager.Instance.TranslateOrSetDefault("System_TOU_TariffsTab_Title", "Tariffs") + " " +
                TabErrors + ":\n";
                foreach (String error in TarrifErrorList)
                {
                    Text += "* " + error + "\n";
                }
            }
            if (ChargesErrorList != null && ChargesErrorList.Count > 0)
            {
                Text += TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargesTab_Title", "Charges") + " " +
                TabErrors + ":\n";
                foreach (String error in ChargesErrorList)
                {
                    Text += "* " + error + "\n";
                }
            }
            if (SeasonErrorList != null && SeasonErrorList.Count > 0)
            {
                Text += TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonsTab_Title", "Seasons") + " " +
                TabErrors + ":\n";
                foreach (String error in SeasonErrorList)
                {
                    Text += "* " + error + "\n";
                }
            }
            if (ShiftsErrorList != null && ShiftsErrorList.Count > 0)
            {
                Text = Text + TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ShiftsTab_Title", "Shifts") + " " +
                TabErrors + ":\n";
                foreach (String error in ShiftsErrorList)
                {
                    Text += "* " + error + "\n";
                }
            }
            if (SpecialDaysErrorList != null && SpecialDaysErrorList.Count > 0)
            {
                Text += TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SpecialDaysTab_Title", "Special Days") + " " +
                TabErrors + ":\n";
                foreach (String error in SpecialDaysErrorList)
                {
                    Text += "* " + error + "\n";
                }
            }
            return Text;
        }

        #endregion Common Commands
    }

    #endregion TOU Main ViewModel
}
