/*
 * Byte-coded extremum kind, with Max as zero and Min as one.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData.Oscillation
{
    public enum ExtermumEnum : byte
    { 
        Max = 0,
        Min = 1
    }
}
