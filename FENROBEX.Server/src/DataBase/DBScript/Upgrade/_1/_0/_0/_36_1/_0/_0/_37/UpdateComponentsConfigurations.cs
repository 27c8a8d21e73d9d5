using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._36_1._0._0._37
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;
        string IUpgradeItem.FromVersion => "1.0.0.36";
        string IUpgradeItem.ToVersion => "1.0.0.37";

        public void DoUpgrade(DataAgent dataAgent)
        {
            var componentType = FindCompType(dataAgent);
            if (componentType == ComponentUnitTypeEnum.G5_Lite_Evo ||
                componentType == ComponentUnitTypeEnum.Edge2_Lite)
            {
                // The delete runs first so that the rebuilt rows are the only STD_ENABLED_CH_ rows
                // left, whatever the timestamps or values of the old ones were.
                DeleteOldEnabled(dataAgent);
                if (dataAgent is SqlDataAgent)
                    InsertEnableConfsMSSql(dataAgent);
                else if (dataAgent is SQLiteDataAgent)
                    InsertEnableConfsSqlite(dataAgent);
            }
        }
        private void DeleteOldEnabled(DataAgent dataAgent)
        {
            var query = new ScriptQuery("DELETE FROM Conf_Configurations WHERE ConfName LIKE 'STD_ENABLED_CH_%'");
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }
        private void InsertEnableConfsMSSql(DataAgent dataAgent)
        {
            var queryText = new StringBuilder();

            // For each STD_PQZIP_TYPE name, the subquery finds the earliest valid TimeStamp and
            // the join returns the valid rows at exactly that time. For example, valid rows of
            // STD_PQZIP_TYPE_3 at 100 and 200 yield one row (STD_PQZIP_TYPE_3, 100), while two
            // valid rows tied at 100 yield that pair twice.
            var findPQZIPType = new ScriptQuery("SELECT C1.ConfName,TimeStamp FROM Conf_Configurations C1 " +
                "INNER JOIN (SELECT ConfName, MIN(TimeStamp) AS MinTimeStamp FROM Conf_Configurations WHERE ConfName " +
                "LIKE 'STD_PQZIP_TYPE%'  AND IsValid = 1 GROUP BY ConfName) C2 ON C1.TimeStamp = C2.MinTimeStamp AND " +
                "C1.ConfName = C2.ConfName WHERE IsValid = 1");
            // One variable is declared for the whole batch and reassigned for each channel,
            // because T-SQL does not allow the same variable name to be declared twice in one
            // batch.
            queryText.Append("DECLARE @MinTime bigint; ");

            using (var dbReader = dataAgent.ExecuteReader(findPQZIPType))
            {
                while (dbReader.Read())
                {
                    var phaseCongNameSTD = dbReader.GetString(0);
                    var maxTimeSTD = dbReader.GetInt64(1);

                    var strSplit = phaseCongNameSTD.Split('_');
                    // The channel number is the text after the last underscore, so
                    // STD_PQZIP_TYPE_3 gives 3. A name ending in non-digits fails TryParse and is
                    // skipped, as is any number outside 1 to 32.
                    if (int.TryParse(strSplit[strSplit.Length - 1], out int phaseIndex) && phaseIndex > 0 && phaseIndex < 33)
                    {
                        queryText.Append("SET @MinTime = ").Append(maxTimeSTD).Append(";");
                        var pqzipTypeConfName = "STD_ENABLED_CH_" + phaseIndex.ToString();
                        // The guard compares against the smallest valid timestamp of that
                        // channel's enabled row, or -1 when there is none. This way a second
                        // reader row with the same name and time, from a tie above, does not
                        // insert another row.
                        queryText.Append($" IF @MinTime != ISNULL((SELECT MIN(TimeStamp) FROM Conf_Configurations WHERE ConfName = '").Append(pqzipTypeConfName).Append("' AND IsValid = 1), -1) ");
                        queryText.Append($" BEGIN ");
                        queryText.Append("INSERT INTO Conf_Configurations(ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES('STD_ENABLED_CH_").Append(phaseIndex).Append("', 'BOOL', 'True', ").Append(maxTimeSTD).Append(", 1); ");
                        queryText.Append($" END ");
                    }
                }
            }
            
            if (0 < queryText.Length)
            {
                var query = new ScriptQuery(queryText.ToString());
                dataAgent.ExecuteNonQueryWithoutTransaction(query);
            }
        }
        private void InsertEnableConfsSqlite(DataAgent dataAgent)
        {
            var queryText = new StringBuilder();
            
            var findPQZIPType = new ScriptQuery("SELECT C1.ConfName,TimeStamp FROM Conf_Configurations C1 " +
                "INNER JOIN (SELECT ConfName, MIN(TimeStamp) AS MinTimeStamp FROM Conf_Configurations WHERE ConfName " +
                "LIKE 'STD_PQZIP_TYPE%'  AND IsValid = 1 GROUP BY ConfName) C2 ON C1.TimeStamp = C2.MinTimeStamp AND " +
                "C1.ConfName = C2.ConfName WHERE IsValid = 1");

            using (var dbReader = dataAgent.ExecuteReader(findPQZIPType))
            {
                while (dbReader.Read())
                {
                    var phaseCongNameSTD = dbReader.GetString(0);
                    var maxTimeSTD = dbReader.GetInt64(1);

                    var strSplit = phaseCongNameSTD.Split('_');
                    if (int.TryParse(strSplit[strSplit.Length - 1], out int phaseIndex) && phaseIndex > 0 && phaseIndex < 33)
                    {
                        // INSERT OR IGNORE skips a statement only when it would break a uniqueness
                        // or other constraint on the table, and it stands in place of the
                        // timestamp check used on SQL Server.
                        queryText.Append("INSERT OR IGNORE INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_ENABLED_CH_")
                            .Append(phaseIndex).Append("', 'BOOL', 'True', ").Append(maxTimeSTD).Append(", 1); ");
                    }
                }
            }

            if (0 < queryText.Length)
            {
                var query = new ScriptQuery(queryText.ToString());
                dataAgent.ExecuteNonQueryWithoutTransaction(query);
            }
        }
        /// <summary>
        /// Returns the parsed value of the last valid STD_COMPONENT_UNIT_TYPE row read. It returns
        /// None when no row exists, because TryParse fails on null, or when the text is not a
        /// member name; Enum.TryParse also accepts numeric strings.
        /// </summary>
        private ComponentUnitTypeEnum FindCompType(DataAgent dataAgent)
        {
            var none = ComponentUnitTypeEnum.None;
            
            var findSTD = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string unitType = null;

            using (var dbReaderSTD = dataAgent.ExecuteReader(findSTD))
                while (dbReaderSTD.Read())
                    unitType = dbReaderSTD.GetString(0);
            
            return Enum.TryParse(unitType, out ComponentUnitTypeEnum result) ? result : none;
        }
    }
}
