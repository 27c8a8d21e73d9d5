/*
 * Declares the log store contract: inserting an entry with tags given either as LogTag values or
 * as plain strings, deleting entries by optional time range and level, and reading entries or tag
 * strings within a time window.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common;
using FENROBEX.Logger;
using FENROBEX.Server.DAL.DalComponents.Shared;

namespace FENROBEX.Server.DAL.DalComponents.Interfaces
{
    public interface ILogs
    {
        void InsertLog(string UserName, string Message, DateTime Time, string Component, LogType Type, ICollection<LogTag> Tags);
        void InsertLog(string UserName, string Message, DateTime Time, string Component, LogType Type, ICollection<string> Tags);
        void DeleteLogs(DateTime? StartTime, DateTime? EndTime, LogType? Type);
        List<FENROBEXLogEntry> GetLogEntries(List<string> physicalNames, DateTime? start, DateTime? end, int? maxResults, LogType minimumSeverity, List<string> keywords);
        List<string> GetLogTags(DateTime? start, DateTime? end);
    }
}
