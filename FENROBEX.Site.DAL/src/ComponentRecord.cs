/*
 * Plain record for one component row, as read by GetComponents or written by InsertComponent. ID
 * is filled from the database return value after a successful insert.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Site.DAL
{
	public class ComponentRecord
	{
		public int ID;
		public string PhysicalName;
		public string Description;

		public SolsaVelType ComponentType;
		
		public enum ComponentStatus
		{
			OK = 1,
			Unused = 2
		}
		public ComponentStatus Status;

		public string URL;

		public string Path;

		public DateTime? LastConnection;
		public DateTime? LastSync;
		private Dictionary<string, string> _Parameters;
		/// <summary>
		/// Getter only. The dictionary is created in the constructor, so callers fill it in place
		/// rather than replace it.
		/// </summary>
		public Dictionary<string, string> Parameters
		{
			get { return _Parameters; }
		}




		public ComponentRecord()
		{
			_Parameters = new Dictionary<string, string>();
		}
	}
}
