/*
 * Makes every row this DataTable creates an ExtendedDataRow: GetRowType reports that type, and
 * NewRowFromBuilder constructs it from the builder.
 */
using System;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class DynamicDataTable : System.Data.DataTable
    {
        protected override Type GetRowType()
        {
            return typeof(ExtendedDataRow);
        }
        protected override System.Data.DataRow NewRowFromBuilder(System.Data.DataRowBuilder builder)
        {
            return new ExtendedDataRow(builder);
        }
    }
}
