using Common.Logging;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._22_1._0._0._23
{
    public class UpdateComplianceDB : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.22"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.23"; }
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
            // Only SqlDataAgent and SQLiteDataAgent are handled here, so for any other agent this
            // upgrade runs no SQL at all.
            if (dataAgent is SqlDataAgent)
            {
                UpdateComplianceTableMSSQL(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                UpdateComplianceTableSqlite(dataAgent);
            }
        }

        private void UpdateComplianceTableMSSQL(DataAgent dataAgent)
        {
            ScriptQuery dropColumn = new ScriptQuery("ALTER TABLE Compliance DROP COLUMN XMLFullSummary;");
            dataAgent.ExecuteNonQueryWithoutOpenConnection(dropColumn);
        }

        private void UpdateComplianceTableSqlite(DataAgent dataAgent)
        {
            // The trailing comma is required because UpdateComplianceTable appends the UNIQUE
            // constraint directly after this list inside the same parentheses.
            string columnWithTypeListStrnNew = "ComplianceName nvarchar(80), StartTime bigint, EndTime bigint, Source int, Feeder int, Network int, XMLOnlyChapterSummary nvarchar,";
            string columnListStrNew = "ComplianceName, StartTime, EndTime, Source, Feeder, Network, XMLOnlyChapterSummary";
            // The old and new column lists are identical because the dropped column is left out of
            // both, so INSERT ... SELECT copies every kept column by position.
            string columnListStrOld = columnListStrNew;
            string dataTableName = "Compliance";

            UpdateComplianceTable(dataAgent, dataTableName, columnWithTypeListStrnNew, columnListStrNew, columnListStrOld);
        }

        private void UpdateComplianceTable(DataAgent dataAgent, string dataTableName, string columnWithTypeListStrnNew, string columnListStrNew, string columnListStrOld)
        {
            StringBuilder upgradeScript = new StringBuilder();
            // For example, "Compliance" becomes "Compliance_old", which holds the existing rows
            // while the new table is built.
            string dataTableNameOld = dataTableName + "_old";

            // The four statements go out as one script and must run in this order: renaming frees
            // the name, the new table is created, the rows are copied, and then the old table is
            // dropped. If the copy fails, the _old table still holds the data.
            upgradeScript.Append("ALTER TABLE " + dataTableName + " RENAME TO " + dataTableNameOld + ";");
            // The UNIQUE columns are fixed here and not taken from the parameters, so any table
            // passed in needs these six columns. Old rows that duplicate one another on them make
            // the INSERT fail.
            upgradeScript.Append("CREATE TABLE " + dataTableName + "(" + columnWithTypeListStrnNew + " UNIQUE(ComplianceName, StartTime, EndTime, Source, Feeder, Network));");
            upgradeScript.Append("INSERT INTO " + dataTableName + "(" + columnListStrNew + ") SELECT " + columnListStrOld + " FROM " + dataTableNameOld + ";");
            upgradeScript.Append("DROP TABLE " + dataTableNameOld + ";");

            ScriptQuery query = new ScriptQuery(upgradeScript.ToString());
            dataAgent.ExecuteNonQueryWithoutOpenConnection(query);
        }
    }
}
