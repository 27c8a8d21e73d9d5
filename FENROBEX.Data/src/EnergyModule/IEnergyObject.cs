/*
 * Contract returning series lists for energy measurements or costs, grouped by one GroupingType
 * and pivoted by another, and billing objects per charge. Charges are named by Guid and int pairs,
 * and AddParameters takes a per-feeder parameter map.
 */
using System.Collections.Generic;

using FENROBEX.Data.Measurements;


namespace FENROBEX.Data.EnergyModule
{
	public interface IEnergyObject
	{
		List<SeriesBase> GetEnergyMeasurementSeries(GroupingType groupBy, GroupingType pivotBy,
		  List<MeasurementParameterBase> parameters, bool forceHourlyCalculation = false);

		List<SeriesBase> GetEnergyCostSeries(GroupingType groupBy, GroupingType pivotBy,
		  List<System.Tuple<System.Guid, int>> chargeID, bool forceHourlyCalculation = false);

		List<EnergyBillingObject> GetBilling(List<System.Tuple<System.Guid, int>> chargeIDs);

		void AddParameters(Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>> energyParametersMap);
	}
}
