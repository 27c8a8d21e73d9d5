/*
 * Contract for component storage: connection timestamps, insert and delete by physical name,
 * filtered reads, and adding parameters to an existing component found by name.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Site.DAL.Request;

namespace FENROBEX.Site.DAL
{
	public interface IComponents
	{

		void UpdateConnectionStatus(string PhysicalName, DateTime? LastConnection, DateTime? LastSync);
		void InsertComponent(ComponentRecord Component);
		void DeleteComponent(string PhysicalName);
		ICollection<ComponentRecord> GetComponents(ComponentRequest Request);
		
		void InsertComponentsParameters(string ComponentName, Dictionary<string, string> Parameters);
		

	}
}
