/*
 * Holds a fixed set of PQDIF identifier GUIDs and translates each one to a PQDIFTag enum value and
 * back. The set includes tag identifiers and a few value identifiers such as vendor, equipment,
 * quantity and series value types. Every GUID is a readonly instance field, and
 * PopulateDataSourceCollection copies those fields into two private dictionaries, first the
 * tag-keyed one and then the GUID-keyed one. After that, GetPQDIFTag, TryGetPQDIFTag and
 * ContainsGuid answer from the GUID-keyed map, while GetPQDIFGuid and ContainsTag answer from the
 * tag-keyed map. Nothing in the class removes or replaces an entry once it has been added.
 */
using System;
using System.Collections.Generic;
namespace FENROBEX.PQDif.Common.Tags {
    /// <summary>
    /// Two-way lookup between the standard tag GUIDs and PQDIFTag values. The constructor leaves
    /// both maps empty, so PopulateDataSourceCollection must run once before any Get, TryGet or
    /// Contains call. Until then every Get throws and every TryGet or Contains returns false.
    /// </summary>
    public class PQDIFTags {
        /// <summary>
        /// Keyed by GUID and filled by PopulateGuidCollection. Each GUID may be added only once,
        /// because Dictionary.Add throws ArgumentException on a duplicate key.
        /// </summary>
        Dictionary<Guid, PQDIFTag> _PQDIFGuidCollection;
        /// <summary>
        /// Keyed by tag and filled by PopulateEnumCollection. Each PQDIFTag value may be added only
        /// once, for the same Dictionary.Add reason.
        /// </summary>
        Dictionary<PQDIFTag, Guid> _PQDIFEnumCollection;
        #region Define Guids based on Tag Names
        #region PQDIF DATA SOURCE Tags

