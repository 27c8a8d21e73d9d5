/*
 * Chart data source for spectrum views that turns one parameter into a row of points, one for each
 * parameter its code splits into, taking the first value of each. The base class supplies the rest
 * of the chart behaviour.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data
{
    public class SpectrumChartDataSource : MeasurementParametersChartDataSource
    {
        public SpectrumChartDataSource(ChartDisplayType type) : base(type)
        {
        }

        protected override Tuple<PQZStatus, List<Point>> GetPoints(ComponentMeasurementParametersData measurementData,
            MeasurementParameterBase parameter, QuantityEnum quantity, PowerFactorDisplayModeEnum powerFactorDisplay = PowerFactorDisplayModeEnum.Load)
        {
            // Works on a clone, so setting the quantity and power-factor group does not change the
            // caller's parameter.
            MeasurementParameterBase param = parameter.Clone() as MeasurementParameterBase;
            param.Quantity = quantity;
            if (powerFactorDisplay == PowerFactorDisplayModeEnum.Source)
            {
                param = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
            }

            // The parameter's code is split into the list of separate parameters whose values
            // become the points, in list order.
            List<MeasurementParameterBase> paramList = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(param.BuidCodeFromParameter());

            List<Point> points = new List<Point>();

            // Without timestamps no points are built; the status reported is the first stored
            // measurement's, or NO_DATA when nothing is stored.
            if (measurementData.DataTimeStamps.Count == 0)
            {
                if (measurementData.MeasurementContainer.Count > 0)
                {
                    PQZStatus status = measurementData.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().Status;
                    return new Tuple<PQZStatus, List<Point>>(status, points);
                }
                else
                {
                    return new Tuple<PQZStatus, List<Point>>(PQZStatus.NO_DATA, points);
                }
            }

            // Leading NaN points pad the row so the first real value lands at index
            // MinimumHarmonicNum; a minimum of 2 puts NaN at indices 0 and 1.
            if (param.MinimumHarmonicNum != null && param.MinimumHarmonicNum > 0)
            {
                for (int i = 0; i < param.MinimumHarmonicNum; i++)
                {
                    points.Add(new Point(float.NaN));
                }
            }

            foreach (MeasurementParameterBase temp_param in paramList)
            {
                MeasurementParameterAndValues pv;
                if (!measurementData.MeasurementContainer.TryGetValue(temp_param, out pv))
                {
                    points.Add(new Point(float.NaN));
                    continue;
                }

                if (pv.Status != PQZStatus.OK)
                {
                    points.Add(new Point(float.NaN));
                    continue;
                }

                // Each split parameter adds exactly one point; only the first value of its vector
                // is used, and the point becomes NaN when that value is null, infinite or marked
                // Bad.
                List<BaseDataValue<float>> vec = measurementData.MeasurementContainer.GetMeasurementValues<float>(temp_param);

                if ((vec == null) || (vec.Count == 0))
                {
                    points.Add(new Point(float.NaN));
                }
                else if ((vec[0] == null)
                    || Double.IsInfinity(vec[0].Value)
                    || (vec[0].Status == DataValueStatus.Bad))
                {
                    points.Add(new Point(float.NaN));
                }
                else
                {
                    points.Add(new Point(vec[0].Value));
                }
            }

            // Status is OK once any timestamps exist, even if every point is NaN.
            return new Tuple<PQZStatus, List<Point>>(PQZStatus.OK, points);

        }
    }
}
