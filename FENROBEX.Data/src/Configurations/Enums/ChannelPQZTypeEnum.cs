/*
 * Int-backed channel data kinds, each tagged with a localization key and display text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.Enums
{
    public enum ChannelPQZTypeEnum
    {
        /// <summary>
        /// NotSet is -1 so that 0 stays a real type; a default-initialised field therefore holds
        /// ElectricalHarmonicsXY, not NotSet.
        /// </summary>
        [LocalizedDescription("Common_ChannelPQZTypeEnum_NotSet", "Not Set")]
        NotSet = -1,
        [LocalizedDescription("Common_ChannelPQZTypeEnum_ElectricalHarmonicsXY", "Harmonics XY")]
        ElectricalHarmonicsXY = 0,
        [LocalizedDescription("Common_ChannelPQZTypeEnum_ElectricalHarmonicsAmpPhase", "Harmonics Amplitude Phase")]
        ElectricalHarmonicsAmpPhase = 1,
        [LocalizedDescription("Common_ChannelPQZTypeEnum_Digital", "Digital")]
        Digital = 2,
        [LocalizedDescription("Common_ChannelPQZTypeEnum_SimpleAnalogue16", "Simple Analogue 16")]
        SimpleAnalogue16 = 3,
        [LocalizedDescription("Common_ChannelPQZTypeEnum_SimpleAnalogue32", "Simple Analogue 32")]
        SimpleAnalogue32 = 4
    }
}
