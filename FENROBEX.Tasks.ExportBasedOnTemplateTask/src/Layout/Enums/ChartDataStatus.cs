/*
 * Lists chart data states: Loading, OK, Fail and PartialFail.
 */
namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums
{
    public enum ChartDataStatus
    {
        Loading,
        OK,
        Fail,
        PartialFail
    }
}
