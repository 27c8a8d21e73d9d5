/*
 * Configuration access keyed by ConfigParams values instead of raw strings, extending
 * IConfiguration.
 */
using FENROBEX.DAL;
using FENROBEX.Site.Common.Configuration;

namespace FENROBEX.Site.DAL
{
	public interface ISiteConfiguration: IConfiguration
	{
		T GetConfiguration<T>(ConfigParams Param);

		bool SetConfiguration<T>(ConfigParams Param, T Value);

		bool DeleteConfiguration(ConfigParams Param);
	}
}
