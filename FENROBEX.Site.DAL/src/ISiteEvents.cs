/*
 * Inserts an event together with parameters for the component named by ComponentName.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Site.DAL
{
	public interface ISiteEvents
	{
		void InsertEvent(EventBase Event, string ComponentName, Dictionary<string, string> Parameters);
	}
}
