/*
 * One chart sample: a float value, its data status and an optional UTC timestamp. Status defaults
 * to OK and the timestamp to null when they are omitted.
 */
using System;
using FENROBEX.Data.Common.Values;
using TelroLor;

namespace FENROBEX.CommonUI.Data
{
    public struct Point
    {
        public float Y;
        public DataValueStatus Status;
        public Nullable<PQZDateTime> UtcTimeStamp;


        public Point(float y, DataValueStatus status = DataValueStatus.OK, PQZDateTime? timeStamp = null)
        {
            Y = y;
            Status = status;
            UtcTimeStamp = timeStamp;
        }

        public override string ToString()
        {
            // The timestamp is not shown, and no space comes before "Status:", giving for example
            // "Y 1.5Status:OK".
            return "Y " + Y + "Status:" + Status;
        }
    }
}
