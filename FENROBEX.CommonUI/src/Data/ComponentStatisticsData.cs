/*
 * Component data that pairs a list of statistics values with a map from each measurement parameter
 * to its statistics info; both are unchecked public fields.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    public class ComponentStatisticsData : IComponentData
    {
        public List<StatisticsParameterValue> StatisticsValues;
        public Dictionary<MeasurementParameterBase, StatisticsMeasurementInfo> ParamToStatisticInfo;
    }
}
