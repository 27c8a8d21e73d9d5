/*
 * Describes the time axis of chart data and turns a point index into a local time. When
 * IsSyncWithData is set, it steps from the data's own start by Step; otherwise it spreads the
 * index over a local range the caller supplies. Start and end are stored in UTC and converted to
 * local time on every read.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings;
using TelroLor;
using System;

namespace FENROBEX.CommonUI.Data
{
    public class TimeSyncObject : ICloneable
    {
        public bool IsSyncWithData { get; set; }

        public double NumberOfPoints { get; set; }
        public PQZDateTime StartTimeOfData { get; set; }
        public PQZDateTime LocalStartTimeOfData { get { return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(StartTimeOfData); } }

        public PQZDateTime EndTimeOfData { get; set; }
        public PQZDateTime LocalEndTimeOfData { get { return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(EndTimeOfData); } }

        public PQZTimeSpan Step { get; set; }

        public PQZDateTime MapPointIndexToLocalPQZDateTime(PQZDateTime localStartTime, PQZDateTime localEndTime, double range, double index)
        {
            PQZDateTime dateTimePoint;
            // The synced path ignores localStartTime, localEndTime and range, so only index and
            // Step decide the result.
            if (IsSyncWithData)
            {
                dateTimePoint = DateTimeUtils.MapPointIndexToPQZDateTime(LocalStartTimeOfData, Step, index);
            }
            else
            {
                dateTimePoint = DateTimeUtils.MapPointIndexToPQZDateTime(localStartTime, localEndTime, range, index);
            }

            return dateTimePoint;
        }

        /// <summary>
        /// Shallow copy of every property; the converted local times are not stored, so the copy
        /// recomputes them on each read.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
