/*
 * Building blocks of a custom penalty formula. A formula is a list of statements plus the operator
 * that joins it to the next formula. A statement combines two operands with ArithmeticOperator,
 * and whether each operand is a constant, a tariff price or the sample depends on its parameter
 * type.
 */
using FENROBEX.Data.TOU.Enums;
using System.Collections.Generic;

namespace FENROBEX.Data.TOU.Item
{
    public class PenaltiesCustomFormulaData
    {
        public PenaltiesCustomFormulaData() {
            Statements = new List<PenaltiesCustomStatementData>();
        }
        public ArithmeticOperatorsEnum ArithmeticOperator { get; set; }
        public List<PenaltiesCustomStatementData> Statements { get; set; }
    }

    public class PenaltiesCustomStatementData
    {
        public StatementParameterTypeEnum FirstParameterType { get; set; }
        public ChargeUnitsEnum FirstParameter { get; set; }
        public decimal FirstValue { get; set; }
        public ArithmeticOperatorsEnum ArithmeticOperator { get; set; }
        /// <summary>
        /// Joins this statement's result to the next statement's result, not to the previous one's.
        /// </summary>
        public ArithmeticOperatorsEnum ArithmeticOperatorBetweenStatements { get; set; }
        public StatementParameterTypeEnum SecondParameterType { get; set; }
        public ChargeUnitsEnum SecondParameter { get; set; }
        public decimal SecondValue { get; set; }
        public TariffData Tariff { get; set; }
    }
}
