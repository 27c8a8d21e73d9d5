/*
 * Serves the rows of a DataView through IDataProvider by walking the view's enumerator, so the
 * items are DataRowView objects in the view's sort and filter order. Assigning the view creates
 * the enumerator and sets the position to 0. Setting Position to 0 afterwards resets the
 * enumerator to before the first row. Count is the view's row count, item properties come from the
 * underlying table's columns, and change subscriptions are ignored.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders
{
  /// <summary>
  /// A DataProvider that is bound to a DataView.
  /// </summary>
  public sealed class DataViewProvider : IDataProvider
  {
    DataView           _dataView;  
    int                _position;  
    IEnumerator        _enumerator;

    /// <summary>
    /// Creates a new DataViewProvider.
    /// </summary>
    public DataViewProvider()
    {
    }

    /// <summary>
    /// Creates a new DataViewProvider.
    /// </summary>
    /// <param name="dv">The DataView object.</param>
    public DataViewProvider(DataView dv)
    {
      DataView = dv;
    }

    /// <summary>
    /// Gets or sets the target DataView.
    /// </summary>
    public DataView DataView
    {
      set
      {
        _dataView = value;
        _position = 0;
        // The position starts at 0 here rather than -1. MoveNext leaves _position unchanged, so
        // Position stays at whatever value was last set.
        _enumerator = _dataView.GetEnumerator();
      }
      get
      {
        return _dataView;
      }
    }

    object IDataProvider.Current
    {
      get
      {
        return _enumerator.Current;
      }
    }

    PropertyDescriptorCollection IDataProvider.GetItemProperties()
    {
      // Columns come from the view's table, so the indexes line up with DataRowView's column
      // indexer.
      DataColumnCollection columns = _dataView.Table.Columns;   
      int count = columns.Count;
      PropertyDescriptor[] properties = new PropertyDescriptor[count];
      for (int i = 0; i < count; i++)
        properties[i] = new DataViewColumnDescriptor(columns[i], i);
      return new PropertyDescriptorCollection(properties);
    }

    int IDataProvider.Position
    {
      get
      {
        return _position;
      }
      set
      {
        _position = value;
        if (_position == 0)
          _enumerator.Reset();
      }
    }

    int IDataProvider.Count
    {
      get
      {
        return _dataView.Count;
      }
    }

    bool IDataProvider.MoveNext()
    {
      return _enumerator.MoveNext();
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
      add
      {
      }
      remove
      {
      }
    }
  }
}
