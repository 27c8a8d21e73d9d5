/*
 * Defines the numeric code sets for series data: how a series is stored, what each value means,
 * units, trigger method, quantity type, characteristic and measured quantity. Each enum member
 * carries an explicit integer, so the stored number, not the declaration order, ties a value to
 * its meaning. Three of the enums (units, characteristics, measured) carry XmlSerializer
 * attributes that put them in one XML namespace with short root element names. The other enums
 * have no XML attributes.
 */
namespace FENROBEX.PQDif {
    using System.Xml.Serialization;

    /// <summary>
    /// The codes 1, 2 and 4 are distinct powers of two, but the enum has no [Flags] attribute. A
    /// combined value such as 3 therefore has no name, and ToString yields "3". There is no member
    /// for 0, so default(SeriesMethod) is also unnamed.
    /// </summary>
    public enum SeriesMethod {

        ID_SERIES_METHOD_VALUES = 1,

        ID_SERIES_METHOD_SCALED = 2,

        ID_SERIES_METHOD_INCREMENT = 4,
    }
    
    /// <summary>
    /// The codes run from 0 to 4 with no gaps. Because 0 is VAL, a default-initialised field of
    /// this type reads as VAL.
    /// </summary>
    public enum SeriesValueType {

        ID_SERIES_VALUE_TYPE_VAL = 0,

        ID_SERIES_VALUE_TYPE_TIME = 1,

        ID_SERIES_VALUE_TYPE_MIN = 2,

        ID_SERIES_VALUE_TYPE_MAX = 3,

        ID_SERIES_VALUE_TYPE_AVG = 4,
    }
    
    /// <summary>
    /// XmlSerializer writes enum values by member name, so renaming a member changes the XML text
    /// and stops earlier output from reading back. When this type is serialized as a document root,
    /// the element is named QU in the given namespace.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://powerquality.example/PQDif.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("QU", Namespace = "http://powerquality.example/PQDif.xsd", IsNullable = false)]
    public enum QuantityUnits {

        ID_QU_NONE = 0,

        ID_QU_TIMESTAMP = 1,

        ID_QU_SECONDS = 2,

        ID_QU_CYCLES = 3,

        /// <summary>
        /// Codes 4 and 5 are not defined. Casting either one to QuantityUnits gives an unnamed
        /// value: Enum.IsDefined reports false for it, and XmlSerializer throws when asked to write
        /// it.
        /// </summary>
        ID_QU_VOLTS = 6,

        ID_QU_AMPS = 7,

        ID_QU_VA = 8,

        ID_QU_WATTS = 9,

        ID_QU_VARS = 10,

        ID_QU_OHMS = 11,

        ID_QU_SIEMENS = 12,

        ID_QU_VOLTSPERAMP = 13,

        ID_QU_JOULES = 14,

        ID_QU_HERTZ = 15,

        ID_QU_CELCIUS = 16,

        ID_QU_DEGREES = 17,

        ID_QU_DB = 18,

        ID_QU_PERCENT = 19,

        ID_QU_PERUNIT = 20,

        ID_QU_SAMPLES = 21,

        ID_QU_VARHOURS = 22,

        ID_QU_WATTHOURS = 23,

        ID_QU_VAHOURS = 24,

        ID_QU_MPS = 25,

        ID_QU_MPH = 26,

        ID_QU_BARS = 27,

        ID_QU_PASCALS = 28,

        ID_QU_NEWTONS = 29,

        ID_QU_NEWTONMETERS = 30,

        ID_QU_RPM = 31,

        ID_QU_RADPERSEC = 32,

        ID_QU_METERS = 33,

        ID_QU_WEBERTURNS = 34,

        ID_QU_TESLAS = 35,

        ID_QU_WEBERS = 36,

        ID_QU_VOLTSPERVOLT = 37,

        ID_QU_AMPSPERAMP = 38,

        ID_QU_AMPSPERVOLT = 39,
    }
    
    /// <summary>
    /// The codes run from 0 to 4 with no gaps, and NONE is 0, so it is the default.
    /// </summary>
    public enum TriggerMethod {

        ID_TRIGGER_METH_NONE = 0,

        ID_TRIGGER_METH_CHANNEL = 1,

        ID_TRIGGER_METH_PERIODIC = 2,

        ID_TRIGGER_METH_EXTERNAL = 3,

        ID_TRIGGER_METH_PERIODIC_STATS = 4,
    }
    
    public enum QuantityTypeID {
        
        ID_QT_VALUELOG = 0,
        
        ID_QT_WAVEFORM = 1,
        
