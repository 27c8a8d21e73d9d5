/*
 * A data holder for an energy query: callers set times, a time option and per-quantity flags
 * through plain properties, and the class does no further work. None of the setters validates or
 * links its value to another, so each property can be set in any order and is returned exactly as
 * stored.
 */
using System;
using FENROBEX.DAL.Request;

namespace FENROBEX.Node.DAL.Request
{
    /// <summary>
    /// Settings for an energy query. Both times default to DateTime.MinValue and the event time
    /// option defaults to Start. All Get_* flags start false, so every wanted quantity must be
    /// switched on explicitly.
    /// </summary>
    public class EnergyRequest : DALRequest
    {
        /// <summary>
        /// Times are stored exactly as given, with no DateTime.Kind conversion or rounding.
        /// </summary>
        DateTime			_StartTime;
        DateTime			_EndTime;
        EventTimeOption		_EventTimeOption;
        /// <summary>
        /// Five independent flags, one per quantity. Any combination may be true at once, including
        /// none.
        /// </summary>
        bool                _Get_kw_in;
        bool                _Get_kw_out;
        bool                _Get_kVA;
        bool                _Get_kVAr_in;
        bool				_Get_kVAr_out;

        public EnergyRequest ()
		{
			_StartTime			= DateTime.MinValue;
			_EndTime			= DateTime.MinValue;
			_EventTimeOption	= EventTimeOption.EventStartsInTimeRange;
		}

        #region Params
		
		/// <summary>
		/// The setters accept any pair of times, including StartTime later than EndTime, because
		/// neither setter compares against the other.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				return _StartTime;
			}

			set
			{
				_StartTime = value;
			}
		}

		public DateTime EndTime
		{
			get
			{
				return _EndTime;
			}
        
			set
			{
				_EndTime = value;
			}
		}

		/// <summary>
		/// Any enum value is accepted, including one outside the declared names, since the setter
		/// does no range check.
		/// </summary>
		public EventTimeOption EventTimeOption
		{
			get
			{
				return _EventTimeOption;
			}

			set
			{
				_EventTimeOption = value;
			}
		}

        public bool Get_kw_in
        {
            get
            {
                return _Get_kw_in;
            }
            set
            {
                _Get_kw_in = value;
            }
        }

        public bool Get_kw_out
        {
            get
            {
                return _Get_kw_out;
            }
            set
            {
                _Get_kw_out = value;
            }
        }

        public bool Get_kVA
        {
            get
            {
                return _Get_kVA;
            }
            set
            {
                _Get_kVA = value;
            }
        }

        public bool Get_kVAr_in
        {
            get
            {
                return _Get_kVAr_in;
            }

            set
            {
                _Get_kVAr_in = value;
            }
        }

        public bool Get_kVAr_out
        {
            get
            {
                return _Get_kVAr_out;
            }

            set
            {
                _Get_kVAr_out = value;
            }
        }
        #endregion
    }
}
