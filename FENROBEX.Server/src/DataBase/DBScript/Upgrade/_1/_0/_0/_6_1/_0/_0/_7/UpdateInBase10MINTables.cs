using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._6_1._0._0._7
{
    /// <summary>
    /// Upgrade item whose only schema change is dropping GroupConfiguration from HistoricalCalc.
    /// </summary>
    public class UpdateInBase10MINTables : IUpgradeItem
    {
        string IUpgradeItem.FromVersion { get { return "1.0.0.6"; } }
        string IUpgradeItem.ToVersion { get { return "1.0.0.7"; } }
        /// <summary>
        /// Reports Component as its script type, whereas UpdatePasswordsEncryptions below reports
        /// Server.
        /// </summary>
        public DatabaseScriptType DBScriptType { get { return DatabaseScriptType.Component; } }

        /// <summary>
        /// Dispatches on the concrete agent type, so an agent that is neither SqlDataAgent nor
        /// SQLiteDataAgent falls through with no change made.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            if (dataAgent is SqlDataAgent)
            {

                Update10BaseMsrPrmsDataAndMapMSSQL(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                Update10BaseMsrPrmsDataAndMapSqlite(dataAgent);
            }
        }

        #region Remve Column GROUP_CONFIGURATION Query Group
        /// <summary>
        /// SQL Server drops the column in place with one ALTER TABLE and keeps the existing rows
        /// and other columns.
        /// </summary>
        private void Update10BaseMsrPrmsDataAndMapMSSQL(DataAgent dataAgent)
        {
            
            ScriptQuery SqlQuery = new ScriptQuery("ALTER TABLE HistoricalCalc DROP COLUMN GroupConfiguration");
            dataAgent.ExecuteNonQueryWithoutOpenConnection(SqlQuery);
        }
        /// <summary>
        /// SQLite rebuilds the table instead. The new definition lists the five remaining columns,
        /// and both column lists name those same five, so GroupConfiguration is the only data not
        /// copied across.
        /// </summary>
        private void Update10BaseMsrPrmsDataAndMapSqlite(DataAgent dataAgent)
        {

            string dataTableName = "HistoricalCalc";
            // The primary key spans StartTime, EndTime, Resolution and RecalcGroup, so old rows
            // that repeat that combination would make the copying INSERT fail.
            string columnWithTypeListStrnNew = "[StartTime] [bigint] NOT NULL,[EndTime] [bigint] NOT NULL,[Status] [tinyint],[Resolution] [tinyint],[RecalcGroup] [tinyint], PRIMARY KEY (StartTime, EndTime, Resolution, RecalcGroup)";
            string columnListStrNew = "StartTime,EndTime,Status,Resolution,RecalcGroup";
            string columnListStrOld = "StartTime,EndTime,Status,Resolution,RecalcGroup";
            UpdateCalcTable(dataAgent, dataTableName, columnWithTypeListStrnNew, columnListStrNew, columnListStrOld);
        }
        /// <summary>
        /// Sends four statements as one script, in this order: rename the old table out of the way,
        /// create a fresh table under the original name, copy the rows, and only then drop the old
        /// table. For HistoricalCalc the temporary name is HistoricalCalc_old. The copy pairs
        /// columns by position, so the old and new lists must have the same count and order.
        /// </summary>
        private void UpdateCalcTable(DataAgent dataAgent, string dataTableName, string columnWithTypeListStrnNew, string columnListStrNew, string columnListStrOld)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string full_rename_tableOld = dataTableName + "_old";
            sb.Append("ALTER TABLE " + dataTableName + " RENAME TO " + full_rename_tableOld + ";");
            sb.Append("CREATE TABLE " + dataTableName + "(" + columnWithTypeListStrnNew + ");");
            sb.Append("INSERT INTO " + dataTableName + "(" + columnListStrNew + ") SELECT " + columnListStrOld + " FROM " + full_rename_tableOld + ";");
            sb.Append("DROP TABLE " + full_rename_tableOld + ";");
            var sqlQuery = new ScriptQuery(sb.ToString());
            dataAgent.ExecuteNonQueryWithoutOpenConnection(sqlQuery);
        }
        #endregion

    }
    /// <summary>
    /// Server-side upgrade item that moves the master admin password and every user password to a
    /// key-plus-salt form and adds a Salt column to Security_Users.
    /// </summary>
    public class UpdatePasswordsEncryptions : IUpgradeItem
    {
        string IUpgradeItem.FromVersion { get { return "1.0.0.6"; } }
        string IUpgradeItem.ToVersion { get { return "1.0.0.7"; } }
        public DatabaseScriptType DBScriptType { get { return DatabaseScriptType.Server; } }

        /// <summary>
        /// The master admin value is handled for any agent type, but the user table is rebuilt only
        /// for the two known agent types.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            UpgradeMasterAdmin(dataAgent);
            if (dataAgent is SqlDataAgent)
            {
                UpgradeUsersPasswordMSSQL(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                UpgradeUsersPasswordSqlite(dataAgent);
            }
        }
        /// <summary>
        /// Reads the valid master admin entry, and if several rows match, the loop keeps the last
        /// one read. When none is found or the value is empty, nothing is written and no salt row
        /// is added.
        /// </summary>
        private void UpgradeMasterAdmin(DataAgent dataAgent)
        {
            ScriptQuery QueryScript = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName = 'STD_SERVER_MASTER_ADMIN_PASSWORD' AND IsValid = 1;");
            string master_password = string.Empty;
            using (var sqlDataRead = dataAgent.ExecuteReader(QueryScript))
            {
                while (sqlDataRead.Read())
                {
                    master_password = sqlDataRead.GetString(0);

                }
            }
            if (!string.IsNullOrEmpty(master_password))
            {
                string key, salt;
                // The stored value goes through DecryptWithTripleDES before the key and salt are
                // derived, and only the derived key, encrypted again, replaces the stored value.
                FENROBEX.Security.Encryption.GenerateKeyAndSalt(FENROBEX.Security.Encryption.DecryptWithTripleDES(master_password), out key, out salt);
                string encryptedPassword = FENROBEX.Security.Encryption.EncryptConstWithTripleDESWithKey(key);
                // Both statements go in one script. The update rewrites the existing entry, and
                // the insert adds a separate salt entry with TimeStamp 0 and IsValid 1. Both
                // values are passed as parameters rather than spliced into the SQL text.
                QueryScript = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = @password WHERE ConfName = 'STD_SERVER_MASTER_ADMIN_PASSWORD' AND IsValid = 1;" +
                    "INSERT INTO Conf_Configurations (ConfName,ConfType,ConfValue,TimeStamp,IsValid) VALUES ('STD_SERVER_MASTER_ADMIN_SALT','STRING',@salt,0,1)");
                QueryScript.AddParameter("password", encryptedPassword);
                QueryScript.AddParameter("salt", salt);
                dataAgent.ExecuteNonQueryWithoutOpenConnection(QueryScript);
            }
        }

        /// <summary>
        /// Holds one Security_Users row in memory between reading the old table and inserting it
        /// into the rebuilt one.
        /// </summary>
        internal struct User
        {
            public string ID;
            public string UserName;
            public string Password;
            public string Permissions;
        }
        /// <summary>
        /// SQLite path: every user is read into the list before the table is dropped, because the
        /// rows exist nowhere else once the drop runs.
        /// </summary>
        private void UpgradeUsersPasswordSqlite(DataAgent dataAgent)
        {
            ScriptQuery QueryScript = new ScriptQuery("SELECT ID, UserName, Password, Permissions FROM Security_Users");
            List<User> userList = new List<User>();
            using (var sqlDataRead = dataAgent.ExecuteReader(QueryScript))
            {
                while (sqlDataRead.Read())
                {
                    string id = sqlDataRead.GetString(0);
                    string username = sqlDataRead.GetString(1);
                    string password = sqlDataRead.GetString(2);
                    string permissions = sqlDataRead.GetString(3);
                    User user = new User();
                    user.ID = id;
                    user.UserName = username;
                    user.Password = password;
                    user.Permissions = permissions;
                    userList.Add(user);

                }
            }
            // drop the table and create it with the new table definition and reinsert each record after encrypting the passwords
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The drop and create share one script, which becomes the first entry of the list, so
            // the new table exists before any insert runs.
            sb.Append("DROP TABLE Security_Users;");
            sb.Append("CREATE TABLE[Security_Users] ([ID][nvarchar](128) primary key NOT NULL,");
            sb.Append("[UserName] [nvarchar](255) UNIQUE NOT NULL,[Password][nvarchar](255),[Salt][nvarchar](255),[Permissions][nvarchar](255));");
            var transFactorScript = new List<ScriptQuery>();
            transFactorScript.Add(new ScriptQuery(sb.ToString()));
            // User passwords go to GenerateKeyAndSalt exactly as read, without the
            // DecryptWithTripleDES step applied to the master admin value. A user with a null or
            // empty password is reinserted with empty Password and Salt values.
            foreach (User user in userList)
            {

                string salt = string.Empty;

                string passwordKey = string.Empty;
                string encryptedPassword = string.Empty;

                if (!string.IsNullOrEmpty(user.Password))
                {
                    FENROBEX.Security.Encryption.GenerateKeyAndSalt(user.Password, out passwordKey, out salt);
                    encryptedPassword = FENROBEX.Security.Encryption.EncryptConstWithTripleDESWithKey(passwordKey);
                }
                var insertNewUserInfo = new ScriptQuery("INSERT INTO Security_Users (ID , UserName, Password, Salt, Permissions) VALUES (@ID,@username,@password,@salt,@permissions)");
                insertNewUserInfo.AddParameter("ID", user.ID);
                insertNewUserInfo.AddParameter("username", user.UserName);
                insertNewUserInfo.AddParameter("password", encryptedPassword);
                insertNewUserInfo.AddParameter("salt", salt);
                insertNewUserInfo.AddParameter("permissions", user.Permissions);
                transFactorScript.Add(insertNewUserInfo);
            }

            // All collected scripts go out in one call: the rebuild script first, then one insert
            // per user in read order.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(transFactorScript);

        }
        /// <summary>
        /// SQL Server path: users are handled the same way as on SQLite, and the group memberships
        /// are also kept and restored.
        /// </summary>
        private void UpgradeUsersPasswordMSSQL(DataAgent dataAgent)
        {
            ScriptQuery QueryScript = new ScriptQuery("SELECT ID, UserName, Password, Permissions FROM Security_Users");
            List<User> userList = new List<User>();
            using (var sqlDataRead = dataAgent.ExecuteReader(QueryScript))
            {
                while (sqlDataRead.Read())
                {
                    string id = sqlDataRead.GetString(0);
                    string username = sqlDataRead.GetString(1);
                    string password = sqlDataRead.GetString(2);
                    string permissions = sqlDataRead.GetString(3);
                    User user = new User();
                    user.ID = id;
                    user.UserName = username;
                    user.Password = password;
                    user.Permissions = permissions;
                    userList.Add(user);

                }
            }
            //we need to store the user group relation too:
            QueryScript = new ScriptQuery("SELECT UserID, GroupID FROM Security_UsersGroups");
            // Two parallel lists keep each membership row, matched by index, so
            // usersIDGroupsIdList[i] belongs with groupIdList[i].
            List<string> usersIDGroupsIdList = new List<string>();
            List<string> groupIdList = new List<string>();
            using (var sqlDataRead = dataAgent.ExecuteReader(QueryScript))
            {
                while (sqlDataRead.Read())
                {
                    string usersID = sqlDataRead.GetString(0);
                    string groupID = sqlDataRead.GetString(1);
                    usersIDGroupsIdList.Add(usersID);
                    groupIdList.Add(groupID);

                }
            }

            // drop the table and create it with the new table definition and reinsert each record after encrypting the passwords
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Security_UsersGroups is dropped first because its foreign key references
            // Security_Users, and a table that is still referenced cannot be dropped. The create
            // statements run in the opposite order for the same reason.
            sb.Append("DROP TABLE Security_UsersGroups;");
            sb.Append("DROP TABLE Security_Users;");
            sb.Append("CREATE TABLE[Security_Users] ([ID][nvarchar](128) primary key NOT NULL,");
            sb.Append("[UserName] [nvarchar](255) UNIQUE NOT NULL,[Password][nvarchar](255),[Salt][nvarchar](255),[Permissions][nvarchar](255));");
            sb.Append("CREATE TABLE[dbo].[Security_UsersGroups] ([UserID] [nvarchar](128) NOT NULL,[GroupID] [nvarchar](128) NOT NULL, ");
            sb.Append("CONSTRAINT[FK_UserID] FOREIGN KEY(UserID) REFERENCES [dbo].[Security_Users]([ID]));");
            var transFactorScript = new List<ScriptQuery>();
            transFactorScript.Add(new ScriptQuery(sb.ToString()));
            foreach (User user in userList)
            {

                string salt = string.Empty;

                string passwordKey = string.Empty;
                string encryptedPassword = string.Empty;

                if (!string.IsNullOrEmpty(user.Password))
                {
                    FENROBEX.Security.Encryption.GenerateKeyAndSalt(user.Password, out passwordKey, out salt);
                    encryptedPassword = FENROBEX.Security.Encryption.EncryptConstWithTripleDESWithKey(passwordKey);
                }
                var insertNewUserInfo = new ScriptQuery("INSERT INTO Security_Users (ID , UserName, Password, Salt, Permissions) VALUES (@ID,@username,@password,@salt,@permissions)");
                insertNewUserInfo.AddParameter("ID", user.ID);
                insertNewUserInfo.AddParameter("username", user.UserName);
                insertNewUserInfo.AddParameter("password", encryptedPassword);
                insertNewUserInfo.AddParameter("salt", salt);
                insertNewUserInfo.AddParameter("permissions", user.Permissions);
                transFactorScript.Add(insertNewUserInfo);

            }
            // Memberships are queued after all user inserts, so each UserID already exists when
            // the FK_UserID constraint is checked.
            for (int i =0;i<usersIDGroupsIdList.Count;i++)
            {
                var insertNewRelation = new ScriptQuery("INSERT INTO Security_UsersGroups (UserID, GroupID) VALUES (@ID,@groupID)");
                insertNewRelation.AddParameter("ID", usersIDGroupsIdList[i]);
                insertNewRelation.AddParameter("groupID", groupIdList[i]);
                transFactorScript.Add(insertNewRelation);

            }
            
            // The rebuild script, the user inserts and then the membership inserts are sent in
            // that order in one call.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(transFactorScript);

        }
    }
}
