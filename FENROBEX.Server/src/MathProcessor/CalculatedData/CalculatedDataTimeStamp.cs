/*
 * Holds the start time, end time and cycle count of one calculated block as plain settable values.
 * Both times are stored as given, in whatever unit the caller uses, and nothing checks that the
 * end follows the start or relates the count to the times.
 */
namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public class CalculatedDataTimeStamp
    {
        #region private Memebr
        //Internal Properties
        private long _startTime;
        private long _endTime;
        private uint _numberOfCycles;
        #endregion

        #region public

        public CalculatedDataTimeStamp(long startTime, long endTime, uint numberOfCycles)
        {
            _startTime = startTime;
            _endTime = endTime;
            _numberOfCycles = numberOfCycles;
        }


        public long StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public long EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        public uint NumberOfCycles
        {
            get { return _numberOfCycles; }
            set { _numberOfCycles = value; }
        }

        #endregion



    }

}
