/*
 * Stores historical float readings for one or more start/end time intervals, grouping the mapped
 * columns by target table so each table gets one column list and one value list. A row in an index
 * table holds each interval and supplies the TimeID that every data row is keyed by. For a single
 * interval, three or more target tables share one transaction that looks up or creates the TimeID
 * once and then batches per-table writes. Fewer tables fall back to one self-contained script per
 * table that resolves the TimeID itself. The multi-interval overload delegates to a bulk routine,
 * and the regular variant builds one script covering every interval under a lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
	public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
	{
		protected override void InsertHistoricalData(long startTime, long endTime, List<float> values, List<TableNameAndColumnNameAndIndex> mapList)
		{
			// The i-th value belongs to the i-th map entry, so the two lists must line up one to
			// one.
			if (mapList.Count != values.Count)
			{
				throw new Exception("Map list and values list count must be the same");
			}
			// Entries are grouped by table, e.g. map (T1,a),(T2,b),(T1,c) with values v0,v1,v2
			// gives T1 → ",a,c" with [v0,v2] and T2 → ",b" with [v1].
			Dictionary<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValue> dictionary = new Dictionary<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValue>();
			string historicalIndexTableName = null;
			for (int i = 0; i < mapList.Count; i++)
			{
				TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex = mapList[i];
				string tableName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName;
				string columnName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.ColumnName;
				// This is overwritten on every pass, so the batched path below looks up the TimeID
				// in the last entry's index table only.
				historicalIndexTableName = tableNameAndColumnNameAndIndex.HistoricalIndexTableName;
				PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValue historyRegularDataTableColumnsAndValue;
				if (!dictionary.TryGetValue(tableName, out historyRegularDataTableColumnsAndValue))
				{
					historyRegularDataTableColumnsAndValue = new PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValue();
					dictionary.Add(tableName, historyRegularDataTableColumnsAndValue);
				}
				// The leading comma lets this list be appended straight after "(TimeID" in the
				// INSERT column list.
				historyRegularDataTableColumnsAndValue.InsertColumnNames.Append("," + columnName);
				historyRegularDataTableColumnsAndValue.UpdateColumnNames.Add(columnName);
				historyRegularDataTableColumnsAndValue.Values.Add(values[i]);
				historyRegularDataTableColumnsAndValue.IndexTableName = tableNameAndColumnNameAndIndex.HistoricalIndexTableName;
			}
			TimeIDInfo timeIDInfo = null;
			// With three or more distinct tables, the TimeID is resolved once and reused; with one
			// or two tables, e.g. the T1/T2 example above, control falls through to
			// InsertHistoricalRecord.
			if (dictionary.Count > 2)
			{
				this._connectionCounter++;
				using (SqlDataAgent sqlDataAgent = new SqlDataAgent(this.ConnectionString))
				{
					sqlDataAgent.OpenConnection();
					// The lookup, any new index row and all data writes run in one transaction and
					// commit together after the batch executes.
					sqlDataAgent.BeginTransaction();
					SelectQuery selectQuery = new SelectQuery("SELECT TimeID FROM " + historicalIndexTableName + " WHERE StartTime = @startTime AND EndTime = @endTime;");
					selectQuery.AddParameter("startTime", new long?(startTime));
					selectQuery.AddParameter("endTime", new long?(endTime));
					bool flag = false;
					using (DbDataReader dbDataReader = sqlDataAgent.ExecuteReader(selectQuery))
					{
						// If several index rows match the interval, the last one read supplies the
						// TimeID.
						while (dbDataReader.Read())
						{
							flag = true;
							timeIDInfo = new TimeIDInfo(dbDataReader.GetInt32(0), true);
						}
					}
					if (!flag)
					{
						// SCOPE_IDENTITY comes back as a decimal, so it is read with GetDecimal
						// and cast to int. WasExist false marks a freshly created TimeID.
						selectQuery = new SelectQuery("INSERT INTO " + historicalIndexTableName + "(StartTime, EndTime) VALUES (@startTime, @endTime);" + "SELECT SCOPE_IDENTITY(); ");
						selectQuery.AddParameter("startTime", new long?(startTime));
						selectQuery.AddParameter("endTime", new long?(endTime));
						using (DbDataReader dbDataReader2 = sqlDataAgent.ExecuteReader(selectQuery))
						{
							while (dbDataReader2.Read())
							{
								timeIDInfo = new TimeIDInfo((int)dbDataReader2.GetDecimal(0), false);
							}
						}
					}
					List<ScriptQuery> list = new List<ScriptQuery>();
					foreach (KeyValuePair<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValue> keyValuePair in dictionary)
					{
						string insertValues;
						string updateColumnsAndValues;
						List<string> paramNames;
						List<float> paramValues;
						string insertColumnNames = keyValuePair.Value.InsertColumnNames.ToString();
						// Produces the VALUES placeholder list, the SET list and the matching
						// parameter names and values for this table's row.
						keyValuePair.Value.GetInsertValuesStringAndUpdateStringForRow(out insertValues, out updateColumnsAndValues, out paramNames, out paramValues);
						// A newly created TimeID gets a plain INSERT into every table.
						if (!timeIDInfo.WasExist)
						{
							ScriptQuery scriptQuery = new ScriptQuery(string.Concat(new string[]
							{
								"INSERT INTO ",
								keyValuePair.Key,
								" (TimeID",
								insertColumnNames,
								") VALUES (@timeID",
								insertValues,
								")"
							}));
							scriptQuery.AddParameter("timeID", new int?(timeIDInfo.TimeID));
							for (int j = 0; j < paramNames.Count; j++)
							{
								scriptQuery.AddParameter(paramNames[j], new double?((double)paramValues[j]));
							}
							list.Add(scriptQuery);
						}
						else
						{
							// For an existing TimeID the row is updated, and if no row matched
							// (@@ROWCOUNT = 0) it is inserted, so a table missing a row for a
							// known interval still gets one.
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.Append("UPDATE ").Append(keyValuePair.Key).Append(" SET ")
								.Append(updateColumnsAndValues)
								.Append(" WHERE TimeID = @timeID;");
							stringBuilder.Append("IF @@ROWCOUNT=0 ");
							stringBuilder.Append("INSERT INTO ").Append(keyValuePair.Key).Append(" (TimeID")
								.Append(insertColumnNames)
								.Append(") VALUES (@timeID")
								.Append(insertValues)
								.Append(") ");
							ScriptQuery scriptQuery = new ScriptQuery(stringBuilder.ToString());
							scriptQuery.AddParameter("timeID", new int?(timeIDInfo.TimeID));
							for (int k = 0; k < paramNames.Count; k++)
							{
								scriptQuery.AddParameter(paramNames[k], new double?((double)paramValues[k]));
							}
							list.Add(scriptQuery);
						}
					}
					this._connectionCounter++;
					// All per-table scripts go out in one call inside the open transaction.
					sqlDataAgent.ExecuteNonQuery(list);
					this._connectionCounter--;
					sqlDataAgent.CommitTransaction();
					// Returning here skips the per-table fallback below.
					return;
				}
			}
			this.InsertHistoricalRecord(startTime, endTime, values, dictionary);
		}

		/// <summary>
		/// Each table gets its own script on its own connection, with no shared transaction. The
		/// script finds or creates the time row, then updates or inserts this table's data row.
		/// </summary>
		protected void InsertHistoricalRecord(long startTime, long endTime, List<float> values, Dictionary<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValue> tableNameToColAndValuesDictionary)
		{
			foreach (KeyValuePair<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValue> keyValuePair in tableNameToColAndValuesDictionary)
			{
				StringBuilder stringBuilder = new StringBuilder();
				// A freshly declared @ID is NULL, and SELECT leaves it unchanged when no row
				// matches, which is what the IS NULL test relies on.
				stringBuilder.Append("DECLARE @ID int ");
				string insertValues;
				string updateColumnsAndValues;
				string insertColumnNames = keyValuePair.Value.InsertColumnNames.ToString();
				List<string> paramNames;
				List<float> paramValues;
				keyValuePair.Value.GetInsertValuesStringAndUpdateStringForRow(out insertValues, out updateColumnsAndValues, out paramNames, out paramValues);
				stringBuilder.Append("SELECT @ID = TimeID FROM ").Append(keyValuePair.Value.IndexTableName)
					.Append(" WHERE StartTime = @startTime AND EndTime = @endTime;");
				stringBuilder.Append(" IF @ID IS NULL ");
				stringBuilder.Append("BEGIN ");
				// This INSERT has no column list, so it depends on the index table taking exactly
				// the start and end time values in this order.
				stringBuilder.Append("INSERT INTO ").Append(keyValuePair.Value.IndexTableName).Append(" VALUES (@startTime,@endTime);");
				stringBuilder.Append("SET @ID = SCOPE_IDENTITY() ");
				stringBuilder.Append("INSERT INTO ").Append(keyValuePair.Key)
					.Append(" (TimeID")
					.Append(insertColumnNames)
					.Append(") VALUES (@ID")
					.Append(insertValues)
					.Append(") ");
				stringBuilder.Append(" END ELSE BEGIN ");
				// An existing interval may still have no row in this table, so existence is
				// checked before choosing UPDATE or INSERT.
				stringBuilder.Append("IF EXISTS (SELECT TimeID FROM ").Append(keyValuePair.Key).Append(" WHERE TimeID = @ID) ");
				stringBuilder.Append("UPDATE ").Append(keyValuePair.Key).Append(" SET ")
					.Append(updateColumnsAndValues)
					.Append(" WHERE TimeID = @ID ");
				stringBuilder.Append(" ELSE ");
				stringBuilder.Append("INSERT INTO ").Append(keyValuePair.Key)
					.Append(" (TimeID")
					.Append(insertColumnNames)
					.Append(") VALUES (@ID")
					.Append(insertValues)
					.Append(") ");
				stringBuilder.Append("END ");
				stringBuilder.Append("SET @ID = NULL ");
				ScriptQuery scriptQuery = new ScriptQuery(stringBuilder.ToString());
				scriptQuery.AddParameter("startTime", new long?(startTime));
				scriptQuery.AddParameter("endTime", new long?(endTime));
				for (int i = 0; i < paramNames.Count; i++)
				{
					scriptQuery.AddParameter(paramNames[i], new double?((double)paramValues[i]));
				}
				using (SqlDataAgent sqlDataAgent = new SqlDataAgent(this.ConnectionString))
				{
					sqlDataAgent.ExecuteNonQuery(scriptQuery);
				}
			}
		}

		/// <summary>
		/// Multi-interval writes go through the bulk routine; InsertHistoricalDataRegular is not
		/// called from here.
		/// </summary>
		protected override void InsertHistoricalData(List<long> startTimeList, List<long> endTimeList, List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList)
		{
			this.InsertHistoricalDataBulk(startTimeList, endTimeList, values, mapList);
		}

		/// <summary>
		/// Each element of values holds one map entry's readings across intervals, and the script
		/// builder picks interval j's value through the helper.
		/// </summary>
		protected void InsertHistoricalDataRegular(List<long> startTimeList, List<long> endTimeList, List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList)
		{
			if (startTimeList.Count != endTimeList.Count)
			{
				throw new Exception("Start time list size must be equal to end time list size");
			}
			if (mapList.Count != values.Count)
			{
				throw new Exception("Map list and values list count must be the same");
			}
			// Holding the lock serializes calls on this instance, so only one regular
			// multi-interval script is built and run at a time.
			lock (this._insertHistoricalDataLock)
			{
				Dictionary<string, long> dictionary;
				// Only the startTimeN/endTimeN parameters are bound here; column values reach the
				// SQL through the strings the helper returns for each interval.
				ScriptQuery scriptQuery = new ScriptQuery(this.PrepareQueryForHistoricalRegularPrm(startTimeList, endTimeList, values, mapList, out dictionary).ToString());
				foreach (KeyValuePair<string, long> keyValuePair in dictionary)
				{
					scriptQuery.AddParameter(keyValuePair.Key, new long?(keyValuePair.Value));
				}
				using (SqlDataAgent sqlDataAgent = new SqlDataAgent(this.ConnectionString))
				{
					sqlDataAgent.ExecuteNonQuery(scriptQuery);
				}
			}
		}

		/// <summary>
		/// Builds one T-SQL script that, for every interval, finds or creates the time row and then
		/// inserts or updates each table's row. It also returns the time parameter names with their
		/// values.
		/// </summary>
		private StringBuilder PrepareQueryForHistoricalRegularPrm(List<long> startTimeList, List<long> endTimeList, List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList, out Dictionary<string, long> timeStringMap)
		{
			Dictionary<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValues> dictionary = new Dictionary<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValues>();
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < mapList.Count; i++)
			{
				TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex = mapList[i];
				string tableName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName;
				string columnName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.ColumnName;
				PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValues historyRegularDataTableColumnsAndValues;
				if (!dictionary.TryGetValue(tableName, out historyRegularDataTableColumnsAndValues))
				{
					historyRegularDataTableColumnsAndValues = new PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValues();
					dictionary.Add(tableName, historyRegularDataTableColumnsAndValues);
				}
				historyRegularDataTableColumnsAndValues.InsertColumnNames.Append("," + columnName);
				historyRegularDataTableColumnsAndValues.UpdateColumnNames.Add(columnName);
				historyRegularDataTableColumnsAndValues.Values.Add(values[i]);
				historyRegularDataTableColumnsAndValues.IndexTableName = tableNameAndColumnNameAndIndex.HistoricalIndexTableName;
			}
			timeStringMap = new Dictionary<string, long>();
			stringBuilder.Append("DECLARE @ID int ");
			stringBuilder.Append("DECLARE @IDExists int ");
			int count = startTimeList.Count;
			// Every interval uses the first table's index table, and First throws if mapList was
			// empty.
			string indexTableName = dictionary.First<KeyValuePair<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValues>>().Value.IndexTableName;
			for (int j = 0; j < count; j++)
			{
				// For j = 0 these become @startTime0 and @endTime0, keeping each interval's
				// parameters distinct within the single script.
				string startTimeParamName = "startTime" + j.ToString();
				string endTimeParamName = "endTime" + j.ToString();
				// @IDExists is reset for each interval and set to 1 only when the time row already
				// existed.
				stringBuilder.Append("SET @IDExists = 0 ");
				stringBuilder.Append(string.Concat(new string[] { "SELECT @ID = TimeID FROM ", indexTableName, " WHERE StartTime = @", startTimeParamName, " AND EndTime = @", endTimeParamName }));
				stringBuilder.Append(" IF @ID IS NULL ");
				stringBuilder.Append("BEGIN ");
				// A new time row means no data rows can refer to it yet, so the table blocks below
				// use a plain INSERT when @IDExists is 0.
				stringBuilder.Append(string.Concat(new string[] { "INSERT INTO ", indexTableName, " VALUES (@", startTimeParamName, ",@", endTimeParamName, ") " }));
				stringBuilder.Append("SET @ID = SCOPE_IDENTITY() ");
				stringBuilder.Append("END ");
				stringBuilder.Append("ELSE ");
				stringBuilder.Append("BEGIN ");
				stringBuilder.Append("SET @IDExists = 1 ");
				stringBuilder.Append("END ");
				// Names are unique per j, so Dictionary.Add cannot hit a duplicate key here.
				timeStringMap.Add(startTimeParamName, startTimeList[j]);
				timeStringMap.Add(endTimeParamName, endTimeList[j]);
				foreach (KeyValuePair<string, PQSSQLComponentDAL.HistoryRegularDataTableColumnsAndValues> keyValuePair in dictionary)
				{
					string insertValues;
					string updateColumnsAndValues;
					string insertColumnNames = keyValuePair.Value.InsertColumnNames.ToString();
					// The interval index j selects which of each column's values goes into this
					// row's VALUES and SET strings.
					keyValuePair.Value.GetInsertValuesStringAndUpdateStringForRow(j, out insertValues, out updateColumnsAndValues);
					stringBuilder.Append(" IF @IDExists = 0 ");
					stringBuilder.Append("BEGIN ");
					stringBuilder.Append(string.Concat(new string[] { "INSERT INTO ", keyValuePair.Key, " (TimeID", insertColumnNames, ") VALUES (@ID", insertValues, ") " }));
					stringBuilder.Append(" END ELSE BEGIN ");
					// An existing time row may still lack a row in this table, so its presence
					// decides between UPDATE and INSERT.
					stringBuilder.Append(string.Concat(new string[] { "IF EXISTS (SELECT TimeID FROM ", keyValuePair.Key, " WHERE TimeID = @ID) " }));
					stringBuilder.Append(string.Concat(new string[] { "UPDATE ", keyValuePair.Key, " SET ", updateColumnsAndValues, " WHERE TimeID = @ID " }));
					stringBuilder.Append(" ELSE ");
					stringBuilder.Append(string.Concat(new string[] { "INSERT INTO ", keyValuePair.Key, " (TimeID", insertColumnNames, ") VALUES (@ID", insertValues, ") " }));
					stringBuilder.Append("END ");
				}
				// SELECT leaves @ID unchanged when nothing matches, so without this reset the next
				// interval would reuse the previous TimeID instead of creating its own.
				stringBuilder.Append("SET @ID = NULL ");
			}
			return stringBuilder;
		}
	}
}
