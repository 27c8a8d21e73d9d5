/*
 * An exception that wraps a failure with its message and inner exception and carries three
 * settable flags for code that catches it to read; each flag is false until assigned.
 */
using System;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{

    public class JobExecutionException : System.Exception
    {
        #region Members
        private bool _RefireImmediately;
        private bool _DeleteThisTrigger;
        private bool _DeleteAllTriggersForJob;
        #endregion

        #region Constructors
        /// <summary>
        /// This is the only constructor and it takes no flag values, so any flag needed must be set
        /// through its property after the exception is created.
        /// </summary>
        public JobExecutionException(string Message, System.Exception InnerException)
            : base(Message, InnerException)
        {
        }
        #endregion

        #region Properties
        public bool RefireImmediately
        {
            get { return _RefireImmediately; }
            set { _RefireImmediately = value; }
        }

        public bool DeleteThisTrigger
        {
            get { return _DeleteThisTrigger; }
            set { _DeleteThisTrigger = value; }
        }

        public bool DeleteAllTriggersForJob
        {
            get { return _DeleteAllTriggersForJob; }
            set { _DeleteAllTriggersForJob = value; }
        }
        #endregion
    }
}
