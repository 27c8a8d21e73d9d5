using System;
using System.Collections.Generic;
using FENROBEX.Site.Common.CommonObjects;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.Common.Report.EnergyReport
{
    /// <summary>
    /// A node's total energy per tariff for the period, as a table (the Excel form of the energy
    /// report). The first row's date cell shows the period.
    /// </summary>
    public class NodeTotalEnergyTableSubReport : TariffDateTableSubReport
    {
        private DateTime _StartTime;
        private DateTime _EndTime;

        public NodeTotalEnergyTableSubReport(string NodeName, DateTime StartTime, DateTime EndTime, TimeSpan GMT)
            : base(new List<TariffDataTableObject>(), "Total Energy Summery - " + NodeName + " (GMT " + GMT.ToString() + ")")
        {
            _StartTime = StartTime;
            _EndTime = EndTime;
        }

        public void BuildReport(Dictionary<Tariff, float> EnergyPerTariffValues)
        {
            string period = _StartTime.ToString("MM/dd/yyyy HH:mm") + " - " + _EndTime.ToString("MM/dd/yyyy HH:mm");
            foreach (KeyValuePair<Tariff, float> energyToTariff in new SortedDictionary<Tariff, float>(EnergyPerTariffValues))
            {
                AddRow(period, energyToTariff.Key.Name, (float)Math.Round((double)energyToTariff.Value, 4));
            }
            BindData();
        }
    }

    /// <summary>A node's energy per tariff for each month, as a table.</summary>
    public class NodeMonthlyEnergyTableSubReport : TariffDateTableSubReport
    {
        public NodeMonthlyEnergyTableSubReport()
            : base(new List<TariffDataTableObject>(), "Monthly Energy Summery")
        {
        }

        /// <summary>Keys are the ticks of each month's first day, shown as month/year.</summary>
        public void BuildReport(Dictionary<long, Dictionary<Tariff, float>> MonthlyEnergyPerTariffValues)
        {
            AddPeriodRows(MonthlyEnergyPerTariffValues, "M/yyyy");
            BindData();
        }
    }

    /// <summary>A node's energy per tariff for each day, as a table.</summary>
    public class NodeDailyEnergyTableSubReport : TariffDateTableSubReport
    {
        public NodeDailyEnergyTableSubReport()
            : base(new List<TariffDataTableObject>(), "Daily Energy Summery")
        {
        }

        /// <summary>Keys are the ticks of each day's midnight.</summary>
        public void BuildReport(Dictionary<long, Dictionary<Tariff, float>> DailyEnergyPerTariffValues)
        {
            AddPeriodRows(DailyEnergyPerTariffValues, "MM/dd/yyyy");
            BindData();
        }
    }
}
