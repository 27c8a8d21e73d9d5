/*
 * Export progress states, separating user cancellation from failure.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum ExportDataState {
        BeforeStart,
        Processing,
        Failed,
        Successful,
        CanceledByUser
    }
}
