/*
 * Lists the four states a gateway can be in; no transitions or ordering between them are defined
 * here.
 */
using System.Collections.Concurrent;
using System.Timers;
using System.AddIn;

using FENROBEX.Data;
using FENROBEX.Logging;
using FENROBEX.Modbus;
using FENROBEX.Modbus.Models;
using FENROBEX.Translator;

namespace FENROBEX.FastModbusGateway
{
    public enum GatewayState
    {
        Running,
        Suspended,
        Closed,
        Error
    }
}
