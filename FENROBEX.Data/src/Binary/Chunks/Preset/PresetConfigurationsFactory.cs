/*
 * Turns a set of numeric preset codes and a list of hardware input indices into one
 * ConfigurationParameterAndValueContainer of parameter and value entries describing frequency,
 * transformer ratings, networks and measurement channels. GetPresetConfigurations first decodes
 * the voltage, current and frequency codes through three private lookup methods. It then writes
 * the global entries and picks a fixed channel layout from ChannelsCode and the size of the index
 * list. Each layout calls BuildChannelConfigurations once per virtual channel and
 * BuildPhysicalChannelConfiguration for the inputs it declares, and both append to the same
 * container passed by ref. GetPresetConfigurationsForSummery builds a much smaller container with
 * just a pop-up flag and a network name. The class has no fields, so nothing is shared between
 * calls and each call starts from a new container.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System.Collections.Generic;

namespace FENROBEX.Data.Binary.Chunks.Preset
{
  /// <summary>
  /// Factory class responsible for building standard FENROBEX configurations based on preset configuration codes.
  /// </summary>
  public static class PresetConfigurationsFactory
  {
    /// <summary>
    /// Builds a complete set of configuration parameters based on preset configuration codes and assigned physical channel indices.
    /// </summary>
    /// <param name="codes">The preset configuration codes defining the nominal values, channel types, and network topology.</param>
    /// <param name="channelsIndexes">The list of hardware physical channel indices allocated to this configuration.</param>
    /// <returns>A container of type <see cref="ConfigurationParameterAndValueContainer"/> containing the assembled standard configurations.</returns>
    public static ConfigurationParameterAndValueContainer GetPresetConfigurations(PresetCodes codes, List<uint> channelsIndexes)
    {
      // Builds the whole preset in one container. Global entries come first: pop-up flag,
      // frequency, PT and CT ratings, and the network 1 name. Then come the virtual and physical
      // channel entries chosen by ChannelsCode and the list size, and last the frequency input.
      // Virtual channels are numbered from 1 within each layout, while physical entries are keyed
      // by the values in channelsIndexes. A null list throws NullReferenceException for any
      // non-zero ChannelsCode, because Count is read.
      ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
      // The nominal frequency is written as a double in hertz.
      double nominalFrequency = GetNominalFrequency(codes.FrequencyNominal);
      // ShowPresetWindow is stored as STD_IS_SIMPLE_POP_UP_NEEDED. The summary preset below always
      // sets that flag to true instead.
      bool isSimplePopUpNeeded = codes.ShowPresetWindow;

      // Voltage code 0 or any unknown code yields the code 1 set: 230 V phase, 400 V line-to-line,
      // PT 400/400.
      GetNominalVoltage(codes.VoltageNominalCode,
        out double nominalSinglePhase,
        out double nominalDiffPhase,
        out double primaryPT,
        out double secondaryPT);

      // Current code 0 or any code above 18 yields 5 A with a 5/5 CT.
      GetNominalCurrent(codes.CurrentNominalCode,
        out double nominalCurrent,
        out double primaryCT,
        out double secondaryCT);

      // The pop-up flag is written first and unconditionally, so every preset carries it, even one
      // with no channels.
      container.AddParamWithValue<bool>(StandardConfigurationEnum.STD_IS_SIMPLE_POP_UP_NEEDED, isSimplePopUpNeeded);

      // GetNominalFrequency returns 50, 60 or 400 for every byte value, so with that lookup this
      // test passes on each call and STD_NOMINAL_FREQUENCY is always written. The check only
      // changes the outcome if the lookup returns 0 for some code; the preset would then carry no
      // frequency entry at all.
      if (nominalFrequency != 0.0)
      {
        // For FrequencyNominal 2 the entry holds 60.0, and for 0, 1 or any code above 3 it holds
        // 50.0. This is a global entry keyed only by the parameter, not by any channel or network
        // number, so one value covers every channel the switch below writes.
        container.AddParamWithValue<double>(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, nominalFrequency);
      }
      
      // The PT ratings are written only for a non-zero voltage code and when
      // SkipUpdateQuerySettings is false. In every case, the channel nominals below still use the
      // values from GetNominalVoltage, which fall back to the code 1 set for code 0.
      if (codes.VoltageNominalCode != 0 && !codes.SkipUpdateQuerySettings)
      {
        // For voltage code 4 this pair is 200 and 1, and for code 2 it is 110 and 110. The two
        // entries are added together, so the container holds both PT ratings or neither. They are
        // written before any channel entries, right after the frequency.
        container.AddParamWithValue<double>(StandardConfigurationEnum.STD_RES_PT_PRI, primaryPT);
        container.AddParamWithValue<double>(StandardConfigurationEnum.STD_RES_PT_SEC, secondaryPT);
      }

      // The CT ratings follow the same rule as the PT pair. With code 0, the current channels
      // still get the 5 A default nominal, but no CT entries are written.
      if (codes.CurrentNominalCode != 0 && !codes.SkipUpdateQuerySettings)
      {
        // For current code 1 this pair is 1000 and 5, a ratio of 200; for code 9 it is 50 and 50.
        // As with the PT pair, both entries are written together or not at all.
        // SkipUpdateQuerySettings set to true suppresses them even for a non-zero code.
        container.AddParamWithValue<double>(StandardConfigurationEnum.STD_RES_CT_PRI, primaryCT);
        container.AddParamWithValue<double>(StandardConfigurationEnum.STD_RES_CT_SEC, secondaryCT);
      }

      // This is the network 1 name entry. Only the word is translated; " 1" is appended
      // afterwards, so every language shows the same numeral. GetPresetConfigurationsForSummery
      // builds the identical entry, so keep the two alike.
      NetworkFeederConfiguration networkConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, true);
      // The word is looked up through the TranslationManager singleton, passing a resource key and
      // the English word "Network" as the second argument. The returned string is then extended
      // with the numeral before it is stored.
      string networkName = TranslationManager.Instance.TranslateOrSetDefault("Common_StandardConfiguration_STD_NETWORK", "Network");
      // The numeral matches the network ID 1 passed to the NetworkFeederConfiguration above, so
      // the STD_NAME text and the key both refer to network 1.
      networkName += " 1";
      // Here the key is the NetworkFeederConfiguration object rather than a bare
      // StandardConfigurationEnum, which ties STD_NAME to network 1 with the true flag. Branches
      // under ChannelsCode 18 later add further STD_NAME entries for network 1, and in one case
      // for network 2, all with the flag false.
      container.AddParamWithValue<string>(networkConfig, networkName);

      // ChannelsCode 1 tags phase voltages V1N, V2N and V3N. ChannelsCode 2 mostly uses U1, U2 and
      // U3. ChannelsCode 18 adds V0-referenced voltages and delta currents. Any other code adds no
      // channel entries.
      switch (codes.ChannelsCode)
      {
        // ChannelsCode 1 has layouts for Count - 1 equal to 1 to 9, 12, 14 and 16, that is, lists
        // of 2 to 10, 13, 15 or 17 indices. Its voltages use the V1N, V2N, V3N and VN tags. Its
        // single-phase layouts use SINGLE_LN and its larger ones WYE.
        case 1:
          // The list holds one more index than the channels this switch reads. Case N reads
          // channelsIndexes[0] to channelsIndexes[N-1] and never the last entry. For example, a
          // list of 7 indices gives Count - 1 = 6, which builds three voltage and three current
          // channels from indices 0 to 5. A count that matches no case adds no channel entries at
          // all. An empty list gives -1, which also matches no case.
          switch (channelsIndexes.Count - 1)
          {
            // One phase voltage V1N on the first index, with SINGLE_LN topology and
            // nominalSinglePhase: for example 230 for voltage code 1 or 14000 for code 4. Only one
            // virtual channel and one physical entry are written, so this layout has no current
            // and no derived channel.
            case 1:
              // Single-input channels pass null for virID_B and virCoef_B, so only the first input
              // and its coefficient are written. Voltages pass feeder 0 and so get no STD_FEEDER
              // entry; currents in network 1 use feeder 1.
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              // Every input that feeds a virtual channel also gets a physical entry keyed by its
              // index.
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Two inputs: a phase voltage on index 0 and a current I1 on index 1, both SINGLE_LN.
            // The voltage passes feeder 0 and so gets no STD_FEEDER entry, while the current
            // passes feeder 1. The current's nominal is nominalCurrent, for example 1000 for
            // current code 1 or 5 for code 0.
            case 2:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Three inputs: phase voltage on index 0, neutral voltage VN on index 1 and current I1
            // on index 2. The physical entries type indices 0 and 1 as voltages and index 2 as a
            // current, matching the virtual channels that read them.
            case 3:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              // VN on index 1 takes nominalSinglePhase and network 1 with no feeder, exactly like
              // V1N; only its tag, name and input differ.
              BuildChannelConfigurations(2, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 4:
              // Under ChannelsCode 1 and 2, layouts with four or more inputs use TopologyEnum.WYE
              // for every channel, even those with only two phases. The topology is stored per
              // channel, not per network.
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              // V2N reads index 1. Indices 0 and 1 are read again below as the two terms of V12,
              // so reordering these inputs in the list also changes which phases the derived
              // voltage subtracts.
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              // Currents begin at index 2, directly after the two voltages, and pass network 1 and
              // feeder 1. The order of the values in channelsIndexes decides which hardware input
              // becomes I1 and which becomes I2.
              BuildChannelConfigurations(3, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              // A derived line-to-line voltage is 1 × the first input plus (-1) × the second, so
              // V12 is phase 1 minus phase 2. With two 230 V phases 120° apart, the difference has
              // a magnitude of 230 × √3 ≈ 398 V. That is consistent with giving it
              // nominalDiffPhase (400 for code 1) rather than nominalSinglePhase.
              BuildChannelConfigurations(5, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              // The current pairs pass 0f for both coefficients, unlike the voltage pairs, which
              // use 1 and -1. Both inputs are still written as STD_VIR_ID_A and STD_VIR_ID_B. When
              // copying a row between the voltage and current groups, copy its coefficients
              // together with its indices.
              BuildChannelConfigurations(6, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 0f, channelsIndexes[3], 0f, ref container);
              // In this layout the four physical entries come after all six virtual channels. Each
              // of the four inputs gets one physical entry; the derived V12 and I12 add none,
              // because they only refer to indices 0 to 3, which are declared here.
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 5:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Six inputs make a full three-phase set: V1N to V3N on indices 0 to 2 and I1 to I3 on
            // 3 to 5. Twelve virtual channels follow, numbered 1 to 12: six direct readings, three
            // line-to-line voltages and three current pairs.
            case 6:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              // V12 uses nominalDiffPhase, so for voltage code 5 the three line-to-line channels
              // get 690 while V1N to V3N get 400; for code 7 they get 1195 against 690.
              BuildChannelConfigurations(7, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              // The three line-to-line voltages go round the phases cyclically, 1-2, 2-3 and 3-1,
              // each computed as the first input minus the second.
              BuildChannelConfigurations(8, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              // The current pairs go round the phases cyclically like the voltages, indices 3-4,
              // 4-5 and 5-3, each with both coefficients 0f. They take the same nominalCurrent as
              // the single currents, not a scaled value.
              BuildChannelConfigurations(10, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 7:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Eight inputs: V1N to V3N on indices 0 to 2, VN on 3, I1 to I3 on 4 to 6 and IN on 7.
            // Line-to-line voltages and current pairs follow, fourteen virtual channels in all.
            case 8:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              // With V0 on input 3, the currents shift to indices 4 to 7.
              BuildChannelConfigurations(4, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[3], 1.0f, null, null, ref container);
              // I1 reads index 4 here, not index 3 as in the six-input layout, so the same tag
              // points at a different list position depending on the size of the list.
              BuildChannelConfigurations(5, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              // I0 takes its own input at channelsIndexes[7], and the derived current pairs below
              // use only the three phase currents at indices 4 to 6.
              BuildChannelConfigurations(8, TagConfigEnum.IN, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[7], 1.0f, null, null, ref container);
              // The line-to-line voltages read only indices 0 to 2; VN on index 3 enters none of
              // them. With voltage code 1 each gets the nominal 400.
              BuildChannelConfigurations(9, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              // The current pairs here read indices 4 to 6, one position later than in the
              // six-input layout, because index 3 now holds VN. The IN channel on index 7 is not
              // paired with any other current.
              BuildChannelConfigurations(12, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[6], 0f, ref container);
              BuildChannelConfigurations(14, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 0f, channelsIndexes[4], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              // Index 3 is typed as a voltage input, matching its VN virtual channel, while
              // indices 4 to 7 are typed as currents, IN included.
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 9:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              // VN on index 3 is a direct reading with one input, as in the eight-input layout.
              BuildChannelConfigurations(4, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.IN, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[7], 1.0f, null, null, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[8], 1.0f, null, null, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(14, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[6], 0f, ref container);
              BuildChannelConfigurations(15, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 0f, channelsIndexes[4], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[8], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Twelve inputs form two three-phase networks of six each: indices 0 to 5 belong to
            // network 1 and indices 6 to 11 to network 2. The physical entries of network 1 are
            // written before network 2's virtual channels start.
            case 12:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              // Network 1's derived voltages read only indices 0 to 2 and its current pairs only 3
              // to 5, so nothing in network 1 depends on the second half of the list.
              BuildChannelConfigurations(7, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              // The second network starts here. It uses network ID 2, feeder 2 for its currents,
              // virtual channel numbers continuing at 13, and physical indices 6 to 11. Its
              // derived pairs refer only to those six inputs.
              BuildChannelConfigurations(13, TagConfigEnum.V1N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(14, TagConfigEnum.V2N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1.0f, null, null, ref container);
              BuildChannelConfigurations(15, TagConfigEnum.V3N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1.0f, null, null, ref container);
              // Network 2 currents pass network 2 and feeder 2, so their STD_FEEDER is 2. Its
              // voltages pass feeder 0 and get no STD_FEEDER entry, the same rule as in network 1.
              BuildChannelConfigurations(16, TagConfigEnum.I1, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 1.0f, null, null, ref container);
              BuildChannelConfigurations(17, TagConfigEnum.I2, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 1.0f, null, null, ref container);
              BuildChannelConfigurations(18, TagConfigEnum.I3, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 1.0f, null, null, ref container);
              BuildChannelConfigurations(19, TagConfigEnum.V12, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1f, channelsIndexes[7], -1f, ref container);
              BuildChannelConfigurations(20, TagConfigEnum.V23, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1f, channelsIndexes[8], -1f, ref container);
              BuildChannelConfigurations(21, TagConfigEnum.V31, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1f, channelsIndexes[6], -1f, ref container);
              BuildChannelConfigurations(22, TagConfigEnum.I12, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 0f, channelsIndexes[10], 0f, ref container);
              BuildChannelConfigurations(23, TagConfigEnum.I23, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 0f, channelsIndexes[11], 0f, ref container);
              BuildChannelConfigurations(24, TagConfigEnum.I31, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 0f, channelsIndexes[10], 0f, ref container);
              // Network 2's physical entries are keyed by the values at list positions 6 to 11,
              // three typed as voltages and three as currents, mirroring the six written for
              // network 1.
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[8], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[9], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[10], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[11], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Fourteen indices: network 1 takes virtual channels 1 to 13, with the six-input set
            // plus a channel tagged I. Network 2 continues from 14 to 26 with network ID 2 and
            // feeder 2 for its currents.
            case 14:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);

              // Virtual numbering continues at 14 because network 1 used 1 to 13. Every channel
              // entry is keyed by this number, so the two networks keep distinct keys only while
              // their number ranges do not overlap.
              BuildChannelConfigurations(14, TagConfigEnum.V1N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(15, TagConfigEnum.V2N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1.0f, null, null, ref container);
              BuildChannelConfigurations(16, TagConfigEnum.V3N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1.0f, null, null, ref container);
              BuildChannelConfigurations(17, TagConfigEnum.I1, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 1.0f, null, null, ref container);
              BuildChannelConfigurations(18, TagConfigEnum.I2, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 1.0f, null, null, ref container);
              BuildChannelConfigurations(19, TagConfigEnum.I3, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 1.0f, null, null, ref container);
              BuildChannelConfigurations(20, TagConfigEnum.I, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[12], 1.0f, null, null, ref container);
              BuildChannelConfigurations(21, TagConfigEnum.V12, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1f, channelsIndexes[7], -1f, ref container);
              BuildChannelConfigurations(22, TagConfigEnum.V23, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1f, channelsIndexes[8], -1f, ref container);
              BuildChannelConfigurations(23, TagConfigEnum.V31, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1f, channelsIndexes[6], -1f, ref container);
              BuildChannelConfigurations(24, TagConfigEnum.I12, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 0f, channelsIndexes[10], 0f, ref container);
              BuildChannelConfigurations(25, TagConfigEnum.I23, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 0f, channelsIndexes[11], 0f, ref container);
              BuildChannelConfigurations(26, TagConfigEnum.I31, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 0f, channelsIndexes[10], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[8], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[9], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[10], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[11], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[12], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[13], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Sixteen indices form two networks of eight, each with V1N to V3N, VN, I1 to I3 and
            // IN plus three line-to-line voltages. Network 1 uses virtual channels 1 to 11 and
            // list positions 0 to 7.
            case 16:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              // VN reads index 3, so network 1's currents start at index 4 and run to 7.
              BuildChannelConfigurations(4, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.IN, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[7], 1.0f, null, null, ref container);
              // This layout builds line-to-line voltages but no derived current pairs; the four
              // currents, I0 included, are only listed individually.
              BuildChannelConfigurations(9, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              // Index 3, the VN input, is typed as a voltage, and index 7, the IN input, is typed
              // as a current in the entries that follow.
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              // Network 2 of this layout starts at virtual channel 12 and uses inputs 8 to 15. It
              // mirrors network 1, including its V0 and I0 channels, and likewise has no derived
              // current pairs.
              BuildChannelConfigurations(12, TagConfigEnum.V1N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1.0f, null, null, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.V2N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[9], 1.0f, null, null, ref container);
              BuildChannelConfigurations(14, TagConfigEnum.V3N, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[10], 1.0f, null, null, ref container);
              BuildChannelConfigurations(15, TagConfigEnum.VN, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[11], 1.0f, null, null, ref container);
              // Network 2 currents on indices 12 to 15 pass network 2 and feeder 2, so their
              // STD_FEEDER entries read 2.
              BuildChannelConfigurations(16, TagConfigEnum.I1, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[12], 1.0f, null, null, ref container);
              BuildChannelConfigurations(17, TagConfigEnum.I2, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[13], 1.0f, null, null, ref container);
              BuildChannelConfigurations(18, TagConfigEnum.I3, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[14], 1.0f, null, null, ref container);
              BuildChannelConfigurations(19, TagConfigEnum.IN, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[15], 1.0f, null, null, ref container);
              // Network 2's line-to-line voltages read indices 8 to 10 only, in the same 1-2, 2-3,
              // 3-1 cycle as network 1.
              BuildChannelConfigurations(20, TagConfigEnum.V12, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1f, channelsIndexes[9], -1f, ref container);
              BuildChannelConfigurations(21, TagConfigEnum.V23, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[9], 1f, channelsIndexes[10], -1f, ref container);
              BuildChannelConfigurations(22, TagConfigEnum.V31, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[10], 1f, channelsIndexes[8], -1f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[8], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[9], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[10], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[11], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[12], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[13], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[14], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[15], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
          }
          break;
        // ChannelsCode 2 has layouts for Count - 1 equal to 1 to 9, 12 and 14, that is, lists of 2
        // to 10, 13 or 15 indices. There is no sixteen-input layout here, so a list of 17 adds no
        // channel entries under this code.
        case 2:
          switch (channelsIndexes.Count - 1)
          {
            case 1:
              // ChannelsCode 2 names its voltages U1, U2 and U3 here. The eight- and nine-input
              // layouts under this code use the V1N-style tags instead.
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Two inputs: U1 on index 0 and I1 on index 1. The wiring matches the two-input layout
            // under ChannelsCode 1 and only the voltage tag differs. Since STD_NAME comes from the
            // tag, the stored name reads "U1".
            case 2:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              // I1 passes network 1 and feeder 1 and uses SINGLE_LN, as in the two-input layout
              // under ChannelsCode 1.
              BuildChannelConfigurations(2, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 3:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              // VN on index 1 takes nominalSinglePhase and SINGLE_LN like U1, and its physical
              // entry below is typed as a voltage.
              BuildChannelConfigurations(2, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              // Under ChannelsCode 2, the three-input layout tags its current I, where
              // ChannelsCode 1 uses I1N.
              BuildChannelConfigurations(3, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Four inputs: U1 and U2, I1 and I2, then V12 as index 0 minus index 1 and I12 pairing
            // indices 2 and 3. Apart from the U tags, this equals the four-input layout under
            // ChannelsCode 1.
            case 4:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.U2, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 5:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.U2, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Six inputs: U1 to U3 on indices 0 to 2 and I1 to I3 on 3 to 5. The derived voltages
            // keep the V12, V23 and V31 tags even though the direct voltages use U tags, so names
            // in one preset mix both styles.
            case 6:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.U2, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.U3, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 7:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.U2, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.U3, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 8:
              // In this layout each phase voltage adds the V0 input at channelsIndexes[3] with
              // coefficient +1.0. The eight-input layout under ChannelsCode 18 subtracts it with
              // -1.0 instead.
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, channelsIndexes[3], 1.0f, ref container);
              // V2N and V3N add the same V0 input at index 3 to indices 1 and 2 with the same +1.0
              // weights, so all three phase voltages share one reference term.
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, channelsIndexes[3], 1.0f, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, channelsIndexes[3], 1.0f, ref container);
              // V0 is read from input 3 alone. The same input also serves as the second term of
              // the three phase voltages above.
              BuildChannelConfigurations(4, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[3], 1.0f, null, null, ref container);
              // Currents start at index 4 because index 3 holds V0; I1 to I3 and IN occupy indices
              // 4 to 7 on feeder 1.
              BuildChannelConfigurations(5, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.IN, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[7], 1.0f, null, null, ref container);
              // The line-to-line voltages are plain differences of the phase inputs and leave out
              // the V0 input, unlike V1N to V3N above. This layout has no current pairs.
              BuildChannelConfigurations(9, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              // Eight physical entries are written, one for each index from 0 to 7, with index 3
              // typed as a voltage because it carries V0.
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            case 9:
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.IN, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[7], 1.0f, null, null, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[8], 1.0f, null, null, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(14, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[6], 0f, ref container);
              BuildChannelConfigurations(15, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 0f, channelsIndexes[4], 0f, ref container);
              // Channels 16 to 18 reuse the V1N, V2N and V3N tags of channels 1 to 3. They are
              // derived as phase minus the V0 input at channelsIndexes[3] and take
              // nominalDiffPhase. STD_NAME comes from the tag, so both sets carry the same names
              // and differ only by virtual channel number.
              BuildChannelConfigurations(16, TagConfigEnum.V1N, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[3], -1f, ref container);
              // For input 1 at 235 and V0 at 5, channel 17 reads 1 × 235 + (-1) × 5 = 230, and its
              // stored nominal is nominalDiffPhase, 400 for voltage code 1.
              BuildChannelConfigurations(17, TagConfigEnum.V2N, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[3], -1f, ref container);
              BuildChannelConfigurations(18, TagConfigEnum.V3N, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[3], -1f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[8], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Twelve inputs: two networks of six with U tags. Apart from the tags, the channel
            // numbers, list positions, networks and feeders match the twelve-input layout under
            // ChannelsCode 1.
            case 12:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.U2, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.U3, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              // Network 2 starts at virtual channel 13 with network ID 2 and reads list positions
              // 6 to 11; its currents pass feeder 2.
              BuildChannelConfigurations(13, TagConfigEnum.U1, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(14, TagConfigEnum.U2, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1.0f, null, null, ref container);
              BuildChannelConfigurations(15, TagConfigEnum.U3, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1.0f, null, null, ref container);
              BuildChannelConfigurations(16, TagConfigEnum.I1, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 1.0f, null, null, ref container);
              BuildChannelConfigurations(17, TagConfigEnum.I2, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 1.0f, null, null, ref container);
              BuildChannelConfigurations(18, TagConfigEnum.I3, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 1.0f, null, null, ref container);
              BuildChannelConfigurations(19, TagConfigEnum.V12, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1f, channelsIndexes[7], -1f, ref container);
              BuildChannelConfigurations(20, TagConfigEnum.V23, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1f, channelsIndexes[8], -1f, ref container);
              BuildChannelConfigurations(21, TagConfigEnum.V31, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1f, channelsIndexes[6], -1f, ref container);
              BuildChannelConfigurations(22, TagConfigEnum.I12, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 0f, channelsIndexes[10], 0f, ref container);
              BuildChannelConfigurations(23, TagConfigEnum.I23, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 0f, channelsIndexes[11], 0f, ref container);
              BuildChannelConfigurations(24, TagConfigEnum.I31, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 0f, channelsIndexes[10], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[8], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[9], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[10], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[11], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
            // Fourteen inputs: the structure and list positions of the fourteen-input layout under
            // ChannelsCode 1, with U1 to U3 in place of V1N to V3N in both networks.
            case 14:
              BuildChannelConfigurations(1, TagConfigEnum.U1, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, null, null, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.U2, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.U3, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 1.0f, null, null, ref container);
              BuildChannelConfigurations(5, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.I12, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[3], 0f, channelsIndexes[4], 0f, ref container);
              BuildChannelConfigurations(12, TagConfigEnum.I23, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0f, channelsIndexes[5], 0f, ref container);
              BuildChannelConfigurations(13, TagConfigEnum.I31, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0f, channelsIndexes[3], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);

              // Network 2 continues at virtual channel 14 with network ID 2 and feeder 2 for its
              // currents.
              BuildChannelConfigurations(14, TagConfigEnum.U1, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(15, TagConfigEnum.U2, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1.0f, null, null, ref container);
              BuildChannelConfigurations(16, TagConfigEnum.U3, nominalSinglePhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1.0f, null, null, ref container);
              BuildChannelConfigurations(17, TagConfigEnum.I1, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 1.0f, null, null, ref container);
              BuildChannelConfigurations(18, TagConfigEnum.I2, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 1.0f, null, null, ref container);
              BuildChannelConfigurations(19, TagConfigEnum.I3, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 1.0f, null, null, ref container);
              BuildChannelConfigurations(20, TagConfigEnum.I, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[12], 1.0f, null, null, ref container);
              BuildChannelConfigurations(21, TagConfigEnum.V12, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[6], 1f, channelsIndexes[7], -1f, ref container);
              BuildChannelConfigurations(22, TagConfigEnum.V23, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[7], 1f, channelsIndexes[8], -1f, ref container);
              BuildChannelConfigurations(23, TagConfigEnum.V31, nominalDiffPhase, 2, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[8], 1f, channelsIndexes[6], -1f, ref container);
              BuildChannelConfigurations(24, TagConfigEnum.I12, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[9], 0f, channelsIndexes[10], 0f, ref container);
              BuildChannelConfigurations(25, TagConfigEnum.I23, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[10], 0f, channelsIndexes[11], 0f, ref container);
              BuildChannelConfigurations(26, TagConfigEnum.I31, nominalCurrent, 2, 2, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[11], 0f, channelsIndexes[10], 0f, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[8], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[9], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[10], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[11], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[12], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[13], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              break;
          }
          break;
        // ChannelsCode 18 has layouts only for Count - 1 equal to 2, 3 and 8. Unlike the other
        // codes, each of its branches also writes extra STD_NAME entries and
        // STD_LIST_OF_SUPPORTED_TOPOLOGIES after its channel and physical entries.
        case 18:
          switch (channelsIndexes.Count - 1)
          {
            case 2:
              // In this branch the voltage channels get feeder 1, whereas elsewhere voltage
              // channels pass 0 and so get no STD_FEEDER entry. V1N is derived as input 0 minus
              // input 1, and input 1 is also read on its own as V0.
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, channelsIndexes[1], -1.0f, ref container);
              // VN is input 1 on its own. For inputs of 232 and 2, V1N reads 1 × 232 + (-1) × 2 =
              // 230 and VN reads 2.
              BuildChannelConfigurations(2, TagConfigEnum.VN, nominalSinglePhase, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);

              // This is a second STD_NAME entry for network 1. Its last constructor argument is
              // false instead of the true used near the top of the method. Its value is the
              // topology description rather than the translated network name.
              NetworkFeederConfiguration networkSingleVoltageConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, false);
              // The stored value is whatever TopologyEnum.SINGLE_LN.Description() returns, so the
              // text of that description becomes the network name in this preset.
              container.AddParamWithValue<string>(networkSingleVoltageConfig, TopologyEnum.SINGLE_LN.Description());
              // Only the branches under ChannelsCode 18 write STD_LIST_OF_SUPPORTED_TOPOLOGIES;
              // all other layouts leave it out.
              ListValuesContainer<byte> singleVoltageTopologiesList = new ListValuesContainer<byte>();
              // The list holds one element. The two single-phase branches each build their own
              // list with that same single value.
              singleVoltageTopologiesList.Add(1);
              // The whole list is stored as one value under STD_LIST_OF_SUPPORTED_TOPOLOGIES, with
              // ListValuesContainer<byte> as the value type.
              container.AddParamWithValue<ListValuesContainer<byte>>(StandardConfigurationEnum.STD_LIST_OF_SUPPORTED_TOPOLOGIES, singleVoltageTopologiesList);
              break;
            case 3:
              // This is the same voltage arrangement as the two-input layout, plus a current on
              // feeder 1 from input 2.
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, channelsIndexes[1], -1.0f, ref container);
              BuildChannelConfigurations(2, TagConfigEnum.VN, nominalSinglePhase, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, null, null, ref container);
              // I1 on index 2 uses network 1 and feeder 1, the same feeder the two voltages in
              // this layout pass.
              BuildChannelConfigurations(3, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.SINGLE_LN, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[2], 1.0f, null, null, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);

              // These are the same entries as in the two-input branch, but under new variable
              // names. All sections of a C# switch share one declaration space, so a name declared
              // in one case cannot be declared again in another.
              NetworkFeederConfiguration networkSingleConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, false);
              container.AddParamWithValue<string>(networkSingleConfig, TopologyEnum.SINGLE_LN.Description());
              ListValuesContainer<byte> singleTopologiesList = new ListValuesContainer<byte>();
              singleTopologiesList.Add(1);
              container.AddParamWithValue<ListValuesContainer<byte>>(StandardConfigurationEnum.STD_LIST_OF_SUPPORTED_TOPOLOGIES, singleTopologiesList);
              break;
            case 8:
              // Each phase voltage here is its own input minus the V0 input at channelsIndexes[3],
              // with coefficient -1.0. The V0 channel itself is defined from that same input
              // alone.
              BuildChannelConfigurations(1, TagConfigEnum.V1N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1.0f, channelsIndexes[3], -1.0f, ref container);
              // V2N and V3N subtract the same V0 input from indices 1 and 2, so all three phase
              // voltages share one reference.
              BuildChannelConfigurations(2, TagConfigEnum.V2N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1.0f, channelsIndexes[3], -1.0f, ref container);
              BuildChannelConfigurations(3, TagConfigEnum.V3N, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1.0f, channelsIndexes[3], -1.0f, ref container);
              BuildChannelConfigurations(4, TagConfigEnum.VN, nominalSinglePhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[3], 1.0f, null, null, ref container);
              // Phase currents I1 to I3 and IN on indices 4 to 7 pass feeder 1 and WYE; the delta
              // currents below reuse indices 4 to 6 under feeder 2.
              BuildChannelConfigurations(5, TagConfigEnum.I1, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 1.0f, null, null, ref container);
              BuildChannelConfigurations(6, TagConfigEnum.I2, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 1.0f, null, null, ref container);
              BuildChannelConfigurations(7, TagConfigEnum.I3, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 1.0f, null, null, ref container);
              BuildChannelConfigurations(8, TagConfigEnum.IN, nominalCurrent, 1, 1, TopologyEnum.WYE, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[7], 1.0f, null, null, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              BuildChannelConfigurations(9, TagConfigEnum.V12, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[0], 1f, channelsIndexes[1], -1f, ref container);
              BuildChannelConfigurations(10, TagConfigEnum.V23, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[1], 1f, channelsIndexes[2], -1f, ref container);
              BuildChannelConfigurations(11, TagConfigEnum.V31, nominalDiffPhase, 1, 0, TopologyEnum.WYE, ChannelTypeEnum.ElectricalVoltage, channelsIndexes[2], 1f, channelsIndexes[0], -1f, ref container);
              // Delta currents weight the two phase inputs by +1/3 and -1/3, and 0.33333334f is
              // the float nearest to 1/3. For inputs of 30 A and -15 A the result is (30 - (-15))
              // / 3 = 15 A. These channels sit on feeder 2 with TopologyEnum.DELTA, while the
              // phase currents above stay on feeder 1 as WYE.
              BuildChannelConfigurations(12, TagConfigEnum.I12, nominalCurrent, 1, 2, TopologyEnum.DELTA, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[4], 0.33333334f, channelsIndexes[5], -0.33333334f, ref container);
              // I23 pairs indices 5 and 6 and I31 pairs 6 and 4, the same cyclic order as the
              // line-to-line voltages, with +1/3 on the first input and -1/3 on the second.
              BuildChannelConfigurations(13, TagConfigEnum.I23, nominalCurrent, 1, 2, TopologyEnum.DELTA, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[5], 0.33333334f, channelsIndexes[6], -0.33333334f, ref container);
              BuildChannelConfigurations(14, TagConfigEnum.I31, nominalCurrent, 1, 2, TopologyEnum.DELTA, ChannelTypeEnum.ElectricalCurrent, channelsIndexes[6], 0.33333334f, channelsIndexes[4], -0.33333334f, ref container);
              // Eight physical entries follow, one for each index from 0 to 7, with 0 to 3 typed
              // as voltages and 4 to 7 as currents.
              BuildPhysicalChannelConfiguration(channelsIndexes[0], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[1], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[2], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[3], ChannelTypeEnum.ElectricalVoltage, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[4], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[5], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[6], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);
              BuildPhysicalChannelConfiguration(channelsIndexes[7], ChannelTypeEnum.ElectricalCurrent, ChannelPQZTypeEnum.ElectricalHarmonicsXY, ref container);

              // Network 1 is named after WYE and network 2 after DELTA. All channels in this
              // layout carry network ID 1; the delta currents are told apart by feeder 2 and their
              // topology byte.
              NetworkFeederConfiguration networkMultiConfigWYE = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, false);
              // Network 2 here exists only as a name: no virtual channel in this layout passes
              // network ID 2.
              NetworkFeederConfiguration networkMultiConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 2, false);
              // The WYE name is added before the DELTA name, each keyed by its own
              // NetworkFeederConfiguration with the false flag.
              container.AddParamWithValue<string>(networkMultiConfigWYE, TopologyEnum.WYE.Description());
              container.AddParamWithValue<string>(networkMultiConfig, TopologyEnum.DELTA.Description());
              // A new list is built in this section, holding two elements in the order WYE then
              // DELTA, the same order as the two network names above.
              ListValuesContainer<byte> multiTopologiesList = new ListValuesContainer<byte>();
              // This list holds TopologyEnum values cast to byte, while the single-phase branches
              // above add the literal 1.
              multiTopologiesList.Add((byte)TopologyEnum.WYE);
              multiTopologiesList.Add((byte)TopologyEnum.DELTA);
              container.AddParamWithValue<ListValuesContainer<byte>>(StandardConfigurationEnum.STD_LIST_OF_SUPPORTED_TOPOLOGIES, multiTopologiesList);
              break;
          }
          break;
      }

      // The frequency input comes from codes.FrequencyChannel, not from channelsIndexes. It is
      // added for any non-zero ChannelsCode, including codes the switch above does not handle, and
      // it is skipped when the list is empty. It is the only channel written with SimpleAnalogue32
      // instead of ElectricalHarmonicsXY.
      if (codes.ChannelsCode != 0 && channelsIndexes.Count > 0)
      {
        // FrequencyChannel is both the key and the STD_PHY_ID value of this entry, just as values
        // from channelsIndexes are for the other inputs. For example, ChannelsCode 1 with a list
        // of 7 indices writes this entry after the six-input layout's physical entries.
        BuildPhysicalChannelConfiguration(codes.FrequencyChannel, ChannelTypeEnum.ElectricalFrequency, ChannelPQZTypeEnum.SimpleAnalogue32, ref container);
      }

      // No entries are removed or reordered before the container is returned.
      return container;
    }

    /// <summary>
    /// Generates a simple configuration container configured exclusively for summary display.
    /// </summary>
    /// <returns>A basic configured instance of <see cref="ConfigurationParameterAndValueContainer"/>.</returns>
    public static ConfigurationParameterAndValueContainer GetPresetConfigurationsForSummery()
    {
      // The summary preset holds only the pop-up flag, forced to true, and the network 1 name. It
      // has no frequency, transformer or channel entries.
      ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
      // The generic argument is inferred as bool from the literal, giving the same entry type as
      // the explicit AddParamWithValue<bool> call in GetPresetConfigurations. No PresetCodes are
      // read here, so the flag cannot be turned off.
      container.AddParamWithValue(StandardConfigurationEnum.STD_IS_SIMPLE_POP_UP_NEEDED, true);

      // This uses the same parameter, network number, flag and translated name as the network
      // entry in GetPresetConfigurations; change both together.
      NetworkFeederConfiguration networkConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, true);
      // The translation is looked up on every call rather than stored by this class.
      string networkName = TranslationManager.Instance.TranslateOrSetDefault("Common_StandardConfiguration_STD_NETWORK", "Network");
      networkName += " 1";
      container.AddParamWithValue<string>(networkConfig, networkName);

      return container;
    }

    /// <summary>
    /// Writes one virtual channel as a fixed set of entries keyed by virtualChannel: enabled, tag,
    /// nominal, network, optional feeder, topology, type, name, and the first input with its
    /// coefficient. The second input is written only when both of its arguments are present. Every
    /// channel is written as enabled; there is no way to pass a disabled one.
    /// </summary>
    private static void BuildChannelConfigurations(uint virtualChannel, TagConfigEnum tagValue, double nominal, uint networkID, uint feederID, TopologyEnum topology, ChannelTypeEnum channelType, uint virID_A, float virCoef_A, uint? virID_B, float? virCoef_B, ref ConfigurationParameterAndValueContainer configurationContianer)
    {
      // Each entry pairs a ChannelConfiguration key, made of the parameter, a FENROBEXType and the
      // channel number, with a FENROBEXValue. In this method the FENROBEXType of each key always
      // matches that of its value.
      ChannelConfiguration channelEnableParam = new ChannelConfiguration(StandardConfigurationEnum.STD_ENABLED, FENROBEXType.BOOL, virtualChannel);
      FENROBEXValue<bool> channelEnabledValue = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
      // Entries are added with Add and an explicit FENROBEXValue, whereas GetPresetConfigurations
      // adds its global entries with AddParamWithValue.
      configurationContianer.Add(channelEnableParam, channelEnabledValue);

      ChannelConfiguration channelTagParam = new ChannelConfiguration(StandardConfigurationEnum.STD_TAG, FENROBEXType.INT1, virtualChannel);
      // The tag, topology and channel type go through an explicit cast to byte and are stored as
      // INT1. Their enum values therefore have to fit in 0 to 255 to keep their meaning.
      FENROBEXValue<byte> channelTagValue = new FENROBEXValue<byte>((byte)tagValue, FENROBEXType.INT1);
      configurationContianer.Add(channelTagParam, channelTagValue);

      ChannelConfiguration channelNominalParam = new ChannelConfiguration(StandardConfigurationEnum.STD_NOMINAL, FENROBEXType.REAL8, virtualChannel);
      // The nominal is stored as REAL8, so values such as 14000, 1195 or 10000 pass through as
      // doubles.
      FENROBEXValue<double> channelNominalValue = new FENROBEXValue<double>(nominal, FENROBEXType.REAL8);
      configurationContianer.Add(channelNominalParam, channelNominalValue);

      ChannelConfiguration channelNetworkParam = new ChannelConfiguration(StandardConfigurationEnum.STD_NETWORK, FENROBEXType.UINT4, virtualChannel);
      // networkID is written unchanged, and the layouts pass 1 or 2. Unlike the feeder, a network
      // entry is written for every channel.
      FENROBEXValue<uint> channelNetworkValue = new FENROBEXValue<uint>(networkID, FENROBEXType.UINT4);
      configurationContianer.Add(channelNetworkParam, channelNetworkValue);

      // Feeder 0 means "no feeder": the STD_FEEDER entry is left out rather than stored as 0.
      // Voltage channels mostly pass 0, current channels pass 1 or 2.
      if (feederID != 0)
      {
        ChannelConfiguration channelFeederParam = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER, FENROBEXType.UINT4, virtualChannel);
        // The feeder value is written as given, 1 or 2 in the layouts, as a UINT4.
        FENROBEXValue<uint> channelFeederValue = new FENROBEXValue<uint>(feederID, FENROBEXType.UINT4);
        configurationContianer.Add(channelFeederParam, channelFeederValue);
      }

      ChannelConfiguration channelTopologyParam = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER_TOPOLOGY, FENROBEXType.INT1, virtualChannel);
      // TopologyEnum.DELTA, for example, is written as its underlying number narrowed to a byte.
      // That is the same byte the three-phase branch under ChannelsCode 18 adds to its
      // supported-topology list.
      FENROBEXValue<byte> channelTopologyValue = new FENROBEXValue<byte>((byte)topology, FENROBEXType.INT1);
      configurationContianer.Add(channelTopologyParam, channelTopologyValue);

      ChannelConfiguration channelTypeParam = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, virtualChannel);
      // STD_TYPE is keyed here by the virtual channel number, while
      // BuildPhysicalChannelConfiguration writes STD_TYPE keyed by the physical index. Both use
      // the same parameter and differ only in the number in the key.
      FENROBEXValue<byte> channelTypeValue = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
      configurationContianer.Add(channelTypeParam, channelTypeValue);

      ChannelConfiguration channelNameParam = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, virtualChannel);
      // The channel name is the enum member name of the tag, such as "V1N". Renaming a
      // TagConfigEnum member changes the name stored in every preset that uses it.
      FENROBEXValue<string> channelNameValue = new FENROBEXValue<string>(tagValue.ToString(), FENROBEXType.STRING); 
      configurationContianer.Add(channelNameParam, channelNameValue);

      ChannelConfiguration channelVirIDAParam = new ChannelConfiguration(StandardConfigurationEnum.STD_VIR_ID_A, FENROBEXType.UINT4, virtualChannel);
      // virID_A is a value taken from channelsIndexes, not a position in that list, so it is the
      // same number that keys the input's physical entry.
      FENROBEXValue<uint> channelVirIDAValue = new FENROBEXValue<uint>(virID_A, FENROBEXType.UINT4);
      configurationContianer.Add(channelVirIDAParam, channelVirIDAValue);

      ChannelConfiguration channelVirCoefAParam = new ChannelConfiguration(StandardConfigurationEnum.STD_VIR_COEF_A, FENROBEXType.REAL4, virtualChannel);
      // REAL4 holds the coefficient as a float, which is why the delta currents pass 0.33333334f;
      // the other values passed are 1, -1 and 0.
      FENROBEXValue<float> channelVirCoefAValue = new FENROBEXValue<float>(virCoef_A, FENROBEXType.REAL4);
      configurationContianer.Add(channelVirCoefAParam, channelVirCoefAValue); 

      // Both virID_B and virCoef_B must be non-null for the second input to be written. If only
      // one is set, neither entry is added. A coefficient of 0f still counts as set.
      if (virID_B != null && virCoef_B != null)
      {
        ChannelConfiguration channelVirIDBParam = new ChannelConfiguration(StandardConfigurationEnum.STD_VIR_ID_B, FENROBEXType.UINT4, virtualChannel);
        // (uint)virID_B unwraps the nullable; the null test above means it has a value, so the
        // cast does not throw.
        FENROBEXValue<uint> channelVirIDBValue = new FENROBEXValue<uint>((uint)virID_B, FENROBEXType.UINT4);
        configurationContianer.Add(channelVirIDBParam, channelVirIDBValue);

        ChannelConfiguration channelVirCoefBParam = new ChannelConfiguration(StandardConfigurationEnum.STD_VIR_COEF_B, FENROBEXType.REAL4, virtualChannel);
        // (float)virCoef_B unwraps the nullable float in the same way. Values passed here include
        // 1.0, -1.0, 0f and -0.33333334f.
        FENROBEXValue<float> channelVirCoefBValue = new FENROBEXValue<float>((float)virCoef_B, FENROBEXType.REAL4);
        configurationContianer.Add(channelVirCoefBParam, channelVirCoefBValue); 
      }
    }

    /// <summary>
    /// Writes the physical side of one input under its own index: the channel type, the PQZIP type,
    /// and STD_PHY_ID carrying the same index. Derived virtual channels get no physical entries of
    /// their own; they refer to inputs declared through this method.
    /// </summary>
    private static void BuildPhysicalChannelConfiguration(uint channel, ChannelTypeEnum channelType, ChannelPQZTypeEnum pqzChannelType, ref ConfigurationParameterAndValueContainer configurationContianer)
    {
      ChannelConfiguration channelTypeParam = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, channel);
      // channelType tells voltage, current and frequency inputs apart; the callers pass
      // ElectricalVoltage, ElectricalCurrent and, for FrequencyChannel, ElectricalFrequency.
      FENROBEXValue<byte> channelTypeValue = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
      configurationContianer.Add(channelTypeParam, channelTypeValue);

      ChannelConfiguration channelPQZTypeParam = new ChannelConfiguration(StandardConfigurationEnum.STD_PQZIP_TYPE, FENROBEXType.INT1, channel);
      // Inputs from channelsIndexes are written as ElectricalHarmonicsXY and the frequency input
      // as SimpleAnalogue32; the byte cast keeps the enum's underlying number.
      FENROBEXValue<byte> channelPQZTypeValue = new FENROBEXValue<byte>((byte)pqzChannelType, FENROBEXType.INT1);
      configurationContianer.Add(channelPQZTypeParam, channelPQZTypeValue);

      // The same index serves as the key number and the STD_PHY_ID value, as a uint in the key and
      // as a ushort in the value.
      ChannelConfiguration channelPhysicalParam = new ChannelConfiguration(StandardConfigurationEnum.STD_PHY_ID, FENROBEXType.UINT2, channel);
      // STD_PHY_ID is stored as UINT2, so the uint index is narrowed to ushort. In an unchecked
      // context, indices of 65536 and above wrap; for example, 65537 becomes 1.
      FENROBEXValue<ushort> channelPhysicalValue = new FENROBEXValue<ushort>((ushort)channel, FENROBEXType.UINT2);
      // Three entries are written per input. Network, feeder and nominal are not among them; they
      // are kept on the virtual side.
      configurationContianer.Add(channelPhysicalParam, channelPhysicalValue);
    }

    /// <summary>
    /// Maps a voltage code to the phase nominal, the line-to-line nominal and the PT primary and
    /// secondary. Only code 4 has primary and secondary differing; every other code gives a ratio
    /// of 1.
    /// </summary>
    private static void GetNominalVoltage(byte nominalCode, out double nominalSinglePhase, out double nominalDiffPhase, out double primaryPT, out  double secondaryPT)
    {
      // The phase and line-to-line nominals are in volts. The caller writes the PT primary and
      // secondary as STD_RES_PT_PRI and STD_RES_PT_SEC only for a non-zero code with
      // SkipUpdateQuerySettings false.
      nominalSinglePhase = 230;
      nominalDiffPhase = 400;

      primaryPT = 400;
      secondaryPT = 400;

      // The code is the byte PresetCodes.VoltageNominalCode, and every path through the switch
      // assigns all four out values.
      switch (nominalCode)
      {
        default:
        // default shares this section with case 1, so any code outside 1 to 7, including 0, takes
        // these values. The assignments before the switch hold the same numbers.
        case 1:
          // For code 1 the line-to-line value is about √3 times the phase value: 230 × 1.732 ≈
          // 398, given as 400.
          nominalSinglePhase = 230;
          nominalDiffPhase = 400;
          primaryPT = 400;
          secondaryPT = 400;
          break;
        case 2:
          // Code 2 sets both PT values to the line-to-line nominal 110, a ratio of 1.
          nominalSinglePhase = 57;
          nominalDiffPhase = 110;
          primaryPT = 110;
          secondaryPT = 110;
          break;
        case 3:
          // For code 3, 110 × 1.732 ≈ 190.5, given as 190; the PT pair again equals the
          // line-to-line value.
          nominalSinglePhase = 110;
          nominalDiffPhase = 190;
          primaryPT = 190;
          secondaryPT = 190;
          break;
        // This is the only voltage preset with a PT ratio other than 1. At 200/1, 100 V on the
        // secondary stands for 20 000 V on the primary. Its nominals of 14000 and 22000 are far
        // above the other codes'.
        case 4:
          nominalSinglePhase = 14000;
          nominalDiffPhase = 22000;
          // The caller writes 200 and 1 as two separate entries rather than as one ratio.
          primaryPT = 200;
          secondaryPT = 1;
          break;
        case 5:
          // For code 5, 400 × 1.732 ≈ 692.8, given as 690. Here the PT pair equals the phase value
          // 400, whereas codes 1 to 3 use the line-to-line value; codes 6 and 7 follow code 5.
          nominalSinglePhase = 400;
          nominalDiffPhase = 690;
          primaryPT = 400;
          secondaryPT = 400;
          break;
        case 6:
          // For code 6, 480 × 1.732 ≈ 831.4, given as 830; the PT pair is the phase value 480.
          nominalSinglePhase = 480;
          nominalDiffPhase = 830;
          primaryPT = 480;
          secondaryPT = 480;
          break;
        case 7:
          // For code 7, 690 × 1.732 ≈ 1195.1, given as 1195; the PT pair is the phase value 690.
          nominalSinglePhase = 690;
          nominalDiffPhase = 1195;
          primaryPT = 690;
          secondaryPT = 690;
          break;
      }
    }

    /// <summary>
    /// Maps a current code to the nominal current and the CT primary and secondary. Codes 1 to 3
    /// are x/5 transformers. Codes 4 to 18 have primary equal to secondary, a ratio of 1. Code 0
    /// and codes above 18 keep the initial 5 A with 5/5, the same values as code 5.
    /// </summary>
    private static void GetNominalCurrent(byte nominalCode, out double nominalCurrent, out double primaryCT, out double secondaryCT)
    {
      // These starting values are the result for code 0 and for codes 19 to 255, because default
      // breaks without assigning anything.
      nominalCurrent = 5;
      primaryCT = 5;
      secondaryCT = 5;

      // The code is the byte PresetCodes.CurrentNominalCode.
      switch (nominalCode)
      {
        // default is listed first, but as in any C# switch it is taken only when no case label
        // matches, so its position does not change the result.
        default:
          break;
        case 1:
          // The ratio here is 1000/5 = 200, so 5 A on the secondary stands for 1000 A, which
          // matches the nominal. Codes 2 and 3 follow with 2000/5 and 3000/5.
          nominalCurrent = 1000;
          primaryCT = 1000;
          secondaryCT = 5;
          break;
        case 2:
          // 2000/5 gives a ratio of 400, so 5 A on the secondary stands for 2000 A.
          nominalCurrent = 2000;
          primaryCT = 2000;
          secondaryCT = 5;
          break;
        case 3:
          // 3000/5 gives a ratio of 600, so 5 A on the secondary stands for 3000 A.
          nominalCurrent = 3000;
          primaryCT = 3000;
          secondaryCT = 5;
          break;
        case 4:
          // From code 4 to code 18 the nominal rises through 1, 5, 10, 20, 30, 50, 100, 200, 300,
          // 500, 1000, 2000, 3000, 5000 and 10000 A.
          nominalCurrent = 1;
          primaryCT = 1;
          secondaryCT = 1;
          break;
        case 5:
          // Code 5 repeats the starting values, so code 5 and code 0 give the same 5 A channel
          // nominal. GetPresetConfigurations can write the CT pair for code 5 but never for code
          // 0.
          nominalCurrent = 5;
          primaryCT = 5;
          secondaryCT = 5;
          break;
        case 6:
          nominalCurrent = 10;
          primaryCT = 10;
          secondaryCT = 10;
          break;
        case 7:
          nominalCurrent = 20;
          primaryCT = 20;
          secondaryCT = 20;
          break;
        case 8:
          nominalCurrent = 30;
          primaryCT = 30;
          secondaryCT = 30;
          break;
        case 9:
          nominalCurrent = 50;
          primaryCT = 50;
          secondaryCT = 50;
          break;
        case 10:
          nominalCurrent = 100;
          primaryCT = 100;
          secondaryCT = 100;
          break;
        case 11:
          nominalCurrent = 200;
          primaryCT = 200;
          secondaryCT = 200;
          break;
        case 12:
          nominalCurrent = 300;
          primaryCT = 300;
          secondaryCT = 300;
          break;
        case 13:
          nominalCurrent = 500;
          primaryCT = 500;
          secondaryCT = 500;
          break;
        case 14:
          // Code 14 has the same 1000 A nominal as code 1, but with a 1000/1000 pair instead of
          // 1000/5.
          nominalCurrent = 1000;
          primaryCT = 1000;
          secondaryCT = 1000;
          break;
        case 15:
          // Code 15 has the same 2000 A nominal as code 2, with a ratio of 1.
          nominalCurrent = 2000;
          primaryCT = 2000;
          secondaryCT = 2000;
          break;
        case 16:
          // Code 16 has the same 3000 A nominal as code 3, with a ratio of 1.
          nominalCurrent = 3000;
          primaryCT = 3000;
          secondaryCT = 3000;
          break;
        case 17:
          nominalCurrent = 5000;
          primaryCT = 5000;
          secondaryCT = 5000;
          break;
        case 18:
          // 10000 A is the largest nominal; codes above 18 fall back to the 5 A starting values,
          // not to this one.
          nominalCurrent = 10000;
          primaryCT = 10000;
          secondaryCT = 10000;
          break;
      }
    }

    /// <summary>
    /// Codes 1, 2 and 3 give 50, 60 and 400 Hz. Code 0 and any other code fall to the default of 50
    /// Hz.
    /// </summary>
    private static double GetNominalFrequency(byte freqCnominalCode)
    {
      // Each case returns directly, and every path returns 50, 60 or 400, never 0.
      switch (freqCnominalCode)
      {
        case 1:
          // Code 1 returns the same 50.0 as the default, so code 1 and an unset code 0 give the
          // same frequency.
          return 50.0;
        case 2:
          return 60.0;
        case 3:
          // 400.0 is returned for code 3 only.
          return 400.0;
        default:
          // Codes 0 and 4 to 255 all land here.
          return 50.0;
      }
    }
  }
}
