/*
 * Contract for a charge that aggregates cost or measurements between two UTC times into a grouping
 * object taken by ref, which lets an implementation replace the caller's instance.
 */
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges
{
	public interface IEnergyCharge
	{
		EnergyChargeData EnergyChargeData { get; }
		string CurrencySymbol { get; }
		string Units { get; }

		void CaculateCostAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice);
		void CaculateMeasurementAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice);

		double GetCost(PQZDateTime timeStampUtc);
	}
}
