/*
 * Exposes one data reader column as a property descriptor that reads its value by a fixed ordinal
 * from the reader's current row.
 */
using System;
using DravoTec.WebForms.Internal;
using System.Data;

namespace DravoTec.WebForms.DataProviders
{
	sealed class DataReaderColumnDescriptor : TypedDescriptor
	{
    int _index;

    public DataReaderColumnDescriptor(string name, int index, Type type) : base(name, type)
    {
      _index = index;
    }

    public override object GetValue(object component)
    {
      IDataReader dataReader = (IDataReader) component;
      return dataReader.GetValue(_index);
    }
  }
}
