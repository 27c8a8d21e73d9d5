/*
 * Holds a Server together with a map from integer IDs to RequestTypeEnum values; the constructor
 * sets both, and only the class itself can reassign them.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using System.Collections.Generic;

namespace FENROBEX.Client.CoreModule.Services
{
	public class ServerRefreshAsyncState
	{
        public ServerRefreshAsyncState(Server server, Dictionary<int, RequestTypeEnum> fromIDtoRequestTypeEnumMap)
		{
			Server = server;
			FromIDtoRequestTypeEnumMap = fromIDtoRequestTypeEnumMap;
		}

		public Server Server { get; private set; }

		public Dictionary<int, RequestTypeEnum> FromIDtoRequestTypeEnumMap { get; private set; }
	}
}
