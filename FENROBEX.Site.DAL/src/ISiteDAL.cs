/*
 * Site DAL contract exposing site configuration, component storage and site event inserts.
 */
using FENROBEX.DAL;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Site.DAL
{
	public interface ISiteDAL : IDAL
	{
		ISiteConfiguration Configuration { get; }
		IComponents Components { get; }
		ISiteEvents SiteEvents { get; }
	}
}
