using System;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// The MeasurementParameters.FetchDataMethodFlag values the SQL Server DAL builds its filters
    /// from, as bits: 2 fetched from history, 4 calculated by the server, and all three together (7)
    /// the none-and-delete state. OnInterval also stands for the "1" of the Resolution_N columns.
    /// </summary>
    [Flags]
    public enum FetchParameterDataMethod
    {
        None = 0,
        OnInterval = 1,
        Historical = 2,
        DeleteOnInserted = 4
    }
}
