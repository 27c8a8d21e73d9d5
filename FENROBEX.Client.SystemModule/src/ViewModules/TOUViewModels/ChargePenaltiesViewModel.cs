/*
 * Edits a penalty charge. The penalty is based on Consumption, Demand or Custom. The stored
 * parameter decides which editor is built into PenaltiesParameterVM: a
 * PenaltiesConsumptionDemandViewModel or a PenaltiesCustomViewModel. Both editors receive the
 * penalty data, the surrounding PlanChargeData and this view model. Consumption and demand charges
 * reach that editor through PenaltiesParameterVM when their unit changes.
 */
using System.Collections.Generic;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargePenaltiesViewModel : ChargeBaseViewModel
    {
        ChargeTypeEnum _savePenaltyParameter;
        ChargePenaltiesData _penaltiesData;

        PlanChargeData _chargeData;

        public ChargePenaltiesViewModel(PlanChargeData chargeData, ChargesListViewModel chargelistVM, TOUMainViewModel touVM) : base(touVM)
        {

            // The charge payload comes from the PlanChargeData wrapper. A missing or differently
            // typed payload is replaced by a new ChargePenaltiesData, while the wrapper itself is
            // kept for the editors.
            _penaltiesData = chargeData.ChargeData as ChargePenaltiesData;
            _chargeData = chargeData;
            ChargelistVM = chargelistVM;
            if (_penaltiesData == null)
            {
                _penaltiesData = new ChargePenaltiesData();
            }
            // Penalties is left out of the choices, so a penalty cannot be based on another
            // penalty.
            PenaltyParameters = MakePenaltiesParam();

            // The editor is built from the stored parameter. For Penalties, or any value
            // SetPenaltyVM does not handle, PenaltiesParameterVM stays null.
            SetPenaltyVM(_penaltiesData.PenaltyParameter);
        }

        public ChargesListViewModel ChargelistVM
        {
            get;
            private set;
        }

        public PenaltiesParameterViewModel PenaltiesParameterVM
        {
            get;
            private set;

        }

        public IEnumerable<ValueAndDescription> PenaltyParameters
        {
            get;
            private set;
        }

        public ChargeTypeEnum SelectedPenaltyParameter
        {
            get
            {
                return _penaltiesData.PenaltyParameter;
            }
            set
            {
                // Consumption and Demand store the parameter before building the editor, and
                // Custom stores it after. Each of these sets IsConfigurationChanged.
                switch (value)
                {
                    case ChargeTypeEnum.Consumption:
                    case ChargeTypeEnum.Demand:
                        _penaltiesData.PenaltyParameter = value;
                        SetPenaltyVM(value);
                        _penaltiesData.PenaltyParameter = value;
                        TouVM.IsConfigurationChanged = true;
                        break;
                    case ChargeTypeEnum.Penalties:
                        // Selecting Penalties changes nothing.
                        break;
                    case ChargeTypeEnum.Custom:
                        SetPenaltyVM(value);
                        _penaltiesData.PenaltyParameter = value;
                        TouVM.IsConfigurationChanged = true;
                        break;
                    default:
                        break;
                }

            }
        }

        private void SetPenaltyVM(ChargeTypeEnum chargeType)
        {
            switch (chargeType)
            {
                case ChargeTypeEnum.Consumption:
                case ChargeTypeEnum.Demand:
                    // Existing parameter data is kept when it already has the right type.
                    // Switching from Consumption to Demand therefore keeps the data built for
                    // Consumption, while switching to Custom replaces it with new custom data.
                    if (!(_penaltiesData.PenaltyParamenterData is ChargePenaltiesConsumptionDemandData))
                    {
                        _penaltiesData.PenaltyParamenterData = new ChargePenaltiesConsumptionDemandData(chargeType);
                    }
                    PenaltiesParameterVM = new PenaltiesConsumptionDemandViewModel(_penaltiesData, TouVM, _chargeData, this);
                    break;
                case ChargeTypeEnum.Penalties:
                    break;
                case ChargeTypeEnum.Custom:
                    if (!(_penaltiesData.PenaltyParamenterData is ChargePenaltiesCustomData))
                    {
                        _penaltiesData.PenaltyParamenterData = new ChargePenaltiesCustomData();
                    }
                    PenaltiesParameterVM = new PenaltiesCustomViewModel(_penaltiesData, TouVM, _chargeData, this);
                    break;
                default:
                    break;
            }
            // The notification is raised even when no new editor was built.
            RaisePropertyChanged(nameof(PenaltiesParameterVM));
        }
        private IEnumerable<ValueAndDescription> MakePenaltiesParam()
        {
            return EnumHelper.GetValuesAndDescriptions<ChargeTypeEnum>(new List<ChargeTypeEnum> { ChargeTypeEnum.Consumption, ChargeTypeEnum.Demand, ChargeTypeEnum.Custom });
        }


        public override bool HasInvalidValues()
        {
            // Requires PenaltiesParameterVM to be set. With a parameter for which SetPenaltyVM
            // builds nothing, this call throws NullReferenceException.
            return PenaltiesParameterVM.HasInvalidValues() || base.HasInvalidValues();
        }

    }
}
