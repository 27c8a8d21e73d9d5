namespace FENROBEX.Server.Common.Data.ToStorage
{
	/// <summary>
	/// Carries one event toward storage. ExportEvent defaults to false.
	/// </summary>
	public class EventRecord : DataRecord 
	{
        private FENROBEX.Server.Common.Data.Event.EventBase _EventItem; 
		private bool _ExportEvent;

		/// <summary>
		/// Constructor for interstal communication in FENROBEX 
		/// </summary>
		public EventRecord()
		{
		}

		public EventRecord( FENROBEX.Server.Common.Data.Event.EventBase NewEvent ) 
		{
			_EventItem = NewEvent; 
		}

		/// <summary>
		/// Get or set the event item to save.
		/// </summary>
        public FENROBEX.Server.Common.Data.Event.EventBase EventItem 
		{
			get { return _EventItem; }
			set { _EventItem = value; } 
		}

		public bool ExportEvent
		{
			get { return _ExportEvent; }
			set { _ExportEvent = value; }
		}
	}
}
