/*
 * Edits a custom penalty made of a list of formulas, a relational operator and the value fields
 * that the operator needs. The Formulas view-model collection and the Formulas list in the custom
 * data are changed together, so that each formula view model wraps the data item at the same
 * position. Exactly the formulas other than the last have IsNotLastFormula set, and adding or
 * removing a formula moves that flag and refreshes the affected item. Changing the operator swaps
 * the value fields between a one-value and a two-value editor.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class PenaltiesCustomViewModel : PenaltiesParameterViewModel
    {
        #region Private Fields
        /// <summary>
        /// The typed parameter data of the penalty; if the parameter is not custom data the cast
        /// gives null and the constructor fails on it.
        /// </summary>
        ChargePenaltiesCustomData _penaltiesCustomData;
        private PenaltiesCustomFormulaViewModel _formula;
        #endregion

        #region Constructor
        public PenaltiesCustomViewModel(ChargePenaltiesData penaltiesData, TOUMainViewModel touVM, PlanChargeData chargeData, ChargePenaltiesViewModel parent) : base(touVM, chargeData, penaltiesData, parent)
        {
            _penaltiesCustomData = penaltiesData.PenaltyParamenterData as ChargePenaltiesCustomData;

            AddFormulaCommand = new DelegateCommand(AddFormula);
            // Removal is only offered with a formula selected and more than one present, so the
            // penalty always keeps at least one formula.
            RemoveFormulaCommand = new DelegateCommand(RemoveFormula, () => Formula != null && Formulas.Count() > 1);

            Formulas = new ObservableCollection<PenaltiesCustomFormulaViewModel>();
            // Before each formula is added, the current last one is marked as not last; with three
            // saved formulas the first two end up flagged.
            foreach (var item in _penaltiesCustomData.Formulas)
            {
                if (Formulas.Count > 0) Formulas.Last().IsNotLastFormula = true;
                Formulas.Add(new PenaltiesCustomFormulaViewModel(this, item));
            }

            // A penalty with no saved formulas gets one empty formula and a single-value field.
            if (Formulas.Count() == 0)
            {
                AddFormula(); //if no formula, create one.
                Values = CreateValuesObject(RelationalOperatorEnum.Equal); //only one value view.
            }
            else Values = CreateValuesObject(_penaltiesCustomData.RelationalOperator); //create required number of fields (1 or 2)
        }
        #endregion

        #region Properties
        public ObservableCollection<PenaltiesCustomFormulaViewModel> Formulas { get; set; }

        public PenaltiesCustomFormulaViewModel Formula
        {
            get => _formula;
            // The remove command's availability depends on the selection, so it is re-evaluated on
            // every change.
            set
            {
                _formula = value;
                RemoveFormulaCommand.RaiseCanExecuteChanged();
            }
        }
        public System.Collections.Generic.IEnumerable<ValueAndDescription> Units => EnumHelper.GetAllValuesAndDescriptions<ChargeUnitsEnum>();
        public System.Collections.Generic.IEnumerable<ValueAndDescription> RelationalOperators => EnumHelper.GetAllValuesAndDescriptions<RelationalOperatorEnum>();

        public RelationalOperatorEnum RelationalOperator
        {
            get
            {
                return _penaltiesCustomData.RelationalOperator;
            }
            // The data is updated before the value fields are rebuilt, so CreateValuesObject sees
            // the new operator.
            set
            {
                _penaltiesCustomData.RelationalOperator = value;
                TouVM.IsConfigurationChanged = true;
                // Values has a plain setter, so the change has to be announced explicitly for the
                // view to redraw.
                Values = CreateValuesObject(value); //redraw fields
                RaisePropertyChanged(nameof(Values));
            }
        }
        /// <summary>
        /// Holds a one-value or two-value editor, depending on the relational operator.
        /// </summary>
        public CustomBaseTypeViewModel Values { get; set; }
        #endregion
        #region Commands
        public DelegateCommand AddFormulaCommand { get; set; }

        public DelegateCommand RemoveFormulaCommand { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// IsInBetween, InListOfTwo and InListOfThree use the two-value editor, and every other
        /// operator uses the single-value one. The current Values object is kept when it already
        /// has the right kind, so moving between IsInBetween and InListOfTwo keeps what was
        /// entered.
        /// </summary>
        private CustomBaseTypeViewModel CreateValuesObject(RelationalOperatorEnum value)
        {
            // On the first call from the constructor Values is still null, so a new editor is
            // always created.
            CustomBaseTypeViewModel values = Values;
            switch (value)
            {
                case RelationalOperatorEnum.IsInBetween:
                case RelationalOperatorEnum.InListOfTwo:
                case RelationalOperatorEnum.InListOfThree:

                    if (Values is TwoValuesViewModel) break;
                    else
                        values = new TwoValuesViewModel(TouVM, _penaltiesCustomData);

                    break;
                default:
                    if (Values is ValueViewModel) break;
                    else values = new ValueViewModel(TouVM, false, customData: _penaltiesCustomData);
                    break;
            }
            return values;
        }

        /// <summary>
        /// The previous last formula loses its last-formula state and refreshes, then a fresh data
        /// item is added to both the data list and the view-model list.
        /// </summary>
        void AddFormula()
        {
            if (Formulas.Count > 0)
            {
                Formulas.Last().IsNotLastFormula = true;
                Formulas.Last().FireChanges();
            }

            PenaltiesCustomFormulaData newFormulaData = new PenaltiesCustomFormulaData();
            _penaltiesCustomData.Formulas.Add(newFormulaData);
            Formulas.Add(new PenaltiesCustomFormulaViewModel(this, newFormulaData));
            TouVM.IsConfigurationChanged = true;
        }

        /// <summary>
        /// Removes the selected formula from both lists, then marks whichever formula is now at the
        /// end as last.
        /// </summary>
        void RemoveFormula()
        {
            if (Formula != null)
            {
                _penaltiesCustomData.Formulas.Remove(Formula.FormulaData);
                Formulas.Remove(Formula);
                TouVM.IsConfigurationChanged = true;
                if (Formulas.Count > 0)
                {
                    Formulas.Last().IsNotLastFormula = false;
                    Formulas.Last().FireChanges();
                }
            }

        }
        #endregion

        /// <summary>
        /// Called from the base UnitSelected setter; pushes the new unit to every statement in
        /// every formula.
        /// </summary>
        protected override void UpdateUnits()
        {
            foreach (var formula in Formulas)
            {
                foreach (var statement in formula.Statements)
                {
                    statement.UpdateUnits(UnitSelected);
                }
            }
        }

        /// <summary>
        /// Stops at the first invalid part: base checks first, then the value fields, then each
        /// formula in order.
        /// </summary>
        public override bool HasInvalidValues()
        {
            if (base.HasInvalidValues() || Values.HasInvalidValues())
                return true;

            foreach (var formula in Formulas)
            {
                if (formula.HasInvalidValues())
                    return true;
            }
            return false;
        }
    }
}
