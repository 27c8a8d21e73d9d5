/*
 * Custom penalty whose trigger is a relational test on the running sum and whose amount comes from
 * user-built formulas. CalculatePenalty first checks the shift, the tariff argument and InRange,
 * then picks the quantity the formulas read. It then folds statements into formula values and
 * formulas into the penalty strictly left to right, with no operator precedence. Each statement
 * and formula carries the operator that joins it to the next item, not to the previous one.
 */
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item.PlanRecord;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargePenaltiesCustomData : ChargePenaltiesParameterData
    {
        public ChargePenaltiesCustomData()
        {
            Formulas = new List<PenaltiesCustomFormulaData>();
        }
        /// <summary>
        /// Formulas are evaluated in list order; an empty list yields a penalty of 0.
        /// </summary>
        public List<PenaltiesCustomFormulaData> Formulas { get; set; }

        /// <summary>
        /// Chooses how InRange compares a value with Value and, for the between forms, with
        /// SecondValue.
        /// </summary>
        public RelationalOperatorEnum RelationalOperator { get; set; }

        public decimal Value { get; set; }
        public decimal SecondValue { get; set; }

        public override double CalculatePenalty(Tuple<DateTime, double> val, double aggregatedSum, TariffData tariff = null, ShiftData shift = null)
        {
            double penaltyValue = 0;
            double firstVal = 0;
            double secondVal = 0;

            Tuple<DateTime, double> customRangeParameter = val;
            // Any non-null tariff argument makes this return 0, as does a timestamp outside the
            // given shift; prices come only from statement tariffs.
            if ((shift != null && !shift.IsTimeStampInShift(val.Item1.Hour, val.Item1.Minute)) || tariff != null)
            {
                return 0;
            }
            // The sum including this sample must satisfy the operator, otherwise there is no
            // penalty.
            if (!InRange(aggregatedSum + val.Item2))
            {
                return 0;
            }
            // This branch is reached only when this sample moves the sum into range; if the
            // previous sum was already in range, the second operand keeps the raw sample. For
            // EqualTo, the less-than forms and IsNotBetween, the whole new sum is used; for the
            // greater and between forms, only the part above Value is used. Example: GreaterThan
            // with Value 100, previous sum 95 and sample 10 gives InRange(105) true and
            // InRange(95) false, so the operand becomes 95 + 10 - 100 = 5.
            if (!InRange(aggregatedSum))
            {
                switch (RelationalOperator)
                {
                    case RelationalOperatorEnum.EqualTo:
                    case RelationalOperatorEnum.LessThan:
                    case RelationalOperatorEnum.LessAndEqualFrom:
                    case RelationalOperatorEnum.IsNotBetween:

                    customRangeParameter = new Tuple<DateTime, double>(val.Item1, aggregatedSum + val.Item2);
                    break;

                    case RelationalOperatorEnum.GreaterThan:
                    case RelationalOperatorEnum.GreaterAndEqualTo:
                    case RelationalOperatorEnum.IsBetween:
                    case RelationalOperatorEnum.IsBetweenAndEqual:

                    customRangeParameter = new Tuple<DateTime, double>(val.Item1, aggregatedSum + val.Item2 - (double)Value);
                    break;
                }
            }

            // The first formula is always added to 0. After that, each formula is joined by the
            // operator stored on the formula before it.
            ArithmeticOperatorsEnum lastFormulaArithmeticOprator = ArithmeticOperatorsEnum.Plus;
            foreach (var customFormula in Formulas)
            {
                double formulaValue = 0;
                // Statements follow the same scheme within a formula: the first is added to 0, and
                // each later one uses the previous statement's
                // ArithmeticOperatorBetweenStatements.
                ArithmeticOperatorsEnum arithmeticOperatorBetweenStaements = ArithmeticOperatorsEnum.Plus;
                foreach (var statement in customFormula.Statements)
                {
                    // Measurement types and any unlisted type take the raw sample value. Value
                    // takes the statement's constant, and Tariff takes the statement tariff's
                    // price at the sample time.
                    switch (statement.FirstParameterType)
                    {
                        case StatementParameterTypeEnum.KWh:
                        case StatementParameterTypeEnum.KVAh:
                        case StatementParameterTypeEnum.KVArh:
                        case StatementParameterTypeEnum.KW:
                        case StatementParameterTypeEnum.KVA:
                        case StatementParameterTypeEnum.KVAr:
                        case StatementParameterTypeEnum.PF:
                        
                        firstVal = val.Item2;
                        break;

                        case StatementParameterTypeEnum.Value:

                        firstVal = (double)statement.FirstValue;
                        break;

                        case StatementParameterTypeEnum.Tariff:

                        firstVal = (double)statement.Tariff.GetPrice(val.Item1);
                        break;

                        default:

                        firstVal = val.Item2;
                        break;
                    }
                    // Works like the first operand, but measurement and unlisted types read the
                    // adjusted quantity chosen earlier. That quantity differs from the raw sample
                    // only when this sample crossed into range.
                    switch (statement.SecondParameterType)
                    {
                        case StatementParameterTypeEnum.KWh:
                        case StatementParameterTypeEnum.KVAh:
                        case StatementParameterTypeEnum.KVArh:
                        case StatementParameterTypeEnum.KW:
                        case StatementParameterTypeEnum.KVA:
                        case StatementParameterTypeEnum.KVAr:
                        case StatementParameterTypeEnum.PF:

                        secondVal = customRangeParameter.Item2;
                        break;

                        case StatementParameterTypeEnum.Value:

                        secondVal = (double)statement.SecondValue;
                        break;

                        case StatementParameterTypeEnum.Tariff:

                        secondVal = (double)statement.Tariff.GetPrice(customRangeParameter.Item1);
                        break;

                        default:

                        secondVal = customRangeParameter.Item2;
                        break;
                    }

                    double statementValue = 0;
                    switch (statement.ArithmeticOperator)
                    {
                        case ArithmeticOperatorsEnum.Plus:
                        statementValue = firstVal + secondVal;
                        break;

                        case ArithmeticOperatorsEnum.Minus:
                        statementValue = firstVal - secondVal;
                        break;

                        case ArithmeticOperatorsEnum.Multiply:
                        statementValue = firstVal * secondVal;
                        break;

                        // Division by zero is skipped, leaving the statement value at 0.
                        case ArithmeticOperatorsEnum.Divide:
                        if (secondVal != 0)
                        {
                            statementValue = firstVal / secondVal;
                        }
                        break;

                        default:
                        break;
                    }

                    switch (arithmeticOperatorBetweenStaements)
                    {
                        case ArithmeticOperatorsEnum.Plus:
                        formulaValue += statementValue;
                        break;

                        case ArithmeticOperatorsEnum.Minus:
                        formulaValue -= statementValue;
                        break;

                        case ArithmeticOperatorsEnum.Multiply:
                        formulaValue *= statementValue;
                        break;

                        // A zero statement value leaves the running formula value unchanged
                        // instead of dividing; formulas below are handled the same way. Example:
                        // statement 3 with between-operator Multiply, then statement 4, gives 0 +
                        // 3 = 3, then 3 * 4 = 12.
                        case ArithmeticOperatorsEnum.Divide:
                        if (statementValue != 0)
                        {
                            formulaValue /= statementValue;
                        }
                        break;

                        default:
                        break;
                    }
                    arithmeticOperatorBetweenStaements = statement.ArithmeticOperatorBetweenStatements;
                }

                switch (lastFormulaArithmeticOprator)
                {
                    case ArithmeticOperatorsEnum.Plus:
                    penaltyValue += formulaValue;
                    break;

                    case ArithmeticOperatorsEnum.Minus:
                    penaltyValue -= formulaValue;
                    break;

                    case ArithmeticOperatorsEnum.Multiply:
                    penaltyValue *= formulaValue;
                    break;

                    case ArithmeticOperatorsEnum.Divide:
                    if (formulaValue != 0)
                    {
                        penaltyValue /= formulaValue;
                    }
                    break;
                }
                lastFormulaArithmeticOprator = customFormula.ArithmeticOperator;
            }
            return penaltyValue;
        }

        /// <summary>
        /// EqualTo uses exact double equality. IsBetween excludes both bounds, IsBetweenAndEqual
        /// includes them, and IsNotBetween is true only outside the inclusive range; unknown
        /// operators give false. Example with Value 10 and SecondValue 20: a value of 10 passes
        /// IsBetweenAndEqual but fails both IsBetween and IsNotBetween.
        /// </summary>
        public override bool InRange(double val)
        {
            switch (RelationalOperator)
            {
                case RelationalOperatorEnum.EqualTo:
                
                    return val == (double)Value;

                case RelationalOperatorEnum.GreaterThan:
                
                    return val > (double)Value;

                case RelationalOperatorEnum.GreaterAndEqualTo:
                
                    return val >= (double)Value;

                case RelationalOperatorEnum.LessThan:
                
                    return val < (double)Value;

                case RelationalOperatorEnum.LessAndEqualFrom:
                
                    return val <= (double)Value;

                case RelationalOperatorEnum.IsBetween:
                
                    return (double)Value < val && val < (double)SecondValue;

                case RelationalOperatorEnum.IsBetweenAndEqual:
                
                    return (double)Value <= val && val <= (double)SecondValue;

                case RelationalOperatorEnum.IsNotBetween:
                
                    return !((double)Value <= val && val <= (double)SecondValue);

                default:
                
                    return false;
            }
        }
    }
}
