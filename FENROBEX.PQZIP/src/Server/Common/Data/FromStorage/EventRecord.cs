using System.Collections.Generic; 
using System.Collections; 

namespace FENROBEX.Server.Common.Data.FromStorage
{
	/// <summary>
	/// Holds events loaded from storage. Events are added only through the explicit IDALEventRecord
	/// interface.
	/// </summary>
	public class EventRecord : DataRecord, IDALEventRecord, IEnumerable<FENROBEX.Server.Common.Data.Event.EventBase>, IEnumerable
	{
        #region Private members
		List<FENROBEX.Server.Common.Data.Event.EventBase> _Events; 
		#endregion

		#region Constructor

		/// <summary>
		/// Initialises a new instance of the event record
		/// </summary>
		public EventRecord()
		{
			_Events = new List<FENROBEX.Server.Common.Data.Event.EventBase>(); 
		}
		#endregion

		#region Properties
        public FENROBEX.Server.Common.Data.Event.EventBase this[int index]
		{
			get { return _Events[index]; }
		}
		
		/// <summary>
		/// Gets the number of events loaded in the object. 
		/// </summary>
		public int Count
		{
			get { return _Events.Count; } 
		}
		#endregion

		/// <summary>
		/// Gets the first event. 
		/// </summary>
        public FENROBEX.Server.Common.Data.Event.EventBase FirstEvent
		{
			// Throws when the record is empty.
			get { return _Events[0]; }
		}

		#region methods 

		/// <summary>
		/// Gets enumerator for the internal events. 
		/// </summary>
		/// <returns>The enumerator.</returns>
        public IEnumerator<FENROBEX.Server.Common.Data.Event.EventBase> GetEnumerator()
		{
			return _Events.GetEnumerator() ;
		}

		/// <summary>
		/// Gets enumerator for the internal events.
		/// </summary>
		/// <returns>The enumerator.</returns>
		IEnumerator IEnumerable.GetEnumerator() 
		{
			return _Events.GetEnumerator() ;
		}

		void IDALEventRecord.AddEvent( FENROBEX.Server.Common.Data.Event.EventBase Event ) 
		{
			_Events.Add( Event ) ; 
		}
 
		#endregion
	}
}
