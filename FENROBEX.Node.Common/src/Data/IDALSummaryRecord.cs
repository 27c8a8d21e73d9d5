/*
 * Declares one generic method that takes a list of any element type.
 */
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data
{
    public interface IDALSummaryRecord
    {
        void SetSummaryValues<T>(List<T> Data);
    }
}
