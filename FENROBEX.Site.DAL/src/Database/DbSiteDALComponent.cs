/*
 * Base for site DAL components; narrows Parent to DbSiteDAL, returning null when the parent is of
 * another type.
 */
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;

namespace FENROBEX.Site.DAL.Database
{
	public abstract class DbSiteDALComponent : DbDALComponent
	{
		protected DbSiteDALComponent(DbSiteDAL prmParent) : base(prmParent)
		{
		}

		public new DbSiteDAL Parent
		{
			get { return base.Parent as DbSiteDAL; }
		}
	}
}
