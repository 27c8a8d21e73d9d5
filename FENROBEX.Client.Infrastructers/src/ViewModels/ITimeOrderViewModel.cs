/*
 * Contract exposing settable start and end times as PQZDateTime values.
 */
using TelroLor;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public interface ITimeOrderViewModel
    {
        PQZDateTime StartTimePQZ { get; set; }
        PQZDateTime EndTimePQZ { get; set; }
    }
}
