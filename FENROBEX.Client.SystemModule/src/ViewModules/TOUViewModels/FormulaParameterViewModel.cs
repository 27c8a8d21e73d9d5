/*
 * Parameter editor for a statement side that uses the charge's own unit. Building it writes that
 * unit into the statement's first or second parameter, chosen by isSecondFields, so creating the
 * object already changes the data.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class FormulaParameterViewModel : CustomBaseTypeViewModel
    {
        private PenaltiesCustomStatementData _statementData;

        public FormulaParameterViewModel(ChargeUnitsEnum selectedParameter, PenaltiesCustomStatementData _statementData, bool isSecondFields)
        {
            this._statementData = _statementData;
            this.Parameter = selectedParameter;

            if (isSecondFields)
            {
                _statementData.SecondParameter = selectedParameter;
            }
            else
            {
                _statementData.FirstParameter = selectedParameter;
            }
        }
    
        public ChargeUnitsEnum Parameter { get; private set; }
        
    }
}
