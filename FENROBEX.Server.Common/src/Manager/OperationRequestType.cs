/*
 * Names manager commands for the data contract; the first three carry EnumMember, and the unmarked
 * ones follow as values 3 to 5.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Manager
{
    [DataContract]
    public enum OperationRequestType
    {
        #region Commands
        [EnumMember]
        Delete_ManagerConfigurationFile,
        [EnumMember]
        RestartServer,
        [EnumMember]
        FixIncorrectSecurityServerURL,
        // Names the server and other parts use.
        KeepAliveCheck,
        Asynchronous,
        CheckConfiguration
        #endregion Commands
    }
}
