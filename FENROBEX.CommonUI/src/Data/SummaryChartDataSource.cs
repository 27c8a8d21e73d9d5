/*
 * Fills one SummaryData per parameter series with the minimum, maximum, average and nominal values
 * of a component's measurements. UpdateComponent checks the component's data first, then for each
 * series clones its parameter, switches its power factor group in Source display mode and asks
 * GetPoint for the QMIN, QMAX and QAVG readings in turn. GetPoint works by changing the Quantity
 * on the cloned parameter and looking that variant up in the measurement container. It picks float
 * or byte values from the parameter group's type and reports a status instead of throwing when
 * data is missing or unusable.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data
{
    public class SummaryChartDataSource : MeasurementParametersChartDataSource
    {
        public SummaryChartDataSource(ChartDisplayType type) : base(type)
        {
        }

        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, 
            PowerFactorDisplayModeEnum powerFactorDisplay = PowerFactorDisplayModeEnum.Load)
        {
            ComponentMeasurementParametersData measurementData;
            // When the base validation rejects the component data, the series keep their previous
            // data and status untouched.
            if (!this.ValidateData(seriesContainer, compData, out measurementData))
            {
                return;
            }

            foreach (MeasurementParameterDataSource seriesItem in seriesContainer.GetParameterDataSourceList())
            {
                // Reuses the existing SummaryData when there is one, otherwise swaps in a fresh
                // instance.
                SummaryData summaryData = seriesItem.Data as SummaryData;
                if (summaryData == null)
                {
                    summaryData = new SummaryData();
                    seriesItem.Data = summaryData;
                }

                // The SummaryData is attached before this check, so a series with no container
                // keeps whatever Min, Max, Avg and Nominal it already held and is only marked
                // NO_DATA.
                if(measurementData.MeasurementContainer == null)
                {
                    seriesItem.Status = PQZStatus.NO_DATA;
                    continue;
                }

                PQZStatus status;
                float value;

                // Cloned because GetPoint overwrites the Quantity on the parameter it is given.
                MeasurementParameterBase param = seriesItem.Parameter.Clone() as MeasurementParameterBase;
                // The swap happens after cloning, so all three lookups and the nominal lookup use
                // the swapped parameter while the series keeps its original one.
                if (powerFactorDisplay == PowerFactorDisplayModeEnum.Source)
                {
                    param = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                }

                // Status is overwritten by each call, so the series ends with the Avg lookup's
                // status.
                GetPoint(measurementData, param, QuantityEnum.QMIN, out value, out status);
                summaryData.Min = value;
                seriesItem.Status = status;

                GetPoint(measurementData, param, QuantityEnum.QMAX, out value, out status);
                summaryData.Max = value;
                seriesItem.Status = status;

                GetPoint(measurementData, param, QuantityEnum.QAVG, out value, out status);
                summaryData.Avg = value;
                seriesItem.Status = status;

                // GetPoint left the clone's Quantity at QAVG, so the nominal is read from the
                // average entry of the parameter.
                MeasurementParameterAndValues meas_param_values;
                if(measurementData.MeasurementContainer.TryGetValue(param, out meas_param_values))
                {
                    if (meas_param_values.MeasurementParameter.Nominal.HasValue)
                    {
                        // A nominal of zero or NaN is ignored and leaves any earlier nominal in
                        // place.
                        if (meas_param_values.MeasurementParameter.Nominal.Value != 0 && !float.IsNaN(meas_param_values.MeasurementParameter.Nominal.Value))
                        {
                            summaryData.Nominal = meas_param_values.MeasurementParameter.Nominal.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the first value for the quantity; a missing value gives NaN, and NoDataExists when
        /// the parameter is absent.
        /// </summary>
        private void GetPoint(ComponentMeasurementParametersData measurementData, MeasurementParameterBase param, QuantityEnum quantity, out float value, out PQZStatus status)
        {
            // This writes to the caller's object, which is why UpdateComponent passes a clone and
            // why the last quantity requested stays on it.
            param.Quantity = quantity;
            value = Single.NaN;
            status = PQZStatus.OK;
            
            // Non-standard parameters are read as float values.
            FENROBEXType type = FENROBEXType.BinaryU;
            MeasurementParameterAndValues pv;
            if (!measurementData.MeasurementContainer.TryGetValue(param, out pv))
            {
                status = PQZStatus.NO_DATA;
                return;
            }

            // A stored but failed measurement passes its own status to the caller, with the value
            // left at NaN.
            if (pv.Status != PQZStatus.OK)
            {
                status = pv.Status;
                return;
            }
            // Only standard parameters have a group to derive the value type from; other parameter
            // types stay on the float path.
            StandardMeasurementParameter paramInStandardForm = pv.MeasurementParameter as StandardMeasurementParameter;
            if (paramInStandardForm != null)
            {
                type = MeasurementParameterFactory.GetTypeFromGroup(paramInStandardForm.Group);
            }

            if (type == FENROBEXType.BinaryU)
            {
                List<BaseDataValue<float>> vec = measurementData.MeasurementContainer.GetMeasurementValues<float>(param);
                if (vec == null || vec.Count == 0)
                {
                    // No values, or a null, infinite or invalid first value, leaves NaN with
                    // Success status.
                    return;
                }

                // Only the first value in the vector is used, even when the container holds
                // several.
                BaseDataValue<float> minvalue = vec.First();
                if (minvalue == null
                    || Double.IsInfinity(minvalue.Value)
                    || (minvalue.Status == DataValueStatus.Bad))
                {
                    return;
                }

                value = minvalue.Value;
            }
            else if (type == FENROBEXType.Discrete)
            {
                // Discrete values are stored as bytes and widened to float, so a byte of 3 becomes
                // 3.0; bytes cannot be infinite, so only null and Bad values are rejected here.
                List<BaseDataValue<byte>> vec = measurementData.MeasurementContainer.GetMeasurementValues<byte>(param);
                if (vec == null || vec.Count == 0)
                {
                    return;
                }
                BaseDataValue<byte> minvalue = vec.First();
                if (minvalue == null
                    || (minvalue.Status == DataValueStatus.Bad))
                {
                    return;
                }

                value = minvalue.Value;
            }
            else
            {
                // Any group type other than BinaryU or Discrete cannot be shown in a summary, so
                // the value stays NaN and the status marks the parameter as invalid.
                status = PQZStatus.InvalidParameters;
                return;
            }            
        }                        
    }
}
