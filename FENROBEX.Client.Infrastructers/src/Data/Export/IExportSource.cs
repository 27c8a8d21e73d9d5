using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Export
{
    /// <summary>
    /// Object model for columns and rows
    /// </summary>
    public interface IExportSource : IEnumerable<IEnumerable<string>>
    {
        /// <summary>
        /// Get  columns
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetColumns();
    }
}
