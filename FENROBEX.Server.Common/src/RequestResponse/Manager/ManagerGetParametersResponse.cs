/*
 * Gives GetParametersResponse a concrete data contract type keyed by ManagerParameter; it adds no
 * members.
 */
using System.Runtime.Serialization;
using FENROBEX.Server.Common.Manager;

namespace FENROBEX.Server.Common.RequestResponse.Manager
{
	[DataContract]
	public class ManagerGetParametersResponse : FENROBEX.Server.Common.RequestResponse.Common.GetParametersResponse<ManagerParameter>
	{
		public ManagerGetParametersResponse()
		{
		}
	}
}
