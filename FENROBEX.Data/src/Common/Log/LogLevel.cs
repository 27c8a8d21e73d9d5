/*
 * Log level names as byte values in declaration order; numeric order is not severity order, since
 * Fatal = 7 comes after Debug2 = 6.
 */
using System;

namespace FENROBEX.Data.Common.Log
{
    public enum LogLevel : byte
    {
        Exception,
        Error,
        Warning,
        Info,
        Debug,
        Debug1,
        Debug2,
        Fatal,
        Trace,
        TraceDebug,
        Important,
        TraceVerbose,
        // Names the server and other parts use.
        System,
        Unknown,
        Fine,
        LOG_LEVEL_DEBUG,
        LOG_LEVEL_INFORMATION
    }
}
