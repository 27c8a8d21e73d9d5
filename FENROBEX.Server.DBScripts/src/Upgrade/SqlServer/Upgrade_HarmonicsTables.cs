/*
 * Rewrites the ParamID column of a fixed list of 21 tables, turning each stored parameter name
 * into the integer ParamID that Dat_Params holds for that name. DoUpgrade opens one connection on
 * the DataAgent, runs UpdateHarmonicTable for each table in turn and closes the connection in a
 * finally block. Every helper sends its SQL through that same open agent. For each table, a
 * nullable int column is added and filled in ID-range batches by a correlated subquery. It then
 * replaces the old column, and the nonclustered ParamID index and the clustered (ID, ParamID)
 * primary key are built again. Small reader helpers supply the ID range that bounds the batches
 * and the row count used for progress output.
 */
using System;

using System.Data.Common;
using System.Data.SqlClient;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using System.Diagnostics;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    /// <summary>
    /// Version step 4.0.0 to 4.1.0. In each listed table, this replaces the name-based ParamID
    /// column with the numeric Dat_Params.ParamID, then rebuilds its index and primary key.
    /// </summary>
    public class Upgrade_HarmonicsTables : IUpgradeItem
    {
        /// <summary>
        /// Width of the ID range that each UPDATE batch covers in UpdateIDColumn. It is also the
        /// divisor for the progress estimate there: maxID 1200 gives 1200 / 500 = 2 by integer
        /// division.
        /// </summary>
        private const int MAX_NUMBER_OF_ID_FOR_ITARATION = 500;

        /// <summary>
        /// FromVersion and ToVersion are implemented explicitly, so they are reachable only through
        /// an IUpgradeItem reference, unlike the public DBType.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get { return "4.0.0"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "4.1.0"; }
        }

        public DatabaseType DBType
        {
            get { return DatabaseType.NodeDB; }
        }

        /// <summary>
        /// Any exception from a table is logged and rethrown, so the caller rolls back its
        /// transaction, tables already converted included, and later tables are not processed.
        /// </summary>
        public void DoUpgrade(DataAgent DataAgent)
        {
            // The connection opened here stays open for every helper call on every table and is
            // released only by the finally block below.
            DataAgent.OpenConnection();
            try
            {
                // The elapsed time covers all tables together and is written to the trace only
                // when every table succeeds.
                Stopwatch sw = new Stopwatch();
                Trace.WriteLine("FENROBEX Upgrade - Starting to upgrade all Harmonics Tables");
                sw.Start();
                // Each table named here must already have an int-compatible ID column, a ParamID
                // column holding names, an index IX_<table>_ParamID and a key PK_<table>. The drop
                // statements name these objects exactly. The table names go into the SQL unquoted
                // and unescaped.
                UpdateHarmonicTable(DataAgent, "Sig_Summary1_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary2_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary3_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary1_ClsA_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary2_ClsA_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary3_ClsA_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary1_ThreeSec_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary2_ThreeSec_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary3_ThreeSec_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary1_TenMin_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary2_TenMin_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary3_TenMin_Harmonics");
                UpdateHarmonicTable(DataAgent, "Sig_Summary1_AnalogInput");
                UpdateHarmonicTable(DataAgent, "Sig_Summary2_AnalogInput");
                UpdateHarmonicTable(DataAgent, "Sig_Summary3_AnalogInput");
                UpdateHarmonicTable(DataAgent, "Sig_Summary1_AnalogOutput");
                UpdateHarmonicTable(DataAgent, "Sig_Summary2_AnalogOutput");
                UpdateHarmonicTable(DataAgent, "Sig_Summary3_AnalogOutput");
                UpdateHarmonicTable(DataAgent, "Sig_Summary1_UserValues");
                UpdateHarmonicTable(DataAgent, "Sig_Summary2_UserValues");
                UpdateHarmonicTable(DataAgent, "Sig_Summary3_UserValues");
                sw.Stop();
                Trace.WriteLine("FENROBEX Upgrade - Finished to upgrade all Harmonics Tables Time In Minutes : " + sw.Elapsed.TotalMinutes);
            }
            catch (Exception)
            {
                Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
                // The bare throw rethrows the same exception object with its original stack trace.
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the connection is closed even when a table
                // throws.
                DataAgent.CloseConnection();
            }
        }

        private void UpdateHarmonicTable(DataAgent DataAgent, string TableName)
        {
            // The order matters. The temporary int column is filled from the old ParamID before
            // that column is dropped. The index and key that use ParamID must be dropped before
            // the column can be dropped. Both are rebuilt on the new int column.
            AddTempIDColumn(DataAgent, TableName);
            UpdateIDColumn(DataAgent, TableName);
            DropIndexAndKey(DataAgent, TableName);
            DropColumnAndRenameAndSetTotNull(DataAgent, TableName);
            CreateIndex(DataAgent, TableName);
            // Building the clustered key after the nonclustered index makes SQL Server rebuild
            // that index, so its row locators refer to the new clustered key.
            CreatePrivateKey(DataAgent, TableName);
        }

        private void DropIndexAndKey(DataAgent DataAgent, string TableName)
        {
            // The index is dropped before the key because it references ParamID and is built again
            // later under the same name. If no index has this exact name, the statement fails and
            // the key drop is never run.
            string SqlCommand = "DROP INDEX  IX_" + TableName + "_ParamID " +"ON " + TableName;
            // SQL Server reads DROP followed by a bare name here as DROP CONSTRAINT, so this
            // removes the primary key by its name.
            string SqlCommand2 = "ALTER TABLE " + TableName + " DROP PK_" + TableName;

            try
            {
                ScriptQuery Query = new ScriptQuery(SqlCommand);
                ScriptQuery Query2 = new ScriptQuery(SqlCommand2);
                DataAgent.ExecuteNonQuery(Query);
                DataAgent.ExecuteNonQuery(Query2);

                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade DROP Index and Drop Privae Key Succeed In Table " + TableName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade DROP Index and Drop Privae Key Failed In Table " + TableName);
                throw e;
            }
        }

        private void AddTempIDColumn(DataAgent DataAgent, string TableName)
        {
            // The column is added as nullable because existing rows have no value until
            // UpdateIDColumn fills them.
            string SqlCommand = "ALTER TABLE " + TableName + " ADD [ParamIDTemp] [int]";

            try
            {
                ScriptQuery Query = new ScriptQuery(SqlCommand);
                DataAgent.ExecuteNonQuery(Query);

                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Add Temp ID Column Succeed In Table " + TableName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Add Temp ID Column Failed In Table " + TableName);
                throw e;
            }
        }

        private void UpdateIDColumn(DataAgent DataAgent, string TableName)
        {
            // countIDRows and numOfIterations only feed the progress output. The loop ends on the
            // ID range, not on these counts.
            int countIDRows = GetNumberOfIDRows(DataAgent, TableName);
            // Both bounds come back as 0 when the table has no rows, which is how the empty-table
            // check below detects that case.
            int minID = GetMinID(DataAgent, TableName);
            int maxID = GetMaxID(DataAgent, TableName);
            int numOfIterations = maxID / MAX_NUMBER_OF_ID_FOR_ITARATION;
            if (numOfIterations < 1)
                numOfIterations = 1;
            int rowsAffectedSofar = 0;
            bool done = false;

            // An empty table gives MAX(ID) of NULL, which is read as 0, and the update is skipped.
            if (maxID == 0)
                done = true;

            for (; !done; )
            {
                int minIDNow = minID;
                // Each batch covers an inclusive ID range 500 wide. Because minID becomes the
                // previous upper bound, rows at the boundary are updated twice. For example, with
                // IDs 1 to 1200 the batches are 1–501, 501–1001 and 1001–1200.
                int maxIDNow = minID + MAX_NUMBER_OF_ID_FOR_ITARATION;
                // The last batch is clipped to the real maximum. For example, with IDs 10 to 300,
                // the first upper bound 510 is at least 300, so one batch covers 10–300 and the
                // loop ends.
                if (maxIDNow >= maxID)
                {
                    maxIDNow = maxID;
                    done = true;
                }

                // The ID bounds are ints formatted into the text. Only the table name comes from
                // the caller.
                string SqlCommand = "UPDATE " + TableName + " ";
                SqlCommand += "SET " + TableName + ".[ParamIDTemp] = ";
                // A name with no match in Dat_Params leaves NULL here. The later change to NOT
                // NULL then fails for that table.
                SqlCommand += "(SELECT Dat_Params.ParamID FROM Dat_Params WHERE Dat_Params.ParamName = " + TableName + ".ParamID) ";
                SqlCommand += "WHERE ID >= " + minIDNow + " AND ID <= " + maxIDNow;

                try
                {
                    ScriptQuery Query = new ScriptQuery(SqlCommand);
                    // The rows-affected count returned here feeds only the running totals and the
                    // progress output. It does not decide when the loop stops.
                    int rowsAffected = DataAgent.ExecuteNonQuery(Query);
                    rowsAffectedSofar += rowsAffected;
                    countIDRows -= rowsAffected;
                    // The next batch starts at this batch's upper bound, which is why boundary IDs
                    // are included twice.
                    minID = maxIDNow;
                    numOfIterations--;
                    // Progress goes to the console on success and to the trace listener when the
                    // batch throws.
                    Console.WriteLine("Iterations Left : "+numOfIterations);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("Iterations Left : " + numOfIterations);
                    throw e;
                }
            }
        }

        /// <summary>
        /// COUNT(DISTINCT ID) counts each ID value once, so an ID shared by several ParamID rows
        /// counts as one, and NULL IDs are skipped.
        /// </summary>
        private int GetNumberOfDistinctIDRows(DataAgent DataAgent, string TableName)
        {
            string SqlCommand = "SELECT COUNT(DISTINCT ID) ";
            SqlCommand += "FROM " + TableName;

            try
            {
                SelectQuery Query = new SelectQuery(SqlCommand);
                using (DbDataReader Reader = DataAgent.ExecuteReader(Query))
                {
                    if (Reader.Read())
                    {
                        // COUNT returns int in SQL Server, so this cast holds.
                        int rowsCount = (int)Reader[0];

                        return rowsCount;
                    }
                    else
                        throw new Exception("Can't get number of rows");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private int GetNumberOfIDRows(DataAgent DataAgent, string TableName)
        {
            // COUNT(ID) counts every row whose ID is not NULL, repeated IDs included.
            string SqlCommand = "SELECT COUNT(ID) ";
            SqlCommand += "FROM " + TableName;

            try
            {
                SelectQuery Query = new SelectQuery(SqlCommand);
                using (DbDataReader Reader = DataAgent.ExecuteReader(Query))
                {
                    if (Reader.Read())
                    {
                        int rowsCount = (int)Reader[0];
                        
                        return rowsCount;
                    }
                    else
                        throw new Exception("Can't get number of rows");
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        private int GetMinID(DataAgent DataAgent, string TableName)
        {
            string SqlCommand = "SELECT MIN(ID) ";
            SqlCommand += "FROM " + TableName;

            try
            {
                SelectQuery Query = new SelectQuery(SqlCommand);
                using (DbDataReader Reader = DataAgent.ExecuteReader(Query))
                {
                    if (Reader.Read())
                    {
                        // MIN over an empty table yields DBNull, which is mapped to 0. A non-null
                        // value must be a 32-bit int, or the cast throws InvalidCastException.
                        if (!Reader[0].Equals(DBNull.Value))
                        {
                            int minID = (int)Reader[0];
                            return minID;
                        }
                        return 0;
                    }
                    else
                        throw new Exception("Can't get number of rows");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private int GetMaxID(DataAgent DataAgent, string TableName)
        {
            // Works like GetMinID: DBNull on an empty table becomes 0, and the value held in the
            // local minID is the MAX(ID) result.
            string SqlCommand = "SELECT MAX(ID) ";
            SqlCommand += "FROM " + TableName;

            try
            {
                SelectQuery Query = new SelectQuery(SqlCommand);
                using (DbDataReader Reader = DataAgent.ExecuteReader(Query))
                {
                    if (Reader.Read())
                    {
                        if (!Reader[0].Equals(DBNull.Value))
                        {
                            int minID = (int)Reader[0];
                            return minID;
                        }
                        return 0;
                    }
                    else
                        throw new Exception("Can't get number of rows");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void DropColumnAndRenameAndSetTotNull(DataAgent DataAgent, string TableName)
        {
            // After this drop, the parameter names are gone from the table, so a later failure in
            // this method leaves only the int column.
            string SqlCommand = "ALTER TABLE " + TableName + " DROP COLUMN [ParamID]";
            // sp_rename gives the filled column the old name, so the NOT NULL change, CreateIndex
            // and CreatePrivateKey can all refer to [ParamID].
            string SqlCommand2 = "EXEC sp_RENAME '" + TableName+ ".[ParamIDTemp]', 'ParamID', 'COLUMN'";
            // The NOT NULL change is possible only after every row has received a value.
            string SqlCommand3 = "ALTER TABLE " + TableName + " ALTER COLUMN [ParamID] [int] NOT NULL";

            try
            {
                ScriptQuery Query = new ScriptQuery(SqlCommand);
                ScriptQuery Query2 = new ScriptQuery(SqlCommand2);
                ScriptQuery Query3 = new ScriptQuery(SqlCommand3);
                DataAgent.ExecuteNonQuery(Query);
                DataAgent.ExecuteNonQuery(Query2);
                // The three statements run in order, and an exception stops the rest. If some row
                // still holds NULL, the third one fails after the old column has already been
                // dropped and the new one renamed.
                DataAgent.ExecuteNonQuery(Query3);

                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Drop ParamName Column, Rename Column and SetColumn to Not NULL Succeed In Table " + TableName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Drop ParamName Column, Rename Column and SetColumn to Not NULL FailedIn Table " + TableName);
                throw e;
            }
        }

        private void CreateIndex(DataAgent DataAgent, string TableName)
        {
            string SqlCommand = "CREATE NONCLUSTERED INDEX [IX_"+ TableName +"_ParamID] ON ";
            // FILLFACTOR 95 leaves about 5 percent free space in each leaf page. ONLINE = OFF
            // keeps the table locked while the index is built.
            SqlCommand += TableName + " ([ParamID] ASC) WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON, FILLFACTOR = 95)";

            try
            {
                ScriptQuery Query = new ScriptQuery(SqlCommand);
                DataAgent.ExecuteNonQuery(Query);

                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Set Index Succeed In Table " + TableName);
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Set Index Succeed In Table " + TableName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Set Index Failed In Table " + TableName);
                throw e;
            }
        }

        private void CreatePrivateKey(DataAgent DataAgent, string TableName)
        {
            string SqlCommand = "ALTER TABLE " + TableName;
            // The new key is named with a "_1" suffix, so it differs from the "PK_<table>" name
            // dropped earlier. The rows must be unique on the pair (ID, ParamID).
            SqlCommand += " ADD CONSTRAINT [PK_" + TableName + "_1] PRIMARY KEY CLUSTERED ( [ID] ASC, [ParamID] ASC) WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON, FILLFACTOR = 95)";

            try
            {
                ScriptQuery Query = new ScriptQuery(SqlCommand);
                DataAgent.ExecuteNonQuery(Query);

                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Set Private Key Succeed In Table " + TableName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Upgrade Set Private Key Failed In Table " + TableName);
                throw e;
            }
        }
    }
}
