/*
 * Base view model for a penalty's parameter settings: it owns the unit selection and the checklist
 * of other charges that the penalty applies to. The checklist is rebuilt from every charge in the
 * data model that has the same unit. Each SelectableCharge writes its checked state straight into
 * the penalty's shared SelecedChargesID set, so the data follows the boxes without a separate save
 * step. Changing the unit tells every penalty editor in the charge list to rebuild, and each box
 * change recomputes the "all" checkbox.
 */
using FENROBEX.Data.TOU.Item;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Client.SystemModule.Data.TOU;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class PenaltiesParameterViewModel : ChargeBaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Rebuilt as a new set whenever charges or units change; the view is told through
        /// SelectableCharges.
        /// </summary>
        HashSet<SelectableCharge> _selectableCharges;
        bool _isAllChecked;
        PlanChargeData _chargeData;
        protected ChargePenaltiesViewModel _parent;
        /// <summary>
        /// Its PenaltyParamenterData supplies both the unit and the set of selected charge IDs used
        /// throughout this class.
        /// </summary>
        protected ChargePenaltiesData _penaltiesData;

        #endregion

        #region Constructor
        /// <summary>
        /// _chargeData and _penaltiesData must be assigned before the list is built, because
        /// MakeSelectableChargesList reads the charge ID and the selected unit from them.
        /// </summary>
        public PenaltiesParameterViewModel(TOUMainViewModel touVM, PlanChargeData chargeData, ChargePenaltiesData penaltiesData, ChargePenaltiesViewModel parent) : base(touVM)
        {
            _chargeData = chargeData;
            _parent = parent;
            _penaltiesData = penaltiesData;
            _selectableCharges = MakeSelectableChargesList();
           
        }
        #endregion

        #region Methods
        /// <summary>
        /// Handler for charge-list changes, also called directly by CheckForChangesInCharges; it
        /// rebuilds the list, recomputes the "all" state and notifies both bound properties.
        /// </summary>
        public void UpdateChargeList(Object sender, EventArgs e)
        {
            _selectableCharges = MakeSelectableChargesList();
            CheckForAllCheckBoxSelected();
            RaisePropertyChanged(nameof(SelectableCharges),nameof(IsAllChargeOptionEnabled));

        }

        /// <summary>
        /// Runs whenever one box is toggled, so a manual change can turn the "all" checkbox on or
        /// off.
        /// </summary>
        void UpdateAllCheckBox(Object sender, EventArgs e)
        {
            TouVM.IsConfigurationChanged = true;
            CheckForAllCheckBoxSelected();
        }

        /// <summary>
        /// The "all" state is true only when every selectable charge's ID is in the selected set.
        /// </summary>
        void CheckForAllCheckBoxSelected( )
        {
            
            // Fewer selected IDs than selectable charges already means at least one box is
            // unchecked, so the per-item loop is skipped.
            if(_penaltiesData.PenaltyParamenterData.SelecedChargesID.Count >= 0 &&
               _penaltiesData.PenaltyParamenterData.SelecedChargesID.Count < _selectableCharges.Count)
            {
                ChangeAllChecked(false); //fewer boxes checked than available
                return;
            }

            // The counts can match while the set holds IDs of charges no longer listed; for
            // example {4,7,9} against charges 4,7,8 fails on 8.
            foreach (var item in _selectableCharges)
            {
                var charge = item.Charge;
                if (!_penaltiesData.PenaltyParamenterData.SelecedChargesID.Contains(charge.ID))
                {
                    ChangeAllChecked(false); //not checked box exists
                    return;
                }
            }
            //all boxes checked
            ChangeAllChecked(true);
        }
        /// <summary>
        /// Offers every other charge whose unit equals UnitSelected and that is a consumption
        /// charge, a demand charge, or a penalty with consumption/demand parameter data. Penalties
        /// with other parameter data, such as custom ones, are never offered.
        /// </summary>
        HashSet<SelectableCharge> MakeSelectableChargesList()
        {
            HashSet<SelectableCharge> selectableCharges = new HashSet<SelectableCharge>();

            foreach (PlanChargeData item in _dataModel.Charges.Items)
            {
                PlanChargeData charge = item;
                if (charge != null && charge.ChargeData is ChargePenaltiesData)
                {
                    ChargePenaltiesData chargePenald = charge.ChargeData as ChargePenaltiesData;
                    if (chargePenald.PenaltyParamenterData is ChargePenaltiesConsumptionDemandData)
                    {

                        ChargePenaltiesConsumptionDemandData chargePenaldData = chargePenald.PenaltyParamenterData as ChargePenaltiesConsumptionDemandData;
                        // The charge being edited is left out, so a penalty cannot select itself.
                        if (charge.ID != _chargeData.ID && chargePenaldData.Unit == UnitSelected)
                        {

                            SelectableCharge newCharge = new SelectableCharge(item, _penaltiesData.PenaltyParamenterData.SelecedChargesID) ;
                            selectableCharges.Add(newCharge);
                            newCharge.SelectedChargeChangedEvent += UpdateAllCheckBox;
                        }
                    }
                }
                else if (charge != null && charge.ChargeData is ChargeConsumptionData)
                {
                    var chargeConsumptionData = charge.ChargeData as ChargeConsumptionData;
                    if (charge.ID != _chargeData.ID && chargeConsumptionData.Unit == UnitSelected)
                    {
                        SelectableCharge newCharge = new SelectableCharge(item, _penaltiesData.PenaltyParamenterData.SelecedChargesID);
                        selectableCharges.Add(newCharge);

                        newCharge.SelectedChargeChangedEvent += UpdateAllCheckBox;
                    }
                }
                else if (charge != null && charge.ChargeData is ChargeDemandData)
                {
                    var chargeDemandData = charge.ChargeData as ChargeDemandData;
                    if (charge.ID != _chargeData.ID && chargeDemandData.Unit == UnitSelected)
                    {
                        SelectableCharge newCharge = new SelectableCharge(item, _penaltiesData.PenaltyParamenterData.SelecedChargesID);
                        selectableCharges.Add(newCharge);

                        newCharge.SelectedChargeChangedEvent += UpdateAllCheckBox;

                    }
                }
            }

            return selectableCharges;
        }

        /// <summary>
        /// Rebuilds the lists of all penalty editors, this one included, since a unit change here
        /// decides whether this charge appears in their lists.
        /// </summary>
        public void CheckForChangesInCharges()
        {
            foreach (var chargeViewModel in _parent.ChargelistVM.ChargeList)
            {
                if(chargeViewModel.ChargeVM != null && chargeViewModel.ChargeVM is ChargePenaltiesViewModel)
                {
                    var penaltyVM = chargeViewModel.ChargeVM as ChargePenaltiesViewModel;
                    // Passes this object as sender and null event args; UpdateChargeList uses
                    // neither.
                    penaltyVM?.PenaltiesParameterVM.UpdateChargeList(this, null);

                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reads and writes the unit on the parameter data, so switching editors keeps the choice.
        /// </summary>
        public ChargeUnitsEnum UnitSelected
        {
            get => _penaltiesData.PenaltyParamenterData.Unit;
            set
            {
                TouVM.IsConfigurationChanged = true;
                _penaltiesData.PenaltyParamenterData.Unit = value;
                // The charge lists are refreshed before subclasses update their own unit-dependent
                // parts.
                CheckForChangesInCharges();
                UpdateUnits();
            }
        }

        /// <summary>
        /// Hook for subclasses whose contents depend on the unit; the base does nothing.
        /// </summary>
        protected virtual void UpdateUnits() { }

        /// <summary>
        /// Disables the "all" option when no charge shares the selected unit.
        /// </summary>
        public bool IsAllChargeOptionEnabled { get { return _selectableCharges.Count() > 0; } }

        public HashSet<SelectableCharge> SelectableCharges
        {
            get
            {
                return _selectableCharges;
            }
        }

        /// <summary>
        /// Setting it checks or unchecks every box, and each box writes its ID into the shared set.
        /// Each toggle raises its event, which recomputes the "all" state and ends up confirming
        /// the value just set.
        /// </summary>
        public bool IsAllChecked
        {
            get
            {
                return _isAllChecked;
            }
            set
            {
                _isAllChecked = value;
                // FireChanges is needed because the item's IsChecked setter does not raise a
                // property notification itself.
                foreach (var item in _selectableCharges)
                {
                        item.IsChecked = value;
                        item.FireChanges();
                }

            }
        }

        /// <summary>
        /// Changes the displayed "all" state without touching the individual boxes, unlike the
        /// IsAllChecked setter.
        /// </summary>
        public void ChangeAllChecked(bool value)
        {
            _isAllChecked = value;
            RaisePropertyChanged(nameof(IsAllChecked));
        }
        #endregion

        

        /// <summary>
        /// One row of the checklist; it writes its checked state into the selected-ID set it is
        /// given and reports each toggle through SelectedChargeChangedEvent.
        /// </summary>
        public class SelectableCharge : NotificationObject
        {
            #region Private Fields
            bool _isChecked;

            /// <summary>
            /// The same set instance as the penalty's SelecedChargesID, so changes here go straight
            /// into the penalty data.
            /// </summary>
            HashSet<int> _selectedChargeList;
            #endregion
            #region Event
            public event EventHandler SelectedChargeChangedEvent;
            #endregion
            #region Constructor
            /// <summary>
            /// The starting state is read from the set without raising the change event.
            /// </summary>
            public SelectableCharge(PlanChargeData charge, HashSet<int> selectedChargeList)
            {
                Charge = charge;
                _selectedChargeList = selectedChargeList;
                if (selectedChargeList.Contains(charge.ID))
                {
                    _isChecked = true;
                }
            }
            #endregion

            #region Public Properties
            public PlanChargeData Charge { get; set; }


            /// <summary>
            /// HashSet.Add and Remove ignore IDs that are already present or absent, so repeated
            /// toggles to the same value leave the set unchanged.
            /// </summary>
            public bool IsChecked
            {
                get => _isChecked;
                set
                {
                    _isChecked = value;
                    if (value)
                    {
                        _selectedChargeList.Add(Charge.ID);
                    }
                    else
                    {
                        _selectedChargeList.Remove(Charge.ID);
                    }
                    // Raised with null event args after the set has been updated, so handlers see
                    // the new selection.
                    SelectedChargeChangedEvent?.Invoke(this, null);
                }
            }
            #endregion

            #region Public Methods
            public void FireChanges()
            {
                RaisePropertyChanged(nameof(IsChecked));
            }
            #endregion
        }

    }
}
