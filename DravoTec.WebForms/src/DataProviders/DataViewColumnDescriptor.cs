/*
 * Describes one column of a DataView's underlying table as a property: GetValue reads the cell by
 * the stored index from a DataRowView, and PropertyType reports the column's data type.
 */
using System;
using DravoTec.WebForms.Internal;
using System.Data;

namespace DravoTec.WebForms.DataProviders
{
	sealed class DataViewColumnDescriptor : BasicDescriptor
	{
    DataColumn _column; 
    int _index;         

    public DataViewColumnDescriptor(DataColumn column, int index) : base(column.ColumnName)
    {
      _column = column;
      _index = index;
    }

    public override object GetValue(object component)
    {
      DataRowView dataRow = (DataRowView) component;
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
