/*
 * Edits one statement of a custom penalty formula: two parameter sides joined by an operator, plus
 * an operator to the next statement, all stored in a PenaltiesCustomStatementData. Each side has a
 * parameter type and an editor object that CreateFormulaObject builds from it: a tariff picker, a
 * value field or a parameter of the charge's unit. Changing a side's type replaces its editor and
 * raises that property, and every edit sets the top TOU view model's IsConfigurationChanged flag.
 * UpdateUnits moves unit-based sides to a new unit, and FireChanges refreshes the bindings.
 */
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.ItemCollection;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class PenaltiesCustomStatementViewModel : ViewModelBase
    {
        private PenaltiesCustomStatementData _statementData;
        
        public PenaltiesCustomStatementViewModel(PenaltiesCustomFormulaViewModel parent, PenaltiesCustomStatementData statementData)
        {
            this.Parent = parent;
            this._statementData = statementData;
            // With data present, each side's editor is built from the stored type. Building can
            // write to the data, because the parameter editor stores the unit and the tariff
            // editor fills an empty tariff with the first available one.
            if (statementData != null)
            {
                this.FirstFormulaObject = CreateFormulaObject(_statementData.FirstParameterType);
                this.SecondFormulaObject = CreateFormulaObject(_statementData.SecondParameterType,true);
            }
            else
            {
                this.FirstFormulaParameterType = this.Parent.ConvertEnergyUnitsToStatementUnits(this.Parent.Parent.UnitSelected);
                this.SecondFormulaParameterType = this.Parent.ConvertEnergyUnitsToStatementUnits(this.Parent.Parent.UnitSelected);
            }
           
        }

        public PenaltiesCustomStatementData GetStatementData()
        {
            return _statementData;
        }

        public PenaltiesCustomFormulaViewModel Parent { get; private set; }

        public System.Collections.Generic.IEnumerable<FENROBEX.Translator.ValueAndDescription> FirstFormulaParametersTypes
        {
            get
            {
                // The first side offers only the type for the charge's current unit plus Value;
                // for example, a ReactiveEnergy charge gives ReactiveEnergy and Value.
                var all = this.Parent.ConvertEnergyUnitsToStatementUnits(this.Parent.Parent.UnitSelected);
                return EnumHelper.GetValuesAndDescriptions<StatementParameterTypeEnum>(new System.Collections.Generic.List<StatementParameterTypeEnum>()
                {
                    all,
                    StatementParameterTypeEnum.Value
                });
            }
        }

        public StatementParameterTypeEnum FirstFormulaParameterType
        {
            get { return _statementData.FirstParameterType; }
            set
            {
                _statementData.FirstParameterType = value;
                this.Parent.Parent.TouVM.IsConfigurationChanged = true;
                // A new editor is built for the new type, and FirstFormulaObject is raised by hand
                // because that property does not notify on its own.
                this.FirstFormulaObject = this.CreateFormulaObject(value);
                this.RaisePropertyChanged("FirstFormulaObject");
            } 
        }

        public CustomBaseTypeViewModel FirstFormulaObject { get; set; }

        public System.Collections.Generic.IEnumerable<FENROBEX.Translator.ValueAndDescription> ArithmeticOperators
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<ArithmeticOperatorsEnum>(); }
        }

        public ArithmeticOperatorsEnum ArithmeticOperatorInStatement
        {
            get { return _statementData.ArithmeticOperator; }
            set
            {
                _statementData.ArithmeticOperator = value;
                this.Parent.Parent.TouVM.IsConfigurationChanged = true;
            }
        }

        public ArithmeticOperatorsEnum ArithmeticOperatorBetweenStatements
        {
            get { return _statementData.ArithmeticOperatorBetweenStatements; }
            set
            {
                _statementData.ArithmeticOperatorBetweenStatements = value;
                this.Parent.Parent.TouVM.IsConfigurationChanged = true;
                this.Parent.Parent.TouVM.IsConfigurationChanged = true;
            }
        }


        public System.Collections.Generic.IEnumerable<FENROBEX.Translator.ValueAndDescription> SecondFormulaParametersTypes
        {
            get
            {
                // The second side also offers Tariff, so a ReactiveEnergy charge gives
                // ReactiveEnergy, Value and Tariff.
                var all = this.Parent.ConvertEnergyUnitsToStatementUnits(this.Parent.Parent.UnitSelected);
                return EnumHelper.GetValuesAndDescriptions<StatementParameterTypeEnum>(new System.Collections.Generic.List<StatementParameterTypeEnum>()
                {
                    all,
                    StatementParameterTypeEnum.Value,
                    StatementParameterTypeEnum.Tariff
                });
            }
        }


        public StatementParameterTypeEnum SecondFormulaParameterType
        {
            get { return _statementData.SecondParameterType; }
            set
            {
                _statementData.SecondParameterType = value;
                this.Parent.Parent.TouVM.IsConfigurationChanged = true;
                this.SecondFormulaObject = this.CreateFormulaObject(value, true);
                this.RaisePropertyChanged("SecondFormulaObject");
            }
        }

        public bool IsNotLastStatement { get; set; }

        public CustomBaseTypeViewModel SecondFormulaObject { get; set; }

        /// <summary>
        /// Tariff and Value get their own editors, and every other type becomes a parameter editor.
        /// That editor stores the charge's current unit, not the type passed in.
        /// </summary>
        private CustomBaseTypeViewModel CreateFormulaObject(StatementParameterTypeEnum value,bool isSecondFields = false)
        {
            CustomBaseTypeViewModel retVal;
            switch (value)
            {
                case StatementParameterTypeEnum.Tariff: retVal = new StatementTariffViewModel(this.Parent.Parent.TouVM, this.Parent.Parent.TouVM.DataModel.Tariffs, this._statementData); break;
                case StatementParameterTypeEnum.Value: retVal = new ValueViewModel(this.Parent.Parent.TouVM,isSecondFields, this._statementData); break;
                default: retVal = new FormulaParameterViewModel(this.Parent.Parent.UnitSelected, this._statementData, isSecondFields); break;
            }

            return retVal;
        }

        public void FireChanges()
        {
            // IsNotLastStatement and the type lists are plain or computed properties, so they are
            // raised here for the view to read again.
            this.RaisePropertyChanged("IsNotLastStatement");
            this.RaisePropertyChanged("FirstFormulaParametersTypes", "SecondFormulaParametersTypes");
            this.RaisePropertyChanged("FirstFormulaParameterType", "SecondFormulaParameterType");
        }

        public void UpdateUnits(ChargeUnitsEnum units)
        {
            this.RaisePropertyChanged("FirstFormulaParametersTypes", "SecondFormulaParametersTypes");
            // Sides whose type compares below Value are moved to the type for the new unit, and
            // their setters rebuild the editors and mark the configuration changed. Sides at or
            // above Value keep their choice.
            if (FirstFormulaParameterType < StatementParameterTypeEnum.Value)
            {
                FirstFormulaParameterType = this.Parent.ConvertEnergyUnitsToStatementUnits(units);
            }
            if (SecondFormulaParameterType < StatementParameterTypeEnum.Value)
            {
                SecondFormulaParameterType = this.Parent.ConvertEnergyUnitsToStatementUnits(units);
            }
            this.RaisePropertyChanged("FirstFormulaParameterType", "SecondFormulaParameterType");
        }


        public override bool HasInvalidValues()
        {
            // Invalid when either side's editor or the base check reports invalid values.
            return FirstFormulaObject.HasInvalidValues() || SecondFormulaObject.HasInvalidValues() || base.HasInvalidValues();
        }
    }
}
