using System.Collections.Generic;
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
using Trace = System.Diagnostics.Trace;

namespace FENROBEX.Server.DBScripts.Upgrade
{
    /// <summary>
    /// Has no fields; its FromVersion equals the ToVersion declared by Upgrade_Server.
    /// </summary>
    public class Upgrade_Server_Export_Task : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.4"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.5"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Server; }
        }


        /// <summary>
        /// Exceptions are only traced; because updates run last, a failure leaves every row as it
        /// was.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
              // Any exception from reading, parsing, conversion or the update batch is caught
              // below and only traced.
              UpgradeExportTask(dataAgent);

            }
            catch
            {
                Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
            }
        }
 

        /// <summary>
        /// Runs the same queries for both database types, with no check on the agent type.
        /// </summary>
        private void UpgradeExportTask(DataAgent dataAgent)
        {
            // The first dictionary holds the original XML per task ID; the second is filled only
            // once a row has fully converted.
            Dictionary<string, string> result = new Dictionary<string, string>();
            Dictionary<string, string> taskConf = new Dictionary<string, string>();
            // Selects the same four export task codes as Upgrade_Server.
            ScriptQuery command = new ScriptQuery("SELECT ID, Task_Conf FROM Tasks WHERE Task_Code = 'ExportCSV' OR Task_Code = 'ExportPQDIF' OR Task_Code = 'ExportExcel' OR Task_Code = 'ExportComtrade';");

            using (var reader = dataAgent.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    string id = reader.GetString(0); 
                    string conf = reader.GetString(1); 

                    // A duplicate or non-text ID throws and aborts the whole conversion.
                    result.Add(id, conf);
                }
            }
            foreach (KeyValuePair<string, string> valuePair in result)
            {
                // Only the event and Comtrade lists are changed by this method; no other entry of
                // the container is touched here.
                var configContainer = PQZxmlReader.ReadConfigurationAndValueContainer(valuePair.Value);
                string eventSignalParameters = string.Empty;
                configContainer.TryGetConfigurationValue(StandardConfigurationEnum.EventSignalParameters, out eventSignalParameters);

                // Converted only when the event list is present and non-empty.
                if (!string.IsNullOrEmpty(eventSignalParameters))
                {
                    // Parses the stored list as a dictionary from resolution to parameter set.
                    var setParameters = TaskXMLUtility.ReadTaskResolutionParameters(eventSignalParameters);
                    // Built fresh rather than edited in place, so keys without a mapping are
                    // simply never added.
                    var resultParams = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
                    // With an empty parse, the stored event list is left exactly as it was.
                    if (setParameters.Count > 0)
                    {
                
                        
                        foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> valuePairParams in setParameters)
                        {
                            // Every path that reaches the clone loop assigns this, since default
                            // continues, so no parameter receives a null interval.
                            SyncInterval calcInterval = null;
                            // FourIntervalSync and One10CyclesSync both map to the 10-cycle
                            // interval.
                            switch (valuePairParams.Key)
                            {
                                case ResolutionTypeData.OneCycle:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.ISCYC);}
                                    break;
                                case ResolutionTypeData.OneInterval:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.OneInterval);}
                                    break;
                                case ResolutionTypeData.FundamentalSync:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.OneFundamental);}
                                    break;
                                // Example: a list keyed by FourIntervalSync and One10CyclesSync
                                // gives two output entries, both with One10Cycles intervals and
                                // each keeping its own key.
                                case ResolutionTypeData.FourIntervalSync:
                                case ResolutionTypeData.One10CyclesSync:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.One10Cycles);}
                                    break;

                                default:
                                    // Resolutions without a mapping are dropped from the rewritten
                                    // list, not kept unchanged.
                                    continue;
                            }

                            // A new set for each resolution key, holding only the clones.
                            HashSet<MeasurementParameterBase> setParameter = new HashSet<MeasurementParameterBase>();
                            foreach (MeasurementParameterBase parameter in valuePairParams.Value)
                            {
                                // Each parameter is cloned so the parsed set is not mutated while
                                // it is being enumerated.
                                MeasurementParameterBase newParam = parameter.Clone() as MeasurementParameterBase;
                                // Every converted parameter gets a 10-cycle calculation base and
                                // RMS quantity, whatever the resolution.
                                newParam.CalcultionBase = CalculationBase.One10Cycles;
                                // One SyncInterval object is shared by every parameter under this
                                // key.
                                newParam.SyncInterval = calcInterval;
                                newParam.Quantity = QuantityEnum.RMS;
                                setParameter.Add(newParam);
                            }
                            // Keys come from a dictionary, so Add cannot see a duplicate here.
                            resultParams.Add(valuePairParams.Key, setParameter);
                        }
                        //Create XML
                        string xmlparam = TaskXMLUtility.WriteTaskResolutionParameters(resultParams, false);

                        // If every key was skipped, this writes an empty resolution list over the
                        // old one.
                        configContainer.AddParamWithValue(StandardConfigurationEnum.EventSignalParameters, xmlparam);
                    }
                }


                // The Comtrade list is converted independently of the event list, so one can be
                // rewritten while the other is absent.
                string comtradeSignalParameters = string.Empty;
                configContainer.TryGetConfigurationValue(StandardConfigurationEnum.CometradeSignalParameters, out comtradeSignalParameters);
 
                if (!string.IsNullOrEmpty(comtradeSignalParameters))
                {
                    // Same conversion as the event list; both blocks must be changed together.
                    var setParameters = TaskXMLUtility.ReadTaskResolutionParameters(comtradeSignalParameters);
                    var resultParams = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
                    // An empty parse leaves the stored Comtrade list untouched.
                    if (setParameters.Count > 0)
                    {

                        foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> valuePairParams in setParameters)
                        {
                            // Assigned on every path that reaches the clone loop below.
                            SyncInterval calcInterval = null;
                            switch (valuePairParams.Key)
                            {
                                case ResolutionTypeData.OneCycle:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.ISCYC);}
                                    break;
                                case ResolutionTypeData.OneInterval:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.OneInterval);}
                                    break;
                                case ResolutionTypeData.FundamentalSync:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.OneFundamental);}
                                    break;
                                case ResolutionTypeData.FourIntervalSync:
                                case ResolutionTypeData.One10CyclesSync:
                                    {calcInterval = new SyncInterval(IntervalSynchronized.One10Cycles);}
                                    break;

                                default:
                                    // Unmapped resolutions are dropped.
                                    continue;
                            }

                            HashSet<MeasurementParameterBase> setParameter = new HashSet<MeasurementParameterBase>();
                            foreach (MeasurementParameterBase parameter in valuePairParams.Value)
                            {
                                // Cloned so the parsed set is not changed while it is being
                                // enumerated.
                                MeasurementParameterBase newParam = parameter.Clone() as MeasurementParameterBase;
                                newParam.CalcultionBase = CalculationBase.One10Cycles;
                                newParam.SyncInterval = calcInterval;
                                newParam.Quantity = QuantityEnum.RMS;
                                setParameter.Add(newParam);
                            }
                            // Keyed by the original resolution, so the output keeps the input keys
                            // minus the unmapped ones.
                            resultParams.Add(valuePairParams.Key, setParameter);
                        }
                        //Create XML
                        string xmlparam = TaskXMLUtility.WriteTaskResolutionParameters(resultParams, false);

                        configContainer.AddParamWithValue(StandardConfigurationEnum.CometradeSignalParameters, xmlparam);
                    }
                }




                // Every selected task is written back, changed or not.
                string configStr = PQZxmlWriter.WriteParameterAndValueContainer(configContainer, false);
                // The keys come from result, so this Add sees no duplicate.
                taskConf.Add(valuePair.Key, configStr);
            }

            // Empty when no export task matched; the batch call still receives it.
            List<ScriptQuery> comands = new List<ScriptQuery>();
            foreach (KeyValuePair<string, string> valuePair in taskConf)
            {
                command = new ScriptQuery("UPDATE Tasks SET Task_Conf = @taskConf WHERE ID = @id");
                command.AddParameter("taskConf", valuePair.Value);
                command.AddParameter("id", valuePair.Key);
                // Each UPDATE binds the XML and the ID as parameters on its own ScriptQuery.
                comands.Add(command);
            }
            // All updates go together after every row has converted.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(comands);
        }
    }
}
