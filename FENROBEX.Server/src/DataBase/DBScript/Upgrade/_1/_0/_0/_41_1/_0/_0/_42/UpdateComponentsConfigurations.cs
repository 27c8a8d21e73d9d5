/*
 * Changes the FetchDataMethodFlag of STD_PST_B10MIN_CH_# from 6 to 5, but only on G5 units.
 * DoUpgrade reads the valid unit type, then the flag, and runs the update only when both match.
 * Any other unit type or flag value leaves the table as it is.
 */
using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._41_1._0._0._42
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;
        string IUpgradeItem.FromVersion => "1.0.0.41";
        string IUpgradeItem.ToVersion => "1.0.0.42";

        public void DoUpgrade(DataAgent dataAgent)
        {
            var compType = FindCompType(dataAgent);

            const byte defectValue = 6;
            // The && short-circuits, so the flag is read only for G5 units.
            if (compType == ComponentUnitTypeEnum.G5 && GetPSTFetchDataMethodFlag(dataAgent) == defectValue)
                UpdatePSTFetchMethod(dataAgent);
        }
        private ComponentUnitTypeEnum FindCompType(DataAgent dataAgent)
        {
            const ComponentUnitTypeEnum none = ComponentUnitTypeEnum.None;
            var query = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            // PostgreSQL compares IsValid with the boolean literal true instead of the integer 1,
            // because a boolean column there cannot be compared directly with an integer.
            if (dataAgent is PostgreSQLDataAgent)
                query = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = true";

            var findSTD = new ScriptQuery(query);
            string unitType = null;

            using (var dbReaderSTD = dataAgent.ExecuteReader(findSTD))
                while (dbReaderSTD.Read())
                    unitType = dbReaderSTD.GetString(0);

            return Enum.TryParse(unitType, out ComponentUnitTypeEnum result) ? result : none;
        }
        /// <summary>
        /// Returns 0 when no row matches, which never equals 6, and returns the last value read
        /// when several rows match.
        /// </summary>
        private byte GetPSTFetchDataMethodFlag(DataAgent dataAgent)
        {
            byte fetchDataMethodFlag = 0;
            var sqlText = $@"SELECT FetchDataMethodFlag FROM MeasurementParameters WHERE Parameter = 'STD_PST_B10MIN_CH_#';";
            var query = new ScriptQuery(sqlText);

            using (var dbReader = dataAgent.ExecuteReader(query))
                while (dbReader.Read())
                    fetchDataMethodFlag = dbReader.GetByte(0);

            return fetchDataMethodFlag;
        }
        private void UpdatePSTFetchMethod(DataAgent dataAgent)
        {
            // The update has no Interval filter, so it sets the flag on every row with this
            // parameter name and not only the row read above.
            var sqlText = $@"UPDATE MeasurementParameters SET FetchDataMethodFlag = 5 WHERE Parameter = 'STD_PST_B10MIN_CH_#';";

            var query = new ScriptQuery(sqlText);
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }
    }
}
