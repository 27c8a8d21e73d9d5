/*
 * Describes one DataTable column as a property: GetValue casts the component to a DataRow and
 * reads the cell by the stored column index, and PropertyType reports the column's data type.
 */
using System;
using DravoTec.WebForms.Internal;
using System.Data;

namespace DravoTec.WebForms.DataProviders
{
	sealed class DataTableColumnDescriptor : BasicDescriptor
	{
    DataColumn _column; 
    int _index;         

    public DataTableColumnDescriptor(DataColumn column, int index) : base(column.ColumnName)
    {
      _column = column;
      _index = index;
    }

    public override object GetValue(object component)
    {
      DataRow dataRow = (DataRow) component;
      return dataRow[_index];
    }

    public override Type PropertyType
    {
      get
      {
        return _column.DataType;
      }
    }
	}
}
