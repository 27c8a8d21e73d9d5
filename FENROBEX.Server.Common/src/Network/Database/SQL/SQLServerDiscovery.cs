#region SQLServerDiscovery.cs
/*
 * Sub : SQLServer Discovery We meet statement, rule of SQL Server Discovery
        1. To load the local SQL Server instance, find windows service starts with "MSSQL$" or name equal "MSSQLSERVER"
        2. To load the network SQL Server instance, use Microsoft SQL Server Management Studio Class
 * Update : 2010.08.26
 * Description : code for get SQL Server(PQDIF, System DB etc.)
 *                - localhost\SQLServer
 *                - Network servers
 */
#endregion

#region using directives
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Data;
using Microsoft.SqlServer.Management.Smo;
using System.Data.Sql;
#endregion

namespace FENROBEX.Server.Common.Network.Database.SQL
{
    /// <summary>
    /// 네트워크에 연결되어 있는 SQL Server Enterprise를 검색하는 Class
    /// 1. local의 SQL server Instance를 읽어 온다. ServiceController를 임포트하여 detect한다.
    ///     - Windows 서비스를 대상으로 한다.(서비스에 MSSQL$가 시작하는 경우 또는 기본엔진의 경우 MSSQLSERVER)
    /// 2. 연결되어 있는 SQL Server를 찾아온다.(SMO)
    ///     - 네트워크에 연결된 Instance를 대상으로 한다.
    ///     - MS SQL Management Studio Connection Dialog를 참고한다.
    /// </summary>
    public static class SQLServerDiscovery
    {
        /// <summary>
        /// SQL Server   Service의 Prefix 
        /// ex) MSSQL$instanceName
        /// </summary>
        const string SQL_PREFIX = "MSSQL$";
        /// <summary>
        /// SQL Server  의 기본엔진 이름
        /// </summary>
        const string SQL_DEFAULT_ENGINE = "MSSQLSERVER";
        /// <summary>
        /// default 인스턴스 이름
        /// </summary>
        const string FENROBEX_INSTANCE = "FENROBEX";
        /// <summary>
        /// local 자신을 의미
        /// </summary>
        const string LOCALHOST = "localhost";
        /// <summary>
        /// 네트워크에 등록되어 있는 SQL Server 엔진을 읽어서 돌려준다.
        /// 결과는 ServerName에 서버호스트명과 인스턴스명을 리턴한다. ex) 'servername\\instance'
        /// </summary>
        /// <returns> List </returns>
        public static List<DatabaseServerInfo> GetNetworkServers()
        {
            List<DatabaseServerInfo> servers = new List<DatabaseServerInfo>();

            try
            {
                // false asks SMO for network servers as well as local ones. Discovery depends on
                // network browsing and may return an incomplete list.
                DataTable dt = SmoApplication.EnumAvailableSqlServers(false);
                string name;
                DatabaseServerInfo info;
                foreach (DataRow row in dt.Rows)
                {
                    name = row["Server"].ToString();
                    // A default instance has an empty Instance column and is listed by host name
                    // alone.
                    if (row["Instance"] != null && row["Instance"].ToString().Length > 0)
                    {
                        name = name + "\\" + row["Instance"].ToString();
                    }
                    info = new DatabaseServerInfo();
                    info.ServerName = name;
                    servers.Add(info);
                }
            }
            catch
            {
                // Any discovery failure yields an empty list instead of a partial one; callers
                // cannot tell a failure from no servers.
                servers.Clear();
            }
            return servers;
        }

        /// <summary>
        /// local 머신에 있는 SQL Server instance 서비스를 찾아서 목록을 
        /// List로 돌려준다.
        /// 결과는 ServerName에 서버호스트명(local인 경우 localhost)과
        /// 인스턴스명을 리턴한다. ex) localhost\\SQLServer_001
        /// instance는 SQL_PREFIX(MSSQL$)로 시작하거나 MSSQLSERVER인 경우에 해당한다.
        /// </summary>
        /// <returns>List</returns>
        public static List<DatabaseServerInfo> GetLocalServers()
        {
            List<DatabaseServerInfo> servers = new List<DatabaseServerInfo>();
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                DatabaseServerInfo info;
                foreach (ServiceController controller in services)
                {
                    // This cheap prefix filter runs first; only the two exact forms below are
                    // accepted, so other services starting with MSSQL are ignored.
                    if (controller.ServiceName.StartsWith("MSSQL"))
                    {
                        if (controller.ServiceName == SQL_DEFAULT_ENGINE)
                        {
                            info = new DatabaseServerInfo();
                            // The default engine is addressed by host name only, with no instance
                            // suffix.
                            info.ServerName = LOCALHOST;
                            servers.Add(info);
                        }
                        else if (controller.ServiceName.StartsWith(SQL_PREFIX))
                        {
                            int index = controller.ServiceName.IndexOf('$');
                            // Keeps everything after the first '$'. For example, MSSQL$ABC becomes
                            // localhost\ABC.
                            string instance = controller.ServiceName.Substring(index + 1);
                            info = new DatabaseServerInfo();
                            info.ServerName = LOCALHOST + "\\" + instance;
                            servers.Add(info);
                        }
                    }
                }
            }
            catch
            {
                // Any failure while enumerating services returns an empty list.
                servers.Clear();
            }
            return servers;
        }

    }
}
