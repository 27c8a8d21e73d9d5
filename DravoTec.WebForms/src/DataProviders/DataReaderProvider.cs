/*
 * Adapts a forward-only data reader to IDataProvider, with each MoveNext advancing the reader
 * through Read. Current returns the reader itself, so the column descriptors built from its schema
 * table read values from whatever row the reader is on. Count and Position always report -1, and
 * the change event ignores subscribers.
 */
using System;
using System.ComponentModel;
using System.Data;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders
{
  /// <summary>
  /// A provider for a DataReader data.
  /// </summary>
  public sealed class DataReaderProvider : IDataProvider
  {
    IDataReader       _dataReader;  
    int               _position;   

    /// <summary>
    /// Creates a DataReaderProvider.
    /// </summary>
    public DataReaderProvider()
    {
      _position = -1;
    }

    /// <summary>
    /// Creates a DataReaderProvider.
    /// </summary>
    /// <param name="dataReader">An IDataReader.</param>
    public DataReaderProvider(IDataReader dataReader)
    {
      _dataReader = dataReader;
    }

    /// <summary>
    /// Gets or sets a valid IDataReader.
    /// </summary>
    public IDataReader DataReader
    {
      get
      {
        return _dataReader;
      }
      set
      {
        _dataReader = value;
      }
    }

    object IDataProvider.Current
    {
      get
      {
        // Returning the reader rather than a row works because DataReaderColumnDescriptor casts
        // the component back to IDataReader and reads its current row.
        return _dataReader;
      }
    }

    PropertyDescriptorCollection IDataProvider.GetItemProperties()
    {
      int index = 0;
      // The schema table has one row per result column, in ordinal order, so the loop counter
      // doubles as the ordinal each descriptor reads with.
      DataTable schemaTable = _dataReader.GetSchemaTable();
      PropertyDescriptor[] properties = new PropertyDescriptor[schemaTable.Rows.Count];
      foreach (DataRow dataRow in schemaTable.Rows)
      {
        properties[index] = new DataReaderColumnDescriptor((string) dataRow["ColumnName"], index, (Type) dataRow["DataType"]);
        index++;
      }
      return new PropertyDescriptorCollection(properties);
    }

    int IDataProvider.Position
    {
      get
      {
        return -1;
      }
      set
      {
      }
    }

    int IDataProvider.Count
    {
      get
      {
        return -1;
      }
    }

    bool IDataProvider.MoveNext()
    {
      ++_position;
      // Read returns false once the rows are used up, which ends the enumeration.
      return _dataReader.Read();
    }

    DataProviderFlags IDataProvider.Flags
    {
      get
      {
        return DataProviderFlags.ColumnNames;
      }
    }

    event DataChangedEventHandler IDataProvider.DataChanged
    {
      add { }
      remove { }
    }
  }
}
