/*
 * Backs the Charges tab. Each PlanChargeData in the data model gets a ChargeViewModel in
 * ChargeList, and the toolbar commands add or remove charges in both the data model and
 * ChargeList. Every add or remove marks the configuration changed and raises
 * ChargeListChangedEvent with null event args.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using wpf = System.Windows.Controls;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Data.TOU.Item;
using System.Linq;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargesListViewModel : ChargeBaseViewModel
    {       
        public ChargesListViewModel(DataModel dataModel, TOUMainViewModel touVM) : base(dataModel, touVM)
        {
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargesTab_Title", "Charges");
            ChargeList = new ObservableCollection<ChargeViewModel>();

            // Remove is enabled only while a charge is selected, and RemoveChargeValues relies on
            // that because it dereferences ChargeSelected.
            ToolBarValuesCommands = new List<ICommand>
            {
                new ToolbarCommand(AddChargeValues, null, ToolbarButtonType.Add),
                new ToolbarCommand(RemoveChargeValues, () => ChargeSelected != null , ToolbarButtonType.Remove)
            };

            foreach (PlanChargeData chargeData in dataModel.Charges.Items)
            {
                ChargeViewModel chargeVM = new ChargeViewModel(chargeData, this, touVM);
                ChargeList.Add(chargeVM);
            }
        }
         
        private void RemoveChargeValues()
        {
            _dataModel.Charges.Remove(ChargeSelected.ChargeData);
            UnsubscribeEvents(ChargeSelected);
            ChargeList.Remove(ChargeSelected);
            TouVM.IsConfigurationChanged = true;
            ChargeListChangedEvent?.Invoke(this, null);
        }

        private void UnsubscribeEvents(ChargeViewModel charge)
        {
            // Only penalty charges whose parameter view model is a consumption-demand one
            // unsubscribe events; other charge kinds are left as they are.
            if(charge.ChargeVM as ChargePenaltiesViewModel != null)
            {
                ChargePenaltiesViewModel cd = charge.ChargeVM as ChargePenaltiesViewModel;
                if (cd.PenaltiesParameterVM as PenaltiesConsumptionDemandViewModel != null)
                    (cd.PenaltiesParameterVM as PenaltiesConsumptionDemandViewModel).EventsUnsubscribe();
            }
        }

        public void AddChargeValues()
        {
            // The name joins the translated word and the id: in English, id 5 gives Charge_5. New
            // charges start with the Measurement type.
            int newID = _dataModel.Charges.GetFirstAvailableID();
            string chargeWord = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Charge", "Charge");
            PlanChargeData chargeData = new PlanChargeData(newID, $"{chargeWord}_{newID}", ChargeTypeEnum.Measurement);
            ChargeViewModel chargeVM = new ChargeViewModel(chargeData, this, TouVM, true);
            _dataModel.Charges.Add(chargeData);
            ChargeList.Add(chargeVM);
            TouVM.IsConfigurationChanged = true;
            ChargeListChangedEvent?.Invoke(this, null);
        }

        public IEnumerable<ICommand> ToolBarValuesCommands { get; protected set; }

        public event EventHandler ChargeListChangedEvent;

        public ChargeViewModel ChargeSelected { get; set; }

        public ObservableCollection<ChargeViewModel> ChargeList { get; private set; }

        public override bool HasInvalidValues()
        {
            // Any stops at the first invalid charge, so later charges are not checked in that
            // call.
            return ChargeList.Any(charge => charge.HasInvalidValues());
        }
    }
}
