/*
 * Edits a penalty whose parameter is a consumption or demand charge: a From/To range, a percentage
 * tariff and the unit the penalty is measured in. Text typed into From and To is kept as entered,
 * while only values that parse as decimals are written through to the range data. Validation runs
 * through the string indexer, which returns an error for the named property and keeps the shared
 * TouVM.ChargesErrorList in step by adding or removing the two range messages. _fromToCheck links
 * the two fields, so that fixing one makes the view re-validate the other and clear its stale
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class PenaltiesConsumptionDemandViewModel : PenaltiesParameterViewModel
    {

        #region Private Fields
         
        /// <summary>
        /// Both messages are translated once per instance, and the same strings are used as keys
        /// when they are added to or removed from TouVM.ChargesErrorList.
        /// </summary>
        readonly string INCORRECT_INPUT_DECIMAL_NUMBER = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTariffFormat_Message", "Incorrect Input. Please enter a decimal number");
        readonly string INCORRECT_INPUT_FIELED = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_FromBiggerThanTo_Message","Incorrect Input. To field must be bigger than the From field");
        

        private RangeData _savedRange;
        private ChargePenaltiesConsumptionDemandData _penaltiesConsmpDemnData;
        private ChargeTypeEnum _penaltyParameter;
        private string _from;
        private string _to;
        /// <summary>
        /// False while a From/To ordering error is being shown; when it goes back to true, the
        /// other field is re-validated.
        /// </summary>
        private bool _fromToCheck;

        #endregion

        #region Constructor
        public PenaltiesConsumptionDemandViewModel(ChargePenaltiesData penaltiesData, TOUMainViewModel touVM, PlanChargeData chargeData, ChargePenaltiesViewModel parent) : base(touVM, chargeData, penaltiesData, parent)
        {
            _penaltiesConsmpDemnData = penaltiesData.PenaltyParamenterData as ChargePenaltiesConsumptionDemandData;
            _penaltyParameter = penaltiesData.PenaltyParameter;

            // The range starts out as not failing the order check, so the first valid edit does
            // not raise an extra notification.
            _fromToCheck = true;
            if(_penaltiesConsmpDemnData.PenaltyRangeData != null)
            {
                _savedRange = new RangeData(_penaltiesConsmpDemnData.PenaltyRangeData);
                _from = _penaltiesConsmpDemnData.PenaltyRangeData.From.ToString();
                _to = _penaltiesConsmpDemnData.PenaltyRangeData.To.ToString();
            }
            else
            {
                // Without saved range data, a new range is seeded from the first tariff whose unit
                // is Percentage, and From starts as "0" while To stays empty.
                _penaltiesConsmpDemnData.PenaltyRangeData = new RangeData(touVM.DataModel.Tariffs.Items.FirstOrDefault(x => x.Unit == TariffUnitType.Percentage));
                _from = "0";
            }
            
            //add event that listens to all charges update
            if(parent.ChargelistVM != null)
                parent.ChargelistVM.ChargeListChangedEvent += UpdateChargeList;

            // Refreshes the selectable-charge lists of every penalty editor, because this charge's
            // unit may add it to or drop it from their lists.
            CheckForChangesInCharges();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reading this has side effects: if UnitSelected is not among the units collected for the
        /// parameter type, it is reset to KWh or KW through its setter. That marks the
        /// configuration changed and rebuilds the charge lists. For other parameter types the list
        /// stays empty and the unit is left alone.
        /// </summary>
        public IEnumerable<ValueAndDescription> Units
        {
            get
            {
                List<ChargeUnitsEnum> unitsToExclude = new List<ChargeUnitsEnum>();
                switch (_penaltyParameter)
                {
                    case ChargeTypeEnum.ConsumptionCharge:
                        unitsToExclude.Add(ChargeUnitsEnum.KWh);
                        unitsToExclude.Add(ChargeUnitsEnum.KVArh);
                        unitsToExclude.Add(ChargeUnitsEnum.None);

                        if (!unitsToExclude.Contains(UnitSelected))
                            UnitSelected = ChargeUnitsEnum.KWh;

                        break;

                    case ChargeTypeEnum.DemandCharge:

                        unitsToExclude.Add(ChargeUnitsEnum.KW);
                        unitsToExclude.Add(ChargeUnitsEnum.KVA);
                        unitsToExclude.Add(ChargeUnitsEnum.kQ);

                        if (!unitsToExclude.Contains(UnitSelected))
                            UnitSelected = ChargeUnitsEnum.KW;

                        break;
                }
                // The collected units are handed to EnumHelper.GetValuesAndDescriptions to build
                // the entries the view shows.
                return EnumHelper.GetValuesAndDescriptions(unitsToExclude);
            }
        }

        /// <summary>
        /// Every assignment marks the configuration changed, even if the value is the same.
        /// </summary>
        public string From
        {
            get
            {
                return _from;
            }
            set
            {
                TouVM.IsConfigurationChanged = true;
                _from = value;
                // Text that does not parse leaves the previous number in the range data; the
                // indexer then reports the error for the raw text.
                if (decimal.TryParse(_from, out decimal number))
                {
                    _penaltiesConsmpDemnData.PenaltyRangeData.From = number;
                }
                
            }
        }
        public string To
        {
            get
            {
                // A To of decimal.MaxValue stands for an open upper end and is shown as an empty
                // field.
                if (_to == decimal.MaxValue.ToString())
                    return string.Empty;
                else
                    return _to;
            }
            set
            {
                TouVM.IsConfigurationChanged = true;
                _to = value;
                if (decimal.TryParse(_to, out decimal number))
                {
                    _penaltiesConsmpDemnData.PenaltyRangeData.To = number;
                }
                
            }
        }
        /// <summary>
        /// Built anew on each read from the data model, so tariffs added elsewhere show up without
        /// any notification here.
        /// </summary>
        public List<TariffData> Tariffs
        {
            get
            {
                return _dataModel.Tariffs.Items.Where(x => x.Unit == TariffUnitType.Percentage).ToList();
            }
        }
        /// <summary>
        /// Reads and writes the tariff directly on the range data, so there is no separate copy to
        /// keep in sync.
        /// </summary>
        public TariffData SelectedTariff
        {
            get
            {
                return _penaltiesConsmpDemnData.PenaltyRangeData.Tariff;
            }
            set
            {
                TouVM.IsConfigurationChanged = true;
                _penaltiesConsmpDemnData.PenaltyRangeData.Tariff = value;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Detaches UpdateChargeList from the charge list's change event; call it when the editor
        /// is discarded so it stops rebuilding its list.
        /// </summary>
        public void EventsUnsubscribe()
        {
            TouVM.ChargesListVM.ChargeListChangedEvent -= UpdateChargeList;
        }

       

        #endregion


        /// <summary>
        /// Returns null when the named property is valid or is not one of the four handled names,
        /// and an error message otherwise. IsValid is reset to true on each call, so it reflects
        /// only the property validated last.
        /// </summary>
        public override string this[string name]
        {
            get
            {
                decimal fromToConversion;
                decimal toDecimalValue;
                string error = null;
                IsValid = true;
                switch (name)
                {
                    // With no percentage tariffs at all, the parent's IsNew flag is cleared and
                    // the tariff selection is dropped before the error is returned.
                    case "Tariffs":
                        if (Tariffs.Count == 0)
                        {
                            _parent.IsNew = false;
                            _penaltiesConsmpDemnData.PenaltyRangeData.Tariff = null;
                            SelectedTariff = null;
                            error = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariff_PrecentageTariff_ErrorMessage", "Tariff tab must have precentage tariff");
                            IsValid = false;
                        }
                        break;
                    case "SelectedTariff":

                        if (_penaltiesConsmpDemnData.PenaltyRangeData.Tariff == null)
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option");
                            IsValid = false;
                        }
                        break;
                    // A valid From first clears both shared range messages, then checks it against
                    // To only if To also parses. For example From "5" with To "3" fails because 3
                    // <= 5; equal values fail too.
                    case "From":
                        if(!decimal.TryParse(_from, out fromToConversion))
                        {
                            error = INCORRECT_INPUT_DECIMAL_NUMBER;

                            if (!TouVM.ChargesErrorList.Contains(error))
                                TouVM.ChargesErrorList.Add(error);

                            IsValid = false;
                        }
                        else
                        {
                            if (TouVM.ChargesErrorList.Contains(INCORRECT_INPUT_DECIMAL_NUMBER))
                                TouVM.ChargesErrorList.Remove(INCORRECT_INPUT_DECIMAL_NUMBER);

                            if (TouVM.ChargesErrorList.Contains(INCORRECT_INPUT_FIELED))
                                TouVM.ChargesErrorList.Remove(INCORRECT_INPUT_FIELED);

                            // If To is empty or not a number there is no ordering to check, but a
                            // pending ordering error is cleared and To is re-validated.
                            if (decimal.TryParse(_to, out decimal toValue))
                            {
                                if(toValue <= fromToConversion)
                                {
                                    error = INCORRECT_INPUT_FIELED;
                                    if (!TouVM.ChargesErrorList.Contains(error))
                                        TouVM.ChargesErrorList.Add(error);

                                    IsValid = false;
                                    _fromToCheck = false;
                                }
                                else
                                {
                                    if (TouVM.ChargesErrorList.Contains(INCORRECT_INPUT_FIELED))
                                        TouVM.ChargesErrorList.Remove(INCORRECT_INPUT_FIELED);
                                    // The ordering is fine again after an earlier failure, so the
                                    // view is asked to re-validate To and drop its old error.
                                    if(!_fromToCheck)
                                    {
                                        _fromToCheck = true;
                                        RaisePropertyChanged(nameof(To));
                                    }
                                }
                            }
                            else
                            {
                                if(!_fromToCheck)
                                {
                                    _fromToCheck = true;
                                    RaisePropertyChanged(nameof(To));
                                }
                            }
                        }
                        break;
                    // An empty To means no upper limit: the shared range messages are removed and
                    // the range's To is set to null.
                    case "To":
                        if(string.IsNullOrEmpty(_to))
                        {
                            if (TouVM.ChargesErrorList.Contains(INCORRECT_INPUT_DECIMAL_NUMBER))
                                TouVM.ChargesErrorList.Remove(INCORRECT_INPUT_DECIMAL_NUMBER);

                            if (TouVM.ChargesErrorList.Contains(INCORRECT_INPUT_FIELED))
                                TouVM.ChargesErrorList.Remove(INCORRECT_INPUT_FIELED);

                            _penaltiesConsmpDemnData.PenaltyRangeData.To = null;
                        }
                        else
                        {
                            if(!decimal.TryParse(_to, out toDecimalValue))
                            {
                                error = INCORRECT_INPUT_DECIMAL_NUMBER;
                                if (!TouVM.ChargesErrorList.Contains(error))
                                    TouVM.ChargesErrorList.Add(error);

                                IsValid = false;

                            }
                            else
                            {
                                if (TouVM.ChargesErrorList.Contains(INCORRECT_INPUT_DECIMAL_NUMBER))
                                    TouVM.ChargesErrorList.Remove(INCORRECT_INPUT_DECIMAL_NUMBER);

                                if (decimal.TryParse(_from, out decimal fromValue))
                                {
                                    // For example From "5" with To "3" fails here, and From "5"
                                    // with To "10" passes and, after a prior failure, makes the
                                    // view re-validate From.
                                    if(toDecimalValue <= fromValue)
                                    {
                                        error = INCORRECT_INPUT_FIELED;
                                        if (!TouVM.ChargesErrorList.Contains(error))
                                            TouVM.ChargesErrorList.Add(error);

                                        IsValid = false;
                                        _fromToCheck = false;

                                    }
                                    else
                                    {
                                        // Re-validating From is what removes the ordering message
                                        // from the shared list once To has been corrected.
                                        if (!_fromToCheck)
                                        {
                                            _fromToCheck = true;
                                            RaisePropertyChanged(nameof(From));

                                        }

                                    }
                                }
                            }

                            

                        }
                        break;
                }
                return error;
            }
        }
        /// <summary>
        /// The range is invalid as soon as no percentage tariff exists or none is chosen, before
        /// the base checks run.
        /// </summary>
        public override bool HasInvalidValues()
        {
            return (Tariffs.Count == 0 || SelectedTariff == null || base.HasInvalidValues());
        }
    }
}
