/*
 * Translates between QuantityCharacteristicsTag values and the GUIDs that stand for them, using
 * two dictionaries filled from the readonly Guid fields of one instance. A caller constructs the
 * object, calls PopulateQuantityCharacteristicCollection once, then reads through
 * GetQuantityCharacteristicTag or IsContainsGuid and writes through GetQuantityCharacteristicGuid.
 * The GUID-keyed side carries extra alias keys, so several GUIDs can read as one tag while each
 * tag writes back a single GUID. Nothing here changes either dictionary after population. On a
 * lookup miss, PQDifUtils.RECOVER_FAULTS decides between falling back to ID_QC_NONE and throwing.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Two-way lookup between the quantity characteristic tags and the GUIDs that identify them in
    /// files. The GUID-to-tag side also holds alias GUIDs that read as an existing tag. The
    /// tag-to-GUID side holds exactly one GUID per tag, so written output always uses the primary
    /// GUID. A file read through an alias and written back out therefore carries the primary GUID,
    /// not the alias.
    /// </summary>
    public class QuantityCharacteristicID
    {
        /// <summary>
        /// Tag to GUID, used when writing. Each tag appears once, so this side can hold at most one
        /// GUID per tag.
        /// </summary>
        private Dictionary<QuantityCharacteristicsTag, Guid> QuantityCharacteristicTagCollection;
        /// <summary>
        /// GUID to tag, used when reading. This side holds more entries than the tag side, because
        /// several GUIDs can map to the same tag.
        /// </summary>
        private Dictionary<Guid, QuantityCharacteristicsTag> QuantityCharacteristicGuidCollection;
        /// <summary>
        /// The NONE entry is what both lookup methods fall back to when fault recovery is on. It
        /// must stay registered in both dictionaries, or the fallback path in
        /// GetQuantityCharacteristicGuid fails with KeyNotFoundException.
        /// </summary>
        private readonly Guid ID_QC_NONE = new Guid("a6b31adf-b451-11d1-ae17-0060083a2628");
        /// <summary>
        /// Every GUID here is a readonly instance field, not a static one. Each new
        /// QuantityCharacteristicID therefore parses all of these strings again while its field
        /// initializers run, and that happens before the constructor body. Readonly only blocks
        /// reassignment after construction. Guid is a value type compared by content, so two
        /// instances hold separate but equal values, and their lookups agree.
        /// </summary>
        private readonly Guid ID_QC_INSTANTANEOUS = new Guid("a6b31add-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_SPECTRA = new Guid("a6b31ae9-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_PEAK = new Guid("a6b31ae2-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_RMS = new Guid("a6b31ae5-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_HRMS = new Guid("a6b31adc-b451-11d1-ae17-0060083a2628");
        /// <summary>
        /// This is the only GUID written for ID_QC_FREQUENCY. Reading gives that tag for two keys:
        /// this one and ID_QC_FREQ_FOR_PQ_5000, which is registered on the GUID side only.
        /// </summary>
        private readonly Guid ID_QC_FREQUENCY = new Guid("07ef68af-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_TOTAL_THD = new Guid("a6b31aec-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_EVEN_THD = new Guid("a6b31ad4-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_ODD_THD = new Guid("a6b31ae0-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_CREST_FACTOR = new Guid("a6b31ad2-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FORM_FACTOR = new Guid("a6b31adb-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_ARITH_SUM = new Guid("a6b31ad0-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_S0S1 = new Guid("a6b31ae7-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_S2S1 = new Guid("a6b31ae8-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_SPOS = new Guid("a6b31aea-b451-11d1-ae17-0060083a2628");
        /// <summary>
        /// Only this GUID reads as ID_QC_SNEG, because no alias maps onto that tag. ID_QC_SNEG
        /// therefore has a single read key and a single write key, unlike ID_QC_SZERO on the next
        /// line.
        /// </summary>
        private readonly Guid ID_QC_SNEG = new Guid("d71a4b91-3c92-11d4-9f2c-002078e0b723");
        /// <summary>
        /// Reads and writes as ID_QC_SZERO. ID_QC_USIGNAL_FOR_PQ_5000 reads as the same tag, so
        /// ID_QC_SZERO has two read keys and one write key. Code that compares tags after reading
        /// will match data under either GUID, but not data under ID_QC_SZERO_FENROBEX_4_BUG.
        /// </summary>
        private readonly Guid ID_QC_SZERO = new Guid("d71a4b92-3c92-11d4-9f2c-002078e0b723");
        private readonly Guid ID_QC_AVG_IMBAL = new Guid("a6b31ad1-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_TOTAL_THD_RMS = new Guid("f3d216e0-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_ODD_THD_RMS = new Guid("f3d216e1-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_EVEN_THD_RMS = new Guid("f3d216e2-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_TID = new Guid("f3d216e3-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_TID_RMS = new Guid("f3d216e4-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_IHRMS = new Guid("f3d216e5-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_SPECTRA_HGROUP = new Guid("53be6ba8-0789-455b-9a95-da128683dda7");
        private readonly Guid ID_QC_SPECTRA_IGROUP = new Guid("5e51e006-9c95-4c5e-878f-7ca87c0d2a0e");
        private readonly Guid ID_QC_TIF = new Guid("a6b31aeb-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FLKR_MAG_AVG = new Guid("a6b31ad6-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FLKR_MAX_DVV = new Guid("a6b31ad8-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FLKR_FREQ_MAX = new Guid("a6b31ad5-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FLKR_MAG_MAX = new Guid("a6b31ad7-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FLKR_WGT_AVG = new Guid("a6b31ada-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FLKR_SPECTRUM = new Guid("a6b31ad9-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_FLKR_PST = new Guid("515bf320-71ca-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_FLKR_PLT = new Guid("515bf321-71ca-11d4-a4b3-444553540000");
        /// <summary>
        /// Alias GUID that reads as ID_QC_FLKR_PST. It is registered only in the GUID dictionary,
        /// so writing ID_QC_FLKR_PST emits the GUID above instead.
        /// </summary>
        private readonly Guid ID_QC_FLKR_PST_2 = new Guid("515bf320-71ca-11d4-a4b3-444553542628");
        /// <summary>
        /// Alias GUID that reads as ID_QC_FLKR_PLT. Like the PST alias, it is never written back
        /// out.
        /// </summary>
        private readonly Guid ID_QC_FLKR_PLT_2 = new Guid("515bf321-71ca-11d4-a4b3-444553542628");
        private readonly Guid ID_QC_TIF_RMS = new Guid("f3d216e6-2aa5-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_FLKR_PLTSLIDE = new Guid("2257ec05-06ea-4709-b43a-0c00534d554a");
        private readonly Guid ID_QC_FLKR_PILPF = new Guid("4d693eec-5d1d-4531-993a-793b5356c63d");
        private readonly Guid ID_QC_FLKR_PIMAX = new Guid("126de61c-6691-4d16-8fdf-46482bca4694");
        private readonly Guid ID_QC_FLKR_PIROOT = new Guid("e065b621-ffdb-4598-9330-4d09353988b6");
        private readonly Guid ID_QC_FLKR_PIROOTLPF = new Guid("7d11f283-1ce7-4e58-8af0-79048793b8a7");
        private readonly Guid ID_QC_IT = new Guid("a6b31ade-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_RMS_DEMAND = new Guid("07ef68a0-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_ANSI_TDF = new Guid("8786ca10-9113-11d3-b930-0050da2b1f4d");
        private readonly Guid ID_QC_K_FACTOR = new Guid("8786ca11-9113-11d3-b930-0050da2b1f4d");
        /// <summary>
        /// Primary GUID for ID_QC_TDD, and the one written on output. The two GUIDs below are
        /// read-only aliases of the same tag.
        /// </summary>
        private readonly Guid ID_QC_TDD = new Guid("f3d216e7-2aa5-11d5-a4b3-444553540000");
        /// <summary>
        /// Read-only alias of ID_QC_TDD.
        /// </summary>
        private readonly Guid ID_QC_TDD_2 = new Guid("f3d216e7-2aa5-11d5-a4b3-444553541f4d");
        /// <summary>
        /// Read-only alias of ID_QC_TDD.
        /// </summary>
        private readonly Guid ID_QC_TDD_3 = new Guid("f3d216e7-2aa5-11d5-b930-444553540000");
        private readonly Guid ID_QC_RMS_PEAK_DEMAND = new Guid("72e82a44-336c-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P = new Guid("a6b31ae1-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_Q = new Guid("a6b31ae4-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_S = new Guid("a6b31ae6-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_PF = new Guid("a6b31ae3-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_DF = new Guid("a6b31ad3-b451-11d1-ae17-0060083a2628");
        private readonly Guid ID_QC_P_DEMAND = new Guid("07ef68a1-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_Q_DEMAND = new Guid("07ef68a2-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_S_DEMAND = new Guid("07ef68a3-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_DF_DEMAND = new Guid("07ef68a4-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_PF_DEMAND = new Guid("07ef68a5-9ff5-11d2-b30b-006008b37183"); 
        private readonly Guid ID_QC_P_PRED_DEMAND = new Guid("672d0305-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_PRED_DEMAND = new Guid("672d0307-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_P_CO_Q_DEMAND = new Guid("672d030a-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_P_CO_S_DEMAND = new Guid("672d030b-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_Q_CO_P_DEMAND = new Guid("672d030d-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_Q_CO_S_DEMAND = new Guid("672d030e-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_DF_CO_S_DEMAND = new Guid("07ef68ad-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_PF_CO_S_DEMAND = new Guid("07ef68ae-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_PF_CO_P_DEMAND = new Guid("672d0308-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_ANGLE_FUND = new Guid("672d030f-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_Q_FUND = new Guid("672d0310-7810-11d4-a4b3-444553540000");
        /// <summary>
        /// Read-only alias of ID_QC_Q_FUND. Writing that tag always emits the GUID on the line
        /// above.
        /// </summary>
        private readonly Guid ID_QC_Q_FUND_2 = new Guid("672d0310-7810-11d4-a4b3-444553547183");
        private readonly Guid ID_QC_PF_VECTOR = new Guid("672d0311-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_DF_VECTOR = new Guid("672d0312-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_VECTOR_FUND = new Guid("672d0315-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_FUND = new Guid("672d0316-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_CO_P_DEMAND = new Guid("672d0317-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_CO_Q_DEMAND = new Guid("672d0318-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_PF_ARITH = new Guid("1c39fb00-a6aa-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_DF_ARITH = new Guid("1c39fb01-a6aa-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_ARITH = new Guid("1c39fb02-a6aa-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_ARITH_FUND = new Guid("1c39fb03-a6aa-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_S_PEAK_DEMAND = new Guid("72e82a43-336c-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_Q_PEAK_DEMAND = new Guid("72e82a42-336c-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P_PEAK_DEMAND = new Guid("72e82a41-336c-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P_HARMONIC = new Guid("b82b5c80-55c7-11d5-a4b3-444553540000");
        /// <summary>
        /// This field has no access modifier, and in a C# class that means private, so it has the
        /// same reach as its neighbours. It is bound to ID_QC_P_HARMONIC_UNSIGNED on both sides,
        /// separately from ID_QC_P_HARMONIC.
        /// </summary>
        readonly Guid ID_QC_P_HARMONIC_UNSIGNED = new Guid("b82b5c81-55c7-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P_FUND = new Guid("1cdda475-1ebb-42d8-8087-d01b0b5cfa97");
        private readonly Guid ID_QC_TEMPERATURE = new Guid("7ee799fc-19e5-4045-80bb-a449b61dc903");
        private readonly Guid ID_QC_REL_HUMIDITY = new Guid("361165bc-9b4c-4e11-8ee8-897dc541e66d");
        private readonly Guid ID_QC_ACCELERATION = new Guid("5000c15a-2e65-4c86-919e-343c5faa064c");
        private readonly Guid ID_QC_P_INTG = new Guid("07ef68a6-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_P_INTG_POS = new Guid("07ef68a7-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_P_INTG_POS_FUND = new Guid("672d0300-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_P_INTG_NEG = new Guid("07ef68a8-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_P_INTG_NEG_FUND = new Guid("672d0301-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_Q_INTG = new Guid("07ef68a9-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_Q_INTG_POS = new Guid("07ef68aa-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_Q_INTG_POS_FUND = new Guid("672d0303-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_Q_INTG_NEG_FUND = new Guid("672d0304-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_Q_INTG_NEG = new Guid("07ef68ab-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_S_INTG = new Guid("07ef68ac-9ff5-11d2-b30b-006008b37183");
        private readonly Guid ID_QC_S_INTG_FUND = new Guid("672d0313-7810-11d4-a4b3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG = new Guid("f098a9a0-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_POS = new Guid("f098a9a1-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_POS_FUND = new Guid("f098a9a2-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_NEG = new Guid("f098a9a3-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_P_IVL_INTG_NEG_FUND = new Guid("f098a9a4-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG = new Guid("f098a9a5-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_POS = new Guid("f098a9a6-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_POS_FUND = new Guid("f098a9a7-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_NEG_FUND = new Guid("f098a9a8-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_Q_IVL_INTG_NEG = new Guid("f098a9a9-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_S_IVL_INTG = new Guid("f098a9aa-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_S_IVL_INTG_FUND = new Guid("f098a9ab-3ee4-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_DAXISFIELD = new Guid("d347ba65-e34c-11d4-82d9-00e09872a094");
        private readonly Guid ID_QC_QAXIS = new Guid("d347ba64-e34c-11d4-82d9-00e09872a094");
        private readonly Guid ID_QC_ROTATIONAL = new Guid("d347ba62-e34c-11d4-82d9-00e09872a094");
        private readonly Guid ID_QC_DAXIS = new Guid("d347ba63-e34c-11d4-82d9-00e09872a094");
        private readonly Guid ID_QC_LINEAR = new Guid("d347ba61-e34c-11d4-82d9-00e09872a094");
        private readonly Guid ID_QC_TRANSFERFUNC = new Guid("5202bd07-245c-11d5-a4b3-444553540000");
        private readonly Guid ID_QC_STATUS = new Guid("b82b5c83-55c7-11d5-a4b3-444553540000");
        /// <summary>
        /// Built from its numeric fields rather than parsed from a string. Both forms give a Guid
        /// value that compares equal to the same string form, so dictionary lookups treat it like
        /// the others.
        /// </summary>
        private readonly Guid ID_QC_S_VECTOR = new Guid(1731003156, 30736, 4564, 164, 179, 68, 69, 83, 84, 0, 0);
        /// <summary>
        /// Built from numeric fields like the line above. The uint overload is used for the first
        /// field, which yields the same Guid as the int overload whenever the bits match.
        /// </summary>
        private readonly Guid ID_QC_FLKR_PINST = new Guid(316342989u, 58043, 19432, 166, 251, 119, 226, 218, 237, 248, 101);
        /// <summary>
        /// The two GUIDs just above are built from numeric fields. In the first, 30736 and 4564 fit
        /// the short parameters of the int overload. In the second, the u suffix on the first
        /// argument selects the uint/ushort overload, whose ushort parameter accepts 58043, a value
        /// above the 32767 limit of short.
        /// </summary>
        private readonly Guid ID_QC_PF_CO_Q_DEMAND = new Guid("672d0309-7810-11d4-a4b3-444553540000");
        /// <summary>
        /// This GUID and the one above are added last on the tag side and last on the GUID side. If
        /// an earlier Add in either method throws, these two are among the entries that never get
        /// registered on that side.
        /// </summary>
        private readonly Guid ID_QC_Q_PRED_DEMAND = new Guid("672d0306-7810-11d4-a4b3-444553540000");
        /// <summary>
        /// Registered in both dictionaries under its own tag, with a GUID distinct from
        /// ID_QC_SZERO. It therefore round-trips as its own tag and does not collapse into
        /// ID_QC_SZERO.
        /// </summary>
        private readonly Guid ID_QC_SZERO_FENROBEX_4_BUG = new Guid("d71a4b92-b451-11d1-ae17-0060083a2628");
        /// <summary>
        /// Registered in both dictionaries under its own tag, with a GUID distinct from ID_QC_SNEG.
        /// It therefore keeps its own tag on read and write.
        /// </summary>
        private readonly Guid ID_QC_SNEG_FENROBEX_4_BUG = new Guid("d71a4b91-b451-11d1-ae17-0060083a2628");
        /// <summary>
        /// From here to ID_QC_DURATION, each of the four GUIDs maps one-to-one with no alias.
        /// Reading any of them and writing the resulting tag therefore gives back the same GUID.
        /// </summary>
        private readonly Guid ID_QC_TIME_OFFSET = new Guid("fd434920-23ec-4948-8cb8-5053d86d0506");
        private readonly Guid ID_QC_RVC_DELTA_UMAX = new Guid("c8a86eca-cd40-4bee-9f1b-9e7a8d6ab34c");
        private readonly Guid ID_QC_RVC_DELTA_USS = new Guid("9789ceb3-8314-41ff-8565-b96cecd6ef48");
        private readonly Guid ID_QC_DURATION = new Guid("b3729014-9797-460e-a0b5-d82ddbfbc269");
        /// <summary>
        /// Read-only alias that maps to ID_QC_FREQUENCY. No tag of its own refers to it, so it is
        /// never produced on write.
        /// </summary>
        private readonly Guid ID_QC_FREQ_FOR_PQ_5000 = new Guid("7683e871-81ba-4a2a-acb1-253d852f341f");
        /// <summary>
        /// Read-only alias that maps to ID_QC_SZERO, not to a tag of its own. Data read through it
        /// is written back with the ID_QC_SZERO GUID.
        /// </summary>
        private readonly Guid ID_QC_USIGNAL_FOR_PQ_5000 = new Guid("cb353347-d464-467f-aa7a-ce3027f55490");

        /// <summary>
        /// Leaves both dictionaries empty. Until PopulateQuantityCharacteristicCollection runs,
        /// every GUID is unknown: IsContainsGuid returns false, and the lookups either throw or
        /// fall back to NONE. The tag lookup's fallback itself throws KeyNotFoundException here,
        /// because NONE is not registered yet.
        /// </summary>
        public QuantityCharacteristicID()
        {
            // Keys use the default Guid equality, which compares all 128 bits. String-built and
            // number-built values therefore collide or match purely by content. No capacity is
            // given, so the dictionary grows as PopulateQuantityCharacteristicGuids adds entries.
            QuantityCharacteristicGuidCollection = new Dictionary<Guid, QuantityCharacteristicsTag>();
            // Keyed by enum value, and values may repeat without an error. If two tags were given
            // the same GUID, this side would accept both, but the GUID side would throw
            // ArgumentException on the second Add of that GUID.
            QuantityCharacteristicTagCollection = new Dictionary<QuantityCharacteristicsTag, Guid>();
        }

        /// <summary>
        /// Додає значення до колекції GUID та Tag Характеристик природи величин.
        /// </summary>
        public void PopulateQuantityCharacteristicCollection()
        {
            // Tags are filled before GUIDs. If the GUID step throws partway, the tag dictionary
            // stays fully populated while the GUID dictionary is partial, and the instance is left
            // inconsistent.
            PopulateQuantityCharacteristicTags();
            // A second call on the same instance throws ArgumentException at the very first Add in
            // PopulateQuantityCharacteristicTags, because ID_QC_NONE is already a key. It throws
            // before anything changes, so population happens once per instance.
            PopulateQuantityCharacteristicGuids();
        }
        /// <summary>
        /// Перевіряє наявність GUID у колекції Характеристик природи величин.
        /// </summary>
        /// <param name="guid">Пошуковий параметр.</param>
        /// <returns>Результат перевірки: true - знайдено; false - ні.</returns>
        public bool IsContainsGuid(Guid guid)
        {
            // Only the GUID side is checked, so an alias key such as ID_QC_TDD_2 counts as present
            // even though no tag writes it. This method ignores PQDifUtils.RECOVER_FAULTS and
            // never throws on a miss. With recovery on, it is how a real ID_QC_NONE GUID is told
            // apart from an unknown GUID: both give ID_QC_NONE from GetQuantityCharacteristicTag,
            // but only the first gives true here.
            return QuantityCharacteristicGuidCollection.ContainsKey(guid);
        }

        /// <summary>
        /// Повертає GUID Характеристики природи величини
        /// </summary>
        /// <param name="ID">Пошуковий параметр.</param>
        /// <returns>GUID Характеристики природи величини.</returns>
        public Guid GetQuantityCharacteristicGuid(QuantityCharacteristicsTag ID)
        {
            // ContainsKey followed by the indexer does two hash lookups. The pair is only
            // consistent while no other thread writes the dictionary, which after population
            // nothing here does.
            if (QuantityCharacteristicTagCollection.ContainsKey(ID))
            {
                // On a hit, the stored value is the tag's primary GUID. For example, ID_QC_TDD
                // gives the ID_QC_TDD field, never ID_QC_TDD_2 or ID_QC_TDD_3. On a miss with
                // recovery on, the tag is written as the NONE GUID, and reading that data later
                // gives ID_QC_NONE, so the requested tag is lost. The throw path uses
                // ID.ToString(), which gives the member name for a defined enum value and the bare
                // number for an undefined one.
                return QuantityCharacteristicTagCollection[ID];
            }
            else if (PQDifUtils.RECOVER_FAULTS)
            {
                // This depends on ID_QC_NONE being in the tag dictionary. On an unpopulated
                // instance the indexer throws KeyNotFoundException instead of returning a value.
                return QuantityCharacteristicTagCollection[QuantityCharacteristicsTag.ID_QC_NONE];
            }
            else
            {
                // Plain Exception rather than KeyNotFoundException. Callers catching the more
                // specific type will not see this one.
                throw new Exception("Collection not contains ID - " + ID.ToString() + "!");
            }
        }

        /// <summary>
        /// Повертає Tag Характеристики природи величини
        /// </summary>
        /// <param name="guid">Пошуковий параметр.</param>
        /// <returns>Tag Характеристики природи величини.</returns>
        public QuantityCharacteristicsTag GetQuantityCharacteristicTag(Guid guid)
        {
            // Only the GUID-keyed dictionary is consulted, so the read path depends on GUID
            // content alone. Alias keys hit here exactly as primary keys do.
            if (QuantityCharacteristicGuidCollection.ContainsKey(guid))
            {
                // For an alias key the indexer returns the shared tag. ID_QC_FLKR_PLT_2 gives
                // ID_QC_FLKR_PLT, and ID_QC_Q_FUND_2 gives ID_QC_Q_FUND. From the result, a caller
                // cannot tell which GUID the data carried.
                return QuantityCharacteristicGuidCollection[guid];
            }
            else if (PQDifUtils.RECOVER_FAULTS)
            {
                // Returns the constant without touching either dictionary, so this branch gives a
                // value even before population. The result equals the one for a real ID_QC_NONE
                // GUID.
                return QuantityCharacteristicsTag.ID_QC_NONE;
            }
            else
            {
                // Includes the GUID text in the message so an unknown identifier can be traced
                // back to its source data.
                throw new Exception("Collection not contains Guid - " + guid.ToString() + "!");
            }
        }

        /// <summary>
        /// Додає значення до колекції Tag Характеристик природи величин.
        /// </summary>
        private void PopulateQuantityCharacteristicTags()
        {
            // Must stay present. GetQuantityCharacteristicGuid reads this entry for its recovery
            // fallback.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_NONE, ID_QC_NONE);
            // Dictionary.Add throws ArgumentException on a key already present. If a tag is listed
            // twice, this method stops at the second listing and every tag after it stays
            // unregistered. PopulateQuantityCharacteristicGuids then never runs, so the instance
            // can write only the earlier tags and can read nothing.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_INSTANTANEOUS, ID_QC_INSTANTANEOUS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SPECTRA, ID_QC_SPECTRA);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PEAK, ID_QC_PEAK);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_RMS, ID_QC_RMS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_HRMS, ID_QC_HRMS);
            // Frequency is always written with this GUID, whichever of its two read keys the data
            // arrived under.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FREQUENCY, ID_QC_FREQUENCY);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TOTAL_THD, ID_QC_TOTAL_THD);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_EVEN_THD, ID_QC_EVEN_THD);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_ODD_THD, ID_QC_ODD_THD);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_CREST_FACTOR, ID_QC_CREST_FACTOR);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FORM_FACTOR, ID_QC_FORM_FACTOR);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_ARITH_SUM, ID_QC_ARITH_SUM);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S0S1, ID_QC_S0S1);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S2S1, ID_QC_S2S1);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SPOS, ID_QC_SPOS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SNEG, ID_QC_SNEG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SZERO, ID_QC_SZERO);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_AVG_IMBAL, ID_QC_AVG_IMBAL);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TOTAL_THD_RMS, ID_QC_TOTAL_THD_RMS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_ODD_THD_RMS, ID_QC_ODD_THD_RMS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_EVEN_THD_RMS, ID_QC_EVEN_THD_RMS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TID, ID_QC_TID);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TID_RMS, ID_QC_TID_RMS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_IHRMS, ID_QC_IHRMS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SPECTRA_HGROUP, ID_QC_SPECTRA_HGROUP);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SPECTRA_IGROUP, ID_QC_SPECTRA_IGROUP);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TIF, ID_QC_TIF);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_MAG_AVG, ID_QC_FLKR_MAG_AVG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_MAX_DVV, ID_QC_FLKR_MAX_DVV);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_FREQ_MAX, ID_QC_FLKR_FREQ_MAX);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_MAG_MAX, ID_QC_FLKR_MAG_MAX);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_WGT_AVG, ID_QC_FLKR_WGT_AVG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_SPECTRUM, ID_QC_FLKR_SPECTRUM);
            // The primary PST GUID, not the _2 variant, is what gets written for this tag.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PST, ID_QC_FLKR_PST);
            // The primary PLT GUID, not the _2 variant, is what gets written for this tag.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PLT, ID_QC_FLKR_PLT);
            // A characteristic has to be added both in this method and in
            // PopulateQuantityCharacteristicGuids. If it is added here only,
            // GetQuantityCharacteristicGuid returns its GUID, but reading that GUID back misses
            // and gives ID_QC_NONE or an exception. If it is added there only, reading works, but
            // writing the tag falls back to the NONE GUID or throws.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P, ID_QC_P);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q, ID_QC_Q);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S, ID_QC_S);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PF, ID_QC_PF);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DF, ID_QC_DF);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_K_FACTOR, ID_QC_K_FACTOR);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_HARMONIC, ID_QC_P_HARMONIC);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TIF_RMS, ID_QC_TIF_RMS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PLTSLIDE, ID_QC_FLKR_PLTSLIDE);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PILPF, ID_QC_FLKR_PILPF);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PIMAX, ID_QC_FLKR_PIMAX);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PIROOT, ID_QC_FLKR_PIROOT);
            // The two population methods do not keep the same order. ID_QC_FLKR_PIROOTLPF comes
            // before ID_QC_FLKR_PINST here and after it on the GUID side. Matching the two sides
            // means searching each method for the entry rather than comparing them line by line,
            // because Dictionary lookups ignore insertion order.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PIROOTLPF, ID_QC_FLKR_PIROOTLPF);
            // ID_QC_FLKR_PINST uses the numerically built Guid. It still compares by value like
            // the string-built ones.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_FLKR_PINST, ID_QC_FLKR_PINST);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_IT, ID_QC_IT);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_RMS_DEMAND, ID_QC_RMS_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_ANSI_TDF, ID_QC_ANSI_TDF);
            // Only the primary TDD GUID goes here. ID_QC_TDD_2 and ID_QC_TDD_3 are deliberately
            // left out, because a second Add for the same tag would throw.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TDD, ID_QC_TDD);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_RMS_PEAK_DEMAND, ID_QC_RMS_PEAK_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_DEMAND, ID_QC_P_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_DEMAND, ID_QC_Q_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_DEMAND, ID_QC_S_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DF_DEMAND, ID_QC_DF_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PF_DEMAND, ID_QC_PF_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_PRED_DEMAND, ID_QC_P_PRED_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_PRED_DEMAND, ID_QC_S_PRED_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_CO_Q_DEMAND, ID_QC_P_CO_Q_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_CO_S_DEMAND, ID_QC_P_CO_S_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_CO_P_DEMAND, ID_QC_Q_CO_P_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_CO_S_DEMAND, ID_QC_Q_CO_S_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DF_CO_S_DEMAND, ID_QC_DF_CO_S_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PF_CO_S_DEMAND, ID_QC_PF_CO_S_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PF_CO_P_DEMAND, ID_QC_PF_CO_P_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_ANGLE_FUND, ID_QC_ANGLE_FUND);
            // Only the primary Q_FUND GUID. ID_QC_Q_FUND_2 would collide on the tag key.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_FUND, ID_QC_Q_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TEMPERATURE, ID_QC_TEMPERATURE);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_REL_HUMIDITY, ID_QC_REL_HUMIDITY);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_ACCELERATION, ID_QC_ACCELERATION);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PF_VECTOR, ID_QC_PF_VECTOR);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DF_VECTOR, ID_QC_DF_VECTOR);
            // ID_QC_S_VECTOR uses the numerically built Guid declared above.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_VECTOR, ID_QC_S_VECTOR);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_VECTOR_FUND, ID_QC_S_VECTOR_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_FUND, ID_QC_S_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_CO_P_DEMAND, ID_QC_S_CO_P_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_CO_Q_DEMAND, ID_QC_S_CO_Q_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PF_ARITH, ID_QC_PF_ARITH);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DF_ARITH, ID_QC_DF_ARITH);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_ARITH, ID_QC_S_ARITH);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_ARITH_FUND, ID_QC_S_ARITH_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_PEAK_DEMAND, ID_QC_S_PEAK_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_PEAK_DEMAND, ID_QC_Q_PEAK_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_PEAK_DEMAND, ID_QC_P_PEAK_DEMAND);
            // ID_QC_P_HARMONIC_UNSIGNED has a tag and GUID of its own, distinct from
            // ID_QC_P_HARMONIC above, so each one round-trips as itself. Neither is an alias of
            // the other.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_HARMONIC_UNSIGNED, ID_QC_P_HARMONIC_UNSIGNED);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_FUND, ID_QC_P_FUND);
            // Twelve integral entries follow, through ID_QC_S_INTG_FUND, each mapping one tag to
            // one GUID. ID_QC_Q_INTG_NEG_FUND is added before ID_QC_Q_INTG_NEG, and the GUID side
            // uses the same order, but either order gives the same lookups.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_INTG, ID_QC_P_INTG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_INTG_POS, ID_QC_P_INTG_POS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_INTG_POS_FUND, ID_QC_P_INTG_POS_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_INTG_NEG, ID_QC_P_INTG_NEG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_INTG_NEG_FUND, ID_QC_P_INTG_NEG_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_INTG, ID_QC_Q_INTG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_INTG_POS, ID_QC_Q_INTG_POS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_INTG_POS_FUND, ID_QC_Q_INTG_POS_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_INTG_NEG_FUND, ID_QC_Q_INTG_NEG_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_INTG_NEG, ID_QC_Q_INTG_NEG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_INTG, ID_QC_S_INTG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_INTG_FUND, ID_QC_S_INTG_FUND);
            // The twelve IVL_INTG entries follow the pattern of the block above with distinct tags
            // and GUIDs, including the same NEG_FUND-before-NEG order for Q.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_IVL_INTG, ID_QC_P_IVL_INTG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_POS, ID_QC_P_IVL_INTG_POS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_POS_FUND, ID_QC_P_IVL_INTG_POS_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_NEG, ID_QC_P_IVL_INTG_NEG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_NEG_FUND, ID_QC_P_IVL_INTG_NEG_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG, ID_QC_Q_IVL_INTG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_POS, ID_QC_Q_IVL_INTG_POS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_POS_FUND, ID_QC_Q_IVL_INTG_POS_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_NEG_FUND, ID_QC_Q_IVL_INTG_NEG_FUND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_NEG, ID_QC_Q_IVL_INTG_NEG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_IVL_INTG, ID_QC_S_IVL_INTG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_S_IVL_INTG_FUND, ID_QC_S_IVL_INTG_FUND);
            // Five one-to-one entries run from here to ID_QC_LINEAR, and the GUID side adds them
            // in the same order.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DAXISFIELD, ID_QC_DAXISFIELD);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_QAXIS, ID_QC_QAXIS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_ROTATIONAL, ID_QC_ROTATIONAL);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DAXIS, ID_QC_DAXIS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_LINEAR, ID_QC_LINEAR);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TRANSFERFUNC, ID_QC_TRANSFERFUNC);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_STATUS, ID_QC_STATUS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_PF_CO_Q_DEMAND, ID_QC_PF_CO_Q_DEMAND);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_Q_PRED_DEMAND, ID_QC_Q_PRED_DEMAND);
            // This tag keeps its own GUID on write, separate from ID_QC_SZERO.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SZERO_FENROBEX_4_BUG, ID_QC_SZERO_FENROBEX_4_BUG);
            // This tag keeps its own GUID on write, separate from ID_QC_SNEG.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_SNEG_FENROBEX_4_BUG, ID_QC_SNEG_FENROBEX_4_BUG);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_RVC_DELTA_USS, ID_QC_RVC_DELTA_USS);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_RVC_DELTA_UMAX, ID_QC_RVC_DELTA_UMAX);
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_DURATION, ID_QC_DURATION);
            // Last tag entry. Once this method returns, the tag side has one key per
            // characteristic and no aliases. Every tag registered here writes a GUID that the GUID
            // side maps back to that same tag. A tag-to-GUID-to-tag trip therefore returns the
            // starting tag. A GUID-to-tag-to-GUID trip does so only for non-alias GUIDs.
            QuantityCharacteristicTagCollection.Add(QuantityCharacteristicsTag.ID_QC_TIME_OFFSET, ID_QC_TIME_OFFSET);
        }

        /// <summary>
        /// Додає значення до колекції GUID Характеристик природи величин.
        /// </summary>
        private void PopulateQuantityCharacteristicGuids()
        {
            // Reading the NONE GUID gives ID_QC_NONE through a normal hit, not through the
            // recovery fallback.
            QuantityCharacteristicGuidCollection.Add(ID_QC_NONE, QuantityCharacteristicsTag.ID_QC_NONE);
            // Each Add here is keyed by a GUID. If two fields held the same GUID value, the second
            // Add would throw ArgumentException, even if they pointed to different tags. A new
            // alias therefore needs a GUID not already in this list.
            QuantityCharacteristicGuidCollection.Add(ID_QC_INSTANTANEOUS, QuantityCharacteristicsTag.ID_QC_INSTANTANEOUS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_SPECTRA, QuantityCharacteristicsTag.ID_QC_SPECTRA);
            QuantityCharacteristicGuidCollection.Add(ID_QC_PEAK, QuantityCharacteristicsTag.ID_QC_PEAK);
            QuantityCharacteristicGuidCollection.Add(ID_QC_RMS, QuantityCharacteristicsTag.ID_QC_RMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_HRMS, QuantityCharacteristicsTag.ID_QC_HRMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FREQUENCY, QuantityCharacteristicsTag.ID_QC_FREQUENCY);
            QuantityCharacteristicGuidCollection.Add(ID_QC_TOTAL_THD, QuantityCharacteristicsTag.ID_QC_TOTAL_THD);
            QuantityCharacteristicGuidCollection.Add(ID_QC_EVEN_THD, QuantityCharacteristicsTag.ID_QC_EVEN_THD);
            QuantityCharacteristicGuidCollection.Add(ID_QC_ODD_THD, QuantityCharacteristicsTag.ID_QC_ODD_THD);
            QuantityCharacteristicGuidCollection.Add(ID_QC_CREST_FACTOR, QuantityCharacteristicsTag.ID_QC_CREST_FACTOR);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FORM_FACTOR, QuantityCharacteristicsTag.ID_QC_FORM_FACTOR);
            QuantityCharacteristicGuidCollection.Add(ID_QC_ARITH_SUM, QuantityCharacteristicsTag.ID_QC_ARITH_SUM);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S0S1, QuantityCharacteristicsTag.ID_QC_S0S1);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S2S1, QuantityCharacteristicsTag.ID_QC_S2S1);
            QuantityCharacteristicGuidCollection.Add(ID_QC_SPOS, QuantityCharacteristicsTag.ID_QC_SPOS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_SNEG, QuantityCharacteristicsTag.ID_QC_SNEG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_SZERO, QuantityCharacteristicsTag.ID_QC_SZERO);
            QuantityCharacteristicGuidCollection.Add(ID_QC_AVG_IMBAL, QuantityCharacteristicsTag.ID_QC_AVG_IMBAL);
            QuantityCharacteristicGuidCollection.Add(ID_QC_TOTAL_THD_RMS, QuantityCharacteristicsTag.ID_QC_TOTAL_THD_RMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_ODD_THD_RMS, QuantityCharacteristicsTag.ID_QC_ODD_THD_RMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_EVEN_THD_RMS, QuantityCharacteristicsTag.ID_QC_EVEN_THD_RMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_TID, QuantityCharacteristicsTag.ID_QC_TID);
            QuantityCharacteristicGuidCollection.Add(ID_QC_TID_RMS, QuantityCharacteristicsTag.ID_QC_TID_RMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_IHRMS, QuantityCharacteristicsTag.ID_QC_IHRMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_SPECTRA_HGROUP, QuantityCharacteristicsTag.ID_QC_SPECTRA_HGROUP);
            QuantityCharacteristicGuidCollection.Add(ID_QC_SPECTRA_IGROUP, QuantityCharacteristicsTag.ID_QC_SPECTRA_IGROUP);
            QuantityCharacteristicGuidCollection.Add(ID_QC_TIF, QuantityCharacteristicsTag.ID_QC_TIF);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_MAG_AVG, QuantityCharacteristicsTag.ID_QC_FLKR_MAG_AVG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_MAX_DVV, QuantityCharacteristicsTag.ID_QC_FLKR_MAX_DVV);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_FREQ_MAX, QuantityCharacteristicsTag.ID_QC_FLKR_FREQ_MAX);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_MAG_MAX, QuantityCharacteristicsTag.ID_QC_FLKR_MAG_MAX);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_WGT_AVG, QuantityCharacteristicsTag.ID_QC_FLKR_WGT_AVG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_SPECTRUM, QuantityCharacteristicsTag.ID_QC_FLKR_SPECTRUM);
            // Primary PST key. With ID_QC_FLKR_PST_2 two lines down, two GUIDs read as
            // ID_QC_FLKR_PST, and writing that tag always emits this field's value.
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PST, QuantityCharacteristicsTag.ID_QC_FLKR_PST);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PLT, QuantityCharacteristicsTag.ID_QC_FLKR_PLT);
            // Alias: a second key for ID_QC_FLKR_PST. Reading either GUID yields the same tag.
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PST_2, QuantityCharacteristicsTag.ID_QC_FLKR_PST);
            // Alias: a second key for ID_QC_FLKR_PLT.
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PLT_2, QuantityCharacteristicsTag.ID_QC_FLKR_PLT);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P, QuantityCharacteristicsTag.ID_QC_P);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q, QuantityCharacteristicsTag.ID_QC_Q);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S, QuantityCharacteristicsTag.ID_QC_S);
            QuantityCharacteristicGuidCollection.Add(ID_QC_PF, QuantityCharacteristicsTag.ID_QC_PF);
            QuantityCharacteristicGuidCollection.Add(ID_QC_DF, QuantityCharacteristicsTag.ID_QC_DF);
            QuantityCharacteristicGuidCollection.Add(ID_QC_K_FACTOR, QuantityCharacteristicsTag.ID_QC_K_FACTOR);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_HARMONIC, QuantityCharacteristicsTag.ID_QC_P_HARMONIC);
            QuantityCharacteristicGuidCollection.Add(ID_QC_TIF_RMS, QuantityCharacteristicsTag.ID_QC_TIF_RMS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PLTSLIDE, QuantityCharacteristicsTag.ID_QC_FLKR_PLTSLIDE);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PILPF, QuantityCharacteristicsTag.ID_QC_FLKR_PILPF);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PIMAX, QuantityCharacteristicsTag.ID_QC_FLKR_PIMAX);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PIROOT, QuantityCharacteristicsTag.ID_QC_FLKR_PIROOT);
            // ID_QC_FLKR_PINST is the numerically built Guid. Its order relative to the
            // neighbouring entries does not matter, because Dictionary keys are unordered.
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PINST, QuantityCharacteristicsTag.ID_QC_FLKR_PINST);
            QuantityCharacteristicGuidCollection.Add(ID_QC_FLKR_PIROOTLPF, QuantityCharacteristicsTag.ID_QC_FLKR_PIROOTLPF);
            QuantityCharacteristicGuidCollection.Add(ID_QC_IT, QuantityCharacteristicsTag.ID_QC_IT);
            QuantityCharacteristicGuidCollection.Add(ID_QC_RMS_DEMAND, QuantityCharacteristicsTag.ID_QC_RMS_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_ANSI_TDF, QuantityCharacteristicsTag.ID_QC_ANSI_TDF);
            // Trace: data carrying ID_QC_TDD_3 hits here through its alias entry and comes back as
            // ID_QC_TDD. GetQuantityCharacteristicGuid(ID_QC_TDD) then returns this field's value,
            // so the written data holds ID_QC_TDD rather than ID_QC_TDD_3. With three read keys,
            // TDD has more than any other tag here.
            QuantityCharacteristicGuidCollection.Add(ID_QC_TDD, QuantityCharacteristicsTag.ID_QC_TDD);
            // Alias for ID_QC_TDD. Three GUIDs now read as this tag, while only the first one is
            // written.
            QuantityCharacteristicGuidCollection.Add(ID_QC_TDD_2, QuantityCharacteristicsTag.ID_QC_TDD);
            // Second alias for ID_QC_TDD.
            QuantityCharacteristicGuidCollection.Add(ID_QC_TDD_3, QuantityCharacteristicsTag.ID_QC_TDD);
            QuantityCharacteristicGuidCollection.Add(ID_QC_RMS_PEAK_DEMAND, QuantityCharacteristicsTag.ID_QC_RMS_PEAK_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_DEMAND, QuantityCharacteristicsTag.ID_QC_P_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_DEMAND, QuantityCharacteristicsTag.ID_QC_Q_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_DEMAND, QuantityCharacteristicsTag.ID_QC_S_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_DF_DEMAND, QuantityCharacteristicsTag.ID_QC_DF_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_PF_DEMAND, QuantityCharacteristicsTag.ID_QC_PF_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_PRED_DEMAND, QuantityCharacteristicsTag.ID_QC_P_PRED_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_PRED_DEMAND, QuantityCharacteristicsTag.ID_QC_S_PRED_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_CO_Q_DEMAND, QuantityCharacteristicsTag.ID_QC_P_CO_Q_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_CO_S_DEMAND, QuantityCharacteristicsTag.ID_QC_P_CO_S_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_CO_P_DEMAND, QuantityCharacteristicsTag.ID_QC_Q_CO_P_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_CO_S_DEMAND, QuantityCharacteristicsTag.ID_QC_Q_CO_S_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_DF_CO_S_DEMAND, QuantityCharacteristicsTag.ID_QC_DF_CO_S_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_PF_CO_S_DEMAND, QuantityCharacteristicsTag.ID_QC_PF_CO_S_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_PF_CO_P_DEMAND, QuantityCharacteristicsTag.ID_QC_PF_CO_P_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_ANGLE_FUND, QuantityCharacteristicsTag.ID_QC_ANGLE_FUND);
            // ID_QC_TEMPERATURE through ID_QC_ACCELERATION come before ID_QC_Q_FUND here but after
            // it on the tag side. Only membership has to match between the two methods, not
            // position.
            QuantityCharacteristicGuidCollection.Add(ID_QC_TEMPERATURE, QuantityCharacteristicsTag.ID_QC_TEMPERATURE);
            QuantityCharacteristicGuidCollection.Add(ID_QC_REL_HUMIDITY, QuantityCharacteristicsTag.ID_QC_REL_HUMIDITY);
            QuantityCharacteristicGuidCollection.Add(ID_QC_ACCELERATION, QuantityCharacteristicsTag.ID_QC_ACCELERATION);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_FUND, QuantityCharacteristicsTag.ID_QC_Q_FUND);
            // Alias for ID_QC_Q_FUND, read-only.
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_FUND_2, QuantityCharacteristicsTag.ID_QC_Q_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_PF_VECTOR, QuantityCharacteristicsTag.ID_QC_PF_VECTOR);
            QuantityCharacteristicGuidCollection.Add(ID_QC_DF_VECTOR, QuantityCharacteristicsTag.ID_QC_DF_VECTOR);
            // Numerically built Guid, matched by value like the rest.
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_VECTOR, QuantityCharacteristicsTag.ID_QC_S_VECTOR);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_VECTOR_FUND, QuantityCharacteristicsTag.ID_QC_S_VECTOR_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_FUND, QuantityCharacteristicsTag.ID_QC_S_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_CO_P_DEMAND, QuantityCharacteristicsTag.ID_QC_S_CO_P_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_CO_Q_DEMAND, QuantityCharacteristicsTag.ID_QC_S_CO_Q_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_PF_ARITH, QuantityCharacteristicsTag.ID_QC_PF_ARITH);
            QuantityCharacteristicGuidCollection.Add(ID_QC_DF_ARITH, QuantityCharacteristicsTag.ID_QC_DF_ARITH);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_ARITH, QuantityCharacteristicsTag.ID_QC_S_ARITH);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_ARITH_FUND, QuantityCharacteristicsTag.ID_QC_S_ARITH_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_PEAK_DEMAND, QuantityCharacteristicsTag.ID_QC_S_PEAK_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_PEAK_DEMAND, QuantityCharacteristicsTag.ID_QC_Q_PEAK_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_PEAK_DEMAND, QuantityCharacteristicsTag.ID_QC_P_PEAK_DEMAND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_HARMONIC_UNSIGNED, QuantityCharacteristicsTag.ID_QC_P_HARMONIC_UNSIGNED);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_FUND, QuantityCharacteristicsTag.ID_QC_P_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_INTG, QuantityCharacteristicsTag.ID_QC_P_INTG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_INTG_POS, QuantityCharacteristicsTag.ID_QC_P_INTG_POS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_INTG_POS_FUND, QuantityCharacteristicsTag.ID_QC_P_INTG_POS_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_INTG_NEG, QuantityCharacteristicsTag.ID_QC_P_INTG_NEG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_INTG_NEG_FUND, QuantityCharacteristicsTag.ID_QC_P_INTG_NEG_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_INTG, QuantityCharacteristicsTag.ID_QC_Q_INTG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_INTG_POS, QuantityCharacteristicsTag.ID_QC_Q_INTG_POS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_INTG_POS_FUND, QuantityCharacteristicsTag.ID_QC_Q_INTG_POS_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_INTG_NEG_FUND, QuantityCharacteristicsTag.ID_QC_Q_INTG_NEG_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_INTG_NEG, QuantityCharacteristicsTag.ID_QC_Q_INTG_NEG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_INTG, QuantityCharacteristicsTag.ID_QC_S_INTG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_INTG_FUND, QuantityCharacteristicsTag.ID_QC_S_INTG_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_IVL_INTG, QuantityCharacteristicsTag.ID_QC_P_IVL_INTG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_IVL_INTG_POS, QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_POS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_IVL_INTG_POS_FUND, QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_POS_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_IVL_INTG_NEG, QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_NEG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_P_IVL_INTG_NEG_FUND, QuantityCharacteristicsTag.ID_QC_P_IVL_INTG_NEG_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_IVL_INTG, QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_IVL_INTG_POS, QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_POS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_IVL_INTG_POS_FUND, QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_POS_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_IVL_INTG_NEG_FUND, QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_NEG_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_IVL_INTG_NEG, QuantityCharacteristicsTag.ID_QC_Q_IVL_INTG_NEG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_IVL_INTG, QuantityCharacteristicsTag.ID_QC_S_IVL_INTG);
            QuantityCharacteristicGuidCollection.Add(ID_QC_S_IVL_INTG_FUND, QuantityCharacteristicsTag.ID_QC_S_IVL_INTG_FUND);
            QuantityCharacteristicGuidCollection.Add(ID_QC_DAXISFIELD, QuantityCharacteristicsTag.ID_QC_DAXISFIELD);
            QuantityCharacteristicGuidCollection.Add(ID_QC_QAXIS, QuantityCharacteristicsTag.ID_QC_QAXIS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_ROTATIONAL, QuantityCharacteristicsTag.ID_QC_ROTATIONAL);
            QuantityCharacteristicGuidCollection.Add(ID_QC_DAXIS, QuantityCharacteristicsTag.ID_QC_DAXIS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_LINEAR, QuantityCharacteristicsTag.ID_QC_LINEAR);
            QuantityCharacteristicGuidCollection.Add(ID_QC_TRANSFERFUNC, QuantityCharacteristicsTag.ID_QC_TRANSFERFUNC);
            QuantityCharacteristicGuidCollection.Add(ID_QC_STATUS, QuantityCharacteristicsTag.ID_QC_STATUS);
            // Maps to its own tag rather than ID_QC_SZERO, so it stays distinct on a round trip.
            QuantityCharacteristicGuidCollection.Add(ID_QC_SZERO_FENROBEX_4_BUG, QuantityCharacteristicsTag.ID_QC_SZERO_FENROBEX_4_BUG);
            // Maps to its own tag rather than ID_QC_SNEG, so it stays distinct on a round trip.
            QuantityCharacteristicGuidCollection.Add(ID_QC_SNEG_FENROBEX_4_BUG, QuantityCharacteristicsTag.ID_QC_SNEG_FENROBEX_4_BUG);
            // These four one-to-one entries run in a different order from the tag side, where
            // ID_QC_TIME_OFFSET comes last, and lookups are unaffected.
            QuantityCharacteristicGuidCollection.Add(ID_QC_TIME_OFFSET, QuantityCharacteristicsTag.ID_QC_TIME_OFFSET);
            QuantityCharacteristicGuidCollection.Add(ID_QC_RVC_DELTA_USS, QuantityCharacteristicsTag.ID_QC_RVC_DELTA_USS);
            QuantityCharacteristicGuidCollection.Add(ID_QC_RVC_DELTA_UMAX, QuantityCharacteristicsTag.ID_QC_RVC_DELTA_UMAX);
            // Last one-to-one entry of the main list. The next two Adds are alias keys with no tag
            // of their own, and the two after them are ordinary one-to-one entries.
            QuantityCharacteristicGuidCollection.Add(ID_QC_DURATION, QuantityCharacteristicsTag.ID_QC_DURATION);
            // Read-only alias. The data is tagged ID_QC_FREQUENCY and written back with the
            // standard frequency GUID.
            QuantityCharacteristicGuidCollection.Add(ID_QC_FREQ_FOR_PQ_5000, QuantityCharacteristicsTag.ID_QC_FREQUENCY);
            // Read-only alias onto ID_QC_SZERO. Data read this way cannot be told apart from
            // ID_QC_SZERO after the lookup. Only IsContainsGuid on the raw GUID, or comparing the
            // GUID directly, preserves the difference.
            QuantityCharacteristicGuidCollection.Add(ID_QC_USIGNAL_FOR_PQ_5000, QuantityCharacteristicsTag.ID_QC_SZERO);
            // Declared late in the field list, but order is irrelevant for lookups. It only needs
            // to be added once.
            QuantityCharacteristicGuidCollection.Add(ID_QC_PF_CO_Q_DEMAND, QuantityCharacteristicsTag.ID_QC_PF_CO_Q_DEMAND);
            // Final Add. If any earlier Add in this method threw, this entry is missing. Reading
            // ID_QC_Q_PRED_DEMAND would then miss and give ID_QC_NONE or throw, while the tag
            // side, filled first, would still write it.
            QuantityCharacteristicGuidCollection.Add(ID_QC_Q_PRED_DEMAND, QuantityCharacteristicsTag.ID_QC_Q_PRED_DEMAND);
        }
    }
}
