/*
 * Builds in-memory translation tables between PQDIFID values and the integer codes or GUIDs used
 * for trigger methods, series value types, series methods, quantity units, quantity types,
 * quantity measured entries and quantity characteristics. The constructor only allocates the
 * dictionaries. PopulateCollections then fills seven forward and reverse pairs, and each pair is
 * filled by two private methods that list the same pairings from opposite sides. The GUID-keyed
 * pairs draw on the readonly Guid fields declared at the top, so the GUID written out for a
 * PQDIFID and the GUID a reverse lookup accepts for it come from the same field.
 */
using FENROBEX.PQDif.Common;
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID {
    /// <summary>
    /// Holds paired lookup tables between file-format identifiers (GUIDs or integer codes) and
    /// PQDIFID values. Each forward dictionary has a reverse partner built from the same pairs. A
    /// value written through one table reads back through its partner only while both tables list
    /// the same pairs.
    /// </summary>
    public class PQDIFIDs {
        #region [ members ] 
        // data source types
        private readonly Guid ID_SERIES_VALUE_TYPE_VAL = new Guid("67F6AF97-F753-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// Guid parsing ignores case, so the mixed upper and lower case strings in this class
        /// produce equal keys whatever their casing.
        /// </summary>
        private readonly Guid ID_SERIES_VALUE_TYPE_TIME = new Guid("C690E862-F755-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// ID_SERIES_VALUE_TYPE_MIN, MAX and AVG, together with VAL and TIME above, are read by
        /// both PopulateSeriesValuesValueCollection and PopulateSeriesValuesIDCollection. Editing
        /// one of these literals therefore changes the GUID written for a PQDIFID and the GUID
        /// accepted back for it at the same time.
        /// </summary>
        private readonly Guid ID_SERIES_VALUE_TYPE_MIN = new Guid("67F6AF98-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_MAX = new Guid("67F6AF99-F753-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// AVG is the last of the five series value GUIDs. A GUID that matches none of the five
        /// finds no entry in SeriesValuesGuidCollection.
        /// </summary>
        private readonly Guid ID_SERIES_VALUE_TYPE_AVG = new Guid("67F6AF9A-F753-11CF-9D89-0080C72E70A3");

        // quantity measured types
        private readonly Guid ID_QT_WAVEFORM = new Guid("67F6AF80-F753-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// The three quantity type GUIDs are declared here as WAVEFORM, VALUELOG, PHASOR, but the
        /// populate methods add them in other orders. Dictionary lookups do not depend on insertion
        /// order, so this order carries no meaning.
        /// </summary>
        private readonly Guid ID_QT_VALUELOG = new Guid("67F6AF82-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_QT_PHASOR = new Guid("67F6AF81-F753-11CF-9D89-0080C72E70A3");

        // common to all quantity measureds
        private readonly Guid ID_QC_NONE = new Guid("A6B31ADF-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// Each ID_QC_ field is used twice: as a key in QuantityCharactersGuidCollection and as a
        /// value in QuantityCharactersIDCollection. The PQDIFID it is paired with is set in those
        /// two methods, not by the field name.
        /// </summary>
        private readonly Guid ID_QC_INSTANTANEOUS = new Guid("A6B31ADD-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_SPECTRA = new Guid("A6B31AE9-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_PEAK = new Guid("A6B31AE2-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// ID_QC_RMS is paired with PQDIFID.ID_QU_VARHOURS in both characteristic tables. Reading
        /// this GUID therefore yields ID_QU_VARHOURS, and writing ID_QU_VARHOURS through the
        /// characteristic table yields this GUID.
        /// </summary>
        private readonly Guid ID_QC_RMS = new Guid("A6B31AE5-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_HRMS = new Guid("A6B31ADC-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// ID_QC_FREQUENCY is paired with PQDIFID.ID_QU_VAHOURS. The PQDIFID that reads back from
        /// this GUID is ID_QU_VAHOURS, which QuantityUnitsIDCollection separately turns into unit
        /// code 24.
        /// </summary>
        private readonly Guid ID_QC_FREQUENCY = new Guid("07EF68AF-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_TOTAL_THD = new Guid("A6B31AEC-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_EVEN_THD = new Guid("A6B31AD4-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_ODD_THD = new Guid("A6B31AE0-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_CREST_FACTOR = new Guid("A6B31AD2-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_FORM_FACTOR = new Guid("A6B31ADB-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_ARITH_SUM = new Guid("A6B31AD0-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// S0S1 and S2S1 are paired with ID_QU_RPM and ID_QU_RADPERSEC. The unit tables give those
        /// same PQDIFID values codes 31 and 32, so one PQDIFID stands for a GUID or a code
        /// depending on which table is asked.
        /// </summary>
        private readonly Guid ID_QC_S0S1 = new Guid("A6B31AE7-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_S2S1 = new Guid("A6B31AE8-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_SPOS = new Guid("A6B31AEA-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_SNEG = new Guid("D71A4B91-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_SZERO = new Guid("D71A4B92-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_AVG_IMBAL = new Guid("A6B31AD1-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// The three THD RMS GUIDs pair with ID_QU_VOLTSPERVOLT, ID_QU_AMPSPERAMP and
        /// ID_QU_AMPSPERVOLT, which are the PQDIFID values the unit tables number 37 to 39.
        /// </summary>
        private readonly Guid ID_QC_TOTAL_THD_RMS = new Guid("F3D216E0-2AA5-11D5-A4B3-444553540000");
        private readonly Guid ID_QC_ODD_THD_RMS = new Guid("F3D216E1-2AA5-11D5-A4B3-444553540000");
        private readonly Guid ID_QC_EVEN_THD_RMS = new Guid("F3D216E2-2AA5-11D5-A4B3-444553540000");
        /// <summary>
        /// ID_QC_TID, TID_RMS and IHRMS pair with ID_QT_VALUELOG, ID_QT_WAVEFORM and ID_QT_PHASOR.
        /// Those PQDIFID values also key QuantityTypeIDCollection, so ID_QT_PHASOR gives the
        /// ID_QT_PHASOR GUID from the type table and the ID_QC_IHRMS GUID from the characteristic
        /// table.
        /// </summary>
        private readonly Guid ID_QC_TID = new Guid("F3D216E3-2AA5-11D5-A4B3-444553540000");
        private readonly Guid ID_QC_TID_RMS = new Guid("F3D216E4-2AA5-11D5-A4B3-444553540000");
        private readonly Guid ID_QC_IHRMS = new Guid("F3D216E5-2AA5-11D5-A4B3-444553540000");

        // new spectrum entries
        private readonly Guid ID_QC_SPECTRA_HGROUP = new Guid("53BE6BA8-0789-455B-9A95-DA128683DDA7");
        /// <summary>
        /// SPECTRA_HGROUP and SPECTRA_IGROUP are GUIDs separate from ID_QC_SPECTRA. A file value
        /// equal to ID_QC_SPECTRA reads back as ID_QU_PERUNIT, not as either group.
        /// </summary>
        private readonly Guid ID_QC_SPECTRA_IGROUP = new Guid("5E51E006-9C95-4C5E-878F-7CA87C0D2A0E");

        /// <summary>
        /// ID_QC_TIF and ID_QC_TIF_RMS are distinct GUIDs. TIF_RMS is declared further down beside
        /// the later flicker fields, but both characteristic methods register it among the flicker
        /// entries.
        /// </summary>
        private readonly Guid ID_QC_TIF = new Guid("A6B31AEB-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_FLKR_MAG_AVG = new Guid("A6B31AD6-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_FLKR_MAX_DVV = new Guid("A6B31AD8-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_FLKR_FREQ_MAX = new Guid("A6B31AD5-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_FLKR_MAG_MAX = new Guid("A6B31AD7-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_FLKR_WGT_AVG = new Guid("A6B31ADA-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// ID_QC_FLKR_SPECTRUM is a characteristic GUID of its own. It does not compare equal to
        /// ID_QC_SPECTRA or to either spectrum group, so each of them resolves separately.
        /// </summary>
        private readonly Guid ID_QC_FLKR_SPECTRUM = new Guid("A6B31AD9-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// PST and PLT pair with PQDIFID.ID_QC_FLKR_PST and ID_QC_FLKR_PLT. Reading either GUID
        /// yields the PQDIFID of the same name, and writing that PQDIFID yields the GUID again.
        /// </summary>
        private readonly Guid ID_QC_FLKR_PST = new Guid("515BF320-71CA-11D4-A4B3-444553540000");
        private readonly Guid ID_QC_FLKR_PLT = new Guid("515BF321-71CA-11D4-A4B3-444553540000");

        private readonly Guid ID_QC_TIF_RMS = new Guid("F3D216E6-2AA5-11D5-A4B3-444553540000");
        /// <summary>
        /// The five flicker GUIDs from PLTSLIDE to PIROOTLPF each map one to one in both
        /// characteristic tables. Deleting a field here without deleting its two Add calls stops
        /// the file compiling.
        /// </summary>
        private readonly Guid ID_QC_FLKR_PLTSLIDE = new Guid("2257ec05-06ea-4709-b43a-0c00534d554a");
        private readonly Guid ID_QC_FLKR_PILPF = new Guid("4d693eec-5d1d-4531-993a-793b5356c63d");
        private readonly Guid ID_QC_FLKR_PIMAX = new Guid("126de61c-6691-4d16-8fdf-46482bca4694");
        private readonly Guid ID_QC_FLKR_PIROOT = new Guid("e065b621-ffdb-4598-9330-4d09353988b6");
        private readonly Guid ID_QC_FLKR_PIROOTLPF = new Guid("7d11f283-1ce7-4e58-8af0-79048793b8a7");

        /// <summary>
        /// ID_QC_IT through ID_QC_RMS_PEAK_DEMAND are registered between the flicker entries and
        /// the real power entries in both characteristic methods.
        /// </summary>
        private readonly Guid ID_QC_IT = new Guid("A6B31ADE-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_RMS_DEMAND = new Guid("07ef68a0-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_ANSI_TDF = new Guid("8786ca10-9113-11d3-b930-0050da2b1f4d");
        private readonly Guid ID_QC_K_FACTOR = new Guid("8786ca11-9113-11d3-b930-0050da2b1f4d");
        private readonly Guid ID_QC_TDD = new Guid("f3d216e7-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_RMS_PEAK_DEMAND = new Guid("72E82A44-336C-11d5-a4b3-444553540000");

        /// <summary>
        /// ID_QC_P, Q, S, PF and DF are the base GUIDs of the five power groups that
        /// QuantityCharactersIDCollection lists under the real, reactive, apparent, power factor
        /// and displacement headings.
        /// </summary>
        private readonly Guid ID_QC_P = new Guid("A6B31AE1-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_Q = new Guid("A6B31AE4-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_S = new Guid("A6B31AE6-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_PF = new Guid("A6B31AE3-B451-11D1-AE17-0060083A2628");
        private readonly Guid ID_QC_DF = new Guid("A6B31AD3-B451-11D1-AE17-0060083A2628");
        /// <summary>
        /// The demand GUIDs from P_DEMAND to PF_DEMAND each pair with the PQDIFID of their own
        /// name. For example, reading ID_QC_P_DEMAND yields PQDIFID.ID_QC_P_DEMAND, and writing
        /// that PQDIFID yields this field back.
        /// </summary>
        private readonly Guid ID_QC_P_DEMAND = new Guid("07EF68A1-9FF5-11d2-B30B-006008B37183");
        private readonly Guid ID_QC_Q_DEMAND = new Guid("07EF68A2-9FF5-11d2-B30B-006008B37183");
        private readonly Guid ID_QC_S_DEMAND = new Guid("07EF68A3-9FF5-11d2-B30B-006008B37183");
        private readonly Guid ID_QC_DF_DEMAND = new Guid("07EF68A4-9FF5-11d2-B30B-006008B37183");
        private readonly Guid ID_QC_PF_DEMAND = new Guid("07EF68A5-9FF5-11d2-B30B-006008B37183");
        /// <summary>
        /// P_CO_Q_DEMAND and Q_CO_P_DEMAND are different GUIDs and different keys, so the letter
        /// order in these names selects a different entry in both tables.
        /// </summary>
        private readonly Guid ID_QC_P_PRED_DEMAND = new Guid("672D0305-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_S_PRED_DEMAND = new Guid("672D0307-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_P_CO_Q_DEMAND = new Guid("672D030A-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_P_CO_S_DEMAND = new Guid("672D030B-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_Q_CO_P_DEMAND = new Guid("672D030D-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_Q_CO_S_DEMAND = new Guid("672D030E-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_DF_CO_S_DEMAND = new Guid("07EF68AD-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_PF_CO_S_DEMAND = new Guid("07EF68AE-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_PF_CO_P_DEMAND = new Guid("672D0308-7810-11d4-A4B3-444553540000");
        /// <summary>
        /// ID_QC_ANGLE_FUND and ID_QC_Q_FUND are separate GUIDs. QuantityCharactersIDCollection
        /// lists ANGLE_FUND under power factor and Q_FUND under reactive power, but each is looked
        /// up only by its own key.
        /// </summary>
        private readonly Guid ID_QC_ANGLE_FUND = new Guid("672D030F-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_Q_FUND = new Guid("672D0310-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_PF_VECTOR = new Guid("672D0311-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_DF_VECTOR = new Guid("672D0312-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_S_VECTOR_FUND = new Guid("672D0315-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_S_FUND = new Guid("672D0316-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_S_CO_P_DEMAND = new Guid("672D0317-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_S_CO_Q_DEMAND = new Guid("672D0318-7810-11d4-A4B3-444553540000");
        /// <summary>
        /// The four ARITH GUIDs for PF, DF, S and S_FUND are distinct from ID_QC_ARITH_SUM, which
        /// pairs with ID_QU_NEWTONMETERS rather than with any ARITH PQDIFID.
        /// </summary>
        private readonly Guid ID_QC_PF_ARITH = new Guid("1C39FB00-A6AA-11D4-A4B3-444553540000");
        private readonly Guid ID_QC_DF_ARITH = new Guid("1C39FB01-A6AA-11D4-A4B3-444553540000");
        private readonly Guid ID_QC_S_ARITH = new Guid("1C39FB02-A6AA-11D4-A4B3-444553540000");
        private readonly Guid ID_QC_S_ARITH_FUND = new Guid("1C39FB03-A6AA-11D4-A4B3-444553540000");
        /// <summary>
        /// The three peak demand GUIDs are declared S, Q, P. With ID_QC_RMS_PEAK_DEMAND they make
        /// four peak demand entries, and each maps to its own PQDIFID.
        /// </summary>
        private readonly Guid ID_QC_S_PEAK_DEMAND = new Guid("72E82A43-336C-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_Q_PEAK_DEMAND = new Guid("72E82A42-336C-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_P_PEAK_DEMAND = new Guid("72E82A41-336C-11d5-A4B3-444553540000");
        /// <summary>
        /// P_HARMONIC and P_HARMONIC_UNSIGNED are separate GUIDs paired with separate PQDIFID
        /// values. A lookup of one never returns the other.
        /// </summary>
        private readonly Guid ID_QC_P_HARMONIC = new Guid("B82B5C80-55C7-11D5-A4B3-444553540000");
        private readonly Guid ID_QC_P_HARMONIC_UNSIGNED = new Guid("B82B5C81-55C7-11D5-A4B3-444553540000");
        private readonly Guid ID_QC_P_FUND = new Guid("1cdda475-1ebb-42d8-8087-d01b0b5cfa97");
        /// <summary>
        /// The _INTG GUIDs cover P, Q and S with POS, NEG and FUND variants. The _IVL_INTG block
        /// below repeats the pattern with its own GUIDs, so ID_QC_P_INTG and ID_QC_P_IVL_INTG never
        /// compare equal.
        /// </summary>
        private readonly Guid ID_QC_P_INTG = new Guid("07EF68A6-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_P_INTG_POS = new Guid("07EF68A7-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_P_INTG_POS_FUND = new Guid("672D0300-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_P_INTG_NEG = new Guid("07EF68A8-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_P_INTG_NEG_FUND = new Guid("672D0301-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_Q_INTG = new Guid("07EF68A9-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_Q_INTG_POS = new Guid("07EF68AA-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_Q_INTG_POS_FUND = new Guid("672D0303-7810-11d4-A4B3-444553540000");
        /// <summary>
        /// Q_INTG_NEG_FUND is declared before Q_INTG_NEG, and both characteristic methods keep that
        /// order. Lookups go by key, so the order has no effect on results.
        /// </summary>
        private readonly Guid ID_QC_Q_INTG_NEG_FUND = new Guid("672D0304-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_Q_INTG_NEG = new Guid("07EF68AB-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_S_INTG = new Guid("07EF68AC-9FF5-11D2-B30B-006008B37183");
        private readonly Guid ID_QC_S_INTG_FUND = new Guid("672D0313-7810-11d4-A4B3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG = new Guid("F098A9A0-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_POS = new Guid("F098A9A1-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_POS_FUND = new Guid("F098A9A2-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_NEG = new Guid("F098A9A3-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_NEG_FUND = new Guid("F098A9A4-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG = new Guid("F098A9A5-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_POS = new Guid("F098A9A6-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_POS_FUND = new Guid("F098A9A7-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_NEG_FUND = new Guid("F098A9A8-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_NEG = new Guid("F098A9A9-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_S_IVL_INTG = new Guid("F098A9AA-3EE4-11d5-A4B3-444553540000");
        private readonly Guid ID_QC_S_IVL_INTG_FUND = new Guid("F098A9AB-3EE4-11d5-A4B3-444553540000");

        /// <summary>
        /// The five waveform-type GUIDs are declared DAXISFIELD, QAXIS, ROTATIONAL, DAXIS, LINEAR.
        /// Both characteristic methods register them in that order under PQDIFID members of the
        /// same names.
        /// </summary>
        private readonly Guid ID_QC_DAXISFIELD = new Guid("D347BA65-E34C-11D4-82D9-00E09872A094");
        private readonly Guid ID_QC_QAXIS = new Guid("D347BA64-E34C-11D4-82D9-00E09872A094");
        private readonly Guid ID_QC_ROTATIONAL = new Guid("D347BA62-E34C-11D4-82D9-00E09872A094");
        private readonly Guid ID_QC_DAXIS = new Guid("D347BA63-E34C-11D4-82D9-00E09872A094");
        private readonly Guid ID_QC_LINEAR = new Guid("D347BA61-E34C-11D4-82D9-00E09872A094");

        /// <summary>
        /// ID_QC_TRANSFERFUNC and ID_QC_STATUS are the last two entries added by both
        /// characteristic methods.
        /// </summary>
        private readonly Guid ID_QC_TRANSFERFUNC = new Guid("5202bd07-245c-11d5-a4b3-444553540000");

        private readonly Guid ID_QC_STATUS = new Guid("B82B5C83-55C7-11D5-A4B3-444553540000");
        private readonly Guid ID_QC_S_VECTOR = new Guid("672D0314-7810-11d4-A4B3-444553540000");
        

        //trigger methods id and values
        private Dictionary<PQDIFID, int> TriggerMethodsIDCollection;
        /// <summary>
        /// Maps trigger method codes to PQDIFID and is filled with codes 0 to 4. Any other code,
        /// for example 5, finds no entry.
        /// </summary>
        private Dictionary<int, PQDIFID> TriggerMethodsValueCollection;

        //series values id and values
        private Dictionary<PQDIFID, Guid> SeriesValuesIDCollection;
        /// <summary>
        /// Reverse of SeriesValuesIDCollection. Each of the five GUIDs maps back to the
        /// ID_SERIES_VALUE_TYPE_ PQDIFID with the same suffix.
        /// </summary>
        private Dictionary<Guid, PQDIFID> SeriesValuesGuidCollection;

        //series methods id and values
        private Dictionary<PQDIFID, int> SeriesMethodsIDCollection;
        /// <summary>
        /// Maps series method codes 1 to 3 to PQDIFID. Code 0 has no entry here, while
        /// TriggerMethodsValueCollection maps 0 to ID_TRIGGER_METH_NONE.
        /// </summary>
        private Dictionary<int, PQDIFID> SeriesMethodsValueCollection;

        //quantity units ids and values
        private Dictionary<PQDIFID, int> QuantityUnitsIDCollection;
        /// <summary>
        /// Maps unit codes to PQDIFID. It holds 38 codes: 0 to 3 and 6 to 39.
        /// </summary>
        private Dictionary<int, PQDIFID> QuantityUnitsValueCollection;

        //quantity type ids and values
        private Dictionary<PQDIFID, Guid> QuantityTypeIDCollection;
        /// <summary>
        /// Maps the three quantity type GUIDs back to ID_QT_VALUELOG, ID_QT_WAVEFORM and
        /// ID_QT_PHASOR.
        /// </summary>
        private Dictionary<Guid, PQDIFID> QuantityTypeValueCollection;

        //quantity chareceters id and values
        private Dictionary<PQDIFID, Guid> QuantityCharactersIDCollection;
        /// <summary>
        /// Maps characteristic GUIDs back to PQDIFID. PopulateQuantityCharachtersValueCollection
        /// fills it with 117 entries.
        /// </summary>
        private Dictionary<Guid, PQDIFID> QuantityCharactersGuidCollection;

        //quantity measured id and values
        private Dictionary<PQDIFID, int> QuantityMeasuredIDCollection;
        /// <summary>
        /// Maps measured codes 0 to 17 to PQDIFID. Codes 0 to 3 and 6 to 17 give the same PQDIFID
        /// as the unit table. Codes 4 and 5 have no unit entry, and here they map to PERIODIC_STATS
        /// and SERIES_VALUE_TYPE_VAL.
        /// </summary>
        private Dictionary<int, PQDIFID> QuantityMeasuredValueCollection;

        //phases collection values
        private Dictionary<PQDIFID, int> PhasesIDCollection;
        /// <summary>
        /// On an empty dictionary, ContainsKey and TryGetValue return false for every key, and the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, PQDIFID> PhasesValueCollection;

        private Dictionary<PQDIFID, int> DisturbanceCategoryIDCollection;
        private Dictionary<int, PQDIFID> DisturbanceCategoryValueCollection;

        #endregion


        /// <summary>
        /// initialises all the collections
        /// </summary>
        public PQDIFIDs() {
            
            // This only creates empty dictionaries. Every lookup table stays empty until
            // PopulateCollections is called.
            InitCollections();
            
        }

        /// <summary>
        /// populates all the value to name and name to value collection for retreiveing later
        /// </summary>
        public void PopulateCollections() {

            //populate trigger methods collection
            PopulateTriggerMethodsValueCollection();
            // Dictionary.Add throws ArgumentException on a duplicate key. A second call to
            // PopulateCollections on the same instance therefore fails at the first Add here,
            // because the dictionaries are never cleared.
            PopulateTriggerMethodsIDCollection();

            //populate seruies values collection
            PopulateSeriesValuesValueCollection();
            // The order of the populate pairs does not matter, since no table reads from another.
            // What matters is that each call runs exactly once.
            PopulateSeriesValuesIDCollection();

            // Series method codes are numbered differently from trigger method codes. Here
            // PERIODIC_STATS is 3, while the trigger tables give it 4, so a code must be looked up
            // in the table for its own field.
            PopulateSeriesMethodsValueCollection();
            // SeriesMethodsIDCollection has no key for ID_TRIGGER_METH_NONE or
            // ID_TRIGGER_METH_EXTERNAL. Asking it for either finds no entry, even though the
            // trigger tables hold both.
            PopulateSeriesMethodsIDCollection();

            // The unit codes skip 4 and 5 in both directions. A lookup of either value finds no
            // entry.
            PopulateQuantityUnitsValueCollection();
            // The two PQDIFID values left without a unit code are ID_TRIGGER_METH_PERIODIC_STATS
            // and ID_SERIES_VALUE_TYPE_VAL. The measured tables number them 4 and 5.
            PopulateQuantityUnitsIDCollection();

            // Quantity types are keyed by GUID, not by integer code, so they map through the Guid
            // fields declared above.
            PopulateQuantityTypeValueCollection();
            // For example, QuantityTypeIDCollection turns ID_QT_PHASOR into the ID_QT_PHASOR GUID
            // field, and QuantityTypeValueCollection turns that GUID back into ID_QT_PHASOR.
            PopulateQuantityTypeIDCollection();

            // This pair uses codes 0 to 17, which match the trigger method, series value and unit
            // codes for the same PQDIFID values.
            PopulateQuantityMeasuredValuesCollection();
            // Worked trace: QuantityMeasuredIDCollection gives 15 for ID_QU_HERTZ, and 15 gives
            // ID_QU_HERTZ back. ID_QU_DB has no measured code, since the measured tables stop at
            // 17.
            PopulateQuantityMeasuredIDCollection();

            // The characteristic tables are the largest pair. Any entry added to one of the two
            // methods must also be added to the other, or a round trip through them will fail.
            PopulateQuantityCharachtersValueCollection();
            // These run last. An ArgumentException from a duplicate here leaves every earlier pair
            // filled and only the characteristic pair partly filled, because PopulateCollections
            // catches nothing.
            PopulateQuantityCharachtersIDCollection();
        }

        /// <summary>
        /// initialises all the variables
        /// </summary>
        private void InitCollections() {

            //intialaise id collections
            TriggerMethodsIDCollection = new Dictionary<PQDIFID, int>();
            // The PQDIFID-keyed tables turn program identifiers into the values written to a file.
            SeriesValuesIDCollection = new Dictionary<PQDIFID, Guid>();
            // The series method ID table reuses the trigger method PQDIFID members as its keys,
            // but pairs them with its own numbering.
            SeriesMethodsIDCollection = new Dictionary<PQDIFID, int>();
            QuantityUnitsIDCollection = new Dictionary<PQDIFID, int>();
            // SeriesValuesIDCollection, this table and QuantityCharactersIDCollection are the
            // three forward tables whose results are Guid values. The others all return int codes.
            QuantityTypeIDCollection = new Dictionary<PQDIFID, Guid>();
            QuantityCharactersIDCollection = new Dictionary<PQDIFID, Guid>();
            // PhasesIDCollection and DisturbanceCategoryIDCollection are allocated here as well. A
            // lookup on them therefore meets an empty dictionary rather than a null reference.
            PhasesIDCollection = new Dictionary<PQDIFID, int>();
            DisturbanceCategoryIDCollection = new Dictionary<PQDIFID, int>();
            // QuantityMeasuredIDCollection is created after the other forward tables.
            // PopulateCollections fills it before the characteristic tables.
            QuantityMeasuredIDCollection = new Dictionary<PQDIFID, int>();

            //initialise value collections
            TriggerMethodsValueCollection = new Dictionary<int, PQDIFID>();
            // The value-keyed tables turn values read from a file back into PQDIFID values.
            SeriesValuesGuidCollection = new Dictionary<Guid, PQDIFID>();
            // Every dictionary is allocated in the constructor. This lets each populate method
            // call Add directly on its field without checking for null.
            SeriesMethodsValueCollection = new Dictionary<int, PQDIFID>();
            QuantityUnitsValueCollection = new Dictionary<int, PQDIFID>();
            QuantityTypeValueCollection = new Dictionary<Guid, PQDIFID>();
            QuantityCharactersGuidCollection = new Dictionary<Guid, PQDIFID>();

            // The phase and disturbance tables are created here but are not filled by
            // PopulateCollections, so they stay empty.
            PhasesValueCollection = new Dictionary<int, PQDIFID>();
            DisturbanceCategoryValueCollection = new Dictionary<int, PQDIFID>();
            // Every field assigned here gets a new empty dictionary. Calling InitCollections again
            // would therefore discard any populated entries.
            QuantityMeasuredValueCollection = new Dictionary<int, PQDIFID>();
        }


        /// <summary>
        /// populates all the trigger methods within from trigger methdos info class
        /// </summary>
        private void PopulateTriggerMethodsValueCollection() {

            // The codes 0 to 4 here must stay equal to those in PopulateTriggerMethodsIDCollection
            // for the round trip to hold.
            TriggerMethodsValueCollection.Add(0, PQDIFID.ID_TRIGGER_METH_NONE);
            // Code 1 is ID_TRIGGER_METH_CHANNEL both here and in SeriesMethodsValueCollection.
            // Codes 1 and 2 are the only codes on which the two tables agree.
            TriggerMethodsValueCollection.Add(1, PQDIFID.ID_TRIGGER_METH_CHANNEL);
            TriggerMethodsValueCollection.Add(2, PQDIFID.ID_TRIGGER_METH_PERIODIC);
            TriggerMethodsValueCollection.Add(3, PQDIFID.ID_TRIGGER_METH_EXTERNAL);
            // Trace: reading trigger code 4 gives ID_TRIGGER_METH_PERIODIC_STATS, and
            // TriggerMethodsIDCollection turns that PQDIFID back into 4.
            TriggerMethodsValueCollection.Add(4, PQDIFID.ID_TRIGGER_METH_PERIODIC_STATS);
        }

        /// <summary>
        /// populates series values collection within from series values info
        /// </summary>
        private void PopulateSeriesValuesValueCollection() {

            // These keys are the readonly Guid fields of this instance, not new Guid objects.
            // Equal Guid values compare equal, so lookups work with any Guid holding the same
            // value.
            SeriesValuesGuidCollection.Add(ID_SERIES_VALUE_TYPE_VAL, PQDIFID.ID_SERIES_VALUE_TYPE_VAL);
            SeriesValuesGuidCollection.Add(ID_SERIES_VALUE_TYPE_TIME, PQDIFID.ID_SERIES_VALUE_TYPE_TIME);
            SeriesValuesGuidCollection.Add(ID_SERIES_VALUE_TYPE_MIN, PQDIFID.ID_SERIES_VALUE_TYPE_MIN);
            SeriesValuesGuidCollection.Add(ID_SERIES_VALUE_TYPE_MAX, PQDIFID.ID_SERIES_VALUE_TYPE_MAX);
            // Five series value GUIDs are accepted. PopulateSeriesValuesIDCollection adds the same
            // five fields in the same order, with VAL first and AVG last.
            SeriesValuesGuidCollection.Add(ID_SERIES_VALUE_TYPE_AVG, PQDIFID.ID_SERIES_VALUE_TYPE_AVG);
        }

        /// <summary>
        /// populates series methods collection within from series methdos info
        /// </summary>
        private void PopulateSeriesMethodsValueCollection() {

            // Code 3 here means PERIODIC_STATS, not EXTERNAL. EXTERNAL has no series method code.
            SeriesMethodsValueCollection.Add(1, PQDIFID.ID_TRIGGER_METH_CHANNEL);
            // There is no entry for code 0, so a series method code of 0 finds nothing in this
            // table.
            SeriesMethodsValueCollection.Add(2, PQDIFID.ID_TRIGGER_METH_PERIODIC);
            SeriesMethodsValueCollection.Add(3, PQDIFID.ID_TRIGGER_METH_PERIODIC_STATS);
        }

        /// <summary>
        /// populates the quantity units collection within from quantity units info
        /// </summary>
        private void PopulateQuantityUnitsValueCollection() {

            // The entries must match PopulateQuantityUnitsIDCollection pair for pair. Code 5 is
            // not present in either method.
            QuantityUnitsValueCollection.Add(0, PQDIFID.ID_TRIGGER_METH_NONE);
            // Codes 0 to 3 reuse the four trigger method PQDIFID members NONE, CHANNEL, PERIODIC
            // and EXTERNAL, in the same order as the trigger table.
            QuantityUnitsValueCollection.Add(1, PQDIFID.ID_TRIGGER_METH_CHANNEL);
            QuantityUnitsValueCollection.Add(2, PQDIFID.ID_TRIGGER_METH_PERIODIC);
            QuantityUnitsValueCollection.Add(3, PQDIFID.ID_TRIGGER_METH_EXTERNAL);
            // After code 3 the numbering resumes at 6 with ID_SERIES_VALUE_TYPE_TIME. The series
            // value PQDIFID members fill codes 6 to 9.
            QuantityUnitsValueCollection.Add(6, PQDIFID.ID_SERIES_VALUE_TYPE_TIME);
            QuantityUnitsValueCollection.Add(7, PQDIFID.ID_SERIES_VALUE_TYPE_MIN);
            QuantityUnitsValueCollection.Add(8, PQDIFID.ID_SERIES_VALUE_TYPE_MAX);
            QuantityUnitsValueCollection.Add(9, PQDIFID.ID_SERIES_VALUE_TYPE_AVG);
            // From code 10 on, every entry is an ID_QU_ member, and the codes run consecutively to
            // 39 with no gaps.
            QuantityUnitsValueCollection.Add(10, PQDIFID.ID_QU_VARS);
            QuantityUnitsValueCollection.Add(11, PQDIFID.ID_QU_OHMS);
            QuantityUnitsValueCollection.Add(12, PQDIFID.ID_QU_SIEMENS);
            QuantityUnitsValueCollection.Add(13, PQDIFID.ID_QU_VOLTSPERAMP);
            QuantityUnitsValueCollection.Add(14, PQDIFID.ID_QU_JOULES);
            QuantityUnitsValueCollection.Add(15, PQDIFID.ID_QU_HERTZ);
            QuantityUnitsValueCollection.Add(16, PQDIFID.ID_QU_CELCIUS);
            QuantityUnitsValueCollection.Add(17, PQDIFID.ID_QU_DEGREES);
            // ID_QU_DB at 18 and the ID_QU_ members after it also key the characteristic tables.
            // So ID_QU_DB gives 18 from QuantityUnitsIDCollection but the ID_QC_NONE GUID from
            // QuantityCharactersIDCollection.
            QuantityUnitsValueCollection.Add(18, PQDIFID.ID_QU_DB);
            QuantityUnitsValueCollection.Add(19, PQDIFID.ID_QU_PERCENT);
            QuantityUnitsValueCollection.Add(20, PQDIFID.ID_QU_PERUNIT);
            QuantityUnitsValueCollection.Add(21, PQDIFID.ID_QU_SAMPLES);
            QuantityUnitsValueCollection.Add(22, PQDIFID.ID_QU_VARHOURS);
            QuantityUnitsValueCollection.Add(23, PQDIFID.ID_QU_WATTHOURS);
            QuantityUnitsValueCollection.Add(24, PQDIFID.ID_QU_VAHOURS);
            QuantityUnitsValueCollection.Add(25, PQDIFID.ID_QU_MPS);
            QuantityUnitsValueCollection.Add(26, PQDIFID.ID_QU_MPH);
            QuantityUnitsValueCollection.Add(27, PQDIFID.ID_QU_BARS);
            QuantityUnitsValueCollection.Add(28, PQDIFID.ID_QU_PASCALS);
            QuantityUnitsValueCollection.Add(29, PQDIFID.ID_QU_NEWTONS);
            QuantityUnitsValueCollection.Add(30, PQDIFID.ID_QU_NEWTONMETERS);
            QuantityUnitsValueCollection.Add(31, PQDIFID.ID_QU_RPM);
            QuantityUnitsValueCollection.Add(32, PQDIFID.ID_QU_RADPERSEC);
            QuantityUnitsValueCollection.Add(33, PQDIFID.ID_QU_METERS);
            QuantityUnitsValueCollection.Add(34, PQDIFID.ID_QU_WEBERTURNS);
            QuantityUnitsValueCollection.Add(35, PQDIFID.ID_QU_TESLAS);
            QuantityUnitsValueCollection.Add(36, PQDIFID.ID_QU_WEBERS);
            QuantityUnitsValueCollection.Add(37, PQDIFID.ID_QU_VOLTSPERVOLT);
            QuantityUnitsValueCollection.Add(38, PQDIFID.ID_QU_AMPSPERAMP);
            // 39 is the highest code. With the gap at 4 and 5, the table holds 38 entries.
            QuantityUnitsValueCollection.Add(39, PQDIFID.ID_QU_AMPSPERVOLT);
        }

        /// <summary>
        /// populates quantity type collection from quantity type guids
        /// </summary>
        private void PopulateQuantityTypeValueCollection() {

            // Only three quantity types are known. A GUID read from a file that is none of these
            // will not be found in this table.
            QuantityTypeValueCollection.Add(ID_QT_VALUELOG, PQDIFID.ID_QT_VALUELOG);
            // QuantityTypeIDCollection adds the same three pairs in the order PHASOR, VALUELOG,
            // WAVEFORM, and the order does not affect lookups.
            QuantityTypeValueCollection.Add(ID_QT_WAVEFORM, PQDIFID.ID_QT_WAVEFORM);
            QuantityTypeValueCollection.Add(ID_QT_PHASOR, PQDIFID.ID_QT_PHASOR);
        }

        /// <summary>
        /// populates quantity charcters collection from quantity charcter guids
        /// </summary>
        private void PopulateQuantityCharachtersValueCollection() {

            // The first 22 entries pair characteristic GUIDs with ID_QU_ members, in the same
            // order as unit codes 18 to 39. Trace: the ID_QC_NONE GUID reads back as
            // PQDIFID.ID_QU_DB, and QuantityCharactersIDCollection turns ID_QU_DB back into
            // ID_QC_NONE.
            QuantityCharactersGuidCollection.Add(ID_QC_NONE, PQDIFID.ID_QU_DB);
            QuantityCharactersGuidCollection.Add(ID_QC_INSTANTANEOUS, PQDIFID.ID_QU_PERCENT);
            QuantityCharactersGuidCollection.Add(ID_QC_SPECTRA, PQDIFID.ID_QU_PERUNIT);
            QuantityCharactersGuidCollection.Add(ID_QC_PEAK, PQDIFID.ID_QU_SAMPLES);
            QuantityCharactersGuidCollection.Add(ID_QC_RMS, PQDIFID.ID_QU_VARHOURS);
            QuantityCharactersGuidCollection.Add(ID_QC_HRMS, PQDIFID.ID_QU_WATTHOURS);
            QuantityCharactersGuidCollection.Add(ID_QC_FREQUENCY, PQDIFID.ID_QU_VAHOURS);
            QuantityCharactersGuidCollection.Add(ID_QC_TOTAL_THD, PQDIFID.ID_QU_MPS);
            QuantityCharactersGuidCollection.Add(ID_QC_EVEN_THD, PQDIFID.ID_QU_MPH);
            QuantityCharactersGuidCollection.Add(ID_QC_ODD_THD, PQDIFID.ID_QU_BARS);
            QuantityCharactersGuidCollection.Add(ID_QC_CREST_FACTOR, PQDIFID.ID_QU_PASCALS);
            QuantityCharactersGuidCollection.Add(ID_QC_FORM_FACTOR, PQDIFID.ID_QU_NEWTONS);
            QuantityCharactersGuidCollection.Add(ID_QC_ARITH_SUM, PQDIFID.ID_QU_NEWTONMETERS);
            QuantityCharactersGuidCollection.Add(ID_QC_S0S1, PQDIFID.ID_QU_RPM);
            QuantityCharactersGuidCollection.Add(ID_QC_S2S1, PQDIFID.ID_QU_RADPERSEC);
            QuantityCharactersGuidCollection.Add(ID_QC_SPOS, PQDIFID.ID_QU_METERS);
            QuantityCharactersGuidCollection.Add(ID_QC_SNEG, PQDIFID.ID_QU_WEBERTURNS);
            QuantityCharactersGuidCollection.Add(ID_QC_SZERO, PQDIFID.ID_QU_TESLAS);
            QuantityCharactersGuidCollection.Add(ID_QC_AVG_IMBAL, PQDIFID.ID_QU_WEBERS);
            QuantityCharactersGuidCollection.Add(ID_QC_TOTAL_THD_RMS, PQDIFID.ID_QU_VOLTSPERVOLT);
            QuantityCharactersGuidCollection.Add(ID_QC_ODD_THD_RMS, PQDIFID.ID_QU_AMPSPERAMP);
            QuantityCharactersGuidCollection.Add(ID_QC_EVEN_THD_RMS, PQDIFID.ID_QU_AMPSPERVOLT);
            // The next three entries pair ID_QC_ GUIDs with quantity type PQDIFID members. These
            // are not the ID_QT_ fields that QuantityTypeValueCollection uses, so the two tables
            // accept different GUIDs for the same PQDIFID.
            QuantityCharactersGuidCollection.Add(ID_QC_TID, PQDIFID.ID_QT_VALUELOG);
            QuantityCharactersGuidCollection.Add(ID_QC_TID_RMS, PQDIFID.ID_QT_WAVEFORM);
            QuantityCharactersGuidCollection.Add(ID_QC_IHRMS, PQDIFID.ID_QT_PHASOR);
            // From here to the end, each entry pairs a Guid field with the PQDIFID member of the
            // same name.
            QuantityCharactersGuidCollection.Add(ID_QC_SPECTRA_HGROUP, PQDIFID.ID_QC_SPECTRA_HGROUP);
            QuantityCharactersGuidCollection.Add(ID_QC_SPECTRA_IGROUP, PQDIFID.ID_QC_SPECTRA_IGROUP);
            QuantityCharactersGuidCollection.Add(ID_QC_TIF, PQDIFID.ID_QC_TIF);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_MAG_AVG, PQDIFID.ID_QC_FLKR_MAG_AVG);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_MAX_DVV, PQDIFID.ID_QC_FLKR_MAX_DVV);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_FREQ_MAX, PQDIFID.ID_QC_FLKR_FREQ_MAX);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_MAG_MAX, PQDIFID.ID_QC_FLKR_MAG_MAX);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_WGT_AVG, PQDIFID.ID_QC_FLKR_WGT_AVG);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_SPECTRUM, PQDIFID.ID_QC_FLKR_SPECTRUM);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_PST, PQDIFID.ID_QC_FLKR_PST);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_PLT, PQDIFID.ID_QC_FLKR_PLT);
            // The base power GUIDs P, Q, S, PF and DF are added here, before K_FACTOR and
            // P_HARMONIC. The ID collection groups them differently, and that has no effect on
            // lookups.
            QuantityCharactersGuidCollection.Add(ID_QC_P, PQDIFID.ID_QC_P);
            QuantityCharactersGuidCollection.Add(ID_QC_Q, PQDIFID.ID_QC_Q);
            QuantityCharactersGuidCollection.Add(ID_QC_S, PQDIFID.ID_QC_S);
            QuantityCharactersGuidCollection.Add(ID_QC_PF, PQDIFID.ID_QC_PF);
            QuantityCharactersGuidCollection.Add(ID_QC_DF, PQDIFID.ID_QC_DF);
            QuantityCharactersGuidCollection.Add(ID_QC_K_FACTOR, PQDIFID.ID_QC_K_FACTOR);
            QuantityCharactersGuidCollection.Add(ID_QC_P_HARMONIC, PQDIFID.ID_QC_P_HARMONIC);
            QuantityCharactersGuidCollection.Add(ID_QC_TIF_RMS, PQDIFID.ID_QC_TIF_RMS);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_PLTSLIDE, PQDIFID.ID_QC_FLKR_PLTSLIDE);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_PILPF, PQDIFID.ID_QC_FLKR_PILPF);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_PIMAX, PQDIFID.ID_QC_FLKR_PIMAX);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_PIROOT, PQDIFID.ID_QC_FLKR_PIROOT);
            QuantityCharactersGuidCollection.Add(ID_QC_FLKR_PIROOTLPF, PQDIFID.ID_QC_FLKR_PIROOTLPF);
            // IT through RMS_PEAK_DEMAND come after the flicker entries here, the same group order
            // that QuantityCharactersIDCollection uses.
            QuantityCharactersGuidCollection.Add(ID_QC_IT, PQDIFID.ID_QC_IT);
            QuantityCharactersGuidCollection.Add(ID_QC_RMS_DEMAND, PQDIFID.ID_QC_RMS_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_ANSI_TDF, PQDIFID.ID_QC_ANSI_TDF);
            QuantityCharactersGuidCollection.Add(ID_QC_TDD, PQDIFID.ID_QC_TDD);
            QuantityCharactersGuidCollection.Add(ID_QC_RMS_PEAK_DEMAND, PQDIFID.ID_QC_RMS_PEAK_DEMAND);
            // The demand entries from P to PF are added one after another here, while the ID
            // collection spreads them across the power groups.
            QuantityCharactersGuidCollection.Add(ID_QC_P_DEMAND, PQDIFID.ID_QC_P_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_DEMAND, PQDIFID.ID_QC_Q_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_S_DEMAND, PQDIFID.ID_QC_S_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_DF_DEMAND, PQDIFID.ID_QC_DF_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_PF_DEMAND, PQDIFID.ID_QC_PF_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_P_PRED_DEMAND, PQDIFID.ID_QC_P_PRED_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_S_PRED_DEMAND, PQDIFID.ID_QC_S_PRED_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_P_CO_Q_DEMAND, PQDIFID.ID_QC_P_CO_Q_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_P_CO_S_DEMAND, PQDIFID.ID_QC_P_CO_S_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_CO_P_DEMAND, PQDIFID.ID_QC_Q_CO_P_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_CO_S_DEMAND, PQDIFID.ID_QC_Q_CO_S_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_DF_CO_S_DEMAND, PQDIFID.ID_QC_DF_CO_S_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_PF_CO_S_DEMAND, PQDIFID.ID_QC_PF_CO_S_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_PF_CO_P_DEMAND, PQDIFID.ID_QC_PF_CO_P_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_ANGLE_FUND, PQDIFID.ID_QC_ANGLE_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_FUND, PQDIFID.ID_QC_Q_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_PF_VECTOR, PQDIFID.ID_QC_PF_VECTOR);
            QuantityCharactersGuidCollection.Add(ID_QC_DF_VECTOR, PQDIFID.ID_QC_DF_VECTOR);
            // S_VECTOR is added here between DF_VECTOR and S_VECTOR_FUND. Its GUID value decides
            // the match, not where its field is declared.
            QuantityCharactersGuidCollection.Add(ID_QC_S_VECTOR, PQDIFID.ID_QC_S_VECTOR);
            QuantityCharactersGuidCollection.Add(ID_QC_S_VECTOR_FUND, PQDIFID.ID_QC_S_VECTOR_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_S_FUND, PQDIFID.ID_QC_S_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_S_CO_P_DEMAND, PQDIFID.ID_QC_S_CO_P_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_S_CO_Q_DEMAND, PQDIFID.ID_QC_S_CO_Q_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_PF_ARITH, PQDIFID.ID_QC_PF_ARITH);
            QuantityCharactersGuidCollection.Add(ID_QC_DF_ARITH, PQDIFID.ID_QC_DF_ARITH);
            QuantityCharactersGuidCollection.Add(ID_QC_S_ARITH, PQDIFID.ID_QC_S_ARITH);
            QuantityCharactersGuidCollection.Add(ID_QC_S_ARITH_FUND, PQDIFID.ID_QC_S_ARITH_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_S_PEAK_DEMAND, PQDIFID.ID_QC_S_PEAK_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_PEAK_DEMAND, PQDIFID.ID_QC_Q_PEAK_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_P_PEAK_DEMAND, PQDIFID.ID_QC_P_PEAK_DEMAND);
            QuantityCharactersGuidCollection.Add(ID_QC_P_HARMONIC_UNSIGNED, PQDIFID.ID_QC_P_HARMONIC_UNSIGNED);
            QuantityCharactersGuidCollection.Add(ID_QC_P_FUND, PQDIFID.ID_QC_P_FUND);
            // The integral entries follow the field declaration order exactly, including
            // Q_INTG_NEG_FUND before Q_INTG_NEG.
            QuantityCharactersGuidCollection.Add(ID_QC_P_INTG, PQDIFID.ID_QC_P_INTG);
            QuantityCharactersGuidCollection.Add(ID_QC_P_INTG_POS, PQDIFID.ID_QC_P_INTG_POS);
            QuantityCharactersGuidCollection.Add(ID_QC_P_INTG_POS_FUND, PQDIFID.ID_QC_P_INTG_POS_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_P_INTG_NEG, PQDIFID.ID_QC_P_INTG_NEG);
            QuantityCharactersGuidCollection.Add(ID_QC_P_INTG_NEG_FUND, PQDIFID.ID_QC_P_INTG_NEG_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_INTG, PQDIFID.ID_QC_Q_INTG);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_INTG_POS, PQDIFID.ID_QC_Q_INTG_POS);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_INTG_POS_FUND, PQDIFID.ID_QC_Q_INTG_POS_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_INTG_NEG_FUND, PQDIFID.ID_QC_Q_INTG_NEG_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_INTG_NEG, PQDIFID.ID_QC_Q_INTG_NEG);
            QuantityCharactersGuidCollection.Add(ID_QC_S_INTG, PQDIFID.ID_QC_S_INTG);
            QuantityCharactersGuidCollection.Add(ID_QC_S_INTG_FUND, PQDIFID.ID_QC_S_INTG_FUND);
            // Each interval integral GUID differs from its non-interval counterpart. So
            // ID_QC_P_IVL_INTG reads back as ID_QC_P_IVL_INTG, never as ID_QC_P_INTG.
            QuantityCharactersGuidCollection.Add(ID_QC_P_IVL_INTG, PQDIFID.ID_QC_P_IVL_INTG);
            QuantityCharactersGuidCollection.Add(ID_QC_P_IVL_INTG_POS, PQDIFID.ID_QC_P_IVL_INTG_POS);
            QuantityCharactersGuidCollection.Add(ID_QC_P_IVL_INTG_POS_FUND, PQDIFID.ID_QC_P_IVL_INTG_POS_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_P_IVL_INTG_NEG, PQDIFID.ID_QC_P_IVL_INTG_NEG);
            QuantityCharactersGuidCollection.Add(ID_QC_P_IVL_INTG_NEG_FUND, PQDIFID.ID_QC_P_IVL_INTG_NEG_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_IVL_INTG, PQDIFID.ID_QC_Q_IVL_INTG);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_IVL_INTG_POS, PQDIFID.ID_QC_Q_IVL_INTG_POS);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_IVL_INTG_POS_FUND, PQDIFID.ID_QC_Q_IVL_INTG_POS_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_IVL_INTG_NEG_FUND, PQDIFID.ID_QC_Q_IVL_INTG_NEG_FUND);
            QuantityCharactersGuidCollection.Add(ID_QC_Q_IVL_INTG_NEG, PQDIFID.ID_QC_Q_IVL_INTG_NEG);
            QuantityCharactersGuidCollection.Add(ID_QC_S_IVL_INTG, PQDIFID.ID_QC_S_IVL_INTG);
            QuantityCharactersGuidCollection.Add(ID_QC_S_IVL_INTG_FUND, PQDIFID.ID_QC_S_IVL_INTG_FUND);
            // The waveform-type GUIDs close the table, together with TRANSFERFUNC and STATUS.
            QuantityCharactersGuidCollection.Add(ID_QC_DAXISFIELD, PQDIFID.ID_QC_DAXISFIELD);
            QuantityCharactersGuidCollection.Add(ID_QC_QAXIS, PQDIFID.ID_QC_QAXIS);
            QuantityCharactersGuidCollection.Add(ID_QC_ROTATIONAL, PQDIFID.ID_QC_ROTATIONAL);
            QuantityCharactersGuidCollection.Add(ID_QC_DAXIS, PQDIFID.ID_QC_DAXIS);
            QuantityCharactersGuidCollection.Add(ID_QC_LINEAR, PQDIFID.ID_QC_LINEAR);
            QuantityCharactersGuidCollection.Add(ID_QC_TRANSFERFUNC, PQDIFID.ID_QC_TRANSFERFUNC);
            // ID_QC_STATUS is the 117th and last entry. A GUID not among the 117 keys finds no
            // entry, and adding a key that is already present would make Add throw.
            QuantityCharactersGuidCollection.Add(ID_QC_STATUS, PQDIFID.ID_QC_STATUS);
        }

        /// <summary>
        /// populates the phases collection from phases info class
        /// </summary>
        private void PopulatePhasesValueCollection() {


        }

        /// <summary>
        /// populates the distrubance type collection from disturbance type info
        /// </summary>
        private void PopulateDisturbanceCategoryValueCollection() {

          
        }


        /// <summary>
        /// populates the qunatity measured collection from quantity measured info
        /// </summary>
        private void PopulateQuantityMeasuredValuesCollection() {

            //add none
            QuantityMeasuredValueCollection.Add(0, PQDIFID.ID_TRIGGER_METH_NONE);

            //channel
            QuantityMeasuredValueCollection.Add(1, PQDIFID.ID_TRIGGER_METH_CHANNEL);

            //periodic
            QuantityMeasuredValueCollection.Add(2, PQDIFID.ID_TRIGGER_METH_PERIODIC);

            //external
            QuantityMeasuredValueCollection.Add(3, PQDIFID.ID_TRIGGER_METH_EXTERNAL);

            //periodic stat
            QuantityMeasuredValueCollection.Add(4, PQDIFID.ID_TRIGGER_METH_PERIODIC_STATS);

            // values
            QuantityMeasuredValueCollection.Add(5, PQDIFID.ID_SERIES_VALUE_TYPE_VAL);

            // times
            QuantityMeasuredValueCollection.Add(6, PQDIFID.ID_SERIES_VALUE_TYPE_TIME);

            // min 
            QuantityMeasuredValueCollection.Add(7, PQDIFID.ID_SERIES_VALUE_TYPE_MIN);

            // max 
            QuantityMeasuredValueCollection.Add(8, PQDIFID.ID_SERIES_VALUE_TYPE_MAX);

            // average 
            QuantityMeasuredValueCollection.Add(9, PQDIFID.ID_SERIES_VALUE_TYPE_AVG);

            //vars
            QuantityMeasuredValueCollection.Add(10, PQDIFID.ID_QU_VARS);

            //ohms
            QuantityMeasuredValueCollection.Add(11, PQDIFID.ID_QU_OHMS);

            //siemens
            QuantityMeasuredValueCollection.Add(12, PQDIFID.ID_QU_SIEMENS);

            //volts per amp
            QuantityMeasuredValueCollection.Add(13, PQDIFID.ID_QU_VOLTSPERAMP);

            //joules
            QuantityMeasuredValueCollection.Add(14, PQDIFID.ID_QU_JOULES);

            //hertz
            QuantityMeasuredValueCollection.Add(15, PQDIFID.ID_QU_HERTZ);

            //celcius
            QuantityMeasuredValueCollection.Add(16, PQDIFID.ID_QU_CELCIUS);

            //degrees
            QuantityMeasuredValueCollection.Add(17, PQDIFID.ID_QU_DEGREES);
        }


        /// <summary>
        /// populates all trigger methods IDs
        /// </summary>
        private void PopulateTriggerMethodsIDCollection() {

            //none
            TriggerMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_NONE, 0);

            //chanell
            TriggerMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_CHANNEL, 1);

            //periodic
            TriggerMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_PERIODIC, 2);

            //extrtrnal
            TriggerMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_EXTERNAL, 3);

            //periodic stats
            TriggerMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_PERIODIC_STATS, 4);
        }

        /// <summary>
        /// populates all series values IDs
        /// </summary>
        private void PopulateSeriesValuesIDCollection() {

            // values
            SeriesValuesIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_VAL, ID_SERIES_VALUE_TYPE_VAL);

            // times
            SeriesValuesIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_TIME, ID_SERIES_VALUE_TYPE_TIME);

            // min 
            SeriesValuesIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_MIN, ID_SERIES_VALUE_TYPE_MIN);

            // max 
            SeriesValuesIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_MAX, ID_SERIES_VALUE_TYPE_MAX);

            // average 
            SeriesValuesIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_AVG, ID_SERIES_VALUE_TYPE_AVG);
        }


        /// <summary>
        /// populates all series methdos IDs
        /// </summary>
        private void PopulateSeriesMethodsIDCollection() {

            //chanell
            SeriesMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_CHANNEL, 1);

            //periodic
            SeriesMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_PERIODIC, 2);

            //periodic stats
            SeriesMethodsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_PERIODIC_STATS, 3);
        }

        /// <summary>
        /// populates all quantity units IDs
        /// </summary>
        private void PopulateQuantityUnitsIDCollection() {

            //none
            QuantityUnitsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_NONE, 0);

            //channel
            QuantityUnitsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_CHANNEL, 1);

            //periodic
            QuantityUnitsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_PERIODIC, 2);

            //external
            QuantityUnitsIDCollection.Add(PQDIFID.ID_TRIGGER_METH_EXTERNAL, 3);

            // times
            QuantityUnitsIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_TIME, 6);

            // min 
            QuantityUnitsIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_MIN, 7);

            // max 
            QuantityUnitsIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_MAX, 8);

            // average 
            QuantityUnitsIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_AVG, 9);

            //vars
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_VARS, 10);

            //ohms
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_OHMS, 11);

            //siemens
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_SIEMENS, 12);

            //volts per amp
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_VOLTSPERAMP, 13);

            //joules
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_JOULES, 14);

            //hertz
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_HERTZ, 15);

            //celcius
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_CELCIUS, 16);

            //degrees
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_DEGREES, 17);

            //db
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_DB, 18);

            //pers
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_PERCENT, 19);

            //per unit
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_PERUNIT, 20);

            //samples
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_SAMPLES, 21);

            //varrhours
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_VARHOURS, 22);

            //wattrhours
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_WATTHOURS, 23);

            //va hours
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_VAHOURS, 24);

            //meters per second
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_MPS, 25);

            //miles per hour
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_MPH, 26);

            //bars
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_BARS, 27);

            //pascal
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_PASCALS, 28);

            //newtron
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_NEWTONS, 29);

            //newtron meter
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_NEWTONMETERS, 30);

            //rpm
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_RPM, 31);

            //rad per sec
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_RADPERSEC, 32);

            //meters
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_METERS, 33);

            //weber turns
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_WEBERTURNS, 34);

            //teslas
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_TESLAS, 35);

            //webers
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_WEBERS, 36);

            //volts per volt
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_VOLTSPERVOLT, 37);

            //amps per amps
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_AMPSPERAMP, 38);

            //amps per volts
            QuantityUnitsIDCollection.Add(PQDIFID.ID_QU_AMPSPERVOLT, 39);
        }

        /// <summary>
        /// populates all quantity type IDs
        /// </summary>
        private void PopulateQuantityTypeIDCollection() {

            // PHASIOR type
            QuantityTypeIDCollection.Add(PQDIFID.ID_QT_PHASOR, ID_QT_PHASOR);

            // VALUE LOG type
            QuantityTypeIDCollection.Add(PQDIFID.ID_QT_VALUELOG, ID_QT_VALUELOG);

            // WAVE FORM system
            QuantityTypeIDCollection.Add(PQDIFID.ID_QT_WAVEFORM, ID_QT_WAVEFORM);
        }

        /// <summary>
        /// populates all quantity characterizations IDs
        /// </summary>
        private void PopulateQuantityCharachtersIDCollection() {


            //db
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_DB, ID_QC_NONE);

            //pers
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_PERCENT, ID_QC_INSTANTANEOUS);

            //per unit
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_PERUNIT, ID_QC_SPECTRA);

            //samples
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_SAMPLES, ID_QC_PEAK);

            //varrhours
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_VARHOURS, ID_QC_RMS);

            //wattrhours
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_WATTHOURS, ID_QC_HRMS);

            //va hours
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_VAHOURS, ID_QC_FREQUENCY);

            //meters per second
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_MPS, ID_QC_TOTAL_THD);

            //miles per hour
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_MPH, ID_QC_EVEN_THD);

            //bars
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_BARS, ID_QC_ODD_THD);

            //pascal
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_PASCALS, ID_QC_CREST_FACTOR);

            //newtron
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_NEWTONS, ID_QC_FORM_FACTOR);

            //newtron meter
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_NEWTONMETERS, ID_QC_ARITH_SUM);

            //rpm
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_RPM, ID_QC_S0S1);

            //rad per sec
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_RADPERSEC, ID_QC_S2S1);

            //meters
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_METERS, ID_QC_SPOS);

            //weber turns
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_WEBERTURNS, ID_QC_SNEG);

            //teslas
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_TESLAS, ID_QC_SZERO);

            //webers
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_WEBERS, ID_QC_AVG_IMBAL);

            //volts per volt
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_VOLTSPERVOLT, ID_QC_TOTAL_THD_RMS);

            //amps per amps
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_AMPSPERAMP, ID_QC_ODD_THD_RMS);

            //amps per volts
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QU_AMPSPERVOLT, ID_QC_EVEN_THD_RMS);

            // time-interleaved distortion
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QT_VALUELOG, ID_QC_TID);
            // The PQDIFID used as the key here is the one that
            // PopulateQuantityCharachtersValueCollection returns for the same GUID, which keeps
            // the round trip consistent.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QT_WAVEFORM, ID_QC_TID_RMS);
            // ID_QT_PHASOR gives ID_QC_IHRMS here, but its own ID_QT_PHASOR GUID from
            // QuantityTypeIDCollection. The table the caller picks decides which GUID comes out.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QT_PHASOR, ID_QC_IHRMS);

            // harmonic spectrum
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_SPECTRA_HGROUP, ID_QC_SPECTRA_HGROUP);
            // Both harmonic-group entries map to and from their own PQDIFID of the same name.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_SPECTRA_IGROUP, ID_QC_SPECTRA_IGROUP);

            // flicker
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_TIF, ID_QC_TIF);
            // From here on, every key has the same name as the Guid field it maps to. Each pair
            // must also appear in the value collection.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_MAG_AVG, ID_QC_FLKR_MAG_AVG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_MAX_DVV, ID_QC_FLKR_MAX_DVV);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_FREQ_MAX, ID_QC_FLKR_FREQ_MAX);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_MAG_MAX, ID_QC_FLKR_MAG_MAX);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_WGT_AVG, ID_QC_FLKR_WGT_AVG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_SPECTRUM, ID_QC_FLKR_SPECTRUM);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_PST, ID_QC_FLKR_PST);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_PLT, ID_QC_FLKR_PLT);
            // ID_QC_TIF_RMS is listed inside the flicker group here, as it is in the value
            // collection, although its field is declared beside the later flicker fields.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_TIF_RMS, ID_QC_TIF_RMS);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_PLTSLIDE, ID_QC_FLKR_PLTSLIDE);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_PILPF, ID_QC_FLKR_PILPF);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_PIMAX, ID_QC_FLKR_PIMAX);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_PIROOT, ID_QC_FLKR_PIROOT);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_FLKR_PIROOTLPF, ID_QC_FLKR_PIROOTLPF);

            // TDD and ANSI_TDF use GUIDs from separate families. Each entry is keyed
            // independently, so its relative position in this list does not matter.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_IT, ID_QC_IT);
            // RMS_DEMAND maps to its own GUID. It is distinct from the P, Q and S demand GUIDs
            // listed in the power groups below.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_RMS_DEMAND, ID_QC_RMS_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_ANSI_TDF, ID_QC_ANSI_TDF);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_K_FACTOR, ID_QC_K_FACTOR);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_TDD, ID_QC_TDD);
            // RMS_PEAK_DEMAND is separate from the P, Q and S peak demand entries, which appear
            // inside their own power groups.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_RMS_PEAK_DEMAND, ID_QC_RMS_PEAK_DEMAND);

            // real power
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P, ID_QC_P);
            // Each Add throws ArgumentException if its PQDIFID key is already in the table. A
            // PQDIFID can therefore map to only one characteristic GUID.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_DEMAND, ID_QC_P_DEMAND);
            // P_PRED_DEMAND and S_PRED_DEMAND are the only predicted demand entries in either
            // characteristic table. Q, PF and DF have none.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_PRED_DEMAND, ID_QC_P_PRED_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_CO_Q_DEMAND, ID_QC_P_CO_Q_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_CO_S_DEMAND, ID_QC_P_CO_S_DEMAND);
            // Both harmonic power entries belong to real power. Neither characteristic table has a
            // Q or S harmonic entry.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_HARMONIC, ID_QC_P_HARMONIC);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_HARMONIC_UNSIGNED, ID_QC_P_HARMONIC_UNSIGNED);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_PEAK_DEMAND, ID_QC_P_PEAK_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_FUND, ID_QC_P_FUND);
            // The five integral entries for P (total, POS, POS_FUND, NEG, NEG_FUND) are followed
            // by the same five for the interval integrals.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_INTG, ID_QC_P_INTG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_INTG_POS, ID_QC_P_INTG_POS);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_INTG_POS_FUND, ID_QC_P_INTG_POS_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_INTG_NEG, ID_QC_P_INTG_NEG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_INTG_NEG_FUND, ID_QC_P_INTG_NEG_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_IVL_INTG, ID_QC_P_IVL_INTG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_IVL_INTG_POS, ID_QC_P_IVL_INTG_POS);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_IVL_INTG_POS_FUND, ID_QC_P_IVL_INTG_POS_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_IVL_INTG_NEG, ID_QC_P_IVL_INTG_NEG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_P_IVL_INTG_NEG_FUND, ID_QC_P_IVL_INTG_NEG_FUND);

            // reactive power
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q, ID_QC_Q);
            // The reactive power group must also list the same GUIDs in the value collection for
            // reads to resolve them.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_DEMAND, ID_QC_Q_DEMAND);
            // The reactive group mirrors the real power group, except that it has no predicted
            // demand or harmonic entries.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_CO_P_DEMAND, ID_QC_Q_CO_P_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_CO_S_DEMAND, ID_QC_Q_CO_S_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_FUND, ID_QC_Q_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_PEAK_DEMAND, ID_QC_Q_PEAK_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_INTG, ID_QC_Q_INTG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_INTG_POS, ID_QC_Q_INTG_POS);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_INTG_POS_FUND, ID_QC_Q_INTG_POS_FUND);
            // Q_INTG_NEG_FUND comes before Q_INTG_NEG, in the same order as the field declarations
            // and the value collection. Each Add stands alone, so swapping the two would change
            // nothing.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_INTG_NEG_FUND, ID_QC_Q_INTG_NEG_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_INTG_NEG, ID_QC_Q_INTG_NEG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_IVL_INTG, ID_QC_Q_IVL_INTG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_IVL_INTG_POS, ID_QC_Q_IVL_INTG_POS);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_IVL_INTG_POS_FUND, ID_QC_Q_IVL_INTG_POS_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_IVL_INTG_NEG_FUND, ID_QC_Q_IVL_INTG_NEG_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_Q_IVL_INTG_NEG, ID_QC_Q_IVL_INTG_NEG);

            // apparent power
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S, ID_QC_S);
            // S_VECTOR is declared at the end of the field list, but it belongs with this group.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_DEMAND, ID_QC_S_DEMAND);
            // S_CO_P_DEMAND and P_CO_S_DEMAND are separate entries, listed in different groups,
            // each with its own GUID.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_PRED_DEMAND, ID_QC_S_PRED_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_CO_P_DEMAND, ID_QC_S_CO_P_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_CO_Q_DEMAND, ID_QC_S_CO_Q_DEMAND);
            // ID_QC_S_VECTOR and ID_QC_S_VECTOR_FUND are two different GUIDs, so writing either
            // PQDIFID yields a different value.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_VECTOR, ID_QC_S_VECTOR);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_VECTOR_FUND, ID_QC_S_VECTOR_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_FUND, ID_QC_S_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_ARITH, ID_QC_S_ARITH);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_ARITH_FUND, ID_QC_S_ARITH_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_PEAK_DEMAND, ID_QC_S_PEAK_DEMAND);
            // The apparent power integrals have only total and FUND variants, while P and Q also
            // have POS and NEG.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_INTG, ID_QC_S_INTG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_INTG_FUND, ID_QC_S_INTG_FUND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_IVL_INTG, ID_QC_S_IVL_INTG);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_S_IVL_INTG_FUND, ID_QC_S_IVL_INTG_FUND);

            // power factor
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_PF, ID_QC_PF);
            // ANGLE_FUND is grouped here under power factor, and it maps to its own GUID.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_PF_DEMAND, ID_QC_PF_DEMAND);
            // Power factor has two coincident demand entries, CO_S and CO_P, while displacement
            // factor has only CO_S.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_PF_CO_S_DEMAND, ID_QC_PF_CO_S_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_PF_CO_P_DEMAND, ID_QC_PF_CO_P_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_ANGLE_FUND, ID_QC_ANGLE_FUND);
            // PF_VECTOR and PF_ARITH mirror DF_VECTOR and DF_ARITH in the next group.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_PF_VECTOR, ID_QC_PF_VECTOR);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_PF_ARITH, ID_QC_PF_ARITH);

            // displacement power factor
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_DF, ID_QC_DF);
            // The displacement factor GUIDs are taken from the DF fields above.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_DF_DEMAND, ID_QC_DF_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_DF_CO_S_DEMAND, ID_QC_DF_CO_S_DEMAND);
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_DF_VECTOR, ID_QC_DF_VECTOR);
            // DF_ARITH is the last power entry. The waveform-type entries that follow belong to no
            // power group.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_DF_ARITH, ID_QC_DF_ARITH);

            // waveform type

            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_DAXISFIELD, ID_QC_DAXISFIELD);	//(DAXIS winding through the field)
            // These five waveform-type GUIDs share one suffix and differ only in their first
            // block, so a typo in that block would map to a different characteristic.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_QAXIS, ID_QC_QAXIS);                  //(QAXIS winding)
            // QAXIS, ROTATIONAL, DAXIS and LINEAR follow DAXISFIELD in the same order as their
            // field declarations and the value collection.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_ROTATIONAL, ID_QC_ROTATIONAL);    //(the rotational transient)
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_DAXIS, ID_QC_DAXIS);              //(DAXIS stator winding)
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_LINEAR, ID_QC_LINEAR);            //(the linear transient)
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_TRANSFERFUNC, ID_QC_TRANSFERFUNC);//(Transfer Functions)
            // Writing PQDIFID.ID_QC_STATUS returns the ID_QC_STATUS GUID, which
            // PopulateQuantityCharachtersValueCollection maps back to ID_QC_STATUS.
            QuantityCharactersIDCollection.Add(PQDIFID.ID_QC_STATUS, ID_QC_STATUS);//(Status)
        }

        /// <summary>
        /// populates all phases IDs
        /// </summary>
        private void PopulatePhasesIDCollection() {

           
        }

        /// <summary>
        /// populates all distrubance type  IDs
        /// </summary>
        private void PopulateDisturbanceCategoryIDCollection() {

            
        }

        /// <summary>
        /// populates all quantity measured IDs
        /// </summary>
        private void PopulateQuantityMeasuredIDCollection() {

            //none
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_TRIGGER_METH_NONE, 0);

            //channel
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_TRIGGER_METH_CHANNEL, 1);


            //periodic
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_TRIGGER_METH_PERIODIC, 2);

            //external
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_TRIGGER_METH_EXTERNAL, 3);

            //periodic stat
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_TRIGGER_METH_PERIODIC_STATS, 4);

            // values
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_VAL, 5);

            // times
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_TIME, 6);

            // min 
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_MIN, 7);

            // max 
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_MAX, 8);

            // average 
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_SERIES_VALUE_TYPE_AVG, 9);

            //vars
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_VARS, 10);

            //ohms
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_OHMS, 11);

            //siemens
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_SIEMENS, 12);

            //volts per amp
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_VOLTSPERAMP, 13);

            //joules
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_JOULES, 14);

            //hertz
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_HERTZ, 15);

            //celcius
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_CELCIUS, 16);

            //degrees
            QuantityMeasuredIDCollection.Add(PQDIFID.ID_QU_DEGREES, 17);
        }
    }
}
