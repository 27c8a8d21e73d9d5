/*
 * Lets map data report unsaved changes and reset that state.
 */
namespace FENROBEX.Client.OverviewModule.Data
{
	public interface IMapOverviewData
	{
		bool HasChanges();
		void ClearChanges();
	}
}
