/*
 * Adds a 10-second-interval copy of the STD_FREQ_B10SEC_CH_# measurement parameter for a fixed
 * list of unit types. DoUpgrade reads the valid unit type, then reads the three fetch flags from
 * the parameter's IS1MIN row. When that row was found, it inserts an IS10SEC row carrying the same
 * flags, using SQL Server or SQLite syntax. Unit types outside the list, a missing IS1MIN row and
 * other agent types leave the table untouched.
 */
using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._39_1._0._0._40
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;
        string IUpgradeItem.FromVersion => "1.0.0.39";
        string IUpgradeItem.ToVersion => "1.0.0.40";

        public void DoUpgrade(DataAgent dataAgent)
        {
            var compType = FindCompType(dataAgent);
            if (compType==ComponentUnitTypeEnum.G5||
                compType== ComponentUnitTypeEnum.G5_Lite||
                compType== ComponentUnitTypeEnum.G5_Lite_Evo||
                compType== ComponentUnitTypeEnum.Edge1_Lite||
                compType== ComponentUnitTypeEnum.Edge2_Lite||
                compType== ComponentUnitTypeEnum.myGrid||
                compType== ComponentUnitTypeEnum.myGrid_Lite||
                compType== ComponentUnitTypeEnum.myGrid_Lite_Evo||
                compType== ComponentUnitTypeEnum.EdgeGrid_Lite||
                compType== ComponentUnitTypeEnum.EG233_Lite ||
                compType== ComponentUnitTypeEnum.EG433_Lite)
            {
                GetFetchDataMethodFlag(dataAgent, out var supportInstant, out var supportFetchingMethod,out var fetchMethodFlag);
                // supportInstant comes back as 200 when no IS1MIN row was read, so 200 serves as
                // the not-found marker, and a stored SupportInstant of 200 is treated the same
                // way.
                if (supportInstant != 200)
                {
                    if (dataAgent is SqlDataAgent)
                        InsertFreqB10SECMSSQL(dataAgent, supportInstant, supportFetchingMethod, fetchMethodFlag);
                    else if (dataAgent is SQLiteDataAgent)
                        InsertFreqB10SECSQLite(dataAgent, supportInstant, supportFetchingMethod, fetchMethodFlag);
                }
                
            }
            
                
            
        }
        private void InsertFreqB10SECMSSQL(DataAgent dataAgent, byte supportInstant, byte supportFetchingMethod, byte fetchMethodFlag)
        {
            var sqlText = new StringBuilder();
            // The IF NOT EXISTS guard makes the insert happen only when no IS10SEC row exists yet,
            // so running this batch again still leaves a single such row.
            sqlText.AppendLine(@"IF NOT EXISTS(SELECT * FROM MeasurementParameters WHERE Parameter = 'STD_FREQ_B10SEC_CH_#' AND Interval = 'IS10SEC') ");
            sqlText.AppendLine(@" BEGIN ");
            // The three byte flags are appended as decimal text between fixed literals. Flags 1, 2
            // and 5 give the values ('STD_FREQ_B10SEC_CH_#', 0, 'IS10SEC',1,2,5,0,0,1,1,3,9,''),
            // where the trailing constants fill FetchingPeriod through Details in column order.
            sqlText.AppendLine(@"INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_FREQ_B10SEC_CH_#', 0, 'IS10SEC',")
                .Append(supportInstant).Append(",").Append(supportFetchingMethod).Append(",").Append(fetchMethodFlag).Append(",0,0,1,1,3,9,''); ");
            sqlText.AppendLine(@" END ");

            var query = new ScriptQuery(sqlText.ToString());
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }
        private void InsertFreqB10SECSQLite(DataAgent dataAgent, byte supportInstant, byte supportFetchingMethod, byte fetchMethodFlag)
        {
            var sqlText = new StringBuilder();
            // INSERT OR IGNORE skips the row only when it would break a table constraint; unlike
            // the SQL Server path, it does not check for an existing IS10SEC row itself.
            sqlText.AppendLine(@"INSERT OR IGNORE INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_FREQ_B10SEC_CH_#', 0, 'IS10SEC',")
                .Append(supportInstant).Append(",").Append(supportFetchingMethod).Append(",").Append(fetchMethodFlag).Append(",0,0,1,1,3,9,''); ");

            var query = new ScriptQuery(sqlText.ToString());
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }
        /// <summary>
        /// The defaults are set before the query so that the out values are defined when no row
        /// matches; when several rows match, the last one read wins.
        /// </summary>
        private void GetFetchDataMethodFlag(DataAgent dataAgent, out byte supportInstant, out byte supportFetchingMethod, out byte fetchMethodFlag)
        {
            supportInstant = 200;
            supportFetchingMethod = 0;
            fetchMethodFlag = 0;
            var sqlText = $@"SELECT SupportInstant, SupportFetchingMethod, FetchDataMethodFlag FROM MeasurementParameters WHERE Parameter = 'STD_FREQ_B10SEC_CH_#' AND Interval = 'IS1MIN';";
            var query = new ScriptQuery(sqlText);

            using (var dbReader = dataAgent.ExecuteReader(query))
                while (dbReader.Read())
                {
                    supportInstant = dbReader.GetByte(0);
                    supportFetchingMethod = dbReader.GetByte(1);
                    fetchMethodFlag = dbReader.GetByte(2);
                }
        }
        /// <summary>
        /// Returns the last valid unit type read, or None when no such row exists or its text does
        /// not parse.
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
