namespace FENROBEX.Data.TOU.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Enums;

    /// <summary>
    /// Contains consumption and demand data and billing configuration
    /// </summary>
    public interface IEnergyData
    {
        /// <summary>
        /// Get or sets Tariff configuration data
        /// </summary>
        TOUConfigurationData Billing { get; set; }

        /// <summary>
        /// Gets or sets consumption active data
        /// </summary>
        List<Tuple<DateTime, double>> ConsumptionAct { get; set; }

        /// <summary>
        /// Gets or sets consumption apparent data
        /// </summary>
        List<Tuple<DateTime, double>> ConsumptionApp { get; set; }

        /// <summary>
        /// Gets or sets consumption reactive data
        /// </summary>
        List<Tuple<DateTime, double>> ConsumptionReact { get; set; }

        /// <summary>
        /// Gets or sets demand active data
        /// </summary>
        List<Tuple<DateTime, double>> DemandAct { get; set; }

        /// <summary>
        /// Gets or sets demand apparent data
        /// </summary>
        List<Tuple<DateTime, double>> DemandApp { get; set; }

        /// <summary>
        /// Gets or sets demand reactive data
        /// </summary>
        List<Tuple<DateTime, double>> DemandReact { get; set; }

        /// <summary>
        /// Gets Active demand maximum value in every billing date period
        /// </summary>
        List<DemandBillingCostPerPeriod> ActiveDemandMaxValueAccordingBillingDate { get; }

        /// <summary>
        /// Gets Apparent demand maximum value in every billing date period
        /// </summary>
        List<DemandBillingCostPerPeriod> AppDemandMaxValueAccordingBillingDate { get; }

        /// <summary>
        /// Gets Reactive demand maximum value in every billing date period
        /// </summary>
        List<DemandBillingCostPerPeriod> ReactiveDemandMaxValueAccordingBillingDate { get; }

        /// <summary>
        /// Gets If billing is time of use or custom tariff
        /// </summary>
        bool IsCustom { get; }

        /// <summary>
        /// Gets or sets a date of entire data
        /// </summary>
        DateTime StartTime { get; set; }

        /// <summary>
        /// Gets BillingDemandsPerPeriod
        /// </summary>
        /// <param name="demandType">Demand Type</param>
        /// <returns>List of DemandBillingCostPerPeriod</returns>
        IEnumerable<DemandBillingCostPerPeriod> GetBillingDemandsPerPeriod(ChargeUnitsEnum demandType);

        /// <summary>
        /// Gets List of dates of every day
        /// </summary>
        /// <returns>List of time</returns>
        List<DateTime> GetListOfDays();

        /// <summary>
        /// Gets List of dates of every month
        /// </summary>
        /// <returns>List of dates</returns>
        List<DateTime> GetListOfMonth();

        /// <summary>
        /// Gets List of double values of all period in a day
        /// </summary>
        /// <returns>List of double values of all period in a day</returns>
        List<double> GetDayPeriods();

        /// <summary>
        /// Gets List of double values of all month
        /// </summary>
        /// <returns>List of double values of all month</returns>
        List<double> GetMonthPeriods();

        /// <summary>
        /// Gets peak of active demand
        /// </summary>
        /// <returns>Tuple of peak of active demand</returns>
        Tuple<DateTime, double> DemandActPeak();

        /// <summary>
        /// Gets peak of apparent demand
        /// </summary>
        /// <returns>Tuple of peak of apparent demand</returns>
        Tuple<DateTime, double> DemandAppPeak();

        /// <summary>
        /// Gets peak of reactive demand
        /// </summary>
        /// <returns>Tuple of peak of reactive demand</returns>
        Tuple<DateTime, double> DemandReactPeak();

        /// <summary>
        /// Gets Period percentage from total
        /// </summary>
        /// <returns>Value between [0..1]</returns>
        double GetPeriodPercentageFromTotal();

        /// <summary>
        /// Gets Billing date values summarized per day in every Billing Date Element ChargeID
        /// </summary>
        Dictionary<int, Dictionary<DateTime, double>> GetBillingDateValuesAggregatedByChargeID();

        /// <summary>
        /// Get Billing date costs summarized per day in every Billing Date Element ChargeID
        /// </summary>
        Dictionary<int, Dictionary<DateTime, double>> GetBillingDateCostsAggregatedByChargeID();

        /// <summary>
        /// Gets entire list of hours from every entire list of data
        /// </summary>
        /// <returns>List of hours</returns>
        List<DateTime> GetHours();

        /// <summary>
        /// Gets the total consumption for the given day
        /// </summary>
        /// <param name="date">the given day</param>
        /// <returns>total consumption for the given day</returns>
        double GetTotalConsumption(DateTime date);

        /// <summary>
        /// Gets Tuple of aggregated sums from the billing date values
        /// </summary>
        Tuple<double, double> GetAggregateSumFromBillingDate();

        /// <summary>
        /// Gets or sets AggregatedSumOfValuesFromBillingDate
        /// </summary>
        double AggregatedSumOfValuesFromBillingDate { get; set; }
    }
}
