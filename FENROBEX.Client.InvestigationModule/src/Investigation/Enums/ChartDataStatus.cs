/*
 * States of chart data loading, with PartialFail kept distinct from Fail.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum ChartDataStatus {
        Loading,
        OK,
        Fail,
        PartialFail
    }
}
