/*
 * Wraps any IEnumerable as an IDataProvider. GetItemProperties peeks at the first item to describe
 * it, and the next MoveNext replays that result instead of advancing, so the first item is not
 * skipped. An empty sequence yields one unnamed descriptor typed as double. Count is known only
 * for ICollection sources.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders
{
	sealed class EnumerableProvider : IDataProvider
	{
    ICollection        _collection;  
    IEnumerator        _enumerator;  
    bool               _done;
    bool               _first;
    bool               _empty;

    public EnumerableProvider(IEnumerable enumerable)
    {
      _collection   = enumerable as ICollection;
      _enumerator   = enumerable.GetEnumerator();
      _empty        = true;
    }

    PropertyDescriptorCollection IDataProvider.GetItemProperties()
    {
      // _empty stays true until MoveNext advances on its own. Until then, this call fetches the
      // first item and sets _first. Once enumeration has started, _done is forced true and the
      // properties describe the current item.
      if (_empty)
      {
        _first = true;
        _done = _enumerator.MoveNext();
      }
      else
        _done = true;

      if (_done)
        return TypeDescriptor.GetProperties(_enumerator.Current);
      else
      {
        PropertyDescriptor[] props = new PropertyDescriptor[1];
        props[0] = new DravoTec.WebForms.Internal.TypedDescriptor("", typeof(double));
        return new PropertyDescriptorCollection(props);
      }
    }

    object IDataProvider.Current
    {
      get
      {
        return _enumerator.Current;
      }
    }

    int IDataProvider.Position
    {
      set
      {
        if (value == -1)
        {
          // If Reset throws NotSupportedException, the flags are left as they were and enumeration
          // carries on from its current place.
          try
          {
            _enumerator.Reset();
            _first = false;
            _empty = true;
          }
          catch (NotSupportedException)
          {
          }
        }
      }
      get
      {
        return -1;
      }
    }

    bool IDataProvider.MoveNext()
    {
      // For [a, b], after GetItemProperties the first call returns true while staying on a, and
      // the second call advances to b.
      if (_first)
      {
        _first = false;
        return _done;
      }
      else
      {
        _empty = false;
        return _enumerator.MoveNext();
      }
    }

    DravoTec.WebForms.Internal.DataProviderFlags IDataProvider.Flags
    {
      get
      {
        return DravoTec.WebForms.Internal.DataProviderFlags.ColumnNames;
      }
    }

    int IDataProvider.Count
    {
      get
      {
        if (_collection != null)
          return _collection.Count;
        else
          return -1;
      }
    }

    event DataChangedEventHandler IDataProvider.DataChanged
    {
      add {}
      remove {}
    }
  }
}
