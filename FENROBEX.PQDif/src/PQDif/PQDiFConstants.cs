/*
 * Holds fixed identifiers for records and values: tag strings in GUID text form for header and
 * observation records, and numeric codes for element kinds and physical value types. Everything
 * here is const, so each value is copied into the calling assemblies at compile time. A change
 * made here takes effect in those assemblies only after they are rebuilt.
 */
namespace FENROBEX.PQDif.PQDif
{
    public static class MainHeaderRecordConstants
    {
        /// <summary>
        /// Tags are lowercase, hyphenated GUID text. An ordinal string comparison against the same
        /// GUID in uppercase or braced form does not match, while comparing Guid values parsed from
        /// both forms does.
        /// </summary>
        public const string TAG_VERSION_INFO = "89738607-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_FILE_NAME = "89738608-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_CREATION = "89738609-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_LANGUAGE = "8973860c-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_TITLE = "8973860d-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_AUTHOR = "8973860f-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_OWNER = "89738614-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_APPLICATION = "89738623-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_COMPRESSION_StTYLE_ID = "8973861b-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_COMPRESSION_ALGORITHM_ID = "8973861c-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_CONTAINER = "89738606-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_REC_DATASOURCE = "89738619-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_REC_OBSERVATION = "8973861a-f1c3-11cf-9d89-0080c72e70a3";
        public const string TAG_MONITOR_SETTINGS = "b48d858c-f5f5-11cf-9d89-0080c72e70a3";
    }

    public static class ObservationTags
    {
        public const string TAG_OBSERVATION_NAME = "3d786f8a-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_TIME_CREATE = "3d786f8b-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_TIME_START = "3d786f8c-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_TRIGGERED_METHOD_ID = "3d786f8d-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_TIME_TRIGGERED = "3d786f8e-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_CHANNEL_TRIGGER_IDX = "3d786f8f-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_CHANNEL_DEFN_IDX = "b48d858f-f5f5-11cf-9d89-0080c72e70a3";
        public const string TAG_CHANNEL_INSTANCES = "3d786f91-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_ONE_CHANNEL_INST = "3d786f92-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_SERIES_INSTANCES = "3d786f93-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_ONE_SERIES_INSTANCES = "3d786f94-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_DISTARBANCECATEGORY_ID = "b48d8597-f5f5-11cf-9d89-0080c72e70a3";
        public const string TAG_SERIES_VALUES = "3d786f99-f76e-11cf-9d89-0080c72e70a3";
        public const string TAG_GROUP_CODE = "f90de218-e67b-4cf1-a295-b021a2d46767";
    }

    public static class DataTypeConstants
    {
        /// <summary>
        /// The element kinds 1, 2 and 3 equal RecordType's Collection, Scalar and Vector. A char
        /// converts implicitly to int, so an integer code can be compared with these directly.
        /// </summary>
        public const char COLLECTION = (char)1;
        public const char SCALAR = (char)2;
        public const char VECTOR = (char)3;
        /// <summary>
        /// EMPTY_TYPE, FALSE and EMPTY are all '\0', so a comparison against a zero cannot tell
        /// which of the three was meant.
        /// </summary>
        public const char EMPTY_TYPE = '\0';

        /// <summary>
        /// These are the same numbers as ID_PHYS_TYPE_CHAR1 and ID_PHYS_TYPE_CHAR2.
        /// </summary>
        public const int DATA_TYPE_CHAR = 10;
        public const int DATA_TYPE_UNICODE = 11;

        /// <summary>
        /// These mirror PhysicalDataType one for one, and a change made in only one place lets the
        /// two disagree. The codes are not byte counts: ID_PHYS_TYPE_BOOLEAN4 is 3 and
        /// ID_PHYS_TYPE_INTEGER4 is 22. A size therefore has to come from a lookup on the code, not
        /// from its value.
        /// </summary>
        public const int ID_PHYS_TYPE_BOOLEAN1 = 1;
        public const int ID_PHYS_TYPE_BOOLEAN2 = 2;
        public const int ID_PHYS_TYPE_BOOLEAN4 = 3;
        public const int ID_PHYS_TYPE_CHAR1 = 10;
        public const int ID_PHYS_TYPE_CHAR2 = 11;
        public const int ID_PHYS_TYPE_INTEGER1 = 20;
        public const int ID_PHYS_TYPE_INTEGER2 = 21;
        public const int ID_PHYS_TYPE_INTEGER4 = 22;
        public const int ID_PHYS_TYPE_UNS_INTEGER1 = 30;
        public const int ID_PHYS_TYPE_UNS_INTEGER2 = 31;
        public const int ID_PHYS_TYPE_UNS_INTEGER4 = 32;
        public const int ID_PHYS_TYPE_REAL4 = 40;
        public const int ID_PHYS_TYPE_REAL8 = 41;
        public const int ID_PHYS_TYPE_COMPLEX8 = 42;
        public const int ID_PHYS_TYPE_COMPLEX16 = 43;
        public const int ID_PHYS_TYPE_TIMESTAMPPQDIF = 50;
        public const int ID_PHYS_TYPE_GUID = 60;

        public const char FALSE = '\0';
        public const char TRUE = (char)1;
        public const char EMPTY = '\0';
    }
}
