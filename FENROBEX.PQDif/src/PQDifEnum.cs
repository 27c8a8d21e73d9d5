using System;
using System.Xml.Serialization;

namespace FENROBEX.PQDif
{
    public enum CompressionAlgorihtmID
    {
        ID_COMP_ALG_NONE = 0,
        ID_COMP_ALG_ZLIB = 1,
        ID_COMP_ALG_PKZIPCL = 0x40
    }

    public enum CompressionStyleID
    {
        ID_COMP_STYLE_NONE = 0,
        ID_COMP_STYLE_RECORDLEVEL = 2,
        ID_COMP_STYLE_TOTALFILE = 1
    }
    
    public enum DataSourceTypeID
    {
        MEASURE = 0,
        MANUAL = 1,
        SIMULATE = 2,
        BENCHMARK = 3,
        DEBUG = 4
    }

    public enum DisturbanceCategoryID
    {
        ID_DISTURB_1159_NONE = 0,
        ID_DISTURB_1159_TRANSIENT = 1,
        ID_2ELEMENT_DELTA = 2,
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE = 3,
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO = 4,
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO = 5,
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI = 6,
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO1 = 7,
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI1 = 8,
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY = 9,
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ = 10,
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ = 11,
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ = 12,
        ID_DISTURB_1159_SHORTDUR = 13,
        ID_DISTURB_1159_SHORTDUR_INSTANT = 14,
        ID_DISTURB_1159_SHORTDUR_INSTANT_SAG = 15,
        ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL = 16,
        ID_DISTURB_1159_SHORTDUR_MOMENT = 17,
        ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT = 18,
        ID_DISTURB_1159_SHORTDUR_MOMENT_SAG = 19,
        ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL = 20,
        ID_DISTURB_1159_SHORTDUR_TEMP = 21,
        ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT = 22,
        ID_DISTURB_1159_SHORTDUR_TEMP_SAG = 23,
        ID_DISTURB_1159_SHORTDUR_TEMP_SWELL = 24,
        ID_DISTURB_1159_LONGDUR = 25,
        ID_DISTURB_1159_LONGDUR_INTERRUPT = 26,
        ID_DISTURB_1159_LONGDUR_SAG = 27,
        ID_DISTURB_1159_LONGDUR_SWELL = 28,
        ID_DISTURB_1159_IMBALANCE = 29,
        ID_DISTURB_1159_POWERFREQVARIATION = 30,
        ID_DISTURB_1159_VOLTAGEFLUCTUATION = 31,
        ID_DISTURB_1159_WAVEDISTORT = 32,
        ID_DISTURB_1159_WAVEDISTORT_DCOFFSET = 33,
        ID_DISTURB_1159_WAVEDISTORT_HARMONIC = 34,
        ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC = 35,
        ID_DISTURB_1159_WAVEDISTORT_NOISE = 36,
        ID_DISTURB_1159_WAVEDISTORT_NOTCHING = 37,
        // Names the server and other parts use.
        Sag = 38,
        Swell = 39,
        UndervoltageUnspecified = 40,
        Cat2_2_UnderCurrent_Overcurrent_NoVoltageCurrent = 41,
        Cat3_1_Overvoltage = 42,
        Cat2_3_UnderVoltage_Voltage_UnderCurrent = 43,
        Cat3_2_Undervoltage_Voltage_NoCurrent_or_LowCurrent = 44,
        Cat1_3_OverCurrent_FullVoltage = 45,
        Cat3_3_Overvoltage_Voltage_and_Current = 46,
        Cat1_2_OverCurrent_ReducedVoltage = 47,
        Cat1_1_SwitchingTransient = 48
        
    }

   
    //http://www.ieee1159.org/techinfo/dataFormat/QChapter2.html#3010

    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/PQDif.xsd")]
    public enum Phase
    {
        ID_PHASE_NONE=0,
        ID_PHASE_AN=1,
        ID_PHASE_BN=2,
        ID_PHASE_CN=3,
        ID_PHASE_NG=4,
        ID_PHASE_AB=5,
        ID_PHASE_BC=6,
        ID_PHASE_CA=7,
        ID_PHASE_RES=8,
        ID_PHASE_NET=9,
        ID_PHASE_10=10,
        ID_PHASE_11=11,
        ID_PHASE_12=12,
        ID_PHASE_TOTAL=13,
        ID_PHASE_LN_AVE=14,
        ID_PHASE_LL_AVE=15,
        ID_PHASE_WORST=16,
        ID_PHASE_PLUS=17,
        ID_PHASE_MINUS=18,
        ID_PHASE_GENERAL_1=19,
        ID_PHASE_GENERAL_3=20,
        ID_PHASE_GENERAL_4=21,
        ID_PHASE_GENERAL_5=22,
        ID_PHASE_GENERAL_6=23,
        ID_PHASE_GENERAL_7=24,
        ID_PHASE_GENERAL_8=25,
        ID_PHASE_GENERAL_9=26,
        ID_PHASE_GENERAL_10=27,
        ID_PHASE_GENERAL_11=28,
        ID_PHASE_GENERAL_12=29,
        ID_PHASE_GENERAL_13=30,
        ID_PHASE_GENERAL_14=31,
        ID_PHASE_GENERAL_15=32,
        ID_PHASE_GENERAL_16=33,
        [System.Xml.Serialization.XmlEnumAttribute("")]
        Item=34,
    }
}
