/*
 * Defines attributes that tag assemblies and enum members with metadata, plus AttributeHelper
 * extension methods that read that metadata back from an enum value. Most helpers find the enum's
 * field by the name ToString returns, take the first attribute of one type on it, and return a
 * fixed default when the attribute is absent. Untagged members therefore behave as false, empty,
 * -1, None or NotDefined. GetTranslatedCompositeMessage does more: it translates a message pattern
 * and fills it with event detail parameters from a configuration container, formatting dates and
 * replacing enum names with their descriptions.
 */
using System;
using System.Linq;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Common.Attributes
{
    /// <summary>
    /// Assembly-level version stamp; the parameterless and one-argument constructors set the
    /// missing parts to 0.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class UpdateNumberAttribute : Attribute
    {
        private readonly int _updateNumber;
        private readonly int _subVersion;

        public UpdateNumberAttribute()
        {
            _updateNumber = 0;
            _subVersion = 0;
        }

        public UpdateNumberAttribute(int number)
        {
            _updateNumber = number;
            _subVersion = 0;
        }

        public UpdateNumberAttribute(int prime, int sub)
        {
            _updateNumber = prime;
            _subVersion = sub;
        }

        public int UpdateNumber
        {
            get { return _updateNumber; }
        }

        public int UpdateSubVersion
        {
            get { return _subVersion; }
        }

        /// <summary>
        /// Builds a two-part Version with the update number as major and the sub version as minor,
        /// e.g. (7, 2) gives 7.2. A negative value makes the Version constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Version Version()
        {
            return new Version(this.UpdateNumber, this.UpdateSubVersion);
        }
    }

    /// <summary>
    /// Assembly-level attribute carrying one FENROBEXApplicationType, exposed through Type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ServerTypeAttribute : Attribute
    {
        FENROBEXApplicationType _serverType;

        public ServerTypeAttribute(FENROBEXApplicationType type)
        {
            this._serverType = type;
        }

        public FENROBEXApplicationType Type
        {
            get { return _serverType; }
        }
    }

    /// <summary>
    /// Holds a type name as a string; GetType&lt;T&gt; parses it into an enum, and GetTypeString
    /// returns it unchanged. Equality and hash depend only on Type, replacing the field-by-field
    /// comparison of Attribute.
    /// </summary>
    public class TypeAttribute : Attribute
    {
        public TypeAttribute(string type)
        {
            this.Type = type;
        }

        public string Type { get; set; }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            TypeAttribute att = obj as TypeAttribute;
            if (att != null)
            {
                return (Type.Equals(att.Type));
            }
            return false;
        }
    }

    /// <summary>
    /// Describes a translatable message for GetTranslatedCompositeMessage. The pattern code and
    /// DefaultMessage go to TranslationManager.TranslateOrSetDefault, and FallbackMessage is what
    /// the helper returns when the pattern cannot be filled.
    /// </summary>
    public class CompositeMessageAttibute : Attribute
    {
        public CompositeMessageAttibute(string compositeMessagePatternCode, string defaultMessage, string fallbackMessage, bool hasPArameters = true)
        {
            CompositeMessagePatternCode = compositeMessagePatternCode;
            DefaultMessage = defaultMessage;
            FallbackMessage = fallbackMessage;
            HasParameters = hasPArameters;
        }

        /// <summary>
        /// Here the fallback equals the default and HasParameters is false, so
        /// GetTranslatedCompositeMessage returns the translated text without trying to format it.
        /// </summary>
        public CompositeMessageAttibute(string compositeMessagePatternCode, string defaultMessage)
        {
            CompositeMessagePatternCode = compositeMessagePatternCode;
            DefaultMessage = defaultMessage;
            FallbackMessage = defaultMessage;
            HasParameters = false;
        }

        public string CompositeMessagePatternCode { get; set; }

        public string DefaultMessage { get; set; }

        public string FallbackMessage { get; set; }

        public bool HasParameters { get; set; }
    }

    public class FileExtensionAttribute : Attribute
    {
        public FileExtensionAttribute(string fileExtension)
        {
            this.FileExtension = fileExtension;
        }

        public string FileExtension { get; set; }
    }

    /// <summary>
    /// Carries a converter type code read by GetConverterCode; equality and hash use only that
    /// code.
    /// </summary>
    public class ConverterTypeAttribute : Attribute
    {
        public ConverterTypeAttribute(string converterTypeCode)
        {
            this.ConverterTypeCode = converterTypeCode;
        }

        public string ConverterTypeCode { get; private set; }

        public override int GetHashCode()
        {
            return ConverterTypeCode.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ConverterTypeAttribute att = obj as ConverterTypeAttribute;
            if (att != null)
            {
                return (ConverterTypeCode.Equals(att.ConverterTypeCode));
            }
            return false;
        }
    }

    /// <summary>
    /// Flag read by the IsHarmonic extension; two instances are equal when their flags match.
    /// </summary>
    public class IsHarmonicAttribute : Attribute
    {
        public IsHarmonicAttribute(bool isHarmonic)
        {
            this.IsHarmonic = isHarmonic;
        }

        public bool IsHarmonic { get; private set; }

        public override int GetHashCode()
        {
            return IsHarmonic.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            IsHarmonicAttribute att = obj as IsHarmonicAttribute;
            if (att != null)
            {
                return (IsHarmonic.Equals(att.IsHarmonic));
            }
            return false;
        }
    }

    /// <summary>
    /// Carries a GroupParameterMode read by GroupMode, which returns NotDefined for members without
    /// this attribute.
    /// </summary>
    public class GroupChannelModeAttribute : Attribute
    {
        public GroupChannelModeAttribute(GroupParameterMode mode)
        {
            this.Mode = mode;
        }

        public GroupParameterMode Mode { get; set; }
    }

    /// <summary>
    /// Says whether a parameter should be read from the server in normal operation (e.g. measurements list retrieval), or is only used for internal purpos
    /// </summary>
    public class IsServerParameterAttribute : Attribute
    {
        /// <summary>
        /// With no argument IsServerParam is false, the same result the IsServerParam extension
        /// gives for members without the attribute.
        /// </summary>
        public IsServerParameterAttribute(bool isServerParam = false)
        {
            this.IsServerParam = isServerParam;
        }

        public bool IsServerParam { get; private set; }
    }

    /// <summary>
    /// Read by the ShowInUI extension, which treats untagged members as not shown. The setter
    /// changes only the instance in hand: each GetCustomAttributes call builds fresh instances, so
    /// the helpers see the value written in the declaration.
    /// </summary>
    public class ShowInUIAttribute : Attribute
    {
        public ShowInUIAttribute(bool showInUI)
        {
            ShowInUI = showInUI;
        }

        public bool ShowInUI
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Read by IsComponentInternal, which returns false when this attribute is missing.
    /// </summary>
    public class IsInternalComponentAttribute : Attribute
    {
        public IsInternalComponentAttribute(bool isInternalComponent)
        {
            IsInternal = isInternalComponent;
        }

        public bool IsInternal
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Names a parent component as a string. GetParentComponent returns it and IsG5Unit compares it
    /// with "G5", and it is set only through the constructor.
    /// </summary>
    public sealed class SubComponentAttribute : Attribute
    {
        public SubComponentAttribute(string parentComponent)
        {
            ParentComponent = parentComponent;
        }

        public string ParentComponent { get; }
    }

    /// <summary>
    /// Read by IsComponentInvestigation, which returns false for members without it.
    /// </summary>
    public class IsInvestigationComponentAttribute : Attribute
    {
        public IsInvestigationComponentAttribute(bool isInvestigationComponent)
        {
            IsInvestigation = isInvestigationComponent;
        }

        public bool IsInvestigation
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Read by IsPowerOrEnergyParam; the constructor argument becomes IsPowerOrEnergy.
    /// </summary>
    public class IsPowerOrEnergyAttribute : Attribute
    {
        public IsPowerOrEnergyAttribute(bool isNative)
        {
            IsPowerOrEnergy = isNative;
        }

        public bool IsPowerOrEnergy
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Read by IsComponentTake2CycleForFrequencyToSync; with no argument the flag is false.
    /// </summary>
    public class IsTak2CycleForFrequencyToSyncAttribute : Attribute
    {
        public IsTak2CycleForFrequencyToSyncAttribute(bool value = false)
        {
            this.IsTak2CycleForFrequency = value;
        }

        public bool IsTak2CycleForFrequency { get; private set; }
    }

    /// <summary>
    /// Read by IsComponentUseSummaryIfBinaryExists, which returns false when this attribute is
    /// missing.
    /// </summary>
    public class IsUseSummaryIfBinaryExistsAttribute : Attribute
    {
        public IsUseSummaryIfBinaryExistsAttribute(bool isUseSummaryIfBinaryExists)
        {
            IsUseSummaryIfBinaryExists = isUseSummaryIfBinaryExists;
        }

        public bool IsUseSummaryIfBinaryExists
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Carries a ResolutionTypeGroup read by GetResolutionGroup, which returns None when absent;
    /// equality and hash use only that group.
    /// </summary>
    public class ResolutionGroupAttribute : Attribute
    {
        public ResolutionGroupAttribute(ResolutionTypeGroup resolutionType)
        {
            this.ResolutionType = resolutionType;
        }

        public ResolutionTypeGroup ResolutionType { get; private set; }

        public override int GetHashCode()
        {
            return ResolutionType.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ResolutionGroupAttribute att = obj as ResolutionGroupAttribute;
            if (att != null)
            {
                return (ResolutionType.Equals(att.ResolutionType));
            }
            return false;
        }
    }

    /// <summary>
    /// The parameterless constructor sets -1, the same value GetSortOrder returns for untagged
    /// members, so the result cannot tell the two cases apart.
    /// </summary>
    public class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute()
        {
            SortOrder = -1;
        }

        public SortOrderAttribute(int order)
        {
            SortOrder = order;
        }

        public int SortOrder
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Read by IsSupportedPush, which treats untagged members as not supporting push.
    /// </summary>
    public class SupportedPushAttribute : Attribute
    {
        public SupportedPushAttribute(bool value)
        {
            SupportedPush = value;
        }

        public bool SupportedPush
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each helper resolves the enum value to its declaring field by name. A value that is not a
    /// single defined member, such as an undefined number or a combination of flags, has no such
    /// field, and the helpers that test fieldInfo for null then return their default. Attributes
    /// are read with inherit set to false, and only the first one of each type counts.
    /// </summary>
    public static class AttributeHelper
    {
        /// <summary>
        /// Attempts for get type by converting into required type and if fails error code will be returned
        /// </summary>
        /// <typeparam name="T">Required type</typeparam>
        /// <param name="eValue">Current instance of enum</param>
        /// <returns>Type of enum if found and required, else error code or 0 if not required type</returns>
        public static T GetType<T>(this Enum eValue) where T : struct
        {
            T result = default(T);

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(TypeAttribute), false);
            if (!attr.Any())
            {
                return result; // no attributes assigned to enum 
            }

            var value = attr.First() as TypeAttribute;

            // Enum.TryParse<T> accepts member names and numeric strings, and throws
            // ArgumentException at run time when T is not an enum. For example, an attribute Type
            // of "Foo" gives T's member Foo when T defines one, and otherwise default(T), the zero
            // value.
            if (value != null && !Enum.TryParse(value.Type, out result))
            {
                result = default(T);
            }

            return result;
        }

        public static string GetTypeString(this Enum eValue)
        {
            // Returns the raw TypeAttribute string, or empty when the member has none.
            string result = string.Empty;

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(TypeAttribute), false);
            if (!attr.Any())
            {
                return result; // no attributes assigned to enum 
            }

            var value = attr.First() as TypeAttribute;

            if (value != null)
            {
                result = value.Type;
            }

            return result;
        }

        public static bool IsHarmonic(this Enum eValue)
        {
            // False unless the member carries IsHarmonicAttribute(true).
            bool result = false;

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(IsHarmonicAttribute), false);
            if (!attr.Any())
            {
                return result; // no attributes assigned to enum 
            }

            var value = attr.First() as IsHarmonicAttribute;

            if (value != null)
            {
                result = value.IsHarmonic;
            }

            return result;
        }

        /// <summary>
        /// Says whether a parameter should be read from the server in normal operation (e.g. measurements list retrieval), or is only used for internal purpos
        /// </summary>
        /// <param name="eValue"></param>
        /// <returns></returns>
        public static bool IsServerParam(this Enum eValue)
        {
            bool result = false;

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(IsServerParameterAttribute), false);
            if (!attr.Any())
            {
                return result; // no attributes assigned to enum 
            }

            var value = attr.First() as IsServerParameterAttribute;

            if (value != null)
            {
                result = value.IsServerParam;
            }

            return result;
        }

        public static bool IsPowerOrEnergyParam(this Enum eValue)
        {
            // False unless the member carries IsPowerOrEnergyAttribute(true).
            bool result = false;

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(IsPowerOrEnergyAttribute), false);
            if (!attr.Any())
            {
                return result; // no attributes assigned to enum 
            }

            var value = attr.First() as IsPowerOrEnergyAttribute;

            if (value != null)
            {
                result = value.IsPowerOrEnergy;
            }

            return result;
        }

        public static GroupParameterMode GroupMode(this Enum val)
        {
            GroupParameterMode result = GroupParameterMode.NotDefined;

            var attr = val.GetType().GetField(val.ToString())
              .GetCustomAttributes(typeof(GroupChannelModeAttribute), false);
            if (!attr.Any())
            {
                return result; // no attributes assigned to enum 
            }

            var value = attr.First() as GroupChannelModeAttribute;

            if (value != null)
            {
                result = value.Mode;
            }

            return result;
        }

        public static ResolutionTypeGroup GetResolutionGroup(this Enum eValue)
        {
            // None is the result when the member has no ResolutionGroupAttribute.
            ResolutionTypeGroup resolutionTypeGroup = ResolutionTypeGroup.None;

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(ResolutionGroupAttribute), false);
            if (!attr.Any())
            {
                return resolutionTypeGroup; // no attributes assigned to enum 
            }

            var value = attr.First() as ResolutionGroupAttribute;

            if (value != null)
            {
                resolutionTypeGroup = value.ResolutionType;
            }

            return resolutionTypeGroup;
        }

        public static string GetConverterCode(this Enum eValue)
        {
            // Empty when the member has no ConverterTypeAttribute.
            string result = string.Empty;

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(ConverterTypeAttribute), false);
            if (!attr.Any())
            {
                return result; // no attributes assigned to enum 
            }

            var value = attr.First() as ConverterTypeAttribute;

            if (value != null)
            {
                result = value.ConverterTypeCode;
            }

            return result;
        }

        public static string GetFileExtension(this Enum eValue)
        {
            // Empty when there is no FileExtensionAttribute; otherwise the text is returned
            // exactly as declared.
            string fileExtension = string.Empty;

            var attr = eValue.GetType().GetField(eValue.ToString())
              .GetCustomAttributes(typeof(FileExtensionAttribute), false);
            if (!attr.Any())
            {
                return fileExtension; // no attributes assigned to enum 
            }

            var value = attr.First() as FileExtensionAttribute;

            if (value != null)
            {
                fileExtension = value.FileExtension;
            }

            return fileExtension;
        }

        public static int GetSortOrder(this Enum eValue)
        {
            // -1 is returned both when the attribute is missing and when the first attribute found
            // is not a SortOrderAttribute.
            var attr = eValue.GetType().GetField(eValue.ToString()).GetCustomAttributes(typeof(SortOrderAttribute), false);
            if (!attr.Any())
            {
                return -1; // no attributes assigned to enum 
            }

            var value = attr.First() as SortOrderAttribute;

            if (value != null)
            {
                return value.SortOrder;
            }

            return -1; // no attributes assigned to enum 
        }

        /// <summary>
        /// Builds a message for an enum member by translating its CompositeMessageAttibute pattern
        /// and, when it takes parameters, filling the placeholders from the
        /// STD_EVENTS_DETAILS_PARAMETERS list in values. It returns empty without the attribute,
        /// and the translated pattern unformatted when HasParameters is false. It returns
        /// FallbackMessage when the pattern is empty, values is empty, the list is absent or a step
        /// throws outside the inner format catch.
        /// </summary>
        public static string GetTranslatedCompositeMessage(this Enum eValue, ConfigurationParameterAndValueContainer values)
        {
            System.Reflection.FieldInfo fieldInfo = eValue.GetType().GetField(eValue.ToString());
            if (fieldInfo == null)
            {
                return string.Empty;
            }

            var attr = fieldInfo.GetCustomAttributes(typeof(CompositeMessageAttibute), false);
            if (!attr.Any())
            {
                return string.Empty; // no attributes assigned to enum 
            }

            var attribute = attr.First() as CompositeMessageAttibute;
            if (attribute == null)
            {
                return string.Empty;
            }


            string compositeMessage = TranslationManager.Instance.TranslateOrSetDefault(attribute.CompositeMessagePatternCode, attribute.DefaultMessage);
            if (!attribute.HasParameters)
                return compositeMessage;
            if (string.IsNullOrEmpty(compositeMessage))
                return attribute.FallbackMessage;
            // A zero count means there are no parameters to read, so the caller gets the fallback
            // text instead of a pattern with unfilled placeholders.
            if (values.Count == 0)
                return attribute.FallbackMessage;
            try
            {
                ListValuesContainer<string> eventDetailsParameters;
                if (values.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.STD_EVENTS_DETAILS_PARAMETERS, out eventDetailsParameters))
                {
                    // parameters has one slot per list entry, and each slot is filled in order, so
                    // placeholder {i} receives entry i after conversion.
                    var parameters = new string[eventDetailsParameters.Count];

                    for (int i = 0; i < eventDetailsParameters.Count; i++)
                    {
                        // Each entry is tried as a date, then as an integer, then as a member name
                        // of each enum below. For example, ["12", "Abc"] keeps "12" as written and
                        // keeps "Abc" too unless one of the enums defines that name.
                        if (TelroLor.PQZDateTime.TryParse(eventDetailsParameters[i], out var date))
                        {
                            // The parsed date is treated as UTC, converted with the configured
                            // UtcOffset, and printed in the FullDateTimeWithoutNano format.
                            var dataTimeFormat = LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(LocalizationSettings.Enums.DateTimeFormatOptionEnum.FullDateTimeWithoutNano,
                                    true);
                            TelroLor.PQZDateTime convertedToMeasurementTimeZone = (LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(date));
                            parameters[i] = convertedToMeasurementTimeZone.ToString(dataTimeFormat, 0);
                        }
                        else if (!int.TryParse(eventDetailsParameters[i], out int iRes))
                        {
                            // The integer test comes first because Enum.TryParse accepts numeric
                            // strings and would turn any number into an enum value, so numbers
                            // stay as written. The enums are tried in a fixed order, so a name
                            // defined in more than one of them takes the description from the
                            // first match.
                            if (Enum.TryParse<StandardConfigurationEnum>(eventDetailsParameters[i], out StandardConfigurationEnum stcfos))
                            {
                                parameters[i] = stcfos.Description(); //translates enum values in later phases
                            }
                            else if (Enum.TryParse<Group>(eventDetailsParameters[i], out Group groupOs))
                            {
                                parameters[i] = groupOs.Description(); //translates enum values in later phases
                            }
                            else if (Enum.TryParse<FetchingMethodEnum>(eventDetailsParameters[i], out FetchingMethodEnum fetchingMethodEnum))
                            {
                                parameters[i] = fetchingMethodEnum.Description();
                            }
                            else if (Enum.TryParse<PQZStatus>(eventDetailsParameters[i], out PQZStatus pqZStatusEnum))
                            {
                                parameters[i] = pqZStatusEnum.Description();
                            }
                            else if (Enum.TryParse<Events.Enums.EventClass>(eventDetailsParameters[i], out Events.Enums.EventClass eventClassOs))
                            {
                                parameters[i] = eventClassOs.Description(); //translates enum values in later phases
                            }
                            else if (Enum.TryParse<License.FENROBEXLicenseType>(eventDetailsParameters[i], out License.FENROBEXLicenseType license))
                            {
                                parameters[i] = license.Description(); //translates enum values in later phases
                            }
                            else if (Enum.TryParse<FENROBEX.Data.PowerQuality.Enums.ComplianceResultEnum>(eventDetailsParameters[i], out PowerQuality.Enums.ComplianceResultEnum complianceResultEnum))
                            {
                                parameters[i] = complianceResultEnum.Description();
                            }
                            else
                                parameters[i] = eventDetailsParameters[i];
                        }
                        else
                            parameters[i] = eventDetailsParameters[i];
                    }
                    try
                    {
                        // When the pattern refers to more placeholders than there are parameters,
                        // e.g. {2} with two entries, string.Format throws FormatException. The
                        // empty catch then keeps the translated pattern unformatted instead of
                        // switching to the fallback.
                        compositeMessage = string.Format(compositeMessage, parameters);
                    }
                    catch (Exception ex)
                    {
                    }
                    // Turns the two-character sequence backslash-n in the translated text into
                    // real line breaks; this runs whether or not formatting succeeded.
                    compositeMessage = compositeMessage.Replace("\\n", Environment.NewLine);
                }
                else
                {
                    compositeMessage = attribute.FallbackMessage;
                }
            }
            catch (Exception e)
            {
                compositeMessage = attribute.FallbackMessage;
            }

            return compositeMessage;
        }

        /// <summary>
        /// Returns false when the value has no single field or lacks IsInternalComponentAttribute,
        /// and otherwise the attribute's flag.
        /// </summary>
        public static bool IsComponentInternal(this Enum e)
        {
            System.Reflection.FieldInfo fieldInfo = e.GetType().GetField(e.ToString());
            if (fieldInfo == null)
            {
                return false;
            }

            var attr = fieldInfo.GetCustomAttributes(typeof(IsInternalComponentAttribute), false);
            if (!attr.Any())
            {
                return false;
            }

            var attribute = attr.First() as IsInternalComponentAttribute;
            return attribute.IsInternal;
        }

        public static bool IsComponentInvestigation(this Enum e)
        {
            System.Reflection.FieldInfo fieldInfo = e.GetType().GetField(e.ToString());
            if (fieldInfo == null)
            {
                return false;
            }
            var attrInvestigation = fieldInfo.GetCustomAttributes(typeof(IsInvestigationComponentAttribute), false);
            if (!attrInvestigation.Any())
            {
                return false;
            }
            var investigation = attrInvestigation.First() as IsInvestigationComponentAttribute;
            return investigation.IsInvestigation;
        }

        /// <summary>
        /// Returns null, not empty, when there is no field or no SubComponentAttribute, so
        /// IsG5Unit's comparison with "G5" is simply false for such units.
        /// </summary>
        public static string GetParentComponent(this Enum e)
        {
            var fieldInfo = e.GetType().GetField(e.ToString());
            if (fieldInfo == null)
            {
                return null;
            }
            var attrInvestigation = fieldInfo.GetCustomAttributes(typeof(SubComponentAttribute), false);
            if (!attrInvestigation.Any())
            {
                return null;
            }
            var subComponent = attrInvestigation.First() as SubComponentAttribute;
            return subComponent.ParentComponent;
        }

        /// <summary>
        /// A G5 unit: one of the unit types named after G5 (G5, G5Pure, G5UnitByVersion...) or a unit
        /// whose parent component is G5.
        /// </summary>
        public static bool IsG5Unit(this FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum unitType)
        {
            // The name test runs first, so a unit whose member name starts with G5 needs no
            // SubComponentAttribute, and renaming an enum member changes the result.
            return unitType.ToString().StartsWith("G5") || unitType.GetParentComponent() == "G5";
        }

        public static bool IsSupportedPush(this Enum e)
        {
            // Returns false when the value has no single field or lacks SupportedPushAttribute.
            System.Reflection.FieldInfo fieldInfo = e.GetType().GetField(e.ToString());
            if (fieldInfo == null)
            {
                return false;
            }
            var attrSupportedPush = fieldInfo.GetCustomAttributes(typeof(SupportedPushAttribute), false);
            if (!attrSupportedPush.Any())
            {
                return false;
            }
            var supportedPush = attrSupportedPush.First() as SupportedPushAttribute;
            return supportedPush.SupportedPush;
        }

        public static bool IsComponentTake2CycleForFrequencyToSync(this Enum e)
        {
            // Returns false when the value has no single field or lacks
            // IsTak2CycleForFrequencyToSyncAttribute.
            System.Reflection.FieldInfo fieldInfo = e.GetType().GetField(e.ToString());
            if (fieldInfo == null)
            {
                return false;
            }

            var attrTak2CycleForFrequency = fieldInfo.GetCustomAttributes(typeof(IsTak2CycleForFrequencyToSyncAttribute), false);
            if (!attrTak2CycleForFrequency.Any())
            {
                return false;
            }

            var tak2CycleForFrequency = attrTak2CycleForFrequency.First() as IsTak2CycleForFrequencyToSyncAttribute;
            return tak2CycleForFrequency.IsTak2CycleForFrequency;
        }

        public static bool IsComponentUseSummaryIfBinaryExists(this Enum e)
        {
            // Returns false when the value has no single field or lacks
            // IsUseSummaryIfBinaryExistsAttribute.
            System.Reflection.FieldInfo fieldInfo = e.GetType().GetField(e.ToString());
            if (fieldInfo == null)
            {
                return false;
            }

            var attrTak2CycleForFrequency = fieldInfo.GetCustomAttributes(typeof(IsUseSummaryIfBinaryExistsAttribute), false);
            if (!attrTak2CycleForFrequency.Any())
            {
                return false;
            }

            var tak2CycleForFrequency = attrTak2CycleForFrequency.First() as IsUseSummaryIfBinaryExistsAttribute;
            return tak2CycleForFrequency.IsUseSummaryIfBinaryExists;
        }

        public static bool ShowInUI(this Enum e)
        {
            // Returns false when the value has no single field or lacks ShowInUIAttribute.
            System.Reflection.FieldInfo fieldInfo = e.GetType().GetField(e.ToString());
            if (fieldInfo == null)
            {
                return false;
            }

            var attr = fieldInfo.GetCustomAttributes(typeof(ShowInUIAttribute), false);
            if (!attr.Any())
            {
                return false;
            }

            var attribute = attr.First() as ShowInUIAttribute;
            return attribute.ShowInUI;
        }

        /// <summary>
        /// Returns the DescriptionAttribute text of the named public property. The empty catch
        /// swallows any failure: GetProperty returning null for an unknown name, or an empty
        /// attribute array when the property has no description. Either way propertyName itself
        /// comes back.
        /// </summary>
        public static string GetDescriptionOfProperty(Type type, string propertyName)
        {
            string value = propertyName;
            try
            {
                value = ((System.ComponentModel.DescriptionAttribute)type.GetProperty(propertyName).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), true)[0]).Description;
            }
            catch
            {
            }
            return value;
        }


    }
}
