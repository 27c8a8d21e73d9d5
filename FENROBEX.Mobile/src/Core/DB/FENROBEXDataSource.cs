/*
 * Data access layer over the SQLite database exposed by DatabaseHandler. It covers three areas:
 * user-added device connections in userDeviceConnectionInfo, credentials for devices found by
 * search in searchDeviceConnectionInfo, and per-device configuration values in
 * configurationsTable. Configuration rows are keyed by a device ID that
 * GetDeviceIDForConfigurations maps from a serial number through deviceSerialAndID. Each public
 * method opens the database, does its work and calls Close at the end, so no handle is kept
 * between calls. Row reads go through small helpers that look up a column by its name.
 */
using Android.Content;
using Android.Database;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Mobile.Data.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.DB
{
    public class FENROBEXDataSource
    {
        /// <summary>
        /// Created once per data source; supplies the readable and writable database handles that
        /// each method opens and then closes.
        /// </summary>
        private DatabaseHandler _databaseHandler;

        #region System

        public FENROBEXDataSource(Context context)
        {
            _databaseHandler = new DatabaseHandler(context);
        }

        /// <summary>
        /// Callers close the handle they receive once their statements are done.
        /// </summary>
        private Android.Database.Sqlite.SQLiteDatabase OpenForWrite()
        {
            return _databaseHandler.WritableDatabase;
        }

        private Android.Database.Sqlite.SQLiteDatabase OpenForRead()
        {
            return _databaseHandler.ReadableDatabase;
        }

        private void Close(Android.Database.Sqlite.SQLiteDatabase database)
        {
            database.Close();
        }

        #endregion

        #region User devices

        /// <summary>
        /// Adds a user-entered device row without admin credentials, which UpdateUserDevice can
        /// store later. Item2 is the row ID from Insert, or -1 if SQLite reports an error. Item1 is
        /// OK either way, so only Item2 shows whether the insert failed.
        /// </summary>
        public Tuple<PQZStatus, long> InsertNewDeviceConnection(DeviceInfo deviceInfo)
        {
            long result = 0;
            var database = OpenForWrite();
            var contentValues = new ContentValues();
            contentValues.Put("deviceIP", deviceInfo.IPAddress);
            contentValues.Put("deviceUserName", deviceInfo.UserName);
            contentValues.Put("devicePassword", deviceInfo.Password);
            contentValues.Put("deviceUnitDescription", deviceInfo.UnitDescription);
            contentValues.Put("deviceCompType", deviceInfo.ProductType);
            contentValues.Put("deviceSerialNum", deviceInfo.SerialNumber);
            result = database.Insert("userDeviceConnectionInfo", null, contentValues);
            ((Android.Database.Sqlite.SQLiteClosable)database).Close();
            return new Tuple<PQZStatus, long>(PQZStatus.OK, result);
        }

        /// <summary>
        /// Stores credentials for a device found by search, together with its serial number. The
        /// admin columns are put into the row only when isAdminCredentialsLogin is true. The return
        /// value follows the same convention as InsertNewDeviceConnection.
        /// </summary>
        public Tuple<PQZStatus, long> InsertDeviceConnection(DeviceInfo deviceInfo, bool isAdminCredentialsLogin)
        {
            long result = 0;
            var database = OpenForWrite();
            var contentValues = new ContentValues();
            contentValues.Put("deviceUserName", deviceInfo.UserName);
            contentValues.Put("devicePassword", deviceInfo.Password);

            if (isAdminCredentialsLogin)
            {
                contentValues.Put("deviceAdminUserName", deviceInfo.AdminUserName);
                contentValues.Put("deviceAdminPassword", deviceInfo.AdminPassword);
            }
            contentValues.Put("deviceSerialNum", deviceInfo.SerialNumber);
            result = database.Insert("searchDeviceConnectionInfo", null, contentValues);
            database.Close();
            return new Tuple<PQZStatus, long>(PQZStatus.OK, result);
        }

        /// <summary>
        /// Overwrites every stored field, including the admin credentials, of the user device whose
        /// deviceID equals deviceInfo.ID. The count of changed rows is discarded, so OK is returned
        /// even when no row matches.
        /// </summary>
        public PQZStatus UpdateUserDevice(DeviceInfo deviceInfo)
        {
            var database = OpenForWrite();
            var contentValues = new ContentValues();
            contentValues.Put("deviceIP", deviceInfo.IPAddress);
            contentValues.Put("deviceUserName", deviceInfo.UserName);
            contentValues.Put("devicePassword", deviceInfo.Password);
            contentValues.Put("deviceAdminUserName", deviceInfo.AdminUserName);
            contentValues.Put("deviceAdminPassword", deviceInfo.AdminPassword);
            contentValues.Put("deviceUnitDescription", deviceInfo.UnitDescription);
            contentValues.Put("deviceSerialNum", deviceInfo.SerialNumber);
            contentValues.Put("deviceCompType", deviceInfo.ProductType);
            database.Update
                (
                    "userDeviceConnectionInfo",
                    contentValues,
                    "deviceID = ?",
                    new string[] { deviceInfo.ID.ToString() }
                );
            ((Android.Database.Sqlite.SQLiteClosable)database).Close();
            return PQZStatus.OK;
        }

        /// <summary>
        /// Changes only the description column for the row with deviceInfo.ID; the other columns
        /// keep their stored values.
        /// </summary>
        public PQZStatus UpdateDeviceName(DeviceInfo deviceInfo)
        {
            var database = OpenForWrite();
            var contentValues = new ContentValues();
            contentValues.Put("deviceUnitDescription", deviceInfo.UnitDescription);
            database.Update
                (
                    "userDeviceConnectionInfo",
                    contentValues,
                    "deviceID = ?",
                    new string[] { deviceInfo.ID.ToString() }
                );
            database.Close();
            return PQZStatus.OK;
        }

        /// <summary>
        /// Like UpdateDeviceName, but it also rewrites the serial number of the same row.
        /// </summary>
        public PQZStatus UpdateDeviceNameAndSerial(DeviceInfo deviceInfo)
        {
            var database = OpenForWrite();
            var contentValues = new ContentValues();
            contentValues.Put("deviceUnitDescription", deviceInfo.UnitDescription);
            contentValues.Put("deviceSerialNum", deviceInfo.SerialNumber);
            database.Update
                (
                    "userDeviceConnectionInfo",
                    contentValues,
                    "deviceID = ?",
                    new string[] { deviceInfo.ID.ToString() }
                );
            database.Close();
            return PQZStatus.OK;
        }

        /// <summary>
        /// Matches the searched-device row by serial number rather than by ID. It writes either the
        /// admin pair or the regular pair, never both, so the other pair keeps its stored values.
        /// </summary>
        public PQZStatus UpdateSearchedDevice(DeviceInfo deviceInfo, bool isAdminCredentials)
        {
            var database = OpenForWrite();
            var contentValues = new ContentValues();

            if (isAdminCredentials)
            {
                contentValues.Put("deviceAdminUserName", deviceInfo.AdminUserName);
                contentValues.Put("deviceAdminPassword", deviceInfo.AdminPassword);
            }
            else
            {
                contentValues.Put("deviceUserName", deviceInfo.UserName);
                contentValues.Put("devicePassword", deviceInfo.Password);
            }

            database.Update
                (
                    "searchDeviceConnectionInfo",
                    contentValues,
                    "deviceSerialNum = ?",
                    new string[] { deviceInfo.SerialNumber.ToString() }
                );
            database.Close();
            return PQZStatus.OK;
        }

        /// <summary>
        /// Updates the row whose deviceID equals deviceInfo.ID with the user name and password. It
        /// then inserts the same two values with the Replace conflict policy, under which SQLite
        /// deletes any existing row that would violate a unique constraint before inserting.
        /// </summary>
        public void InsertOrUpdateSearchedDevice(DeviceInfo deviceInfo)
        {
            var database = OpenForWrite();
            // The transaction groups the update and the insert so both commit together at
            // EndTransaction.
            database.BeginTransaction();

            var contentValues = new ContentValues();
            contentValues.Put("deviceUserName", deviceInfo.UserName);
            contentValues.Put("devicePassword", deviceInfo.Password);
            database.Update
                (
                    "searchDeviceConnectionInfo",
                    contentValues,
                    $"deviceID = ?",
                    new string[] { $"{deviceInfo.ID}" }
                );
            database.InsertWithOnConflict
                (
                    "searchDeviceConnectionInfo",
                    null,
                    contentValues,
                    Android.Database.Sqlite.Conflict.Replace
                );

            // Without this call, EndTransaction would roll back both writes.
            database.SetTransactionSuccessful();
            database.EndTransaction();

            database.Close();
        }

        /// <summary>
        /// Reads every row of the user device table into DeviceInfo objects. Each one is marked as
        /// user-added and gets the ID and admin credentials that the constructor does not take.
        /// Returns an empty list when the table has no rows.
        /// </summary>
        public List<DeviceInfo> GetAllAddedDevices()
        {
            var addedDevices = new List<DeviceInfo>();
            var database = OpenForRead();
            string query = $"SELECT * FROM userDeviceConnectionInfo";
            var cursor = database.RawQuery(query, null);
            // MoveToFirst returns false on an empty result, so the do-while body runs only when at
            // least one row exists.
            if (cursor.MoveToFirst())
            {
                do
                {
                    string deviceIp = GetStringForColumnName(cursor, "deviceIP");
                    string deviceUserName = GetStringForColumnName(cursor, "deviceUserName");
                    string devicePass = GetStringForColumnName(cursor, "devicePassword");
                    string deviceAdminUserName = GetStringForColumnName(cursor, "deviceAdminUserName");
                    string deviceAdminPass = GetStringForColumnName(cursor, "deviceAdminPassword");
                    string deviceSerialNum = GetStringForColumnName(cursor, "deviceSerialNum");
                    string deviceProductType = GetStringForColumnName(cursor, "deviceCompType");
                    string deviceUnitDesc = GetStringForColumnName(cursor, "deviceUnitDescription");
                    int deviceID = GetIntForColumnName(cursor, "deviceID");

                    DeviceInfo info = new DeviceInfo(deviceUserName, devicePass, deviceIp, deviceSerialNum, deviceUnitDesc, deviceProductType);
                    info.ID = deviceID;
                    info.IsAddedByUser = true;
                    info.AdminUserName = deviceAdminUserName;
                    info.AdminPassword = deviceAdminPass;
                    addedDevices.Add(info);
                }
                while (cursor.MoveToNext());
            }
            cursor.Close();
            database.Close();

            return addedDevices;
        }

        /// <summary>
        /// Looks up stored credentials for a searched device by serial number, reading only the
        /// first matching row. The tuple holds deviceID, user name, password, admin user name and
        /// admin password, in that order. Returns null when no row matches. A null serial is
        /// queried as an empty string, so it matches rows whose serial is empty.
        /// </summary>
        public Tuple<long, string, string, string, string> GetDeviceConnection(string serialNum)
        {
            var database = OpenForRead();
            var searchedDevices = new List<DeviceInfo>();
            string query = "SELECT * FROM searchDeviceConnectionInfo WHERE deviceSerialNum = ?";
            var cursor = database.RawQuery(query, new string[] { serialNum ?? string.Empty });
            if (cursor.MoveToFirst())
            {
                var deviceID = GetLongForColumnName(cursor, "deviceID");
                var deviceUserName = GetStringForColumnName(cursor, "deviceUserName");
                var devicePass = GetStringForColumnName(cursor, "devicePassword");
                var deviceAdminUserName = GetStringForColumnName(cursor, "deviceAdminUserName");
                var deviceAdminPass = GetStringForColumnName(cursor, "deviceAdminPassword");
                database.Close();
                return new Tuple<long, string, string, string, string>(deviceID, deviceUserName, devicePass, deviceAdminUserName, deviceAdminPass);
            }

            database.Close();
            return null;
        }

        /// <summary>
        /// Same lookup as GetDeviceConnection, but it returns only the deviceID. It returns 0 when
        /// no row matches, so 0 serves as the not-found value.
        /// </summary>
        public long GetDeviceIDForConnection(string serialNum)
        {
            long result = 0;
            var database = OpenForRead();
            string query = "SELECT * FROM searchDeviceConnectionInfo WHERE deviceSerialNum = ?";
            var cursor = database.RawQuery(query, new string[] { serialNum ?? string.Empty });
            if (cursor.MoveToFirst())
            {
                result = GetLongForColumnName(cursor, "deviceID");
                database.Close();
                return result;
            }

            database.Close();
            return 0;
        }

        /// <summary>
        /// Removes the user-added device row with this ID; if no row matches, nothing is deleted
        /// and no error is raised.
        /// </summary>
        public void DeleteUserDevice(long deviceID)
        {
            var database = OpenForWrite();

            database.Delete
                (
                    "userDeviceConnectionInfo",
                    "deviceID = ?",
                    new string[] { deviceID.ToString() }
                );
            database.Close();
        }

        /// <summary>
        /// Deletes by deviceID from the searched-device table and reports OK whatever the number of
        /// deleted rows.
        /// </summary>
        public PQZStatus DeleteSearchedDevice(long deviceID)
        {
            var database = OpenForWrite();
            database.Delete
                (
                    "searchDeviceConnectionInfo",
                    "deviceID = ?",
                    new string[] { deviceID.ToString() }
                );
            database.Close();
            return PQZStatus.OK;
        }

        #endregion

        #region Device configurations

        /// <summary>
        /// Maps a serial number to a configuration ID. If deviceSerialAndID already has rows for
        /// the serial, the loop overwrites result on each row, so the last row's deviceID is
        /// returned. Otherwise a new row is inserted and its row ID is returned, with -1 passed
        /// through on an insert error. The lookup and the insert run in one transaction. Nothing is
        /// awaited, so the method runs synchronously on the calling thread.
        /// </summary>
        public async Task<long> GetDeviceIDForConfigurations(string serialNum)
        {
            long result = 0;
            // Opened for writing even for the lookup, because a miss inserts a new row.
            var database = OpenForWrite();

            database.BeginTransaction();
            string query = "SELECT * FROM deviceSerialAndID WHERE deviceSerialNum = ?";

            var cursor = database.RawQuery(query, new string[] { serialNum ?? string.Empty });

            if (cursor.MoveToFirst())
            {
                do
                {
                    result = GetLongForColumnName(cursor, "deviceID");
                }
                while (cursor.MoveToNext());
            }
            else
            {
                var contentValues = new ContentValues();
                // Only the serial is supplied; Insert returns the new row's row ID, and that
                // becomes the result.
                contentValues.Put("deviceSerialNum", serialNum);
                result = database.Insert("deviceSerialAndID", null, contentValues);
            }
    
            database.SetTransactionSuccessful();
            database.EndTransaction();

            database.Close();
            return result;
        }

        /// <summary>
        /// Stores one configuration value for a device. The row keeps the parameter's ToString text
        /// as confName and its ParameterType name as confType, so the readers below can rebuild the
        /// typed parameter. An Update on deviceID and confName rewrites a matching row.
        /// InsertWithOnConflict with Replace then writes the same values, replacing any row that
        /// collides on a unique constraint. This overload runs without a transaction.
        /// </summary>
        public void InsertNewDeviceConf(long deviceID, ConfigurationParameterBase conf, string value)
        {
            var database = OpenForWrite();

            var confName = conf.ToString();
            var confType = conf.ParameterType.ToString();
            var confValue = value;
            var contentValues = new ContentValues();

            contentValues.Put("deviceID", deviceID);
            contentValues.Put("confName", confName);
            contentValues.Put("confType", confType);
            contentValues.Put("confValue", confValue);

            int num = database.Update
                (
                    "configurationsTable",
                    contentValues,
                    "deviceID = ? AND confName = ? ",
                    new string[] { deviceID.ToString(), confName }
                );
            database.InsertWithOnConflict("configurationsTable", null, contentValues, Android.Database.Sqlite.Conflict.Replace);

            database.Close();
        }

        /// <summary>
        /// Batch form of the overload above. It returns at once for an empty container without
        /// opening the database. Otherwise it writes every parameter-value pair inside one
        /// transaction, so the whole set commits together. Values are stored as their ToString
        /// text.
        /// </summary>
        public void InsertNewDeviceConf(long deviceID, ConfigurationParameterAndValueContainer confAndValues)
        {
            if (confAndValues.Count == 0)
            {
                return;
            }

            var database = OpenForWrite();
            database.BeginTransaction();

            foreach (var item in confAndValues.GetAllConfigurationsParameterAndValues())
            {
                var confName = item.ConfigurationParameter.ToString();
                var confType = item.ConfigurationParameter.ParameterType.ToString();
                var confValue = item.ConfigurationValue.ToString();
                var contentValues = new ContentValues();

                contentValues.Put("deviceID", deviceID);
                contentValues.Put("confName", confName);
                contentValues.Put("confType", confType);
                contentValues.Put("confValue", confValue);

                int num = database.Update
                    (
                        "configurationsTable",
                        contentValues,
                        "deviceID = ? AND confName = ? ",
                        new string[] { deviceID.ToString(), confName }
                    );
                database.InsertWithOnConflict("configurationsTable", null, contentValues, Android.Database.Sqlite.Conflict.Replace);
            }

            database.SetTransactionSuccessful();
            database.EndTransaction();

            database.Close();
        }

        /// <summary>
        /// Reads the stored values for one device, limited to the given parameters. deviceID is
        /// written into the SQL text, which is safe to do because it is a long and so only digits.
        /// Each parameter name is bound as a ? argument in confPrmList order. Item1 is always OK,
        /// and parameters without a stored row are simply absent from the container.
        /// </summary>
        public Tuple<PQZStatus, ConfigurationParameterAndValueContainer> GetDeviceConfs(long deviceID, IEnumerable<ConfigurationParameterBase> confPrmList)
        {
            var result = new ConfigurationParameterAndValueContainer();
            var database = OpenForRead();
            var builder = new StringBuilder();
            var queryArgs = new List<string>();
            builder.Append("SELECT * FROM ").Append("configurationsTable");
            builder.Append(" WHERE ").Append("deviceID");
            builder.Append(" = ").Append(deviceID);
            builder.Append(" AND (");


            // Each item adds one placeholder and one argument, which keeps the SQL text and
            // queryArgs aligned.
            foreach (var item in confPrmList)
            {
                builder.Append("confName").Append(" = ?");
                queryArgs.Add(item.ToString() ?? string.Empty);
                builder.Append(" OR ");
            }
            // Removing three characters starting at Length - 4 drops the last " OR" but keeps its
            // trailing space. With two names, the text ends "AND (confName = ? OR confName = ? )".
            builder = builder.Remove(builder.Length - 4, 3);    //Get rid of " OR ".
            builder = builder.Append(")");

            var cursor = database.RawQuery(builder.ToString(), queryArgs.ToArray());
            if (cursor.MoveToFirst())
            {
                do
                {
                    var confName = GetStringForColumnName(cursor, "confName");
                    var confType = GetStringForColumnName(cursor, "confType");
                    string confValue = null;
                    
                    // A NULL column is left as null instead of being read, so
                    // GetConfigurationValue receives null for a missing value.
                    if (!IsNaNForColumnName(cursor, "confValue"))
                    {
                        confValue = GetStringForColumnName(cursor, "confValue");
                    }

                    // If confType does not name a FENROBEXType member, TryParse leaves type at the
                    // enum's default value, and the row is rebuilt with that type.
                    Enum.TryParse(confType, out FENROBEX.Data.Configurations.Enums.FENROBEXType type);

                    var configurationParameter = ConfigurationParametersUtils.GetConfigurationBase(type, confName);
                    var confValueBase = ConfigurationParametersUtils.GetConfigurationValue(type, confValue);
                    result.Add(configurationParameter, confValueBase);
                }
                while (cursor.MoveToNext());
            }

            database.Close();
            return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(PQZStatus.OK, result);
        }

        /// <summary>
        /// Same row decoding as GetDeviceConfs, but for every stored parameter of the device.
        /// deviceID is a long, so only digits enter the SQL text. Returns an empty container when
        /// the device has no rows.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetAllDeviceConfs(long deviceID)
        {
            var result = new ConfigurationParameterAndValueContainer();
            var database = OpenForRead();
            string query = $"SELECT * FROM configurationsTable WHERE deviceID = {deviceID.ToString()}";
            var cursor = database.RawQuery(query, null);

            if (cursor.MoveToFirst())
            {
                do
                {
                    var confName = GetStringForColumnName(cursor, "confName");
                    var confType = GetStringForColumnName(cursor, "confType");
                    string confValue = null;
                    if (!IsNaNForColumnName(cursor, "confValue"))
                    {
                        confValue = GetStringForColumnName(cursor, "confValue");
                    }

                    Enum.TryParse(confType, out FENROBEX.Data.Configurations.Enums.FENROBEXType type);

                    var configurationParameter = ConfigurationParametersUtils.GetConfigurationBase(type, confName);
                    var confValueBase = ConfigurationParametersUtils.GetConfigurationValue(type, confValue);
                    result.Add(configurationParameter, confValueBase);
                }
                while (cursor.MoveToNext());
            }
            database.Close();
            return result;
        }
        #endregion

        #region private

        /// <summary>
        /// GetColumnIndex returns -1 for a name not in the result set, so every name passed to
        /// these helpers must match a column of the queried table.
        /// </summary>
        private string GetStringForColumnName(ICursor cursor, string columnName)
        {
            var columnIndex = cursor.GetColumnIndex(columnName);
            return cursor.GetString(columnIndex);
        }

        private long GetLongForColumnName(ICursor cursor, string columnName)
        {
            var columnIndex = cursor.GetColumnIndex(columnName);
            return cursor.GetLong(columnIndex);
        }

        /// <summary>
        /// Returns the column's raw short value rather than a bool.
        /// </summary>
        private short GetBoolForColumnName(ICursor cursor, string columnName)
        {
            var columnIndex = cursor.GetColumnIndex(columnName);
            return cursor.GetShort(columnIndex);
        }

        private int GetIntForColumnName(ICursor cursor, string columnName)
        {
            var columnIndex = cursor.GetColumnIndex(columnName);
            return cursor.GetInt(columnIndex);
        }

        /// <summary>
        /// True when the column holds SQL NULL; the readers use this to keep missing confValue
        /// entries as null.
        /// </summary>
        private bool IsNaNForColumnName(ICursor cursor, string columnName)
        {
            var columnIndex = cursor.GetColumnIndex(columnName);
            return cursor.IsNull(columnIndex);
        }


        #endregion
    }
}
