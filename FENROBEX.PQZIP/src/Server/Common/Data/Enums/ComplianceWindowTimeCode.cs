/*
 * Window-length codes in steps of ten, from Zero (0) to Year (180). Longer spans get larger codes,
 * so codes sort by duration. A code is not itself a length: Second is 70.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum ComplianceWindowTimeCode
    {
        Zero = 0,
        MicroSecond = 10,
        MilliSecond = 20,
        MilliSecond10 = 30,
        MilliSecond20 = 40,
        MilliSecond100 = 50,
        MilliSecond200 = 60,
        Second = 70,
        Second3 = 80,
        Second10 = 90,
        Second20 = 100,
        Minute = 110,
        Minute3 = 120,
        Minute10 = 130,
        Hour = 140,
        Hour2 = 150,
        Day = 160,
        Week = 170,
        Year = 180
    }
}
