using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._21_1._0._0._22
{

    /// <summary>
    /// Holds no state, and every value it works with is local to one DoUpgrade call.
    /// </summary>
    public class UpdateRealTimeParameters : IUpgradeItem
    {
        /// <summary>
        /// FromVersion and ToVersion are implemented explicitly, so they can be read only through
        /// an IUpgradeItem reference, not through an UpdateRealTimeParameters variable.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.21"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.22"; }
        }

        /// <summary>
        /// Represents the script type.
        /// </summary>
        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        /// <summary>
        /// Do Upgrade.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            // PostgreSQL and any other agent type are skipped entirely.
            if (dataAgent is SqlDataAgent)
            {
                UpdateRealTimePrmsMSSQL(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                UpdateRealTimePrmsSqlite(dataAgent);
            }
            
        }

        /// <summary>
        /// The SQL Server and SQLite paths are identical. A change to one must be copied to the
        /// other.
        /// </summary>
        private void UpdateRealTimePrmsMSSQL(DataAgent dataAgent)
        {
            // Rows whose IsValid is not 1 are neither read here nor touched by the matching UPDATE
            // below.
            ScriptQuery query = new ScriptQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName = 'STD_COMPONENT_LIST_OF_REALTIME_PARAMETERS' AND IsValid = 1;");
            List<ScriptQuery> queryList = new List<ScriptQuery>();
            // Each tuple pairs a row's TimeStamp with its rebuilt ConfValue, and the timestamp is
            // the only key the UPDATE uses to find the row again.
            List<Tuple<long, string>> updateValues = new List<Tuple<long, string>>();
            // Both out targets are overwritten by every SAMPLE code before use. Only
            // calculationBase feeds the sync lookup.
            CalculationBase calculationBase;
            string group;
            // All rows are read and buffered before any update runs, so the reader is closed
            // before the UPDATE statements execute.
            using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
            {
                while (dataReader.Read())
                {
                    string realTimePrmsValues = dataReader.GetString(0);
                    // GetInt64 expects the TimeStamp column to hold an integer value.
                    long realTimePrmsTimeStamp = dataReader.GetInt64(1);
                    // The stored value is a list of parameter codes separated by '$'. Splitting
                    // and rejoining preserves the order and keeps empty entries.
                    string[] splittedPrms = realTimePrmsValues.Split('$');
                    List<string> newPrmsList = new List<string>();
                    // Example: "A$X_SAMPLE$$C" splits into four entries, "A", "X_SAMPLE", "" and
                    // "C". Only the second is rebuilt, and the empty third entry goes through the
                    // else branch.
                    foreach (string prm in splittedPrms)
                    {
                        // Only codes containing "SAMPLE" are regenerated. All other codes are
                        // passed through unchanged.
                        if (prm.Contains("SAMPLE"))
                        {
                            // The group output is not used further in this loop.
                            MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(prm, out group, out calculationBase);
                            SyncInterval interval = GetEqualSyncAndCalcBase.GetSync(calculationBase);
                            // The parameter object is built from the original code, so everything
                            // except the sync interval set below comes from that code.
                            MeasurementParameterBase generatedParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(prm, FENROBEXType.REAL4, null, true);
                            // The sync interval is overwritten with the one that matches the
                            // calculation base before the code is rebuilt.
                            generatedParameter.SyncInterval = interval;
                            // Rebuilding the code from the object is what carries the new sync
                            // interval into the stored string. The entry keeps its position in the
                            // list.
                            newPrmsList.Add(generatedParameter.BuidCodeFromParameter());
                        }
                        else
                        {
                            newPrmsList.Add(prm);
                        }
                    }

                    // Joining with the same separator gives exactly as many entries as the split
                    // produced.
                    string splittedPrmsUpdatedValues = string.Join("$", newPrmsList);

                    // A tuple is added for every row read, even when no entry contained "SAMPLE",
                    // so each row gets an UPDATE that may write back its old value.
                    updateValues.Add(new Tuple<long, string>(realTimePrmsTimeStamp, splittedPrmsUpdatedValues));
                }
            }

            foreach (var item in updateValues)
            {
                // Rows are matched by ConfName and TimeStamp. If several valid rows of this name share a timestamp, each one
                // receives every update aimed at that timestamp, and the last update wins.
                query = new ScriptQuery(@"UPDATE Conf_Configurations SET ConfValue = @ConfValue WHERE ConfName = 'STD_COMPONENT_LIST_OF_REALTIME_PARAMETERS' AND TimeStamp = @TimeStamp AND IsValid = 1;");
                // The value is passed as a bound parameter, so characters in the rebuilt string
                // are never parsed as SQL.
                query.AddParameter("ConfValue", item.Item2);
                query.AddParameter("TimeStamp", item.Item1);
                // With no matching rows in the SELECT, the list holds only the fixed statements
                // that follow.
                queryList.Add(query);
            }
            // REPLACE acts on every '1:511' in the matched string, not only the one inside the
            // LIKE pattern.
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSACT_1:511%'");
            // Example: a Parameter holding "MULTI_STD_PWRHRMSACT_1:511" becomes
            // "MULTI_STD_PWRHRMSACT_0:511".
            queryList.Add(query);
            // This statement and the next two repeat the same replacement for the APP, PF and
            // REACT codes.
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSAPP_1:511%'");
            queryList.Add(query);
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSPF_1:511%'");
            queryList.Add(query);
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSREACT_1:511%'");
            queryList.Add(query);
            // Every 'BCYC' in a matched name becomes 'B1MIN', not only the one in the pattern.
            query = new ScriptQuery(@"UPDATE Historicaly_DataMapping SET ParameterName = REPLACE(ParameterName, 'BCYC', 'B1MIN') WHERE ParameterName LIKE '%STD_TOLERANCE_IS1MIN_BCYC%'");
            queryList.Add(query);
            // Same BCYC to B1MIN replacement, here on MeasurementParameters rows that match the
            // tolerance-channel pattern.
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, 'BCYC', 'B1MIN') WHERE Parameter LIKE '%STD_TOLERANCE_BCYC_CH%'");
            queryList.Add(query);
            // There is no IsValid filter, so every STD_RES_VTOI row is removed, valid or not.
            query = new ScriptQuery(@"DELETE FROM Conf_Configurations WHERE ConfName = 'STD_RES_VTOI';");
            queryList.Add(query);
            // All statements are passed as a single list, after the reads have finished.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(queryList);
        }

        /// <summary>
        /// Sends the same statements in the same order as the SQL Server path, because REPLACE,
        /// LIKE and parameter binding are written in a form both engines accept.
        /// </summary>
        private void UpdateRealTimePrmsSqlite(DataAgent dataAgent)
        {
            ScriptQuery query = new ScriptQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName = 'STD_COMPONENT_LIST_OF_REALTIME_PARAMETERS' AND IsValid = 1;");
            List<ScriptQuery> queryList = new List<ScriptQuery>();
            List<Tuple<long, string>> updateValues = new List<Tuple<long, string>>();
            CalculationBase calculationBase;
            string group;
            using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
            {
                while (dataReader.Read())
                {
                    string realTimePrmsValues = dataReader.GetString(0);
                    long realTimePrmsTimeStamp = dataReader.GetInt64(1);
                    string[] splittedPrms = realTimePrmsValues.Split('$');
                    List<string> newPrmsList = new List<string>();
                    foreach (string prm in splittedPrms)
                    {
                        // string.Contains compares ordinally and is case-sensitive, so a code with
                        // "sample" in lower case is passed through unchanged.
                        if (prm.Contains("SAMPLE"))
                        {
                            MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(prm, out group, out calculationBase);
                            SyncInterval interval = GetEqualSyncAndCalcBase.GetSync(calculationBase);
                            MeasurementParameterBase generatedParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(prm, FENROBEXType.REAL4, null, true);
                            generatedParameter.SyncInterval = interval;
                            newPrmsList.Add(generatedParameter.BuidCodeFromParameter());
                        }
                        else
                        {
                            newPrmsList.Add(prm);
                        }
                    }

                    string splittedPrmsUpdatedValues = string.Join("$", newPrmsList);

                    updateValues.Add(new Tuple<long, string>(realTimePrmsTimeStamp, splittedPrmsUpdatedValues));
                }
            }

            // Updates are queued only after the reader above has been disposed.
            foreach (var item in updateValues)
            {
                query = new ScriptQuery(@"UPDATE Conf_Configurations SET ConfValue = @ConfValue WHERE ConfName = 'STD_COMPONENT_LIST_OF_REALTIME_PARAMETERS' AND TimeStamp = @TimeStamp AND IsValid = 1;");
                query.AddParameter("ConfValue", item.Item2);
                query.AddParameter("TimeStamp", item.Item1);
                queryList.Add(query);
            }
            // In SQLite, LIKE ignores ASCII case by default while REPLACE matches case exactly, so
            // a row can match the pattern and still keep its text if its case differs.
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSACT_1:511%'");
            queryList.Add(query);
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSAPP_1:511%'");
            queryList.Add(query);
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSPF_1:511%'");
            queryList.Add(query);
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, '1:511', '0:511') WHERE Parameter LIKE '%MULTI_STD_PWRHRMSREACT_1:511%'");
            queryList.Add(query);
            // The mapping table's ParameterName column is renamed with the same rule as in the SQL
            // Server path.
            query = new ScriptQuery(@"UPDATE Historicaly_DataMapping SET ParameterName = REPLACE(ParameterName, 'BCYC', 'B1MIN') WHERE ParameterName LIKE '%STD_TOLERANCE_IS1MIN_BCYC%'");
            queryList.Add(query);
            query = new ScriptQuery(@"UPDATE MeasurementParameters SET Parameter = REPLACE(Parameter, 'BCYC', 'B1MIN') WHERE Parameter LIKE '%STD_TOLERANCE_BCYC_CH%'");
            queryList.Add(query);
            query = new ScriptQuery(@"DELETE FROM Conf_Configurations WHERE ConfName = 'STD_RES_VTOI';");
            queryList.Add(query);
            // In the list, the per-row configuration updates come first, then the parameter
            // renames, and the STD_RES_VTOI delete comes last.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(queryList);
        }
    }

}
