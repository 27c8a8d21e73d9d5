/*
 * Converts job parameter objects to and from a flat dictionary of named, type-tagged string
 * values, and maps a job class name to its job type. The writing side starts at
 * GetParametersInDBFormat, which always converts the shared base fields and then adds the fields
 * of the concrete parameter class, each stored as a JobParametersDBFormat under its own name. Time
 * frames become several TFD_ keys and report parameter values become REPORT_ keys. The reading
 * side starts at GetJobParametersFromDBParameters, which picks the concrete class from a
 * JobTypeEnum and fills the base fields before the type-specific ones. The two sides are linked
 * only by key names and the constants below, so a key renamed on one side must be renamed on the
 * other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Reports;
using System.Globalization;
using CustomExtensions;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common;

using FENROBEX.Server.Common.Jobs;

namespace FENROBEX.DAL.DalComponents.Shared
{
    /// <summary>
    /// Holds no instance state; every member is static, and the string constants are the only data
    /// shared between the writing and reading methods.
    /// </summary>
    class JobParametersTypeConverters
    {
        /// <summary>
        /// Keys for the time frame entries, written by ConvertTimeFrameDetails and read by
        /// ConvertToTimeFrameDetails. The presence of the TFD_TYPE key alone decides whether a time
        /// frame is rebuilt at all, and the other keys are only read for the types that write them.
        /// </summary>
        private static readonly string TIME_FRAME_DETAILS_TYPE = "TFD_TYPE";
        private static readonly string TIME_FRAME_DETAILS_START_TIME = "TFD_StartTimeUTC";
        private static readonly string TIME_FRAME_DETAILS_END_TIME = "TFD_EndTimeUTC";
        private static readonly string TIME_FRAME_DETAILS_START_TIME_OF_DAY = "TFD_StartTimeOfDay";
        private static readonly string TIME_FRAME_DETAILS_END_TIME_OF_DAY = "TFD_EndTimeOfDay";
        private static readonly string TIME_FRAME_DETAILS_END_DAY = "TFD_EndDay";
        private static readonly string TIME_FRAME_DETAILS_START_DAY = "TFD_StartDay";
        /// <summary>
        /// Prefix added to each report parameter name so those entries can share one flat
        /// dictionary with the fixed keys. ConvertToParamValues finds them by this prefix, so no
        /// fixed key may start with it.
        /// </summary>
        private static readonly string REPORT_PREFIX = "REPORT_";

        /// <summary>
        /// One stored parameter: its name, a JobParameterType tag that tells the reader how to
        /// parse the value, and the value as text. The fields are readonly, so an entry is never
        /// changed after it is built, and every dictionary built here keys an entry by the same
        /// string as its Name.
        /// </summary>
        public class JobParametersDBFormat
        {
            public readonly string Name;
            public readonly JobParameterType Type;
            public readonly string Value;

            public JobParametersDBFormat(string paramName, JobParameterType paramType, string paramValue)
            {
                Name = paramName;
                Type = paramType;
                Value = paramValue;
            }
        }

        //Get the Type of the Job from it's class
        public static JobTypeEnum GetClassType(string JobClassName)
        {
            // Maps a class name to a job type by case-sensitive substring match, with the first
            // matching test winning. For example "Jobs.SiteReportGeneratorJob" matches only the
            // ReportGeneratorJob test and gives SiteReportGeneratorJob. A name matching none of
            // the tests gives Undefined, and a null name throws NullReferenceException.
            if (JobClassName.Contains("PQZIPGeneratorJob"))
            {
                return JobTypeEnum.SitePQZIPGeneratorJob;
            }
            else if(JobClassName.Contains("PQDIFGeneratorJob"))
            {
                return JobTypeEnum.SitePQDIFGeneratorJob;
            }
            else if (JobClassName.Contains("NotificationGeneratorJob"))
            {
                return JobTypeEnum.SiteNotificationGeneratorJob;
            }
            else if (JobClassName.Contains("COMTRADEGeneratorJob"))
            {
                return JobTypeEnum.SiteCOMTRADEGeneratorJob;
            }
            else if (JobClassName.Contains("ReportGeneratorJob"))
            {
                return JobTypeEnum.SiteReportGeneratorJob;
            }
            else if (JobClassName.Contains("DeviceFirmwareAndConfigurationUpdateGeneratorJob"))
            {
                return JobTypeEnum.SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob;
            }
            else if (JobClassName.Contains("EnergyMeterJob"))
            {
                return JobTypeEnum.SiteEnergyMeterJob;
            }
            else if (JobClassName.Contains("PriredorEventDetectionJob"))
            {
                return JobTypeEnum.PriredorEventDetectionJob;
            }
            else
            {
                return JobTypeEnum.Undefined;
            }
        }
        #region EnumTo Parameters
        //Get All the Dictionary of a Job parameters
        public static Dictionary<string, JobParametersDBFormat> GetParametersInDBFormat(JobParametersBase JobParameters)
        {
            // A null input yields null rather than an empty dictionary, so callers must handle
            // both.
            if (JobParameters == null)
            {
                return null;
            }
            // The base fields are added before the type-specific ones, so every parameter class
            // carries the shared keys such as isMail, isPopup and isSMS.
            Dictionary<string, JobParametersDBFormat> ParchedParameters = new Dictionary<string, JobParametersDBFormat>();

            Type JobType = JobParameters.GetType();

            //Switch case based on the type of the parameters
            ParchedParameters.AddRange(DBConvertJobParametersBase(JobParameters));

            // The switch compares the exact runtime type name, so a class derived from one of
            // these types, or any other JobParametersBase, gets only the base keys added above.
            switch (JobType.Name)
            {
                case "JobNotificationParameters":
                    ParchedParameters.AddRange(DBConvertJobNotificationParameters(JobParameters as JobNotificationParameters));
                    break;
                case "JobReportParameters":
                    ParchedParameters.AddRange(DBConvertJobReportParameters(JobParameters as JobReportParameters));
                    break;
                case "JobDeviceAndConfigurationParameters":
                    ParchedParameters.AddRange(DBConvertJobDeviceAndConfigurationParameters(JobParameters as JobDeviceAndConfigurationParameters));
                    break;
                case "JobPQDifParameters":
                    ParchedParameters.AddRange(DBConvertJobPQDifParameters(JobParameters as JobPQDifParameters));
                    break;
                case "JobEnergyMeterParameters":
                    ParchedParameters.AddRange(DBConvertJobEnergyMeterParameters(JobParameters as JobEnergyMeterParameters));
                    break;
                case "JobPriredorReportParameters":
                    ParchedParameters.AddRange(DBConvertJobPriredorReportParameters(JobParameters as JobPriredorReportParameters));
                    break;
            }

            return ParchedParameters;
        }

        //Convert DeviceAndConfigurationParameters to db format
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobDeviceAndConfigurationParameters(JobDeviceAndConfigurationParameters parameters)
        {
            // Configuration entries are written only when IsConfigurationUpdateNeeded is set, and
            // firmware entries only when IsFirmwareUpgradeNeeded is set. Within each group an
            // empty or null name or data value is left out. The reader rebuilds both flags from
            // the presence of the name keys alone, so a flagged update with an empty name reads
            // back with its flag false.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();

            if (parameters.IsConfigurationUpdateNeeded)
            {
                JobParametersDBFormat newParameter = new JobParametersDBFormat("ConfigurationName", JobParameterType.String, parameters.ConfigurationName);

                if (!String.IsNullOrEmpty(newParameter.Value))
                {
                    newDictionary.Add("ConfigurationName", newParameter);
                }

                JobParametersDBFormat newParameter2 = new JobParametersDBFormat("ConfigurationData", JobParameterType.String, parameters.ConfigurationData);

                if (!String.IsNullOrEmpty(newParameter2.Value))
                {
                    newDictionary.Add("ConfigurationData", newParameter2);
                }
            }

            if (parameters.IsFirmwareUpgradeNeeded)
            {
                JobParametersDBFormat newParameter = new JobParametersDBFormat("FirmwareName", JobParameterType.String, parameters.FirmwareName);

                if (!String.IsNullOrEmpty(newParameter.Value))
                {
                    newDictionary.Add("FirmwareName", newParameter);
                }

                // The firmware bytes are stored as Base64 text; for example the bytes 1, 2, 3
                // become "AQID". An empty array gives an empty string, which the check below
                // leaves out.
                string firmwareData = ConvertByteArrayTo64String(parameters.FirmwareData);
                JobParametersDBFormat newParameter2 = new JobParametersDBFormat("FirmwareData", JobParameterType.ByteArray, firmwareData);

                if (!String.IsNullOrEmpty(newParameter2.Value))
                {
                    newDictionary.Add("FirmwareData", newParameter2);
                }

                // Written whenever the firmware group is written, even when the firmware name and
                // data were left out, and stored as "True" or "False".
                JobParametersDBFormat newIsDowngradeEnabled = new JobParametersDBFormat("IsDowngradeEnabled", JobParameterType.Bool, parameters.IsDowngradeEnabled.ToString());

                newDictionary.Add("IsDowngradeEnabled", newIsDowngradeEnabled);
            }

            return newDictionary;
        }

        //Convert JobReportParameters to db format
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobReportParameters(JobReportParameters parameters)
        {
            // Builds the report-specific entries: the ReportInfo triple, one REPORT_ entry per
            // parameter value, the optional output format and DoWaitForData.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();

            // Always written, because the reader returns without reading any report field when the
            // ReportInfo key is missing. ConvertReportInfo reads the members of ReportInformation
            // directly, so it must be non-null.
            newDictionary.Add("ReportInfo", ConvertReportInfo("ReportInfo", parameters.ReportInformation));
            // Each report parameter value goes in under its prefixed name, such as
            // "REPORT_Threshold" for a parameter named Threshold.
            newDictionary.AddRange(ConvertParamValues(parameters.ParameterValues));

            if (!String.IsNullOrEmpty(parameters.ReportOutputFormat))
            {
                JobParametersDBFormat newParameter = new JobParametersDBFormat("ReportOutputFormat", JobParameterType.String, parameters.ReportOutputFormat);
                newDictionary.Add("ReportOutputFormat", newParameter);
            }

            // Always written as "True" or "False"; the reader maps unparsable text to false.
            JobParametersDBFormat newParameter2 = new JobParametersDBFormat("DoWaitForData", JobParameterType.Bool, parameters.DoWaitForData.ToString());
            newDictionary.Add("DoWaitForData", newParameter2);

            return newDictionary;
        }

        //Convert JobNotificationParameters to db format
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobNotificationParameters(JobNotificationParameters parameters)
        {
            // Body and Subject are left out when null or empty, and the reader then leaves the
            // matching properties unset.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();

            if (!String.IsNullOrEmpty(parameters.Body))
            {
                JobParametersDBFormat newParameter = new JobParametersDBFormat("Body", JobParameterType.String, parameters.Body);
                newDictionary.Add("Body", newParameter);
            }

            if (!String.IsNullOrEmpty(parameters.Subject))
            {
                JobParametersDBFormat newParameter = new JobParametersDBFormat("Subject", JobParameterType.String, parameters.Subject);
                newDictionary.Add("Subject", newParameter);
            }

            // Always written as "True" or "False", because the reader parses it with
            // Boolean.Parse, which throws on other text.
            JobParametersDBFormat newParameters2 = new JobParametersDBFormat("AllowAttachments", JobParameterType.Bool, parameters.AllowAttachments.ToString());
            newDictionary.Add("AllowAttachments", newParameters2);

            return newDictionary;
        }

        //Convert JobPQDifParameters to db format
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobPQDifParameters(JobPQDifParameters parameters)
        {
            // The only type-specific entry for PQDIF jobs is the PQViewCompatibility flag, written
            // as "True" or "False".
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();

            JobParametersDBFormat newParameters2 = new JobParametersDBFormat("PQViewCompatibility", JobParameterType.Bool, parameters.PQViewCompatibility.ToString());
            newDictionary.Add("PQViewCompatibility", newParameters2);

            return newDictionary;
        }

        //Convert JobEnergyMeterParameters to db format
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobEnergyMeterParameters(JobEnergyMeterParameters parameters)
        {
            // All four entries are always written, including null path values. The two numbers are
            // written with their default ToString, and the reader parses them back as whole
            // numbers.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();

            JobParametersDBFormat newParameter = new JobParametersDBFormat("TOUPath", JobParameterType.String, parameters.TOUPath);
            newDictionary.Add("TOUPath", newParameter);
            JobParametersDBFormat newParameter2 = new JobParametersDBFormat("TemplatePath", JobParameterType.String, parameters.TemplatePath);
            newDictionary.Add("TemplatePath", newParameter2);
            // The reader uses long.TryParse, so a value written as "2" reads back as 2, while text
            // such as "5.5" fails to parse and leaves the property at the value the new object was
            // constructed with.
            JobParametersDBFormat newParameter3 = new JobParametersDBFormat("GMTOffset", JobParameterType.Double, parameters.GMTOffset.ToString());
            newDictionary.Add("GMTOffset", newParameter3);
            JobParametersDBFormat newParameter4 = new JobParametersDBFormat("EnergyRecordDuration", JobParameterType.Double, parameters.EnergyRecordDuration.ToString());
            newDictionary.Add("EnergyRecordDuration", newParameter4);

            return newDictionary;
        }

        //Convert JobPriredorReportParameters to db format
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobPriredorReportParameters(JobPriredorReportParameters parameters)
        {
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();
            // Every entry is always written. SiteName is stored as given, while the three node
            // names and FilePath go through ToString, so those four must be non-null or this
            // throws NullReferenceException.
            JobParametersDBFormat newParameter = new JobParametersDBFormat("SiteName", JobParameterType.String, parameters.SiteName);
            newDictionary.Add("SiteName", newParameter);
            JobParametersDBFormat newParameter2 = new JobParametersDBFormat("PCCNodePhysicalName", JobParameterType.String, parameters.PCCNodePhysicalName.ToString());
            newDictionary.Add("PCCNodePhysicalName", newParameter2);
            JobParametersDBFormat newParameter3 = new JobParametersDBFormat("TFRNodePhysicalName", JobParameterType.String, parameters.TFRNodePhysicalName.ToString());
            newDictionary.Add("TFRNodePhysicalName", newParameter3);
            JobParametersDBFormat newParameter4 = new JobParametersDBFormat("WTGNodePhysicalName", JobParameterType.String, parameters.WTGNodePhysicalName.ToString());
            newDictionary.Add("WTGNodePhysicalName", newParameter4);
            // The six limits are written with their default ToString and read back with
            // double.TryParse; text that does not parse makes the reader throw.
            JobParametersDBFormat newParameter5 = new JobParametersDBFormat("VoltageLowLimit", JobParameterType.Double, parameters.VoltageLowLimit.ToString());
            newDictionary.Add("VoltageLowLimit", newParameter5);
            JobParametersDBFormat newParameter6 = new JobParametersDBFormat("VoltageHighLimit", JobParameterType.Double, parameters.VoltageHighLimit.ToString());
            newDictionary.Add("VoltageHighLimit", newParameter6);
            JobParametersDBFormat newParameter7 = new JobParametersDBFormat("PowerFactorLowLimit", JobParameterType.Double, parameters.PowerFactorLowLimit.ToString());
            newDictionary.Add("PowerFactorLowLimit", newParameter7);
            JobParametersDBFormat newParameter8 = new JobParametersDBFormat("PowerFactorHighLimit", JobParameterType.Double, parameters.PowerFactorHighLimit.ToString());
            newDictionary.Add("PowerFactorHighLimit", newParameter8);
            JobParametersDBFormat newParameter9 = new JobParametersDBFormat("FrequencyLowLimit", JobParameterType.Double, parameters.FrequencyLowLimit.ToString());
            newDictionary.Add("FrequencyLowLimit", newParameter9);
            JobParametersDBFormat newParameter10 = new JobParametersDBFormat("FrequencyHighLimit", JobParameterType.Double, parameters.FrequencyHighLimit.ToString());
            newDictionary.Add("FrequencyHighLimit", newParameter10);
            // Both LVRT lists are joined with ";" by StringUtils.CollectionToString, and the
            // reader splits them back with StringUtils.StringToCollection using the same
            // separator. Each time point is then parsed with TimeSpan.TryParse.
            JobParametersDBFormat newParameter11 = new JobParametersDBFormat("LVRTGridPuValues", JobParameterType.String, StringUtils.CollectionToString(parameters.LVRTGridPuValues, ";"));
            newDictionary.Add("LVRTGridPuValues", newParameter11);
            JobParametersDBFormat newParameter12 = new JobParametersDBFormat("LVRTGridTimePoints", JobParameterType.String, StringUtils.CollectionToString(parameters.LVRTGridTimePoints, ";"));
            newDictionary.Add("LVRTGridTimePoints", newParameter12);
            JobParametersDBFormat newParameter13 = new JobParametersDBFormat("FilePath", JobParameterType.String, parameters.FilePath.ToString());
            newDictionary.Add("FilePath", newParameter13);
            JobParametersDBFormat newParameter14 = new JobParametersDBFormat("DoWaitForData", JobParameterType.Bool, parameters.DoWaitForData.ToString());
            newDictionary.Add("DoWaitForData", newParameter14);

            return newDictionary;
        }

        //Convert JobParameterBase to db format
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobParametersBase(JobParametersBase parameters)
        {
            // Converts the fields that every parameter class shares. Optional text and list fields
            // are left out when empty, while the three notification flags are always written.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();
            JobParametersDBFormat tempParameters;


            // A null time frame writes no TFD_ keys at all. The reader sees the missing TFD_TYPE
            // key and restores TimeFrameDetails as null.
            if (parameters.TimeFrameDetails != null)
            {
                Dictionary<string, JobParametersDBFormat> timeFrameDictionary = ConvertTimeFrameDefinition(parameters.TimeFrameDetails);
                newDictionary.AddRange(timeFrameDictionary);
            }

            // An empty list joins to an empty string and is left out. ConvertStringList throws on
            // a null list, so Components, MailAddresses and SMSPhones must be non-null here.
            tempParameters = ConvertStringList("Components", parameters.Components);
            if (!string.IsNullOrEmpty(tempParameters.Value))
            {
                newDictionary.Add("Components", tempParameters);
            }

            // The template ids are written as comma-joined integers, for example [3, 17] becomes
            // "3,17".
            tempParameters = ConvertIntList("Templates", parameters.Templates);
            if (!string.IsNullOrEmpty(tempParameters.Value))
            {
                newDictionary.Add("Templates", tempParameters);
            }

            if (!String.IsNullOrEmpty(parameters.Prefix))
            {
                tempParameters = new JobParametersDBFormat("Prefix", JobParameterType.String, parameters.Prefix);
                newDictionary.Add("Prefix", tempParameters);
            }

            if (!String.IsNullOrEmpty(parameters.DataRootDirectory))
            {
                tempParameters = new JobParametersDBFormat("DataRootDirectory", JobParameterType.String, parameters.DataRootDirectory);
                newDictionary.Add("DataRootDirectory", tempParameters);
            }

            if (!String.IsNullOrEmpty(parameters.DataContext))
            {
                tempParameters = new JobParametersDBFormat("DataContext", JobParameterType.String, parameters.DataContext);
                newDictionary.Add("DataContext", tempParameters);
            }

            tempParameters = ConvertStringList("MailAddresses", parameters.MailAddresses);
            if (!string.IsNullOrEmpty(tempParameters.Value))
            {
                newDictionary.Add("MailAddresses", tempParameters);
            }

            tempParameters = ConvertStringList("SMSPhones", parameters.SMSPhones);
            if (!string.IsNullOrEmpty(tempParameters.Value))
            {
                newDictionary.Add("SMSPhones", tempParameters);
            }

            // Always written so the reader can tell a stored false from a missing key, although
            // the reader treats a missing key as false as well.
            tempParameters = new JobParametersDBFormat("isMail", JobParameterType.Bool, parameters.isMail.ToString());
            newDictionary.Add("isMail", tempParameters);

            tempParameters = new JobParametersDBFormat("isPopup", JobParameterType.Bool, parameters.isPopup.ToString());
            newDictionary.Add("isPopup", tempParameters);

            tempParameters = new JobParametersDBFormat("isSMS", JobParameterType.Bool, parameters.isSMS.ToString());
            newDictionary.Add("isSMS", tempParameters);

            return newDictionary;
        }

        //Cast a basic type to a db format
        private static Dictionary<string, JobParametersDBFormat> CastValueToDBFormat(string ParameterName, JobParameterType ParameterType, object ParameterValue)
        {
            // Converts one value, tagged with its JobParameterType, into one or more entries.
            // ConvertParamValues is its only caller here, and it reads back a single entry under
            // the same name. The TimeFrameDefinition and ReportParamValueList branches return
            // entries under other keys.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();
            string paramValue;
            JobParametersDBFormat Parameter;

            switch (ParameterType)
            {
                case JobParameterType.TimeFrameDefinition:
                    // Returns the TFD_ entries directly, keyed by the TFD_ constants rather than
                    // by ParameterName.
                    return ConvertTimeFrameDefinition((TimeFrameDefinition)ParameterValue);
                case JobParameterType.DateTime:
                    {
                        // The DateTime is stored as its tick count in invariant culture, so
                        // DateTime.MinValue is stored as "0". DBFormatToValue rebuilds it with new
                        // DateTime(ticks), which gives DateTimeKind.Unspecified.
                        DateTime DateTimeValue = (DateTime)ParameterValue;
                        long ticks = DateTimeValue.Ticks;
                        paramValue = ticks.ToString(CultureInfo.InvariantCulture);
                        Parameter = new JobParametersDBFormat(ParameterName, ParameterType, paramValue);
                        newDictionary.Add(ParameterName, Parameter);
                    }
                    break;
                case JobParameterType.TimeSpan:
                    // A TimeSpan is stored as ticks too; for example 1.5 seconds is 15,000,000
                    // ticks and is stored as "15000000".
                    paramValue = ((TimeSpan)ParameterValue).Ticks.ToString(CultureInfo.InvariantCulture);
                    Parameter = new JobParametersDBFormat(ParameterName, ParameterType, paramValue);
                    newDictionary.Add(ParameterName, Parameter);
                    break;
                case JobParameterType.StringList:
                    newDictionary.Add(ParameterName, ConvertStringList(ParameterName, (List<string>)ParameterValue));
                    break;
                case JobParameterType.IntList:
                    newDictionary.Add(ParameterName, ConvertIntList(ParameterName, (List<int>)ParameterValue));
                    break;
                case JobParameterType.ReportInfo:
                    newDictionary.Add(ParameterName, ConvertReportInfo(ParameterName, (ReportInfo)ParameterValue));
                    break;
                case JobParameterType.ReportParamValueList:
                    // This branch replaces the whole result with the REPORT_-prefixed entries, so
                    // no entry is keyed by ParameterName.
                    newDictionary = ConvertParamValues((List<ReportParamValue>)ParameterValue);
                    break;
                default:
                    // Every other type, including BOOLEAN, DOUBLE and STRING, uses the value's own
                    // ToString, with the invariant culture for formattable values. A null value throws NullReferenceException.
                    Parameter = new JobParametersDBFormat(ParameterName, ParameterType, ParameterValue is IFormattable ? ((IFormattable)ParameterValue).ToString(null, CultureInfo.InvariantCulture) : ParameterValue.ToString());
                    newDictionary.Add(ParameterName, Parameter);
                    break;
            }

            return newDictionary;
        }

        //Convert list Parameters to db format
        private static JobParametersDBFormat ConvertStringList(string name, List<string> list)
        {
            // Joins the items with commas by appending "item," for each and trimming at the end,
            // so ["a", "b"] becomes "a,b," and then "a,b". An empty list gives an empty string,
            // which callers treat as absent. Items must not contain commas, because
            // ConvertToStringList splits on every comma.
            string paramValue = string.Empty;
            
            foreach (string str in list)
            {
                paramValue += (str + ",");
            }

            // TrimEnd removes every trailing comma, not just one, so empty items at the end of the
            // list are dropped as well: ["a", ""] gives "a,," and then "a".
            paramValue = paramValue.TrimEnd(',');

            if (paramValue == null)
            {
                return null;
            }

            JobParametersDBFormat newParameter = new JobParametersDBFormat(name, JobParameterType.StringList, paramValue);

            return newParameter;
        }

        //Convert list Parameters to db format
        private static JobParametersDBFormat ConvertIntList(string name, List<int> list)
        {
            // Converts each integer to text and reuses ConvertStringList for the joining, then
            // re-tags the result as IntList instead of StringList.
            string paramValue = ConvertStringList(name, list.ConvertAll<string>(ConvertIntToString)).Value;
            if (paramValue == null)
            {
                return null;
            }

            JobParametersDBFormat newParameter = new JobParametersDBFormat(name, JobParameterType.IntList, paramValue);

            return newParameter;
        }

        //Convert int to string
        private static string ConvertIntToString(int value)
        {
            // Uses the current culture; plain integers contain no group separators, so the comma
            // joining stays unambiguous.
            return value.ToString();
        }

        //Convert TimeFrame to b db Format
        private static Dictionary<string, JobParametersDBFormat> ConvertTimeFrameDefinition(TimeFrameDefinition definition)
        {
            // Writes the time frame type by its enum name, for example "Weekly", under TFD_TYPE,
            // then adds the detail entries for that type.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();
            JobParametersDBFormat newParameter = new JobParametersDBFormat(TIME_FRAME_DETAILS_TYPE, JobParameterType.String, definition.TimeFrameType.ToString());
            newDictionary.Add(TIME_FRAME_DETAILS_TYPE, newParameter);
            newDictionary.AddRange(ConvertTimeFrameDetails(definition.TimeFrameType, definition.Details));

            return newDictionary;
        }

        //Convert the timeFrameDetails to dB Format depending on the type
        private static Dictionary<string, JobParametersDBFormat> ConvertTimeFrameDetails(TimeFrameDefinition.TimeFrameTypeEnum tfdType, TimeFrameDefinition.TimeFrameDetails tfd)
        {
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();
            JobParametersDBFormat newParameter;
            JobParametersDBFormat newParameter2;
            JobParametersDBFormat newParameter3;
            JobParametersDBFormat newParameter4;
            JobParametersDBFormat newParameter5;
            JobParametersDBFormat newParameter6;

            // Each case casts the details to the class matching the type, so a definition whose
            // Details object is of another class throws InvalidCastException. Each case stores
            // only the keys its reader case needs.
            switch (tfdType)
            {
                case TimeFrameDefinition.TimeFrameTypeEnum.Fixed:
                    {
                        // A fixed frame stores its start and end times as DateTime tick counts,
                        // which the reader parses back with long.Parse.
                        newParameter = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME, JobParameterType.Int, (((TimeFrameDefinition.FixedTimeFrameDetails)tfd).StartTimeUtc.Ticks).ToString());
                        newParameter2 = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_TIME, JobParameterType.Int, (((TimeFrameDefinition.FixedTimeFrameDetails)tfd).EndTimeUtc.Ticks).ToString());
                        newDictionary.Add(TIME_FRAME_DETAILS_START_TIME, newParameter);
                        newDictionary.Add(TIME_FRAME_DETAILS_END_TIME, newParameter2);
                        break;
                    }
                case TimeFrameDefinition.TimeFrameTypeEnum.Daily:
                    {
                        // The time-of-day values are TimeSpan tick counts; 08:00 is 8 × 3,600 ×
                        // 10,000,000 = 288,000,000,000 ticks and is stored as "288000000000".
                        newParameter3 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME_OF_DAY, JobParameterType.Int, (((TimeFrameDefinition.DailyTimeFrameDetails)tfd).StartTimeOfDay.Ticks).ToString());
                        newParameter4 = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_TIME_OF_DAY, JobParameterType.Int, (((TimeFrameDefinition.DailyTimeFrameDetails)tfd).EndTimeOfDay.Ticks).ToString());
                        newDictionary.Add(TIME_FRAME_DETAILS_START_TIME_OF_DAY, newParameter3);
                        newDictionary.Add(TIME_FRAME_DETAILS_END_TIME_OF_DAY, newParameter4);
                        break;
                    }
                case TimeFrameDefinition.TimeFrameTypeEnum.Weekly:
                    {
                        newParameter3 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME_OF_DAY, JobParameterType.Int, (((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).StartTimeOfDay.Ticks).ToString());
                        newParameter4 = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_TIME_OF_DAY, JobParameterType.Int, (((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).EndTimeOfDay.Ticks).ToString());
                        // A weekly frame adds its start and end day numbers to the two times of
                        // day, stored with the default ToString.
                        newParameter5 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_DAY, JobParameterType.Int, (((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).StartDay).ToString());
                        newParameter6 = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_DAY, JobParameterType.Int, (((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).EndDay).ToString());
                        newDictionary.Add(TIME_FRAME_DETAILS_START_TIME_OF_DAY, newParameter3);
                        newDictionary.Add(TIME_FRAME_DETAILS_END_TIME_OF_DAY, newParameter4);
                        newDictionary.Add(TIME_FRAME_DETAILS_START_DAY, newParameter5);
                        newDictionary.Add(TIME_FRAME_DETAILS_END_DAY, newParameter6);
                        break;
                    }

                case TimeFrameDefinition.TimeFrameTypeEnum.Monthly:
                    {
                        // A monthly frame stores only a start time of day and a start day, and its
                        // reader case reads only those two keys.
                        newParameter3 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME_OF_DAY, JobParameterType.Int, (((TimeFrameDefinition.MonthlyTimeFrameDetails)tfd).StartTimeOfDay.Ticks).ToString());
                        newParameter5 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_DAY, JobParameterType.Int, (((TimeFrameDefinition.MonthlyTimeFrameDetails)tfd).StartDay).ToString());
                        newDictionary.Add(TIME_FRAME_DETAILS_START_TIME_OF_DAY, newParameter3);
                        newDictionary.Add(TIME_FRAME_DETAILS_START_DAY, newParameter5);
                        break;
                    }
                default:
                    // Any other time frame type throws, so no partial time frame is written.
                    throw new NotSupportedException("Cannot convert this TimeFrameDetails");
            }

            return newDictionary;
        }

        //Convert the ReportInfo to dB Format
        private static JobParametersDBFormat ConvertReportInfo(string name, ReportInfo reportInfo)
        {
            // Packs the three ReportInfo fields into one ';'-separated string, such as
            // "A.MyReport;lib.dll;X1". A field containing ';' would shift the others when
            // ConvertToReportInfo splits the value by position.
            string paramValue = reportInfo.ReportClassTypeFullName + ";" + reportInfo.AssemblyPath + ";" + reportInfo.Code;

            if (paramValue == null)
            {
                return null;
            }

            // The entry is tagged ReportParamValueList. The reader never passes it to
            // DBFormatToValue; GetJobReportParameters finds it by the ReportInfo key and splits
            // the value itself.
            JobParametersDBFormat newParameter = new JobParametersDBFormat(name, JobParameterType.ReportParamValueList, paramValue);

            return newParameter;
        }

        //Convert the report parameter values to dB Format
        private static Dictionary<string, JobParametersDBFormat> ConvertParamValues(List<ReportParamValue> ParameterValue)
        {
            // Turns each report parameter into one entry keyed by REPORT_ plus its name. Two
            // parameters with the same name make Dictionary.Add throw ArgumentException, and a
            // null list throws in the foreach.
            Dictionary<string, JobParametersDBFormat> newDictionary = new Dictionary<string, JobParametersDBFormat>();

            foreach (ReportParamValue rParam in ParameterValue)
            {
                string newName = REPORT_PREFIX + rParam.Name;

                // The report parameter type is mapped to JobParameterType by its enum name, so
                // each name used must exist in both enums or Enum.Parse throws ArgumentException.
                JobParameterType Type = (JobParameterType)Enum.Parse(typeof(JobParameterType), rParam.Type.ToString());

                // The value is converted under the unprefixed name and looked up again by that
                // name, which only works for types whose conversion returns a single entry keyed
                // by the given name.
                string Value = CastValueToDBFormat(rParam.Name, Type, rParam.Value)[rParam.Name].Value;

                JobParametersDBFormat newParameter = new JobParametersDBFormat(newName, Type, Value);
                newDictionary.Add(newName, newParameter);
            }

            return newDictionary;
        }

        #endregion

        #region String to Enum and back
        #region DB Format to P-Value

        //Convert DbFormat to P-Value
        private static object DBFormatToValue(JobParameterType type, string value)
        {
            // Parses a stored value back into a boxed value according to its type tag; it is used
            // for report parameter values only. Numeric types other than Int parse with the
            // invariant culture, matching how CastValueToDBFormat writes formattable values. Text
            // that does not parse throws FormatException.
            switch (type)
            {
                case JobParameterType.Bool:
                    return Boolean.Parse(value);
                case JobParameterType.Char:
                    return Char.Parse(value);
                case JobParameterType.DateTime:
                    // Rebuilds the DateTime from its tick count, the inverse of the DateTime
                    // branch in CastValueToDBFormat.
                    return new DateTime(long.Parse(value));
                case JobParameterType.Decimal:
                    return Decimal.Parse(value,CultureInfo.InvariantCulture);
                case JobParameterType.Double:
                    return Double.Parse(value, CultureInfo.InvariantCulture);
                case JobParameterType.Float:
                    return float.Parse(value, CultureInfo.InvariantCulture);
                case JobParameterType.Int:
                    return int.Parse(value, CultureInfo.InvariantCulture);
                case JobParameterType.IntList:
                    return ConvertToIntList(value);
                case JobParameterType.ReportInfo:
                    return ConvertToReportInfo(value);
                case JobParameterType.StringList:
                    return ConvertToStringList(value);
                case JobParameterType.TimeSpan:
                    return new TimeSpan(long.Parse(value));
                case JobParameterType.ReportParamValueList:
                case JobParameterType.TimeFrameDefinition:
                    // These two types span several entries, so they cannot be rebuilt from one
                    // string and are rejected.
                    throw new ArgumentException("This function does not support converting "+type.ToString());
                default: //string and binary handled
                    // String and ByteArray both return the stored text unchanged, so a ByteArray
                    // value comes back as its Base64 text rather than as bytes.
                    return value;
            }
        }

        //Convert a db format into a string list
        private static List<string> ConvertToStringList(string parameter)
        {
            // An empty value gives null rather than an empty list. DBConvertJobParametersBase
            // leaves empty lists out, so its entries never reach this branch.
            if (parameter.Length <= 0)
            {
                return null;
            }

            // Splits on every comma, so "a,b" gives ["a", "b"], the inverse of ConvertStringList
            // when no item contains a comma.
            return (parameter.Split(',').ToList<string>());
        }

        //Convert a db format into an int list
        private static List<int> ConvertToIntList(string parameter)
        {
            if (parameter.Length <= 0)
            {
                return null;
            }
  
           // Splits like ConvertToStringList and parses each piece with int.Parse, so "3,17" gives
           // [3, 17] and a non-numeric piece throws FormatException.
           return ConvertToStringList(parameter).ConvertAll<int>(int.Parse);
        }

        //Convert a db format into byte array
        private static byte[] ConvertToByteArray(string parameter)
        {
            if (parameter.Length <= 0)
            {
                return null;
            }
            
            // Decodes the Base64 text written by ConvertByteArrayTo64String, so "AQID" gives the
            // bytes 1, 2, 3. Text that is not valid Base64 throws FormatException.
            return Convert.FromBase64String(parameter);
        }

        //Convert an array of bytes into a string used to store in DB
        private static string ConvertByteArrayTo64String(byte[] array)
        {
            // Convert.ToBase64String throws ArgumentNullException on a null array, so firmware
            // data must be present whenever a firmware upgrade is flagged.
            string result = Convert.ToBase64String(array);
            
            return result;
        }
        #endregion

        #region Parameters from DB FORMAT
        //Convert db format into TimeFrameDefinition object
        private static TimeFrameDefinition ConvertToTimeFrameDefinition(Dictionary <string, JobParametersDBFormat> DBParameters)
        {
            // Without the TFD_TYPE key there is no time frame and null is returned, mirroring the
            // writer, which writes no TFD_ keys for a null time frame.
            if (!DBParameters.ContainsKey(TIME_FRAME_DETAILS_TYPE))
            {
                return null;
            }

            TimeFrameDefinition definition = new TimeFrameDefinition();

            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a TimeFrameTypeEnum member.
            definition.TimeFrameType = (TimeFrameDefinition.TimeFrameTypeEnum)Enum.Parse(typeof(TimeFrameDefinition.TimeFrameTypeEnum), DBParameters[TIME_FRAME_DETAILS_TYPE].Value);

            definition.Details = ConvertToTimeFrameDetails(DBParameters, definition.TimeFrameType);

            return definition;
        }

        //Convert db format into TimeFrameDetails -2
        private static TimeFrameDefinition.TimeFrameDetails ConvertToTimeFrameDetails(Dictionary<string, JobParametersDBFormat> DBParameters, TimeFrameDefinition.TimeFrameTypeEnum TimeFrameType)
        {
            TimeFrameDefinition.TimeFrameDetails tfd;

            // Reads the keys that ConvertTimeFrameDetails wrote for the same type. A missing key
            // throws KeyNotFoundException, and a non-numeric value throws FormatException.
            switch (TimeFrameType)
            {
                case TimeFrameDefinition.TimeFrameTypeEnum.Fixed:
                    tfd = new TimeFrameDefinition.FixedTimeFrameDetails();
                    ((TimeFrameDefinition.FixedTimeFrameDetails)tfd).StartTimeUtc = new DateTime(long.Parse(DBParameters[TIME_FRAME_DETAILS_START_TIME].Value));
                    ((TimeFrameDefinition.FixedTimeFrameDetails)tfd).EndTimeUtc = new DateTime(long.Parse(DBParameters[TIME_FRAME_DETAILS_END_TIME].Value));
                    break;
                case TimeFrameDefinition.TimeFrameTypeEnum.Daily:
                    tfd = new TimeFrameDefinition.DailyTimeFrameDetails();
                    ((TimeFrameDefinition.DailyTimeFrameDetails)tfd).StartTimeOfDay = new TimeSpan(long.Parse(DBParameters[TIME_FRAME_DETAILS_START_TIME_OF_DAY].Value));
                    ((TimeFrameDefinition.DailyTimeFrameDetails)tfd).EndTimeOfDay = new TimeSpan(long.Parse(DBParameters[TIME_FRAME_DETAILS_END_TIME_OF_DAY].Value));
                    break;
                case TimeFrameDefinition.TimeFrameTypeEnum.Weekly:
                    tfd = new TimeFrameDefinition.WeeklyTimeFrameDetails();
                    ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).StartTimeOfDay = new TimeSpan(long.Parse(DBParameters[TIME_FRAME_DETAILS_START_TIME_OF_DAY].Value));
                    ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).EndTimeOfDay = new TimeSpan(long.Parse(DBParameters[TIME_FRAME_DETAILS_END_TIME_OF_DAY].Value));
                    ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).StartDay = int.Parse(DBParameters[TIME_FRAME_DETAILS_START_DAY].Value);
                    ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).EndDay = int.Parse(DBParameters[TIME_FRAME_DETAILS_END_DAY].Value);
                    break;
                case TimeFrameDefinition.TimeFrameTypeEnum.Monthly:
                    // A monthly frame reads only its start time of day and start day, matching
                    // what the writer stores for that type.
                    tfd = new TimeFrameDefinition.MonthlyTimeFrameDetails();
                    ((TimeFrameDefinition.MonthlyTimeFrameDetails)tfd).StartTimeOfDay = new TimeSpan(long.Parse(DBParameters[TIME_FRAME_DETAILS_START_TIME_OF_DAY].Value));
                    ((TimeFrameDefinition.MonthlyTimeFrameDetails)tfd).StartDay = int.Parse(DBParameters[TIME_FRAME_DETAILS_START_DAY].Value);
                    break;
                default:
                    throw new ArgumentException("Incorrect TimeFrameDefinitionFormat");
            }

            return tfd;
        }

        //Convert db format into report Info
        private static ReportInfo ConvertToReportInfo(string ParameterValue)
        {
            ReportInfo report = new ReportInfo();
            // Splits the "class;assembly;code" text by position. A value with fewer than three
            // parts throws IndexOutOfRangeException, and any parts after the third are ignored.
            string[] dBformat = ParameterValue.Split(';');

            report.ReportClassTypeFullName = dBformat[0];
            report.AssemblyPath = dBformat[1];
            report.Code  = dBformat[2];

            return report;
        }

        //Convert db format into ParamValues Info
        private static List<ReportParamValue> ConvertToParamValues(Dictionary<string, JobParametersDBFormat> DBParameters)
        {
            // Rebuilds the report parameter list from every key that starts with REPORT_, in
            // dictionary enumeration order. Entries under the fixed keys are skipped.
            List<ReportParamValue> list = new List<ReportParamValue>();

            foreach (KeyValuePair<string, JobParametersDBFormat> pair in DBParameters)
            {
                if (pair.Key.StartsWith(REPORT_PREFIX))
                {
                    // The prefix is removed from the entry's Name, which the writer stored with
                    // the prefix, so "REPORT_Threshold" gives back "Threshold".
                    string newName = pair.Value.Name.Substring(REPORT_PREFIX.Length);

                    // The stored JobParameterType is mapped back to the report ParameterType by
                    // enum name, the reverse of the mapping in ConvertParamValues.
                    FENROBEX.Server.Common.Reports.ParameterType Type = (FENROBEX.Server.Common.Reports.ParameterType)Enum.Parse(typeof(FENROBEX.Server.Common.Reports.ParameterType), pair.Value.Type.ToString());
                    // The value is parsed by its stored type tag, so a Double entry "2.5" comes
                    // back as the boxed double 2.5.
                    object Value = DBFormatToValue(pair.Value.Type, pair.Value.Value);


                    ReportParamValue reportParam = new ReportParamValue(newName, Type, Value);
                    list.Add(reportParam);
                }
            }

            return list;
        }
        #endregion
        #endregion

        //Convert Db parameters into a parameter
        public static JobParametersBase GetJobParametersFromDBParameters(Dictionary<string, JobParametersDBFormat> DBJobParameters, JobTypeEnum JobType)
        {
            //if no values were added to the Job Parameters, return null
            if (DBJobParameters.Count <= 0)
            {
                return null;
            }

            // This bare base object is what the default case returns, so an Undefined or unhandled
            // job type gives an object with no fields read from the dictionary. A null dictionary
            // throws at the Count check above.
            JobParametersBase tempJobParameters = new JobParametersBase();


            //based on the type of the job, fill the appropriate parameter slots
            switch (JobType)
            {
                case JobTypeEnum.SiteCOMTRADEGeneratorJob:
                case JobTypeEnum.SitePQZIPGeneratorJob:
                    // COMTRADE and PQZIP jobs have no type-specific entries, so only the base
                    // fields are read.
                    tempJobParameters = new JobParametersBase();
                    GetJobParametersBase(DBJobParameters, ref tempJobParameters);
                    break;
                case JobTypeEnum.SitePQDIFGeneratorJob:
                    // Each case creates the class that its helper casts to with "as". A mismatch
                    // would make that cast yield null and the first property set throw
                    // NullReferenceException.
                    tempJobParameters = new JobPQDifParameters();
                    GetJobParametersBase(DBJobParameters, ref tempJobParameters);
                    GetJobPQDifParameters(DBJobParameters, ref tempJobParameters);
                    break;
                case JobTypeEnum.SiteNotificationGeneratorJob:
                    tempJobParameters = new JobNotificationParameters();
                    GetJobParametersBase(DBJobParameters, ref tempJobParameters);
                    GetJobNotificationParameters(DBJobParameters, ref tempJobParameters);
                    break;
                case JobTypeEnum.SiteReportGeneratorJob:
                    tempJobParameters = new JobReportParameters();
                    GetJobParametersBase(DBJobParameters, ref tempJobParameters);
                    GetJobReportParameters(DBJobParameters, ref tempJobParameters);
                    break;
                case JobTypeEnum.SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob:
                    tempJobParameters = new JobDeviceAndConfigurationParameters();
                    GetJobParametersBase(DBJobParameters, ref tempJobParameters);
                    GetJobDeviceAndConfigurationParameters(DBJobParameters, ref tempJobParameters);
                    break;
                case JobTypeEnum.SiteEnergyMeterJob:
                    tempJobParameters = new JobEnergyMeterParameters();
                    GetJobParametersBase(DBJobParameters, ref tempJobParameters);
                    GetJobEnergyMeterParameters(DBJobParameters, ref tempJobParameters);
                    break;
                case JobTypeEnum.PriredorEventDetectionJob:
                    tempJobParameters = new JobPriredorReportParameters();
                    GetJobParametersBase(DBJobParameters, ref tempJobParameters);
                    GetJobPriredorReportParameters(DBJobParameters, ref tempJobParameters);
                    break;
                // Unknown job types fall through and return the empty base object created above
                // rather than throwing.
                default:
                    break;
            }
            
            return tempJobParameters;
        }

        //Fill the Parameters for a deviceAndConfigurationParameters, grab the information for the Dictionary
        private static void GetJobDeviceAndConfigurationParameters(Dictionary<string, JobParametersDBFormat> DBJobParameters, ref JobParametersBase tempJobParameters)
        {
            // The Is*Needed flags are not stored, so each is set to true when its name key is
            // present and otherwise keeps the value the new object was constructed with.
            JobParametersDBFormat temp;
            
            if (DBJobParameters.TryGetValue("FirmwareName", out temp))
            {
                (tempJobParameters as JobDeviceAndConfigurationParameters).FirmwareName = temp.Value;
                (tempJobParameters as JobDeviceAndConfigurationParameters).IsFirmwareUpgradeNeeded = true;
            }

            if (DBJobParameters.TryGetValue("FirmwareData", out temp))
            {
                (tempJobParameters as JobDeviceAndConfigurationParameters).FirmwareData = ConvertToByteArray(temp.Value);
            }

            if (DBJobParameters.TryGetValue("ConfigurationName", out temp))
            {
                (tempJobParameters as JobDeviceAndConfigurationParameters).ConfigurationName = temp.Value;
                (tempJobParameters as JobDeviceAndConfigurationParameters).IsConfigurationUpdateNeeded = true;
            }

            if (DBJobParameters.TryGetValue("ConfigurationData", out temp))
            {
                (tempJobParameters as JobDeviceAndConfigurationParameters).ConfigurationData = temp.Value;
            }

            if (DBJobParameters.TryGetValue("IsDowngradeEnabled", out temp))
            {
                bool returnValue;
                // TryParse sets returnValue to false when the text does not parse, so an
                // unreadable flag reads as false.
                bool.TryParse(temp.Value, out returnValue);
                (tempJobParameters as JobDeviceAndConfigurationParameters).IsDowngradeEnabled = returnValue;
            }
        }

        //Fill the Parameters for a EnergyMeterParameters, grab the information for the Dictionary
        private static void GetJobEnergyMeterParameters(Dictionary<string, JobParametersDBFormat> DBJobParameters, ref JobParametersBase tempJobParameters)
        {
            // Each key is optional, and a missing key leaves its property at the value the new
            // object was constructed with.
            JobParametersDBFormat temp;

            if (DBJobParameters.TryGetValue("TOUPath", out temp))
            {
                (tempJobParameters as JobEnergyMeterParameters).TOUPath = temp.Value;
            }
            // DataRootDirectory is a base key, already read by GetJobParametersBase; it is
            // assigned here again with the same value.
            if (DBJobParameters.TryGetValue("DataRootDirectory", out temp))
            {
                (tempJobParameters as JobEnergyMeterParameters).DataRootDirectory = temp.Value;
            }
            if (DBJobParameters.TryGetValue("GMTOffset", out temp))
            {
                long returnLongValue;
                // Only whole numbers parse, and a failed parse leaves the property unchanged
                // instead of throwing.
                if (long.TryParse(temp.Value, out returnLongValue))
                {
                    (tempJobParameters as JobEnergyMeterParameters).GMTOffset = returnLongValue;
                }
            }
            if (DBJobParameters.TryGetValue("EnergyRecordDuration", out temp))
            {
                long returnLongValue;
                if (long.TryParse(temp.Value, out returnLongValue))
                {
                    (tempJobParameters as JobEnergyMeterParameters).EnergyRecordDuration = returnLongValue;
                }
            }
            if (DBJobParameters.TryGetValue("TemplatePath", out temp))
            {
                (tempJobParameters as JobEnergyMeterParameters).TemplatePath = temp.Value;
            }
        }

        //Fill the Parameters for a PriredorReportParameters, grab the information for the Dictionary
        private static void GetJobPriredorReportParameters(Dictionary<string, JobParametersDBFormat> DBJobParameters, ref JobParametersBase tempJobParameters)
        {
            // Text fields are copied as stored. Each numeric field throws a plain Exception when
            // its text does not parse, unlike the other readers in this class, which fall back to
            // a default.
            JobParametersDBFormat temp;

            if (DBJobParameters.TryGetValue("FilePath", out temp))
            {
                (tempJobParameters as JobPriredorReportParameters).FilePath = temp.Value;
            }
            if (DBJobParameters.TryGetValue("SiteName", out temp))
            {
                (tempJobParameters as JobPriredorReportParameters).SiteName = temp.Value;
            }
            if (DBJobParameters.TryGetValue("PCCNodePhysicalName", out temp))
            {
                (tempJobParameters as JobPriredorReportParameters).PCCNodePhysicalName = temp.Value;
            }
            if (DBJobParameters.TryGetValue("WTGNodePhysicalName", out temp))
            {
                (tempJobParameters as JobPriredorReportParameters).WTGNodePhysicalName = temp.Value;
            }
            if (DBJobParameters.TryGetValue("TFRNodePhysicalName", out temp))
            {
                (tempJobParameters as JobPriredorReportParameters).TFRNodePhysicalName = temp.Value;
            }
            if (DBJobParameters.TryGetValue("VoltageLowLimit", out temp))
            {
                double dblValue;
                // double.TryParse uses the current culture here, as does the ToString call that
                // wrote the value.
                if(!double.TryParse(temp.Value, out dblValue))
                {
                    throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                }

                (tempJobParameters as JobPriredorReportParameters).VoltageLowLimit = dblValue;
            }
            if (DBJobParameters.TryGetValue("VoltageHighLimit", out temp))
            {
                double dblValue;
                if (!double.TryParse(temp.Value, out dblValue))
                {
                    throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                }

                (tempJobParameters as JobPriredorReportParameters).VoltageHighLimit = dblValue;
            }
            if (DBJobParameters.TryGetValue("PowerFactorLowLimit", out temp))
            {
                double dblValue;
                if (!double.TryParse(temp.Value, out dblValue))
                {
                    throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                }

                (tempJobParameters as JobPriredorReportParameters).PowerFactorLowLimit = dblValue;
            }
            if (DBJobParameters.TryGetValue("PowerFactorHighLimit", out temp))
            {
                double dblValue;
                if (!double.TryParse(temp.Value, out dblValue))
                {
                    throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                }

                (tempJobParameters as JobPriredorReportParameters).PowerFactorHighLimit = dblValue;
            }
            if (DBJobParameters.TryGetValue("FrequencyLowLimit", out temp))
            {
                double dblValue;
                if (!double.TryParse(temp.Value, out dblValue))
                {
                    throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                }

                (tempJobParameters as JobPriredorReportParameters).FrequencyLowLimit = dblValue;
            }
            if (DBJobParameters.TryGetValue("FrequencyHighLimit", out temp))
            {
                double dblValue;
                if (!double.TryParse(temp.Value, out dblValue))
                {
                    throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                }

                (tempJobParameters as JobPriredorReportParameters).FrequencyHighLimit = dblValue;
            }
            if (DBJobParameters.TryGetValue("DoWaitForData", out temp))
            {
                bool returnValue;
                // An unparsable DoWaitForData reads as false rather than throwing like the numeric
                // fields above.
                bool.TryParse(temp.Value, out returnValue);
                (tempJobParameters as JobPriredorReportParameters).DoWaitForData = returnValue;
            }
            if (DBJobParameters.TryGetValue("LVRTGridPuValues", out temp))
            {
                List<double> dblValues = new List<double>();
                // The list is rebuilt item by item; a single bad item throws and the whole list is
                // discarded.
                List<string> strValues = StringUtils.StringToCollection(temp.Value, ";");
                foreach (string strValue in strValues)
                {
                    double dblValue;
                    if (!double.TryParse(strValue, out dblValue))
                    {
                        throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                    }
                    dblValues.Add(dblValue);
                }

                (tempJobParameters as JobPriredorReportParameters).LVRTGridPuValues = dblValues;
            }
            if (DBJobParameters.TryGetValue("LVRTGridTimePoints", out temp))
            {
                List<TimeSpan> timeSpanValues = new List<TimeSpan>();
                List<string> strValues = StringUtils.StringToCollection(temp.Value, ";");
                foreach (string strValue in strValues)
                {
                    TimeSpan timeValue;
                    // Each time point is parsed with TimeSpan.TryParse, so the stored text must be
                    // in a format that TimeSpan accepts.
                    if (!TimeSpan.TryParse(strValue, out timeValue))
                    {
                        throw new Exception("Cannot parse priredor report parameters - JobParametersTypeConvertor");
                    }
                    timeSpanValues.Add(timeValue);
                }

                (tempJobParameters as JobPriredorReportParameters).LVRTGridTimePoints = timeSpanValues;
            }
        }

        //Fill the report parameters for a JobReport, grab the information from the Dictionary
        private static void GetJobReportParameters(Dictionary<string, JobParametersDBFormat> DBJobParameters, ref JobParametersBase tempJobParameters)
        {
            // Without the ReportInfo key nothing report-specific is read, including
            // ReportOutputFormat and DoWaitForData.
            if (!DBJobParameters.ContainsKey("ReportInfo"))
            { return; }

            (tempJobParameters as JobReportParameters).ReportInformation = ConvertToReportInfo(DBJobParameters["ReportInfo"].Value);
            (tempJobParameters as JobReportParameters).ParameterValues.AddRange(ConvertToParamValues(DBJobParameters));

            (tempJobParameters as JobReportParameters).ReportOutputFormat = DBJobParameters.ContainsKey("ReportOutputFormat") ? DBJobParameters["ReportOutputFormat"].Value : String.Empty;

            JobParametersDBFormat temp;
            // A missing or unparsable DoWaitForData leaves or sets the property to false.
            if (DBJobParameters.TryGetValue("DoWaitForData", out temp))
            {
                bool returnValue;
                bool.TryParse(temp.Value, out returnValue);
                (tempJobParameters as JobReportParameters).DoWaitForData = returnValue;
            }
        }

        //Fill the Notification parameters for a JobNotification, grab the information from the Dictionary
        private static void GetJobNotificationParameters(Dictionary<string, JobParametersDBFormat> DBJobParameters, ref JobParametersBase tempJobParameters)
        {
            // Subject and Body are set only when present, and otherwise keep the values of the new
            // object.
            JobParametersDBFormat temp;
            if (DBJobParameters.TryGetValue("Subject", out temp))
            {
                (tempJobParameters as JobNotificationParameters).Subject = temp.Value;
            }

            if (DBJobParameters.TryGetValue("Body", out temp))
            {
                (tempJobParameters as JobNotificationParameters).Body = temp.Value;
            }

            // Boolean.Parse throws FormatException on anything other than "True" or "False" in any
            // casing, unlike the TryParse reads elsewhere in this class.
            if (DBJobParameters.TryGetValue("AllowAttachments", out temp))
            {
                (tempJobParameters as JobNotificationParameters).AllowAttachments = Boolean.Parse(temp.Value);
            }
        }

        //Fill the JobPQDifParameters for the JobPQDif, grab the information from the DB
        private static void GetJobPQDifParameters(Dictionary<string, JobParametersDBFormat> DBJobParameters, ref JobParametersBase tempJobParameters)
        {
            // A missing key leaves PQViewCompatibility at its constructed value; text that does
            // not parse sets it to false.
            if (DBJobParameters.ContainsKey("PQViewCompatibility"))
            {
                bool result;
                bool.TryParse(DBJobParameters["PQViewCompatibility"].Value, out result);
                (tempJobParameters as JobPQDifParameters).PQViewCompatibility = result;
            }
        }

        //Fill the jobParametersBase for the all the jobs, grab the information from the DB and sets the appropriate variables
        private static void GetJobParametersBase(Dictionary<string, JobParametersDBFormat> DBJobParameters, ref JobParametersBase tempJobParameters)
        {
            // Runs for every job type before the type-specific readers, and sets TimeFrameDetails
            // to null when no TFD_TYPE key is stored.
            tempJobParameters.TimeFrameDetails = ConvertToTimeFrameDefinition(DBJobParameters);

            if (DBJobParameters.ContainsKey("Components"))
            {
                // The list entries are appended to the existing Components, Templates,
                // MailAddresses and SMSPhones lists, which must be non-null. An empty stored value
                // would pass null to AddRange, but the writer never stores one.
                tempJobParameters.Components.AddRange(ConvertToStringList(DBJobParameters["Components"].Value));
            }
           
            if (DBJobParameters.ContainsKey("Templates"))
            {
                tempJobParameters.Templates.AddRange(ConvertToIntList(DBJobParameters["Templates"].Value));
            }
           
            if (DBJobParameters.ContainsKey("Prefix"))
            {
                tempJobParameters.Prefix = DBJobParameters["Prefix"].Value;
            }
            
            if (DBJobParameters.ContainsKey("DataRootDirectory"))
            {
                tempJobParameters.DataRootDirectory = DBJobParameters["DataRootDirectory"].Value;
            }

            if (DBJobParameters.ContainsKey("DataContext"))
            {
                tempJobParameters.DataContext = DBJobParameters["DataContext"].Value;
            }

            if (DBJobParameters.ContainsKey("MailAddresses"))
            {
                tempJobParameters.MailAddresses.AddRange(ConvertToStringList(DBJobParameters["MailAddresses"].Value));
            }

            if (DBJobParameters.ContainsKey("SMSPhones"))
            {
                tempJobParameters.SMSPhones.AddRange(ConvertToStringList(DBJobParameters["SMSPhones"].Value));
            }

            // The three flags are reset first so a missing key means false regardless of how the
            // object was constructed.
            tempJobParameters.isMail = false;
            tempJobParameters.isPopup = false;
            tempJobParameters.isSMS = false;

            if (DBJobParameters.ContainsKey("isMail"))
            {
                bool result;
                // The writer stores "True" or "False"; anything that bool.TryParse rejects reads
                // as false.
                bool.TryParse(DBJobParameters["isMail"].Value, out result);
                tempJobParameters.isMail = result;
            }

            if (DBJobParameters.ContainsKey("isSMS"))
            {
                bool result;
                bool.TryParse(DBJobParameters["isSMS"].Value, out result);
                tempJobParameters.isSMS = result;
            }

            if (DBJobParameters.ContainsKey("isPopup"))
            {
                bool result;
                bool.TryParse(DBJobParameters["isPopup"].Value, out result);
                tempJobParameters.isPopup = result;
            }
        }
    }
}
