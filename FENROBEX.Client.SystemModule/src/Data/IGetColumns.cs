/*
 * Supplies column field names; LogChangeColumnsBehavior returns the visible ones in display order.
 */
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Data
{
    public interface IGetColumns
    {
        IEnumerable<string> GetColumns(); 
    }
}
