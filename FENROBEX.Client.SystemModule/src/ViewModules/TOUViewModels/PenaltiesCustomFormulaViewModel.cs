/*
 * Edits one custom penalty formula: an ordered list of statement view models kept in step with
 * FormulaData.Statements, plus the operator stored on the formula. The list is kept at one or more
 * statements, because the constructor adds one when none were loaded and RemoveStatement refuses
 * to remove the last. IsNotLastStatement is true for every statement but the final one and is
 * updated on each add or remove. Edits set the parent's TouVM.IsConfigurationChanged flag.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class PenaltiesCustomFormulaViewModel : ViewModelBase
    {

        public PenaltiesCustomFormulaViewModel(PenaltiesCustomViewModel parent, PenaltiesCustomFormulaData formulaData = null)
        {
           
            Parent = parent;
            AddStatementCommand = new DelegateCommand(AddStatement);
            Statements = new ObservableCollection<PenaltiesCustomStatementViewModel>();
            // Removes whichever statement is currently in Statement; nothing happens when it is
            // null.
            RemoveStatementCommand = new DelegateCommand(() =>RemoveStatement(Statement));
            if (formulaData == null)
            {
                this.FormulaData = new PenaltiesCustomFormulaData();
            }
            else
            {
                this.FormulaData = formulaData;
                // Each earlier statement is flagged as not last before the next one is added, so
                // after the loop only the final statement has IsNotLastStatement false.
                foreach (var statementData in formulaData.Statements)
                {
                    if (Statements.Count > 0)
                    {
                        Statements.Last().IsNotLastStatement = true;
                    }
                    Statements.Add(new PenaltiesCustomStatementViewModel(this,statementData));
                }
            }
            // A new or empty formula gets one default statement. AddStatement also appends it to
            // FormulaData and sets IsConfigurationChanged, so constructing such a formula marks
            // the configuration changed.
            if (Statements.Count()==0)
            {
                AddStatement();
            }

        }



        private void RemoveStatement(PenaltiesCustomStatementViewModel statement)
        {
            // Refuses to remove the only remaining statement, matching CanRemoveStatement.
            if (statement == null || Statements.Count == 1)
            {
                return;
            }

            Statements.Remove(statement);
            FormulaData.Statements.Remove(statement.GetStatementData());
            Parent.TouVM.IsConfigurationChanged = true;

            if (Statements.Count>0)
            {
                // The new last statement loses its not-last flag. FireChanges refreshes its
                // bindings because that property does not notify on its own.
                Statements.Last().IsNotLastStatement = false;
                Statements.Last().FireChanges();
            }
                
            

            // CanRemoveStatement is computed, so it is raised together with Statements so its
            // bindings re-read it.
            RaisePropertyChanged("Statements", "CanRemoveStatement");
        }

        public bool CanRemoveStatement
        {
            get
            {
                if (Statements.Count == 1)
                {
                    return false;
                }
                    
                return true;
            }
        }
        public PenaltiesCustomFormulaData FormulaData { get; private set; }

        public bool IsNotLastFormula { get; set; }
        public PenaltiesCustomViewModel Parent { get; private set; }
        public ObservableCollection<PenaltiesCustomStatementViewModel> Statements { get; set; }
        public PenaltiesCustomStatementViewModel Statement { get; set; }

        public IEnumerable<ValueAndDescription> ArithmeticOperators
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<ArithmeticOperatorsEnum>(); }
        }

        public ArithmeticOperatorsEnum ArithmeticOperator
        {
            get { return FormulaData.ArithmeticOperator; }
            set
            {
                FormulaData.ArithmeticOperator = value;
                Parent.TouVM.IsConfigurationChanged = true;
            }
        }

        public ICommand RemoveStatementCommand { get; set; }

        public DelegateCommand AddStatementCommand { get; set; }

        /// <summary>
        /// Maps a charge unit to the matching statement parameter type; for example,
        /// ActiveEnergyDiff gives ConsumptionDifference. Units not listed fall back to Consumption.
        /// </summary>
        public StatementParameterTypeEnum ConvertEnergyUnitsToStatementUnits(ChargeUnitsEnum energyUnit)
        {
            var retVal = StatementParameterTypeEnum.Consumption;
            switch (energyUnit)
            {
                case ChargeUnitsEnum.ActiveEnergy: retVal = StatementParameterTypeEnum.Consumption; break;
                case ChargeUnitsEnum.ActiveEnergyDiff: retVal = StatementParameterTypeEnum.ConsumptionDifference; break;
                case ChargeUnitsEnum.ReactiveEnergy:
                    retVal = StatementParameterTypeEnum.ReactiveEnergy;
                    break;
                case ChargeUnitsEnum.ReactiveEnergyDiff: retVal = StatementParameterTypeEnum.ReactiveEnergyDiff; break;
                case ChargeUnitsEnum.ApparentEnergy: retVal = StatementParameterTypeEnum.ApparentEnergy; break;
                case ChargeUnitsEnum.ApparentEnergyDiff: retVal = StatementParameterTypeEnum.ApparentEnergyDiff; break;
                case ChargeUnitsEnum.Demand: retVal = StatementParameterTypeEnum.Demand; break;
            }

            return retVal;
        }


        public void FireChanges()
        {
            this.RaisePropertyChanged("IsNotLastFormula");
        }

        private void AddStatement()
        {
            var statementData = new PenaltiesCustomStatementData();
            // The first side defaults to the charge's current unit and the second side to a plain
            // value.
            statementData.FirstParameterType = ConvertEnergyUnitsToStatementUnits(this.Parent.UnitSelected);
            statementData.SecondParameterType = StatementParameterTypeEnum.Value;
            if (Statements.Count > 0)
            {
                // The previous last statement is flagged as not last before the new one is added.
                Statements.Last().IsNotLastStatement = true;
                Statements.Last().FireChanges();
            }
            Statements.Add(new PenaltiesCustomStatementViewModel(this,statementData));
            FormulaData.Statements.Add(statementData);
            Parent.TouVM.IsConfigurationChanged = true;
            RaisePropertyChanged("Statements","CanRemoveStatement");
        }

        public override bool HasInvalidValues()
        {
            // Reports invalid as soon as any statement does; otherwise it defers to the base
            // check.
            foreach (var statement in Statements)
            {
                if (statement.HasInvalidValues())
                {
                    return true;
                }
            }
            return base.HasInvalidValues();
        }
    }
}
