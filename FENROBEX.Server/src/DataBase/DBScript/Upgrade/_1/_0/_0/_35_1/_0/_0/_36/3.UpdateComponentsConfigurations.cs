/*
* Update The Parameters Table
* ============================================
*/
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using System.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._35_1._0._0._36
{
    public partial class UpdateComponentsConfigurations : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get
            {
                return "1.0.0.35";
            }
        }

        string IUpgradeItem.ToVersion
        {
            get
            {
                return "1.0.0.36";
            }
        }

        /// <summary>
        /// Marks the step as a component-database script.
        /// </summary>
        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        /// <summary>
        /// Chooses which parameter rows to add based on the stored unit type. If the type cannot be
        /// read or parsed, or is not named in any branch, the method changes nothing. The branches
        /// are exclusive, so each unit type receives at most one set of inserts.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            ComponentUnitTypeEnum compUnitType;       
            if (FindUnitType(dataAgent, out compUnitType))
            {
                if (compUnitType == ComponentUnitTypeEnum.G4 || compUnitType == ComponentUnitTypeEnum.G4_3P)
                {
                    // G4 and G4_3P are the only types that also get the SupportInstant update, and
                    // it runs before their inserts.
                    UpdateParamsTable(dataAgent);
                    InsertAMDPrm(dataAgent);
                }
                else if (compUnitType == ComponentUnitTypeEnum.Sapphire3p_45 || compUnitType == ComponentUnitTypeEnum.Sapphire3p_53 || compUnitType == ComponentUnitTypeEnum.Sapphire3p_63 || compUnitType == ComponentUnitTypeEnum.Sapphire3p_53_63_3ph
                     || compUnitType == ComponentUnitTypeEnum.UEP101 || compUnitType == ComponentUnitTypeEnum.UEP105 || compUnitType == ComponentUnitTypeEnum.G5_ADMAP)
                {
                    // These seven types receive the same nine rows as G4, without the
                    // SupportInstant change.
                    InsertAMDPrm(dataAgent);
                }
                else if (compUnitType == ComponentUnitTypeEnum.Sapphire1p)
                {
                    // Sapphire1p receives only the two UP1 rows.
                    InsertSinglePhaseAMDPrm(dataAgent);
                }
                else if (compUnitType == ComponentUnitTypeEnum.Sapphire3p_XTU || compUnitType == ComponentUnitTypeEnum.G5)
                {
                    // Sapphire3p_XTU and G5 receive the same nine names, but with fetch method 5
                    // in place of 1.
                    InsertAMDPrmToG5(dataAgent);
                }
            }
        }

        /// <summary>
        /// Adds two rows for UP1 only: one ADMAMP row and one ADMAMPANG row. Nothing checks whether
        /// these names already exist, so running the method again inserts them again unless the
        /// table itself rejects duplicates.
        /// </summary>
        private static void InsertSinglePhaseAMDPrm(DataAgent dataAgent)
        {
            StringBuilder columnPrmsQueryBuilder = new StringBuilder();
            // The literal columns are, in order: Quantity 10, Interval IS1MIN, SupportInstant 0,
            // fetch method 1, flag 0, both periods and resolutions 0, channel type 2, FENROBEXType 9.
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMP_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, 0, 0, 2, 9, '');");
            // This row differs from the one above only in SupportFetchingMethod 0 and
            // FetchDataMethodFlag 6. Every ADMAMPANG row in this file uses that same pair.
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMPANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 0, 6, 0, 0, 0, 0, 2, 9, '');");

            ScriptQuery scriptQuery = new ScriptQuery(columnPrmsQueryBuilder.ToString());
            // Both INSERT statements travel in one script, each ending in a semicolon and
            // separated by the newline that AppendLine adds.
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }

        /// <summary>
        /// Inserts nine rows, one for each of ADMANG, ADMAMP and ADMAMPANG on UP1, UP2 and UP3.
        /// They share the literal values described in InsertSinglePhaseAMDPrm except for the fetch
        /// pair.
        /// </summary>
        private static void InsertAMDPrm(DataAgent dataAgent)
        {
            StringBuilder columnPrmsQueryBuilder = new StringBuilder();
            // The ADMANG and ADMAMP rows use SupportFetchingMethod 1 with FetchDataMethodFlag 0.
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMANG_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMANG_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMP_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMP_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMP_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, 0, 0, 2, 9, '');");
            // From here on, the ADMAMPANG rows switch to fetch method 0 with flag 6.
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMPANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 0, 6, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMPANG_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 0, 6, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMPANG_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 0, 6, 0, 0, 0, 0, 2, 9, '');");

            ScriptQuery scriptQuery = new ScriptQuery(columnPrmsQueryBuilder.ToString());
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }

        /// <summary>
        /// Sets the valid STD_FETCH_DATA_METHOD_TYPE entry to 'Http'. When no valid row exists, the
        /// UPDATE matches nothing and no row is added.
        /// </summary>
        private void UpdateFetchDataType(DataAgent dataAgent)
        {
            StringBuilder columnPrmsQueryBuilder = new StringBuilder();
            columnPrmsQueryBuilder.AppendLine("UPDATE Conf_Configurations SET ConfValue = 'Http' WHERE ConfName = 'STD_FETCH_DATA_METHOD_TYPE' AND IsValid = 1;");
            
            ScriptQuery scriptQuery = new ScriptQuery(columnPrmsQueryBuilder.ToString());
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }

        /// <summary>
        /// Uses the same nine names as InsertAMDPrm. Here the ADMANG and ADMAMP rows use
        /// SupportFetchingMethod 5, while the ADMAMPANG rows keep 0 and 6.
        /// </summary>
        private static void InsertAMDPrmToG5(DataAgent dataAgent)
        {
            StringBuilder columnPrmsQueryBuilder = new StringBuilder();
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 5, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMANG_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 5, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMANG_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 5, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMP_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 5, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMP_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 5, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMP_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 5, 0, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMPANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 0, 6, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMPANG_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 0, 6, 0, 0, 0, 0, 2, 9, '');");
            columnPrmsQueryBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_ADMAMPANG_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 0, 6, 0, 0, 0, 0, 2, 9, '');");

            ScriptQuery scriptQuery = new ScriptQuery(columnPrmsQueryBuilder.ToString());
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }

        /// <summary>
        /// Multiplies Col_1 by 1000 in every table that Historicaly_DataMapping lists with ENERGY
        /// in its name. For example, a stored value of 2.5 becomes 2500.
        /// </summary>
        private void UpdateEnergy(DataAgent dataAgent)
        {
            ScriptQuery query = new ScriptQuery(@"SELECT DISTINCT TableName FROM Historicaly_DataMapping WHERE TableName LIKE '%ENERGY%';");
        
            // The set keeps each name only once, so within one run each table is scaled a single
            // time. Nothing records that the scaling was done, so a second run multiplies by 1000
            // again.
            System.Collections.Generic.HashSet<string> tablesNames = new System.Collections.Generic.HashSet<string>();
            using (System.Data.Common.DbDataReader reader = dataAgent.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    tablesNames.Add(reader.GetString(0));
                }
            }

            StringBuilder upgradeEnregyQueryBuilder = new StringBuilder();
            foreach (string tableName in tablesNames)
            {
                // Table names are taken straight from the mapping rows and joined into one script
                // of UPDATE statements. When no tables match, the script is an empty string.
                upgradeEnregyQueryBuilder.Append("UPDATE ").Append(tableName).Append(" SET Col_1 = 1000*Col_1;");
            }

            query = new ScriptQuery(upgradeEnregyQueryBuilder.ToString());
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }

        /// <summary>
        /// Adds STD_IS_SEARCH_FOR_EVENTS with the value 'True', but only when no valid row for it
        /// exists.
        /// </summary>
        private void AddSearchEventsConfIfNotExists(DataAgent dataAgent)
        {
            bool configIsExsits = false;
            ScriptQuery selectConfScriptQuery = new ScriptQuery(@"SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_IS_SEARCH_FOR_EVENTS' AND IsValid = 1");
            using (DbDataReader reader = dataAgent.ExecuteReader(selectConfScriptQuery))
            {
                // A single row is enough to count as existing. Rows whose IsValid is not 1 are
                // never read, so such a row does not stop the insert and a second row can be added
                // next to it.
                if (reader.Read())
                {
                    configIsExsits = true;
                }
            }

            if (!configIsExsits)
            {
                // The new row is written with TimeStamp 0, type BOOL and IsValid 1, so the check
                // above finds it on any later run.
                selectConfScriptQuery = new ScriptQuery(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_SEARCH_FOR_EVENTS','BOOL','True',0,1);");
                dataAgent.ExecuteNonQueryWithoutTransaction(selectConfScriptQuery);
            }
        }

        /// <summary>
        /// Reads the component's unit type (the valid STD_COMPONENT_UNIT_TYPE row); false when it
        /// is missing or names no ComponentUnitTypeEnum member.
        /// </summary>
        private bool FindUnitType(DataAgent dataAgent, out ComponentUnitTypeEnum unitType)
        {
            // Uses bound parameters instead of building the SQL string the way the script queries
            // elsewhere in this file do.
            SelectQuery selectQuery = new SelectQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName = @confName AND IsValid = @isValid");
            selectQuery.AddParameter("confName", "STD_COMPONENT_UNIT_TYPE");
            selectQuery.AddParameter("isValid", true);
            string unitTypeStr = null;
            using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
            {
                // When several valid rows exist, the last one read wins. With none, unitTypeStr
                // stays null, TryParse returns false and unitType is left at its default value.
                while (reader.Read())
                {
                    unitTypeStr = reader.GetString(0);
                }
            }

            return System.Enum.TryParse(unitTypeStr, out unitType);
        }

        /// <summary>
        /// Sets SupportInstant to 2 on every row whose name contains TEMPDSP, TEMPPSU or
        /// TEMPEXTERNAL. DoUpgrade calls it only for G4 and G4_3P.
        /// </summary>
        private void UpdateParamsTable(DataAgent dataAgent)
        {
            ScriptQuery query = new ScriptQuery(@"UPDATE MeasurementParameters SET SupportInstant = 2 WHERE Parameter LIKE '%TEMPDSP%' OR Parameter LIKE '%TEMPPSU%' OR Parameter LIKE '%TEMPEXTERNAL%';");
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }
    }
}
