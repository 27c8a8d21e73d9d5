/*
 * Carries a requested type and the main assembly to a create-object handler, which may return an
 * instance through the settable Object property. TypeHelper.CreateSerializedObject uses that
 * instance when it is non-null and otherwise builds its own.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;


namespace DravoTec.Designer.Internal
{
	public class CreateSerializedObjectEventArgs : EventArgs 
	{
		System.Type serializedType;
		System.Reflection.Assembly mainAssembly;
		object data;

		public CreateSerializedObjectEventArgs(Type type, System.Reflection.Assembly mainAssembly)
		{
			this.serializedType = type;
			this.mainAssembly = mainAssembly;
		}
		public Type Type 
		{
			get { return this.serializedType; }
		}

		public System.Reflection.Assembly MainAssembly 
		{
			get { return this.mainAssembly; }
		}

		public object Object 
		{ 
			get { return data; }
			set { data = value; }
		}
	}
}
