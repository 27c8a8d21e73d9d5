using System;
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
    /// The class holds no fields. Each DoUpgrade call works only on what it reads from the
    /// database, and the step is described to callers only by FromVersion, ToVersion and
    /// DBScriptType.
    /// </summary>
    public class Upgrade_Server : IUpgradeItem
    {
        /// <summary>
        /// Implemented explicitly, so FromVersion and ToVersion can be reached only through an
        /// IUpgradeItem reference, while DBScriptType is also public on the class itself.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.3"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.4"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Server; }
        }


        /// <summary>
        /// Any exception is swallowed and only traced, so a failed conversion leaves every row
        /// untouched (the updates run only after all rows convert) and does not stop the upgrade
        /// chain.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
                // Agents of any other type are skipped without a trace message.
                if (dataAgent is SqlDataAgent)
                {
                    // The is checks test the runtime type, so an agent class derived from
                    // SqlDataAgent also takes this path.
                    GetConfMSSQL(dataAgent);
                }
                else if (dataAgent is SQLiteDataAgent)
                {
                    GetConfSqlite(dataAgent);
                }

            }
            catch
            {
                // The message carries neither the exception nor the task ID, so a failure shows
                // only as this line in the trace output.
                Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
            }
        }


        /// <summary>
        /// Reads all matching rows first, converts each in memory, then writes them back in one
        /// batch, so the reader is closed before any UPDATE runs.
        /// </summary>
        private void GetConfSqlite(DataAgent dataAgent)
        {
            // Only these four export task codes are selected; tasks with any other Task_Code keep
            // their configuration exactly as stored.
            string comand = "SELECT ID, Task_Conf FROM Tasks WHERE Task_Code = 'ExportCSV' OR Task_Code = 'ExportPQDIF' OR Task_Code = 'ExportExcel' OR Task_Code = 'ExportComtrade';";

            // Maps each task ID to its original Task_Conf XML and is filled only while the reader
            // is open.
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Maps each task ID to its rewritten XML; the conversion loop fills it and only the
            // update loop reads it.
            Dictionary<string, string> taskConf = new Dictionary<string, string>();
            // The command variable is reassigned later for each UPDATE, so after reading it no
            // longer refers to this SELECT.
            ScriptQuery command = new ScriptQuery(comand);

            using (var reader = dataAgent.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // GetString requires ID to be stored as text; a null or non-text column throws
                    // and aborts the whole conversion.
                    string id = reader.GetString(0);
                    string conf = reader.GetString(1);

                    // Add throws on a duplicate ID, which also aborts the whole conversion.
                    result.Add(id, conf);
                }
            }

            foreach (KeyValuePair<string, string> valuePair in result)
            {
                // The parsed container is changed in place by the steps below and serialized once
                // at the end of this iteration, so each later step sees the earlier changes.
                var config = PQZxmlReader.ReadConfigurationAndValueContainer(valuePair.Value);
                string csvSignalParameters = string.Empty;
                // The return value is ignored; only the IsNullOrEmpty check below decides whether
                // the CSV list gets converted.
                config.TryGetConfigurationValue(StandardConfigurationEnum.CsvSignalParameters, out csvSignalParameters);
                byte resolutionEvent;
                // If EventResolution is absent the out value stays 0, which the switch below maps
                // to OneCycle.
                config.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.EventResolution, out resolutionEvent);
                // The CSV signal list is converted only when present and non-empty; otherwise it
                // is left in its old format.
                if (!string.IsNullOrEmpty(csvSignalParameters))
                {
                    // Parses the old flat list into a set; if the set has no parameters, the CSV
                    // entry is left as stored.
                    HashSet<MeasurementParameterBase> setParameters = TaskXMLUtility.ReadTaskParameters(csvSignalParameters);

                    if (setParameters.Count > 0)
                    {

                        // Stored codes 0 to 3 are mapped explicitly; any other code falls back to
                        // OneInterval, e.g. 5 becomes OneInterval.
                        ResolutionTypeData resolutionEvemt = ResolutionTypeData.OneInterval;
                        // Example: a stored EventResolution of 2 gives One10CyclesSync, and the
                        // whole CSV set is written under that one key.
                        switch (resolutionEvent)
                        {
                            case 0:
                                resolutionEvemt = ResolutionTypeData.OneCycle;
                                break;
                            case 1:
                                resolutionEvemt = ResolutionTypeData.OneInterval;
                                break;
                            case 2:
                                resolutionEvemt = ResolutionTypeData.One10CyclesSync;
                                break;
                            case 3:
                                resolutionEvemt = ResolutionTypeData.FundamentalSync;
                                break;
                        }

                        // The new format groups the whole parameter set under a single resolution
                        // key.
                        string xmlparam =
                            TaskXMLUtility.WriteTaskResolutionParameters(
                                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>()
                                {
                                    {resolutionEvemt, setParameters},
                                }, false);

                        // Overwrites the old flat list under the same key.
                        config.AddParamWithValue(StandardConfigurationEnum.CsvSignalParameters, xmlparam);
                    }
                }
                // Comtrade takes its resolution from ComtradeResolution, not EventResolution, and
                // its list sits under the CometradeSignalParameters key as that key is spelled in
                // the enum.
                string comtradeSignalParameters = string.Empty;
                config.TryGetConfigurationValue(StandardConfigurationEnum.CometradeSignalParameters, out comtradeSignalParameters);
                byte resolutionComtrade;
                // If ComtradeResolution is absent the cast below yields enum value 0.
                config.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.ComtradeResolution, out resolutionComtrade);

                if (!string.IsNullOrEmpty(comtradeSignalParameters))
                {
                    HashSet<MeasurementParameterBase> setParameters = TaskXMLUtility.ReadTaskParameters(comtradeSignalParameters);

                    if (setParameters.Count > 0)
                    {
                        // Unlike the CSV case, the stored byte is cast directly, so the stored
                        // code must already match the ResolutionTypeData numbering.
                        ResolutionTypeData resolutionEvemt = (ResolutionTypeData)resolutionComtrade;
                        // Example: a stored ComtradeResolution of 3 is written as the
                        // ResolutionTypeData member whose value is 3, with no range check on the
                        // byte.
                        string xmlparam =
                            TaskXMLUtility.WriteTaskResolutionParameters(
                                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>()
                                {
                                    {resolutionEvemt, setParameters},
                                }, false);

                        config.AddParamWithValue(StandardConfigurationEnum.CometradeSignalParameters, xmlparam);
                    }
                }

                // Old PQDIF codes 0, 1, 2 become 7, 8, 9; any other code also becomes 7, e.g. 4
                // becomes 7.
                if (config.TryGetConfigurationValue(StandardConfigurationEnum.PQDIFResolution, out byte oldPQDIFResolution))
                {
                    // Example: a stored 1 becomes 8 and a stored 2 becomes 9. A stored 0, and
                    // every other code, ends at 7 because the switch leaves the default in place.
                    byte res = 7;
                    switch (oldPQDIFResolution)
                    {
                        case 0:
                            res = 7;
                            break;
                        case 1:
                            res = 8;
                            break;
                        case 2:
                            res = 9;
                            break;
                    }

                    // Stored as a byte under the same key; a task that had no PQDIFResolution
                    // skips this block and gains no entry.
                    config.AddParamWithValue(StandardConfigurationEnum.PQDIFResolution, res);
                }

                // Excel gets the same flat-to-grouped conversion as Comtrade, with its key taken
                // from ExcelResolution.
                string excelSignalParameters = string.Empty;
                config.TryGetConfigurationValue(StandardConfigurationEnum.ExcelSignalParameters, out excelSignalParameters);
                byte resolutionExcel;
                // Read before ExcelResolution is renumbered below, so the signal list is keyed by
                // the old code; swapping these two steps would cast the new 7 to 9 instead.
                config.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.ExcelResolution, out resolutionExcel);
                if (!string.IsNullOrEmpty(excelSignalParameters))
                {
                    HashSet<MeasurementParameterBase> setParameters = TaskXMLUtility.ReadTaskParameters(excelSignalParameters);

                    if (setParameters.Count > 0)
                    {

                        // Example: a stored ExcelResolution of 1 keys the signal list by
                        // ResolutionTypeData value 1, and the block below then stores 8 as the new
                        // ExcelResolution.
                        ResolutionTypeData resolutionEvemt = (ResolutionTypeData)resolutionExcel;
                        string xmlparam =
                            TaskXMLUtility.WriteTaskResolutionParameters(
                                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>()
                                {
                                    {resolutionEvemt, setParameters},
                                }, false);

                        config.AddParamWithValue(StandardConfigurationEnum.ExcelSignalParameters, xmlparam);
                    }
                }

                // Same renumbering as PQDIF: 0, 1, 2 become 7, 8, 9 and anything else becomes 7.
                if (config.TryGetConfigurationValue(StandardConfigurationEnum.ExcelResolution, out byte oldExcelResolution))
                {
                    byte res = 7;
                    switch (oldExcelResolution)
                    {
                        case 0:
                            res = 7;
                            break;
                        case 1:
                            res = 8;
                            break;
                        case 2:
                            res = 9;
                            break;
                    }

                    // From here on, ExcelResolution holds 7, 8 or 9, while the Excel signal list
                    // stays keyed by the cast of the old code.
                    config.AddParamWithValue(StandardConfigurationEnum.ExcelResolution, res);
                }


                // Every selected task is rewritten, even one where nothing changed.
                string confVal = PQZxmlWriter.WriteParameterAndValueContainer(config, false);
                // The keys come from result, so no ID repeats here and this Add cannot throw.
                taskConf.Add(valuePair.Key, confVal);
            }

            // One parameterized UPDATE per task. The XML goes in as a bound value, so quotes or
            // markup inside it do not change the statement text.
            List<ScriptQuery> comands = new List<ScriptQuery>();
            foreach (KeyValuePair<string, string> valuePair in taskConf)
            {
                // A new ScriptQuery for each row, each carrying its own two parameters.
                command = new ScriptQuery("UPDATE Tasks SET Task_Conf = @taskConf WHERE ID = @id");
                command.AddParameter("taskConf", valuePair.Value);
                // The ID is bound as the same string that GetString returned for that row.
                command.AddParameter("id", valuePair.Key);
                comands.Add(command);
            }

            // All updates are sent together after conversion has finished for every row.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(comands);
        }


        /// <summary>
        /// Same steps as the SQLite path; a change to the conversion has to be made in both
        /// methods.
        /// </summary>
        private void GetConfMSSQL(DataAgent dataAgent)
        {
            // Same four task codes as the SQLite query; both queries must stay identical for both
            // database types to convert the same set of tasks.
            string comand = "SELECT ID, Task_Conf FROM Tasks WHERE Task_Code = 'ExportCSV' OR Task_Code = 'ExportPQDIF' OR Task_Code = 'ExportExcel' OR Task_Code = 'ExportComtrade';";

            Dictionary<string, string> result = new Dictionary<string, string>();
            Dictionary<string, string> taskConf = new Dictionary<string, string>();
            ScriptQuery command = new ScriptQuery(comand);

            // The reader is disposed at the end of this block, before any UPDATE is built.
            using (var reader = dataAgent.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // A null or non-text ID column throws here, and DoUpgrade's catch then
                    // abandons the whole step.
                    string id = reader.GetString(0);
                    string conf = reader.GetString(1);

                    // A repeated ID throws from Add and ends the conversion before any row is
                    // written.
                    result.Add(id, conf);
                }
            }

            foreach (KeyValuePair<string, string> valuePair in result)
            {
                // Each row is parsed, changed and serialized on its own; rows share nothing but
                // the two dictionaries.
                var config = PQZxmlReader.ReadConfigurationAndValueContainer(valuePair.Value);
                string csvSignalParameters = string.Empty;
                config.TryGetConfigurationValue(StandardConfigurationEnum.CsvSignalParameters, out csvSignalParameters);
                byte resolutionEvent;
                config.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.EventResolution, out resolutionEvent);
                if (!string.IsNullOrEmpty(csvSignalParameters))
                {
                    HashSet<MeasurementParameterBase> setParameters = TaskXMLUtility.ReadTaskParameters(csvSignalParameters);

                    if (setParameters.Count > 0)
                    {
                        // Codes outside 0 to 3 fall back to OneInterval.
                        ResolutionTypeData resolutionEvemt = ResolutionTypeData.OneInterval;
                        // Example: a stored 3 gives FundamentalSync, while a stored 7 matches no
                        // case and keeps OneInterval.
                        switch (resolutionEvent)
                        {
                            case 0:
                                resolutionEvemt = ResolutionTypeData.OneCycle;
                                break;
                            case 1:
                                resolutionEvemt = ResolutionTypeData.OneInterval;
                                break;
                            case 2:
                                resolutionEvemt = ResolutionTypeData.One10CyclesSync;
                                break;
                            case 3:
                                resolutionEvemt = ResolutionTypeData.FundamentalSync;
                                break;
                        }

                        string xmlparam =
                            TaskXMLUtility.WriteTaskResolutionParameters(
                                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>()
                                {
                                    {resolutionEvemt, setParameters},
                                }, false);

                        config.AddParamWithValue(StandardConfigurationEnum.CsvSignalParameters, xmlparam);
                    }
                }
                string comtradeSignalParameters = string.Empty;
                config.TryGetConfigurationValue(StandardConfigurationEnum.CometradeSignalParameters, out comtradeSignalParameters);
                byte resolutionComtrade;
                // Read even when there is no Comtrade list, but used only inside the conversion
                // block below.
                config.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.ComtradeResolution, out resolutionComtrade);

                if (!string.IsNullOrEmpty(comtradeSignalParameters))
                {
                    HashSet<MeasurementParameterBase> setParameters = TaskXMLUtility.ReadTaskParameters(comtradeSignalParameters);

                    if (setParameters.Count > 0)
                    {
                        // Direct cast; the stored byte must already use ResolutionTypeData
                        // numbering.
                        ResolutionTypeData resolutionEvemt = (ResolutionTypeData)resolutionComtrade;
                        string xmlparam =
                            TaskXMLUtility.WriteTaskResolutionParameters(
                                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>()
                                {
                                    {resolutionEvemt, setParameters},
                                }, false);

                        config.AddParamWithValue(StandardConfigurationEnum.CometradeSignalParameters, xmlparam);
                    }
                }

                // 0, 1, 2 become 7, 8, 9; any other code becomes 7.
                if (config.TryGetConfigurationValue(StandardConfigurationEnum.PQDIFResolution, out byte oldPQDIFResolution))
                {
                    // Example: a stored 2 becomes 9, and a stored 5 matches no case and keeps 7.
                    byte res = 7;
                    switch (oldPQDIFResolution)
                    {
                        case 0:
                            res = 7;
                            break;
                        case 1:
                            res = 8;
                            break;
                        case 2:
                            res = 9;
                            break;
                    }

                    config.AddParamWithValue(StandardConfigurationEnum.PQDIFResolution, res);
                }

                // As in the SQLite path, the Excel list must be keyed before its resolution is
                // renumbered.
                string excelSignalParameters = string.Empty;
                config.TryGetConfigurationValue(StandardConfigurationEnum.ExcelSignalParameters, out excelSignalParameters);
                byte resolutionExcel;
                // Read before the ExcelResolution renumbering below, so the cast uses the old
                // code.
                config.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.ExcelResolution, out resolutionExcel);
                if (!string.IsNullOrEmpty(excelSignalParameters))
                {
                    HashSet<MeasurementParameterBase> setParameters = TaskXMLUtility.ReadTaskParameters(excelSignalParameters);

                    if (setParameters.Count > 0)
                    {
                        ResolutionTypeData resolutionEvemt = (ResolutionTypeData)resolutionExcel;
                        string xmlparam =
                            TaskXMLUtility.WriteTaskResolutionParameters(
                                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>()
                                {
                                    {resolutionEvemt, setParameters},
                                }, false);

                        config.AddParamWithValue(StandardConfigurationEnum.ExcelSignalParameters, xmlparam);
                    }
                }

                // 0, 1, 2 become 7, 8, 9; any other code becomes 7.
                if (config.TryGetConfigurationValue(StandardConfigurationEnum.ExcelResolution, out byte oldExcelResolution))
                {
                    // Example: a stored 0 becomes 7 and a stored 1 becomes 8.
                    byte res = 7;
                    switch (oldExcelResolution)
                    {
                        case 0:
                            res = 7;
                            break;
                        case 1:
                            res = 8;
                            break;
                        case 2:
                            res = 9;
                            break;
                    }

                    config.AddParamWithValue(StandardConfigurationEnum.ExcelResolution, res);
                }


                string confVal = PQZxmlWriter.WriteParameterAndValueContainer(config, false);
                // The rewritten XML is held per task ID until every row has converted.
                taskConf.Add(valuePair.Key, confVal);
            }

            // This list is empty when no export task matched, and it is still passed to the batch
            // call.
            List<ScriptQuery> comands = new List<ScriptQuery>();
            foreach (KeyValuePair<string, string> valuePair in taskConf)
            {
                command = new ScriptQuery("UPDATE Tasks SET Task_Conf = @taskConf WHERE ID = @id");
                command.AddParameter("taskConf", valuePair.Value);
                command.AddParameter("id", valuePair.Key);
                comands.Add(command);
            }

            dataAgent.ExecuteNonQueryWithoutOpenConnection(comands);
        }
    }
}
