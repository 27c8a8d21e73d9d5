/*
 * A row cursor. Position and MoveNext move over Current, GetItemProperties describes the fields,
 * and DataChanged reports changes.
 */
using System;
using System.ComponentModel;

namespace DravoTec.WebForms.Internal {
	public interface IDataProvider {
		PropertyDescriptorCollection GetItemProperties();
		object Current { get; }
		int Position { get; set; }
		bool MoveNext();
		DataProviderFlags Flags { get; }
		int Count { get; }
		event DataChangedEventHandler DataChanged;
	}
	
}
