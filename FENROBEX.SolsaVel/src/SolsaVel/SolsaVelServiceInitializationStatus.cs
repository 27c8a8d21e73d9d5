/*
 * Four service start states: automatic or manual, each started or stopped.
 */
using System.Timers;
using FENROBEX.Logger;

namespace FENROBEX.SolsaVel
{
    public enum SolsaVelServiceInitializationStatus
    {
        Auto_Start = 0,
        Auto_Stopped,
        Manual_Start,
        Manual_Stopped
    }
}
