/*
 * Read-only property descriptors: the abstract base reports no component type, refuses reset and
 * serialization, and ignores SetValue, while TypedDescriptor adds a caller-chosen property type
 * and returns the component itself as the value.
 */
using System;
using System.ComponentModel;

using Internal=DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal
{
    public abstract class BasicDescriptor : PropertyDescriptor
	{
		protected BasicDescriptor(string sName)
		: base(sName, null)
		{}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override Type ComponentType
		{
			get { return null; }
		}

		public override bool IsReadOnly
		{
			get {return true;}
		}

		public override void ResetValue(object component)
		{}

		public override void SetValue(object component, object value)
		{}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}

	public class TypedDescriptor : BasicDescriptor
	{
		public TypedDescriptor(string sName, Type type)
		:base(sName)
		{
			propertyType = type;
		}

		public override Type PropertyType
		{
			get { return propertyType; }
		}

		public override object GetValue(object component)
		{
			// No member is read; whatever object is passed in, including null, comes back
			// unchanged as the property's value.
			return component;
		}
		
		protected Type propertyType;
	}

}
