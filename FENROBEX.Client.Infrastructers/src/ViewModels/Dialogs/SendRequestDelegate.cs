/*
 * Delegates for sending a request with cancellation: one reports per-item status keyed by item
 * code, and a final callback receives the overall status plus one status per item.
 */
using FENROBEX.Data.Common;
using System.Collections.Generic;
using System.Threading;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public delegate void FinalCallback(PQZStatus commonStatus, IEnumerable<System.Tuple<string, PQZStatus>> statuses);
    public delegate void ItemStatusUpdateCallback(string itemCode, PQZStatus status);

    public delegate void SendRequestDelegate(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, CancellationToken cancelToken);

}
