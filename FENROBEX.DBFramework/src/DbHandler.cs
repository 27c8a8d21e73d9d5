/*
 * Declares the enums that name a database back end, the state of a database, and how a database's
 * version compares. DataSourceType and DatabaseStatus are data contracts, so only their members
 * marked EnumMember are part of the contract that data contract serialization uses.
 */
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;
using System.Runtime.Serialization;

using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;

namespace FENROBEX.DBFramework
{
	[DataContract]
	public enum DataSourceType
	{
		[EnumMember]
		Unknown = -1,
		[EnumMember]
		SqlServer = 0,
		[EnumMember]
		Oracle = 1,
		[EnumMember]
		VistaDB = 2,
		// Names the server and other parts use.
		[EnumMember]
		Empty = 3,
		[EnumMember]
		OleDb = 4,
		[EnumMember]
		Odbc = 5,
		/// <summary>
		/// SQL, UFSocket and MsSQL_Local have no EnumMember attribute, so they are left out of the
		/// data contract.
		/// </summary>
		SQL = 6,
		UFSocket = 7,
		MsSQL_Local = 8
	}

	[DataContract]
	public enum DatabaseStatus
	{
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		DatabaseOnline = 1,
		[EnumMember]
		DatabaseOffline = 2,
		[EnumMember]
		DatabaseNotExists = 3,
		[EnumMember]
		ServiceNotRunning = 4,
		[EnumMember]
		ServiceNotAvailable = 5,
		[EnumMember]
		BadConnectionString = 6,
		[EnumMember]
		ErrorLoggingIn = 7,
		[EnumMember]
		IncompatibleVersion = 8,
		[EnumMember]
		CorruptDatabase = 9,
		// Names the server and other parts use.
		Connected = 10,
		/// <summary>
		/// Like Connected above, the members from here down are outside the data contract.
		/// </summary>
		Disconnected = 11,
		Exist = 12,
		Initial = 13,
		Critical = 14,
		Good = 15,
		Bad = 16,
	}

	public enum DatabaseVersionStatus
	{
		DatabaseVersionOK = 0,
		DatabaseVerisonOlder = 1,
		DatabaseVersionNewer = 2,
		CannotRetriveDatabaseVersion = 3,
		DatabaseVersionNotDefined = 4,
	}
}
