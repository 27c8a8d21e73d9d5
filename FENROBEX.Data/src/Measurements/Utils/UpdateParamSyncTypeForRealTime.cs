/*
 * Tracks, per normalized parameter, whether real-time use needs synchronized data, unsynchronized
 * data or both. The parameter is cloned, given the sync interval that matches its calculation
 * base, and set to QSAMPLE before it is used as the dictionary key.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class UpdateParamSyncTypeForRealTime
    {
        public static void InitNeededSyncType(MeasurementParameterBase param, Dictionary<MeasurementParameterBase, ParamSyncType> paramToIsSync, HashSet<MeasurementParameterBase> neededSyncParams)
        {

            MeasurementParameterBase normalizeParam = param.Clone() as MeasurementParameterBase;
            SyncInterval sync = GetEqualSyncAndCalcBase.GetSync(param.CalcultionBase);
            normalizeParam.SyncInterval = sync;
            normalizeParam.Quantity = QuantityEnum.QSAMPLE;
            // An ISN interval counts as an unsynchronized request. It records NoSync, or upgrades
            // an existing Sync to SyncAndNoSync. Other intervals record Sync in the same way, and
            // also add the original, unnormalized param to neededSyncParams.
            if (param.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN)
            {
                ParamSyncType result;
                if (paramToIsSync.TryGetValue(normalizeParam, out result))
                {
                    if (result == ParamSyncType.Sync) paramToIsSync[normalizeParam] = ParamSyncType.SyncAndNoSync;
                }
                else paramToIsSync[normalizeParam] = ParamSyncType.NoSync;
            }
            else
            {
                ParamSyncType result;
                if (paramToIsSync.TryGetValue(normalizeParam, out result))
                {
                    if (result == ParamSyncType.NoSync) paramToIsSync[normalizeParam] = ParamSyncType.SyncAndNoSync;
                }
                else paramToIsSync[normalizeParam] = ParamSyncType.Sync;

                neededSyncParams.Add(param);
            }
        }
    }
}
