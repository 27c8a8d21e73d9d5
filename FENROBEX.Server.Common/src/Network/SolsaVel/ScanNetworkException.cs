/*
 * Defines an exception that is constructed from a message and the exception it wraps.
 */
using System;

namespace FENROBEX.Server.Common.Network.SolsaVel {
    public class ScanNetworkException : Exception {
        #region Constructor
        /// <summary>
        /// Passes both arguments unchanged to the base Exception constructor.
        /// </summary>
        public ScanNetworkException(string message, Exception innerException)
            : base(message, innerException) {
        }
        #endregion
    }
}
