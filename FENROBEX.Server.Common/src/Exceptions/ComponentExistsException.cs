#region Using Statements
using System;
#endregion

namespace FENROBEX.Server.Common.Exceptions {
    /// <summary>
    /// Exception that represents instances when a Component to be created
    /// already exists
    /// </summary>
    public class ComponentExistsException : ComponentException {
        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ComponentExistsException() {

        }
        /// <summary>
        /// Constructor which takes an error message
        /// </summary>
        /// <param name="msg">Error Message</param>
        public ComponentExistsException(string msg) : base(msg) {

        }
        /// <summary>
        /// Constructor which takes an error message and inner exception
        /// </summary>
        /// <param name="msg">Error Message</param>
        /// <param name="innerException">Inner Exception</param>
        public ComponentExistsException(string msg, System.Exception innerException) : base(msg, innerException) {

        }
        #endregion
    }
}
