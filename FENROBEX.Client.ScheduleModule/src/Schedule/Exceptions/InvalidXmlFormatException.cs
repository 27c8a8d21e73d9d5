namespace FENROBEX.Client.Schedule.Exceptions
{
    using System;

    /// <summary>
    /// The exception that is thrown when data is not correct
    /// </summary>
    internal class InvalidXmlFormatException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the InvalidXmlFormatException class
        /// </summary>
        public InvalidXmlFormatException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the InvalidXmlFormatException class with inner exception
        /// </summary>
        /// <param name="prmInnerException">Exception details</param>
        public InvalidXmlFormatException(Exception prmInnerException)
            : base("InvalidXmlFormat", prmInnerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InvalidXmlFormatException class with message
        /// </summary>
        /// <param name="prmMessage">Details about why exception is thrown</param>
        public InvalidXmlFormatException(string prmMessage)
            : base(prmMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InvalidXmlFormatException class with message and inner exception
        /// </summary>
        /// <param name="prmMessage">Details about why exception is thrown</param>
        /// <param name="prmInnerException">Exception details</param>
        public InvalidXmlFormatException(string prmMessage, Exception prmInnerException)
            : base(prmMessage, prmInnerException)
        {
        }
    }
}
