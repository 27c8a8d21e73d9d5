/*
 * Reader exception that stores the long drift value given when it is thrown.
 */
namespace FENROBEX.PQZIP.Exceptions
{
    public class TimeOffsetDriftTooBigException : PQZIPStreamReaderException
    {
        long Drift;

        public TimeOffsetDriftTooBigException(long Drift)
            : base()
        {
            this.Drift = Drift;
        }
    }
}
