/*
 * Turns a sequence of FlickeringParameter items into column form. Add appends each item's end time
 * and six values to seven parallel lists, so index i of every list belongs to the same item. The
 * getters hand out those columns as arrays. Type is a separate label that is not taken from the
 * items.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common
{
    public class FlickeringParamaterArray
    {
        private Server.Common.Data.Enums.FlickeringType _Type;
        private List<DateTime> _EventTime;
        private List<float> _Flickering_V1;
        private List<float> _Flickering_V2;
        private List<float> _Flickering_V3;
        private List<float> _Flickering_V12;
        private List<float> _Flickering_V23;
        private List<float> _Flickering_V31;

        /// <summary>
        /// Every list starts empty, so all seven stay the same length as long as items arrive only
        /// through Add.
        /// </summary>
        public FlickeringParamaterArray()
        {
            _EventTime = new List<DateTime>();
            _Flickering_V1 = new List<float>();
            _Flickering_V2 = new List<float>();
            _Flickering_V3 = new List<float>();
            _Flickering_V12 = new List<float>();
            _Flickering_V23 = new List<float>();
            _Flickering_V31 = new List<float>();
        }

        /// <summary>
        /// Adds the items in array order, so list positions follow the array's indexes.
        /// </summary>
        public FlickeringParamaterArray(FlickeringParameter[] FPs):this()
        {
            for (int i = 0; i < FPs.Length; i++)
			{
                this.Add(FPs[i]);
			}
        }

        public void Add(FlickeringParameter Par)
        {
            // The item's EndTime, not a start time, is what EventTime reports.
            _EventTime.Add(Par.EndTime);
            _Flickering_V1.Add(Par.Flickering_V1);
            _Flickering_V2.Add(Par.Flickering_V2);
            _Flickering_V3.Add(Par.Flickering_V3);
            _Flickering_V12.Add(Par.Flickering_V12);
            _Flickering_V23.Add(Par.Flickering_V23);
            _Flickering_V31.Add(Par.Flickering_V31);
        }

        public Server.Common.Data.Enums.FlickeringType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// Each read builds a new array with ToArray, so edits to it do not reach the stored list,
        /// and every read inside a loop copies again.
        /// </summary>
        public DateTime[] EventTime
        {
            get
            {
                return _EventTime.ToArray();
            }
        }

        /// <summary>
        /// The same times as DateTime.Ticks values, one long per item in the same order.
        /// </summary>
        public long[] EventTimeLong
        {
            get
            {
                long[] ret = new long[_EventTime.Count];
                for (int i = 0; i < ret.Length; i++)
                {
                    ret[i] = _EventTime[i].Ticks;
                }
                return ret;
            }

        }

        /// <summary>
        /// A fresh copy of the column, as with every Flickering_ getter.
        /// </summary>
        public float[] Flickering_V1
        {
            get
            {
                return _Flickering_V1.ToArray();
            }
        }

        public float[] Flickering_V2
        {
            get
            {
                return _Flickering_V2.ToArray();
            }
        }

        public float[] Flickering_V3
        {
            get
            {
                return _Flickering_V3.ToArray();
            }
        }

        public float[] Flickering_V12
        {
            get
            {
                return _Flickering_V12.ToArray();
            }
        }

        public float[] Flickering_V23
        {
            get
            {
                return _Flickering_V23.ToArray();
            }
        }

        public float[] Flickering_V31
        {
            get
            {
                return _Flickering_V31.ToArray();
            }
        }

    }
}
