/*
 * Window lengths from Zero to Year, numbered in steps of ten so that the numbers rise with the
 * length of the window.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum ComplianceWindowTimeCode : int
    {
        Zero        = 00, // Zero-window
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
        Year = 180,
        /// <summary>
        /// Has no initializer, so it takes 181, one past Year.
        /// </summary>
        Fine
    }
}
