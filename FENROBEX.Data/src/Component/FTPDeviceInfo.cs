using FENROBEX.Data.Component.Enum;

namespace FENROBEX.Data.Component
{
    /// <summary>
    /// The data format information, sended from the device to the component.
    /// </summary>
    public class FTPDeviceInfo
    {
        /// <summary>
        /// Gets the FTP username.
        /// </summary>
        public string FTPUserName { get; private set; }
        /// <summary>
        /// Gets the FTP password.
        /// </summary>
        public string FTPPassword { get; private set; }
        /// <summary>
        /// Gets the data source directory.
        /// </summary>
        public string DataSourceDirectory { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="FTPDeviceInfo"/> class.
        /// </summary>
        /// <param name="ftpUserName">Name of the FTP user.</param>
        /// <param name="ftpPassword">The FTP password.</param>
        /// <param name="dataSourceDirectory">The data source directory.</param>
        public FTPDeviceInfo(string ftpUserName, string ftpPassword, string dataSourceDirectory)
        {
            // Values are stored as given, with no null checks.
            this.FTPUserName = ftpUserName;
            this.FTPPassword = ftpPassword;
            this.DataSourceDirectory = dataSourceDirectory;
        }

        /// <summary>
        /// Gets the default FTP device information by unit type.
        /// </summary>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns>FTPDeviceInfo.</returns>
        public static FTPDeviceInfo GetDefaultFTPDeviceInfoByUnitType(ComponentUnitTypeEnum unitType)
        {
            FTPDeviceInfo deviceInfo = null;
            switch (unitType)
            {
                // These unit types share one account and directory.
                case ComponentUnitTypeEnum.G5:
                case ComponentUnitTypeEnum.G4N:
                    deviceInfo = new FTPDeviceInfo("user0", "<DEVICE_FTP_PASSWORD>", "/PQZ/PQZDA_");
                    break;
                case ComponentUnitTypeEnum.Pure_3_Phase:
                case ComponentUnitTypeEnum.Pure_Single_Phase:
                case ComponentUnitTypeEnum.Pure_Single_Phase_Only_Voltage:
                    deviceInfo = new FTPDeviceInfo("user0", "<DEVICE_FTP_PASSWORD>", "/PQZ/PQZDA_");
                    break;
                default:
                    // Relies on the enum's numeric value: any type not listed above that has a
                    // value of 0 or 1 gets this account.
                    if ((byte)unitType <= 1)
                    {
                        deviceInfo = new FTPDeviceInfo("ftpuser", "<UMB_FTP_PASSWORD>", "/CF_UPMB/PQZIPDATA_");
                    }
                    else
                    {
                        // Remaining types get only a user name, with an empty password and an
                        // empty directory.
                        deviceInfo = new FTPDeviceInfo("ftpuser", string.Empty, string.Empty);
                    }

                    break;
            }

            return deviceInfo;
        }
    }
}
