using System;
using System.Collections.Generic;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// Helpers of the binary writer: tag bytes, the Adler-32 checksum, collection entries, and the
    /// PQDIF identifier (GUID) of each value of the PQDIF enums.
    /// </summary>
    static class PQDifUtils
    {
        /// <summary>
        /// PQDIF identifiers by enum member name. A member with no identifier here is written as
        /// the NONE identifier of its kind.
        /// </summary>
        private static readonly Dictionary<string, string> Identifiers = new Dictionary<string, string>
        {
            { "ID_QC_NONE", "a6b31adf-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_INSTANTANEOUS", "a6b31add-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_SPECTRA", "a6b31ae9-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_PEAK", "a6b31ae2-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_RMS", "a6b31ae5-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_HRMS", "a6b31adc-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FREQUENCY", "07ef68af-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_TOTAL_THD", "a6b31aec-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_EVEN_THD", "a6b31ad4-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_ODD_THD", "a6b31ae0-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_CREST_FACTOR", "a6b31ad2-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FORM_FACTOR", "a6b31adb-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_ARITH_SUM", "a6b31ad0-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_S0S1", "a6b31ae7-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_S2S1", "a6b31ae8-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_SPOS", "a6b31aea-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_SNEG", "d71a4b91-3c92-11d4-9f2c-002078e0b723" },
            { "ID_QC_SZERO", "d71a4b92-3c92-11d4-9f2c-002078e0b723" },
            { "ID_QC_AVG_IMBAL", "a6b31ad1-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_TOTAL_THD_RMS", "f3d216e0-2aa5-11d5-a4b3-444553540000" },
            { "ID_QC_ODD_THD_RMS", "f3d216e1-2aa5-11d5-a4b3-444553540000" },
            { "ID_QC_EVEN_THD_RMS", "f3d216e2-2aa5-11d5-a4b3-444553540000" },
            { "ID_QC_TID", "f3d216e3-2aa5-11d5-a4b3-444553540000" },
            { "ID_QC_TID_RMS", "f3d216e4-2aa5-11d5-a4b3-444553540000" },
            { "ID_QC_IHRMS", "f3d216e5-2aa5-11d5-a4b3-444553540000" },
            { "ID_QC_SPECTRA_HGROUP", "53be6ba8-0789-455b-9a95-da128683dda7" },
            { "ID_QC_SPECTRA_IGROUP", "5e51e006-9c95-4c5e-878f-7ca87c0d2a0e" },
            { "ID_QC_TIF", "a6b31aeb-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FLKR_MAG_AVG", "a6b31ad6-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FLKR_MAX_DVV", "a6b31ad8-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FLKR_FREQ_MAX", "a6b31ad5-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FLKR_MAG_MAX", "a6b31ad7-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FLKR_WGT_AVG", "a6b31ada-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FLKR_SPECTRUM", "a6b31ad9-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_FLKR_PST", "515bf320-71ca-11d4-a4b3-444553540000" },
            { "ID_QC_FLKR_PLT", "515bf321-71ca-11d4-a4b3-444553540000" },
            { "ID_QC_TEMPERATURE", "7ee799fc-19e5-4045-80bb-a449b61dc903" },
            { "ID_QC_P", "a6b31ae1-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_Q", "a6b31ae4-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_S", "a6b31ae6-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_PF", "a6b31ae3-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_DF", "a6b31ad3-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_K_FACTOR", "8786ca11-9113-11d3-b930-0050da2b1f4d" },
            { "ID_QC_P_HARMONIC", "b82b5c80-55c7-11d5-a4b3-444553540000" },
            { "ID_QC_TIF_RMS", "f3d216e6-2aa5-11d5-a4b3-444553540000" },
            { "ID_QC_FLKR_PLTSLIDE", "2257ec05-06ea-4709-b43a-0c00534d554a" },
            { "ID_QC_FLKR_PILPF", "4d693eec-5d1d-4531-993a-793b5356c63d" },
            { "ID_QC_FLKR_PIMAX", "126de61c-6691-4d16-8fdf-46482bca4694" },
            { "ID_QC_FLKR_PIROOT", "e065b621-ffdb-4598-9330-4d09353988b6" },
            { "ID_QC_FLKR_PIROOTLPF", "7d11f283-1ce7-4e58-8af0-79048793b8a7" },
            { "ID_QC_IT", "a6b31ade-b451-11d1-ae17-0060083a2628" },
            { "ID_QC_RMS_DEMAND", "07ef68a0-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_ANSI_TDF", "8786ca10-9113-11d3-b930-0050da2b1f4d" },
            { "ID_QC_TDD", "f3d216e7-2aa5-11d5-b930-444553540000" },
            { "ID_QC_RMS_PEAK_DEMAND", "72e82a44-336c-11d5-a4b3-444553540000" },
            { "ID_QC_P_DEMAND", "07ef68a1-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_Q_DEMAND", "07ef68a2-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_S_DEMAND", "07ef68a3-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_DF_DEMAND", "07ef68a4-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_PF_DEMAND", "07ef68a5-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_P_PRED_DEMAND", "672d0305-7810-11d4-a4b3-444553540000" },
            { "ID_QC_S_PRED_DEMAND", "672d0307-7810-11d4-a4b3-444553540000" },
            { "ID_QC_P_CO_Q_DEMAND", "672d030a-7810-11d4-a4b3-444553540000" },
            { "ID_QC_P_CO_S_DEMAND", "672d030b-7810-11d4-a4b3-444553540000" },
            { "ID_QC_Q_CO_P_DEMAND", "672d030d-7810-11d4-a4b3-444553540000" },
            { "ID_QC_Q_CO_S_DEMAND", "672d030e-7810-11d4-a4b3-444553540000" },
            { "ID_QC_DF_CO_S_DEMAND", "07ef68ad-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_PF_CO_S_DEMAND", "07ef68ae-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_PF_CO_P_DEMAND", "672d0308-7810-11d4-a4b3-444553540000" },
            { "ID_QC_ANGLE_FUND", "672d030f-7810-11d4-a4b3-444553540000" },
            { "ID_QC_Q_FUND", "672d0310-7810-11d4-a4b3-444553540000" },
            { "ID_QC_PF_VECTOR", "672d0311-7810-11d4-a4b3-444553540000" },
            { "ID_QC_DF_VECTOR", "672d0312-7810-11d4-a4b3-444553540000" },
            { "ID_QC_S_VECTOR", "672d0314-7810-11d4-a4b3-444553540000" },
            { "ID_QC_S_VECTOR_FUND", "672d0315-7810-11d4-a4b3-444553540000" },
            { "ID_QC_S_FUND", "672d0316-7810-11d4-a4b3-444553540000" },
            { "ID_QC_S_CO_P_DEMAND", "672d0317-7810-11d4-a4b3-444553540000" },
            { "ID_QC_S_CO_Q_DEMAND", "672d0318-7810-11d4-a4b3-444553540000" },
            { "ID_QC_PF_ARITH", "1c39fb00-a6aa-11d4-a4b3-444553540000" },
            { "ID_QC_DF_ARITH", "1c39fb01-a6aa-11d4-a4b3-444553540000" },
            { "ID_QC_S_ARITH", "1c39fb02-a6aa-11d4-a4b3-444553540000" },
            { "ID_QC_S_ARITH_FUND", "1c39fb03-a6aa-11d4-a4b3-444553540000" },
            { "ID_QC_S_PEAK_DEMAND", "72e82a43-336c-11d5-a4b3-444553540000" },
            { "ID_QC_Q_PEAK_DEMAND", "72e82a42-336c-11d5-a4b3-444553540000" },
            { "ID_QC_P_PEAK_DEMAND", "72e82a41-336c-11d5-a4b3-444553540000" },
            { "ID_QC_P_HARMONIC_UNSIGNED", "b82b5c81-55c7-11d5-a4b3-444553540000" },
            { "ID_QC_P_FUND", "1cdda475-1ebb-42d8-8087-d01b0b5cfa97" },
            { "ID_QC_P_INTG", "07ef68a6-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_P_INTG_POS", "07ef68a7-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_P_INTG_POS_FUND", "672d0300-7810-11d4-a4b3-444553540000" },
            { "ID_QC_P_INTG_NEG", "07ef68a8-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_P_INTG_NEG_FUND", "672d0301-7810-11d4-a4b3-444553540000" },
            { "ID_QC_Q_INTG", "07ef68a9-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_Q_INTG_POS", "07ef68aa-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_Q_INTG_POS_FUND", "672d0303-7810-11d4-a4b3-444553540000" },
            { "ID_QC_Q_INTG_NEG_FUND", "672d0304-7810-11d4-a4b3-444553540000" },
            { "ID_QC_Q_INTG_NEG", "07ef68ab-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_S_INTG", "07ef68ac-9ff5-11d2-b30b-006008b37183" },
            { "ID_QC_S_INTG_FUND", "672d0313-7810-11d4-a4b3-444553540000" },
            { "ID_QC_P_IVL_INTG", "f098a9a0-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_P_IVL_INTG_POS", "f098a9a1-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_P_IVL_INTG_POS_FUND", "f098a9a2-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_P_IVL_INTG_NEG", "f098a9a3-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_P_IVL_INTG_NEG_FUND", "f098a9a4-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_Q_IVL_INTG", "f098a9a5-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_Q_IVL_INTG_POS", "f098a9a6-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_Q_IVL_INTG_POS_FUND", "f098a9a7-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_Q_IVL_INTG_NEG_FUND", "f098a9a8-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_Q_IVL_INTG_NEG", "f098a9a9-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_S_IVL_INTG", "f098a9aa-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_S_IVL_INTG_FUND", "f098a9ab-3ee4-11d5-a4b3-444553540000" },
            { "ID_QC_DAXISFIELD", "d347ba65-e34c-11d4-82d9-00e09872a094" },
            { "ID_QC_QAXIS", "d347ba64-e34c-11d4-82d9-00e09872a094" },
            { "ID_QC_ROTATIONAL", "d347ba62-e34c-11d4-82d9-00e09872a094" },
            { "ID_QC_DAXIS", "d347ba63-e34c-11d4-82d9-00e09872a094" },
            { "ID_QC_LINEAR", "d347ba61-e34c-11d4-82d9-00e09872a094" },
            { "ID_QC_TRANSFERFUNC", "5202bd07-245c-11d5-a4b3-444553540000" },
            { "ID_QC_STATUS", "b82b5c83-55c7-11d5-a4b3-444553540000" },
            { "ID_DISTURB_1159_NONE", "67f6af8f-f753-11cf-9d89-0080c72e70a3" },
            { "ID_DISTURB_1159_TRANSIENT", "67f6af90-f753-11cf-9d89-0080c72e70a3" },
            { "ID_DISTURB_1159_TRANSIENT_IMPULSIVE", "dd56ef60-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO", "dd56ef61-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO", "dd56ef63-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI", "dd56ef64-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_TRANSIENT_OSCILLATORY", "dd56ef65-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ", "dd56ef66-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ", "dd56ef67-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ", "dd56ef68-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR", "67f6af91-f753-11cf-9d89-0080c72e70a3" },
            { "ID_DISTURB_1159_SHORTDUR_INSTANT", "dd56ef69-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_INSTANT_SAG", "dd56ef6a-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL", "dd56ef6b-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_MOMENT", "dd56ef6c-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT", "dd56ef6d-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_MOMENT_SAG", "dd56ef6e-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL", "dd56ef6f-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_TEMP", "dd56ef70-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT", "dd56ef71-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_TEMP_SAG", "dd56ef72-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_SHORTDUR_TEMP_SWELL", "dd56ef73-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_LONGDUR", "67f6af92-f753-11cf-9d89-0080c72e70a3" },
            { "ID_DISTURB_1159_LONGDUR_INTERRUPT", "dd56ef74-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_LONGDUR_SAG", "dd56ef75-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_LONGDUR_SWELL", "dd56ef76-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_IMBALANCE", "dd56ef77-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_POWERFREQVARIATION", "dd56ef7e-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_VOLTAGEFLUCTUATION", "67f6af93-f753-11cf-9d89-0080c72e70a3" },
            { "ID_DISTURB_1159_WAVEDISTORT", "67f6af94-f753-11cf-9d89-0080c72e70a3" },
            { "ID_DISTURB_1159_WAVEDISTORT_DCOFFSET", "dd56ef78-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_WAVEDISTORT_HARMONIC", "dd56ef79-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC", "dd56ef7a-7edd-11d2-b30a-00609789d193" },
            { "ID_DISTURB_1159_WAVEDISTORT_NOISE", "67f6af96-f753-11cf-9d89-0080c72e70a3" },
            { "ID_DISTURB_1159_WAVEDISTORT_NOTCHING", "67f6af95-f753-11cf-9d89-0080c72e70a3" },
            { "ID_SERIES_VALUE_TYPE_VAL", "67f6af97-f753-11cf-9d89-0080c72e70a3" },
            { "ID_SERIES_VALUE_TYPE_TIME", "c690e862-f755-11cf-9d89-0080c72e70a3" },
            { "ID_SERIES_VALUE_TYPE_MIN", "67f6af98-f753-11cf-9d89-0080c72e70a3" },
            { "ID_SERIES_VALUE_TYPE_MAX", "67f6af99-f753-11cf-9d89-0080c72e70a3" },
            { "ID_SERIES_VALUE_TYPE_AVG", "67f6af9a-f753-11cf-9d89-0080c72e70a3" },
            { "ID_QT_VALUELOG", "67f6af82-f753-11cf-9d89-0080c72e70a3" },
            { "ID_QT_WAVEFORM", "67f6af80-f753-11cf-9d89-0080c72e70a3" },
            { "ID_QT_PHASOR", "67f6af81-f753-11cf-9d89-0080c72e70a3" },
            { "MEASURE", "e6b51730-f747-11cf-9d89-0080c72e70a3" },
            { "MANUAL", "e6b51731-f747-11cf-9d89-0080c72e70a3" },
            { "SIMULATE", "e6b51732-f747-11cf-9d89-0080c72e70a3" },
            { "BENCHMARK", "e6b51733-f747-11cf-9d89-0080c72e70a3" },
            { "DEBUG", "e6b51734-f747-11cf-9d89-0080c72e70a3" },
        };

        public static byte[] FromTagToByteArray(string tag)
        {
            return PQDifWriter.FromTagToByteArray(tag);
        }

        /// <summary>
        /// Adler-32 of the bytes, as 4 little-endian bytes.
        /// </summary>
        public static byte[] Calculate(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return BitConverter.GetBytes((b << 16) | a);
        }

        /// <summary>
        /// Writes the 28-byte entry of each element, in order.
        /// </summary>
        public static void WriteCollectionHeaders(BinaryWriter bw, IList<PQDifBinaryElement> elements)
        {
            foreach (PQDifBinaryElement element in elements)
            {
                bw.Write(element.ToByteArray());
            }
        }

        public static string DistarbanceCategoryToString(DisturbanceCategoryID category)
        {
            return Identifier(category, DisturbanceCategoryID.ID_DISTURB_1159_NONE);
        }

        public static string DataSourceTypeToString(DataSourceTypeID type)
        {
            return Identifier(type, DataSourceTypeID.MEASURE);
        }

        public static string SeriesValueTypeToString(SeriesValueType type)
        {
            return Identifier(type, SeriesValueType.ID_SERIES_VALUE_TYPE_VAL);
        }

        public static string QuantityCharacteristicsToString(QuantityCharacteristics characteristics)
        {
            return Identifier(characteristics, QuantityCharacteristics.ID_QC_NONE);
        }

        public static string QuantityTypeIDToString(QuantityTypeID type)
        {
            return Identifier(type, QuantityTypeID.ID_QT_VALUELOG);
        }

        private static string Identifier(Enum value, Enum none)
        {
            string identifier;
            if (Identifiers.TryGetValue(value.ToString(), out identifier))
            {
                return identifier;
            }
            return Identifiers[none.ToString()];
        }
    }
}
