/*
 * Serves the rows of a DataTable through IDataProvider by enumerating Rows lazily and tracking a
 * zero-based position that is -1 before the first MoveNext. Assigning the table moves the three
 * change subscriptions from the old table to the new one and drops the enumerator. Setting
 * Position below zero also drops it, so the next access starts again from the first row.
 * RowDeleted, ColumnChanged and RowChanged on the table all raise the same DataChanged event with
 * empty arguments. Item properties come from the table's columns, and each one reads a DataRow by
 * index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders
{
  /// <summary>
  /// A DataProvider that is bound to a DataTable.
  /// </summary>
  public sealed class DataTableProvider : IDataProvider
  {
    DataTable                   _dataTable;  
    int                         _position;   
    IEnumerator                 _enumerator;
    DataRowChangeEventHandler   _deletedHandler;
    DataColumnChangeEventHandler _changedHandler;
    DataRowChangeEventHandler   _insertedHandler;
    DataChangedEventHandler     _dataChanged;

    /// <summary>
    /// Creates a new DataTableProvider.
    /// </summary>
    public DataTableProvider()
    {
      // The handlers are kept in fields so AttachEvents can unsubscribe the same delegate
      // instances it subscribed.
      _deletedHandler = new DataRowChangeEventHandler(this.Deleted);
      _changedHandler = new DataColumnChangeEventHandler(this.Changed);
      _insertedHandler = new DataRowChangeEventHandler(this.Inserted);
      _position = -1;
    }

    /// <summary>
    /// Creates a DataTableProvider.
    /// </summary>
    /// <param name="dt">A valid DataTable instance.</param>
    public DataTableProvider(DataTable dt) : this()
    {
      DataTable = dt;
    }

    private void Deleted(object sender, DataRowChangeEventArgs e)
    {
      OnChanged(new DataChangedEventArgs());
    }

    private void Changed(object sender, DataColumnChangeEventArgs e)
    {
      OnChanged(new DataChangedEventArgs());
    }

    private void Inserted(object sender, DataRowChangeEventArgs e)
    {
      OnChanged(new DataChangedEventArgs());
    }

    private void AttachEvents(DataTable table)
    {
      // This runs before the setter assigns _dataTable, so _dataTable still refers to the old
      // table here and its handlers get removed. Swapping that order in the setter would leave the
      // old table raising events.
      if (_dataTable != null)
      {
        _dataTable.RowDeleted -= _deletedHandler;
        _dataTable.ColumnChanged -= _changedHandler;
        _dataTable.RowChanged -= _insertedHandler;
      }
      if (table != null)
      {
        table.RowDeleted += _deletedHandler;
        table.ColumnChanged += _changedHandler;
        table.RowChanged += _insertedHandler;
      }
   }

    /// <summary>
    /// Gets or sets the DataTable.
    /// </summary>
    public DataTable DataTable
    {
      set
      {
        AttachEvents(value);
        _dataTable = value;
        // A new table cannot use an enumerator over the old one, so the enumerator is cleared and
        // the position goes back to -1.
        InvalidateEnumerator();
      }
      get
      {
        return _dataTable;
      }
    }

    object IDataProvider.Current
    {
      get
      {
        // For an empty table the Enumerator getter yields null, so Current is null.
        if (Enumerator != null)
          return Enumerator.Current;
        else
          return null;
      }
    }

    PropertyDescriptorCollection IDataProvider.GetItemProperties()
    {
      DataColumnCollection columns = _dataTable.Columns;   
      int count = columns.Count;
      PropertyDescriptor[] properties = new PropertyDescriptor[count];
      for (int i = 0; i < count; i++)
        properties[i] = new DataTableColumnDescriptor(columns[i], i);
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
        // Any negative value rewinds: the enumerator is rebuilt on its next use, and
        // InvalidateEnumerator stores -1 whatever negative value was set.
        if (_position < 0)
          InvalidateEnumerator();
      }
    }

    int IDataProvider.Count
    {
      get
      {
        return _dataTable.Rows.Count;
      }
    }

    bool IDataProvider.MoveNext()
    {
      // An empty table has no enumerator, so this reports false without moving the position. With
      // two rows, successive calls give position 0 and true, then 1 and true, then 2 and false.
      if (Enumerator == null)
        return false;
      else
      {
        ++_position;
        return Enumerator.MoveNext();
      }
    }

    DataProviderFlags IDataProvider.Flags
    {
      get
      {
        return DataProviderFlags.ColumnNames | DataProviderFlags.ChangedEvent;
      }
    }

    event DataChangedEventHandler IDataProvider.DataChanged
    {
      add
      {
        _dataChanged += value;
      }
      remove 
      {
        _dataChanged -= value;
      }
    }

    private event DataChangedEventHandler DataChanged
    {
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      add
      {
        _dataChanged += value;
      }

      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      remove
      {
        _dataChanged -= value;
      }
    }

    private void OnChanged(DataChangedEventArgs e)
    {
      if (_dataChanged != null)
        _dataChanged(this, e);
    }

    private IEnumerator Enumerator
    {
      set
      {
        _enumerator = value;
      }
      get
      {
        // The enumerator is built only on first use and only when rows exist. An empty table
        // therefore keeps it null, and rows added later are picked up on the next access.
        if ((null == _enumerator) && (_dataTable.Rows.Count > 0))
        {
          _enumerator = _dataTable.Rows.GetEnumerator(); 
        }
        return _enumerator;
      }
    }

    private void InvalidateEnumerator()
    {
      Enumerator = null;
      _position = -1;
    }
  }
}
