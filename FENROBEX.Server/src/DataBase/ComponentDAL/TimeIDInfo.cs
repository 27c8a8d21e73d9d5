/*
 * Carries either a time ID with whether it already existed, or a start time with an index.
 * Whatever the chosen constructor doesn't set stays 0, and the second constructor sets WasExist to
 * false.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public class TimeIDInfo
    {
        public TimeIDInfo(int timeID, bool wasExist)
        {
            TimeID = timeID;
            WasExist = wasExist;
        }
        public TimeIDInfo(long startTime, int index)
        {
            StartTime = startTime;
            Index = index;
            WasExist = false;
        }
        public int TimeID { get; set; }
        public long StartTime { get; private set; }
        public int Index { get; private set; }
        public bool WasExist { get; set; }
    }
}
