/*
 * Combines an amplitude sample and an angle sample into one phasor value. It keeps a single
 * timestamp for the pair and subtracts an optional reference angle from the angle.
 */
using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using FENROBEX.Common;
using TelroLor;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.Managers.RealTimeData
{
    internal class DataForPhasorChart
    {
        /// <summary>
        /// Gap, in TicksTelroLor units, above which a new timestamp replaces the stored one instead
        /// of being averaged into it.
        /// </summary>
        private const long MAX_TIME_DIFFRENCE = 1000000000;

        private float _ampData;
        private float _angData;
        private float _v1AngData;
        private PQZDateTime _time;

        public DataForPhasorChart()
        {
            // NaN marks a half that has not arrived yet. The reference angle starts at 0, so the
            // raw angle is used until UpdateV1Phase runs.
            _ampData = float.NaN;
            _angData = float.NaN;
            _v1AngData = 0;
            _time = new PQZDateTime(0);
        }

        public PQZDateTime Time
        {
            get { return _time; }
        }

        /// <summary>
        /// True once both the amplitude and the angle have been received.
        /// </summary>
        public bool IsFull
        {
            get
            {
                return !float.IsNaN(_ampData) && !float.IsNaN(_angData);
            }
        }

        /// <summary>
        /// Update time and amp data
        /// </summary>
        /// <param name="newTime">New time</param>
        /// <param name="value">New data</param>
        public void UpdtaeAmpValue(PQZDateTime newTime, float value)
        {
            // The first amplitude is merged with a time the angle may already have set. Later
            // amplitudes simply overwrite the time.
            if (float.IsNaN(_ampData))
                UpdateTime(newTime);
            else
                _time = newTime;

            _ampData = value;
        }

        public void UpdtaeAngValue(PQZDateTime newTime, float value)
        {
            if (float.IsNaN(_angData))
                UpdateTime(newTime);
            else
                _time = newTime;

            _angData = value;
        }

        public void UpdateV1Phase(PQZDateTime newTime, float value)
        {
            if (float.IsNaN(_angData))
                UpdateTime(newTime);
            else
                _time = newTime;

            _v1AngData = value;
        }

        /// <summary>
        /// Example: with a stored time of 1000 ticks and a new time of 1200, the gap of 200 is
        /// under the limit, so 100 is passed to AddPQZDateTimeTicks on _time. An earlier new time
        /// gives a negative gap and always takes this averaging branch.
        /// </summary>
        private void UpdateTime(PQZDateTime newTime)
        {
            long timeDif = newTime.TicksTelroLor - _time.TicksTelroLor;

            if (timeDif > MAX_TIME_DIFFRENCE)
                _time = newTime;
            else
            {
                long avgTime = timeDif / 2;

                _time.AddPQZDateTimeTicks(avgTime);
            }
        }

        /// <summary>
        /// Returns [amplitude, angle minus reference angle] as VREAL4. For example, an angle of 30
        /// with a reference of 10 gives 20. A half that has not been set stays NaN in the list.
        /// </summary>
        public BaseValue GetPhasorAmpAngValue()
        {
            return new BaseDataValue<ListValuesContainer<float>>(new ListValuesContainer<float>(new List<float> { _ampData, _angData - _v1AngData }), FENROBEXType.VREAL4);
        }
    }
}
