/*
 * Wraps one field schema as a property descriptor named after the schema and typed by its
 * DataType. Reading a value always throws NotSupportedException.
 */
using System;
using System.Web.UI.Design;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders
{
	internal sealed class FieldSchemaDescriptor : BasicDescriptor
	{
		IDataSourceFieldSchema schema;

		public FieldSchemaDescriptor( IDataSourceFieldSchema schema )
			: base( schema.Name )
		{
			this.schema = schema;
		}

		public override Type PropertyType
		{
			get
			{
				return this.schema.DataType;
			}
		}

		#region PropertyDescriptor Members

		public override object GetValue( object component )
		{
			throw new System.NotSupportedException();
		}
		#endregion
	}
}
