/*
 * Chart data source for energy parameters that adds a chart layout and a default-layout flag, both
 * copied by the clone, and overrides how a requested resolution is applied to each component's
 * parameters.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.CommonUI.Data
{
    public class EnergyParametersChartDataSource : MeasurementParametersChartDataSource
    {
        public EnergyParametersChartDataSource(ChartDisplayType type) : base(type)
        {
            // New sources start on the default layout; the copy constructor takes the source's
            // flag instead.
            IsDefaultChartLayout = true;
        }

        protected EnergyParametersChartDataSource(EnergyParametersChartDataSource other) : base(other)
        {
            this.EnergyChartLayout = other.EnergyChartLayout;
            this.IsDefaultChartLayout = other.IsDefaultChartLayout;
        }

        public EnergyChartLayoutType EnergyChartLayout { get; set; }

        public bool IsDefaultChartLayout { get; set; }

        public override void SetResolution(SyncInterval resolution)
        {
            foreach (ComponentParametersContainer paramContainer in _componentIDToParametersDataSourceMap.Values)
            {
                // A Period resolution or a pie layout switches every component to an ISN interval
                // instead of the requested one; any other resolution is passed through unchanged.
                if (resolution.SyncIntervalEnum == IntervalSynchronized.Period || EnergyChartLayout == EnergyChartLayoutType.Pie)
                {
                    paramContainer.SetResolution(new SyncInterval(IntervalSynchronized.ISN));
                }
                else
                {
                    paramContainer.SetResolution(resolution);
                }
            }
        }

        public override object Clone()
        {
            return new EnergyParametersChartDataSource(this);
        }
    }
}
