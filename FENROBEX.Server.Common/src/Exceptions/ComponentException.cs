/*
 * An Exception subclass with the standard constructors: no arguments, a message, or a message with
 * an inner exception.
 */
using System;

namespace FENROBEX.Server.Common.Exceptions
{
	public class ComponentException : Exception
	{
		public ComponentException()
		{
		}

		public ComponentException(string msg)
			: base(msg)
		{
		}

		public ComponentException(string msg, Exception innerException)
			: base(msg, innerException)
		{
		}
	}
}
