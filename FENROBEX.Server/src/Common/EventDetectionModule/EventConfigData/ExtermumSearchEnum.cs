/*
 * Byte-coded extremum direction; SearchMax is zero and SearchMin is one.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData
{
    public enum ExtermumSearchEnum : byte
    {
        SearchMax = 0,
        SearchMin = 1
    }
}
