using System; 
using System.Collections.Generic; 

namespace FENROBEX.Server.Common.Data.Event
{
	/// <summary>
	/// Common event fields. The defaults are ID -1, start MinValue, end MaxValue and MAC "NoMAC",
	/// so "not set" is told apart from a real value by these markers rather than by null.
	/// </summary>
	public abstract class EventBase
	{
		#region Private members 
		int _ID;
        EventCode _Code;
		DateTime _StartTime;
		DateTime _EndTime; 
        int _SourceComponentID;
        string _DeviceMACAdress;
        int? _SourceEventID;
        int _Severity; // 100 = critical, 5 = Info, 0 = totaly unimportant 

		Dictionary<string, string> _Params; 
		#endregion

		#region Constructors

		public EventBase()
		{
			// Params starts empty and can only be replaced from inside this assembly.
			_Params = new Dictionary<string, string>(0); 
			_ID = -1; 
			_StartTime = DateTime.MinValue; 
			_EndTime = DateTime.MaxValue; 
			_DeviceMACAdress = "NoMAC"; 
            Keywords = new List<KeywordTag>(); 
		}
		#endregion

		#region Properties
        public Dictionary<string, string> Params
		{
            get { return _Params; }
            internal set { _Params = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the event.
		/// </summary>
		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}
	
        public EventCode Code
		{
			get { return _Code; }
			set { _Code = value; }
		}

		/// <summary>
		/// Gets or sets the start time.
		/// </summary>
		public DateTime StartTime
		{
			get { return _StartTime; }
			set { _StartTime = value; } 
		}

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public string DeviceMACAdress
        {
            get { return _DeviceMACAdress; }
            set { _DeviceMACAdress = value; }
        }

		/// <summary>
		/// Gets or sets the name off the component that raised the event.
		/// </summary>
		public string ComponentName { get; set; }

        public int SourceComponentID
        {
            get { return _SourceComponentID; }
            set { _SourceComponentID = value; }
        }

		/// <summary>
		/// Gets or sets a list with keyword tags.. 
		/// </summary>
        public List<KeywordTag> Keywords { get; set; }

        public int? SourceEventID
        {
            get { return _SourceEventID; }
            set { _SourceEventID = value; }
        }

        public int Severity
        {
            get { return _Severity; }
            set { _Severity = value; }
        }
		#endregion

		#region Methods
		/// <summary>
		/// Copies the tag arguments into a new list. Keywords itself is not changed.
		/// </summary>
		public static ICollection<KeywordTag> TagList(params KeywordTag[] Tags)
		{
			List<KeywordTag> TagList = new List<KeywordTag>(); 
			foreach (KeywordTag Tag in Tags)
			{
				TagList.Add(Tag); 
			}

			return TagList; 
		}
		#endregion
	}
}
