/*
 * Turns a group of selected parameters into a list of keyword and fetching-method pairs. It also
 * rewrites sets of standard parameter names and maps groups and topologies to other enum values.
 * The group builders add one entry for the group itself. Only when the group is checked do they
 * walk each component tree recursively and add entries for parameters whose state differs from the
 * group's. The GB200M variant first scans the trees for checked 3-second and 10-minute frequency
 * items and passes those flags to every keyword conversion. The name-set helpers change the
 * caller's HashSet in place, so their effects build on one another in the order the caller runs
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.TreeItems;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DAL;

namespace FENROBEX.Server.DataBase.ComponentDAL {
    /// <summary>
    /// An abstract class of all data access layer component used locally.
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable {

        #region Private Methods
        /// <summary>
        /// The result always starts with the group's own entry. An unchecked group yields exactly
        /// that one entry with NotExist, and its components are not visited.
        /// </summary>
        private List<ParameterKeywordsAndFetchingMethod> GetParamsKeywordsFromCBCGroup(ParametersGroupData group) {
            var res = new List<ParameterKeywordsAndFetchingMethod>();

            // Both optional flags are null here, unlike the GB200M builder, so the conversion gets
            // no 3-second or 10-minute information.
            var grlistKwords = ParameterCodeToKeyWordsMapping.ConvertParameterCodeToKeyWords(group.GroupCode, null, null);
            ParameterKeywordsAndFetchingMethod grPair;
            // A checked group takes the method of its selected action, so a data source other than
            // Summary or Wave throws NotSupportedException out of this builder.
            if (group.IsChecked) {
                grPair = new ParameterKeywordsAndFetchingMethod(ConvertDataSourceTypeToFetchingMethod(group.SelectedGroupAction), grlistKwords);
            } else {
                grPair = new ParameterKeywordsAndFetchingMethod(FetchingMethodEnum.NotExist, grlistKwords);
            }
            res.Add(grPair);

            // Component entries are added after the group entry and in tree order, depth first.
            if (group.IsChecked) {
                foreach (var groupComponent in group.ComponentsNodes) {
                    AddNodeAndSubTreeParamsKeysAndFetchingMethod(groupComponent, group.SelectedGroupAction, ref res);
                }
            }

            return res;
        }

        /// <summary>
        /// Same shape as the CBC builder, but two flags are computed first and passed to the
        /// group's keyword conversion and to every node conversion below it.
        /// </summary>
        private List<ParameterKeywordsAndFetchingMethod> GetParamsKeywordsFromGB200MGroup(ParametersGroupData group) {
            var res = new List<ParameterKeywordsAndFetchingMethod>();

            //figure out if 3 seconds params are needed - needed in case one of the parameters got checked.
            bool doB3SecOn = false;
            // When the group is unchecked, both flags are set to true without searching. When it
            // is checked, a flag becomes true only if some component subtree holds a checked
            // ParameterTreeItem with the matching code.
            if (!group.IsChecked) { //mark that no parameter will be on
                doB3SecOn = true;
            } else {
                foreach (var groupComponent in group.ComponentsNodes) {
                    // Once a match is found, the remaining components are skipped because the flag
                    // stays true.
                    if (!doB3SecOn) {
                        doB3SecOn = FindParameterTypeInSubTree(ParameterGroupTypeEnum.GB200MFrequency3SecWLessThan21, groupComponent);
                    }
                }
            }

            //figure out if 10 minutes params are needed - needed in case one of the parameters got checked.
            bool doB10MinOn = false;
            if (!group.IsChecked) { //mark that no parameter will be on
                doB10MinOn = true;
            } else {
                foreach (var groupComponent in group.ComponentsNodes) {
                    if (!doB10MinOn) {
                        doB10MinOn = FindParameterTypeInSubTree(ParameterGroupTypeEnum.GB200MFrequency10Min, groupComponent);
                    }
                }
            }

            // The flags computed above are passed here together with the group code.
            var grlistKwords = ParameterCodeToKeyWordsMapping.ConvertParameterCodeToKeyWords(group.GroupCode, doB3SecOn, doB10MinOn);
            ParameterKeywordsAndFetchingMethod grPair;
            if (group.IsChecked) {
                grPair = new ParameterKeywordsAndFetchingMethod(ConvertDataSourceTypeToFetchingMethod(group.SelectedGroupAction), grlistKwords);
            } else {
                grPair = new ParameterKeywordsAndFetchingMethod(FetchingMethodEnum.NotExist, grlistKwords);
            }
            res.Add(grPair);

            // The same flags go down the recursion, so the group entry and every node entry are
            // converted with identical flag values.
            if (group.IsChecked) {
                foreach (var groupComponent in group.ComponentsNodes) {
                    AddNodeAndSubTreeParamsKeysAndFetchingMethod(groupComponent, group.SelectedGroupAction, ref res, doB3SecOn, doB10MinOn);
                }
            }

            return res;
        }

        /// <summary>
        /// Visits a node and all its descendants. Only ParameterTreeItem nodes add entries, while
        /// other node types are just passed through to their children. An unchecked parameter gets
        /// NotExist. A checked parameter whose data source equals the group's adds nothing, because
        /// the group entry covers it. Otherwise it gets its own method. Example: with a Summary
        /// group, a checked Wave parameter adds an Extended entry, and a checked Summary parameter
        /// adds none.
        /// </summary>
        private void AddNodeAndSubTreeParamsKeysAndFetchingMethod(BaseParametersTreeItem node, DataSourceTypeEnum groupDataSourceType, ref List<ParameterKeywordsAndFetchingMethod> paramsKeyWords, bool? doB3SecOn = null, bool? doB10MinOn = null) {
            var prmTreeItem = node as ParameterTreeItem;
            if (prmTreeItem != null) {
                if (!prmTreeItem.IsChecked) {
                    //param on it's own.
                    var prmkeys = ParameterCodeToKeyWordsMapping.ConvertParameterCodeToKeyWords(prmTreeItem.TreeItemCode, doB3SecOn, doB10MinOn);
                    var parampair = new ParameterKeywordsAndFetchingMethod(FetchingMethodEnum.NotExist, prmkeys);
                    paramsKeyWords.Add(parampair);
                } else {
                    //if the param fetching method is not the group method - add it with it's own.
                    if (prmTreeItem.SelectedDataSourceType != groupDataSourceType) {
                        var prmkeys = ParameterCodeToKeyWordsMapping.ConvertParameterCodeToKeyWords(prmTreeItem.TreeItemCode, doB3SecOn, doB10MinOn);
                        // This conversion throws for any data source other than Summary or Wave,
                        // which aborts the whole group build.
                        var parampair = new ParameterKeywordsAndFetchingMethod(ConvertDataSourceTypeToFetchingMethod(prmTreeItem.SelectedDataSourceType), prmkeys);
                        paramsKeyWords.Add(parampair);
                    }
                }
            }

            // A null or empty Children collection ends the recursion at this node.
            if (node.Children != null && node.Children.Count > 0) {
                foreach (var subNode in node.Children) {
                    AddNodeAndSubTreeParamsKeysAndFetchingMethod(subNode, groupDataSourceType, ref paramsKeyWords, doB3SecOn, doB10MinOn);
                }
            }
        }

        /// <summary>
        /// Only two data source values are mapped: Summary becomes Summary and Wave becomes
        /// Extended. Any other value throws, and callers let that exception propagate.
        /// </summary>
        private FetchingMethodEnum ConvertDataSourceTypeToFetchingMethod(DataSourceTypeEnum dataSourceTypeEnum) {
            switch (dataSourceTypeEnum) {
                case DataSourceTypeEnum.Summary: return FetchingMethodEnum.Summary;
                case DataSourceTypeEnum.Wave: return FetchingMethodEnum.Extended;
                default:
                    throw new NotSupportedException("Not supported data source type");
            }
        }

        /// <summary>
        /// Returns true if the subtree holds a node with the given code that is a checked
        /// ParameterTreeItem. A node whose code matches stops the descent: if it is not a
        /// ParameterTreeItem or is unchecked, the result is false and its children are not
        /// searched.
        /// </summary>
        private static bool FindParameterTypeInSubTree(ParameterGroupTypeEnum paramType, BaseParametersTreeItem node) {
            if (node.TreeItemCode == paramType) {
                var prmTreeItem = node as ParameterTreeItem;
                if (prmTreeItem == null) {
                    return false;
                }
                if (prmTreeItem.IsChecked) {
                    return true;
                } else {
                    return false;
                }
            }

            // Every child is visited even after a match, and the results are combined with OR.
            bool res = false;
            foreach (var subNode in node.Children) {
                if (FindParameterTypeInSubTree(paramType, subNode)) {
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Builds a new dictionary with the same capacity and key comparer, so key lookups behave
        /// the same. Values are copied by assignment, so reference-type values are shared between
        /// the two dictionaries.
        /// </summary>
        static Dictionary<TKey, TValue> CloneDictionaryCloningValues<TKey, TValue>(Dictionary<TKey, TValue> original) {
            Dictionary<TKey, TValue> ret = new Dictionary<TKey, TValue>(original.Count,
                                                                    original.Comparer);
            foreach (KeyValuePair<TKey, TValue> entry in original) {
                ret.Add(entry.Key, entry.Value);
            }
            return ret;
        }

        /// <summary>
        /// Every group listed in a case maps to AD, State, Status or DD. Any group without a case,
        /// including newly added Group values, falls through to Calc.
        /// </summary>
        private SupportChannelTypeEnum GetChannelTypeFromGroup(Group @group) {
            switch (group) {
                case Group.AnalogDataMinimumAData:
                case Group.AnalogDataMaximumAData:
                case Group.AnalogDataCycAData:
                case Group.LogicalDataData:
                case Group.HarmonicsimpedanceRXHRIH:
                case Group.ActiveFlickerCycData:
                case Group.RapidVoltageChangeOcurredData:
                case Group.RapidVoltageChangeCycData:
                case Group.BinaryDataStatus:
                case Group.Data:
                case Group.SCEMethod1AndMethod2Data:
                case Group.SCEMethod3StatusControl:
                case Group.SCEMethod3CyclicData:
                case Group.LRGControl:
                case Group.TheHarmonicFrequencies:
                case Group.InstantaneousDataCurrentChannels:
                case Group.AnalogDataCycAverageData:
                case Group.LogicalChannelValuesData:
                case Group.SagsAndSwellsPerSummaryBufferRecordData:
                case Group.SagsAndSwellPerWaveExtentionBuffer:
                case Group.BinaryDataInverseCurrents:
                case Group.CycInformationOfRMSInTheInstantaneousData:
                case Group.AvailabilityIndexData:
                case Group.BL61000Time:
                case Group.BL61000Length:
                case Group.LoomingAbsoluteMinuteData:
                case Group.ValuesRelatedToCounters:
                case Group.CycInformationofDipsTablePerPhaseData:
                case Group.CycInformationOfSI:
                case Group.CycInformationOfVoltageAndCurrentChannel:
                case Group.Frequency3SecWGreaterThan21:
                case Group.Frequency10Sec:
                case Group.LogicalParametersData:
                case Group.SagsAndSwellsPerCycleBufferRecordData:
                case Group.RangeParametersData:
                case Group.ElectroMagnechanicMeasurementOfStatus:
                case Group.ElectroMagnechanicMeasuremenCycData:
                case Group.InstantaneousPowerMeasurementData:
                case Group.PowerMeasurement1CycDataData:
                    return SupportChannelTypeEnum.AD;
                case Group.StatusData:
                case Group.StatusAndCommentsFlagsState:
                    return SupportChannelTypeEnum.State;
                case Group.Status:
                    return SupportChannelTypeEnum.Status;
                case Group.HighSpeedChannelData:
                case Group.DisturbanceDirectionDetectionData:
                case Group.DisturbanceDirectionDetectionStatus:
                    return SupportChannelTypeEnum.DD;
                default:
                    return SupportChannelTypeEnum.Calc;
            }
        }

        /// <summary>
        /// Both ThreePhaseShortWye and ThreePhaseDelta map to WYE. Any input value without a case
        /// keeps the initial SinglePhase.
        /// </summary>
        public TopologyEnum PQZTopologyToComplianceTopology(TopologyEnum topologyEnum) {
            var complianceTopology = TopologyEnum.SinglePhase;
            switch (topologyEnum) {
                case TopologyEnum.SinglePhase:
                    complianceTopology = TopologyEnum.SinglePhase;
                    break;
                case TopologyEnum.ThreePhaseShortWye:
                    complianceTopology = TopologyEnum.WYE;
                    break;
                case TopologyEnum.ThreePhaseDelta:
                    complianceTopology = TopologyEnum.WYE;
                    break;
                case TopologyEnum.OpenWyeOpenDelta:
                    complianceTopology = TopologyEnum.OpenWyeOpenDelta;
                    break;
                case TopologyEnum.OpenDelta:
                    complianceTopology = TopologyEnum.OpenDelta;
                    break;
            }
            return complianceTopology;
        }

        /// <summary>
        /// Makes two passes over the name set, first for "STD_" names and then for "MULTI_STD_"
        /// names. Each pass takes snapshots into new lists, so stdParams can be changed while the
        /// lists are iterated. For units other than PQZ and LNConnectPlus, power-factor names
        /// ending in QAVG are removed first. Then each reactive-power "#QAVG" name whose matching
        /// reactive and apparent "#QAVG" names both exist gets a "#QAVG" power-factor name, either
        /// by renaming the existing ones or by adding a new one.
        /// </summary>
        private void AddPowerFactorAvgParameters(string unitType, ref HashSet<string> stdParams) {
            var stdQAvgParams = new List<string>(stdParams.Where(p => p.StartsWith("STD_" + Group.FundmentalReactivePower.ToString()) && p.Contains("#QAVG")));
            var stdQFundParams = new List<string>(stdParams.Where(p => p.StartsWith("STD_" + Group.FundmentalReactivePowerPerHarmonicOrder.ToString()) && p.Contains("#QAVG")));
            var stdKVAAvgParams = new List<string>(stdParams.Where(p => p.StartsWith("STD_" + Group.ApparentPowerPerHarmonicOrder.ToString()) && p.Contains("#QAVG")));
            var stdPFParams = new List<string>(stdParams.Where(p => p.StartsWith("STD_" + Group.PF.ToString())));

            if ((unitType != ComponentUnitTypeEnum.PQZ.ToString())
                && (unitType != ComponentUnitTypeEnum.LNConnectPlus.ToString())) {
                // Removing these names from the snapshot too keeps them out of the rename loop
                // further down.
                var killList = new List<string>(stdPFParams.Where(p => p.EndsWith("QAVG")));
                foreach (var s in killList) {
                    stdPFParams.Remove(s);
                    stdParams.Remove(s);
                }
            }

            foreach (var qAvgParam in stdQAvgParams) {
                // Every name in this list contains "#QAVG", so IndexOf finds a '#'. The part
                // before it is the name stem that is then rewritten to other group prefixes.
                var phasenumber = qAvgParam.Substring(0, qAvgParam.IndexOf("#"));
                var reactiveParam = phasenumber.Replace("STD_" + Group.FundmentalReactivePower.ToString(), "STD_" + Group.FundmentalReactivePowerPerHarmonicOrder.ToString());
                var apparentParam = phasenumber.Replace("STD_" + Group.FundmentalReactivePower.ToString(), "STD_" + Group.ApparentPowerPerHarmonicOrder.ToString());

                // Both counterparts must exist: a reactive-per-harmonic name and an apparent-power
                // name, each starting with the rewritten stem and each carrying "#QAVG".
                if (stdQFundParams.Where(p => p.StartsWith(reactiveParam)).Count() > 0 && stdKVAAvgParams.Where(p => p.StartsWith(apparentParam)).Count() > 0) {
                    var powerFactorParam = phasenumber.Replace("STD_" + Group.FundmentalReactivePower.ToString(), "STD_" + Group.PF.ToString());

                    // This query is evaluated lazily over the snapshot list, not over stdParams,
                    // so removing and adding names in the loop below does not disturb it.
                    var pfparms = stdPFParams.Where(p => p.StartsWith(powerFactorParam));
                    if (pfparms.Count() > 0) {
                        foreach (var pfparm in pfparms) {
                            string newPfParam = pfparm.ToString();
                            newPfParam += "#QAVG";

                            // Removing the old name and adding it again with "#QAVG" appended
                            // swaps it in the set. For example, a name P becomes "P#QAVG".
                            stdParams.Remove(pfparm);
                            stdParams.Add(newPfParam);
                        }
                    } else {
                        // When no power-factor name starts with the stem, a new one made of the
                        // stem plus "#QAVG" is added.
                        powerFactorParam += "#QAVG";
                        stdParams.Add(powerFactorParam);
                    }

                    // True power factor names are only renamed here. Unlike the plain power factor
                    // above, none is added when no existing name matches.
                    var powerFactorTrueParam = phasenumber.Replace("STD_" + Group.FundmentalReactivePower.ToString(), "STD_" + Group.PFTRUE.ToString());

                    var pftrparms = stdPFParams.Where(p => p.StartsWith(powerFactorTrueParam));
                    if (pftrparms.Count() > 0) {
                        foreach (var pftrparm in pftrparms) {
                            string newPftrParam = pftrparm.ToString();
                            newPftrParam += "#QAVG";

                            stdParams.Remove(pftrparm);
                            stdParams.Add(newPftrParam);
                        }
                    }
                }
            }

            // The second pass repeats the same steps for the "MULTI_STD_" per-harmonic groups,
            // reusing the same variables for new snapshots taken after the first pass has changed
            // the set.
            stdQAvgParams = new List<string>(stdParams.Where(p => p.StartsWith("MULTI_STD_" + Group.FundmentalReactivePowerHarmonicPerHarmonic.ToString()) && p.Contains("#QAVG")));
            stdQFundParams = new List<string>(stdParams.Where(p => p.StartsWith("MULTI_STD_" + Group.FundmentalReactivePowerPerHarmonicOrderPerHarmonicOrder.ToString()) && p.Contains("#QAVG")));
            stdKVAAvgParams = new List<string>(stdParams.Where(p => p.StartsWith("MULTI_STD_" + Group.ApparentPowerPerHarmonicOrderPerHarmonicOrder.ToString()) && p.Contains("#QAVG")));
            stdPFParams = new List<string>(stdParams.Where(p => p.StartsWith("MULTI_STD_" + Group.PowerFactorPerHarmonicOrder.ToString())));

            if ((unitType != ComponentUnitTypeEnum.PQZ.ToString())
                           && (unitType != ComponentUnitTypeEnum.LNConnectPlus.ToString())) {
                var killList = new List<string>(stdPFParams.Where(p => p.EndsWith("QAVG")));
                foreach (var s in killList) {
                    stdPFParams.Remove(s);
                    stdParams.Remove(s);
                }
            }

            foreach (var qAvgParam in stdQAvgParams) {
                var phasenumber = qAvgParam.Substring(0, qAvgParam.IndexOf("#"));
                var reactiveParam = phasenumber.Replace("MULTI_STD_" + Group.FundmentalReactivePowerHarmonicPerHarmonic.ToString(), "MULTI_STD_" + Group.FundmentalReactivePowerPerHarmonicOrderPerHarmonicOrder.ToString());
                var apparentParam = phasenumber.Replace("MULTI_STD_" + Group.FundmentalReactivePowerHarmonicPerHarmonic.ToString(), "MULTI_STD_" + Group.ApparentPowerPerHarmonicOrderPerHarmonicOrder.ToString());

                if (stdQFundParams.Where(p => p.StartsWith(reactiveParam)).Count() > 0 && stdKVAAvgParams.Where(p => p.StartsWith(apparentParam)).Count() > 0) {
                    // The stem begins with "MULTI_STD_", which contains "STD_" followed by the
                    // group name. Replacing the "STD_" form therefore swaps the group name and
                    // keeps the leading "MULTI_". There is no true power factor step in this pass.
                    var powerFactorParam = phasenumber.Replace("STD_" + Group.FundmentalReactivePowerHarmonicPerHarmonic.ToString(), "STD_" + Group.PowerFactorPerHarmonicOrder.ToString());
                    var pfparms = stdPFParams.Where(p => p.StartsWith(powerFactorParam));
                    if (pfparms.Count() > 0) {
                        foreach (var pfparm in pfparms) {
                            string newPfParam = pfparm.ToString();
                            newPfParam += "#QAVG";

                            stdParams.Remove(pfparm);
                            stdParams.Add(newPfParam);
                        }
                    } else {
                        powerFactorParam += "#QAVG";
                        stdParams.Add(powerFactorParam);
                    }
                }
            }
        }

        /// <summary>
        /// Derives a DF name for each THD-style name in the set. A name qualifies when it has the
        /// "STD_HarmonicsimpedanceRXHRIH_" prefix, a "_BCYC_" or "_BHCYC_" marker, one of the six
        /// UI tokens, and "_FEEDER". The candidates are snapshotted first so the set can grow in
        /// the loop. Because the set is a HashSet, adding a name that already exists leaves it
        /// unchanged.
        /// </summary>
        private void AddDistortionFactorParameters(ref HashSet<string> stdParams) {
            var thdParams = new List<string>(stdParams.Where(p => p.StartsWith("STD_" + Group.HarmonicsimpedanceRXHRIH.ToString() + "_")
                                                                    && ((p.Contains("_BCYC_") || p.Contains("_BHCYC_")) && (p.Contains("_UI1_") || p.Contains("_UI2_") || p.Contains("_UI3_") || p.Contains("_UI12_") || p.Contains("_UI23_") || p.Contains("_UI31_")))
                                                                    && p.Contains("_FEEDER")));

            foreach (var phaseComNumber in thdParams) {
                //create DF parameter out off THD parameter
                var dfparam = phaseComNumber.Replace("_THD_", "_DF_");
                // The surrounding underscores keep "_UI1_" from matching inside "_UI12_". Each
                // pair of tokens, such as UI1 and UI12, maps to one UP token.
                if (phaseComNumber.Contains("_UI1_")) {
                    dfparam = dfparam.Replace("_UI1_", "_UP1_");
                }

                if (phaseComNumber.Contains("_UI12_")) {
                    dfparam = dfparam.Replace("_UI12_", "_UP1_");
                }

                if (phaseComNumber.Contains("_UI2_")) {
                    dfparam = dfparam.Replace("_UI2_", "_UP2_");
                }

                if (phaseComNumber.Contains("_UI23_")) {
                    dfparam = dfparam.Replace("_UI23_", "_UP2_");
                }

                if (phaseComNumber.Contains("_UI3_")) {
                    dfparam = dfparam.Replace("_UI3_", "_UP3_");
                    // For a phase-3 token, an extra "_UP123_" variant is added alongside the
                    // "_UP3_" name. Example: a name with "_THD_" and "_UI31_" yields one name with
                    // "_DF_" and "_UP3_" and another with "_DF_" and "_UP123_".
                    stdParams.Add((dfparam.Clone() as string).Replace("_UP3_", "_UP123_"));
                }

                if (phaseComNumber.Contains("_UI31_")) {
                    dfparam = dfparam.Replace("_UI31_", "_UP3_");
                    stdParams.Add((dfparam.Clone() as string).Replace("_UP3_", "_UP123_"));
                }

                // The single-phase DF name is added for every candidate, including the phase-3
                // ones that also got a UP123 variant above.
                stdParams.Add(dfparam);
            }
        }

        /// <summary>
        /// Reads the nominal-frequency configuration for the time range. If any value in it is a
        /// double equal to exactly 50, every "MULTI_STD_TheHarmonicFrequencies" name has "0:1023"
        /// replaced by "0:511". A null or empty configuration, or values of another type, leave the
        /// set unchanged.
        /// </summary>
        private void RemoveHarmonicsParametersAccordingToFreqNominal(long startTime, long endTime, ref HashSet<string> standardParameters) {
            var fregNom = GetConfigurationByTime(new StandardConfiguration(StandardConfigurationEnum.FrequencyNominal, FENROBEXType.VBINARY), startTime, endTime);
            if (fregNom != null && fregNom.Count > 0) {
                var hz50Involved = false;
                foreach (var vt in fregNom) {
                    if (vt != null && vt.Value != null) {
                        // Values that are not FENROBEXValue<double> are skipped rather than
                        // converted.
                        var dValue = vt.Value as FENROBEXValue<double>;
                        if (dValue != null && dValue.Value == 50) {
                            hz50Involved = true;
                            break;
                        }
                    }
                }

                // The rewritten names are collected into a separate set first, because
                // standardParameters cannot be changed while it is being enumerated.
                if (hz50Involved) {
                    HashSet<string> updatedStr = new HashSet<string>();
                    foreach (var s in standardParameters) {
                        if (s.StartsWith("MULTI_STD_" + Group.TheHarmonicFrequencies.ToString())) {
                            // Names that do not contain "0:1023" come through unchanged and are
                            // added back after the removal below.
                            var updated = s.Replace("0:1023", "0:511");
                            updatedStr.Add(updated);
                        }
                    }

                    // The old names are removed before the rewritten ones are added, so the
                    // "0:1023" form is not left beside the "0:511" form.
                    standardParameters.RemoveWhere(p => p.Contains("MULTI_STD_" + Group.TheHarmonicFrequencies.ToString()));
                    foreach (var u in updatedStr) {
                        standardParameters.Add(u);
                    }
                }
            }
        }
        #endregion
    }
}
