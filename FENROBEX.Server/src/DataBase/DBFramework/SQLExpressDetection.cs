using System.ServiceProcess;
using System.Management;

namespace FENROBEX.Server.DataBase.DBFramework
{
    /// <summary>
    /// Detects the FENROBEX SQL Server instance through WMI or the Windows service list.
    /// </summary>
    public static class SQLExpressDetection
    {

        private const string EDITION = "Express Edition";
        private const string INSTANCE = "FENROBEX";
        private const string SQL_PREFIX = "MSSQL$";
        private const string FENROBEX_INSTANCE = "FENROBEX";
        /// <summary>
        /// Minimum service pack level; SPLEVEL must be at least 1.
        /// </summary>
        private const int SP_LEVEL = 1;

        /// <summary>
        /// True only when both the SKUNAME row says Express Edition and the SPLEVEL row is at least
        /// 1; a missing row counts as false.
        /// </summary>
        public static bool IsExpressInstalled()
        {
            bool isExpress = false;
            bool isSp1 = false;

            try
            {
                //Perform the WMI query to help detect SQL Express installation
                ManagementObjectSearcher wmiSearcher = new ManagementObjectSearcher(
                    "\\root\\Microsoft\\SqlServer\\ComputerManagement10",
                    "select * from SqlServiceAdvancedProperty where SQLServiceType = 1 and ServiceName = 'FENROBEX' and (PropertyName = 'SKUNAME' or PropertyName = 'SPLEVEL')");

                // if we didn't find an existing instance of sql server instance
                if (wmiSearcher.Get().Count == 0)
                    return false;

                // Get() is called a second time, which runs the WMI query again.
                foreach (ManagementObject mItem in wmiSearcher.Get())
                {
                    //Get the instance information from the results returned by the WMI query
                    if (mItem["ServiceName"].ToString().Equals(INSTANCE))
                    {
                        switch (mItem["PropertyName"].ToString())
                        {
                            case "SKUNAME":
                                isExpress = mItem["PropertyStrValue"].ToString().Contains(EDITION);
                                break;
                            case "SPLEVEL":
                                // int.Parse throws FormatException, which the ManagementException
                                // catch does not handle.
                                isSp1 = int.Parse(mItem["PropertyNumValue"].ToString()) >= SP_LEVEL;
                                break;
                            default:
                                break;
                        }

                    }
                }

                //Express was detected
                if (isExpress && (isSp1))
                    return true;
                else
                    return false;
            }
            //Any WMI issue will cause us to install SQL Server
            catch (ManagementException ex)
            {
                System.Console.WriteLine("Error: " + ex.ErrorCode.ToString() + ", " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// This method returns true if SQL Express instance is already installed.
        /// </summary>
        /// <returns>True if the SQL Express instance already exist. False otherwise.</returns>
        public static bool IsFENROBEXInstanceInstalled()
        {
            //For any case FENROBEX SQL instance exits as a service
            foreach (var service in ServiceController.GetServices())
            {
                // StartsWith("MSSQL$") already implies the first test. Example: "MSSQL$FENROBEX" gives
                // the suffix "FENROBEX" after the '$'; the comparison is case-sensitive.
                if (service.ServiceName.StartsWith("MSSQL") && service.ServiceName.StartsWith(SQL_PREFIX))
                {
                    int index = service.ServiceName.IndexOf('$');
                    if (service.ServiceName.Substring(index + 1) == FENROBEX_INSTANCE)
                        return true;
                }
            }
            return false;
        }
    }
}
