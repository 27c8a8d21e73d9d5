/*
 * Contract that builds a list of groups for a chosen GroupingType.
 */
using System.Collections.Generic;


namespace FENROBEX.Data.EnergyModule
{
	public interface IGrouping
	{
		List<GroupingBaseObject> CreateGroups(GroupingType groupBy, bool forceCalc);
	}
}
