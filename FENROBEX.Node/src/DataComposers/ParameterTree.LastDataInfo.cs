/*
 * Keeps the parameter tree in step with the latest binary info record read through the data layer.
 * InitiateLastDataInfo asks GetLastDataInfo for a record. When that record is non-null and differs
 * from the cached _LastInfo, it caches it, lets SetLastDataValues derive the visibility flags and
 * the harmonic limit from it, and sets _IsInvalid. SetLastDataValues reads only _LastInfo, so the
 * record must be cached before it runs. Separately, the configuration-change handler calls
 * Invalidate when one of three configuration keys changes.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.DAL;
using System.Xml.Schema;
using FENROBEX.DAL.Database;
using FENROBEX.DAL.Request;
using System.ServiceModel;

namespace FENROBEX.Node.DataComposers
{
    public partial class ParameterTree
    {
        private void InitiateLastDataInfo()
        {
            //Get Last Data Info
            BinaryInfoRecord info = GetLastDataInfo();

            // The record is refreshed only when nothing is cached yet or the new record is not
            // equal to the cached one by Equals, so an unchanged record leaves the flags and
            // _IsInvalid untouched.
            if (_LastInfo == null || !_LastInfo.Equals(info))
            {
                // A null result from a failed or empty read keeps the previous record and flags.
                // If nothing was cached, _LastInfo stays null.
                if (info != null)
                {
                    // This must be assigned before SetLastDataValues, which reads every value from
                    // _LastInfo.
                    _LastInfo = info;
                    SetLastDataValues();
                    _IsInvalid = true;
                }
            }
        }

        /// <summary>
        /// Returns the BinaryInfoRecord from a single LastDataInfoRequest, or null if the request
        /// throws, the package is empty, or no item is a BinaryInfoRecord.
        /// </summary>
        private BinaryInfoRecord GetLastDataInfo()
        {
            BinaryInfoRecord info = null;

            try
            {
                LastDataInfoRequest request = new LastDataInfoRequest();

                DALRequestPackage dalRequestPackage = new DALRequestPackage();
                dalRequestPackage.AddRequest(request);
                Package package = _DAL.RequestData(dalRequestPackage);

                // An empty package throws here, but the catch below swallows it, so callers only
                // ever see a null result.
                if (package.Items.Count == 0)
                {
                    throw new Exception("Fail to get data");
                }
                else
                {
                    List<PQBinaryRecord> pqDataList = new List<PQBinaryRecord>();
                    // Every item is scanned without breaking, so if the package holds several
                    // BinaryInfoRecords, the last one is returned.
                    for (int index = 0; index < package.Items.Count; ++index)
                    {
                        if (package.Items[index] is BinaryInfoRecord)
                        {
                            info = package.Items[index] as BinaryInfoRecord;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return info;
        }

        /// <summary>
        /// Precondition: _LastInfo is non-null, which InitiateLastDataInfo guarantees before
        /// calling.
        /// </summary>
        private void SetLastDataValues()
        {
            //Set the visible value

            switch (_LastInfo.Topology)
            {
                // Single line-to-neutral shows only the VN, IN, V1, I1 and PowerL1 entries and
                // hides every other group.
                case NetworkTopology.SingleLN:
                    _VisibleStatusVoltageDelta = FALSE;
                    _VisibleStatusCurrentDelta = FALSE;
                    _VisibleStatusCurrentWYE = FALSE;
                    _VisibleStatusVoltageWYE = FALSE;
                    _VisibleStatusVN = TRUE;
                    _VisibleStatusIN = TRUE;
                    _VisibleStatusV1 = TRUE;
                    _VisibleStatusV12 = FALSE;
                    _VisibleStatusI1 = TRUE;
                    _VisibleStatusPowerL1 = TRUE;
                    _VisibleStatusPowerL12 = FALSE;
                    _VisableUnbalance = FALSE;
                    _VisableTotalPower = FALSE;
                    break;
                // TRI shows the line-to-line V12 and PowerL12 entries together with I1, and hides
                // the neutral and single-phase voltage entries.
                case NetworkTopology.TRI:
                    _VisibleStatusVoltageDelta = FALSE;
                    _VisibleStatusCurrentDelta = FALSE;
                    _VisibleStatusCurrentWYE = FALSE;
                    _VisibleStatusVoltageWYE = FALSE;
                    _VisibleStatusVN = FALSE;
                    _VisibleStatusIN = FALSE;
                    _VisibleStatusV1 = FALSE;
                    _VisibleStatusV12 = TRUE;
                    _VisibleStatusI1 = TRUE;
                    _VisibleStatusPowerL1 = FALSE;
                    _VisibleStatusPowerL12 = TRUE;
                    _VisableUnbalance = FALSE;
                    _VisableTotalPower = FALSE;
                    break;
                case NetworkTopology.Delta:
                    _VisibleStatusVoltageDelta = TRUE;
                    _VisibleStatusCurrentDelta = TRUE;
                    _VisibleStatusCurrentWYE = FALSE;
                    _VisibleStatusVoltageWYE = FALSE;
                    _VisibleStatusVN = FALSE;
                    _VisibleStatusIN = FALSE;
                    _VisibleStatusV1 = FALSE;
                    _VisibleStatusV12 = TRUE;
                    _VisibleStatusI1 = FALSE;
                    _VisibleStatusPowerL1 = FALSE;
                    _VisibleStatusPowerL12 = TRUE;
                    _VisableTotalPower = TRUE;
                    break;
                case NetworkTopology.Wye:
                    _VisibleStatusVoltageDelta = FALSE;
                    _VisibleStatusCurrentDelta = FALSE;
                    _VisibleStatusCurrentWYE = TRUE;
                    _VisibleStatusVoltageWYE = TRUE;
                    _VisibleStatusVN = TRUE;
                    _VisibleStatusIN = TRUE;
                    _VisibleStatusV1 = TRUE;
                    _VisibleStatusV12 = FALSE;
                    _VisibleStatusI1 = TRUE;
                    _VisibleStatusPowerL1 = TRUE;
                    _VisibleStatusPowerL12 = FALSE;
                    _VisableTotalPower = TRUE;
                    break;
                // ARON hides every per-entry flag and keeps only the total power visible.
                case NetworkTopology.ARON:
                    _VisibleStatusVoltageDelta = FALSE;
                    _VisibleStatusCurrentDelta = FALSE;
                    _VisibleStatusCurrentWYE = FALSE;
                    _VisibleStatusVoltageWYE = FALSE;
                    _VisibleStatusVN = FALSE;
                    _VisibleStatusIN = FALSE;
                    _VisibleStatusV1 = FALSE;
                    _VisibleStatusV12 = FALSE;
                    _VisibleStatusI1 = FALSE;
                    _VisibleStatusPowerL1 = FALSE;
                    _VisibleStatusPowerL12 = FALSE;
                    _VisableUnbalance = FALSE;
                    _VisableTotalPower = TRUE;
                    break;
                // Any topology value not matched above turns every flag on, so an unrecognised
                // topology shows everything rather than hiding data.
                default:
                    _VisibleStatusVoltageDelta = TRUE;
                    _VisibleStatusCurrentDelta = TRUE;
                    _VisibleStatusCurrentWYE = TRUE;
                    _VisibleStatusVoltageWYE = TRUE;
                    _VisibleStatusVN = TRUE;
                    _VisibleStatusIN = TRUE;
                    _VisibleStatusV1 = TRUE;
                    _VisibleStatusV12 = TRUE;
                    _VisibleStatusI1 = TRUE;
                    _VisibleStatusPowerL1 = TRUE;
                    _VisibleStatusPowerL12 = TRUE;
                    _VisableUnbalance = TRUE;
                    _VisableTotalPower = TRUE;
                    break;
            }

            // The four technologies listed first hide V5. MiniDSPExpanded2500_5_00 and any
            // unlisted technology show it.
            switch (_LastInfo.Technology)
            {
                case Technology.QWavePqNodeDCT_3_2:
                case Technology.SSPExpanded2500_4_40:
                case Technology.NanoExpanded2500_4_42:
                case Technology.NanoExpandedStudy_4_43:
                    _VisibleStatusV5 = FALSE;
                    break;
                case Technology.MiniDSPExpanded2500_5_00:
                    _VisibleStatusV5 = TRUE;
                    break;
                default:
                    _VisibleStatusV5 = TRUE;
                    break;
            }

            // A NaN nominal I5 means no I5 nominal is available, so the I5 entry is hidden. Any
            // real number, including 0, shows it.
            if (double.IsNaN(_LastInfo.NominalI5))
            {
                _VisibleStatusI5 = FALSE;
            }
            else
            {
                _VisibleStatusI5 = TRUE;
            }

            // Only a 50 Hz nominal frequency selects the 50 Hz harmonic limit. Every other
            // frequency value falls to the 60 Hz limit.
            if (_LastInfo.FrequencyNominal == Node.Common.Data.Enums.BaseFrequency.Freq50Hz)
            {
                _MaxNumberOfHarmonics = MAX_HARMONICS_IN_50HZ;
            }
            else
            {
                _MaxNumberOfHarmonics = MAX_HARMONICS_IN_60HZ;
            }
        }

        /// <summary>
        /// Neither the sender nor the new value is read. Only the key name decides whether the tree
        /// is invalidated.
        /// </summary>
        private void Configuration_eConfigChanged(Configuration prmSender, string prmConfigParma, string prmNewValue)
        {
            switch (prmConfigParma)
            {
                // These three keys trigger Invalidate. Any other configuration key is ignored.
                case "NODE_VIRTUAL_NAME":
                case "NODE_DESCRIPTION":
                case "ExtendedFeatures_bool":
                    Invalidate();
                    break;
            }
        }
    }
}
