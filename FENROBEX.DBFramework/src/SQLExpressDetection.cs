/*
 * Detects a local SQL Server instance named FENROBEX in two independent ways. IsExpressInstalled
 * asks WMI for the FENROBEX service's SKUNAME and SPLEVEL properties and returns true only when
 * the edition contains Express Edition and the level is at least SP_LEVEL.
 * IsFENROBEXInstanceInstalled scans the Windows service list for an MSSQL$ service whose instance
 * part is FENROBEX.
 */
using System;
using System.Data.Common; 
using System.Management;
using System.ServiceProcess;

namespace FENROBEX.DBFramework
{
	public static class SQLExpressDetection
	{
		private const string EDITION = "Express Edition";		
		private const string INSTANCE = "FENROBEX";
		private const string SQL_PREFIX = "MSSQL$";

		private const string FENROBEX_INSTANCE = "FENROBEX";		
		private const int SP_LEVEL = 1;

		/// <summary>
		/// Checks if SQL Express SP1 is installed on the local machine.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [is express installed]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsExpressInstalled()
		{
			bool result = false;
			bool sp1 = false;

			try
			{
				// The WMI namespace and the query name the fixed FENROBEX service, so INSTANCE and
				// FENROBEX_INSTANCE do not affect it.
				ManagementObjectSearcher mos = new ManagementObjectSearcher("\\root\\Microsoft\\SqlServer\\ComputerManagement10",
					"select * from SqlServiceAdvancedProperty where SQLServiceType = 1 and ServiceName = 'FENROBEX' and (PropertyName = 'SKUNAME' or PropertyName = 'SPLEVEL')");

				if (mos.Get().Count == 0)
				{
					return false;
				}

				foreach (ManagementObject MO in mos.Get())
				{
					if (MO["ServiceName"].ToString().Equals("FENROBEX"))
					{
						switch (MO["PropertyName"].ToString())
						{
							case "SKUNAME":
								result = MO["PropertyStrValue"].ToString().Contains(EDITION);
								break;
							case "SPLEVEL":
								sp1 = int.Parse(MO["PropertyNumValue"].ToString()) >= SP_LEVEL;
								break;
						}
					}
				}

				// Both property rows must have been seen; a missing SKUNAME or SPLEVEL row leaves
				// its flag false.
				if (result && sp1)
				{
					return true;
				}
			}
			catch (ManagementException e)
			{
				// WMI errors, such as a missing namespace, are only printed, and the method
				// returns false.
				Console.WriteLine("Error: " + e.ErrorCode + ", " + e.Message);
			}

			return false;
		}

		public static bool IsFENROBEXInstanceInstalled()
		{
			ServiceController[] services = ServiceController.GetServices();

			foreach (ServiceController service in services)
			{
				// For MSSQL$FENROBEX, the text after the first '$' is FENROBEX and matches;
				// MSSQLSERVER lacks the '$' prefix and is skipped.
				if (service.ServiceName.StartsWith("MSSQL") && service.ServiceName.StartsWith(SQL_PREFIX))
				{
					int lastSeperator = service.ServiceName.IndexOf('$');
					string instanceName = service.ServiceName.Substring(lastSeperator + 1);

					if (instanceName == FENROBEX_INSTANCE)
					{
						return true;
					}
				}
			}

			
			return false;
		}
	}
}
