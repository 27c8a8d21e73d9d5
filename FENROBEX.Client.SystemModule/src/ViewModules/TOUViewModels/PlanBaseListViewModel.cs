/*
 * Keeps the list of seasons, or of special days, shown on one tab and mirrors each add and remove
 * into the data model's SeasonsAndSpecialDays collection. The isSpecialDay flag selects the
 * records by priority: HolidayPriority for special days, SeasonPriority otherwise. Each
 * PlanBaseViewModel is subscribed to OnOverlapEvent while it is in the list. After a removal or an
 * overlap check, every remaining item is told to refresh through FireChanges. Add and Remove also
 * mark the parent TOUMainViewModel as changed.
 */
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Events.TOU;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class PlanBaseListViewModel : ViewModelBase
    {
        #region Public Properties
        public ObservableCollection<PlanBaseViewModel> PlanBaseList { get; private set; }
        public PlanBaseViewModel PlanBaseSelected
        {
            get { return _planSelected; }
            set { _planSelected = value;
            }
        }
        public IEnumerable<ICommand> SeasonBarValuesCommands { get; protected set; }
        public bool IsSpecialDays { get { return _isSpecialDay; } }
        #endregion

        #region Private Attributes
        private readonly DataModel _dataModel;
        private PlanBaseViewModel _planSelected;
        private TOUMainViewModel _parent;
        private bool _isSpecialDay;
        #endregion

        #region Constructors
        public PlanBaseListViewModel(DataModel dataModel,TOUMainViewModel parent, string dispalayName, bool isSpecialDay = false)
        {
            _parent = parent;
            _isSpecialDay = isSpecialDay;
            _dataModel = dataModel;
            DisplayName = dispalayName;
            PlanBaseList = new ObservableCollection<PlanBaseViewModel>();
            _dataModel.ConfigurationChanged += OnConfigurationChanged;
            // Add has no can-execute check, so that button is always enabled.
            SeasonBarValuesCommands = new List<ICommand>
            {
                new ToolbarCommand(() =>
                {
                    Add();
                },
                    null,
                    ToolbarButtonType.Add),
                new ToolbarCommand(() =>
                {
                    Remove();
                },
                    //While an item is selected, we enable remove button.
                    () => PlanBaseSelected != null,
                    ToolbarButtonType.Remove)
            };

            foreach (var item in _dataModel.SeasonsAndSpecialDays)
            {
                // Entries that are not PlanRecordSeasonData are skipped. Records loaded here are
                // created with isEditMode true, while new ones added by Add pass false.
                var season = item as PlanRecordSeasonData;
                if (season == null) continue;
                // Records with any other priority go into neither list.
                if (isSpecialDay)
                {
                    if (item.Priority == (int)PriorityType.HolidayPriority)
                    {
                        PlanBaseList.Add(new PlanBaseViewModel(_dataModel, season, _parent, this, isEditMode: true, isSpecialDay: true));
                    }
                }
                else if (item.Priority == (int)PriorityType.SeasonPriority)
                {
                    PlanBaseList.Add(new PlanBaseViewModel(_dataModel, season, _parent, this, isEditMode: true, isSpecialDay: false));
                }
            }

            // Subscribing after the loop gives each loaded item the handler; Add and Remove keep
            // the subscriptions in step with the list after that.
            foreach (var item in PlanBaseList)
            {
                OnOverlapEvent += item.OnErrorChanged;
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// This function is used to add record in seasons "list"
        /// </summary>
        public virtual void Add()
        {
            try
            {
                Guid id = Guid.NewGuid();
                int priority;
                string newSeasonName=string.Empty;

                if (_isSpecialDay)
                {
                    newSeasonName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SpetcialDay", "Special Day");
                    priority = (int)PriorityType.HolidayPriority;
                }
                else
                {
                    // Add other season
                    priority = (int)PriorityType.SeasonPriority;
                    newSeasonName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Season", "Season");
                }
                // The translated base name is handed to the data model, which returns the name
                // actually given to the new record.
                newSeasonName = _dataModel.GetFirstAvailableNameForSeasonAndSpecialDay(newSeasonName);

                var seasonsAndSpecialDaysData = new PlanRecordSeasonData(id, new TimePeriodData(), priority,prevDayPartData: null, newSeasonName,color: "#00000000");

                // The record is in the data model's collection before its view model is built, and
                // only then is the view model added to the list.
                _dataModel.SeasonsAndSpecialDays.Add(seasonsAndSpecialDaysData);
                var planBaseViewModel = new PlanBaseViewModel(_dataModel, seasonsAndSpecialDaysData, this._parent,this, false, _isSpecialDay);
                PlanBaseList.Add(planBaseViewModel);
                _parent.IsConfigurationChanged = true;
                OnOverlapEvent += planBaseViewModel.OnErrorChanged;
                RaisePropertyChanged("PlanBaseList");
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// This method needs a selected plan, which the Remove command checks before it is enabled.
        /// The record leaves the data model, the event and the list first. Then
        /// ConfigurationChanged is raised and each remaining plan refreshes through FireChanges.
        /// </summary>
        public void Remove()
        {
            _dataModel.SeasonsAndSpecialDays.Remove(_planSelected.PlanRecordData);
            OnOverlapEvent -= _planSelected.OnErrorChanged;
            PlanBaseList.Remove(_planSelected);
            _dataModel.OnConfigurationChanged(ConfigType.SeasonsAndSpecialDays);
            foreach (var pbVM in PlanBaseList)
            {
                pbVM.FireChanges();
            }
            _planSelected = null;
            _parent.IsConfigurationChanged = true;
        }

        public EventHandler OnOverlapEvent;

        /// <summary>
        /// Refreshes every plan in the list; seasonId is not used to narrow which plans are
        /// refreshed.
        /// </summary>
        public void CheckSeasonsOverlaps(Guid seasonId)
        {
            foreach (var pbVM in PlanBaseList)
            {
                pbVM.FireChanges();
            }
        }
        #endregion

        #region Private Functions
        private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
        }
        #endregion
        public override bool HasInvalidValues()
        {
            // Count calls HasInvalidValues on every plan rather than stopping at the first invalid
            // one, so each plan's check runs on every call.
            if (PlanBaseList.Count(x=>x.HasInvalidValues()) > 0)
            {
                return true;
            }
            return false;
        }

    }
}
