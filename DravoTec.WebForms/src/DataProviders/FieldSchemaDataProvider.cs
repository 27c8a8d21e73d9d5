/*
 * Presents a fixed array of field schemas as an IDataProvider that describes item properties but
 * holds no rows. Only GetItemProperties works, wrapping each schema in a FieldSchemaDescriptor.
 * Every other member throws NotSupportedException, so callers can read the shape of the data but
 * never move through, count or observe it.
 */
using System;
using System.Web.UI.Design;
using System.ComponentModel;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders
{
	internal class FieldSchemaDataProvider : IDataProvider
	{
		IDataSourceFieldSchema[] fields;

		public FieldSchemaDataProvider( IDataSourceFieldSchema[] fields )
		{
			this.fields = fields;
		}

		#region IDataProvider Members

		PropertyDescriptorCollection DravoTec.WebForms.Internal.IDataProvider.GetItemProperties()
		{
			// Descriptors follow the order of the schema array, one per element, so an empty array
			// yields an empty collection.
			int count = this.fields.Length;
			PropertyDescriptor[] descriptors = new PropertyDescriptor[ count ];
			for( int i = 0; i < count; i++ )
				descriptors[ i ] = new FieldSchemaDescriptor( this.fields[ i ] );
			return new PropertyDescriptorCollection( descriptors );
		}

		object DravoTec.WebForms.Internal.IDataProvider.Current
		{
			get
			{
				// There is no current item, because the provider carries schema only.
				throw new System.NotSupportedException();
			}
		}

		int DravoTec.WebForms.Internal.IDataProvider.Position
		{
			get
			{
				throw new System.NotSupportedException();
			}
			set
			{
				throw new System.NotSupportedException();
			}
		}

		bool DravoTec.WebForms.Internal.IDataProvider.MoveNext()
		{
			throw new System.NotSupportedException();
		}

		DataProviderFlags DravoTec.WebForms.Internal.IDataProvider.Flags
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		int DravoTec.WebForms.Internal.IDataProvider.Count
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		event DataChangedEventHandler DravoTec.WebForms.Internal.IDataProvider.DataChanged
		{
			add
			{
				throw new System.NotSupportedException();
			}
			remove
			{
				throw new System.NotSupportedException();
			}
		}

		#endregion
	}
}
