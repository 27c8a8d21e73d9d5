/*
 * Results of checking a numeric input, each with a resource key and message text. OK is 0, so a
 * default-initialized value reads as passing.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ValidateNumericStatus
    {
        [LocalizedDescription("Inf_ValidateNumericStatus_OK", "")]
        OK,
        [LocalizedDescription("Inf_ValidateNumericStatus_NotANumber", "Should be valid number")]
        NotANumber,
        [LocalizedDescription("Inf_ValidateNumericStatus_ShouldBeGreaterThanZero", "Should be greater than zero")]
        ShouldBeGreaterThanZero,
        [LocalizedDescription("Inf_ValidateNumericStatus_ShouldBePositive", "Should be positive")]
        ShouldBePositive
    }
}
