/*
 * Chart data source for phasor views that replaces the base per-component update: once the base
 * validation accepts a component's data, each of its parameter series is filled by
 * InvestigationUtils.SetPhasorData from that measurement data.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;

namespace FENROBEX.CommonUI.Data
{
    public class PhasorChartDataSource : MeasurementParametersChartDataSource
    {
        public PhasorChartDataSource(ChartDisplayType type) : base(type)
        {
        }

        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, 
            PowerFactorDisplayModeEnum powerFactorDisplay = PowerFactorDisplayModeEnum.Load)
        {
            ComponentMeasurementParametersData measurementData;
            // When validation fails, nothing further is done here for this component.
            if (!this.ValidateData(seriesContainer, compData, out measurementData))
            {
                return;
            }

            foreach (MeasurementParameterDataSource seriesItem in seriesContainer.GetParameterDataSourceList())
            {
                InvestigationUtils.SetPhasorData(measurementData, seriesItem);            
            }
        }
    }
}
