/*
 * Byte code for the standard that a compliance result is checked against; IDs 4 to 11 carry no
 * name.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeComplianceStandard : byte
    {
        UserConfiguration = 0,
        EN50160 = 1,
        NVE = 2,
        EN50160_ASYNC = 3,
        ID4 = 4,
        ID5 = 5,
        ID6 = 6,
        ID7 = 7,
        ID8 = 8,
        ID9 = 9,
        ID10 = 10,
        ID11 = 11,

        /// <summary>
        /// Ignore is set apart from the numbered standards at 255.
        /// </summary>
        Ignore = byte.MaxValue,
    }
}
