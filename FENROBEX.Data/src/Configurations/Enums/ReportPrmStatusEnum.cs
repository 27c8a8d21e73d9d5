using FENROBEX.Translator.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// OK and Enabled are the only members without the NotEnabled or UnknownState prefix.
    /// </summary>
    public enum ReportPrmStatusEnum : byte 
    {
      
        /// <summary>
        /// OK if list is not Null or Empty
        /// </summary>
        OK = 0,

         Enabled = 1,

         UserDisabledReports = 2,

         /// <summary>
         /// Values are explicit from 0 to 9 and backed by byte, so stored statuses survive
         /// reordering.
         /// </summary>
         NotEnabledRCBAreTaken =3,

         /// <summary>
        /// dataset for PRM is not exist on server --> server will create it  and enable RCBa
        /// </summary>
         NotEnabledRCBAreTakenOrDSForPrmNotExist= 4,

          /// <summary>
        /// Problem To create Dynamic DataSet to support - maybe too many DynDS types are already exist
        /// </summary>
         NotEnabledProblemCreateDynamicDS = 5,

          /// <summary>
        /// General error
        /// </summary>
         NotEnabledDueToGeneralError = 6,

          /// <summary>
        /// Client disconnected return all reports to false
        /// </summary>
         NotEnabledDueToDisconnection = 7,

         /// <summary>
        /// Some servers does not support BitString which is typically report activation RCB we need alternative way to decide if te RCBa already enabled (BR95531)
        /// </summary>
         NotEnabledThereIsNoRCB = 8,

        /// <summary>
        /// client disconnected - unknown state
        /// </summary>
         UnknownStateDueToDisconnection = 9

    }
}
