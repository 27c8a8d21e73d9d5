/*
 * Builds a fixed lookup table of device parameter keys, each paired with a value type, plus a
 * separate set of names, and shares one copy of both through a static property. The static
 * constructor runs the instance constructor once, when the type is first used. That constructor
 * creates two empty collections, fills the dictionary with a long run of Add calls and then fills
 * the set. Every entry here is typed either INT4 or STRING, so a caller reads the declared type
 * from the entry before handling a value. The two collections are filled independently, and no
 * step checks the set's names against the dictionary keys.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Telbetec.Geteway.Configurations
{
    /// <summary>
    /// Shared catalogue of every key the gateway exchanges with a controller. Each key maps to a
    /// CustomConfiguration that carries that key's name and its FENROBEXType. A separate set,
    /// SpecialConfigs, lists the names whose values need special conversion between stored data and
    /// the device. Readers normally go through Instance, but the public constructor can also build
    /// an independent copy with the same contents.
    /// </summary>
    public class DeviceConfigurations
    {

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static DeviceConfigurations()
        {
            // This runs exactly once, before the first use of the type, so Instance is never null
            // when it is read. If any Add in the instance constructor throws, for example on a
            // duplicated key, the exception surfaces as a TypeInitializationException. After that,
            // the class cannot be used for the rest of the process.
            Instance = new DeviceConfigurations();
        }

        /// <summary>
        /// Fills both collections from scratch on every call. Nothing is shared between instances,
        /// so edits to one instance's dictionary or set never show up in Instance.
        /// </summary>
        public DeviceConfigurations()
        {
            // Uses the default comparer, which is ordinal and case-sensitive. Keys that differ
            // only in letter case are therefore separate entries, such as the "_GENERAL_MODEL_M"
            // and "_GENERAL_Model_M" suffixes used below. A lookup must use the exact casing shown
            // here.
            ConfigsDictionary = new Dictionary<string, ConfigurationParameterBase>();
            // HashSet.Add returns false on a repeated name instead of throwing. A duplicate here
            // is silently ignored, unlike a duplicate in ConfigsDictionary.
            SpecialConfigs = new HashSet<string>();
            // Dictionary.Add throws ArgumentException when a key is already present, so every key
            // in this list must be unique. The string passed as the dictionary key is repeated as
            // the first CustomConfiguration argument. The two copies are written separately, so
            // renaming one does not rename the other. Only these three nominal voltage entries
            // carry a Description; all other entries get an empty ConfigurationParameterDetails.
            ConfigsDictionary.Add("G3_NominalVoltage", new CustomConfiguration("G3_NominalVoltage", FENROBEXType.INT4, new ConfigurationParameterDetails() { Description = "System's nominal voltage" }));
            // Each of the three voltage entries builds its own ConfigurationParameterDetails, even
            // though the Description text is the same. A change made to one entry's details object
            // therefore does not show up on the other two. The three keys are also independent
            // entries, so a value kept under the plain key is not found by a lookup of this
            // Model_M key.
            ConfigsDictionary.Add("G3_NominalVoltage_Model_M", new CustomConfiguration("G3_NominalVoltage_Model_M", FENROBEXType.INT4, new ConfigurationParameterDetails() { Description = "System's nominal voltage" }));
            // A caller that derives keys by appending a suffix has to match the casing of each
            // family. "G3_NominalVoltage" + "_GENERAL_Model_M" reaches this entry, but
            // "G3_StepSize" + "_GENERAL_Model_M" finds nothing, because the step size variant
            // further down is registered with an upper-case "_GENERAL_MODEL_M".
            ConfigsDictionary.Add("G3_NominalVoltage_GENERAL_Model_M", new CustomConfiguration("G3_NominalVoltage_GENERAL_Model_M", FENROBEXType.INT4, new ConfigurationParameterDetails() { Description = "System's nominal voltage" }));
            // The CT1 and CT2 ratios are stored as Int32. A ratio with a fractional part cannot be
            // represented in this type.
            ConfigsDictionary.Add("G3_CT1_Ratio", new CustomConfiguration("G3_CT1_Ratio", FENROBEXType.INT4, new ConfigurationParameterDetails() { Description = "Load1 Current Transformer Ratio" }));
            // The two CT entries differ only by the digit in the key and by their Description,
            // which names Load1 or Load2. Neither CT key is listed in SpecialConfigs, so a
            // membership test on either of them returns false.
            ConfigsDictionary.Add("G3_CT2_Ratio", new CustomConfiguration("G3_CT2_Ratio", FENROBEXType.INT4, new ConfigurationParameterDetails() { Description = "Load2 Current Transformer Ratio" }));
            // The four settings starting here each appear a second time with a "_SET" suffix a few
            // lines down. The plain and "_SET" entries share nothing in this code but the text of
            // the base name, so removing or retyping one of them leaves its twin as it was.
            ConfigsDictionary.Add("G3_TargetUpdateTimeout", new CustomConfiguration("G3_TargetUpdateTimeout", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TargetUpdateFaultAction", new CustomConfiguration("G3_TargetUpdateFaultAction", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TimeoutToRampMode", new CustomConfiguration("G3_TimeoutToRampMode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RampSpeed", new CustomConfiguration("G3_RampSpeed", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // A "_SET" key is a separate entry from the key without the suffix, with its own value
            // type. Both must be registered for a name to work in either form.
            ConfigsDictionary.Add("G3_TargetUpdateTimeout_SET", new CustomConfiguration("G3_TargetUpdateTimeout_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Each "_SET" key in this table carries the same FENROBEXType as its base key. Most
            // pairs, such as this one, are INT4. The two pairs based on G3_TargetVoltage and
            // AUX_TARGETPF are STRING. Keeping that match when adding a new "_SET" entry gives a
            // caller the same value type through either key.
            ConfigsDictionary.Add("G3_TargetUpdateFaultAction_SET", new CustomConfiguration("G3_TargetUpdateFaultAction_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TimeoutToRampMode_SET", new CustomConfiguration("G3_TimeoutToRampMode_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RampSpeed_SET", new CustomConfiguration("G3_RampSpeed_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The PT secondary setting has a plain key and a "_Model_M" key with mixed-case
            // "Model", matching the voltage entries above. It has no GENERAL variant, so a lookup
            // of "G3_PT_Secondary_GENERAL_Model_M" returns nothing.
            ConfigsDictionary.Add("G3_PT_Secondary", new CustomConfiguration("G3_PT_Secondary", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PT_Secondary_Model_M", new CustomConfiguration("G3_PT_Secondary_Model_M", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_CONTROL_MODE and G3_CONTROL_OPERATION_MODE further down are separate INT4 keys,
            // and each is listed in SpecialConfigs on its own line. A value stored under one is
            // not reached through the other.
            ConfigsDictionary.Add("G3_CONTROL_MODE", new CustomConfiguration("G3_CONTROL_MODE", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CONTROL_MODE_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_CONTROL_MODE_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The system size is typed as String, not Int32. The comment on its SpecialConfigs
            // entry below shows a value made of comma-separated parts.
            ConfigsDictionary.Add("G3_TOTAL_SYSTEM_SIZE", new CustomConfiguration("G3_TOTAL_SYSTEM_SIZE", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // All four system size keys are STRING. Only the plain "G3_TOTAL_SYSTEM_SIZE" is added
            // to SpecialConfigs, so Contains returns true for it and false for this key and the
            // two that follow.
            ConfigsDictionary.Add("G3_TOTAL_SYSTEM_SIZE_GENERAL_MODEL_M", new CustomConfiguration("G3_TOTAL_SYSTEM_SIZE_GENERAL_MODEL_M", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TOTAL_SYSTEM_SIZE_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_TOTAL_SYSTEM_SIZE_DEVICE_CONFIGURATIONS", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TOTAL_SYSTEM_SIZE_MODEL_M", new CustomConfiguration("G3_TOTAL_SYSTEM_SIZE_MODEL_M", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // The status entries from here through G3_GROUP_STATUS are all INT4. Of these five,
            // only G3_GROUP_STATUS is listed in SpecialConfigs; the other four get false from a
            // membership test.
            ConfigsDictionary.Add("G3_TEST_STATUS", new CustomConfiguration("G3_TEST_STATUS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CHECK_COOLING_MODE", new CustomConfiguration("G3_CHECK_COOLING_MODE", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_FAULT_STATUS", new CustomConfiguration("G3_FAULT_STATUS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_SYSTEM_STATUS", new CustomConfiguration("G3_SYSTEM_STATUS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP_STATUS", new CustomConfiguration("G3_GROUP_STATUS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_CURRENT_CONNECTED_STEPS is not in SpecialConfigs, while G3_TOTAL_CONNECTED_STEPS
            // a few lines down is. The two step counts therefore differ both in value type and in
            // set membership.
            ConfigsDictionary.Add("G3_CURRENT_CONNECTED_STEPS", new CustomConfiguration("G3_CURRENT_CONNECTED_STEPS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The total connected steps value is typed as String, while the current connected
            // steps value just above it is Int32. Code that parses these values has to follow the
            // declared type of each key.
            ConfigsDictionary.Add("G3_TOTAL_CONNECTED_STEPS", new CustomConfiguration("G3_TOTAL_CONNECTED_STEPS", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // This Model_M variant uses upper-case "MODEL", unlike the nominal voltage and PT
            // secondary variants. It is STRING like its base key, but it is not in SpecialConfigs
            // even though the base key is.
            ConfigsDictionary.Add("G3_TOTAL_CONNECTED_STEPS_MODEL_M", new CustomConfiguration("G3_TOTAL_CONNECTED_STEPS_MODEL_M", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // G3_TOTAL_CONNECTED_CAPS has no "_MODEL_M" twin and no SpecialConfigs entry, so
            // TryGetValue on "G3_TOTAL_CONNECTED_CAPS_MODEL_M" returns false.
            ConfigsDictionary.Add("G3_TOTAL_CONNECTED_CAPS", new CustomConfiguration("G3_TOTAL_CONNECTED_CAPS", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // The compensation percentage is stored as String. Any numeric use of it needs a parse
            // step, and that parse can fail.
            ConfigsDictionary.Add("G3_COMPENSATION_PERCENTAGE", new CustomConfiguration("G3_COMPENSATION_PERCENTAGE", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // The available-steps count and the enabled-capacitors flag are INT4, while the
            // similarly named G3_NUM_OF_STEPS entries below are STRING. A type chosen from shared
            // words in a name, instead of from the entry itself, would be wrong for one of these
            // groups.
            ConfigsDictionary.Add("G3_NUM_OF_STEPS_AVAILABLE", new CustomConfiguration("G3_NUM_OF_STEPS_AVAILABLE", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CAPACITORS_ENABLED", new CustomConfiguration("G3_CAPACITORS_ENABLED", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The two header keys are registered as INT4 with empty details, like the other
            // settings. Nothing in this class tells a header entry apart from a value entry except
            // the key text.
            ConfigsDictionary.Add("G3_System_Layout_Header", new CustomConfiguration("G3_System_Layout_Header", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Errors_Detection_Header", new CustomConfiguration("G3_Errors_Detection_Header", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_NUM_OF_STEPS and its "_GENERAL" variant are STRING. Here "_GENERAL" carries no
            // model suffix, while other families use "_GENERAL_MODEL_M" or "_GENERAL_Model_M".
            // "G3_NUM_OF_STEPS_GENERAL_MODEL_M" is not a key in this table.
            ConfigsDictionary.Add("G3_NUM_OF_STEPS", new CustomConfiguration("G3_NUM_OF_STEPS", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_NUM_OF_STEPS_GENERAL", new CustomConfiguration("G3_NUM_OF_STEPS_GENERAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // The two polarity settings are separate INT4 entries, one for the main CT and one for
            // the cap CT. Neither is in SpecialConfigs.
            ConfigsDictionary.Add("G3_MAIN_CT_POLARITY", new CustomConfiguration("G3_MAIN_CT_POLARITY", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CAP_CT_POLARITY", new CustomConfiguration("G3_CAP_CT_POLARITY", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The upstream compensation and compensation factor entries are INT4, whereas
            // G3_COMPENSATION_PERCENTAGE above is STRING. The compensation-named keys therefore do
            // not share one value type.
            ConfigsDictionary.Add("G3_UPSTREAM_COMPENSATION", new CustomConfiguration("G3_UPSTREAM_COMPENSATION", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_COMPENSATION_FACTOR", new CustomConfiguration("G3_COMPENSATION_FACTOR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_ACTIVE_PHASES and G3_MANUAL_CONNECTED_STEPS on the next line are both INT4 and
            // both listed in SpecialConfigs further down. For these two keys, both a dictionary
            // lookup and a set membership test succeed.
            ConfigsDictionary.Add("G3_ACTIVE_PHASES", new CustomConfiguration("G3_ACTIVE_PHASES", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_MANUAL_CONNECTED_STEPS", new CustomConfiguration("G3_MANUAL_CONNECTED_STEPS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The same target power factor is registered under several keys. The "_PF" variants
            // are Int32, while the "_POWER_FACTOR" variants are String. Choosing the wrong key
            // changes the value type the caller receives.
            ConfigsDictionary.Add("G3_TARGET_PF", new CustomConfiguration("G3_TARGET_PF", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TARGET_PF_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_TARGET_PF_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The two "_POWER_FACTOR_DEVICE_CONFIGURATIONS" keys differ only by the
            // "_SITE_INSTALLATION" tail. Both are STRING, as is the plain G3_TARGET_POWER_FACTOR,
            // and none of the target power factor keys appear in SpecialConfigs.
            ConfigsDictionary.Add("G3_TARGET_POWER_FACTOR_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_TARGET_POWER_FACTOR_DEVICE_CONFIGURATIONS", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TARGET_POWER_FACTOR_DEVICE_CONFIGURATIONS_SITE_INSTALLATION", new CustomConfiguration("G3_TARGET_POWER_FACTOR_DEVICE_CONFIGURATIONS_SITE_INSTALLATION", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TARGET_POWER_FACTOR", new CustomConfiguration("G3_TARGET_POWER_FACTOR", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // G3_PS_PrimaryVolt and G3_GroupsInstalled are plain INT4 settings with no suffix
            // variants in this table.
            ConfigsDictionary.Add("G3_PS_PrimaryVolt", new CustomConfiguration("G3_PS_PrimaryVolt", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GroupsInstalled", new CustomConfiguration("G3_GroupsInstalled", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The step size family has four INT4 keys: plain, "_GENERAL_MODEL_M",
            // "_DEVICE_CONFIGURATIONS" and "_DEVICE_CONFIGURATIONS_MODEL_M". The last key stacks
            // two suffixes. Trimming "_MODEL_M" from it gives "G3_StepSize_DEVICE_CONFIGURATIONS",
            // which is also a key here, so the trimmed text lands on a different entry rather than
            // on nothing.
            ConfigsDictionary.Add("G3_StepSize", new CustomConfiguration("G3_StepSize", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StepSize_GENERAL_MODEL_M", new CustomConfiguration("G3_StepSize_GENERAL_MODEL_M", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StepSize_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_StepSize_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StepSize_DEVICE_CONFIGURATIONS_MODEL_M", new CustomConfiguration("G3_StepSize_DEVICE_CONFIGURATIONS_MODEL_M", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_TargetTanIndex is INT4. A separate INT4 key, G3_AuxPF_TargetTanIndex, appears
            // further down, and a lookup for one never returns the other.
            ConfigsDictionary.Add("G3_TargetTanIndex", new CustomConfiguration("G3_TargetTanIndex", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The Error7 keys sit together here, but the plain G3_Error10_Mode is added much later
            // than its "_DEVICE_CONFIGURATIONS" variant two lines below. Dictionary.Add only
            // checks for an equal key, so this order is accepted and lookups do not depend on it.
            ConfigsDictionary.Add("G3_Error7_Mode", new CustomConfiguration("G3_Error7_Mode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Error7_Mode_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_Error7_Mode_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Error10_Mode_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_Error10_Mode_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Group arrangement, welder control and display contrast are INT4 entries with empty
            // details and no suffix variants.
            ConfigsDictionary.Add("G3_GroupArrangement", new CustomConfiguration("G3_GroupArrangement", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_WelderControl", new CustomConfiguration("G3_WelderControl", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_DisplayContrast", new CustomConfiguration("G3_DisplayContrast", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_Freq_Rated is INT4, while G3_NOMINAL_FREQUENCY_DEVICE_CONFIGURATIONS further down
            // is STRING. The two frequency-named settings therefore hand back different value
            // types.
            ConfigsDictionary.Add("G3_Freq_Rated", new CustomConfiguration("G3_Freq_Rated", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // These two inverse entries also appear in SpecialConfigs, so their values go through
            // the special conversion path.
            ConfigsDictionary.Add("G3_Inverse_IMain", new CustomConfiguration("G3_Inverse_IMain", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Inverse_ISecond", new CustomConfiguration("G3_Inverse_ISecond", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_NetworkNominalVoltage is STRING, unlike the three INT4 G3_NominalVoltage keys at
            // the top, so the words "NominalVoltage" in a key do not fix its type.
            ConfigsDictionary.Add("G3_NetworkNominalVoltage", new CustomConfiguration("G3_NetworkNominalVoltage", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // G3_Cascade_Part and the later G3_CascadeMode are separate INT4 keys. Their wording
            // and underscores differ, so neither lookup finds the other.
            ConfigsDictionary.Add("G3_Cascade_Part", new CustomConfiguration("G3_Cascade_Part", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // This is the key that SpecialConfigs lists. The "_DEVICE_CONFIGURATIONS" entry a few
            // lines down also stores this same name inside its CustomConfiguration. A membership
            // test that uses the stored name returns true for both entries. A test that uses the
            // dictionary key returns true for this one only.
            ConfigsDictionary.Add("G3_COMPENSATION_LOAD_SHARING", new CustomConfiguration("G3_COMPENSATION_LOAD_SHARING", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The key passed to Add and the name passed to CustomConfiguration are not the same
            // string here. Code that reads the name from the entry will get the shorter form, not
            // the dictionary key.
            ConfigsDictionary.Add("G3_COMPENSATION_LOAD_SHARING_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_COMPENSATION_LOAD_SHARING", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Backlight and operation mode settings are INT4. G3_Operation_mode has a "_GENERAL"
            // variant on the next line, with lower-case "mode", and a lookup must keep that
            // casing.
            ConfigsDictionary.Add("G3_BacklightMode", new CustomConfiguration("G3_BacklightMode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Operation_mode", new CustomConfiguration("G3_Operation_mode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Operation_mode_GENERAL", new CustomConfiguration("G3_Operation_mode_GENERAL", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Scan mode and control phase are single INT4 keys with no variants.
            ConfigsDictionary.Add("G3_Scan_mode", new CustomConfiguration("G3_Scan_mode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Control_phase", new CustomConfiguration("G3_Control_phase", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Installation-completed has a plain key and a "_DEVICE_CONFIGURATIONS" variant. Both
            // are INT4 and both are independent dictionary entries.
            ConfigsDictionary.Add("G3_Installation_completed", new CustomConfiguration("G3_Installation_completed", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Installation_completed_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_Installation_completed_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The Error3 disable family has three keys, each longer than the last: plain,
            // "_DEVICE_CONFIGURATIONS" and "_DEVICE_CONFIGURATIONS_SYSTEM_STRUCTURE_SUMMARY". Each
            // one is added separately, and a lookup succeeds only with the exact text of one of
            // them.
            ConfigsDictionary.Add("G3_Error3_disable", new CustomConfiguration("G3_Error3_disable", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Error3_disable_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_Error3_disable_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Error3_disable_DEVICE_CONFIGURATIONS_SYSTEM_STRUCTURE_SUMMARY", new CustomConfiguration("G3_Error3_disable_DEVICE_CONFIGURATIONS_SYSTEM_STRUCTURE_SUMMARY", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Error5 has only the plain and "_DEVICE_CONFIGURATIONS" forms. Because no
            // "_SYSTEM_STRUCTURE_SUMMARY" form is registered for it, that lookup returns false.
            ConfigsDictionary.Add("G3_Error5_disable", new CustomConfiguration("G3_Error5_disable", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Error5_disable_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_Error5_disable_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_Error6_status is a single INT4 key ending in "status", not in "disable" or "Mode"
            // like the neighbouring error keys.
            ConfigsDictionary.Add("G3_Error6_status", new CustomConfiguration("G3_Error6_status", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Control_Loop", new CustomConfiguration("G3_Control_Loop", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GroupSizeMode", new CustomConfiguration("G3_GroupSizeMode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Main_Feeder_type", new CustomConfiguration("G3_Main_Feeder_type", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_Main_CT_Missing and the later G3_Cap_CT_Missing are separate INT4 keys with the
            // same shape of name.
            ConfigsDictionary.Add("G3_Main_CT_Missing", new CustomConfiguration("G3_Main_CT_Missing", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_MV_Measurements_option", new CustomConfiguration("G3_MV_Measurements_option", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_Sampling_Configuration is INT4 and is listed in SpecialConfigs. The QSAMPLE
            // measurement keys further down are STRING and are not in the set, so "Sampling" in
            // this name does not link it to them.
            ConfigsDictionary.Add("G3_Sampling_Configuration", new CustomConfiguration("G3_Sampling_Configuration", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Display_refresh_rate", new CustomConfiguration("G3_Display_refresh_rate", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // MCT type, tariff period and single phase feeder are plain INT4 settings with empty
            // details.
            ConfigsDictionary.Add("G3_MCT_type", new CustomConfiguration("G3_MCT_type", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Tariff_period", new CustomConfiguration("G3_Tariff_period", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Single_phase_feeder", new CustomConfiguration("G3_Single_phase_feeder", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // There are three load-current entries and three capacitor-current entries, one per
            // phase. SpecialConfigs holds only the prefixes "G3_Im" and "G3_Ic", not these exact
            // keys.
            ConfigsDictionary.Add("G3_Im1", new CustomConfiguration("G3_Im1", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Among the keys here, only G3_Im1 to G3_Im3 start with "G3_Im", and only G3_Ic1 to
            // G3_Ic3 start with "G3_Ic". A StartsWith test against those two set names therefore
            // picks out exactly these six per-phase keys.
            ConfigsDictionary.Add("G3_Im2", new CustomConfiguration("G3_Im2", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Im3", new CustomConfiguration("G3_Im3", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Dropping the final digit turns "G3_Ic2" into "G3_Ic", which is five characters long
            // and equal to the set entry, so Contains then returns true.
            ConfigsDictionary.Add("G3_Ic1", new CustomConfiguration("G3_Ic1", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Ic2", new CustomConfiguration("G3_Ic2", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Ic3", new CustomConfiguration("G3_Ic3", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // This is the only nominal frequency key in the table, and it carries the
            // "_DEVICE_CONFIGURATIONS" suffix. There is no plain G3_NOMINAL_FREQUENCY key.
            ConfigsDictionary.Add("G3_NOMINAL_FREQUENCY_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_NOMINAL_FREQUENCY_DEVICE_CONFIGURATIONS", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // The Modbus slave ID and the measured-N flag are INT4. This class sets no range for
            // either value.
            ConfigsDictionary.Add("G3_ModBUS_SlaveID", new CustomConfiguration("G3_ModBUS_SlaveID", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Measured_N_Enabled", new CustomConfiguration("G3_Measured_N_Enabled", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Error10_Mode", new CustomConfiguration("G3_Error10_Mode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_ControlThreshold and G3_CntrThreshold_Width further down are unrelated INT4 keys
            // despite their similar wording.
            ConfigsDictionary.Add("G3_ControlThreshold", new CustomConfiguration("G3_ControlThreshold", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Compensation mode has a plain and a "_DEVICE_CONFIGURATIONS" key, both INT4. Neither
            // is in SpecialConfigs, unlike G3_COMPENSATION_LOAD_SHARING.
            ConfigsDictionary.Add("G3_CompensationMode", new CustomConfiguration("G3_CompensationMode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CompensationMode_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_CompensationMode_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TargetKVAr", new CustomConfiguration("G3_TargetKVAr", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // This is the only key that stacks "_DEVICE_CONFIGURATIONS" and "_SET". Neither
            // "G3_TargetKVAr_SET" nor "G3_TargetKVAr_DEVICE_CONFIGURATIONS" is registered, so
            // building either of them from the base name finds nothing.
            ConfigsDictionary.Add("G3_TargetKVAr_DEVICE_CONFIGURATIONS_SET", new CustomConfiguration("G3_TargetKVAr_DEVICE_CONFIGURATIONS_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_UnbalanceControl", new CustomConfiguration("G3_UnbalanceControl", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The inhibit signal family follows the same three-step pattern as the target power
            // factor keys: plain, "_DEVICE_CONFIGURATIONS" and
            // "_DEVICE_CONFIGURATIONS_SITE_INSTALLATION". Here all three are INT4.
            ConfigsDictionary.Add("G3_Inhibit_signal_enable", new CustomConfiguration("G3_Inhibit_signal_enable", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS", new CustomConfiguration("G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS_SITE_INSTALLATION", new CustomConfiguration("G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS_SITE_INSTALLATION", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // From here to G3_Voltage_Drop_Level_SET the keys come in plain and "_SET" pairs, with
            // two exceptions. G3_VOLTAGE_CONTROL_ENABLE has no "_SET" twin, and
            // G3_CONTROL_OPERATION_MODE also has a "_GENERAL" form.
            ConfigsDictionary.Add("G3_VoltFaultDelayCycles", new CustomConfiguration("G3_VoltFaultDelayCycles", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_VoltFaultDelayCycles_SET", new CustomConfiguration("G3_VoltFaultDelayCycles_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_VOLTAGE_CONTROL_ENABLE", new CustomConfiguration("G3_VOLTAGE_CONTROL_ENABLE", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The "_GENERAL" form two lines down echoes G3_Operation_mode_GENERAL above, but the
            // casing differs: "MODE_GENERAL" here versus "mode_GENERAL" there. Each lookup must
            // match its own key exactly.
            ConfigsDictionary.Add("G3_CONTROL_OPERATION_MODE", new CustomConfiguration("G3_CONTROL_OPERATION_MODE", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CONTROL_OPERATION_MODE_SET", new CustomConfiguration("G3_CONTROL_OPERATION_MODE_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CONTROL_OPERATION_MODE_GENERAL", new CustomConfiguration("G3_CONTROL_OPERATION_MODE_GENERAL", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_MaxSafeVoltage and its "_SET" twin are INT4, so a fractional voltage limit cannot
            // be held under these keys. G3_TargetVoltage below is STRING.
            ConfigsDictionary.Add("G3_MaxSafeVoltage", new CustomConfiguration("G3_MaxSafeVoltage", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_MaxSafeVoltage_SET", new CustomConfiguration("G3_MaxSafeVoltage_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // This key is spelled "StartUper", while the stop key below is spelled "StopUpper". A
            // lookup must use each spelling exactly as registered here.
            ConfigsDictionary.Add("G3_StartUperVoltageCntrl", new CustomConfiguration("G3_StartUperVoltageCntrl", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StartUperVoltageCntrl_SET", new CustomConfiguration("G3_StartUperVoltageCntrl_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StopUpperVoltageCntrl", new CustomConfiguration("G3_StopUpperVoltageCntrl", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StopUpperVoltageCntrl_SET", new CustomConfiguration("G3_StopUpperVoltageCntrl_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The lower pairs list "Stop" before "Start", the reverse of the upper pairs above.
            // Add order has no effect on lookup.
            ConfigsDictionary.Add("G3_StopLowerVoltageCntrl", new CustomConfiguration("G3_StopLowerVoltageCntrl", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StopLowerVoltageCntrl_SET", new CustomConfiguration("G3_StopLowerVoltageCntrl_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StartLowerVoltageCntrl", new CustomConfiguration("G3_StartLowerVoltageCntrl", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StartLowerVoltageCntrl_SET", new CustomConfiguration("G3_StartLowerVoltageCntrl_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_Voltage_Drop_Level puts underscores between words, unlike the camel-case voltage
            // keys above it, and its key text must be matched as written.
            ConfigsDictionary.Add("G3_Voltage_Drop_Level", new CustomConfiguration("G3_Voltage_Drop_Level", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Voltage_Drop_Level_SET", new CustomConfiguration("G3_Voltage_Drop_Level_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // The target voltage and its "_SET" twin are String. Neighbouring voltage-control
            // thresholds are Int32.
            ConfigsDictionary.Add("G3_TargetVoltage", new CustomConfiguration("G3_TargetVoltage", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_TargetVoltage_SET", new CustomConfiguration("G3_TargetVoltage_SET", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // The three channel shift keys cover Volt, Im and Ic. The last two contain "Im" and
            // "Ic" but do not start with "G3_Im" or "G3_Ic", so a prefix test against those
            // SpecialConfigs names does not pick them up.
            ConfigsDictionary.Add("G3_Channel_Shift_Volt", new CustomConfiguration("G3_Channel_Shift_Volt", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Channel_Shift_Im", new CustomConfiguration("G3_Channel_Shift_Im", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Channel_Shift_Ic", new CustomConfiguration("G3_Channel_Shift_Ic", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_CntrThreshold_Width is a separate INT4 key from G3_ControlThreshold above. The
            // two names share nothing beyond "G3_C".
            ConfigsDictionary.Add("G3_CntrThreshold_Width", new CustomConfiguration("G3_CntrThreshold_Width", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // MV PT and the primary voltage control pair are INT4. G3_PrimaryV_cntrl_Nominal is
            // separate from the three G3_NominalVoltage keys at the top.
            ConfigsDictionary.Add("G3_MV_PT", new CustomConfiguration("G3_MV_PT", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PrimaryV_cntrl_Enable", new CustomConfiguration("G3_PrimaryV_cntrl_Enable", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PrimaryV_cntrl_Nominal", new CustomConfiguration("G3_PrimaryV_cntrl_Nominal", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Aux PF enable has a "_SET" twin and is INT4. The AUX_TARGETPF keys below are STRING
            // and the aux tan index is INT4, so the aux settings mix both value types.
            ConfigsDictionary.Add("G3_AuxPF_Enable", new CustomConfiguration("G3_AuxPF_Enable", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_AuxPF_Enable_SET", new CustomConfiguration("G3_AuxPF_Enable_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_StarVar_kVArLimitMode", new CustomConfiguration("G3_StarVar_kVArLimitMode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_ON_Time_MAX and G3_OFF_Time_MIN are INT4, so each limit is a whole number. This
            // class records no unit for either.
            ConfigsDictionary.Add("G3_ON_Time_MAX", new CustomConfiguration("G3_ON_Time_MAX", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_OFF_Time_MIN", new CustomConfiguration("G3_OFF_Time_MIN", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // This key is spelled "KvAr", while G3_TargetKVAr uses "KVAr". A lookup of
            // "G3_KVArThreshold" finds nothing, so each key must keep its own casing.
            ConfigsDictionary.Add("G3_KvArThreshold", new CustomConfiguration("G3_KvArThreshold", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_KvArThreshold_SET", new CustomConfiguration("G3_KvArThreshold_SET", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // These keys do not use the "G3_" prefix that every other entry has. Code that filters
            // entries by that prefix will skip them.
            ConfigsDictionary.Add("AUX_TARGETPF", new CustomConfiguration("AUX_TARGETPF", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("AUX_TARGETPF_SET", new CustomConfiguration("AUX_TARGETPF_SET", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_AuxPF_TargetTanIndex", new CustomConfiguration("G3_AuxPF_TargetTanIndex", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Transformer compensation enable and factor are INT4 entries with no variants.
            ConfigsDictionary.Add("G3_Transf_comp_enable", new CustomConfiguration("G3_Transf_comp_enable", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Transf_comp_factor", new CustomConfiguration("G3_Transf_comp_factor", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // G3_Cap_CT_Missing and G3_Cap_CT_Location are INT4. They are separate from
            // G3_CAP_CT_POLARITY above, which uses upper-case "CAP", so a lookup of
            // "G3_CAP_CT_Missing" misses.
            ConfigsDictionary.Add("G3_Cap_CT_Missing", new CustomConfiguration("G3_Cap_CT_Missing", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_Cap_CT_Location", new CustomConfiguration("G3_Cap_CT_Location", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Full load compensation, load sharing and cascade mode are INT4. G3_LoadSharing is a
            // separate key from G3_COMPENSATION_LOAD_SHARING, and only the latter is in
            // SpecialConfigs.
            ConfigsDictionary.Add("G3_FullLoadCompensation", new CustomConfiguration("G3_FullLoadCompensation", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_LoadSharing", new CustomConfiguration("G3_LoadSharing", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CascadeMode", new CustomConfiguration("G3_CascadeMode", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Each of groups 1 through 12 has the same nine test-report keys: L1, L2, L3 and
            // TOTAL, each with and without "_PU", plus ERROR. All of these are String except
            // ERROR, which is Int32. Adding a group means adding all nine keys.
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP1_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // Any of these keys can be built from a group number, a phase and the "_PU" choice.
            // For example, group 3, phase L2 and per-unit give "G3_GROUP3_TEST_REPORT_L2_PU".
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP1_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP1_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP1_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP1_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP1_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP1_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP1_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // ERROR is the single INT4 key in each group's block. The other eight keys in the
            // block are STRING, so each value must be read according to its own entry's type.
            ConfigsDictionary.Add("G3_GROUP1_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP1_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Group 2 repeats group 1's nine keys with only the number changed. TOTAL is a
            // separate stored key here, not something this class computes from L1 to L3.
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP2_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP2_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP2_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP2_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP2_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP2_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP2_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP2_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP2_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP2_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP3_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP3_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP3_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP3_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP3_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP3_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP3_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP3_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP3_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP3_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP4_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP4_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP4_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP4_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP4_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP4_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP4_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP4_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP4_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP4_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP5_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP5_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP5_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP5_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP5_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP5_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP5_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP5_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP5_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP5_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP6_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP6_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP6_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP6_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP6_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP6_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP6_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP6_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP6_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP6_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP7_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP7_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP7_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP7_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP7_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP7_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP7_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP7_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP7_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP7_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP8_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP8_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP8_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP8_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP8_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP8_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP8_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP8_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP8_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP8_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP9_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP9_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP9_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP9_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP9_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP9_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP9_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP9_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP9_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP9_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Groups 10 to 12 use two-digit numbers without a leading zero. The prefix
            // "G3_GROUP1_" matches group 1 only, because "G3_GROUP10_" has "0" after "GROUP1". A
            // prefix of "G3_GROUP1" without the underscore matches groups 1, 10, 11 and 12.
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP10_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP10_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP10_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP10_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP10_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP10_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP10_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP10_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP10_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP10_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP11_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP11_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP11_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP11_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP11_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP11_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP11_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP11_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP11_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP11_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_L1_PU", new CustomConfiguration("G3_GROUP12_TEST_REPORT_L1_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_L1", new CustomConfiguration("G3_GROUP12_TEST_REPORT_L1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_L2_PU", new CustomConfiguration("G3_GROUP12_TEST_REPORT_L2_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_L2", new CustomConfiguration("G3_GROUP12_TEST_REPORT_L2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_L3_PU", new CustomConfiguration("G3_GROUP12_TEST_REPORT_L3_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_L3", new CustomConfiguration("G3_GROUP12_TEST_REPORT_L3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_TOTAL_PU", new CustomConfiguration("G3_GROUP12_TEST_REPORT_TOTAL_PU", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_TOTAL", new CustomConfiguration("G3_GROUP12_TEST_REPORT_TOTAL", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // This closes twelve blocks of nine, 108 test report keys in all. A group number
            // outside 1 to 12 yields a key that is not in the dictionary.
            ConfigsDictionary.Add("G3_GROUP12_TEST_REPORT_ERROR", new CustomConfiguration("G3_GROUP12_TEST_REPORT_ERROR", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Both capacitor connection keys are INT4. Only the "_U_MODEL" one is listed in
            // SpecialConfigs.
            ConfigsDictionary.Add("G3_CAPACITOR_CONNECTION", new CustomConfiguration("G3_CAPACITOR_CONNECTION", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_CAPACITOR_CONNECTION_U_MODEL", new CustomConfiguration("G3_CAPACITOR_CONNECTION_U_MODEL", FENROBEXType.INT4, new ConfigurationParameterDetails()));
            // Measurement keys follow the pattern quantity, sampling tokens, phase, then feeder
            // number. Feeder 1 also has phase-to-neutral and phase-to-phase voltage entries.
            // Feeders 2 and 3 have only current and power entries. All measurement values are
            // String.
            ConfigsDictionary.Add("G3_FREQ_ISCYC_BCYC_QSAMPLE_UFREQUENCY_SRC_1", new CustomConfiguration("G3_FREQ_ISCYC_BCYC_QSAMPLE_UFREQUENCY_SRC_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // Phase-to-neutral voltages use UV1N to UV3N. The phase-to-phase voltages that follow
            // use UV12, UV23 and UV31. There is no UV13 or UV21 key, so a lookup must use this
            // digit order.
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UV1N_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UV1N_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UV2N_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UV2N_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UV3N_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UV3N_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UV12_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UV12_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UV23_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UV23_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UV31_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UV31_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // Currents use UI1 to UI3 with no fourth key. Each power quantity below adds a fourth
            // key ending in UP123, so every power quantity ends up with four keys per feeder.
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_1", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // These PF measurement keys are STRING, while the G3_TARGET_PF settings are INT4, so
            // the shared letters "PF" do not imply one value type.
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // Feeder 2 has no voltage keys of its own. For example,
            // "G3_RMS_ISCYC_BCYC_QSAMPLE_UV1N_FEEDER_2" is not in the dictionary.
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_2", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_2", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_2", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // Feeder 2's APPPWR block stops at UP3 here. Its UP123 key is added further down, so
            // all four exist once construction finishes.
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // Feeder 3 lists APPPWR before REAPWR, the reverse of feeders 1 and 2. Lookup ignores
            // insertion order, so both orders give the same set of keys.
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_3", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_3", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_RMS_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_3", new CustomConfiguration("G3_RMS_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", new CustomConfiguration("G3_ACTPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP1_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP2_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP3_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_PF_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", new CustomConfiguration("G3_PF_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // THD keys cover UV1N to UV3N and UV12 to UV31 for feeder 1 only, and UI1 to UI3 for
            // feeders 1, 2 and 3. That gives fifteen THD keys, all STRING, with no THD power key.
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UV1N_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UV1N_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UV2N_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UV2N_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UV3N_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UV3N_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // This entry sits among the feeder-1 THD keys but belongs to feeder 2. Dictionary
            // lookup does not depend on insertion order, so its position here has no effect on
            // behaviour.
            ConfigsDictionary.Add("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", new CustomConfiguration("G3_APPPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UV12_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UV12_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UV23_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UV23_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UV31_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UV31_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_1", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_2", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_2", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_2", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_2", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_3", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI1_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_3", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI2_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            ConfigsDictionary.Add("G3_THD_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_3", new CustomConfiguration("G3_THD_ISCYC_BCYC_QSAMPLE_UI3_FEEDER_3", FENROBEXType.STRING, new ConfigurationParameterDetails()));
            // This is the only key with the one-second sampling tokens. Every other measurement
            // key uses the per-cycle tokens.
            ConfigsDictionary.Add("G3_RMS_IS1SEC_B1SEC_QSAMPLE_UV1N_FEEDER_1", new CustomConfiguration("G3_RMS_IS1SEC_B1SEC_QSAMPLE_UV1N_FEEDER_1", FENROBEXType.STRING, new ConfigurationParameterDetails()));

            //mybe shouldnt 'transeler' the db values to the site - might cause an erorr or convertion that will cause bigger erorr
            SpecialConfigs.Add("G3_TOTAL_SYSTEM_SIZE");//02,02;string
            // Membership in SpecialConfigs is tested by exact name. A key like
            // "G3_TOTAL_CONNECTED_STEPS_MODEL_M" is a different string and is not part of this
            // set.
            SpecialConfigs.Add("G3_TOTAL_CONNECTED_STEPS");//string
            // These int-typed entries are marked special even though their dictionary type is
            // plain Int32. The conversion they need is therefore more than a simple type change.
            SpecialConfigs.Add("G3_GROUP_STATUS");//int
            // Only the plain control operation mode key is added to the set. Its "_SET" and
            // "_GENERAL" forms are not, so Contains returns false for them.
            SpecialConfigs.Add("G3_CONTROL_OPERATION_MODE");//int
            // This name has no suffix variants in ConfigsDictionary, so exactly one dictionary key
            // matches it.
            SpecialConfigs.Add("G3_Sampling_Configuration");//int
            // Only the "_U_MODEL" key is listed. The plain G3_CAPACITOR_CONNECTION, also INT4, is
            // not, so the two capacitor connection keys get different answers from Contains.
            SpecialConfigs.Add("G3_CAPACITOR_CONNECTION_U_MODEL");//int
            // Contains("G3_COMPENSATION_LOAD_SHARING_DEVICE_CONFIGURATIONS") returns false,
            // because only this shorter text is in the set.
            SpecialConfigs.Add("G3_COMPENSATION_LOAD_SHARING");//int
            // The set uses the default ordinal comparer. Contains("G3_CONTROL_MODE") returns true,
            // but Contains("g3_control_mode") and
            // Contains("G3_CONTROL_MODE_DEVICE_CONFIGURATIONS") return false.
            SpecialConfigs.Add("G3_CONTROL_MODE");//int
            //data
            SpecialConfigs.Add("G3_Im");//load
            // "G3_Im" and "G3_Ic" are not keys in ConfigsDictionary, which holds "G3_Im1" through
            // "G3_Im3" and "G3_Ic1" through "G3_Ic3". A Contains check with a full per-phase key
            // will return false, unless the caller first reduces that key to this prefix.
            SpecialConfigs.Add("G3_Ic");//cap
            // Per the inline note, the value of this entry differs with the system it comes from.
            // That is why it is routed through special handling.
            SpecialConfigs.Add("G3_ACTIVE_PHASES");//change value depend on the system , int
            //workstation
            SpecialConfigs.Add("G3_MANUAL_CONNECTED_STEPS");//int
            // Both inverse flags are registered here and in ConfigsDictionary. Removing one of
            // them from this set would send it through the ordinary conversion path.
            SpecialConfigs.Add("G3_Inverse_ISecond");//int
            // Contains("G3_Inverse_IMain") is true, while Contains("G3_Inverse_Imain") is false,
            // and the order of these Add calls has no effect on membership. This is the
            // constructor's last step, so both collections hold their full contents once it
            // returns.
            SpecialConfigs.Add("G3_Inverse_IMain");//int
        }

        /// <summary>
        /// Assigned only by the static constructor and has no setter, so the reference never
        /// changes. The collections it holds are still mutable, and Dictionary and HashSet do not
        /// support concurrent writes.
        /// </summary>
        public static DeviceConfigurations Instance { get; }

        /// <summary>
        /// The getter returns the live dictionary, not a copy. Any caller can add or remove
        /// entries, and on Instance that change is seen by every other caller.
        /// </summary>
        public Dictionary<string, ConfigurationParameterBase> ConfigsDictionary { get; }

        /// <summary>
        /// Like ConfigsDictionary, this getter exposes the live set. Changes made through Instance
        /// apply to every reader of Instance.
        /// </summary>
        public HashSet<string> SpecialConfigs { get; }
        
    }
}
