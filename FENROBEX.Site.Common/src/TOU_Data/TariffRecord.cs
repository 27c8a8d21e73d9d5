/*
 * Pairs a time span, held as two long tick counts, with a Tariff; all three are set once by a
 * constructor and exposed read-only, with a one-line text form.
 */
using System;
using FENROBEX.Site.Common.TOU_Data;


namespace FENROBEX.Site.Common.TOU_Data
{
    [System.Serializable()]
    public class TariffRecord
    {
        #region [****属性定义****]
        /// <summary>
        /// Start and End are raw tick counts, and the constructor does not check that End is at or
        /// after Start.
        /// </summary>
        private long _Start;
        private long _End;
        private Tariff _Tariff;
        #endregion

        #region [****构造函数定义****]
        public TariffRecord(long start, long end, Tariff tariff)
        {
            this._Start = start;
            this._End = end;
            this._Tariff = tariff;
        }

        public TariffRecord()
        {
            // DateTime.MinValue.Ticks is 0, so a default record spans zero ticks starting at 0.
            this._Start = DateTime.MinValue.Ticks;
            this._End = DateTime.MinValue.Ticks;
            this._Tariff = FENROBEX.Site.Common.TOU_Data.Tariff.Empty;
        }
        #endregion

        #region [****属性访问器定义****]
        public long Start
        {
            get{ return _Start; }
        }

        public long End
        {
            get { return _End; }
        }

        public Tariff Tariff
        {
            get{ return _Tariff; }
        }
        #endregion

        /// <summary>
        /// 对象的字符串描述表示
        /// </summary>
        /// <returns>表示该对象的字符串</returns>
        public override string ToString()
        {
            // For start 10 and end 20 this gives "10 --> 20 ( Name - n , ID - i)"; a null tariff
            // passed to the first constructor makes this throw NullReferenceException.
            return _Start.ToString() + " --> " + _End.ToString() + " ( " + "Name - " + _Tariff.Name + " , " + "ID - " + _Tariff.ID.ToString() + ")";
        }
    }
}
