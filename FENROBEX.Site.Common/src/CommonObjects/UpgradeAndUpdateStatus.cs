namespace FENROBEX.Site.Common.CommonObjects
{
    public enum UpgradeAndUpdateStatus
    {
        /// <summary>
        /// Success is 0, so an unset or default status reads as Success.
        /// </summary>
        Success = 0,
        Fail = 1,
        NotNeeded = 2,
        FailToConnect = 3,
        Skipped = 4,
        // Names the server and other parts use.
        NotActivated = 5,
        Build = 6,
        NotSuccessfull = 7
    }
}
