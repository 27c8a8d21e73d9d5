/*
 * Keeps integer action IDs read through the server data layer's security store; Actions starts
 * empty, and Load appends the fetched IDs.
 */
using System.Collections.Generic;
using FENROBEX.Logger;
using FENROBEX.Server.DAL;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Security;

namespace FENROBEX.Security
{
	public class AuthenticatorConfiguration
	{
		IServerDAL _DAL;

		public List<int> Actions
		{
			get { return _Actions; }
			private set { _Actions = value; }
		}

		List<int> _Actions;

		public AuthenticatorConfiguration(IServerDAL ServerDAL)
		{
			_DAL = ServerDAL;
			_Actions = new List<int>();
		}

		public void Load()
		{
			// A failed fetch is swallowed and leaves Actions unchanged, and each further Load call
			// appends the IDs again as duplicates.
			try
			{
				List<int> result = _DAL.Security.GetActions();
				foreach (int action in result)
				{
					_Actions.Add(action);
				}

			}
			catch
			{
			}
		}
	}
}
