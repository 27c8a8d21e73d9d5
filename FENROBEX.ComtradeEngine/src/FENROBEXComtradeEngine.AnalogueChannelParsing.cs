/*
 * Turns the fields of one analogue channel line from a COMTRADE configuration into a
 * ComtradeAnalogueSignal. It works in stages: the five required fields, a channel tag guessed from
 * the name, phase and units, a network and feeder slot, units and a unit multiplier, a voltage
 * flag, the optional numeric fields, and a last filter that can mark the channel to be skipped.
 * The tag is refined step by step, so a later stage may overwrite what an earlier one chose. Slots
 * come from engine fields (_tagToFeederNetwork, _lastNetworkFeeder, _lastFeeder,
 * _feederNetworkNameToID) that persist between calls, so a channel's slot depends on which
 * channels were parsed before it and in what order. A malformed index or optional numeric field
 * raises an exception rather than taking a default, with the time skew as the one exception.
 */
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FENROBEX.ComtradeEngine
{
    public partial class FENROBEXComtradeEngine
    {
        #region Private Methods

        /// <summary>
        /// Expects one channel line already split into fields, in file order. The result is
        /// returned even when SkipChannel is set, so callers must check that flag. When the units
        /// are empty and no tag is found, it returns early, before the optional fields are read,
        /// and leaves multiplier, offset, skew, range, factors and PS identifier unset by this
        /// method.
        /// </summary>
        private ComtradeAnalogueSignal ParseOneAnalogueChannel(string[] analoguelineObjs)
        {
            #region ChannelDataType
            //5 mandatory fields – a channel number, a channel name, a phase identifier,
            //a monitored component and the channel units. Optional fields – a multiplier,
            //an offset, a time skew, minimum and maximum data values,
            //a primary and a secondary transformer factor and the PS identifier.
            //--------------------------------
            // Sample :
            //1,V rms,   ,   V,1.0,0,0.0,-32768,32767,230,1.0000000,S
            if (analoguelineObjs.Count() < 5)
            {
                // Fewer than five fields cannot fill indexes 0 to 4 below, so the line is rejected
                // with an ArgumentException instead of failing later with an index error.
                throw new ArgumentException("The input of the analogue channel is not valid");
            }
            var analogueSignal = new ComtradeAnalogueSignal();
            // The index must be a plain integer. int.Parse throws on anything else, so a bad index
            // stops parsing of this channel.
            analogueSignal.ChannelIndex = int.Parse(analoguelineObjs[0], CultureInfo.InvariantCulture);
            analogueSignal.ChannelName = analoguelineObjs[1];
            analogueSignal.PhaseIdentifier = analoguelineObjs[2];
            analogueSignal.ComponentMonitored = analoguelineObjs[3];
            // The required fields are stored exactly as given. Later stages read PhaseIdentifier
            // and ChannelUnits directly, so their exact text drives the tag, unit and filter
            // decisions.
            analogueSignal.ChannelUnits = analoguelineObjs[4];
            #endregion

            #region ChannelIdentifier
            // Matching works on an upper-cased copy, so the token tests below ("L1", "LN", the
            // special word) ignore the case of the name. ChannelName itself keeps its original
            // case.
            var originialChannelName = analogueSignal.ChannelName.ToUpper();
            // The name is split on spaces first. Empty entries are dropped, so runs of blanks
            // between words do not produce empty tokens.
            var channelSplittedName = originialChannelName.Split((new[] { " " }), StringSplitOptions.RemoveEmptyEntries).ToList();
            // A name with no spaces gives exactly one token, so it is split on underscores
            // instead: "VOLTAGE_L1-L2" becomes ["VOLTAGE", "L1-L2"] and "POWERQ1_R_IA" becomes
            // ["POWERQ1", "R", "IA"]. A name with both spaces and underscores is split only on
            // spaces.
            if (channelSplittedName.Count == 1)
            {
                //"POWERQ1_R_IA" or POWERQ2_Y_IC
                channelSplittedName = originialChannelName.Split((new[] { "_" }), StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            ComtradeSignalsTags channelTag;
            // Five space-separated tokens that start with the special-word constant are rebuilt
            // into one token. That token is the part after the first underscore of the second
            // token, followed by the third token with its hyphens removed. For example, tokens [W,
            // "X_VA", "1-2", p, q] give "VA12". The second token needs an underscore, otherwise
            // indexing [1] of its split throws.
            if (channelSplittedName.Count == 5 && channelSplittedName[0] == SPECIAL_WORD_FOR_OMICRON_COMTRADES)
            {
                var stationUrnSplits = channelSplittedName[2].Split(new[] { '-' });
                var stationUrn = "";
                foreach (var split in stationUrnSplits)
                {
                    stationUrn += split;
                }
                var tm = channelSplittedName[1].Split(new[] { '_' })[1] + stationUrn;
                // The rebuilt token replaces all the others, so the tag loop below tries only that
                // one.
                channelSplittedName.Clear();
                channelSplittedName.Add(tm);
            }
            // The tag starts as Unknown, and the loop keeps the first token that names a defined
            // ComtradeSignalsTags member.
            channelTag = ComtradeSignalsTags.Unknown;
            foreach (var suffix in channelSplittedName)
            {
                // Enum.TryParse is case-sensitive here and the tokens are upper case, so only
                // members with upper-case names can match. It also accepts numeric strings, and
                // IsDefined rejects numbers that are not a declared value. For ["POWERQ1", "R",
                // "IA"] the loop stops at the first token that is a member name.
                if (Enum.TryParse(suffix, out ComtradeSignalsTags tag1) && Enum.IsDefined(typeof(ComtradeSignalsTags), tag1))
                {
                    // Valid, and we can use possibly chanel name
                    channelTag = tag1;
                    break;
                }
            }
            // This fallback runs only when no token names a member. It guesses voltage or current
            // from the units or from a standalone "V" or "I" token, then the phase from "L"
            // tokens.
            if (channelTag == ComtradeSignalsTags.Unknown)
            {
                channelSplittedName.ForEach(p => p.ToUpper());
                //Analog channel names – Analog channel names are unique and must
                //consist only of alphanumeric characters
                if (string.IsNullOrEmpty(analogueSignal.ChannelUnits) || channelSplittedName.Contains(ComtradeSignalsTags.V.ToString()) || channelSplittedName.Contains(ComtradeSignalsTags.I.ToString()))
                {
                    var voltage = false;
                    var current = false;
                    // Voltage is tested before current, so a token list holding both "V" and "I"
                    // is treated as voltage. Units count here only when, upper-cased, they equal
                    // exactly "V" or "I".
                    if ((!string.IsNullOrEmpty(analogueSignal.ChannelUnits) && analogueSignal.ChannelUnits.ToUpper() == ComtradeSignalsTags.V.ToString()) || channelSplittedName.Contains(ComtradeSignalsTags.V.ToString()))
                    {
                        voltage = true;
                    }
                    else if ((!string.IsNullOrEmpty(analogueSignal.ChannelUnits) && analogueSignal.ChannelUnits.ToUpper() == ComtradeSignalsTags.I.ToString()) || channelSplittedName.Contains(ComtradeSignalsTags.I.ToString()))
                    {
                        current = true;
                    }

                    if (voltage)
                    {
                        // These tests are not exclusive and run in order, so the last matching
                        // token wins: ["V", "L1", "LN"] ends as VN. Name "V L2" with units "V"
                        // gives VB.
                        if (channelSplittedName.Contains("L1") || channelSplittedName.Contains("L1-N"))
                        { channelTag = ComtradeSignalsTags.VA; }
                        if (channelSplittedName.Contains("L2") || channelSplittedName.Contains("L2-N"))
                        { channelTag = ComtradeSignalsTags.VB; }
                        if (channelSplittedName.Contains("L3") || channelSplittedName.Contains("L3-N"))
                        { channelTag = ComtradeSignalsTags.VC; }
                        if (channelSplittedName.Contains("LN"))
                        { channelTag = ComtradeSignalsTags.VN; }
                        if (channelSplittedName.Contains("L12"))
                        { channelTag = ComtradeSignalsTags.VAB; }
                        if (channelSplittedName.Contains("L23"))
                        { channelTag = ComtradeSignalsTags.VBC; }
                        if (channelSplittedName.Contains("L31"))
                        { channelTag = ComtradeSignalsTags.VCA; }
                    }
                    else if (current)
                    {
                        // The current block uses the same order and the same last-match-wins rule
                        // as the voltage block. It does not recognise "L1-N" style tokens.
                        if (channelSplittedName.Contains("L1"))
                        { channelTag = ComtradeSignalsTags.IA; }
                        if (channelSplittedName.Contains("L2"))
                        { channelTag = ComtradeSignalsTags.IB; }
                        if (channelSplittedName.Contains("L3"))
                        { channelTag = ComtradeSignalsTags.IC; }
                        if (channelSplittedName.Contains("LN"))
                        { channelTag = ComtradeSignalsTags.IN; }
                        if (channelSplittedName.Contains("L12"))
                        { channelTag = ComtradeSignalsTags.IL12; }
                        if (channelSplittedName.Contains("L23"))
                        { channelTag = ComtradeSignalsTags.IL23; }
                        if (channelSplittedName.Contains("L31"))
                        { channelTag = ComtradeSignalsTags.IL31; }
                    }
                }
            }
            //Not recognized that's why moved below. First if statemenet
            //did not recognize VOLTAGE_L1-L2 channelTag so it is still -> ComtradeSignalsTags.Unknown
            //We need to recognize it now with fix below
            if (!string.IsNullOrEmpty(analogueSignal.PhaseIdentifier) || !string.IsNullOrEmpty(analogueSignal.ChannelUnits))
            {
                // This second stage runs whenever the phase or the units are non-empty, and it can
                // overwrite the tag taken from the name. Units are matched by substring, so "KV"
                // and "MV" land in the voltage branch. Because "V" is tested before "A", a unit
                // containing both letters counts as voltage.
                if (analogueSignal.ChannelUnits.ToUpper().Contains(ComtradeSignalsTags.V.ToString()))
                {
                    // A phase that parses as a ComtradePhaseEnum name wins over the name-based
                    // tag. Name "VA" with units "kV" and phase "b" becomes UL2. The int check
                    // rejects numeric phase strings, which Enum.TryParse would otherwise accept as
                    // enum values. Any phase member not listed resets the tag to Unknown.
                    if (Enum.TryParse(analogueSignal.PhaseIdentifier.ToUpper(), out ComtradePhaseEnum phase) && !int.TryParse(analogueSignal.PhaseIdentifier, out _))
                    {
                        switch (phase)
                        {
                            // Single-phase and phase-to-neutral spellings share one tag, while AB,
                            // BC and CA give line-to-line tags.
                            case ComtradePhaseEnum.A:
                            case ComtradePhaseEnum.AN:
                                channelTag = ComtradeSignalsTags.UL1;
                                break;
                            case ComtradePhaseEnum.AB:
                                channelTag = ComtradeSignalsTags.UL12;
                                break;
                            case ComtradePhaseEnum.B:
                            case ComtradePhaseEnum.BN:
                                channelTag = ComtradeSignalsTags.UL2;
                                break;
                            case ComtradePhaseEnum.BC:
                                channelTag = ComtradeSignalsTags.UL23;
                                break;
                            case ComtradePhaseEnum.C:
                            case ComtradePhaseEnum.CN:
                                channelTag = ComtradeSignalsTags.UL3;
                                break;
                            case ComtradePhaseEnum.CA:
                                channelTag = ComtradeSignalsTags.UL31;
                                break;
                            case ComtradePhaseEnum.N:
                                channelTag = ComtradeSignalsTags.VN;
                                break;
                            case ComtradePhaseEnum.FREQUENCY:
                            case ComtradePhaseEnum.FREQ:
                                channelTag = ComtradeSignalsTags.Frequency;
                                break;
                            default:
                                //was covered in the first if statement
                                channelTag = ComtradeSignalsTags.Unknown;
                                break;
                        }
                    }
                    else
                    {
                        // When the phase is empty or is not a phase name, the name-based tag is
                        // kept and only bare phase letters are turned into voltage tags. Name "A"
                        // with units "V" and no phase gives VA. Name "V L2" keeps VB.
                        switch (channelTag)
                        {
                            case ComtradeSignalsTags.A:
                            case ComtradeSignalsTags.a:
                                channelTag = ComtradeSignalsTags.VA;
                                break;
                            case ComtradeSignalsTags.B:
                            case ComtradeSignalsTags.b:
                                channelTag = ComtradeSignalsTags.VB;
                                break;
                            case ComtradeSignalsTags.C:
                            case ComtradeSignalsTags.c:
                                channelTag = ComtradeSignalsTags.VC;
                                break;
                            case ComtradeSignalsTags.N:
                            case ComtradeSignalsTags.n:
                            case ComtradeSignalsTags.Neutral:
                            case ComtradeSignalsTags.NEUTRAL:
                                channelTag = ComtradeSignalsTags.VN;
                                break;
                            default:
                                //nothing
                                break;
                        }
                    }
                }
                else if (analogueSignal.ChannelUnits.ToUpper().Contains(ComtradeSignalsTags.A.ToString()))
                {
                    // The current branch uses the same phase mapping, giving IL1 to IL31, IN or
                    // Frequency, but has no numeric check. A numeric phase string is parsed as an
                    // enum value and, unless it equals one of the listed cases, resets the tag to
                    // Unknown.
                    if (Enum.TryParse(analogueSignal.PhaseIdentifier.ToUpper(), out ComtradePhaseEnum phase))
                    {
                        switch (phase)
                        {
                            case ComtradePhaseEnum.A:
                            case ComtradePhaseEnum.AN:
                                channelTag = ComtradeSignalsTags.IL1;
                                break;
                            case ComtradePhaseEnum.AB:
                                channelTag = ComtradeSignalsTags.IL12;
                                break;
                            case ComtradePhaseEnum.B:
                            case ComtradePhaseEnum.BN:
                                channelTag = ComtradeSignalsTags.IL2;
                                break;
                            case ComtradePhaseEnum.BC:
                                channelTag = ComtradeSignalsTags.IL23;
                                break;
                            case ComtradePhaseEnum.C:
                            case ComtradePhaseEnum.CN:
                                channelTag = ComtradeSignalsTags.IL3;
                                break;
                            case ComtradePhaseEnum.CA:
                                channelTag = ComtradeSignalsTags.IL31;
                                break;
                            case ComtradePhaseEnum.N:
                                channelTag = ComtradeSignalsTags.IN;
                                break;
                            case ComtradePhaseEnum.FREQUENCY:
                            case ComtradePhaseEnum.FREQ:
                                channelTag = ComtradeSignalsTags.Frequency;
                                break;
                            default:
                                //was covered in the first if statement
                                channelTag = ComtradeSignalsTags.Unknown;
                                break;
                        }
                    }
                    else
                    {
                        // Bare phase letters map the same way as in the voltage branch, giving IA,
                        // IB, IC or IN.
                        switch (channelTag)
                        {
                            case ComtradeSignalsTags.A:
                            case ComtradeSignalsTags.a:
                                channelTag = ComtradeSignalsTags.IA;
                                break;
                            case ComtradeSignalsTags.B:
                            case ComtradeSignalsTags.b:
                                channelTag = ComtradeSignalsTags.IB;
                                break;
                            case ComtradeSignalsTags.C:
                            case ComtradeSignalsTags.c:
                                channelTag = ComtradeSignalsTags.IC;
                                break;
                            case ComtradeSignalsTags.N:
                            case ComtradeSignalsTags.n:
                            case ComtradeSignalsTags.Neutral:
                            case ComtradeSignalsTags.NEUTRAL:
                                channelTag = ComtradeSignalsTags.IN;
                                break;
                            default:
                                //nothing
                                break;
                        }
                    }
                }
                else if (analogueSignal.ChannelUnits.ToUpper().Contains("HZ"))
                {
                    // Units containing "HZ" but neither "V" nor "A" mark a frequency channel,
                    // whatever the name or phase.
                    channelTag = ComtradeSignalsTags.Frequency;
                }

            }

            // Every later stage switches on this local tag. Some later steps change
            // ChannelIdentifier without changing channelTag.
            analogueSignal.ChannelIdentifier = channelTag;

            #endregion

            #region NetworkFeeder ID
            // A new slot object is made for each channel. It is stored in the shared lists, so
            // later channels with the same tag compare against it.
            FENROBEXComtradeEngine.NetworkFeeder networkFeeder = new FENROBEXComtradeEngine.NetworkFeeder();
            // Only tags that TryGetTagFromIdentifier maps to a TagConfigEnum take part in network
            // and feeder numbering. All other channels get the fixed slot in the else branch.
            if (TryGetTagFromIdentifier(channelTag, out TagConfigEnum tag))
            {
                // The first channel seen for a config tag takes the current counters without
                // changing them, and it starts that tag's list.
                if (!_tagToFeederNetwork.TryGetValue(tag, out var networkFeeders))
                {

                    networkFeeders = new List<FENROBEXComtradeEngine.NetworkFeeder>();
                    networkFeeder.Network = _lastNetworkFeeder;
                    networkFeeder.Feeder = _lastFeeder;
                    // The names are built from the numbers, for example "Network 2" and "Feeder
                    // 3". FeederName later serves as the key in _feederNetworkNameToID.
                    networkFeeder.NetworkName = "Network " + networkFeeder.Network.ToString();
                    networkFeeder.FeederName = "Feeder " + networkFeeder.Feeder.ToString();
                    networkFeeders.Add(networkFeeder);
                    analogueSignal.NetworkFeeder = networkFeeder;
                    _tagToFeederNetwork.Add(tag, networkFeeders);
                }
                else
                {
                    // A repeated tag is placed relative to the last slot given to that same tag.
                    var lastNetworkFeederObj = networkFeeders.Last();
                    //For each voltage or tag, group feeder and network together on physical device
                    //Currents and voltages on device are grouped
                    if (IsVoltage(channelTag))
                    {
                        // A repeated voltage tag whose last slot is on the current network opens a
                        // new network and feeder. With both counters at 1 and the tag's last slot
                        // on network 1, both counters become 2 and the channel gets Network 2,
                        // Feeder 2.
                        if (lastNetworkFeederObj.Network == _lastNetworkFeeder)
                        {
                            //New network as it is next voltage
                            _lastNetworkFeeder++;
                            _lastFeeder++;
                        }
                        //This is a voltage channel or a tag, new network or feeder with voltage
                        networkFeeder.Network = _lastNetworkFeeder;
                        // If the tag's last slot is on an older network, the counters are left
                        // alone and the channel joins the network most recently opened.
                        networkFeeder.Feeder = _lastFeeder;
                    }
                    else
                    {
                        //This is a current channel or a tag
                        //Use last network
                        networkFeeder.Network = _lastNetworkFeeder;

                        //Try to put it into the next incremented feeder
                        if (_lastFeeder < lastNetworkFeederObj.Feeder + 1)
                        {
                            //last feeder was initial [1]
                            networkFeeder.Feeder = lastNetworkFeederObj.Feeder + 1;
                            // A repeated current tag always takes the current network. It moves
                            // one feeder past the tag's last slot when _lastFeeder has not already
                            // passed it, and the counter follows: counter 1 with the tag last on
                            // feeder 1 gives Feeder 2 and sets _lastFeeder to 2. When other
                            // channels have already pushed _lastFeeder higher, the channel shares
                            // that feeder instead.
                            _lastFeeder = networkFeeder.Feeder;
                        }
                        else
                        {
                            //If last feeder was not one of the voltage then
                            //add all currents to one feeder() _lastFeeder = 1
                            networkFeeder.Feeder = _lastFeeder;
                        }
                    }
                    // The names are rebuilt from the final numbers before the slot is attached to
                    // the signal and appended to the tag's list.
                    networkFeeder.NetworkName = "Network " + networkFeeder.Network.ToString();
                    networkFeeder.FeederName = "Feeder " + networkFeeder.Feeder.ToString();
                    analogueSignal.NetworkFeeder = networkFeeder;
                    //only add currents and voltages as per total feeder
                    //On one device it can be 1 element in collection or 4,
                    //and if it is more than 4, we need to address it as well when adding or summing metrics
                    networkFeeders.Add(networkFeeder);

                }
                //Global dictionary
                _feederNetworkNameToID[networkFeeder.FeederName] = networkFeeder;
            }
            else
            {
                // Assign unknwon channel as default, network 1, feeder 1
                networkFeeder.Network = 1;
                // Channels without a config tag share the fixed slot Network 1, Feeder 1. They
                // move neither counter and are added to neither dictionary.
                networkFeeder.Feeder = 1;
                networkFeeder.NetworkName = "Network " + networkFeeder.Network.ToString();
                networkFeeder.FeederName = "Feeder " + networkFeeder.Feeder.ToString();
                analogueSignal.NetworkFeeder = networkFeeder;
            }

            #endregion

            #region UnitMult
            // With no units, an untagged channel is given up on, and a tagged one gets its units
            // inferred from the tag.
            if (string.IsNullOrEmpty(analogueSignal.ChannelUnits))
            {
                //ChannelUnits can be empty without channel identifier
                if (channelTag == ComtradeSignalsTags.Unknown)
                {
                    // This returns before the optional fields and the final filter run, so none of
                    // those fields is set for this channel.
                    analogueSignal.SkipChannel = true;
                    return analogueSignal;
                }
                //try to find units based on tag
                switch (channelTag)
                {
                    // Voltage-type tags get units "V" and current-type tags get "A". UnitMult is
                    // not computed on this path. Tags outside both lists, such as Frequency, U or
                    // V5, are marked to skip and keep empty units.
                    case ComtradeSignalsTags.VA:
                    case ComtradeSignalsTags.VAN:
                    case ComtradeSignalsTags.VAB:
                    case ComtradeSignalsTags.VL1:
                    case ComtradeSignalsTags.VL1N:
                    case ComtradeSignalsTags.UL1:
                    case ComtradeSignalsTags.UL1E:
                    case ComtradeSignalsTags.UR:
                    case ComtradeSignalsTags.VOLTAGE_V1:
                    case ComtradeSignalsTags.V1:
                    case ComtradeSignalsTags.VB:
                    case ComtradeSignalsTags.VBN:
                    case ComtradeSignalsTags.VBC:
                    case ComtradeSignalsTags.VL2:
                    case ComtradeSignalsTags.VL2N:
                    case ComtradeSignalsTags.UL2:
                    case ComtradeSignalsTags.UL2E:
                    case ComtradeSignalsTags.VOLTAGE_V2:
                    case ComtradeSignalsTags.US:
                    case ComtradeSignalsTags.V2:
                    case ComtradeSignalsTags.VC:
                    case ComtradeSignalsTags.VCN:
                    case ComtradeSignalsTags.VCA:
                    case ComtradeSignalsTags.VL3:
                    case ComtradeSignalsTags.VL3N:
                    case ComtradeSignalsTags.UL3:
                    case ComtradeSignalsTags.UL3E:
                    case ComtradeSignalsTags.VOLTAGE_V3:
                    case ComtradeSignalsTags.UT:
                    case ComtradeSignalsTags.V3:
                    case ComtradeSignalsTags.UL12:
                    case ComtradeSignalsTags.VOLTAGE_V12:
                    case ComtradeSignalsTags.VL12:
                    case ComtradeSignalsTags.V12:
                    case ComtradeSignalsTags.VRY:
                    case ComtradeSignalsTags.UL23:
                    case ComtradeSignalsTags.VOLTAGE_V23:
                    case ComtradeSignalsTags.VL23:
                    case ComtradeSignalsTags.V23:
                    case ComtradeSignalsTags.VYB:
                    case ComtradeSignalsTags.UL31:
                    case ComtradeSignalsTags.VOLTAGE_V31:
                    case ComtradeSignalsTags.VL31:
                    case ComtradeSignalsTags.V31:
                    case ComtradeSignalsTags.VBR:
                    case ComtradeSignalsTags.VS:
                    case ComtradeSignalsTags.Uen:
                    case ComtradeSignalsTags.VOLTAGE_VN:
                    case ComtradeSignalsTags.VN:
                    case ComtradeSignalsTags.Vn:
                    case ComtradeSignalsTags.V4:
                        analogueSignal.ChannelUnits = "V";
                        break;

                    case ComtradeSignalsTags.IR:
                    case ComtradeSignalsTags.IA:
                    case ComtradeSignalsTags.IL1:
                    case ComtradeSignalsTags.CURRENT_I1:
                    case ComtradeSignalsTags.I1:
                    case ComtradeSignalsTags.IS:
                    case ComtradeSignalsTags.IB:
                    case ComtradeSignalsTags.IL2:
                    case ComtradeSignalsTags.CURRENT_I2:
                    case ComtradeSignalsTags.I2:
                    case ComtradeSignalsTags.IT:
                    case ComtradeSignalsTags.IC:
                    case ComtradeSignalsTags.IL3:
                    case ComtradeSignalsTags.CURRENT_I3:
                    case ComtradeSignalsTags.I3:
                    case ComtradeSignalsTags.IY:
                    case ComtradeSignalsTags.IG:
                    case ComtradeSignalsTags.IN:
                    case ComtradeSignalsTags.IE:
                    case ComtradeSignalsTags.IEP:
                    case ComtradeSignalsTags.CURRENT_IE:
                    case ComtradeSignalsTags.CURRENT_IN:
                    case ComtradeSignalsTags.IL12:
                    case ComtradeSignalsTags.I12:
                    case ComtradeSignalsTags.IL23:
                    case ComtradeSignalsTags.I23:
                    case ComtradeSignalsTags.IL31:
                    case ComtradeSignalsTags.I31:
                        analogueSignal.ChannelUnits = "A";
                        break;
                    default:
                        analogueSignal.SkipChannel = true;
                        break;
                }

            }
            else
            {
                // With units present but no tag, units containing "HZ" change only the stored
                // ChannelIdentifier to Frequency. The local channelTag stays Unknown, so the
                // switches below still take their Unknown paths.
                if (channelTag == ComtradeSignalsTags.Unknown)
                {
                    //Check based on unit and add tag
                    if (analogueSignal.ChannelUnits.ToUpper().Contains("HZ"))
                    {
                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.Frequency;
                    }
                }

                // Known voltage, current and frequency tags get UnitMult from GetUnitMult on the
                // raw units string. Bare phase letters and Unknown get none here, though the
                // default branch further down may still set it from the phase identifier.
                switch (channelTag)
                {
                    case ComtradeSignalsTags.A:
                    case ComtradeSignalsTags.a:
                    case ComtradeSignalsTags.B:
                    case ComtradeSignalsTags.b:
                    case ComtradeSignalsTags.C:
                    case ComtradeSignalsTags.c:
                    case ComtradeSignalsTags.N:
                    case ComtradeSignalsTags.n:
                    case ComtradeSignalsTags.Neutral:
                    case ComtradeSignalsTags.NEUTRAL:
                    case ComtradeSignalsTags.Unknown:
                        break;
                    case ComtradeSignalsTags.VA:
                    case ComtradeSignalsTags.VAN:
                    case ComtradeSignalsTags.VAB:
                    case ComtradeSignalsTags.VL1:
                    case ComtradeSignalsTags.VL1N:
                    case ComtradeSignalsTags.UL1:
                    case ComtradeSignalsTags.UL1E:
                    case ComtradeSignalsTags.UR:
                    case ComtradeSignalsTags.VOLTAGE_V1:
                    case ComtradeSignalsTags.V1:
                    case ComtradeSignalsTags.VB:
                    case ComtradeSignalsTags.VBN:
                    case ComtradeSignalsTags.VBC:
                    case ComtradeSignalsTags.VL2:
                    case ComtradeSignalsTags.VL2N:
                    case ComtradeSignalsTags.UL2:
                    case ComtradeSignalsTags.UL2E:
                    case ComtradeSignalsTags.VOLTAGE_V2:
                    case ComtradeSignalsTags.US:
                    case ComtradeSignalsTags.V2:
                    case ComtradeSignalsTags.VC:
                    case ComtradeSignalsTags.VCN:
                    case ComtradeSignalsTags.VCA:
                    case ComtradeSignalsTags.VL3:
                    case ComtradeSignalsTags.VL3N:
                    case ComtradeSignalsTags.UL3:
                    case ComtradeSignalsTags.UL3E:
                    case ComtradeSignalsTags.VOLTAGE_V3:
                    case ComtradeSignalsTags.UT:
                    case ComtradeSignalsTags.V3:
                    case ComtradeSignalsTags.UL12:
                    case ComtradeSignalsTags.VOLTAGE_V12:
                    case ComtradeSignalsTags.VL12:
                    case ComtradeSignalsTags.V12:
                    case ComtradeSignalsTags.VRY:
                    case ComtradeSignalsTags.UL23:
                    case ComtradeSignalsTags.VOLTAGE_V23:
                    case ComtradeSignalsTags.VL23:
                    case ComtradeSignalsTags.V23:
                    case ComtradeSignalsTags.VYB:
                    case ComtradeSignalsTags.UL31:
                    case ComtradeSignalsTags.VOLTAGE_V31:
                    case ComtradeSignalsTags.VL31:
                    case ComtradeSignalsTags.V31:
                    case ComtradeSignalsTags.VBR:
                    case ComtradeSignalsTags.U://channel name is U0
                    case ComtradeSignalsTags.VS:
                    case ComtradeSignalsTags.Uen:
                    case ComtradeSignalsTags.VOLTAGE_VN:
                    case ComtradeSignalsTags.VN:
                    case ComtradeSignalsTags.Vn:
                    case ComtradeSignalsTags.V4:
                    case ComtradeSignalsTags.V5:
                    case ComtradeSignalsTags.VOLTAGE_V5:
                    case ComtradeSignalsTags.VOLTAGE_PHYSICAL:
                        {
                            analogueSignal.UnitMult = GetUnitMult(analogueSignal.ChannelUnits);
                            break;
                        }
                    case ComtradeSignalsTags.IR:
                    case ComtradeSignalsTags.IA:
                    case ComtradeSignalsTags.IL1:
                    case ComtradeSignalsTags.CURRENT_I1:
                    case ComtradeSignalsTags.I1:
                    case ComtradeSignalsTags.IS:
                    case ComtradeSignalsTags.IB:
                    case ComtradeSignalsTags.IL2:
                    case ComtradeSignalsTags.CURRENT_I2:
                    case ComtradeSignalsTags.I2:
                    case ComtradeSignalsTags.IT:
                    case ComtradeSignalsTags.IC:
                    case ComtradeSignalsTags.IL3:
                    case ComtradeSignalsTags.CURRENT_I3:
                    case ComtradeSignalsTags.I3:
                    case ComtradeSignalsTags.IY:
                    case ComtradeSignalsTags.I:
                    case ComtradeSignalsTags.IG:
                    case ComtradeSignalsTags.IN:
                    case ComtradeSignalsTags.IE:
                    case ComtradeSignalsTags.IEP:
                    case ComtradeSignalsTags.CURRENT_IE:
                    case ComtradeSignalsTags.CURRENT_IN:
                    case ComtradeSignalsTags.IL12:
                    case ComtradeSignalsTags.CURRENT_I12:
                    case ComtradeSignalsTags.I12:
                    case ComtradeSignalsTags.IL23:
                    case ComtradeSignalsTags.CURRENT_I23:
                    case ComtradeSignalsTags.I23:
                    case ComtradeSignalsTags.IL31:
                    case ComtradeSignalsTags.CURRENT_I31:
                    case ComtradeSignalsTags.I31:
                    case ComtradeSignalsTags.CURRENT_PHYSICAL:

                        analogueSignal.UnitMult = GetUnitMult(analogueSignal.ChannelUnits);
                        break;
                    case ComtradeSignalsTags.Freq:
                    case ComtradeSignalsTags.Frequency:
                        analogueSignal.UnitMult = GetUnitMult(analogueSignal.ChannelUnits);
                        break;
                    default:
                        break;
                }
            }


            // IsVoltage is set from the tag. Tags missing from both lists fall to the default
            // branch, where IsVoltage comes from the units. These include the UL1 to UL31 tags set
            // from the phase above, UL1E style tags, U, UT and the physical tags.
            if (networkFeeder != null)
            {
                switch (channelTag)
                {
                    case ComtradeSignalsTags.VA:
                    case ComtradeSignalsTags.VAN:
                    case ComtradeSignalsTags.VAB:
                    case ComtradeSignalsTags.VL1:
                    case ComtradeSignalsTags.VL1N:
                    case ComtradeSignalsTags.UR:
                    case ComtradeSignalsTags.VOLTAGE_V1:
                    case ComtradeSignalsTags.V1:
                    case ComtradeSignalsTags.VB:
                    case ComtradeSignalsTags.VBN:
                    case ComtradeSignalsTags.VBC:
                    case ComtradeSignalsTags.VL2:
                    case ComtradeSignalsTags.VL2N:
                    case ComtradeSignalsTags.VOLTAGE_V2:
                    case ComtradeSignalsTags.US:
                    case ComtradeSignalsTags.V2:
                    case ComtradeSignalsTags.VC:
                    case ComtradeSignalsTags.VCN:
                    case ComtradeSignalsTags.VCA:
                    case ComtradeSignalsTags.VL3:
                    case ComtradeSignalsTags.VL3N:
                    case ComtradeSignalsTags.VOLTAGE_V3:
                    case ComtradeSignalsTags.V3:
                    case ComtradeSignalsTags.VOLTAGE_V12:
                    case ComtradeSignalsTags.VL12:
                    case ComtradeSignalsTags.V12:
                    case ComtradeSignalsTags.VRY:
                    case ComtradeSignalsTags.VOLTAGE_V23:
                    case ComtradeSignalsTags.VL23:
                    case ComtradeSignalsTags.V23:
                    case ComtradeSignalsTags.VYB:
                    case ComtradeSignalsTags.VOLTAGE_V31:
                    case ComtradeSignalsTags.VL31:
                    case ComtradeSignalsTags.V31:
                    case ComtradeSignalsTags.VBR:
                    case ComtradeSignalsTags.VS:
                    case ComtradeSignalsTags.Uen:
                    case ComtradeSignalsTags.VOLTAGE_VN:
                    case ComtradeSignalsTags.VN:
                    case ComtradeSignalsTags.Vn:
                    case ComtradeSignalsTags.V4:
                    case ComtradeSignalsTags.V5:
                    case ComtradeSignalsTags.VOLTAGE_V5:
                        {
                            analogueSignal.IsVoltage = true;
                            break;
                        }
                    case ComtradeSignalsTags.IR:
                    case ComtradeSignalsTags.IA:
                    case ComtradeSignalsTags.IL1:
                    case ComtradeSignalsTags.CURRENT_I1:
                    case ComtradeSignalsTags.I1:
                    case ComtradeSignalsTags.IS:
                    case ComtradeSignalsTags.IB:
                    case ComtradeSignalsTags.IL2:
                    case ComtradeSignalsTags.CURRENT_I2:
                    case ComtradeSignalsTags.I2:
                    case ComtradeSignalsTags.IT:
                    case ComtradeSignalsTags.IC:
                    case ComtradeSignalsTags.IL3:
                    case ComtradeSignalsTags.CURRENT_I3:
                    case ComtradeSignalsTags.I3:
                    case ComtradeSignalsTags.IY:
                    case ComtradeSignalsTags.I:
                    case ComtradeSignalsTags.IG:
                    case ComtradeSignalsTags.IN:
                    case ComtradeSignalsTags.IE:
                    case ComtradeSignalsTags.IEP:
                    case ComtradeSignalsTags.CURRENT_IE:
                    case ComtradeSignalsTags.CURRENT_IN:
                    case ComtradeSignalsTags.IL12:
                    case ComtradeSignalsTags.CURRENT_I12:
                    case ComtradeSignalsTags.I12:
                    case ComtradeSignalsTags.IL23:
                    case ComtradeSignalsTags.CURRENT_I23:
                    case ComtradeSignalsTags.I23:
                    case ComtradeSignalsTags.IL31:
                    case ComtradeSignalsTags.CURRENT_I31:
                    case ComtradeSignalsTags.I31:
                        {
                            analogueSignal.IsVoltage = false;
                            break;
                        }
                    ///Skip this channel
                    case ComtradeSignalsTags.Freq:
                    case ComtradeSignalsTags.Frequency:
                        // Frequency channels are placed in neither the voltage set nor the current
                        // set, and they are marked to skip.
                        analogueSignal.IsVoltage = false;
                        analogueSignal.SkipChannel = true;
                        break;
                    default:
                        // This is a substring test, so "kV" or "mV" count as voltage, and anything
                        // else, including "Hz" or "A", counts as not voltage.
                        if (analogueSignal.ChannelUnits.ToUpper().Contains(ComtradeSignalsTags.V.ToString()))
                        { analogueSignal.IsVoltage = true; }
                        else
                        { analogueSignal.IsVoltage = false; }

                        ///Take phase identifier as value (V, A). If there did not exist channel identifier with value V or A)
                        switch (analogueSignal.PhaseIdentifier.ToUpper())
                        {
                            // The phase text then picks a numbered tag and computes UnitMult.
                            // Units "kV" with phase "b" first gave UL2 above; UL2 reaches this
                            // default branch, so ChannelIdentifier becomes VOLTAGE_V2. The slot
                            // was already chosen from the earlier tag, and any other phase text
                            // leaves the identifier unchanged.
                            case "A":
                            case "AN":
                                {
                                    if (analogueSignal.IsVoltage)
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.VOLTAGE_V1;
                                    }
                                    else
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.CURRENT_I1;
                                    }
                                    analogueSignal.UnitMult = GetUnitMult(analogueSignal.ChannelUnits);
                                    break;
                                }
                            case "B":
                            case "BN":
                                {
                                    if (analogueSignal.IsVoltage)
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.VOLTAGE_V2;
                                    }
                                    else
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.CURRENT_I2;
                                    }
                                    analogueSignal.UnitMult = GetUnitMult(analogueSignal.ChannelUnits);
                                    break;
                                }
                            case "C":
                            case "CN":
                                {
                                    if (analogueSignal.IsVoltage)
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.VOLTAGE_V3;
                                    }
                                    else
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.CURRENT_I3;
                                    }
                                    analogueSignal.UnitMult = GetUnitMult(analogueSignal.ChannelUnits);
                                    break;
                                }
                            case "N":
                            case "NG":
                                {
                                    if (analogueSignal.IsVoltage)
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.VOLTAGE_VN;
                                    }
                                    else
                                    {
                                        analogueSignal.ChannelIdentifier = ComtradeSignalsTags.CURRENT_IN;
                                    }
                                    analogueSignal.UnitMult = GetUnitMult(analogueSignal.ChannelUnits);
                                    break;
                                }
                            default:
                                //Skip
                                break;

                        }
                        break;
                }
            }
            #endregion

            // The optional fields start at index 5. Each is read only when the line is long
            // enough, so a short line takes defaults for all the fields it lacks. A present but
            // unparsable value throws ParsingException.
            float mult;
            // The multiplier defaults to 1 and is parsed with the invariant culture, so a decimal
            // point is expected.
            if (Enumerable.Count(analoguelineObjs) < 6)
            {
                mult = 1.0F; //Use default if none provided
            }
            else if (!float.TryParse(analoguelineObjs[5], NumberStyles.Any, CultureInfo.InvariantCulture, out mult))
            {
                throw new ParsingException("Channel multiplier must be float");
            }

            analogueSignal.ChannelMult = mult;

            float offset;
            if (Enumerable.Count(analoguelineObjs) < 7)
            {
                offset = 0;  //Use default if none provided
            }
            else if (!float.TryParse(analoguelineObjs[6], NumberStyles.Any, CultureInfo.InvariantCulture, out offset))
            {
                throw new ParsingException("Channel offset adder must be float");
            }
            analogueSignal.ChannelOffset = offset;

            // The time skew is the only optional field that never throws: a missing value and an
            // unparsable value both give 0.
            if (Enumerable.Count(analoguelineObjs) < 8)
            {
                analogueSignal.TimeSkew = 0; //Use default if none provided
            }
            else if (!double.TryParse(analoguelineObjs[7], NumberStyles.Any, CultureInfo.InvariantCulture, out var timeSkew))
            {
                analogueSignal.TimeSkew = 0;
            }
            else
                analogueSignal.TimeSkew = timeSkew;

            // For the range minimum, an integer is tried first with int.TryParse, which uses the
            // current culture, and then a float with the invariant culture. "-32768" is stored
            // through the integer path, and a missing value gives float.MinValue.
            if (Enumerable.Count(analoguelineObjs) < 9)
            {
                analogueSignal.MinDataValue = float.MinValue;  //Use default if none provided
            }
            else if (int.TryParse(analoguelineObjs[8], out var minDataValue))
            {
                analogueSignal.MinDataValue = minDataValue;
            }
            else if (!float.TryParse(analoguelineObjs[8], NumberStyles.Any, CultureInfo.InvariantCulture, out var minData))
            {
                throw new ParsingException("Channel range minimum data value must be an integer or float");
            }
            else
                analogueSignal.MinDataValue = minData;

            // The maximum uses the same two-step parse. "32767" is stored as 32767, and a missing
            // value gives float.MaxValue.
            if (Enumerable.Count(analoguelineObjs) < 10)
            {
                analogueSignal.MaxDataValue = float.MaxValue;  //Use default if none provided
            }
            else if (int.TryParse(analoguelineObjs[9], out var maxDataValue))
            {
                analogueSignal.MaxDataValue = maxDataValue;
            }
            else if (!float.TryParse(analoguelineObjs[9], NumberStyles.Any, CultureInfo.InvariantCulture, out var maxData))
            {
                throw new ParsingException("Channel range maximum data value must be an integer or float");
            }
            else
                analogueSignal.MaxDataValue = maxData;

            // The primary and secondary factors each default to 1 when absent, so a line that
            // stops before them keeps a ratio of one.
            float primaryFactor;
            if (Enumerable.Count(analoguelineObjs) < 11)
            {
                primaryFactor = 1.0F;  //Use default if none provided
            }
            else if (!float.TryParse(analoguelineObjs[10], NumberStyles.Any, CultureInfo.InvariantCulture, out primaryFactor))
            {
                throw new ParsingException("Channel primary factor must be float");
            }
            analogueSignal.PrimaryFactor = primaryFactor;

            float secondaryFactor;
            if (Enumerable.Count(analoguelineObjs) < 12)
                secondaryFactor = 1.0F;  //Use default if none provided
            else if (!float.TryParse(analoguelineObjs[11], NumberStyles.Any, CultureInfo.InvariantCulture, out secondaryFactor))
            {
                throw new ParsingException("Channel secondary factor must be float");
            }
            analogueSignal.SecondaryFactor = secondaryFactor;

            // The PS identifier defaults to P. Enum.TryParse is case-sensitive here and also
            // accepts numeric strings.
            FactorIdentifierEnum val;
            if (Enumerable.Count(analoguelineObjs) < 13)
                val = FactorIdentifierEnum.P; //Use default if none provided
            else if (!Enum.TryParse(analoguelineObjs[12], out val))
            {
                throw new ParsingException("Channel PS identifier must be from { P,p,S,s }");
            }
            analogueSignal.FactorIdentifier = val;

            //To determine what is the channel type we will use associated 
            //channel units with channel name in order to identify our channel type.

            string channelUnit = analogueSignal.ChannelUnits.Replace(" ", "").Replace("-", "").Replace("-", "").ToUpper();
            // This final filter overrides everything above. A name containing "RMS" in any case,
            // or units that are not V, KV, MV, A, KA, MA or empty once spaces and hyphens are
            // removed and the text is upper-cased, clears the identifier to Unknown and skips the
            // channel. The sample name "V rms" is skipped, units "k V" become "KV" and pass, "mA"
            // and "MA" both become "MA", and "Hz" becomes "HZ" and is skipped.
            if (analogueSignal.ChannelName.ToUpper().Contains("RMS") || !(channelUnit == "V" || channelUnit == "KV"
               || channelUnit == "MV" || channelUnit == "A" || channelUnit == "KA" || channelUnit == "MA" ||
               channelUnit == "V RMS" || channelUnit == "A RMS" || channelUnit == "V PEAK" || channelUnit == "A PEAK" || channelUnit == ""))
            {
                analogueSignal.ChannelIdentifier = ComtradeSignalsTags.Unknown;
                analogueSignal.SkipChannel = true;
            }

            //Analogue channel parsed with all the necessary fields        
            return analogueSignal;
        }
        #endregion
    }
}
