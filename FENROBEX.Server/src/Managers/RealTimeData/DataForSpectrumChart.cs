/*
 * Feeds raw samples into one SyncValue that tracks maximum, minimum and average actions built from
 * the same parameter, and exposes each result as a float value with its status.
 */
using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Synchronize;

namespace FENROBEX.Server.Managers.RealTimeData
{
    internal class DataForSpectrumChart
    {
        SyncValue _syncValue;
        SyncAction _maxAction;
        SyncAction _minAction;
        SyncAction _avgAction;


        public DataForSpectrumChart(MeasurementParameterBase param)
        {
            // Cloning leaves the caller's parameter unchanged. The same clone is reused, with its
            // Quantity set to QMAX, QMIN and then QAVG before each action is built.
            MeasurementParameterBase newParam = param.Clone() as MeasurementParameterBase;

            newParam.Quantity = QuantityEnum.QMAX;
            _maxAction = SynchronizeUtils.InitSyncActionParameter(newParam, true, true);

            newParam.Quantity = QuantityEnum.QMIN;
            _minAction = SynchronizeUtils.InitSyncActionParameter(newParam, true, true);

            newParam.Quantity = QuantityEnum.QAVG;
            _avgAction = SynchronizeUtils.InitSyncActionParameter(newParam, true, true);


            List<SyncAction> actions = new List<SyncAction>
            {
                _maxAction, _minAction, _avgAction
            };

            // All three actions share this SyncValue, so each sample updates the maximum, minimum
            // and average together.
            _syncValue = new SyncValue(actions, 0.01);
        }

        /// <summary>
        /// FinalValue must yield a BaseDataValue&lt;double&gt; here. The double is narrowed to
        /// float and its status is carried over; MinValue and AvgValue do the same for their
        /// actions.
        /// </summary>
        public BaseDataValue<float> MaxValue
        {
            get
            {
                BaseDataValue<double> temp = _syncValue.FinalValue(_maxAction) as BaseDataValue<double>;

                return new BaseDataValue<float>((float)temp.Value, FENROBEXType.REAL4, temp.Status);
            }
        }

        public BaseDataValue<float> MinValue
        {
            get
            {
                BaseDataValue<double> temp = _syncValue.FinalValue(_minAction) as BaseDataValue<double>;

                return new BaseDataValue<float>((float)temp.Value, FENROBEXType.REAL4, temp.Status);
            }
        }

        public BaseDataValue<float> AvgValue
        {
            get
            {
                BaseDataValue<double> temp = _syncValue.FinalValue(_avgAction) as BaseDataValue<double>;

                return new BaseDataValue<float>((float)temp.Value, FENROBEXType.REAL4, temp.Status);
            }
        }

        public void AddSample(double value)
        {
            // Each raw sample is wrapped as a REAL8 value before it is passed to the SyncValue.
            BaseDataValue<double> newValue = new BaseDataValue<double>(value, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8);
            //update sync value
            _syncValue.UpdateValue(newValue, 1,1,2);

        }
    }
}
