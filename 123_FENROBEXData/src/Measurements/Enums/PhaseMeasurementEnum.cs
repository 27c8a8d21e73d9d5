using System;
using FENROBEX.Translator.Utils;
using FENROBEX.Data.Common.Attributes;

namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Values are explicit and grouped in ranges: 1–22 for channels, 50–56 for power, 57–63 for
    /// line, 64–67 for three-phase totals, and 80–82 for leakage and DC. None is 255, the largest
    /// byte value, so it stays clear of every range.
    /// </summary>
    public enum PhaseMeasurementEnum : byte
    {
        /// <summary>
        /// The Type attribute text names a PhaseTypeEnum member, so the string must match one of
        /// those names exactly.
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV1N", "V1N")]
        UV1N = 1,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV2N", "V2N")]
        UV2N = 2,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV3N", "V3N")]
        UV3N = 3,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UVN", "VN")]
        UVN = 4,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV1G", "V1G")]
        UV1G = 5,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV2G", "V2G")]
        UV2G = 6,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV3G", "V3G")]
        UV3G = 7,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV12", "V12")]
        UV12 = 8,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV23", "V23")]
        UV23 = 9,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV31", "V31")]
        UV31 = 10, 

        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI1", "I1")]
        UI1 = 11,  
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI2", "I2")]
        UI2 = 12,  
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI3", "I3")]
        UI3 = 13,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIN", "IN")]
        UIN = 14,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIG", "IG")]
        UIG = 15,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI12", "I12")]
        UI12 = 16,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI23", "I23")]
        UI23 = 17,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI31", "I31")]
        UI31 = 18,

        [Type("Freq")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UFrequency", "Frequency")]
        UFREQUENCY = 19,

        /// <summary>
        /// The DC and auxiliary channels continue the 1–22 block. They are tagged Voltage or
        /// Current rather than placed in a separate group.
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UVDC", "VDC")]
        UVDC = 20,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIDC", "IDC")]
        UIDC = 21,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIAUX", "I Auxiliary")]
        UIAUX = 22,

        /// <summary>
        /// The power members jump to 50, leaving 23–49 unused. Display texts are bare phase labels
        /// such as "1" or "12", so the quantity name must come from elsewhere.
        /// </summary>
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP1", "1")]
        UP1 = 50,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP2", "2")]
        UP2 = 51, 
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP3", "3")]
        UP3 = 52,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UPN", "N")]
        UPN = 53,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP12", "12")]
        UP12 = 54,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP23", "23")]
        UP23 = 55,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP31", "31")]
        UP31 = 56,

        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL1", "L1")]
        UL1 = 57,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL2", "L2")]
        UL2 = 58, 
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL3", "L3")]
        UL3 = 59,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_ULN", "LN")]
        ULN = 60,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL12", "L12")]
        UL12 = 61,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL23", "L23")]
        UL23 = 62,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL31", "L31")]
        UL31 = 63, 
        
        /// <summary>
        /// The three-phase aggregates take 64–67, one per group. The power aggregate displays as
        /// "Total" rather than "P123".
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV123", "V123")]
        UV123 = 64,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI123", "I123")]
        UI123 = 65,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP123", "Total")]
        UP123 = 66,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL123", "L123")]
        UL123 = 67,
        /// <summary>
        /// Leakage and DC power start at 80. UPDC is tagged Power, while UVDC and UIDC keep their
        /// values in the low block.
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UVLEAK", "V Leakage")]
        UVLEAK = 80,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UILEAK", "I Leakage")]
        UILEAK = 81,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UPDC", "DC")]
        UPDC = 82,
        /// <summary>
        /// Sequence and difference phasors that Modbus devices report (FENROBEX.Modbus reads them
        /// from a device's phasor list).
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_PosDir_Voltage", "V Positive")]
        PosDir_Voltage = 83,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_NegDir_Voltage", "V Negative")]
        NegDir_Voltage = 84,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_ZeroDir_Voltage", "V Zero")]
        ZeroDir_Voltage = 85,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_Dif2to1_Voltage", "V2/V1")]
        Dif2to1_Voltage = 86,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_PosDir_Current", "I Positive")]
        PosDir_Current = 87,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_NegDir_Current", "I Negative")]
        NegDir_Current = 88,

        /// <summary>
        /// Tagged Unknown to match the PhaseTypeEnum fallback member.
        /// </summary>
        [Type("Unknown")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_None", "None")]
        None = 255,
        Auxiliary = 0,
        Frequency = 23,
        Neutral,
        No_Phase,
        P1t,
        P2t,
        P2ush,
        P3t,
        P3ush,
        PNt,
        PNush,
        PS1t,
        PS2t,
        PS3t,
        PSb1,
        PSb2,
        PSb3,
        PSt,
        Pb1,
        Pb2,
        Pb3,
        Phase3Imag,
        Phase3Real,
        PhaseA,
        PhaseB,
        PhaseC,
        PhaseNotApplicable,
        Pt,
        Push1 = 68,
        Push2,
        Push3,
        ResultantPhase,
        A_B_C

    }
}
