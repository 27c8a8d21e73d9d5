/*
 * Keeps one process-wide DateTime range, created in the static constructor and reached through
 * Instace. The range is null until SetRange is called, and HasValue reports whether it has been
 * set.
 */
using System;

namespace FENROBEX.CommonUI.Data {
    public class TimeRangeCache {
        static TimeRangeCache _instance;
        Range<DateTime> _value;

        static TimeRangeCache() {
            _instance = new TimeRangeCache();
        }

        public static TimeRangeCache Instace {
            get {
                return _instance;
            }
        }

        protected TimeRangeCache() {

        }

        /// <summary>
        /// Returns the stored object itself, so changing its Start or End changes the cached range.
        /// </summary>
        public Range<DateTime> GetRange() {
            return _value;
        }


        public void SetRange(Range<DateTime> range) {
            _value = range;
        }

        internal bool HasValue() {
            return _value != null;
        }
    }
}
