/*
 * Carries a type and an assembly to an event handler and lets the handler return a created object
 * through the settable Object property, while Type and MainAssembly stay fixed from construction.
 */
using System;
using System.Reflection;

namespace DravoTec.WebForms.Internal
{
	public class CreateSerializedObjectEventArgs : System.EventArgs
	{
		private System.Type type;
		private System.Reflection.Assembly mainAssembly;
		private object obj;

		public CreateSerializedObjectEventArgs (Type type, Assembly mainAssembly)
			{
				this.type = type;
				this.mainAssembly = mainAssembly;
			}

		public Type Type
			{
			get
				{
				return type;
				}
			}

		public Assembly MainAssembly
			{
			get
				{
				return mainAssembly;
				}
			}

		public object Object
			{
			get
				{
				return obj;
				}
			set
				{
				obj = value;
				}
			}
		}
	}
