/*
 * Edits the seasons of a measurement-type charge and keeps the SeasonsList view models in step
 * with the SeasonDataList of the underlying ChargeMeasurementData. Toolbar commands add and remove
 * seasons, and each change sets the shared TOU view model's IsConfigurationChanged flag. The
 * constructor subscribes to the data model's ConfigurationChanged event. When seasons and special
 * days change elsewhere, any season whose selection has left the plan list is marked invalid and
 * gets an error in ChargesErrorList. FireChanges refreshes every season and clears the
 * duplicate-season message once all seasons are valid.
 */
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.SystemModule.Events.TOU;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargeCommonViewModel : ChargeBaseViewModel
    {
        protected ChargeUnitsEnum _prevUnitSelected;

        protected ChargeMeasurementData _chargeCommonData;

        private TOUMainViewModel _touVM;

        public ChargeCommonViewModel(ChargeBaseData chargeData, TOUMainViewModel touVM) : base(touVM)
        {
            // chargeData must be a ChargeMeasurementData, because the as-cast gives null for any
            // other type and reading Unit two lines down would then throw.
            _chargeCommonData = chargeData as ChargeMeasurementData;
            this._touVM = touVM;
            this._prevUnitSelected = this._chargeCommonData.Unit;

            this.SeasonsList = new ObservableCollection<ChargeSeasonViewModel>();
            SeasonBarValuesCommands = new List<System.Windows.Input.ICommand>
            {
                new ToolbarCommand(this.AddSeason, () => TouVM.SeasonListVM.PlanBaseList.Count > 0 && TouVM.SeasonListVM.PlanBaseList.Count > SeasonsList.Count, ToolbarButtonType.Add),
                new ToolbarCommand(this.RemoveSeason, () => ChSeasonSelected !=null, ToolbarButtonType.Remove)
            };

            touVM.DataModel.ConfigurationChanged += this.OnConfigurationChanged;
        }

        public ObservableCollection<ChargeSeasonViewModel> SeasonsList { get; private set; }

        public virtual ChargeCalcMethEnum CalcMethSelected { get; set; }
        public ChargeSeasonViewModel ChSeasonSelected { get; set; }
        public IEnumerable<System.Windows.Input.ICommand> SeasonBarValuesCommands { get; protected set; }
 
        public void AddSeason()
        {
            try
            {
                ChargeSeasonViewModel seasonVm = new ChargeSeasonViewModel(this, TouVM, TouVM.SeasonListVM.PlanBaseList, false);
                if (seasonVm != null)
                {
                    this.SeasonsList.Add(seasonVm);
                }
                this.TouVM.IsConfigurationChanged = true;
                // Appending the new season's data keeps SeasonDataList parallel to SeasonsList.
                // Exceptions are logged and swallowed, so they never reach the command.
                this._chargeCommonData.SeasonDataList.Add(seasonVm.GetChargeSeasonAndSpecialDaysData());
                this.RaisePropertyChanged("SeasonList");
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        public void RemoveSeason()
        {
            this._chargeCommonData.SeasonDataList.Remove(ChSeasonSelected.GetChargeSeasonAndSpecialDaysData());
            this.SeasonsList.Remove(ChSeasonSelected);

            this.TouVM.IsConfigurationChanged = true;
        }

        public virtual ChargeMeasurementData GetOriginalChargeConsumptionData()
        {
            // Returns the instance this view model edits, not a copy, so callers see every season
            // change.
            return _chargeCommonData;
        }

        public void FireChanges()
        {
            foreach (var season in SeasonsList)
            {
                season.FireChanges();
            }

            if (SeasonsList.All(x => x.IsValid))
            {
                // The message is built with the same key and default text each time, so the
                // translated string matches the list entry being removed.
                string message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeTheSameToAnother", "Season can not be the same as another record.");
                _touVM.ChargesErrorList.Remove(message);
            }
        }

        private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            // Only SeasonAndSpecialDays changes are handled. Each season whose selected entry is
            // no longer in the plan list adds one error entry and is marked invalid.
            if (e.ConfigType == ConfigType.SeasonAndSpecialDays)
            {
                foreach (var season in SeasonsList)
                {
                    if (!_touVM.SeasonListVM.PlanBaseList.Contains(season.SelectedSeason))
                    {
                        _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeEmpty", "Season/Special day is not selected in some cherges"));
                        season.IsValid = false;
                    }
                }
            }
        }
    }
}
