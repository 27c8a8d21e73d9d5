/*
 * Positive and Negative take implicit values zero and one in declaration order.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.Transient.Enums
{
    public enum TransienteTypeEnum
    {
        Positive,
        Negative
    }
}
