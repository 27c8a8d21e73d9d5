namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    /// <summary>
    /// Defines the type of logical operation between two sets of thresholds
    /// </summary>
    public enum LogicBetweenOperatorsEnum : byte
    {
        /// <summary>
        /// A plain byte code. Each name describes how threshold sets A and B combine.
        /// </summary>
        AOnly = 0,
        BOnly = 1,
        BAndA = 2,
        BOrA = 3,
        ANotB = 4,
        BNotA = 5,
        AXorB = 6,
        // Names the server and other parts use.
        None = 7,
        And = 8,
        Or = 9,

    }
}
