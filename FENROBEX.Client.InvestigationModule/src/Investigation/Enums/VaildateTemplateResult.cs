/*
 * Outcomes of checking a template: OK, unreadable, or wrong type.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum VaildateTemplateResult {
        OK,
        FailedToRead,
        InvalidTemplateType
    }
}
