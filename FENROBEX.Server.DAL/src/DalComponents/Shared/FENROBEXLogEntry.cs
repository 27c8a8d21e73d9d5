/*
 * Plain data holder for one log row read back from the store; Logs.GetLogEntries fills every
 * public field plus AdditionalData, but it never sets Tags.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Logger;
namespace FENROBEX.Server.DAL.DalComponents.Shared
{
    public class FENROBEXLogEntry
    {
        public int LogID;
        public string Message;
        public DateTime Time;
        public string Component;
        public string UserName;
        public LogType Type;
        ICollection<string> _Tags;
        byte[] _AdditionalData;
        public ICollection<string> Tags
        {
            get { return _Tags; }
            set { _Tags = value; }
        }
        public byte[] AdditionalData
        {
            get { return _AdditionalData; }
            set { _AdditionalData = value; }
        }
    }
}
