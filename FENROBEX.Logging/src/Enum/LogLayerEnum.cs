/*
 * Names layer categories as a byte-backed enum, with members numbered zero to three in order.
 */
using System;

namespace FENROBEX.Logging.Enum
{
    public enum LogLayerEnum : byte
    {
        Client,
        Local,
        Service,
        CopyFilesOnStartup
    }
}
