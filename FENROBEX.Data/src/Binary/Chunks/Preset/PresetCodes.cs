/*
 * Holds one fixed set of preset values: byte codes for channels and the voltage, current and
 * frequency nominals, a uint channel frequency and two flags. All of them are given once through
 * the constructor and can be read but not changed from outside the class.
 */
namespace FENROBEX.Data.Binary.Chunks.Preset
{
    public class PresetCodes
    {
        public byte ChannelsCode { get; private set; }

        public byte VoltageNominalCode { get; private set; }
        
        public byte CurrentNominalCode { get; private set; }
        
        public byte FrequencyNominal { get; private set; }

        public uint FrequencyChannel { get; private set; }

        public bool ShowPresetWindow { get; private set; }

        public bool SkipUpdateQuerySettings { get; private set; }

        /// <summary>
        /// Copies each argument unchanged into its property, with no range checks, so any byte or
        /// uint value is accepted. The frequencyNominalCode argument is stored in FrequencyNominal.
        /// </summary>
        public PresetCodes(byte channelsCode, byte voltageNominalCode, byte currentNominalCode, byte frequencyNominalCode, uint frequencyChannel, bool showPresetWindo, bool skipUpdateQuerySettings)
        {
            ChannelsCode = channelsCode;
            VoltageNominalCode = voltageNominalCode;
            CurrentNominalCode = currentNominalCode;
            FrequencyNominal = frequencyNominalCode;
            FrequencyChannel = frequencyChannel;
            ShowPresetWindow = showPresetWindo;
            SkipUpdateQuerySettings = skipUpdateQuerySettings;
        }
    }
}
