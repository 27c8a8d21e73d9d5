/*
 * Names log categories as a byte-backed enum, with members numbered zero to three in order.
 */
using System;

namespace FENROBEX.Logging.Enum
{
    public enum LogTypeEnum : byte
    {
        General,
        Diagnostic,
        Perf,
        Error
    }
}