        ID_QT_PHASOR = 2,
        // Names the server and other parts use.
        Event = 3,
        /// <summary>
        /// Event and Series continue the numbering after ID_QT_PHASOR, so stored values 3 and 4
        /// resolve to these names. This enum has no XML attributes, so XmlSerializer would write
        /// these members under their C# names.
        /// </summary>
        Series = 4,
    }
    
    /// <summary>
    /// This enum uses the same XML namespace as QuantityUnits, with root element QC. Codes 0 to 129
    /// are all defined, so any integer in that range maps to a named member.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://powerquality.example/PQDif.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("QC", Namespace = "http://powerquality.example/PQDif.xsd", IsNullable = false)]
    public enum QuantityCharacteristics {

        ID_QC_NONE = 0,

        ID_QC_INSTANTANEOUS = 1,

        ID_QC_SPECTRA = 2,

        ID_QC_PEAK = 3,

        ID_QC_RMS = 4,

        ID_QC_HRMS = 5,

        ID_QC_FREQUENCY = 6,

        ID_QC_TOTAL_THD = 7,

        ID_QC_EVEN_THD = 8,

        ID_QC_ODD_THD = 9,

        ID_QC_CREST_FACTOR = 10,

        ID_QC_FORM_FACTOR = 11,

        ID_QC_ARITH_SUM = 12,

        ID_QC_S0S1 = 13,

        ID_QC_S2S1 = 14,

        ID_QC_SPOS = 15,

        ID_QC_SNEG = 16,

        ID_QC_SZERO = 17,

        ID_QC_AVG_IMBAL = 18,

        ID_QC_TOTAL_THD_RMS = 19,

        ID_QC_ODD_THD_RMS = 20,

        ID_QC_EVEN_THD_RMS = 21,

        ID_QC_TID = 22,

        ID_QC_TID_RMS = 23,

        ID_QC_IHRMS = 24,

        ID_QC_SPECTRA_HGROUP = 25,

        ID_QC_SPECTRA_IGROUP = 26,

        ID_QC_TIF = 27,

        ID_QC_FLKR_MAG_AVG = 28,

        ID_QC_FLKR_MAX_DVV = 29,

        ID_QC_FLKR_FREQ_MAX = 30,

        ID_QC_FLKR_MAG_MAX = 31,

        ID_QC_FLKR_WGT_AVG = 32,

        ID_QC_FLKR_SPECTRUM = 33,

        ID_QC_FLKR_PST = 34,

        ID_QC_FLKR_PLT = 35,

        ID_QC_FLKR_P = 36,

        ID_QC_FLKR_Q = 37,

        ID_QC_FLKR_S = 38,

        ID_QC_FLKR_PF = 39,

        ID_QC_TEMPERATURE = 40,

        ID_QC_P = 41,

        ID_QC_Q = 42,

        ID_QC_S = 43,

        ID_QC_PF = 44,

        ID_QC_DF = 45,

        ID_QC_IO = 46,

        ID_QC_EVENTS = 47,

        ID_QC_COMPLIANCE = 48,

        ID_QC_K_FACTOR = 49,

        ID_QC_ENERGY = 50,

        ID_QC_P_HARMONIC = 51,

        ID_QC_Q_HARMONIC = 52,

        ID_QC_TOLERANCE = 53,

        ID_QC_TIF_RMS = 54,

        ID_QC_FLKR_PLTSLIDE = 55,

        ID_QC_FLKR_PILPF = 56,

        ID_QC_FLKR_PIMAX = 57,

        ID_QC_FLKR_PIROOT = 58,

        ID_QC_FLKR_PIROOTLPF = 59,

        ID_QC_IT = 60,

        ID_QC_RMS_DEMAND = 61,

        ID_QC_ANSI_TDF = 62,

        ID_QC_TDD = 63,

        ID_QC_RMS_PEAK_DEMAND = 64,

        ID_QC_P_DEMAND = 65,

        ID_QC_Q_DEMAND = 66,

        ID_QC_S_DEMAND = 67,

        ID_QC_DF_DEMAND = 68,

        ID_QC_PF_DEMAND = 69,

        ID_QC_P_PRED_DEMAND = 70,

        ID_QC_S_PRED_DEMAND = 71,

        ID_QC_P_CO_Q_DEMAND = 72,

        ID_QC_P_CO_S_DEMAND = 73,

        ID_QC_Q_CO_P_DEMAND = 74,

        ID_QC_Q_CO_S_DEMAND = 75,

        ID_QC_DF_CO_S_DEMAND = 76,

