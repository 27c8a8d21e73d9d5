/*
 * Exception that carries an FTPErrorEnum code in the public ErrorStatus field, builds its message
 * from the code's name (e.g. "FTP Client Exception: TimeOut"), and keeps the underlying failure as
 * InnerException.
 */
using System;

namespace FENROBEX.FTP.Common
{
    /// <summary>
    /// Exception thrown by <see cref="T:FENROBEX.FTP.SFTPClient"/>.
    /// </summary>
    public class FTPClientException : Exception
    {
        #region Methods

        public FTPClientException(FTPErrorEnum Status, Exception InnerException) :
            base("FTP Client Exception: " + Status.ToString(), InnerException)
        {
            this.ErrorStatus = Status;
        }
        #endregion Methods

        #region Properties

        public FTPErrorEnum ErrorStatus;

        #endregion Properties
    }
}
