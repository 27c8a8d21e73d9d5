using System;
using System.Diagnostics;
using System.Security.Permissions;
using System.Security;

namespace FENROBEX.PQDif
{
	/// <summary>
	/// Exception of PQDIF engine class.
	/// </summary>
    [Serializable]
    public class PQDIFException : Exception
	{
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PQDIFException(string msg)
            : base(msg)
		{
			// Tracing happens at construction, so the message is written even if the exception is
			// never thrown or is caught silently.
			WriteToTrace(msg);
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        public PQDIFException(string msg, Exception CauseException)
            : base(msg, CauseException)
        {
            // The cause exception is not traced, only this message.
            WriteToTrace(msg);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Return string message.
        /// </summary>
		public override string ToString()
		{
			return base.ToString();
		}

        #endregion

        #region Private Methods

        /// <summary>
        /// Write message to trace listener.
        /// </summary>
        /// <param name="msg"></param>
        private void WriteToTrace(string msg)
        {
            Trace.WriteLine(msg);
        }

        #endregion
    }
}
