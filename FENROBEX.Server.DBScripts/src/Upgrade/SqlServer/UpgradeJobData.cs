/*
 * Migrates job data for scheduled and event-trigger jobs from one BinaryFormatter blob per job
 * into a parameters table with one row per named value. For each pair of tables DoUpgradeJobs
 * reads every JobName and blob, turns each blob into a Quartz JobDataMap, copies its entries onto
 * a JobParametersBase by property name, flattens that into typed string values, inserts the rows
 * and then overwrites every old blob. DoUpgrade runs both pairs inside one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using CustomExtensions;
using Quartz;

using FENROBEX.Server.DBScripts.Upgrade.SqlServer.OldObjects;


namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public class UpgradeJobData : IUpgradeItem
    {
        /// <summary>
        /// Explicit interface members, reachable only through IUpgradeItem; they mark this step as
        /// the move from 3.2.0 to 3.3.0.
        /// </summary>
        string IUpgradeItem.FromVersion { get { return "3.2.0"; } }
        string IUpgradeItem.ToVersion { get { return "3.3.0"; } }

        public DatabaseType DBType { get { return DatabaseType.CommonDB; } }

        /// <summary>
        /// Both table pairs are migrated on one connection in a single transaction: scheduled jobs
        /// first, then event-trigger jobs, with the commit only after both finish.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            // Open
            dataAgent.OpenConnection();

            // Start transaction
            dataAgent.BeginTransaction();
            try
            {
                // Do Scheduled Jobs
                DoUpgradeJobs("Scd_JobDetails", "Scd_JobParameters", dataAgent);

                // Do EventTrigger Jobs
                DoUpgradeJobs("EvTrig_JobDetails", "EvTrig_JobParameters", dataAgent);

                // commit
                dataAgent.CommitTransaction();
            }
            catch
            {
                // Any exception from either table undoes all inserts and blob updates; the
                // exception is then passed on to the caller.
                dataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                // Runs after the commit, or after rollback and rethrow, so the connection is
                // closed on every path.
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// The blob must BinaryFormatter-deserialize to an IDictionary, otherwise the cast throws
        /// and DoUpgrade rolls everything back.
        /// </summary>
        private static JobDataMap DeserializeJobData(byte[] data)
        {
            // A NULL blob column yields null instead of a map; the conversion step then treats it
            // as a map with no keys.
            if (data == null)
                return null;

            // Unwrap to get the original Map<-string,string-> object
            IDictionary wrapperMap = (IDictionary)SerializationUtils.DeserializeObject(data);
            // Wrap to covert to a JobDataMap object
            JobDataMap jobData = new JobDataMap(wrapperMap);
            return jobData;
        }
        /// <summary>
        /// Inverse of DeserializeJobData: writes the map's wrapped dictionary with BinaryFormatter.
        /// </summary>
        private static byte[] SerializeJobData(JobDataMap data)
        { return SerializationUtils.SerializeObject(data.WrappedMap); }

        private static Dictionary<string, JobDataMap> ExtractJobDatasFromOldDB(DataAgent dataAgent, string JobDetailsTableName)
        {
            // The table name is one of the two names passed in from DoUpgrade.
            string strQuery = "SELECT JobName, JobData FROM " + JobDetailsTableName;
            SelectQuery query = new SelectQuery(strQuery);

            Dictionary<string, JobDataMap> jobDatas = new Dictionary<string, JobDataMap>();

            // Every row is read and the reader disposed before this method returns, so no insert
            // later runs while the reader is still open on the connection.
            using (DbDataReader reader = dataAgent.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    string jobName = DataAgent.GetDataReaderValue<string>(reader, 0);
                    byte[] jobDataBinary = DataAgent.GetDataReaderValue<byte[]>(reader, 1);
                    JobDataMap jobData = DeserializeJobData(jobDataBinary);

                    // Dictionary.Add throws ArgumentException on a repeated JobName, which aborts
                    // and rolls back the whole upgrade.
                    jobDatas.Add(jobName, jobData);
                }
            }

            return jobDatas;
        }
        /// <summary>
        /// All blobs are read and converted before anything is written; the old blobs are
        /// overwritten only after every job's rows are inserted.
        /// </summary>
        private static void DoUpgradeJobs(string JobDetailsTableName, string JobParametersTableName, DataAgent dataAgent)
        {
            // 1. Read all job datas from DB (JobName/JobDetails)
            Dictionary<string, JobDataMap> jobDatas = ExtractJobDatasFromOldDB(dataAgent, JobDetailsTableName);

            // 2. Convert object
            Dictionary<string, JobParametersBase> jobParameters = ConvertJobDataToJobParameter(jobDatas);

            // 3. Save to DB (JobParameters) and Delete old data (JobDetails)
            foreach (KeyValuePair<string, JobParametersBase> kvp in jobParameters)
            {
                DB_InsertJobParameters(dataAgent, JobParametersTableName, kvp.Key, kvp.Value);
            }
            DB_DeleteOldJobData(dataAgent, JobDetailsTableName);
        }

        // ############################################################
        // Convert Job Data
        // ############################################################
        private static Dictionary<string, JobParametersBase> ConvertJobDataToJobParameter(Dictionary<string, JobDataMap> JobDatas)
        {
            // Every job read gets an entry, even one with a null map, which yields a
            // JobParametersBase with nothing set.
            Dictionary<string, JobParametersBase> jobParameters = new Dictionary<string, JobParametersBase>();

            foreach (KeyValuePair<string, JobDataMap> kvp in JobDatas)
            {
                JobDataMap jobData = kvp.Value;
                JobParametersBase jobParameter = new JobParametersBase();

                // Go through JobDataMap, put to JobParameter
                string[] keys = jobData == null ? new string[0] : jobData.GetKeys();
                // Each map key is copied to the JobParametersBase property of the same name; a key
                // with no matching property, a value of the wrong type or a failed conversion
                // throws inside the try and is skipped silently, leaving that property unset.
                foreach (string key in keys)
                {
                    try
                    {
                        object value = jobData[key];

                        // XML Convert and ListOf Convert
                        if (key == "TimeFrameDetails")
                        {
                            // The string is parsed as TimeFrameDefinition XML; empty or malformed
                            // text throws and drops only this key.
                            value = new TimeFrameDefinition((string)value);
                        }
                        if (key == "Templates")
                        {
                            // Comma-separated text becomes a List<int>, e.g. "3,7" gives [3, 7]; a
                            // non-numeric item makes int.Parse throw, so Templates is skipped.
                            value = ConvertToIntList((string)value);
                        }
                        if (key == "Components")
                        {
                            value = ConvertToStringList((string)value);
                        }

                        // Set to jobParameter
                        System.Reflection.PropertyInfo property = jobParameter.GetType().GetProperty(key);
                        property.SetValue(jobParameter, value, null);
                    }
                    catch (Exception) { }
                }

                jobParameters.Add(kvp.Key, jobParameter);
            }

            return jobParameters;
        }
        /// <summary>
        /// Inserts one row per flattened parameter under the given job name and returns the summed
        /// affected-row count; a job whose parameters are all empty inserts nothing.
        /// </summary>
        private static int DB_InsertJobParameters(DataAgent DataAgent, string JobParametersTableName, string jobName, JobParametersBase JobParameters)
        {
            int nRet = 0;

            Dictionary<string, JobParametersDBFormat> jobParametersDBFormat = DBConvertJobParametersBase(JobParameters);

            foreach (KeyValuePair<string, JobParametersDBFormat> kvp in jobParametersDBFormat)
            {
                InsertQuery q = new InsertQuery(JobParametersTableName);

                q.AddParameter("JobName", jobName);
                q.AddParameter("ParameterName", kvp.Key);
                // The type column receives the enum member's name as text.
                q.AddParameter("ParameterType", kvp.Value.Type.ToString());
                q.AddParameter("ParameterValue", kvp.Value.Value);

                nRet += DataAgent.ExecuteNonQuery(q);
            }

            return nRet;
        }
        private static int DB_DeleteOldJobData(DataAgent DataAgent, string tableName)
        {
            // Rows are kept; the JobData of every row in the table is replaced by the same
            // one-byte array.
            byte[] jobData = new byte[1] { 0 };
            string query =
                "UPDATE " + tableName + " SET JobData = @JobData";
            ScriptQuery q = new ScriptQuery(query);
            q.AddParameter("JobData", jobData);

            return DataAgent.ExecuteNonQuery(q);
        }

        //##############################################################
        // DB object type
        //##############################################################
        public class JobParametersDBFormat
        {
            /// <summary>
            /// Immutable name, type tag and string value for one parameter row; Name repeats the
            /// dictionary key it is stored under, and DB_InsertJobParameters writes the key, not
            /// Name.
            /// </summary>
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
        /// <summary>
        /// Parameter names for the flattened time frame: Fixed uses the two UTC times, Daily the
        /// two times of day, Weekly those plus start and end day, Monthly the start day and start
        /// time of day, and every kind adds TFD_TYPE.
        /// </summary>
        private static readonly string TIME_FRAME_DETAILS_TYPE = "TFD_TYPE";
        private static readonly string TIME_FRAME_DETAILS_START_TIME = "TFD_StartTimeUTC";
        private static readonly string TIME_FRAME_DETAILS_END_TIME = "TFD_EndTimeUTC";
        private static readonly string TIME_FRAME_DETAILS_START_TIME_OF_DAY = "TFD_StartTimeOfDay";
        private static readonly string TIME_FRAME_DETAILS_END_TIME_OF_DAY = "TFD_EndTimeOfDay";
        private static readonly string TIME_FRAME_DETAILS_END_DAY = "TFD_EndDay";
        private static readonly string TIME_FRAME_DETAILS_START_DAY = "TFD_StartDay";
        /// <summary>
        /// Flattens the parameters into rows keyed by parameter name; empty strings and null or
        /// empty lists are left out, and a null time frame adds no TFD_ rows. Keys cannot clash,
        /// since every time frame key carries the TFD_ prefix.
        /// </summary>
        private static Dictionary<string, JobParametersDBFormat> DBConvertJobParametersBase(JobParametersBase parameters)
        {
            Dictionary<string, JobParametersDBFormat> DBFormatDict = new Dictionary<string, JobParametersDBFormat>();

            // Time Frame Details
            if (parameters.TimeFrameDetails != null)
            {
                Dictionary<string, JobParametersDBFormat> timeFrameDetailsDBFormat = ConvertTimeFrameDefinition(parameters.TimeFrameDetails);
                DBFormatDict.AddRange(timeFrameDetailsDBFormat);
            }

            // List - String
            JobParametersDBFormat jobParam = ConvertStringList("Components", parameters.Components);
            // A null or empty list joins to an empty string and is skipped, e.g. null Components
            // adds no row.
            if (!string.IsNullOrEmpty(jobParam.Value)) DBFormatDict.Add("Components", jobParam);

            // List - Int
            jobParam = ConvertIntList("Templates", parameters.Templates);
            if (!string.IsNullOrEmpty(jobParam.Value)) DBFormatDict.Add("Templates", jobParam);

            // Others
            if (!string.IsNullOrEmpty(parameters.Prefix))
            {
                jobParam = new JobParametersDBFormat("Prefix", JobParameterType.String, parameters.Prefix);
                DBFormatDict.Add("Prefix", jobParam);
            }
            if (!string.IsNullOrEmpty(parameters.DataRootDirectory))
            {
                jobParam = new JobParametersDBFormat("DataRootDirectory", JobParameterType.String, parameters.DataRootDirectory);
                DBFormatDict.Add("DataRootDirectory", jobParam);
            }
            if (!string.IsNullOrEmpty(parameters.DataContext))
            {
                jobParam = new JobParametersDBFormat("DataContext", JobParameterType.String, parameters.DataContext);
                DBFormatDict.Add("DataContext", jobParam);
            }

            return DBFormatDict;
        }

        //##############################################################
        // Conversion for each data-types
        //##############################################################
        private static List<string> ConvertToStringList(string parameter)
        {
            // Empty text gives null rather than a list holding one empty string; "a,b" gives ["a",
            // "b"]. Null input throws, which the caller catches.
            return parameter.Length == 0 ? null : parameter.Split(',').ToList();
        }
        private static List<int> ConvertToIntList(string parameter)
        {
            // The empty check comes first, so empty text gives null instead of an int.Parse error.
            return parameter.Length == 0 ? null : ConvertToStringList(parameter).ConvertAll<int>(int.Parse);
        }

        private static JobParametersDBFormat ConvertStringList(string name, List<string> list)
        {
            // Each item gets a trailing comma and TrimEnd removes all trailing commas: ["a", "b"]
            // becomes "a,b", a null or empty list becomes an empty string, and trailing empty
            // items vanish too, e.g. ["a", ""] becomes "a".
            string scombined = string.Empty;
            if (list != null)
                foreach (string s in list)
                    scombined += s + ",";
            if ((scombined = scombined.TrimEnd(',')) == null)
                return null;

            JobParametersDBFormat jobParam = new JobParametersDBFormat(name, JobParameterType.StringList, scombined);
            return jobParam;
        }
        private static JobParametersDBFormat ConvertIntList(string name, List<int> list)
        {
            // Ints are turned into strings and joined by ConvertStringList; only the joined text
            // is kept and retagged as IntList, e.g. [3, 7] gives "3,7".
            string scombined = ConvertStringList(name, list == null ? null : list.ConvertAll<string>(ConvertIntToString)).Value;
            if (scombined == null)
                return null;

            JobParametersDBFormat jobParam = new JobParametersDBFormat(name, JobParameterType.IntList, scombined);
            return jobParam;
        }
        private static string ConvertIntToString(int value)
        { return value.ToString(); }


       /// <summary>
       /// Emits TFD_TYPE with the enum name, e.g. "Weekly", followed by the rows for that kind.
       /// </summary>
       private static Dictionary<string, JobParametersDBFormat> ConvertTimeFrameDefinition(TimeFrameDefinition definition)
        {
            Dictionary<string, JobParametersDBFormat> DBFormatDict = new Dictionary<string, JobParametersDBFormat>();

            // TimeFrameType
            JobParametersDBFormat jobParam = new JobParametersDBFormat(TIME_FRAME_DETAILS_TYPE, JobParameterType.String, definition.TimeFrameType.ToString());
            DBFormatDict.Add(TIME_FRAME_DETAILS_TYPE, jobParam);

            // TimeFrameDetails
            DBFormatDict.AddRange(ConvertTimeFrameDetails(definition.TimeFrameType, definition.TimeFrameDetails));

            return DBFormatDict;
        }
        private static Dictionary<string, JobParametersDBFormat> ConvertTimeFrameDetails(TimeFrameDefinition.TimeFrameTypeEnum tfdType, TimeFrameDefinition.ITimeFrameDetails tfd)
        {
            Dictionary<string, JobParametersDBFormat> DBFormatDict = new Dictionary<string, JobParametersDBFormat>();

            // The details object is cast to the class matching the type; LoadXml sets both
            // together, so after a load they agree. Tick and day values are written as decimal
            // text tagged Int, e.g. a Daily start of 08:00 gives TFD_StartTimeOfDay =
            // "288000000000".
            switch (tfdType)
            {
                case TimeFrameDefinition.TimeFrameTypeEnum.Fixed:
                    JobParametersDBFormat startTime = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME, JobParameterType.Int, ((TimeFrameDefinition.FixedTimeFrameDetails)tfd).StartTimeUtc.Ticks.ToString());
                    JobParametersDBFormat endTime = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_TIME, JobParameterType.Int, ((TimeFrameDefinition.FixedTimeFrameDetails)tfd).EndTimeUtc.Ticks.ToString());
                    DBFormatDict.Add(TIME_FRAME_DETAILS_START_TIME, startTime);
                    DBFormatDict.Add(TIME_FRAME_DETAILS_END_TIME, endTime);
                    break;

                case TimeFrameDefinition.TimeFrameTypeEnum.Daily:
                    JobParametersDBFormat startTimeOfDay1 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME_OF_DAY, JobParameterType.Int, ((TimeFrameDefinition.DailyTimeFrameDetails)tfd).StartTimeOfDay_ticks.ToString());
                    JobParametersDBFormat endTimeOfDay1 = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_TIME_OF_DAY, JobParameterType.Int, ((TimeFrameDefinition.DailyTimeFrameDetails)tfd).EndTimeOfDay_ticks.ToString());
                    DBFormatDict.Add(TIME_FRAME_DETAILS_START_TIME_OF_DAY, startTimeOfDay1);
                    DBFormatDict.Add(TIME_FRAME_DETAILS_END_TIME_OF_DAY, endTimeOfDay1);
                    break;

                case TimeFrameDefinition.TimeFrameTypeEnum.Weekly:
                    JobParametersDBFormat startTimeOfDay2 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME_OF_DAY, JobParameterType.Int, ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).StartTimeOfDay_ticks.ToString());
                    JobParametersDBFormat endTimeOfDay2 = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_TIME_OF_DAY, JobParameterType.Int, ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).EndTimeOfDay_ticks.ToString());
                    JobParametersDBFormat startDay1 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_DAY, JobParameterType.Int, ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).StartDay.ToString());
                    JobParametersDBFormat endDay = new JobParametersDBFormat(TIME_FRAME_DETAILS_END_DAY, JobParameterType.Int, ((TimeFrameDefinition.WeeklyTimeFrameDetails)tfd).EndDay.ToString());
                    DBFormatDict.Add(TIME_FRAME_DETAILS_START_TIME_OF_DAY, startTimeOfDay2);
                    DBFormatDict.Add(TIME_FRAME_DETAILS_END_TIME_OF_DAY, endTimeOfDay2);
                    DBFormatDict.Add(TIME_FRAME_DETAILS_START_DAY, startDay1);
                    DBFormatDict.Add(TIME_FRAME_DETAILS_END_DAY, endDay);
                    break;

                case TimeFrameDefinition.TimeFrameTypeEnum.Monthly:
                    JobParametersDBFormat startTimeOfDay3 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_TIME_OF_DAY, JobParameterType.Int, ((TimeFrameDefinition.MonthlyTimeFrameDetails)tfd).StartTimeOfDay_ticks.ToString());
                    JobParametersDBFormat startDay2 = new JobParametersDBFormat(TIME_FRAME_DETAILS_START_DAY, JobParameterType.Int, ((TimeFrameDefinition.MonthlyTimeFrameDetails)tfd).StartDay.ToString());
                    DBFormatDict.Add(TIME_FRAME_DETAILS_START_TIME_OF_DAY, startTimeOfDay3);
                    DBFormatDict.Add(TIME_FRAME_DETAILS_START_DAY, startDay2);
                    break;

                // Reached only for a value outside the four named members.
                default:
                    throw new NotSupportedException("Cannot convert this TimeFrameDetails");
            }

            return DBFormatDict;
        }
    }
}
