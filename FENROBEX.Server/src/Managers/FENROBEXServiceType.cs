/*
 * Values are implicit and count from ServiceContainer as zero in declaration order. Inserting or
 * moving a member shifts every later number; for example, TaskManager is currently 7.
 */
namespace FENROBEX.Server.Managers
{
    /// <summary>
    /// Enumeration types for identifying FENROBEXService' derived classes.
    /// </summary>
    public enum FENROBEXServiceType
    {
        //Components Manager
        ServiceContainer,
        ComponentsManager,
        RequestManager,
        FileFetcherManager,
        FileProcessManager,
        DataBaseManager,
        TagManager,

        TaskManager,
        EventDetectionManager,
        FENROBEXComplianceManager,
        ConfigurationManager,
        FENROBEXRequestResponseAdapterManager,
        EventManager,
        PushEventManager,
        AddOnManager,
        DataManager,
        DataComposerManager,
        DataFetcherManager,
        TestManager,
        SecurityManager,
        LicenseManager,
        PushDataManager,
        FENROBEXHistoryCalcManager,
        InstantDataManager,
        /// <summary>
        /// The last member, with value 24; adding new types after it keeps the existing numbers
        /// unchanged.
        /// </summary>
        NotificationManager
    }
}
