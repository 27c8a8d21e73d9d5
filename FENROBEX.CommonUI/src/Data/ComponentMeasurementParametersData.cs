/*
 * Carries one component's measurement results to chart sources: the measured parameter values,
 * their timestamps, and a separate container of statistics values.
 */
using FENROBEX.Data.Measurements;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    public class ComponentMeasurementParametersData : IComponentData
    {
        public MeasurementParameterAndValuesContainer MeasurementContainer;
        public List<PQZDateTime> DataTimeStamps;
        public MeasurementParameterAndValuesContainer StatisticsMeasurementContainer;
    }
}
