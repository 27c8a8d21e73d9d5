using System;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.ComtradeEngine
{
    /// <summary>
    /// Written for the build: the tag and query helpers that the engine's files call and do not hold.
    /// </summary>
    public partial class FENROBEXComtradeEngine
    {
        /// <summary>
        /// Maps a COMTRADE signal name to the FENROBEX channel tag. Every spelling of a phase or line
        /// quantity maps to the same tag: VA, VAN, VL1, UL1, UR ... give V1N, UL1E gives V1G, VAB,
        /// UL12, VRY ... give V12, IA, IR, IL1 ... give I1, IE and IG give IG. Names with no tag
        /// (Unknown, the physical channels, V4, V5, a bare I) return false.
        /// </summary>
        internal static bool TryGetTagFromIdentifier(ComtradeSignalsTags identifier, out TagConfigEnum tag)
        {
            switch (identifier)
            {
                case ComtradeSignalsTags.VA: case ComtradeSignalsTags.VAN: case ComtradeSignalsTags.VL1: case ComtradeSignalsTags.VL1N:
                case ComtradeSignalsTags.UL1: case ComtradeSignalsTags.UR: case ComtradeSignalsTags.VOLTAGE_V1: case ComtradeSignalsTags.V1:
                    tag = TagConfigEnum.V1N; return true;
                case ComtradeSignalsTags.VB: case ComtradeSignalsTags.VBN: case ComtradeSignalsTags.VL2: case ComtradeSignalsTags.VL2N:
                case ComtradeSignalsTags.UL2: case ComtradeSignalsTags.US: case ComtradeSignalsTags.VOLTAGE_V2: case ComtradeSignalsTags.V2:
                    tag = TagConfigEnum.V2N; return true;
                case ComtradeSignalsTags.VC: case ComtradeSignalsTags.VCN: case ComtradeSignalsTags.VL3: case ComtradeSignalsTags.VL3N:
                case ComtradeSignalsTags.UL3: case ComtradeSignalsTags.UT: case ComtradeSignalsTags.VOLTAGE_V3: case ComtradeSignalsTags.V3:
                    tag = TagConfigEnum.V3N; return true;
                case ComtradeSignalsTags.UL1E: tag = TagConfigEnum.V1G; return true;
                case ComtradeSignalsTags.UL2E: tag = TagConfigEnum.V2G; return true;
                case ComtradeSignalsTags.UL3E: tag = TagConfigEnum.V3G; return true;
                case ComtradeSignalsTags.VAB: case ComtradeSignalsTags.UL12: case ComtradeSignalsTags.VOLTAGE_V12: case ComtradeSignalsTags.VL12:
                case ComtradeSignalsTags.V12: case ComtradeSignalsTags.VRY:
                    tag = TagConfigEnum.V12; return true;
                case ComtradeSignalsTags.VBC: case ComtradeSignalsTags.UL23: case ComtradeSignalsTags.VOLTAGE_V23: case ComtradeSignalsTags.VL23:
                case ComtradeSignalsTags.V23: case ComtradeSignalsTags.VYB:
                    tag = TagConfigEnum.V23; return true;
                case ComtradeSignalsTags.VCA: case ComtradeSignalsTags.UL31: case ComtradeSignalsTags.VOLTAGE_V31: case ComtradeSignalsTags.VL31:
                case ComtradeSignalsTags.V31: case ComtradeSignalsTags.VBR:
                    tag = TagConfigEnum.V31; return true;
                case ComtradeSignalsTags.U: case ComtradeSignalsTags.VS: case ComtradeSignalsTags.Uen: case ComtradeSignalsTags.VOLTAGE_VN:
                case ComtradeSignalsTags.VN: case ComtradeSignalsTags.Vn:
                    tag = TagConfigEnum.VN; return true;
                case ComtradeSignalsTags.VDC: tag = TagConfigEnum.VDC; return true;
                case ComtradeSignalsTags.IR: case ComtradeSignalsTags.IA: case ComtradeSignalsTags.IL1: case ComtradeSignalsTags.CURRENT_I1:
                case ComtradeSignalsTags.I1:
                    tag = TagConfigEnum.I1; return true;
                case ComtradeSignalsTags.IS: case ComtradeSignalsTags.IB: case ComtradeSignalsTags.IL2: case ComtradeSignalsTags.CURRENT_I2:
                case ComtradeSignalsTags.I2:
                    tag = TagConfigEnum.I2; return true;
                case ComtradeSignalsTags.IT: case ComtradeSignalsTags.IC: case ComtradeSignalsTags.IL3: case ComtradeSignalsTags.CURRENT_I3:
                case ComtradeSignalsTags.I3:
                    tag = TagConfigEnum.I3; return true;
                case ComtradeSignalsTags.IN: case ComtradeSignalsTags.CURRENT_IN:
                    tag = TagConfigEnum.IN; return true;
                case ComtradeSignalsTags.IG: case ComtradeSignalsTags.IE: case ComtradeSignalsTags.IEP: case ComtradeSignalsTags.CURRENT_IE:
                    tag = TagConfigEnum.IG; return true;
                case ComtradeSignalsTags.IL12: case ComtradeSignalsTags.CURRENT_I12: case ComtradeSignalsTags.I12:
                    tag = TagConfigEnum.I12; return true;
                case ComtradeSignalsTags.IL23: case ComtradeSignalsTags.CURRENT_I23: case ComtradeSignalsTags.I23:
                    tag = TagConfigEnum.I23; return true;
                case ComtradeSignalsTags.IL31: case ComtradeSignalsTags.CURRENT_I31: case ComtradeSignalsTags.I31:
                    tag = TagConfigEnum.I31; return true;
                case ComtradeSignalsTags.Freq: case ComtradeSignalsTags.Frequency:
                    tag = TagConfigEnum.FREQUENCY; return true;
                default:
                    tag = TagConfigEnum.NotSet; return false;
            }
        }

        /// <summary>
        /// The query parameters of samples taken sampleRatePerSec times a second on a network of the
        /// given frequency: the calculation base of the samples per cycle (rounded to the nearest of
        /// 16 ... 1024), and the sample interval as the sync interval.
        /// </summary>
        private static void GetParametersCalculationBaseAndSync(float frequency, float sampleRatePerSec, out CalculationBase calcBase, out SyncInterval syncInterval)
        {
            double samplesPerCycle = sampleRatePerSec / frequency;
            int power = (int)Math.Round(Math.Log(samplesPerCycle, 2));
            switch (Math.Min(Math.Max(power, 4), 10))
            {
                case 4: calcBase = CalculationBase.B16SPC; break;
                case 5: calcBase = CalculationBase.B32SPC; break;
                case 6: calcBase = CalculationBase.B64SPC; break;
                case 7: calcBase = CalculationBase.B128SPC; break;
                case 8: calcBase = CalculationBase.B256SPC; break;
                case 9: calcBase = CalculationBase.B512SPC; break;
                default: calcBase = CalculationBase.B1024SPC; break;
            }
            syncInterval = new SyncInterval(1.0 / sampleRatePerSec);
        }
    }
}
