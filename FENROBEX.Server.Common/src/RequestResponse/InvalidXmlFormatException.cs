using System;

namespace FENROBEX.Server.Common.RequestResponse
{
	/// <summary>
	/// Exception indicating an invalid XML format.
	/// </summary>
	public class InvalidXmlFormatException : Exception
	{
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public InvalidXmlFormatException()
		{
		}

		/// <summary>
		/// Creates exception with inner exception.
		/// </summary>
		/// <param name="prmInnerException">inner exception</param>
		public InvalidXmlFormatException(Exception prmInnerException)
			: base("InvalidXmlFormat", prmInnerException)
		{
		}

		/// <summary>
		/// Creates exception with message.
		/// </summary>
		/// <param name="prmMessage">message text</param>
		public InvalidXmlFormatException(string prmMessage)
			: base(prmMessage)
		{
		}

		/// <summary>
		/// Creates exception with message and inner exception.
		/// </summary>
		/// <param name="prmMessage">message text</param>
		/// <param name="prmInnerException">inner exception</param>
		public InvalidXmlFormatException(string prmMessage, Exception prmInnerException)
			: base(prmMessage, prmInnerException)
		{
		}
	} // end class InvalidXmlFormatException
} // end namespace
