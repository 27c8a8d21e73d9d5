/*
 * Maps each supported electrical topology to fixed lists of parameter-name suffixes for a source,
 * a network and feeders, where every suffix starts with an underscore and ends with '#'. All lists
 * are static fields built once when the type initializes and are shared by every caller.
 * GetParametersPostfixAndPrefixForTopology returns fresh copies of the network and feeder lists,
 * the shared source list and a new empty prefix list. GetAllFeedersParameterPostfix returns the
 * static feeder list instances themselves. Both choose a full feeder list or a shorter "empty" one
 * from the isEmpty flag, and both throw NotSupportedException for any topology outside the five
 * they switch on.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.Managers.Configurations.Utils
{
    /// <summary>
    /// Holds no instance state: every member is static, so all lookups go through the class name
    /// and the tables are shared across callers, which is why the lists must stay unchanged after
    /// initialization.
    /// </summary>
    public class TopologyParametersUtil
    {
        /// <summary>
        /// Single source suffix, the same for every topology; it is handed out by reference rather
        /// than copied, so a caller that adds to the returned list changes it for every later call.
        /// </summary>
        static List<string> sourcePostFix = new List<string>() { "_SRC_#" };

        #region network
        /// <summary>
        /// Network suffixes for Single_Phase_LN, 4 entries. '_UVDC_NET_#' is in this and in each of
        /// the other four network lists, so it is returned whatever topology is chosen.
        /// </summary>
        static List<string> singlePhaseLNPostfixNetwork = new List<string>() {
                                                            "_UV1N_NET_#"
                                                              , "_UVN_NET_#"
                                                              , "_UL1_NET_#"
                                                              , "_UVDC_NET_#"
                                                            };

        /// <summary>
        /// Network suffixes for Single_Phase_LL, 5 entries; unlike the LN list it has no '_UV1N' or
        /// '_UVN' entry and uses the '1G' and '2G' voltages plus the '12' pair instead.
        /// </summary>
        static List<string> singlePhaseLLPostfixNetwork = new List<string>() {
                                                              "_UV12_NET_#"
                                                              , "_UL12_NET_#"
                                                              , "_UVDC_NET_#"
                                                              , "_UV1G_NET_#"
                                                              , "_UV2G_NET_#"
                                                            };

        /// <summary>
        /// Network suffixes for ThreePhaseWYE, 17 entries: UV and UL groups of four each (per-phase
        /// with N, then the 12/23/31/123 pairs) plus '_UVDC_NET_#'.
        /// </summary>
        static List<string> threePhaseWYEPostfixNetwork = new List<string>() {
                                                              "_UV1N_NET_#"
                                                              , "_UV2N_NET_#"
                                                              , "_UV3N_NET_#"
                                                              , "_UVN_NET_#"

                                                              , "_UV12_NET_#"
                                                              , "_UV23_NET_#"
                                                              , "_UV31_NET_#"
                                                              , "_UV123_NET_#"

                                                              , "_UL1_NET_#"
                                                              , "_UL2_NET_#"
                                                              , "_UL3_NET_#"
                                                              , "_ULN_NET_#"

                                                              , "_UL12_NET_#"
                                                              , "_UL23_NET_#"
                                                              , "_UL31_NET_#"
                                                              , "_UL123_NET_#"

                                                              , "_UVDC_NET_#"
                                                            };

        /// <summary>
        /// Network suffixes for ThreePhaseDelta, 15 entries; where the WYE list has the
        /// N-referenced voltages this one has '1G', '2G' and '3G', and it has no '_ULN_NET_#',
        /// which is why it is two shorter than the WYE list (17).
        /// </summary>
        static List<string> threePhaseDeltaPostfixNetwork = new List<string>() {
                                                              "_UV1G_NET_#"
                                                              , "_UV2G_NET_#"
                                                              , "_UV3G_NET_#"

                                                              , "_UV12_NET_#"
                                                              , "_UV23_NET_#"
                                                              , "_UV31_NET_#"
                                                              , "_UV123_NET_#"

                                                              , "_UL1_NET_#"
                                                              , "_UL2_NET_#"
                                                              , "_UL3_NET_#"
                                                              , "_UL12_NET_#"
                                                              , "_UL23_NET_#"
                                                              , "_UL31_NET_#"
                                                              , "_UL123_NET_#"

                                                              , "_UVDC_NET_#"
                                                            };

        /// <summary>
        /// Network suffixes used for TwoPhaseSplit, 9 entries: phases 1 and 2 with N, and only the
        /// '12' pair, where the three-phase lists also carry 23, 31 and 123.
        /// </summary>
        static List<string> trSplitPostfixNetwork = new List<string>() {
                                                              "_UV1N_NET_#"
                                                              , "_UV2N_NET_#"
                                                              , "_UVN_NET_#"

                                                              , "_UV12_NET_#"

                                                              , "_UL1_NET_#"
                                                              , "_UL2_NET_#"
                                                              , "_ULN_NET_#"

                                                              , "_UL12_NET_#"

                                                              , "_UVDC_NET_#"
                                                            };
        #endregion

        #region feeder
        /// <summary>
        /// Full feeder suffixes for Single_Phase_LN, 7 entries, used when isEmpty is false; like
        /// each full feeder list it contains '_UPDC_FEEDER_#', which none of the empty lists do.
        /// </summary>
        static List<string> singlePhaseLNPostfixFeeder = new List<string>() {
                                                         "_UI1_FEEDER_#"
                                                        , "_UIN_FEEDER_#"
                                                        , "_UP1_FEEDER_#"
                                                        , "_UPDC_FEEDER_#"
                                                        , "_UV1N_FEEDER_#"
                                                        , "_UVN_FEEDER_#"
                                                        , "_UL1_FEEDER_#"
                                                    };
        /// <summary>
        /// Full feeder suffixes for Single_Phase_LL, 8 entries; the current and voltage entries use
        /// the '12' pair and the '1G'/'2G' voltages rather than N.
        /// </summary>
        static List<string> singlePhaseLLPostfixFeeder = new List<string>() {
                                                          "_UI1_FEEDER_#"
                                                        , "_UI12_FEEDER_#"
                                                        , "_UP1_FEEDER_#"
                                                        , "_UPDC_FEEDER_#"
                                                        , "_UV1G_FEEDER_#"
                                                        , "_UV2G_FEEDER_#"
                                                        , "_UV12_FEEDER_#"
                                                        , "_UL12_FEEDER_#"
                                                    };
        /// <summary>
        /// Full feeder suffixes for ThreePhaseWYE, 26 entries in UI, UP, UV and UL groups; each
        /// group covers the three phases, and the UI, UV and UL groups also include N.
        /// </summary>
        static List<string> threePhaseWYEPostfixFeeder = new List<string>() {
                                                          "_UI1_FEEDER_#"
                                                        , "_UI2_FEEDER_#"
                                                        , "_UI3_FEEDER_#"
                                                        , "_UIN_FEEDER_#"
                                                        , "_UI123_FEEDER_#"

                                                        , "_UPDC_FEEDER_#"
                                                        , "_UP1_FEEDER_#"
                                                        , "_UP2_FEEDER_#"
                                                        , "_UP3_FEEDER_#"
                                                        , "_UP123_FEEDER_#"

                                                        , "_UV1N_FEEDER_#"
                                                        , "_UV2N_FEEDER_#"
                                                        , "_UV3N_FEEDER_#"
                                                        , "_UVN_FEEDER_#"

                                                        , "_UV12_FEEDER_#"
                                                        , "_UV23_FEEDER_#"
                                                        , "_UV31_FEEDER_#"
                                                        , "_UV123_FEEDER_#"

                                                        , "_UL1_FEEDER_#"
                                                        , "_UL2_FEEDER_#"
                                                        , "_UL3_FEEDER_#"
                                                        , "_ULN_FEEDER_#"
                                                        , "_UL12_FEEDER_#"
                                                        , "_UL23_FEEDER_#"
                                                        , "_UL31_FEEDER_#"
                                                        , "_UL123_FEEDER_#"
                                                    };
        /// <summary>
        /// Full feeder suffixes for TwoPhaseSplit, 14 entries covering phases 1, 2 and N, with
        /// '_UV12' and '_UL12' as the only pair entries.
        /// </summary>
        static List<string> trSplitPostfixFeeder = new List<string>() {
                                                          "_UI1_FEEDER_#"
                                                        , "_UI2_FEEDER_#"
                                                        , "_UIN_FEEDER_#"

                                                        , "_UPDC_FEEDER_#"
                                                        , "_UP1_FEEDER_#"
                                                        , "_UP2_FEEDER_#"

                                                        , "_UV1N_FEEDER_#"
                                                        , "_UV2N_FEEDER_#"
                                                        , "_UVN_FEEDER_#"
                                                        , "_UV12_FEEDER_#"

                                                        , "_UL1_FEEDER_#"
                                                        , "_UL2_FEEDER_#"
                                                        , "_ULN_FEEDER_#"
                                                        , "_UL12_FEEDER_#"
                                                    };
        /// <summary>
        /// Full feeder suffixes for ThreePhaseDelta, 26 entries, the same count as the WYE list,
        /// but with '12', '23' and '31' current entries in place of '_UIN' and 'G' voltages in
        /// place of the N ones.
        /// </summary>
        static List<string> threePhaseDeltaPostfixFeeder = new List<string>() {
                                                            "_UI1_FEEDER_#"
                                                            , "_UI2_FEEDER_#"
                                                            , "_UI3_FEEDER_#"
                                                            , "_UI12_FEEDER_#"
                                                            , "_UI23_FEEDER_#"
                                                            , "_UI31_FEEDER_#"
                                                            , "_UV123_FEEDER_#"
                                                            , "_UI123_FEEDER_#"

                                                            , "_UPDC_FEEDER_#"
                                                            , "_UP1_FEEDER_#"
                                                            , "_UP2_FEEDER_#"
                                                            , "_UP3_FEEDER_#"
                                                            , "_UP123_FEEDER_#"

                                                            , "_UV1G_FEEDER_#"
                                                            , "_UV2G_FEEDER_#"
                                                            , "_UV3G_FEEDER_#"
                                                            , "_UV12_FEEDER_#"
                                                            , "_UV23_FEEDER_#"
                                                            , "_UV31_FEEDER_#"

                                                            , "_UL1_FEEDER_#"
                                                            , "_UL2_FEEDER_#"
                                                            , "_UL3_FEEDER_#"
                                                            , "_UL12_FEEDER_#"
                                                            , "_UL23_FEEDER_#"
                                                            , "_UL31_FEEDER_#"
                                                            , "_UL123_FEEDER_#"
                                                        };

        /// <summary>
        /// Reduced ThreePhaseDelta feeder list, chosen when isEmpty is true: 7 entries, all '_UV'
        /// voltage suffixes, and each of them also appears in the full Delta feeder list, so the
        /// empty set is a strict subset of the full one.
        /// </summary>
        static List<string> threePhaseDeltaPostfixEmptyFeeder = new List<string>() {
                                                                  "_UV1G_FEEDER_#"
                                                                , "_UV2G_FEEDER_#"
                                                                , "_UV3G_FEEDER_#"
                                                                , "_UV12_FEEDER_#"
                                                                , "_UV23_FEEDER_#"
                                                                , "_UV31_FEEDER_#"
                                                                , "_UV123_FEEDER_#"
                                                            };
        /// <summary>
        /// Reduced TwoPhaseSplit feeder list, 4 '_UV' entries, each also present in the 14-entry
        /// full list.
        /// </summary>
        static List<string> trSplitPostfixEmptyFeeder = new List<string>() {
                                                         "_UV1N_FEEDER_#"
                                                        , "_UV2N_FEEDER_#"
                                                        , "_UVN_FEEDER_#"
                                                        , "_UV12_FEEDER_#"
                                                    };
        /// <summary>
        /// Reduced ThreePhaseWYE feeder list, 8 '_UV' entries: the four N-referenced voltages and
        /// the four pair voltages from the full 26-entry list.
        /// </summary>
        static List<string> threePhaseWYEPostfixEmptyFeeder = new List<string>() {
                                                               "_UV1N_FEEDER_#"
                                                              , "_UV2N_FEEDER_#"
                                                              , "_UV3N_FEEDER_#"
                                                              , "_UVN_FEEDER_#"

                                                              , "_UV12_FEEDER_#"
                                                              , "_UV23_FEEDER_#"
                                                              , "_UV31_FEEDER_#"
                                                              , "_UV123_FEEDER_#"
                                                            };
        /// <summary>
        /// Reduced Single_Phase_LL feeder list, 3 '_UV' entries, all taken from the full 8-entry
        /// list.
        /// </summary>
        static List<string> singlePhaseLLPostfixEmptyFeeder = new List<string>() {
                                                               "_UV12_FEEDER_#"
                                                              , "_UV1G_FEEDER_#"
                                                              , "_UV2G_FEEDER_#"
                                                            };
        /// <summary>
        /// Reduced Single_Phase_LN feeder list, 2 entries, the smallest table here; both are also
        /// in the full 7-entry list.
        /// </summary>
        static List<string> singlePhaseLNPostfixEmptyFeeder = new List<string>() {
                                                               "_UV1N_FEEDER_#"
                                                              , "_UVN_FEEDER_#"
                                                            };
        #endregion
        /// <summary>
        /// Fills all four out lists for one topology. networkPostfix and feederPostfix are new List
        /// copies built from the static tables, so callers may add or remove entries freely;
        /// sourcePostfix is not copied. Example: ThreePhaseWYE with isEmpty false yields 1 source,
        /// 17 network and 26 feeder suffixes; with isEmpty true the feeder count drops to 8 while
        /// the network list stays at 17.
        /// </summary>
        public static void GetParametersPostfixAndPrefixForTopology(TopologyEnum topology, bool isEmpty,
                                      out List<string> sourcePostfix, out List<string> networkPostfix, out List<string> feederPostfix, out List<string> feederPrefix)
        {
            // Set before the switch so it is assigned on every path that returns normally; on the
            // throwing path the caller never reads any out value.
            sourcePostfix = TopologyParametersUtil.sourcePostFix;
            // Each case sets networkPostfix and feederPostfix before its break, which the compiler
            // requires for out parameters on every non-throwing path.
            switch (topology)
            {
                case TopologyEnum.Single_Phase_LN:
                    // Copying through the List constructor gives the caller its own list, so later
                    // edits do not alter the static table.
                    networkPostfix = new List<string>(TopologyParametersUtil.singlePhaseLNPostfixNetwork);
                    // isEmpty only changes which feeder table is used; the network list is the
                    // same either way.
                    if (!isEmpty)
                        feederPostfix = new List<string>(TopologyParametersUtil.singlePhaseLNPostfixFeeder);
                    else
                        feederPostfix = new List<string>(TopologyParametersUtil.singlePhaseLNPostfixEmptyFeeder);
                    break;
                // TwoPhaseSplit is served by the trSplit tables; the enum name and field names
                // differ, but this case is the only link between them.
                case TopologyEnum.TwoPhaseSplit:
                    // Copied like the other cases, so the 9-entry network list can be changed by
                    // the caller without affecting later calls.
                    networkPostfix = new List<string>(TopologyParametersUtil.trSplitPostfixNetwork);
                    if (!isEmpty)
                        feederPostfix = new List<string>(TopologyParametersUtil.trSplitPostfixFeeder);
                    else
                        feederPostfix = new List<string>(TopologyParametersUtil.trSplitPostfixEmptyFeeder);
                    break;
                case TopologyEnum.ThreePhaseWYE:
                    // For WYE the choice at isEmpty picks between 26 and 8 feeder suffixes.
                    networkPostfix = new List<string>(TopologyParametersUtil.threePhaseWYEPostfixNetwork);
                    if (!isEmpty)
                        feederPostfix = new List<string>(TopologyParametersUtil.threePhaseWYEPostfixFeeder);
                    else
                        feederPostfix = new List<string>(TopologyParametersUtil.threePhaseWYEPostfixEmptyFeeder);
                    break;

                // Single_Phase_LL is handled after the three-phase cases, but switch order has no
                // effect because each case matches one distinct value.
                case TopologyEnum.Single_Phase_LL:
                    networkPostfix = new List<string>(TopologyParametersUtil.singlePhaseLLPostfixNetwork);
                    if (!isEmpty)
                        feederPostfix = new List<string>(TopologyParametersUtil.singlePhaseLLPostfixFeeder);
                    else
                        feederPostfix = new List<string>(TopologyParametersUtil.singlePhaseLLPostfixEmptyFeeder);
                    break;
                case TopologyEnum.ThreePhaseDelta:
                    // Delta network list is copied like the rest; isEmpty picks between the
                    // 26-entry and 7-entry feeder lists below.
                    networkPostfix = new List<string>(TopologyParametersUtil.threePhaseDeltaPostfixNetwork);
                    if (!isEmpty)
                        feederPostfix = new List<string>(TopologyParametersUtil.threePhaseDeltaPostfixFeeder);
                    else
                        feederPostfix = new List<string>(TopologyParametersUtil.threePhaseDeltaPostfixEmptyFeeder);
                    break;
                default:
                    // Reached for any TopologyEnum value besides the five cases above, including
                    // an undefined integer cast to the enum.
                    throw new NotSupportedException("Not supported topology");
            }
            // Always a new, empty list: no topology contributes prefixes, so a caller iterating it
            // does nothing, but it can add its own entries safely.
            feederPrefix = new List<string>();
        }

        /// <summary>
        /// Same topology and isEmpty selection as GetParametersPostfixAndPrefixForTopology, but
        /// feeders only, and it returns the static list itself rather than a copy. Modifying the
        /// result therefore changes what every later call here returns and what the other method
        /// copies from then on. Example: TwoPhaseSplit with isEmpty true returns the 4-entry
        /// trSplit empty list.
        /// </summary>
        public static List<string> GetAllFeedersParameterPostfix(TopologyEnum topology, bool isEmpty)
        {
            // Every case returns directly, so no break is needed and control never falls out of
            // the switch.
            switch (topology)
            {
                case TopologyEnum.Single_Phase_LN:
                    // Full feeder list when isEmpty is false, reduced voltage-only list when it is
                    // true, matching the choice made in the other method.
                    if (!isEmpty)
                        return TopologyParametersUtil.singlePhaseLNPostfixFeeder;
                    else
                        return TopologyParametersUtil.singlePhaseLNPostfixEmptyFeeder;
                case TopologyEnum.TwoPhaseSplit:
                    if (!isEmpty)
                        return TopologyParametersUtil.trSplitPostfixFeeder;
                    else
                        return TopologyParametersUtil.trSplitPostfixEmptyFeeder;
                case TopologyEnum.ThreePhaseWYE:
                    if (!isEmpty)
                        return TopologyParametersUtil.threePhaseWYEPostfixFeeder;
                    else
                        return TopologyParametersUtil.threePhaseWYEPostfixEmptyFeeder;

                case TopologyEnum.Single_Phase_LL:
                    if (!isEmpty)
                        return TopologyParametersUtil.singlePhaseLLPostfixFeeder;
                    else
                        return TopologyParametersUtil.singlePhaseLLPostfixEmptyFeeder;
                case TopologyEnum.ThreePhaseDelta:
                    if (!isEmpty)
                        return TopologyParametersUtil.threePhaseDeltaPostfixFeeder;
                    else
                        return TopologyParametersUtil.threePhaseDeltaPostfixEmptyFeeder;

                // Unsupported topologies throw the same NotSupportedException as the other method,
                // so the two stay consistent about which topologies exist.
                default:
                    throw new NotSupportedException("Not supported topology");
            }
        }
    }
}
