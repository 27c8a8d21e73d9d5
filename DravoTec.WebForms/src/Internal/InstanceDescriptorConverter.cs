using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Lets the designer write chart objects into code: an object becomes a call to its public
	/// constructor without arguments, and its properties are written after it. In the property
	/// grid the object expands like any other.
	/// </summary>
	public class InstanceDescriptorConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) && value != null)
			{
				ConstructorInfo ctor = value.GetType().GetConstructor(Type.EmptyTypes);
				if (ctor != null)
					return new InstanceDescriptor(ctor, null, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Edits a series index; -1 stands for every series.
	/// </summary>
	public class SeriesIndexConverter : Int32Converter
	{
	}
}