        ID_QC_PF_CO_S_DEMAND = 77,

        ID_QC_PF_CO_P_DEMAND = 78,

        ID_QC_ANGLE_FUND = 79,

        ID_QC_Q_FUND = 80,

        ID_QC_PF_VECTOR = 81,

        ID_QC_DF_VECTOR = 82,

        ID_QC_S_VECTOR = 83,

        ID_QC_S_VECTOR_FUND = 84,

        ID_QC_S_FUND = 85,

        ID_QC_S_CO_P_DEMAND = 86,

        ID_QC_S_CO_Q_DEMAND = 87,

        ID_QC_PF_ARITH = 88,

        ID_QC_DF_ARITH = 89,

        ID_QC_S_ARITH = 90,

        ID_QC_S_ARITH_FUND = 91,

        ID_QC_S_PEAK_DEMAND = 92,

        ID_QC_Q_PEAK_DEMAND = 93,

        ID_QC_P_PEAK_DEMAND = 94,

        ID_QC_P_HARMONIC_UNSIGNED = 95,

        ID_QC_P_FUND = 96,

        ID_QC_P_INTG = 97,

        ID_QC_P_INTG_POS = 98,

        ID_QC_P_INTG_POS_FUND = 99,

        ID_QC_P_INTG_NEG = 100,

        ID_QC_P_INTG_NEG_FUND = 101,

        ID_QC_Q_INTG = 102,

        ID_QC_Q_INTG_POS = 103,

        ID_QC_Q_INTG_POS_FUND = 104,

        /// <summary>
        /// Unlike the P_INTG group, the negative pair here puts NEG_FUND (105) before NEG (106).
        /// Code that finds one member from another by adding a fixed offset cannot reuse the P
        /// pattern for Q.
        /// </summary>
        ID_QC_Q_INTG_NEG_FUND = 105,

        ID_QC_Q_INTG_NEG = 106,

        ID_QC_S_INTG = 107,

        ID_QC_S_INTG_FUND = 108,

        ID_QC_P_IVL_INTG = 109,

        ID_QC_P_IVL_INTG_POS = 110,

        ID_QC_P_IVL_INTG_POS_FUND = 111,

        ID_QC_P_IVL_INTG_NEG = 112,

        ID_QC_P_IVL_INTG_NEG_FUND = 113,

        ID_QC_Q_IVL_INTG = 114,

        ID_QC_Q_IVL_INTG_POS = 115,

        ID_QC_Q_IVL_INTG_POS_FUND = 116,

        ID_QC_Q_IVL_INTG_NEG_FUND = 117,

        ID_QC_Q_IVL_INTG_NEG = 118,

        ID_QC_S_IVL_INTG = 119,

        ID_QC_S_IVL_INTG_FUND = 120,

        ID_QC_DAXISFIELD = 121,

        ID_QC_QAXIS = 122,

        ID_QC_ROTATIONAL = 123,

        ID_QC_DAXIS = 124,

        ID_QC_LINEAR = 125,

        ID_QC_TRANSFERFUNC = 126,

        ID_QC_STATUS = 127,
        // Names the server and other parts use.
        ProceduralValue = 128,
        /// <summary>
        /// ProceduralValue (128) and GeometricMaximum (129) follow ID_QC_STATUS. An added member
        /// that reused 128 or 129 would make two names share one value.
        /// </summary>
        GeometricMaximum = 129,
    }
    
    /// <summary>
    /// The root element is QM. Codes 0 to 17 are contiguous, and NONE is the default.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://powerquality.example/PQDif.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("QM", Namespace = "http://powerquality.example/PQDif.xsd", IsNullable = false)]
    public enum QuantityMeasured {
        
        ID_QM_NONE = 0,
        
        ID_QM_VOLTAGE = 1,
        
        ID_QM_CURRENT = 2,
        
        ID_QM_POWER = 3,
        
        ID_QM_ENERGY = 4,
        
        ID_QM_TEMPERATURE = 5,
        
        ID_QM_PRESSURE = 6,
        
        ID_QM_CHARGE = 7,
        
        ID_QM_EFIELD = 8,
        
        ID_QM_MFIELD = 9,
        
        ID_QM_VELOCITY = 10,
        
        ID_QM_BEARING = 11,
        
        ID_QM_FORCE = 12,
        
        ID_QM_TORQUE = 13,
        
        ID_QM_POSITION = 14,
        
        ID_QM_FLUXLINKAGE = 15,
        
        ID_QM_FLUXDENSITY = 16,
        
        ID_QM_STATUS = 17,
    }
}
