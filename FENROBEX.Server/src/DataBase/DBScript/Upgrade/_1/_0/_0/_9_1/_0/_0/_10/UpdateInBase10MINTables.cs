using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Server.Managers;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._9_1._0._0._10
{
    public class UpdateInBase10MINTables : IUpgradeItem
    {
        string IUpgradeItem.FromVersion { get { return "1.0.0.9"; } }
        string IUpgradeItem.ToVersion { get { return "1.0.0.10"; } }
        public DatabaseScriptType DBScriptType { get { return DatabaseScriptType.Component; } }

        public void DoUpgrade(DataAgent dataAgent)
        {
            if (dataAgent is SqlDataAgent)
            {
                UpdateFreqBCYCMSSQL(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                UpdateFreqBCYCSqlite(dataAgent);
            }
        }


        #region 10 base update
        /// <summary>
        /// Update the FREQ_BCYC measurement parameter and also the historical mapping files. Setup using the Configurations Parameters.
        /// </summary>
        private void UpdateFreqBCYCMSSQL(DataAgent dataAgent)
        { 
            //we need to check two notations for channels:
            ////FREQ_BCYC or FREQ_BCYC_L1
            string component_unit_type = null;
            StringBuilder channelsEndWithNumber = new StringBuilder();
            StringBuilder channelsEndWitnNumberAndL = new StringBuilder();

            ScriptQuery getConfigParametersQuery = new ScriptQuery("SELECT ConfName,ConfValue FROM Conf_Configurations WHERE (ConfValue = '2' AND ConfName LIKE '%STD_TYPE%') OR ConfName = 'STD_COMPONENT_UNIT_TYPE'");

            List<ScriptQuery> modifyQueryList = new List<ScriptQuery>();

            using (var sqlDataRead = dataAgent.ExecuteReader(getConfigParametersQuery))
            {
                while (sqlDataRead.Read())
                {
                    string confName = sqlDataRead.GetString(0);
                    string confValue = sqlDataRead.GetString(1);

                    if (confName == "STD_COMPONENT_UNIT_TYPE")
                    {
                        component_unit_type = confValue;
                    }
                    else
                    {
                        string BCYC_CHANNEL_NUMBER = confName.Split(new string[] { "_CH_" }, System.StringSplitOptions.None).Last();

                        channelsEndWithNumber.Append(channelsEndWithNumber.Length == 0 ? " AND (" : " OR ").Append("ParameterName LIKE '%[_]CH[_]").Append(BCYC_CHANNEL_NUMBER).Append("%'");
                        channelsEndWitnNumberAndL.Append(" AND ParameterName NOT LIKE '%[_]CH[_]").Append(BCYC_CHANNEL_NUMBER).Append("%'");
                    }
                }
            }

            if ((component_unit_type != "SEL735") && (component_unit_type != "Belnorel"))
            {
                getConfigParametersQuery = new ScriptQuery("UPDATE Historicaly_DataMapping SET ParameterName = REPLACE(ParameterName, 'BCYC', 'B200MS') WHERE ParameterName LIKE '%FREQ%' AND ParameterName LIKE '%BCYC%'" + channelsEndWithNumber.ToString() + (channelsEndWithNumber.Length > 0 ? ")" : ""));
                modifyQueryList.Add(getConfigParametersQuery);

                getConfigParametersQuery = new ScriptQuery("UPDATE Historicaly_DataMapping SET ParameterName = REPLACE(ParameterName,'FREQ','FREQBYPHASE') WHERE ParameterName LIKE '%FREQ%' AND ParameterName LIKE '%BCYC%'" + channelsEndWitnNumberAndL.ToString());
                modifyQueryList.Add(getConfigParametersQuery);

                // Delete any measurement parameter as we change the measurement parameter details to different type of measurement parameter.
                string deleteFrequencyParameterQuery = "DELETE FROM MeasurementParameters WHERE Parameter = 'STD_FREQ_BCYC_CH_#';";
                // We insert in case it is not exist in the table, since the data in the measurement parameters will be updated by the installer it may already exist.
                string insertFrequencyB200MSParameterIfNotExistInTableQuery = "IF NOT EXISTS(SELECT * FROM MeasurementParameters WHERE Parameter = 'STD_FREQ_B200MS_CH_#') BEGIN INSERT INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_FREQ_B200MS_CH_#', 8, 'IS1MIN', 2, 1, 4, 0, 1, 1, 3, 9, '') END;";
                // We insert in case it is not exist in the table, since the data in the measurement parameters will be updated by the installer it may already exist.
                string insertFrequencyBCYCParameterIfNotExistInTableQuery = "IF NOT EXISTS(SELECT * FROM MeasurementParameters WHERE Parameter = 'STD_FREQBYPHASE_BCYC_CH_#') BEGIN INSERT INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_FREQBYPHASE_BCYC_CH_#', 8, 'IS1MIN', 2, 1, 4, 0, 1, 1, 2, 9,'') END;";

                getConfigParametersQuery = new ScriptQuery(deleteFrequencyParameterQuery + insertFrequencyB200MSParameterIfNotExistInTableQuery + insertFrequencyBCYCParameterIfNotExistInTableQuery);
                modifyQueryList.Add(getConfigParametersQuery);

                dataAgent.ExecuteNonQueryWithoutOpenConnection(modifyQueryList);
            }
        }
        private void UpdateFreqBCYCSqlite(DataAgent dataAgent)
        {
            //we need to check two notations for channels:
            ////FREQ_BCYC or FREQ_BCYC_L1
            string component_unit_type = null;
            StringBuilder channelsEndWithNumber = new StringBuilder();
            StringBuilder channelsEndWitnNumberAndL = new StringBuilder();

            ScriptQuery getConfigParametersQuery = new ScriptQuery("SELECT ConfName,ConfValue FROM Conf_Configurations WHERE (ConfValue = '2' AND ConfName LIKE '%STD_TYPE%') OR ConfName = 'STD_COMPONENT_UNIT_TYPE'");
            List<ScriptQuery> modifyQueryList = new List<ScriptQuery>();

            using (var sqlDataRead = dataAgent.ExecuteReader(getConfigParametersQuery))
            {
                while (sqlDataRead.Read())
                {
                    string confName = sqlDataRead.GetString(0);
                    string confValue = sqlDataRead.GetString(1);

                    if (confName == "STD_COMPONENT_UNIT_TYPE")
                    {
                        component_unit_type = confValue;
                    }
                    else
                    {
                        string BCYC_CHANNEL_NUMBER = confName.Split(new string[] { "_CH_" }, System.StringSplitOptions.None).Last();

                        channelsEndWithNumber.Append(channelsEndWithNumber.Length == 0 ? " AND (" : " OR ").Append("ParameterName LIKE '%\\_CH\\_").Append(BCYC_CHANNEL_NUMBER).Append("%' ESCAPE '\\'");
                        channelsEndWitnNumberAndL.Append(" AND ParameterName NOT LIKE '%\\_CH\\_").Append(BCYC_CHANNEL_NUMBER).Append("%' ESCAPE '\\'");
                    }
                }
            }

            if ((component_unit_type != "SEL735") && (component_unit_type != "Belnorel"))
            {
                getConfigParametersQuery = new ScriptQuery("UPDATE Historicaly_DataMapping SET ParameterName = REPLACE(ParameterName, 'BCYC', 'B200MS') WHERE ParameterName LIKE '%FREQ%' AND ParameterName LIKE '%BCYC%'" + channelsEndWithNumber.ToString() + (channelsEndWithNumber.Length > 0 ? ")" : ""));
                modifyQueryList.Add(getConfigParametersQuery);

                getConfigParametersQuery = new ScriptQuery("UPDATE Historicaly_DataMapping SET ParameterName = REPLACE(ParameterName,'FREQ','FREQBYPHASE') WHERE ParameterName LIKE '%FREQ%' AND ParameterName LIKE '%BCYC%'" + channelsEndWitnNumberAndL.ToString());
                modifyQueryList.Add(getConfigParametersQuery);

                // Delete any measurement parameter as we change the measurement parameter details to different type of measurement parameter.
                string deleteFrequencyParameterQuery = "DELETE FROM MeasurementParameters WHERE Parameter = 'STD_FREQ_BCYC_CH_#';";
                // We insert in case it is not exist in the table, since the data in the measurement parameters will be updated by the installer it may already exist.
                string insertFrequencyB200MSParameterIfNotExistInTableQuery = "INSERT OR IGNORE INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_FREQ_B200MS_CH_#', 8, 'IS1MIN', 2, 1, 4, 0, 1, 1, 3, 9, '');";
                // We insert in case it is not exist in the table, since the data in the measurement parameters will be updated by the installer it may already exist.
                string insertFrequencyBCYCParameterIfNotExistInTableQuery = "INSERT OR IGNORE INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES ('STD_FREQBYPHASE_BCYC_CH_#', 8, 'IS1MIN', 2, 1, 4, 0, 1, 1, 2, 9,'');";

                getConfigParametersQuery = new ScriptQuery(deleteFrequencyParameterQuery + insertFrequencyB200MSParameterIfNotExistInTableQuery + insertFrequencyBCYCParameterIfNotExistInTableQuery);
                modifyQueryList.Add(getConfigParametersQuery);

                dataAgent.ExecuteNonQueryWithoutOpenConnection(modifyQueryList);
            }
        }
        #endregion
    }


}
