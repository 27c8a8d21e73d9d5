using Common.Logging;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._45_1._0._0._46
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.45"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.46"; }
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
            // FindCompType returns null when no valid configuration row exists. Enum.TryParse then
            // fails and none of the fallback strings match, so no rows are inserted.
            string compTypeString = FindCompType(dataAgent);
            AddEventClassIndex(dataAgent);
            InsertHRMSANG(dataAgent, compTypeString);
        }

        private void AddEventClassIndex(DataAgent dataAgent)
        {
            ScriptQuery query;
            bool hasIndex = false;
            // Each branch queries its own database's catalog and sets hasIndex on the first row
            // found. For an agent of any other type, hasIndex stays false and the index is created
            // without a check.
            if (dataAgent is SqlDataAgent)
            {
                query = new ScriptQuery("SELECT * FROM sys.indexes WHERE name = 'Class_Index' AND object_id = OBJECT_ID('Ev_Events');");
                using (DbDataReader rdr = dataAgent.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        hasIndex = true;
                    }
                }
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                query = new ScriptQuery("SELECT * FROM sqlite_master WHERE type='index' AND name = 'Class_Index';");
                using (DbDataReader rdr = dataAgent.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        hasIndex = true;
                    }
                }
            }
            else if (dataAgent is PostgreSQLDataAgent)
            {
                StringBuilder create = new StringBuilder();
                create.Append("select t.relname as table_name, i.relname as index_name, a.attname as column_name ");
                create.Append("from pg_class t, pg_class i, pg_index ix, pg_attribute a ");
                // The names are lowercase because PostgreSQL folds unquoted identifiers to lower
                // case. The join through pg_index and pg_attribute returns one row per indexed
                // column, and any row at all counts as existing.
                create.Append("where t.oid = ix.indrelid and i.oid = ix.indexrelid and a.attrelid = t.oid and a.attnum = ANY(ix.indkey) and t.relkind = 'r' and t.relname = 'ev_events' and i.relname = 'class_index'");
                query = new ScriptQuery(create.ToString());
                using (DbDataReader rdr = dataAgent.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        hasIndex = true;
                    }
                }
            }

            // Creating the index only when it is absent matters because this CREATE INDEX has no
            // IF NOT EXISTS clause and would fail on a second run.
            if (!hasIndex)
            {
                query = new ScriptQuery("CREATE INDEX Class_Index ON Ev_Events(Class)");
                dataAgent.ExecuteNonQueryWithoutTransaction(query);
            }
        }

        private void InsertHRMSANG(DataAgent dataAgent, string componentUnitTypeString)
        {
            // When CheckIfHRMSANGExists finds a matching row, nothing is inserted and no query is
            // built.
            if (!CheckIfHRMSANGExists(dataAgent))
            {
                // bitZero supplies the values for Resolution_2 and Resolution_3. PostgreSQL needs
                // boolean literals, while the other databases take 0. Its trailing comma is needed
                // because it is spliced in just before " 2, 9".
                string bitZero = "0, 0,";
                if (dataAgent is PostgreSQLDataAgent)
                {
                    bitZero = "false, false,";
                }
                StringBuilder query = new StringBuilder();

                ComponentUnitTypeEnum unitType;
                
                // Enum member names contain no spaces, so values such as "Siemens PAC5200" cannot
                // parse and are handled by the string checks in the else branch.
                if (Enum.TryParse<ComponentUnitTypeEnum>(componentUnitTypeString, out unitType))
                {
                    #region NewNameDef
                    // The first group of unit types breaks without appending anything. The second
                    // group appends both rows. Any other parsed value falls to default and adds
                    // nothing.
                    switch (unitType)
                    {
                        case ComponentUnitTypeEnum.NI9244_PQ204:
                        case ComponentUnitTypeEnum.NI9227_IC6:
                        case ComponentUnitTypeEnum.NI9244_PQ403:
                        case ComponentUnitTypeEnum.NI4463_150V:
                        case ComponentUnitTypeEnum.NI4463_300V:
                        case ComponentUnitTypeEnum.NI9227_PQ100:
                        case ComponentUnitTypeEnum.IM8U4I_I63LA:
                        case ComponentUnitTypeEnum.IM8U4I_I20A:
                        case ComponentUnitTypeEnum.IM8U4I_I16A:
                        case ComponentUnitTypeEnum.IM8U4I_I63A:
                        case ComponentUnitTypeEnum.NI9227_PQ101:
                        case ComponentUnitTypeEnum.PQZIV:
                        case ComponentUnitTypeEnum.NXP:
                        case ComponentUnitTypeEnum.PQZIV_IC6:
                        case ComponentUnitTypeEnum.NXPV3_IC6:
                        case ComponentUnitTypeEnum.PQ204:
                        case ComponentUnitTypeEnum.PQ205:
                            break;
                        case ComponentUnitTypeEnum.GEPQM:
                        case ComponentUnitTypeEnum.GEPQM_II:
                        case ComponentUnitTypeEnum.Siemens_PAC3100:
                        case ComponentUnitTypeEnum.Siemens_SENTRON_PAC3100:
                        case ComponentUnitTypeEnum.IC5_PQM_XM_H:
                        case ComponentUnitTypeEnum.IC5_PQM_XM_S:
                        case ComponentUnitTypeEnum.PQM_III:
                        case ComponentUnitTypeEnum.PQM_II:
                        case ComponentUnitTypeEnum.G4400:
                        case ComponentUnitTypeEnum.G4500:
                        case ComponentUnitTypeEnum.Siemens_PAC3200:
                        case ComponentUnitTypeEnum.Siemens_SENTRON_PAC3200:
                        case ComponentUnitTypeEnum.Siemens_PAC4200:
                        case ComponentUnitTypeEnum.Siemens_SENTRON_PAC4200:
                        case ComponentUnitTypeEnum.G4100:
                        case ComponentUnitTypeEnum.G4420:
                        case ComponentUnitTypeEnum.G4430:
                        case ComponentUnitTypeEnum.Generic_Modbus:
                            // The values follow the column list in order. On PostgreSQL the tail
                            // becomes "0, 1, 0, 0, 0, false, false, 2, 9, ''", which ends with
                            // SupportChannelType 2, FENROBEXType 9 and an empty Details.
                            query.Append(@"INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('MULTI_STD_HRMSANG_0:511_BCYC_CH_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, " + bitZero + @" 2, 9, '');");
                            query.Append(@"INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('MULTI_STD_HRMSANGREV1_0:511_BCYC_CH_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, " + bitZero + @" 2, 9, '');");
                            break;
                        default:
                            break;
                    }
                    #endregion
                }
                else
                {
                    // if some other server which is not expected
                    if (componentUnitTypeString == "FastModbus" ||
                        componentUnitTypeString == "Siemens PAC5200" ||
                        componentUnitTypeString == "LINAX PQ5000")
                    {
                        // These two rows are the same as the ones inserted for the second enum
                        // group.
                        query.Append(@"INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('MULTI_STD_HRMSANG_0:511_BCYC_CH_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, " + bitZero + @" 2, 9, '');");
                        query.Append(@"INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('MULTI_STD_HRMSANGREV1_0:511_BCYC_CH_#', 10, 'IS1MIN', 0, 1, 0, 0, 0, " + bitZero + @" 2, 9, '');");
                    }
                }
                
                
                // An empty builder means the unit type matched no inserting case, so no statement
                // is sent.
                if (query.Length > 0)
                {
                    ScriptQuery sqlQuery = new ScriptQuery(query.ToString());
                    dataAgent.ExecuteNonQueryWithoutTransaction(sqlQuery);
                }
            }
        }

        private bool CheckIfHRMSANGExists(DataAgent dataAgent)
        {
            bool hasIndex = false;
            // The LIKE pattern is a prefix match, so any Parameter starting with STD_HRMSANGREV1
            // counts as present.
            ScriptQuery query = new ScriptQuery("SELECT Parameter FROM MeasurementParameters WHERE Parameter LIKE 'STD_HRMSANGREV1%'");
            using (DbDataReader rdr = dataAgent.ExecuteReader(query))
            {
                if (rdr.Read())
                {
                    hasIndex = true;
                }
            }
            return hasIndex;
        }

        /// <summary>
        /// Finds the component unite type.
        /// </summary>
        /// <returns></returns>
        private string FindCompType(DataAgent dataAgent)
        {
            // IsValid is compared with 1 here and with true for PostgreSQL, because the literal
            // that type accepts depends on the database.
            string config = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            if (dataAgent is PostgreSQLDataAgent)
            {
                config = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = true";
            }
            ScriptQuery query = new ScriptQuery(config);
            String result = null;
            using (DbDataReader rdr = dataAgent.ExecuteReader(query))
            {
                // If several valid rows match, the loop keeps the last one read. If none match,
                // result stays null.
                while (rdr.Read())
                {
                    result = rdr.GetString(0);
                }
            }
            return result;
        }
    }
}
