/*
 * Maps a PQEvent's deviation to a row index for a banded chart. GetSwellRowIndex uses rows 0–1,
 * with the highest band at row 0, and GetDipSwellRowIndex uses rows 0–4, with the lowest band at
 * row 4. Each method returns -1 for an event that is not a PQEvent or a deviation outside its
 * bands.
 */
using FENROBEX.Data.Events;

namespace FENROBEX.CommonUI.Data.Investigation.Utils
{
    public static class UnipedeChartUtils
    {
        public static int GetSwellRowIndex(EventDataSource eventDataSource)
        {
            var pqEvent = eventDataSource.Event as PQEvent;
            if (pqEvent == null)
            {
                return -1;
            }

            // Example: a deviation of 115 gives row 1, exactly 120 gives row 0, and anything below
            // 110 gives -1.
            if (pqEvent.Deviation >= 110 && pqEvent.Deviation < 120)
            {
                return 1;
            }

            if (pqEvent.Deviation >= 120)
            {
                return 0;
            }

            return -1;
        }

        public static int GetDipSwellRowIndex(EventDataSource eventDataSource)
        {
            var pqEvent = eventDataSource.Event as PQEvent;
            if (pqEvent == null)
            {
                return -1;
            }

            // The checks run from the lowest band up, so each one needs only an upper bound.
            // Example: 55 fails the tests for 5 and 40 and passes the test for 70, giving row 2;
            // 90 or more gives -1.
            if (pqEvent.Deviation < 5)
            {
                return 4;
            }

            if (pqEvent.Deviation < 40)
            {
                return 3;
            }

            if (pqEvent.Deviation < 70)
            {
                return 2;
            }

            if (pqEvent.Deviation < 80)
            {
                return 1;
            }

            if (pqEvent.Deviation < 90)
            {
                return 0;
            }

            return -1;
        }
    }
}
