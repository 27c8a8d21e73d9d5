/*
* Update The PQ Events Table With The New Column: [IsAggregated]
* ============================================
*/
using System;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using System.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._34_1._0._0._35
{
    /// <summary>
    /// Rebuilds the PQ events table so that it gains an IsAggregated column. It then renames energy
    /// parameters in MeasurementParameters, but only for two unit types.
    /// </summary>
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get
            {
                return "1.0.0.34";
            }
        }

        string IUpgradeItem.ToVersion
        {
            get
            {
                return "1.0.0.35";
            }
        }

        /// <summary>
        /// Unlike the version pair this property is public, and it marks the step as a
        /// component-database script.
        /// </summary>
        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        /// <summary>
        /// Runs two independent steps in order: first the table rebuild, then the parameter rename,
        /// which depends on the stored unit type.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            StringBuilder buildTableString = null;
            // Each branch writes the full definition of the new table in its own dialect. Only
            // these two agent types produce a definition; for any other agent the builder stays
            // null.
            if (dataAgent is SQLiteDataAgent)
            {
                buildTableString = new StringBuilder();
                buildTableString.Append("CREATE TABLE [Ev_PQEvents]");
                buildTableString.Append(@"(");
                // In SQLite an INTEGER PRIMARY KEY column is an alias for the rowid, so IDs copied
                // in from the old table keep their values.
                buildTableString.Append("[ID] [integer] PRIMARY KEY NOT NULL,");
                buildTableString.Append("[StartTime] [bigint],");
                buildTableString.Append("[EndTime] [bigint],");
                buildTableString.Append("[Duration] [bigint],");
                buildTableString.Append("[Event_Configuration_ID] [int],");
                buildTableString.Append("[UserTag] [tinyint],");
                buildTableString.Append("[Severity] [tinyint],");
                buildTableString.Append("[Value] [real],");
                buildTableString.Append("[Deviation] [real],");
                buildTableString.Append("[ActivateThreshold] [real],");
                buildTableString.Append("[CH_a] [int],");
                buildTableString.Append("[CH_b] [int],");
                buildTableString.Append("[CH_c] [int],");
                buildTableString.Append("[CH_d] [int],");
                buildTableString.Append("[Feeder_a] [int],");
                buildTableString.Append("[Feeder_b] [int],");
                buildTableString.Append("[Feeder_c] [int],");
                buildTableString.Append("[Network_a] [int],");
                buildTableString.Append("[Network_b] [int],");
                buildTableString.Append("[Network_c] [int],");
                buildTableString.Append("[VoltagePhases] [tinyint],");
                buildTableString.Append("[CurrentPhases] [tinyint],");
                // This is the one new column. It has no default, so every row copied from the old
                // table gets NULL here.
                buildTableString.Append("[IsAggregated] [bit],");
                buildTableString.Append("[IDSet] [nvarchar],");
                buildTableString.Append("[Additional_Data] [nvarchar],");
                // Ties each PQ event to the row in Ev_Events that has the same ID.
                buildTableString.Append("FOREIGN KEY([ID]) REFERENCES[Ev_Events] ([ID])");
                buildTableString.Append(@");");
            }
            else if (dataAgent is SqlDataAgent)
            {
                buildTableString = new StringBuilder();
                buildTableString.Append(@"CREATE TABLE [dbo].[Ev_PQEvents] ");
                buildTableString.Append(@"(");
                // Unlike the SQLite branch, ID here is a plain bigint and gets its key from the
                // named constraint further down.
                buildTableString.Append("[ID] [bigint],");
                buildTableString.Append("[StartTime] [bigint],");
                buildTableString.Append("[EndTime] [bigint],");
                buildTableString.Append("[Duration] [bigint],");
                buildTableString.Append("[Event_Configuration_ID] [int],");
                buildTableString.Append("[UserTag] [tinyint],");
                buildTableString.Append("[Severity] [tinyint],");
                buildTableString.Append("[Value] [real],");
                buildTableString.Append("[Deviation] [real],");
                buildTableString.Append("[ActivateThreshold] [real],");
                buildTableString.Append("[CH_a] [int],");
                buildTableString.Append("[CH_b] [int],");
                buildTableString.Append("[CH_c] [int],");
                buildTableString.Append("[CH_d] [int],");
                buildTableString.Append("[Feeder_a] [int],");
                buildTableString.Append("[Feeder_b] [int],");
                buildTableString.Append("[Feeder_c] [int],");
                buildTableString.Append("[Network_a] [int],");
                buildTableString.Append("[Network_b] [int],");
                buildTableString.Append("[Network_c] [int],");
                buildTableString.Append("[VoltagePhases] [tinyint],");
                buildTableString.Append("[CurrentPhases] [tinyint],");
                buildTableString.Append("[IsAggregated] [bit],");
                buildTableString.Append("[IDSet] [nvarchar](MAX),");
                buildTableString.Append("[Additional_Data] [nvarchar](MAX),");
                // This constraint name is the one that UpdatePQEventTable first renames to
                // PK_Ev_PQEvents_old. The old name has to be freed because SQL Server requires
                // constraint names to be unique within a schema.
                buildTableString.Append("CONSTRAINT [PK_Ev_PQEvents] PRIMARY KEY CLUSTERED");
                buildTableString.Append(@"(");
                buildTableString.Append("[ID]");
                buildTableString.Append("), FOREIGN KEY (ID) REFERENCES [dbo].[Ev_Events]([ID]));");
            }

            StringBuilder columnsNameBuilderNew = new StringBuilder();
            // INSERT ... SELECT matches columns by position, so the same list on both sides keeps
            // every value in its own column. Any column added to this list must exist in both the
            // old table and the new one.
            columnsNameBuilderNew.Append("ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IDSet, Additional_Data");
            // The same list is passed for both the new and old columns because every column that
            // is copied exists in both tables. IsAggregated is not copied.
            UpdatePQEventTable(dataAgent, "Ev_PQEvents", buildTableString.ToString(), columnsNameBuilderNew.ToString(), columnsNameBuilderNew.ToString());

            // Runs after the rebuild. It reads Conf_Configurations and does not touch the PQ
            // events table.
            UpdateParamsTableInSelectedComps(dataAgent);
        }

        /// <summary>
        /// Builds a single script: rename the existing table to &lt;name&gt;_old, create the new
        /// table, copy the rows across, then drop the old table. For "Ev_PQEvents" the temporary
        /// name is "Ev_PQEvents_old". The steps are sent together in that order as one query.
        /// </summary>
        private void UpdatePQEventTable(DataAgent dataAgent, String dataTableName, String buildTableString, String columnListStrNew, String columnListStrOld)
        {
            StringBuilder builder = new StringBuilder();

            String dataTableNameOld = dataTableName + "_old";

            // Every agent that is not SQLite takes the sp_rename branch.
            if (dataAgent is SQLiteDataAgent)
            {
                builder.Append("ALTER TABLE " + dataTableName + " RENAME TO " + dataTableNameOld + ";");
            }
            else
            {
                // The constraint name is fixed here, so this method fits only the Ev_PQEvents
                // table, even though the table name is passed in as a parameter.
                builder.Append(" EXEC sp_rename 'PK_Ev_PQEvents','PK_Ev_PQEvents_old';");
                builder.Append(" EXEC sp_rename '").Append(dataTableName).Append("','").Append(dataTableNameOld).Append("';");
            }

            builder.Append(buildTableString);
            // Copies the rows before the DROP on the next line, so the data is already in the new
            // table by the time the _old table is removed.
            builder.Append(" INSERT INTO " + dataTableName + "(" + columnListStrNew + ") SELECT " + columnListStrOld + " FROM " + dataTableNameOld + ";");
            builder.Append(" DROP TABLE " + dataTableNameOld + ";");
            ScriptQuery query = new ScriptQuery(builder.ToString());
            dataAgent.ExecuteNonQueryWithoutOpenConnection(query);
        }

        private void UpdateParamsTableInSelectedComps(DataAgent dataAgent)
        {
            ScriptQuery query = new ScriptQuery(@"SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            // Stays null when no valid row exists, in which case TryParse returns false and no
            // update runs. When several rows match, the loop keeps the last one read.
            String value = null;
            using (DbDataReader reader = dataAgent.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    value = reader.GetString(0);
                }
            }

            ComponentUnitTypeEnum compUnitType;
            // This overload is case-sensitive, and it also accepts a numeric string.
            if (Enum.TryParse<ComponentUnitTypeEnum>(value, out compUnitType))
            {
                if (compUnitType == ComponentUnitTypeEnum.G5_ADMAP || compUnitType == ComponentUnitTypeEnum.Sapphire3p_XTU)
                {
                    UpdateParamsTable(dataAgent);
                }
            }
        }

        private void UpdateParamsTable(DataAgent dataAgent)
        {
            // For each matching row, every '_BAUTO' in the name becomes '_BCYC' and Quantity is
            // set to the value appended below. For example, 'STD_ENERGY_BAUTO' becomes
            // 'STD_ENERGY_BCYC'.
            String updateParamsQuery = "UPDATE MeasurementParameters SET Parameter = replace(Parameter, '_BAUTO', '_BCYC'), Quantity = ";
            ScriptQuery paramsQuery;

            Byte QuantityValue = 12;
            // The byte 12 is concatenated as text, giving "... Quantity = 12 WHERE Parameter LIKE
            // '%_ENERGY%';". In LIKE the underscore is a one-character wildcard, so the pattern
            // matches any name with ENERGY after at least one character, not only names containing
            // '_ENERGY'.
            paramsQuery = new ScriptQuery(updateParamsQuery + QuantityValue + " WHERE Parameter LIKE '%_ENERGY%';");

            dataAgent.ExecuteNonQueryWithoutOpenConnection(paramsQuery);
        }
    }
}
