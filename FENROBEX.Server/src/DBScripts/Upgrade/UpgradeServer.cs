using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;

namespace FENROBEX.Server.DBScripts.Upgrade
{
    /// <summary>
    /// Upgrade item picked by its version pair and script type, so it is applied only to server
    /// databases at version 1.0.0.11.
    /// </summary>
    public class UpgradeServer : IUpgradeItem
    {
        /// <summary>
        /// Implemented explicitly, so the version strings are reachable only through an
        /// IUpgradeItem reference.
        /// </summary>
        string IUpgradeItem.FromVersion => "1.0.0.11";

        string IUpgradeItem.ToVersion => "1.0.0.12";

        public DatabaseScriptType DBScriptType => DatabaseScriptType.Server;

        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
                // The row gets value '0', TimeStamp 0 and IsValid 1. The info queries in
                // SQLiteDatabaseUtilities keep the valid row with the highest TimeStamp per name,
                // so any later row with the same name overrides this one.
                ScriptQuery updateStatement = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName,ConfType,ConfValue,TimeStamp,IsValid) VALUES ('STD_MAX_SESSION_TIME_IN_HOURS','INT4','0',0,1);");
                dataAgent.ExecuteNonQuery(updateStatement);

                // Runs only after the insert succeeds, because an exception from the insert jumps
                // straight to the catch.
                UpgradeEventTable(dataAgent);
            }
            catch
            {
                // The exception is swallowed, so UpgradeDB in SQLiteDatabaseUtilities sees no
                // failure and commits its transaction with whatever steps did complete.
                Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
            }
        }

        /// <summary>
        /// Updates the resolution parameters of the export tasks.
        /// The long-term resolutions must include a sample rate that is not zero. 
        /// </summary>
        private void UpgradeExportTask(DataAgent dataAgent)
        {
            // Maps task ID to its configuration XML. The reader is fully drained and disposed
            // before any UPDATE runs. Add throws on a duplicate ID.
            Dictionary<string, string> taskDictionary = new Dictionary<string, string>();
            Dictionary<string, string> updatedDictionary = new Dictionary<string, string>();

            ScriptQuery selectStatement = new ScriptQuery("SELECT ID, Task_Conf FROM Tasks WHERE Task_Code = 'ExportCSV' OR Task_Code = 'ExportPQDIF' OR Task_Code = 'ExportExcel' OR Task_Code = 'ExportComtrade';");
            using(DbDataReader taskReader = dataAgent.ExecuteReader(selectStatement))
            {
                while(taskReader.Read())
                {
                    string taskId = taskReader.GetString(0);
                    string taskConf = taskReader.GetString(1);
                    taskDictionary.Add(taskId, taskConf);
                }
            }

            foreach(KeyValuePair<string, string> taskPair in taskDictionary)
            {
                // Each task's XML is parsed into a container that is edited in place and
                // serialized again at the end of the loop.
                ConfigurationParameterAndValueContainer confPrmAndValuesContainer = PQZxmlReader.ReadConfigurationAndValueContainer(taskPair.Value);
                
                string resolutionParamString = string.Empty;
                // If the parameter is missing, the string stays empty and the whole
                // data-resolution block is skipped.
                confPrmAndValuesContainer.TryGetConfigurationValue(StandardConfigurationEnum.TASK_RESOLUTION_DATA_PARAMS, out resolutionParamString);
                if (!string.IsNullOrEmpty(resolutionParamString))
                {
                    Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> parameterDictionary = TaskXMLUtility.ReadTaskResolutionParameters(resolutionParamString);
                    Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> updatedParameterDictionary = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();

                    if (parameterDictionary.Count > 0)
                    {
                        foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> parameterPair in parameterDictionary)
                        {
                            SyncInterval syncInterval;
                            // Type1 maps to 1 s, Type2 to 1 min, Type3 to 10 s, and Type5 and
                            // Type6 to 10 min. Type4, Type7 and any other key hit continue and are
                            // never added to updatedParameterDictionary. They are therefore absent
                            // from the value written back at the next step.
                            switch(parameterPair.Key)
                            {
                                case ResolutionTypeData.Type1: syncInterval = new SyncInterval(IntervalSynchronized.IS1SEC);  break;
                                case ResolutionTypeData.Type2: syncInterval = new SyncInterval(IntervalSynchronized.IS1MIN);  break;
                                case ResolutionTypeData.Type3: syncInterval = new SyncInterval(IntervalSynchronized.IS10SEC); break;
                                case ResolutionTypeData.Type4: continue;
                                case ResolutionTypeData.Type5: 
                                case ResolutionTypeData.Type6: syncInterval = new SyncInterval(IntervalSynchronized.IS10MIN); break;
                                case ResolutionTypeData.Type7: continue;
                                default: continue;
                            }

                            HashSet<MeasurementParameterBase> updatedMeasurements = new HashSet<MeasurementParameterBase>();
                            foreach(MeasurementParameterBase parameter in parameterPair.Value)
                            {
                                // Clones each parameter so the parsed dictionary is left
                                // unchanged. Every clone gets the same calculation base, the
                                // interval for its resolution, and the total quantity.
                                MeasurementParameterBase newMeasurement = parameter.Clone() as MeasurementParameterBase;
                                newMeasurement.CalcultionBase = CalculationBase.CalcAbsoluteValueDivided;
                                newMeasurement.SyncInterval = syncInterval;
                                newMeasurement.Quantity = QuantityEnum.QTOTAL;
                                updatedMeasurements.Add(newMeasurement);
                            }

                            updatedParameterDictionary.Add(parameterPair.Key, updatedMeasurements);
                        }

                        // The rebuilt dictionary, holding only the mapped resolutions, is
                        // serialized and stored under the same configuration key.
                        string updatedParamString = TaskXMLUtility.WriteTaskResolutionParameters(updatedParameterDictionary, false);
                        confPrmAndValuesContainer.AddParamWithValue(StandardConfigurationEnum.TASK_RESOLUTION_DATA_PARAMS, updatedParamString);
                    }
                }

                string summaryParamString = string.Empty;
                // Summary parameters get exactly the same mapping and rewrite as the data
                // parameters above. This block runs independently, so a task may have one, both or
                // neither converted.
                confPrmAndValuesContainer.TryGetConfigurationValue(StandardConfigurationEnum.TASK_RESOLUTION_SUMMARY_PARAMS, out summaryParamString);
                if(!string.IsNullOrEmpty(summaryParamString))
                {
                    Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> parameterDictionary = TaskXMLUtility.ReadTaskResolutionParameters(summaryParamString);
                    Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> updatedParameterDictionary = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();

                    if (parameterDictionary.Count > 0)
                    {
                        foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> parameterPair in parameterDictionary)
                        {
                            SyncInterval syncInterval;
                            switch (parameterPair.Key)
                            {
                                case ResolutionTypeData.Type1: syncInterval = new SyncInterval(IntervalSynchronized.IS1SEC); break;
                                case ResolutionTypeData.Type2: syncInterval = new SyncInterval(IntervalSynchronized.IS1MIN); break;
                                case ResolutionTypeData.Type3: syncInterval = new SyncInterval(IntervalSynchronized.IS10SEC); break;
                                case ResolutionTypeData.Type4: continue;
                                case ResolutionTypeData.Type5:
                                case ResolutionTypeData.Type6: syncInterval = new SyncInterval(IntervalSynchronized.IS10MIN); break;
                                case ResolutionTypeData.Type7: continue;
                                default: continue;
                            }

                            HashSet<MeasurementParameterBase> updatedMeasurements = new HashSet<MeasurementParameterBase>();
                            foreach (MeasurementParameterBase parameter in parameterPair.Value)
                            {
                                MeasurementParameterBase newMeasurement = parameter.Clone() as MeasurementParameterBase;
                                newMeasurement.CalcultionBase = CalculationBase.CalcAbsoluteValueDivided;
                                newMeasurement.SyncInterval = syncInterval;
                                newMeasurement.Quantity = QuantityEnum.QTOTAL;
                                updatedMeasurements.Add(newMeasurement);
                            }

                            updatedParameterDictionary.Add(parameterPair.Key, updatedMeasurements);
                        }

                        string updatedParamString = TaskXMLUtility.WriteTaskResolutionParameters(updatedParameterDictionary, false);
                        confPrmAndValuesContainer.AddParamWithValue(StandardConfigurationEnum.TASK_RESOLUTION_SUMMARY_PARAMS, updatedParamString);
                    }
                }

                // Serialized even when neither block changed anything, so every task returned by
                // the SELECT gets an UPDATE.
                string updatedConfString = PQZxmlWriter.WriteParameterAndValueContainer(confPrmAndValuesContainer);
                updatedDictionary.Add(taskPair.Key, updatedConfString);
            }

            List<ScriptQuery> updateStatements = new List<ScriptQuery>();
            foreach(KeyValuePair<string, string> updatedPair in updatedDictionary)
            {
                // The variable first used for the SELECT is reused for each UPDATE. Values are
                // bound as parameters rather than concatenated into the SQL.
                selectStatement = new ScriptQuery("UPDATE Tasks SET Task_Conf = @taskConf WHERE ID = @taskId");
                selectStatement.AddParameter("taskConf", updatedPair.Value);
                selectStatement.AddParameter("taskId", updatedPair.Key);
                updateStatements.Add(selectStatement);
            }
            // All updates are passed together only after every task has been converted, so a parse
            // error stops the method before any row is written.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(updateStatements);
        }

        private void UpgradeEventTable(DataAgent dataAgent)
        {
            // The new column is added without a default, so existing rows hold NULL until the
            // following statement runs.
            string UpdateStatement = @"ALTER TABLE Ev_Events ADD IsMasked bit;" ;
            List<ScriptQuery> updateList = new List<ScriptQuery>();
            updateList.Add(new ScriptQuery(UpdateStatement));

            UpdateStatement = @"UPDATE Ev_Events SET IsMasked = 0;";
            updateList.Add(new ScriptQuery(UpdateStatement));

            // The list runs in order: the ALTER must come before the UPDATE that sets IsMasked to
            // 0 on all existing events.
            dataAgent.ExecuteNonQuery(updateList);
        }
    }
}
