/*
 * Defines the app's local SQLite schema through SQLiteOpenHelper and exposes the table and column
 * names as public constants for other code to use. OnCreate runs on a fresh install and builds
 * four tables, each from its own StringBuilder and ExecSQL call. OnUpgrade runs when an installed
 * database has a lower version; for anything below version 2 it drops the device-search table and
 * rebuilds it empty, leaving the other three tables and their rows untouched.
 */
using Android.Database.Sqlite;
using Android.Content;
using System.Text;
using Android.Database;
using System.Linq;
namespace FENROBEX.Mobile.Core
{
    /// <summary>
    /// SQLiteOpenHelper opens the database named PQSDB. It calls OnCreate when no database exists
    /// yet, and OnUpgrade when the stored version is lower than DATABASE_VERSION.
    /// </summary>
    public class DatabaseHandler : SQLiteOpenHelper
    {
        // database version
        private const int DATABASE_VERSION = 2;

        // Database Name
        private const string DATABASE_NAME = "PQSDB";

        // Table name for device search and connect
        public const string DEVICE_CONNECTION_INFO_TABLE = "searchDeviceConnectionInfo";

        public const string COLUMN_DEVICE_ID = "deviceID";

        public const string COLUMN_DEVICE_USER_NAME = "deviceUserName";
        public const string COLUMN_DEVICE_PASSWORD = "devicePassword";

        public const string COLUMN_DEVICE_ADMIN_USER_NAME = "deviceAdminUserName";
        public const string COLUMN_DEVICE_ADMIN_PASSWORD = "deviceAdminPassword";

        public const string COLUMN_DEVICE_IS_USE_SSL = "deviceIsUseSSL";

        public const string COLUMN_DEVICE_IP = "deviceIP";

        public const string COLUMN_DEVICE_COMP_TYPE = "deviceCompType";

        public const string COLUMN_DEVICE_UNIT_DESCRIPTION = "deviceUnitDescription";


        public const string COLUMN_DEVICE_SERIAL_NUM = "deviceSerialNum";

        // Table name contains all the devices that are connected by user
        public const string USER_DEVICE_CONNECTION_INFO_TABLE = "userDeviceConnectionInfo";

        // Table name contains all the devices (connected by user)
        public const string DEVICE_SERIAL_TABLE = "deviceSerialAndID";


        // Table name contains all the configurations
        public const string CONFIGURATIONS_TABLE = "configurationsTable";
        public const string COLUMN_CONF_NAME = "confName";
        public const string COLUMN_CONF_TYPE = "confType";
        public const string COLUMN_CONF_VALUE = "confValue";


        /// <summary>
        /// Passing null as the cursor factory makes queries return the default cursor type.
        /// </summary>
        public DatabaseHandler(Context context) : base(context, DATABASE_NAME, null, DATABASE_VERSION)
        {

        }


        public override void OnCreate(SQLiteDatabase db)
        {
            StringBuilder createDevicesSearchConnectionTableQuery = new StringBuilder();

            createDevicesSearchConnectionTableQuery.Append("CREATE TABLE " + DEVICE_CONNECTION_INFO_TABLE + "(");

            // In SQLite an INTEGER PRIMARY KEY column is an alias for the rowid, so a row inserted
            // without a deviceID is given one automatically.
            createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_ID + " INTEGER PRIMARY KEY,");

            createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_USER_NAME + " TEXT,");
            createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_PASSWORD + " TEXT,");

            createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_ADMIN_USER_NAME + " TEXT,");
            createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_ADMIN_PASSWORD + " TEXT,");

            createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_SERIAL_NUM + " TEXT);");

            // ExecSQL runs a single statement, which is why each CREATE TABLE is built and
            // executed on its own.
            db.ExecSQL(createDevicesSearchConnectionTableQuery.ToString());



            StringBuilder createDevicesConnectionTableQuery = new StringBuilder();

            // Unlike the search table, this table also keeps the device IP, unit description and
            // component type.
            createDevicesConnectionTableQuery.Append("CREATE TABLE " + USER_DEVICE_CONNECTION_INFO_TABLE + "(");

            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_ID + " INTEGER PRIMARY KEY,");

            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_IP + " TEXT,");

            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_USER_NAME + " TEXT,");
            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_PASSWORD + " TEXT,");

            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_ADMIN_USER_NAME + " TEXT,");
            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_ADMIN_PASSWORD + " TEXT,");

            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_UNIT_DESCRIPTION + " TEXT,");

            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_COMP_TYPE + " TEXT,");

            createDevicesConnectionTableQuery.Append(COLUMN_DEVICE_SERIAL_NUM + " TEXT);");

            db.ExecSQL(createDevicesConnectionTableQuery.ToString());



            StringBuilder createDevicesSNAndIDTableQuery = new StringBuilder();

            createDevicesSNAndIDTableQuery.Append("CREATE TABLE " + DEVICE_SERIAL_TABLE + "(");

            // The same deviceID column name is reused in every table, so rows can be matched
            // across tables by that value.
            createDevicesSNAndIDTableQuery.Append(COLUMN_DEVICE_ID + " INTEGER PRIMARY KEY,");
            createDevicesSNAndIDTableQuery.Append(COLUMN_DEVICE_SERIAL_NUM + " TEXT);");

            db.ExecSQL(createDevicesSNAndIDTableQuery.ToString());


            StringBuilder createConfigurationsTableQuery = new StringBuilder();

            createConfigurationsTableQuery.Append("CREATE TABLE " + CONFIGURATIONS_TABLE + "(");

            // Here deviceID is not a primary key by itself; it is part of the composite key closed
            // below.
            createConfigurationsTableQuery.Append(COLUMN_DEVICE_ID + " INTEGER,");

            createConfigurationsTableQuery.Append(COLUMN_CONF_NAME + " TEXT,");

            createConfigurationsTableQuery.Append(COLUMN_CONF_TYPE + " TEXT,");

            createConfigurationsTableQuery.Append(COLUMN_CONF_VALUE + " TEXT,");

            // The composite key allows one row per configuration name per device. A second insert
            // of the same pair, such as (5, "confX"), is rejected unless the insert asks for
            // replace or ignore on conflict.
            createConfigurationsTableQuery.Append("PRIMARY KEY(" + COLUMN_DEVICE_ID + "," + COLUMN_CONF_NAME + "));");

            db.ExecSQL(createConfigurationsTableQuery.ToString());
        }

        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
            // Trace for oldVersion 1 and newVersion 2: the search table is dropped and recreated
            // with the OnCreate layout, and its rows are lost. A database already at version 2
            // skips the block.
            if(oldVersion < 2)
            {
                StringBuilder dropTableQuery = new StringBuilder();

                {
                    dropTableQuery = new StringBuilder();
                    // IF EXISTS keeps the drop from failing when the table is absent.
                    dropTableQuery.Append("DROP TABLE IF EXISTS ").Append(DEVICE_CONNECTION_INFO_TABLE);
                    db.ExecSQL(dropTableQuery.ToString());

                    // This column list repeats the OnCreate definition and has to stay in step
                    // with it, or upgraded and fresh installs end up with different tables.
                    StringBuilder createDevicesSearchConnectionTableQuery = new StringBuilder();

                    createDevicesSearchConnectionTableQuery.Append("CREATE TABLE " + DEVICE_CONNECTION_INFO_TABLE + "(");

                    createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_ID + " INTEGER PRIMARY KEY,");

                    createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_USER_NAME + " TEXT,");
                    createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_PASSWORD + " TEXT,");

                    createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_ADMIN_USER_NAME + " TEXT,");
                    createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_ADMIN_PASSWORD + " TEXT,");

                    createDevicesSearchConnectionTableQuery.Append(COLUMN_DEVICE_SERIAL_NUM + " TEXT);");

                    db.ExecSQL(createDevicesSearchConnectionTableQuery.ToString());
                }
            }

        }
    }
}
