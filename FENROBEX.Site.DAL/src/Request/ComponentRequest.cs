/*
 * Filter for component reads. GetComponents sends PhysicalName and ComponentType only when they
 * are set, and sends IgnoreDeleted on every query, false included.
 */
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.SolsaVel;
namespace FENROBEX.Site.DAL.Request
{
	public class ComponentRequest : DALRequest
	{
		private string _PhysicalName;
		public string PhysicalName {
			get { return _PhysicalName; }
			set { _PhysicalName = value; }
		}

		private bool _IgnoreDeleted;
		public bool IgnoreDeleted {
			get { return _IgnoreDeleted; }
			set { _IgnoreDeleted = value; }
		}

		private SolsaVelType? _ComponentType;
		public SolsaVelType? ComponentType {
			get { return _ComponentType; }
			set { _ComponentType = value; }
		}
	}
}
