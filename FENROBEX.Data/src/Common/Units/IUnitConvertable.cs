/*
 * Defines the separator character for unit strings and the byte-backed catalogue of measurement
 * units, where ShowInUI and LocalizedDescription mark individual members. UnitsEnum starts at
 * STD_TIMESTAMP = 1 and counts up implicitly to RAW = 45, jumps to STD_UNKNOWN = 255, then resumes
 * with explicit values from Cbsf = 46 to RATE = 102. No member has the value 0, so an unassigned
 * UnitsEnum field matches no named member.
 */
using FENROBEX.Translator.Utils;
using FENROBEX.Data.Common.Attributes;

namespace FENROBEX.Data.Common.Units
{
    /// <summary>
    /// The class is static and holds only the separator constant, so it cannot be instantiated.
    /// </summary>
    public static class UnitConsts
    {
        /// <summary>
        /// A char that will seperate the unit with system's extensions
        /// For example: avgMin$ can be seen as Min while for system, it avg
        /// </summary>
        public const char UNIT_TYPE_EXTENSIONS_SEPARATOR = '$';
    }

    /// <summary>
    /// Represent the type of measuement units, STD = Std Unit
    /// </summary>
    public enum UnitsEnum : byte
    {
        /// <summary>
        /// STD_TIMESTAMP = 1 fixes the start; each following member without an explicit value adds
        /// 1, for example STD_VOLT = 4, STD_HERTZ = 14 and STD_PERCENT = 19.
        /// </summary>
        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_TIMESTAMP", "Time stamp")]
        STD_TIMESTAMP = 1,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Seconds", "Sec")]
        STD_SECONDS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_CYCLES", "Cycles")]
        STD_CYCLES,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Volt", "V")]
        STD_VOLT,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Amp", "A")]
        STD_AMP,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Volt_Amp", "VA")]
        STD_VA,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_VAr", "VAr")]
        STD_VARS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_W", "W")]
        STD_WATTS,

        /// <summary>
        /// STD_CAP_IND = 9 is marked ShowInUI(false), while its neighbours are marked true.
        /// </summary>
        [ShowInUI(false)]
        [LocalizedDescription("Common_UnitsEnum_CapInd", "IND")]
        STD_CAP_IND,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_OHMS", "Ohms")]
        STD_OHMS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_SIEMENS", "Siemens")]
        STD_SIEMENS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnumSTD_VOLTSPERAMP", "Volts/Amp")]
        STD_VOLTSPERAMP,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_JOULES", "J")]
        STD_JOULES,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Hz", "Hz")]
        STD_HERTZ,

        [ShowInUI(true)]
        [LocalizedDescription("Common_STD_CELCIUS", "°C")]
        STD_CELCIUS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Degree", "°")]
        STD_DEGREES,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_RADIANS", "Rad")]
        STD_RADIANS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_DB", "Db")]
        STD_DB,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Percentage", "%")]
        STD_PERCENT,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_PERUNIT", "Pu")]
        STD_PERUNIT,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_SAMPLES", "Samples")]
        STD_SAMPLES,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Vah", "VAh")]
        STD_VAHOURS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Varh", "VArh")]
        STD_VARHOURS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_Wh", "Wh")]
        STD_WATTHOURS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_MPS", "m/s")]
        STD_MPS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_MPH", "mph")]
        STD_MPH,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_BARS", "bar")]
        STD_BARS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_PASCALS", "Pa")]
        STD_PASCALS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_NEWTONS", "N")]
        STD_NEWTONS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_NEWTONMETERS", "N m")]
        STD_NEWTONMETERS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_RPM", "rpm")]
        STD_RPM,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_RADPERSEC", "rad/s")]
        STD_RADPERSEC,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_METERS", "m")]
        STD_METERS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_WEBERTURNS", "Flux linkage")]
        STD_WEBERTURNS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_TESLAS", "T")]
        STD_TESLAS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_WEBERS", "Wb")]
        STD_WEBERS,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_VOLTSPERVOLT", "V/V")]
        STD_VOLTSPERVOLT,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_AMPSPERAMP", "A/A")]
        STD_AMPSPERAMP,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_STD_AMPSPERVOLT", "A/V")]
        STD_AMPSPERVOLT,

        /// <summary>
        /// STD_KILOMETER = 40 carries LocalizedDescription but no ShowInUI attribute.
        /// </summary>
        [LocalizedDescription("Common_UnitsEnum_KILOMETER", "Km")]
        STD_KILOMETER,

        [ShowInUI(true)]
        [LocalizedDescription("Common_UnitsEnum_None", "")]
        STD_NONE,

        /// <summary>
        /// CAP = 42, IND = 43, Default = 44 and RAW = 45 carry no attributes at all.
        /// </summary>
        CAP,
        IND,
        Default,
        RAW,

        /// <summary>
        /// 255 is the largest value a byte can hold, so a member declared directly after this one
        /// without an explicit value would need 256 and fail to compile, which is why Cbsf carries
        /// one; 46 picks up right after RAW = 45, leaving no gaps or duplicates from 1 to 102.
        /// </summary>
        [ShowInUI(false)]
        [LocalizedDescription("Common_UnitsEnum_Unknown", "")]
        STD_UNKNOWN = 255,
        Cbsf = 46,
        Unknownf = 47,
        // Names the server and other parts use.
        Ampere = 48,
        Watt = 49,
        VoltAmpere = 50,
        Var = 51,
        Null = 52,
        Hz = 53,
        Boolean = 54,
        Dgree = 55,
        Degree = 56,
        HertzPerSecond = 57,
        Fraction = 58,
        UNITS_ANGLE = 59,
        Angle = 60,
        CapacitiveInductive = 61,
        Percentage = 62,
        PRCNT = 63,
        PF = 64,
        DEG = 65,
        IndCapPF = 66,
        Count = 67,
        Ratio = 68,
        Percentage_of_Samples = 69,
        PowerFactor = 70,
        Number = 71,
        Point = 72,
        RadiansPerSecond = 73,
        Meter = 74,
        MonthDay = 75,
        Nominal = 76,
        DegreesRad = 77,
        PRC = 78,
        PRFIND = 79,
        PctOfNominal = 80,
        V = 81,
        A = 82,
        Power = 83,
        Ratio_CapInd = 84,
        PRCT = 85,
        ANG = 86,
        Undefined = 87,
        Cos = 88,
        /// <summary>
        /// wh = 89 and Wh = 91, and KWh = 90 and kWh = 94, differ only in letter case but are
        /// distinct values, so lookups by name must keep case; Wh is also separate from
        /// STD_WATTHOURS = 24.
        /// </summary>
        wh = 89,
        KWh = 90,
        Wh = 91,
        varh = 92,
        Difference = 93,
        kWh = 94,
        Currency = 95,
        Ratio_PF = 96,
        PERCENT_IND = 97,
        kW_hrs = 98,
        kW_demand = 99,
        PerWCase = 100,
        EventsCount = 101,
        RATE = 102
    }
}
