using System;
using System.Collections.Generic;

namespace FENROBEX.Data.FileProcess
{
    /// <summary>
    /// Represents the status of a file read record operation's result.
    /// </summary>
    public class ReadRecordStatus
    {
        /// <summary>
        /// Overall outcome code of the read; messages below give the details.
        /// </summary>
        public RecordCode Status { get; set; }

        /// <summary>
        /// If file is corrupted    
        /// </summary>
        public List<String> ErrorMsgs { get; private set; }


        public ReadRecordStatus()
        {
            // The list is created once here and its setter is private, so it is never null.
            ErrorMsgs = new List<String>();
          
        }

        public void AddMessage(String msg)
        {
            this.ErrorMsgs.Add(msg);
        }

    }
}