        #region data source type id
        /// <summary>
        /// Guid(uint, ushort, ushort, 8 bytes) lays the fields out as text in order. This one
        /// prints as "b48d8581-f5f5-11cf-9d89-0080c72e70a3", and that is the form the lookup error
        /// messages show. These are instance fields, so every PQDIFTags object builds its own
        /// copies when it is constructed.
        /// </summary>
        readonly Guid tagDataSourceTypeID = new Guid(0xb48d8581,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// Each field in this run has the same second field, third field and last eight bytes as
        /// tagDataSourceTypeID, and differs only in the first field, here 0xb48d8582. Guid equality
        /// compares all sixteen bytes, so values one digit apart, like this one and the one above,
        /// are still separate dictionary keys.
        /// </summary>
        readonly Guid tagVendorID = new Guid(0xb48d8582,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagEquipmentID = new Guid(0xb48d8583,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagCustomSourceInfo = new Guid(0xb48d8584,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSerialNumberDS = new Guid(0xb48d8585,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagVersionDS = new Guid(0xb48d8586,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagNameDS = new Guid(0xb48d8587,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagOwnerDS = new Guid(0xb48d8588,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagLocationDS = new Guid(0xb48d8589,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTimeZoneDS = new Guid(0xb48d858a,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagEffective sits in this region but uses 0x62f28183 and 0xf9c4, the same first-field
        /// family as tagUseCalibration and the trigger and calibration fields further down. Regions
        /// only group source text, and the lookup depends on the value alone. Its text form is
        /// "62f28183-f9c4-11cf-9d89-0080c72e70a3".
        /// </summary>
        readonly Guid tagEffective = new Guid(0x62f28183,0xf9c4,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// Built with a 0xe6b517xx first field and 0xf747 second field, the same family as
        /// ID_EQUIP_PUBLIC_ATP (0xe6b5172c) and ID_DS_TYPE_MANUAL (0xe6b51731) declared further
        /// down. They share the trailing eight bytes of the tag fields, so only the first field
        /// tells them apart.
        /// </summary>
        readonly Guid ID_VENDOR_NONE = new Guid(0xe6b51701,0xf747,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagBlank = new Guid(0x89738618,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// The fields from tagBlank to tagTimesSaved use a 0x897386xx first field with 0xf1c3 as
        /// the second field. Declaration order does not follow the numbers: 0x89738607 is declared
        /// after 0x89738618, and tagLastSaved (0x8973860a) comes near the end. Field order only
        /// affects when each value is built during construction, never a lookup.
        /// </summary>
        readonly Guid tagVersionInfo = new Guid(0x89738607,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagFileName = new Guid(0x89738608,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagCreation = new Guid(0x89738609,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagLanguage = new Guid(0x8973860c,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTitle = new Guid(0x8973860d,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagAuthor = new Guid(0x8973860f,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagOwner = new Guid(0x89738614,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagApplication = new Guid(0x89738623,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagCompressionStyleID = new Guid(0x8973861b,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagCompressionChecksum = new Guid(0x8973861d,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagCompressionAlgorithmID = new Guid(0x8973861c,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagContainer, tagRecDataSource and tagRecObservation use the 0x897386xx family, while
        /// tagRecMonitorSettings below uses 0xb48d858c from the 0xb48d85xx family. Anyone comparing
        /// the four tagRec fields by hand should not expect them to share a first-field prefix.
        /// </summary>
        readonly Guid tagContainer = new Guid(0x89738606,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagRecDataSource = new Guid(0x89738619,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagRecObservation = new Guid(0x8973861a,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagRecMonitorSettings = new Guid(0xb48d858c,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagCopyright = new Guid(0x89738615,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTrademarks = new Guid(0x89738616,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSubject = new Guid(0x8973860e,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagKeywords = new Guid(0x89738610,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagComments = new Guid(0x89738611,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagLastSavedBy = new Guid(0x89738612,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagLastSaved = new Guid(0x8973860a,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSecurity = new Guid(0x89738613,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagNotes = new Guid(0x89738617,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTimesSaved = new Guid(0x8973860b,0xf1c3,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region Location
        /// <summary>
        /// tagName (0xB48D85A2) is a different GUID and a different tag from tagNameDS
        /// (0xb48d8587), tagObservationName and tagChannelName. Picking the wrong one still
        /// compiles and yields a registered GUID. A mix-up shows only in the GUID that gets written
        /// or in the tag a read GUID resolves to.
        /// </summary>
        readonly Guid tagName = new Guid(0xB48D85A2, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagAdress1 = new Guid(0xB48D85A3, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagAdress2 = new Guid(0xB48D85A4, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagCity = new Guid(0xB48D85A5, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagState = new Guid(0xB48D85A6, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagPostalCode = new Guid(0xB48D85A7, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagCountry = new Guid(0xB48D85A8, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagPhoneVoice = new Guid(0xB48D85A9, 0xF5F5, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        /// <summary>
        /// tagPhoneFAX and tagEMail switch to the 0x3D786F8x / 0xF76E family, so the fields in this
        /// region do not form one numeric range. This one prints as
        /// "3d786f80-f76e-11cf-9d89-0080c72e70a3", because Guid.ToString writes lowercase hex
        /// whatever case the literal uses.
        /// </summary>
        readonly Guid tagPhoneFAX = new Guid(0x3D786F80, 0xF76E, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagEMail = new Guid(0x3D786F81, 0xF76E, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);

        /// <summary>
        /// This value is registered in both maps like the tags, so it resolves to
        /// PQDIFTag.guidRecordSignaturePQDIF in both directions.
        /// </summary>
        readonly Guid guidRecordSignaturePQDIF = new Guid(0x4a111440, 0xe49f, 0x11cf, 0x99, 0x00, 0x50, 0x51, 0x44, 0x49, 0x46, 0x00);
        #endregion
        #endregion

        #region PQDIF OBSERVATION Tags

        #region monitor serial number
        readonly Guid tagOneChannelSetting = new Guid(0x3d786f9a,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTimeInstalled = new Guid(0x3d786f85,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTimeRemoved = new Guid(0x3d786f86,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagUseCalibration, tagUseTransducer and tagChannelSettingsArray are 0x62f28180 to
        /// 0x62f28182, directly below tagEffective (0x62f28183). A new value in this family must
        /// avoid all of these, as well as the trigger and calibration values from 0x62F28184
        /// upward.
        /// </summary>
        readonly Guid tagUseCalibration = new Guid(0x62f28180,0xf9c4,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagUseTransducer = new Guid(0x62f28181,0xf9c4,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagChannelSettingsArray = new Guid(0x62f28182,0xf9c4,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagNominalFrequency uses its own second field, third field and trailing bytes, and
        /// prints as "0fa118c3-cb4a-11d2-b30b-fe25cb9a1760". ToString keeps the leading zero of the
        /// first field, so error messages always show eight hex digits there. The same trailing
        /// bytes recur in the trigger-module fields and tagSeriesNominalQuantity.
        /// </summary>
        readonly Guid tagNominalFrequency = new Guid(0x0fa118c3,0xcb4a,0x11d2,0xb3,0x0b,0xfe,0x25,0xcb,0x9a,0x17,0x60);
        #endregion

        /// <summary>
        /// tagChannelDefnIdx is 0xB48D858F, between tagOneChannelDefn (0xb48d858e) and
        /// tagChannelName (0xb48d8590). It is declared apart from them, but it belongs to the same
        /// numeric run, and that run must be checked when choosing a new value.
        /// </summary>
        readonly Guid tagChannelDefnIdx = new Guid(0xB48D858F,0xF5F5,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagObservationName = new Guid(0x3D786F8A, 0xF76E, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);

        #region data source settings
        readonly Guid tagOneChannelInst = new Guid(0x3d786f92,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagOneSeriesInstance is 0x3d786f94 and tagSeriesInstances is 0x3d786f93, while
        /// tagOneChannelInst (0x3d786f92) sits one above tagChannelInstances (0x3d786f91). Swapping
        /// these near neighbours makes a lookup return the sibling tag without any error.
        /// </summary>
        readonly Guid tagOneSeriesInstance = new Guid(0x3d786f94,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSeriesInstances = new Guid(0x3d786f93,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region _Disturbance Magnitude
        readonly Guid tagDisturbanceCategoryID = new Guid(0xB48D8597,0xF5F5,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSeriesValues = new Guid(0x3D786F99,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region _Disturbance TimeStart
        /// <summary>
        /// The four time and trigger fields here run from 0x3d786f8b to 0x3d786f8e, but they are
        /// not declared in numeric order: tagTriggerMethodID (0x3d786f8d) comes after
        /// tagTimeTriggered (0x3d786f8e).
        /// </summary>
        readonly Guid tagTimeCreate = new Guid(0x3d786f8b,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTimeStart = new Guid(0x3d786f8c,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTimeTriggered = new Guid(0x3d786f8e,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagTriggerMethodID = new Guid(0x3d786f8d,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// The literal writes lowercase 0x9d where its neighbours write 0x9D. C# hex literals
        /// ignore case, so the byte is the same and this value shares the usual trailing eight
        /// bytes.
        /// </summary>
        readonly Guid ID_EQUIP_PUBLIC_ATP = new Guid(0xe6b5172c,0xf747,0x11cf,0x9d,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region channel definition
        /// <summary>
        /// tagChannelDefns (0xB48D858D) and tagOneChannelDefn (0xb48d858e) differ only in the last
        /// hex digit of the first field. They are still different keys and map to different tags.
        /// </summary>
        readonly Guid tagChannelDefns = new Guid(0xB48D858D,0xF5F5,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagOneChannelDefn = new Guid(0xb48d858e,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagChannelName = new Guid(0xb48d8590,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagPhaseID = new Guid(0xb48d8591,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagGroupName = new Guid(0xb48d8594,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region Quantity Definition
        /// <summary>
        /// tagQuantityMeasuredID is 0xc690e872 with 0xf755, and ID_SERIES_VALUE_TYPE_TIME further
        /// down is 0xc690e862 with the same second field. The two print as "c690e872-f755-..." and
        /// "c690e862-f755-...", one digit apart, which is easy to misread in an error message.
        /// </summary>
        readonly Guid tagQuantityMeasuredID = new Guid(0xc690e872,0xf755,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagQuantityTypeID = new Guid(0xb48d8592,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagQuantitySignificantDigitsID and tagQuantityResolutionID each carry their own trailing
        /// eight bytes, unlike most fields here. All sixteen bytes take part in equality, so only
        /// an exact sixteen-byte match resolves to them.
        /// </summary>
        readonly Guid tagQuantitySignificantDigitsID = new Guid(0xa112f421,0xb111,0x11d2,0x9b,0x37,0x00,0x40,0x05,0x2c,0x2d,0x28);
        readonly Guid tagQuantityResolutionID = new Guid(0xfb228ee0,0xfc8d,0x11d2,0xb4,0x9a,0x00,0x60,0x08,0xb3,0x71,0x83);
        readonly Guid tagValueTypeName = new Guid(0xb48d859d,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagHintGreekPrefixID = new Guid(0xb48d859e,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagHintPreferredUnitsID = new Guid(0xb48d859f,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagHintDefaultDisplayID = new Guid(0xb48d85a0,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagChannelFrequency (0x2747d442) and the tagCharact fields (0x2747d443 to 0x2747d445)
        /// share this family and its trailing bytes. Because 0x2747d441 is an int constant and
        /// 0x2bd0 and 0x11d2 both fit in a short, C# binds this call to Guid(int, short, short,
        /// byte...) instead of the uint/ushort overload. Both overloads give the same sixteen
        /// bytes.
        /// </summary>
        readonly Guid tagProbInterval = new Guid(0x2747d441,0x2bd0,0x11d2,0xae,0x42,0x00,0x60,0x08,0x3a,0x26,0x28);
        readonly Guid tagProbPercentile = new Guid(0x2747d440,0x2bd0,0x11d2,0xae,0x42,0x00,0x60,0x08,0x3a,0x26,0x28);
        /// <summary>
        /// ID_QT_VALUELOG is 0x67f6af82 with 0xf753. That is the same family as the series value
        /// type identifiers 0x67f6af97 to 0x67f6af9a, and all of these are value identifiers kept
        /// in the tag maps.
        /// </summary>
        readonly Guid ID_QT_VALUELOG = new Guid(0x67f6af82,0xf753,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region series definition

        #region series definition
        readonly Guid tagSeriesDefns = new Guid(0xb48d8598,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagOneSeriesDefn = new Guid(0xb48d859a,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid ID_DS_TYPE_MANUAL = new Guid(0xe6b51731,0xf747,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region channel definition
        /// <summary>
        /// tagQuantityUnitsID, tagValueTypeID, tagValueTypeName, the three hint fields and
        /// tagStorageMethodID hold the consecutive values 0xb48d859b to 0xb48d85a1, and tagName
        /// continues at 0xB48D85A2. The run is declared across two regions and out of numeric
        /// order.
        /// </summary>
        readonly Guid tagQuantityUnitsID = new Guid(0xb48d859b,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagValueTypeID = new Guid(0xb48d859c,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagQuantityCharacteristicID = new Guid(0x3d786f9e,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagStorageMethodID = new Guid(0xb48d85a1,0xf5f5,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);

        /// <summary>
        /// VAL, MIN, MAX and AVG are consecutive (0x67f6af97 to 0x67f6af9a), but TIME comes from
        /// the 0xc690e8xx / 0xf755 family. No single numeric range covers all five, so they are
        /// told apart only by an exact match in the maps.
        /// </summary>
        readonly Guid ID_SERIES_VALUE_TYPE_VAL = new Guid(0x67f6af97,0xf753,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid ID_SERIES_VALUE_TYPE_TIME = new Guid(0xc690e862,0xf755,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid ID_SERIES_VALUE_TYPE_MIN = new Guid(0x67f6af98,0xf753,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid ID_SERIES_VALUE_TYPE_MAX = new Guid(0x67f6af99,0xf753,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid ID_SERIES_VALUE_TYPE_AVG = new Guid(0x67f6af9a,0xf753,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #endregion
        #endregion

        #region PQDIF DATA SOURCE Tags

        #region channel definition
        /// <summary>
        /// tagChannelInstances (0x3d786f91) and tagChannelTriggerIdx (0x3d786f8f) belong to the
        /// 0x3d786fxx family, although they are declared under a data-source region title. The
        /// title has no effect on which map or lookup they use.
        /// </summary>
        readonly Guid tagChannelInstances = new Guid(0x3d786f91,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagChannelTriggerIdx = new Guid(0x3d786f8f,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagSeriesNominalQuantity is 0x0FA118C8, one above tagChanTriggerModuleInfo (0x0fa118c7),
        /// and shares its trailing bytes. It prints as "0fa118c8-cb4a-11d2-b30b-fe25cb9a1760".
        /// </summary>
        readonly Guid tagSeriesNominalQuantity = new Guid(0x0FA118C8, 0xCB4A, 0x11D2, 0xB3, 0x0B, 0xFE, 0x25, 0xCB, 0x9A, 0x17, 0x60);
        /// <summary>
        /// tagSettingPhysicalConnection has its own first, second and third fields and trailing
        /// bytes, and its third field, 0x11d3, matches no other field in this class.
        /// </summary>
        readonly Guid tagSettingPhysicalConnection = new Guid(0x9f256ee0,0x803b,0x11d3,0xb9,0x2f,0x00,0x50,0xda,0x2b,0x1f,0x4d);
        readonly Guid tagCharactDuration = new Guid(0x2747d444,0x2bd0,0x11d2,0xae,0x42,0x00,0x60,0x08,0x3a,0x26,0x28);
        readonly Guid tagCharactMagnitude = new Guid(0x2747d443,0x2bd0,0x11d2,0xae,0x42,0x00,0x60,0x08,0x3a,0x26,0x28);
        readonly Guid tagCharactFrequency = new Guid(0x2747d445,0x2bd0,0x11d2,0xae,0x42,0x00,0x60,0x08,0x3a,0x26,0x28);

        #region Trigger logic, Module and Device Information
        /// <summary>
        /// The trigger-module fields count down from 0x0fa118c7 to 0x0fa118c2 as the declarations
        /// go down. tagNominalFrequency takes 0x0fa118c3, between the values of
        /// tagCrossTriggerChanIdx and tagChanTriggerTypeID.
        /// </summary>
        readonly Guid tagChanTriggerModuleInfo = new Guid(0x0fa118c7,0xcb4a,0x11d2,0xb3,0x0b,0xfe,0x25,0xcb,0x9a,0x17,0x60);
        readonly Guid tagChanTriggerModuleName = new Guid(0x0fa118c6,0xcb4a,0x11d2,0xb3,0x0b,0xfe,0x25,0xcb,0x9a,0x17,0x60);
        readonly Guid tagCrossTriggerDeviceName = new Guid(0x0fa118c5,0xcb4a,0x11d2,0xb3,0x0b,0xfe,0x25,0xcb,0x9a,0x17,0x60);
        readonly Guid tagCrossTriggerChanIdx = new Guid(0x0fa118c4,0xcb4a,0x11d2,0xb3,0x0b,0xfe,0x25,0xcb,0x9a,0x17,0x60);
        readonly Guid tagChanTriggerTypeID = new Guid(0x0fa118c2,0xcb4a,0x11d2,0xb3,0x0b,0xfe,0x25,0xcb,0x9a,0x17,0x60);
        readonly Guid tagChannelFrequency = new Guid(0x2747d442,0x2bd0,0x11d2,0xae,0x42,0x00,0x60,0x08,0x3a,0x26,0x28);
        /// <summary>
        /// tagChannelGroupID matches no other family and prints as
        /// "f90de218-e67b-4cf1-a295-b021a2d46767". Its third field, 0x4CF1, differs from the
        /// 0x11cf, 0x11d2 and 0x11d3 seen elsewhere.
        /// </summary>
        readonly Guid tagChannelGroupID = new Guid(0xF90DE218,0xE67B,0x4CF1,0xA2,0x95,0xB0,0x21,0xA2,0xD4,0x67,0x67);
        #endregion

        #endregion

        #region series definition
        /// <summary>
        /// tagSeriesBaseQuantity, tagSeriesScale and tagSeriesOffset are 0x3d786f95 to 0x3d786f97,
        /// directly after tagOneSeriesInstance (0x3d786f94).
        /// </summary>
        readonly Guid tagSeriesBaseQuantity = new Guid(0x3d786f95,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSeriesScale = new Guid(0x3D786F96,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSeriesOffset = new Guid(0x3d786f97,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        /// <summary>
        /// tagSeriesShareChannelIdx and tagSeriesShareSeriesIdx are 0x8973861F and 0x89738620 in
        /// the 0xF1C3 family. They sit next to tagObservationAggregationSerial (0x89738621).
        /// </summary>
        readonly Guid tagSeriesShareChannelIdx = new Guid(0x8973861F,0xF1C3,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagSeriesShareSeriesIdx = new Guid(0x89738620,0xF1C3,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion
        #region ChannelDefinition for XD event
        /// <summary>
        /// The second field is written as 0xF9c4 in mixed case, which is the same number as 0xf9c4,
        /// so these share the family of tagEffective and tagUseCalibration. tagTriggerTypeID
        /// (0x62F28184) is declared after tagTriggerLow (0x62F28185) and tagTriggerHigh
        /// (0x62F28186).
        /// </summary>
        readonly Guid tagTriggerLow = new Guid(0x62F28185, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagTriggerHigh = new Guid(0x62F28186, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagTriggerTypeID = new Guid(0x62F28184, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        /// <summary>
        /// No field in this class holds 0x62F28187, 0x62F28188, 0x62F2818A, 0x62F2818C or
        /// 0x62F2818D with this suffix. A GUID with one of those values read from a file makes
        /// GetPQDIFTag throw and TryGetPQDIFTag return false.
        /// </summary>
        readonly Guid tagXDTransformerTypeID = new Guid(0x62F28189, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagXDMonitorSideRatio = new Guid(0x62F2818B, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagCalOffset = new Guid(0x62F2818E, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagCalRatio = new Guid(0x62F2818F, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagCalMustUseARCal = new Guid(0x62F28190, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagCalApplied = new Guid(0x62F28191, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagCalRecorded = new Guid(0x62F28192, 0xF9c4, 0x11CF, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        readonly Guid tagFullScale = new Guid(0x3d786f87,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagNoiseFloor = new Guid(0x3d786f89,0xf76e,0x11cf,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        #endregion

        #region Serial Number
        /// <summary>
        /// tagObservationSerial is 0x3d786f90 in the 0xF76E family, while
        /// tagObservationAggregationSerial is 0x89738621 in the 0xf1c3 family. The two serial
        /// fields share no prefix.
        /// </summary>
        readonly Guid tagObservationSerial=new Guid(0x3d786f90,0xF76E,0x11CF,0x9D,0x89,0x00,0x80,0xC7,0x2E,0x70,0xA3);
        readonly Guid tagObservationAggregationSerial = new Guid(0x89738621, 0xf1c3, 0x11cf, 0x9D, 0x89, 0x00, 0x80, 0xC7, 0x2E, 0x70, 0xA3);
        #endregion    
        #endregion
        #endregion

        /// <summary>
        /// Allocates empty maps only. Filling them is left to PopulateDataSourceCollection.
        /// </summary>
        public PQDIFTags()
        {
            // Both maps use default capacity and the default equality comparers. Guid compares by
            // value, so a GUID built from file bytes matches a field here when all sixteen bytes
            // agree. Enum keys compare by their underlying number.
            _PQDIFGuidCollection = new Dictionary<Guid, PQDIFTag>();
            // Both maps are private and no member returns them. Only the two populate methods add
            // entries, and nothing in the class removes any.
            _PQDIFEnumCollection = new Dictionary<PQDIFTag, Guid>();

        }

        /// <summary>
        /// Call this exactly once per instance. A second call re-adds keys that are already
        /// present, and the first Add throws ArgumentException. The tag-to-GUID map is filled
        /// first. If that fill throws, the GUID-to-tag map is still empty, and later GUID lookups
        /// fail with it.
        /// </summary>
        public void PopulateDataSourceCollection()
        {
            // If this throws partway, the entries added before the failure remain in the
            // tag-to-GUID map.
            PopulateEnumCollection();
            // Both maps read the same readonly fields. Changing one field's value therefore
            // changes, at once, the GUID written for that tag and the tag that a read GUID
            // resolves to.
            PopulateGuidCollection();
        }

        /// <summary>
        /// Resolves a GUID read from a file to its tag. An unregistered GUID, including Guid.Empty,
        /// throws System.Exception rather than a more specific type. Callers that need to skip
        /// unknown GUIDs should use TryGetPQDIFTag instead.
        /// </summary>
        public PQDIFTag GetPQDIFTag(Guid guid)
        {
            PQDIFTag tag;
            // TryGetValue checks and reads in a single hash lookup. Guid is a struct, so there is
            // no null case. The only miss is a value that was never registered, such as one from
            // the gaps between the families above.
            if (_PQDIFGuidCollection.TryGetValue(guid, out tag))
            {
                return tag;
            }

            // Guid.ToString() uses the default "D" format, for example
            // "b48d8581-f5f5-11cf-9d89-0080c72e70a3".
            throw new Exception("Guid - " + guid.ToString() + " not exist in the collection!");
        }

        /// <summary>
        /// Does not throw for an unknown GUID. In that case it returns false and sets tag to
        /// default(PQDIFTag).
        /// </summary>
        public bool TryGetPQDIFTag(Guid guid, out PQDIFTag tag)
        {
            // Both this method and GetPQDIFTag read only the GUID-keyed map. An entry added only
            // in PopulateEnumCollection is invisible here.
            return _PQDIFGuidCollection.TryGetValue(guid, out tag);
        }

        /// <summary>
        /// Resolves a tag to the GUID that gets written. A tag with no entry throws
        /// System.Exception, including any PQDIFTag value that was never added to the tag-to-GUID
        /// map.
        /// </summary>
        public Guid GetPQDIFGuid(PQDIFTag Tag)
        {
            // Checks the key and then indexes, which is two hash lookups. The throw below relies
            // on the key check, since the indexer alone would raise KeyNotFoundException instead.
            if (_PQDIFEnumCollection.ContainsKey(Tag))
            {
                return _PQDIFEnumCollection[Tag];
            }

            // Tag.ToString() gives the enum member name, or the number if the value has no named
            // member.
            throw new Exception("Tag - " + Tag.ToString() + " not exist in the collection!");
        }


        #region private methods
        /// <summary>
        /// Every GUID added here must be distinct. Two fields holding the same value would make Add
        /// throw ArgumentException and stop the fill partway.
        /// </summary>
        private void PopulateGuidCollection()
        {

            // Only the GUID is a key in this map, so the PQDIFTag on the right may repeat without
            // error. A line that pairs a field with the wrong member, or two fields with the same
            // member, fills without complaint. The only sign is a GUID resolving to an unexpected
            // tag.
            _PQDIFGuidCollection.Add(this.tagDataSourceTypeID, PQDIFTag.tagDataSourceTypeID);
            _PQDIFGuidCollection.Add(this.tagVendorID, PQDIFTag.tagVendorID);
            _PQDIFGuidCollection.Add(this.tagEquipmentID, PQDIFTag.tagEquipmentID);
            _PQDIFGuidCollection.Add(this.tagCustomSourceInfo, PQDIFTag.tagCustomSourceInfo);
            _PQDIFGuidCollection.Add(this.tagSerialNumberDS, PQDIFTag.tagSerialNumberDS);
            _PQDIFGuidCollection.Add(this.tagVersionDS, PQDIFTag.tagVersionDS);
            _PQDIFGuidCollection.Add(this.tagNameDS, PQDIFTag.tagNameDS);
            _PQDIFGuidCollection.Add(this.tagOwnerDS, PQDIFTag.tagOwnerDS);
            _PQDIFGuidCollection.Add(this.tagLocationDS, PQDIFTag.tagLocationDS);
            _PQDIFGuidCollection.Add(this.tagTimeZoneDS, PQDIFTag.tagTimeZoneDS);
            _PQDIFGuidCollection.Add(this.tagEffective, PQDIFTag.tagEffective);

            // A value identifier stored in the same map as the tag identifiers. This means
            // GetPQDIFTag accepts it as well as tag GUIDs.
            _PQDIFGuidCollection.Add(this.ID_VENDOR_NONE, PQDIFTag.ID_VENDOR_NONE);

            _PQDIFGuidCollection.Add(this.tagBlank, PQDIFTag.tagBlank);
            _PQDIFGuidCollection.Add(this.tagVersionInfo, PQDIFTag.tagVersionInfo);
            _PQDIFGuidCollection.Add(this.tagFileName, PQDIFTag.tagFileName);
            _PQDIFGuidCollection.Add(this.tagCreation, PQDIFTag.tagCreation);
            _PQDIFGuidCollection.Add(this.tagLanguage, PQDIFTag.tagLanguage);
            _PQDIFGuidCollection.Add(this.tagTitle, PQDIFTag.tagTitle);
            _PQDIFGuidCollection.Add(this.tagAuthor, PQDIFTag.tagAuthor);
            _PQDIFGuidCollection.Add(this.tagOwner, PQDIFTag.tagOwner);
            _PQDIFGuidCollection.Add(this.tagApplication, PQDIFTag.tagApplication);
            _PQDIFGuidCollection.Add(this.tagCompressionStyleID, PQDIFTag.tagCompressionStyleID);
            _PQDIFGuidCollection.Add(this.tagCompressionAlgorithmID, PQDIFTag.tagCompressionAlgorithmID);
            _PQDIFGuidCollection.Add(this.tagContainer, PQDIFTag.tagContainer);
            _PQDIFGuidCollection.Add(this.tagRecDataSource, PQDIFTag.tagRecDataSource);
            _PQDIFGuidCollection.Add(this.tagRecObservation, PQDIFTag.tagRecObservation);
            _PQDIFGuidCollection.Add(this.tagRecMonitorSettings, PQDIFTag.tagRecMonitorSettings);
            // Registered like a tag, so lookups in either direction accept it.
            _PQDIFGuidCollection.Add(this.guidRecordSignaturePQDIF, PQDIFTag.guidRecordSignaturePQDIF);
            _PQDIFGuidCollection.Add(this.tagCopyright, PQDIFTag.tagCopyright);
            _PQDIFGuidCollection.Add(this.tagTrademarks, PQDIFTag.tagTrademarks);
            _PQDIFGuidCollection.Add(this.tagSubject, PQDIFTag.tagSubject);
            _PQDIFGuidCollection.Add(this.tagKeywords, PQDIFTag.tagKeywords);
            _PQDIFGuidCollection.Add(this.tagComments, PQDIFTag.tagComments);
            _PQDIFGuidCollection.Add(this.tagLastSavedBy, PQDIFTag.tagLastSavedBy);
            _PQDIFGuidCollection.Add(this.tagLastSaved, PQDIFTag.tagLastSaved);
            _PQDIFGuidCollection.Add(this.tagSecurity, PQDIFTag.tagSecurity);
            _PQDIFGuidCollection.Add(this.tagNotes, PQDIFTag.tagNotes);
            _PQDIFGuidCollection.Add(this.tagTimesSaved, PQDIFTag.tagTimesSaved);
            // tagCompressionChecksum is added after tagTimesSaved, apart from the other
            // compression entries near the top. PopulateEnumCollection places it at the same
            // point, which keeps the two lists comparable here.
            _PQDIFGuidCollection.Add(this.tagCompressionChecksum, PQDIFTag.tagCompressionChecksum);
            _PQDIFGuidCollection.Add(this.tagName, PQDIFTag.tagName);
            _PQDIFGuidCollection.Add(this.tagAdress1, PQDIFTag.tagAdress1);
            _PQDIFGuidCollection.Add(this.tagAdress2, PQDIFTag.tagAdress2);
            _PQDIFGuidCollection.Add(this.tagCity, PQDIFTag.tagCity);
            _PQDIFGuidCollection.Add(this.tagState, PQDIFTag.tagState);
            _PQDIFGuidCollection.Add(this.tagPostalCode, PQDIFTag.tagPostalCode);
            _PQDIFGuidCollection.Add(this.tagCountry, PQDIFTag.tagCountry);
            _PQDIFGuidCollection.Add(this.tagPhoneVoice, PQDIFTag.tagPhoneVoice);
            _PQDIFGuidCollection.Add(this.tagPhoneFAX, PQDIFTag.tagPhoneFAX);
            _PQDIFGuidCollection.Add(this.tagEMail, PQDIFTag.tagEMail);
            // From here on the two methods drift in position. For example, this method adds
            // tagChannelSettingsArray before tagNominalFrequency, while PopulateEnumCollection
            // adds them the other way round. When matching the two lists, compare by name.
            _PQDIFGuidCollection.Add(this.tagTimeInstalled, PQDIFTag.tagTimeInstalled);
            _PQDIFGuidCollection.Add(this.tagTimeRemoved, PQDIFTag.tagTimeRemoved);
            _PQDIFGuidCollection.Add(this.tagUseCalibration, PQDIFTag.tagUseCalibration);
            _PQDIFGuidCollection.Add(this.tagUseTransducer, PQDIFTag.tagUseTransducer);
            _PQDIFGuidCollection.Add(this.tagChannelSettingsArray, PQDIFTag.tagChannelSettingsArray);
            _PQDIFGuidCollection.Add(this.tagNominalFrequency, PQDIFTag.tagNominalFrequency);
            _PQDIFGuidCollection.Add(this.tagOneChannelSetting, PQDIFTag.tagOneChannelSetting);
            _PQDIFGuidCollection.Add(this.tagChannelDefnIdx, PQDIFTag.tagChannelDefnIdx);
            _PQDIFGuidCollection.Add(this.tagChannelInstances, PQDIFTag.tagChannelInstances);
            _PQDIFGuidCollection.Add(this.tagChannelTriggerIdx, PQDIFTag.tagChannelTriggerIdx);
            _PQDIFGuidCollection.Add(this.tagDisturbanceCategoryID, PQDIFTag.tagDisturbanceCategoryID);
            _PQDIFGuidCollection.Add(this.tagObservationName, PQDIFTag.tagObservationName);
            _PQDIFGuidCollection.Add(this.tagOneChannelInst, PQDIFTag.tagOneChannelInst);
            _PQDIFGuidCollection.Add(this.tagOneSeriesInstance, PQDIFTag.tagOneSeriesInstance);
            _PQDIFGuidCollection.Add(this.tagSeriesInstances, PQDIFTag.tagSeriesInstances);
            _PQDIFGuidCollection.Add(this.tagSeriesValues, PQDIFTag.tagSeriesValues);
            _PQDIFGuidCollection.Add(this.tagTimeCreate, PQDIFTag.tagTimeCreate);
            _PQDIFGuidCollection.Add(this.tagTimeStart, PQDIFTag.tagTimeStart);
            _PQDIFGuidCollection.Add(this.tagTimeTriggered, PQDIFTag.tagTimeTriggered);
            _PQDIFGuidCollection.Add(this.tagTriggerMethodID, PQDIFTag.tagTriggerMethodID);
            // A value identifier stored in the same map as the tag identifiers.
            _PQDIFGuidCollection.Add(this.ID_EQUIP_PUBLIC_ATP, PQDIFTag.ID_EQUIP_PUBLIC_ATP);

            _PQDIFGuidCollection.Add(this.tagChannelDefns, PQDIFTag.tagChannelDefns);
            _PQDIFGuidCollection.Add(this.tagOneChannelDefn, PQDIFTag.tagOneChannelDefn);
            _PQDIFGuidCollection.Add(this.tagChannelName, PQDIFTag.tagChannelName);
            _PQDIFGuidCollection.Add(this.tagPhaseID, PQDIFTag.tagPhaseID);
            _PQDIFGuidCollection.Add(this.tagGroupName, PQDIFTag.tagGroupName);

            _PQDIFGuidCollection.Add(this.tagQuantityMeasuredID, PQDIFTag.tagQuantityMeasuredID);
            _PQDIFGuidCollection.Add(this.tagQuantityTypeID, PQDIFTag.tagQuantityTypeID);
            _PQDIFGuidCollection.Add(this.tagQuantitySignificantDigitsID, PQDIFTag.tagQuantitySignificantDigitsID);
            _PQDIFGuidCollection.Add(this.tagQuantityResolutionID, PQDIFTag.tagQuantityResolutionID);
            _PQDIFGuidCollection.Add(this.tagValueTypeName, PQDIFTag.tagValueTypeName);
            _PQDIFGuidCollection.Add(this.tagHintGreekPrefixID, PQDIFTag.tagHintGreekPrefixID);
            _PQDIFGuidCollection.Add(this.tagHintPreferredUnitsID, PQDIFTag.tagHintPreferredUnitsID);
            _PQDIFGuidCollection.Add(this.tagHintDefaultDisplayID, PQDIFTag.tagHintDefaultDisplayID);
            _PQDIFGuidCollection.Add(this.tagProbInterval, PQDIFTag.tagProbInterval);

            // A value identifier, kept in the same map as the tags.
            _PQDIFGuidCollection.Add(this.ID_QT_VALUELOG, PQDIFTag.ID_QT_VALUELOG);
            _PQDIFGuidCollection.Add(this.tagSeriesDefns, PQDIFTag.tagSeriesDefns);
            _PQDIFGuidCollection.Add(this.tagOneSeriesDefn, PQDIFTag.tagOneSeriesDefn);
            // A value identifier, kept in the same map as the tags.
            _PQDIFGuidCollection.Add(this.ID_DS_TYPE_MANUAL, PQDIFTag.ID_DS_TYPE_MANUAL);
            _PQDIFGuidCollection.Add(this.tagQuantityUnitsID, PQDIFTag.tagQuantityUnitsID);
            _PQDIFGuidCollection.Add(this.tagValueTypeID, PQDIFTag.tagValueTypeID);
            _PQDIFGuidCollection.Add(this.tagQuantityCharacteristicID, PQDIFTag.tagQuantityCharacteristicID);
            _PQDIFGuidCollection.Add(this.tagStorageMethodID, PQDIFTag.tagStorageMethodID);

            // The series value type identifiers are registered too. This lets a value-type GUID
            // read from a file resolve through GetPQDIFTag like any tag.
            _PQDIFGuidCollection.Add(this.ID_SERIES_VALUE_TYPE_VAL, PQDIFTag.ID_SERIES_VALUE_TYPE_VAL);
            _PQDIFGuidCollection.Add(this.ID_SERIES_VALUE_TYPE_TIME, PQDIFTag.ID_SERIES_VALUE_TYPE_TIME);
            _PQDIFGuidCollection.Add(this.ID_SERIES_VALUE_TYPE_MIN, PQDIFTag.ID_SERIES_VALUE_TYPE_MIN);
            _PQDIFGuidCollection.Add(this.ID_SERIES_VALUE_TYPE_MAX, PQDIFTag.ID_SERIES_VALUE_TYPE_MAX);
            _PQDIFGuidCollection.Add(this.ID_SERIES_VALUE_TYPE_AVG, PQDIFTag.ID_SERIES_VALUE_TYPE_AVG);

            // tagChannelInstances and tagChannelTriggerIdx are declared in the same later region
            // as these fields, but they were already added above, next to tagChannelDefnIdx.
            // Adding either again here would make Add throw ArgumentException.
            _PQDIFGuidCollection.Add(this.tagSeriesNominalQuantity, PQDIFTag.tagSeriesNominalQuantity);
            _PQDIFGuidCollection.Add(this.tagSettingPhysicalConnection, PQDIFTag.tagSettingPhysicalConnection);
            _PQDIFGuidCollection.Add(this.tagCharactDuration, PQDIFTag.tagCharactDuration);
            _PQDIFGuidCollection.Add(this.tagCharactMagnitude, PQDIFTag.tagCharactMagnitude);
            _PQDIFGuidCollection.Add(this.tagCharactFrequency, PQDIFTag.tagCharactFrequency);
            _PQDIFGuidCollection.Add(this.tagChanTriggerModuleInfo, PQDIFTag.tagChanTriggerModuleInfo);
            _PQDIFGuidCollection.Add(this.tagChanTriggerModuleName, PQDIFTag.tagChanTriggerModuleName);
            _PQDIFGuidCollection.Add(this.tagCrossTriggerDeviceName, PQDIFTag.tagCrossTriggerDeviceName);
            _PQDIFGuidCollection.Add(this.tagCrossTriggerChanIdx, PQDIFTag.tagCrossTriggerChanIdx);
            _PQDIFGuidCollection.Add(this.tagChanTriggerTypeID, PQDIFTag.tagChanTriggerTypeID);
            _PQDIFGuidCollection.Add(this.tagChannelFrequency, PQDIFTag.tagChannelFrequency);
            _PQDIFGuidCollection.Add(this.tagChannelGroupID, PQDIFTag.tagChannelGroupID);
            _PQDIFGuidCollection.Add(this.tagSeriesBaseQuantity, PQDIFTag.tagSeriesBaseQuantity);
            _PQDIFGuidCollection.Add(this.tagSeriesScale, PQDIFTag.tagSeriesScale);
            _PQDIFGuidCollection.Add(this.tagSeriesOffset, PQDIFTag.tagSeriesOffset);
            _PQDIFGuidCollection.Add(this.tagSeriesShareChannelIdx, PQDIFTag.tagSeriesShareChannelIdx);
            _PQDIFGuidCollection.Add(this.tagSeriesShareSeriesIdx, PQDIFTag.tagSeriesShareSeriesIdx);

            _PQDIFGuidCollection.Add(this.tagTriggerLow, PQDIFTag.tagTriggerLow);
            _PQDIFGuidCollection.Add(this.tagTriggerHigh, PQDIFTag.tagTriggerHigh);
            _PQDIFGuidCollection.Add(this.tagTriggerTypeID, PQDIFTag.tagTriggerTypeID);
            _PQDIFGuidCollection.Add(this.tagXDTransformerTypeID, PQDIFTag.tagXDTransformerTypeID);
            _PQDIFGuidCollection.Add(this.tagXDMonitorSideRatio, PQDIFTag.tagXDMonitorSideRatio);
            _PQDIFGuidCollection.Add(this.tagCalOffset, PQDIFTag.tagCalOffset);
            _PQDIFGuidCollection.Add(this.tagCalRatio, PQDIFTag.tagCalRatio);
            _PQDIFGuidCollection.Add(this.tagCalMustUseARCal, PQDIFTag.tagCalMustUseARCal);
            _PQDIFGuidCollection.Add(this.tagCalApplied, PQDIFTag.tagCalApplied);
            _PQDIFGuidCollection.Add(this.tagCalRecorded, PQDIFTag.tagCalRecorded);
            _PQDIFGuidCollection.Add(this.tagFullScale, PQDIFTag.tagFullScale);
            _PQDIFGuidCollection.Add(this.tagNoiseFloor, PQDIFTag.tagNoiseFloor);
            // This is the last Add. If an earlier Add throws, the entries above it stay in the map
            // and the rest are never added. GetPQDIFTag then fails for the failing entry and
            // everything after it.
            _PQDIFGuidCollection.Add(this.tagObservationSerial, PQDIFTag.tagObservationSerial);
            _PQDIFGuidCollection.Add(this.tagObservationAggregationSerial, PQDIFTag.tagObservationAggregationSerial);
        }
        #region enumerate collection
        /// <summary>
        /// Every PQDIFTag value added here must be distinct, or Add throws ArgumentException. This
        /// runs first inside PopulateDataSourceCollection.
        /// </summary>
        private void PopulateEnumCollection()
        {
            // Here the tag is the key and the GUID is the value, the reverse of
            // PopulateGuidCollection. A repeated PQDIFTag throws. Two different tags given the
            // same GUID field are accepted, and GetPQDIFGuid would then return that one GUID for
            // both.
            this._PQDIFEnumCollection.Add(PQDIFTag.tagDataSourceTypeID, tagDataSourceTypeID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagVendorID, tagVendorID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagEquipmentID, tagEquipmentID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCustomSourceInfo, tagCustomSourceInfo);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSerialNumberDS, tagSerialNumberDS);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagVersionDS, tagVersionDS);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagNameDS, tagNameDS);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagOwnerDS, tagOwnerDS);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagLocationDS, tagLocationDS);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTimeZoneDS, tagTimeZoneDS);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagEffective, tagEffective);

            // A value identifier, mapped the same way as the tags.
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_VENDOR_NONE, ID_VENDOR_NONE);

            // When adding a tag, add it to both populate methods. A tag present in only one of
            // them makes one lookup direction throw while the other succeeds.
            this._PQDIFEnumCollection.Add(PQDIFTag.tagVersionInfo, tagVersionInfo);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagFileName, tagFileName);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCreation, tagCreation);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagLanguage, tagLanguage);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTitle, tagTitle);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagAuthor, tagAuthor);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagOwner, tagOwner);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagApplication, tagApplication);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCompressionStyleID, tagCompressionStyleID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCompressionAlgorithmID, tagCompressionAlgorithmID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagContainer, tagContainer);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagRecDataSource, tagRecDataSource);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagRecObservation, tagRecObservation);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagRecMonitorSettings, tagRecMonitorSettings);
            // Registered here too, so GetPQDIFGuid can return it when writing.
            this._PQDIFEnumCollection.Add(PQDIFTag.guidRecordSignaturePQDIF, guidRecordSignaturePQDIF);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCopyright, tagCopyright);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTrademarks, tagTrademarks);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSubject, tagSubject);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagKeywords, tagKeywords);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagComments, tagComments);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagLastSavedBy, tagLastSavedBy);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagLastSaved, tagLastSaved);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSecurity, tagSecurity);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagNotes, tagNotes);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTimesSaved, tagTimesSaved);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCompressionChecksum, tagCompressionChecksum);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagName, tagName);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagAdress1, tagAdress1);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagAdress2, tagAdress2);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCity, tagCity);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagState, tagState);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagPostalCode, tagPostalCode);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCountry, tagCountry);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagPhoneVoice, tagPhoneVoice);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagPhoneFAX, tagPhoneFAX);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagEMail, tagEMail);

            this._PQDIFEnumCollection.Add(PQDIFTag.tagTimeInstalled, tagTimeInstalled);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTimeRemoved, tagTimeRemoved);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagUseCalibration, tagUseCalibration);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagUseTransducer, tagUseTransducer);

            this._PQDIFEnumCollection.Add(PQDIFTag.tagNominalFrequency, tagNominalFrequency);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelSettingsArray, tagChannelSettingsArray);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagOneChannelSetting, tagOneChannelSetting);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelDefnIdx, tagChannelDefnIdx);
            // Added here earlier in the sequence than in the GUID map. Order does not matter in
            // either map, because lookups are by key.
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelGroupID, tagChannelGroupID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelInstances, tagChannelInstances);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelTriggerIdx, tagChannelTriggerIdx);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagDisturbanceCategoryID, tagDisturbanceCategoryID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagObservationName, tagObservationName);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagOneChannelInst, tagOneChannelInst);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagOneSeriesInstance, tagOneSeriesInstance);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesValues, tagSeriesValues);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTimeCreate, tagTimeCreate);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTimeStart, tagTimeStart);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTimeTriggered, tagTimeTriggered);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTriggerMethodID, tagTriggerMethodID);
            // With this entry, GetPQDIFGuid(PQDIFTag.ID_EQUIP_PUBLIC_ATP) returns the GUID printed
            // as "e6b5172c-f747-11cf-9d89-0080c72e70a3".
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_EQUIP_PUBLIC_ATP, ID_EQUIP_PUBLIC_ATP);



            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelDefns, tagChannelDefns);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagOneChannelDefn, tagOneChannelDefn);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelName, tagChannelName);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagPhaseID, tagPhaseID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagGroupName, tagGroupName);

            this._PQDIFEnumCollection.Add(PQDIFTag.tagQuantityMeasuredID, tagQuantityMeasuredID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagQuantityTypeID, tagQuantityTypeID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagQuantitySignificantDigitsID, tagQuantitySignificantDigitsID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagQuantityResolutionID, tagQuantityResolutionID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagValueTypeName, tagValueTypeName);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagHintGreekPrefixID, tagHintGreekPrefixID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagHintPreferredUnitsID, tagHintPreferredUnitsID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagHintDefaultDisplayID, tagHintDefaultDisplayID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagProbInterval, tagProbInterval);
            // With this entry, GetPQDIFGuid(PQDIFTag.ID_QT_VALUELOG) returns the GUID printed as
            // "67f6af82-f753-11cf-9d89-0080c72e70a3".
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_QT_VALUELOG, ID_QT_VALUELOG);

            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesDefns, tagSeriesDefns);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagOneSeriesDefn, tagOneSeriesDefn);
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_DS_TYPE_MANUAL, ID_DS_TYPE_MANUAL);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagQuantityUnitsID, tagQuantityUnitsID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagValueTypeID, tagValueTypeID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagQuantityCharacteristicID, tagQuantityCharacteristicID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagStorageMethodID, tagStorageMethodID);

            // The five series value type identifiers get tag-to-GUID entries too. For example,
            // GetPQDIFGuid(PQDIFTag.ID_SERIES_VALUE_TYPE_TIME) returns the GUID printed as
            // "c690e862-f755-11cf-9d89-0080c72e70a3".
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_SERIES_VALUE_TYPE_VAL, ID_SERIES_VALUE_TYPE_VAL);
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_SERIES_VALUE_TYPE_TIME, ID_SERIES_VALUE_TYPE_TIME);
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_SERIES_VALUE_TYPE_MIN, ID_SERIES_VALUE_TYPE_MIN);
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_SERIES_VALUE_TYPE_MAX, ID_SERIES_VALUE_TYPE_MAX);
            this._PQDIFEnumCollection.Add(PQDIFTag.ID_SERIES_VALUE_TYPE_AVG, ID_SERIES_VALUE_TYPE_AVG);

            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesNominalQuantity, tagSeriesNominalQuantity);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSettingPhysicalConnection, tagSettingPhysicalConnection);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCharactDuration, tagCharactDuration);
            // Sits among the characteristic entries here but earlier in the GUID map. Lookups are
            // by key, so the position has no effect.
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesInstances, tagSeriesInstances);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCharactMagnitude, tagCharactMagnitude);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCharactFrequency, tagCharactFrequency);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChanTriggerModuleInfo, tagChanTriggerModuleInfo);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChanTriggerModuleName, tagChanTriggerModuleName);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCrossTriggerDeviceName, tagCrossTriggerDeviceName);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCrossTriggerChanIdx, tagCrossTriggerChanIdx);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChanTriggerTypeID, tagChanTriggerTypeID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagChannelFrequency, tagChannelFrequency);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesBaseQuantity, tagSeriesBaseQuantity);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesScale, tagSeriesScale);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesOffset, tagSeriesOffset);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesShareChannelIdx, tagSeriesShareChannelIdx);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagSeriesShareSeriesIdx, tagSeriesShareSeriesIdx);

            this._PQDIFEnumCollection.Add(PQDIFTag.tagTriggerLow, tagTriggerLow);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTriggerHigh, tagTriggerHigh);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagTriggerTypeID, tagTriggerTypeID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagXDTransformerTypeID, tagXDTransformerTypeID);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagXDMonitorSideRatio, tagXDMonitorSideRatio);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCalOffset, tagCalOffset);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCalRatio, tagCalRatio);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCalMustUseARCal, tagCalMustUseARCal);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCalApplied, tagCalApplied);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagCalRecorded, tagCalRecorded);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagFullScale, tagFullScale);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagNoiseFloor, tagNoiseFloor);

            this._PQDIFEnumCollection.Add(PQDIFTag.tagObservationSerial, tagObservationSerial);
            this._PQDIFEnumCollection.Add(PQDIFTag.tagObservationAggregationSerial, tagObservationAggregationSerial);

        }

        #endregion
        #endregion
        /// <summary>
        /// Returns false for any GUID, Guid.Empty included, until the maps are populated.
        /// </summary>
        internal bool ContainsGuid(Guid guid) {
            // This is internal, so only code in this assembly can call it. It reads the same map
            // as GetPQDIFTag, so a true result means GetPQDIFTag with the same GUID returns
            // without throwing.
            return _PQDIFGuidCollection.ContainsKey(guid);
        }

        /// <summary>
        /// Returns false for every tag until the maps are populated.
        /// </summary>
        internal bool ContainsTag(PQDIFTag Tag) {
            // A true result means GetPQDIFGuid(Tag) returns without throwing. Every key added is a
            // named PQDIFTag member, so an enum value with no named member, such as one made by
            // casting an int, always gives false.
            return _PQDIFEnumCollection.ContainsKey(Tag);
        }
    }
}
