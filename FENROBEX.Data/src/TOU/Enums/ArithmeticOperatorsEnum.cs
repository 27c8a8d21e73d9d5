/*
 * Lists four arithmetic operators, numbered 0 to 3 in the order declared. Each has a localization
 * key and a default symbol; Multiply's symbol is the letter x.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum ArithmeticOperatorsEnum
    {
        [LocalizedDescription("ArithmeticOperator_Plus", "+")]
        Plus,
        [LocalizedDescription("ArithmeticOperator_Minus", "-")]
        Minus,
        [LocalizedDescription("ArithmeticOperator_Multiply", "x")]
        Multiply,
        [LocalizedDescription("ArithmeticOperator_Divide", "/")]
        Divide
    }
}
