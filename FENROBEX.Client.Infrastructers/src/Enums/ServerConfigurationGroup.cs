/*
 * Groups of server configuration settings, many paired with a resource key and English title. Keys
 * come from both the Setup_ and System_ groups. Members number implicitly from General (0) to
 * BillingConfiguration at the end, so reordering renumbers every later entry.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ServerConfigurationGroup
    {
        [LocalizedDescription("Setup_ServerConfigurations_GeneralTitle", "General")]
        General,
        [LocalizedDescription("Setup_ServerConfigurations_ServerTagsTitle", "Tags")]
        Tags,
        [LocalizedDescription("System_LoggedUsers_Title", "Logged on users")]
        LoggedUsers,
        [LocalizedDescription("Setup_ServerConfigurations_AddonsTitle", "AddOns")]
        AddOns,
        [LocalizedDescription("System_Title_EmailConfiguration", "E-mail configurations")]
        Email,
        [LocalizedDescription("System_Title_SMSConfiguration", "SMS configurations")]
        SMS,
        [LocalizedDescription("Setup_Title_EventsMenagementView", "Events")]
        SupportedEvents,
        [LocalizedDescription("System_EventLog_Name", "Log")]
        Log,
        [LocalizedDescription("System_ImageMap_Title", "Line diagram")]
        LineDiagram,
        [LocalizedDescription("System_MapProviders_Title", "Map providers")]
        MapProviders,
        [LocalizedDescription("System_Billing_Title", "Billings")]
        Billings,         
        /// <summary>
        /// These four members, ElectricDiagram (11) through HttpComunicationSettings (14), have no
        /// description attribute, unlike the members around them.
        /// </summary>
        ElectricDiagram,
        SecondaryServers,
        License,
        HttpComunicationSettings,
        /// <summary>
        /// Numbering continues through the unattributed members, so UserCredentials is 15 and
        /// Solutions is 16.
        /// </summary>
        [LocalizedDescription("System_UserCredentials", "User credentials")]
        UserCredentials,
        [LocalizedDescription("System_SolutionConfigurations", "Solutions")]
        Solutions,
        // Names the server and other parts use.
        Channel,
        /// <summary>
        /// From Channel (17) onward no member has a description attribute.
        /// </summary>
        Communication,
        Storage,
        Exception,
        RetentionPolicy,
        Security,
        DataManipulationTask,
        Reports,
        InterruptionsGathering,
        InterruptionsAnalysis,
        Alarms,
        MailServerSettings,
        ServerMapProviders,
        ServerCommunication,
        ServiceShared,
        Sound,
        GridAlert,
        MonitorAlert,
        RemoteLog,
        REMOTE_CONNECTION,
        SmsConfiguration,
        EmailConfiguration,
        URLS,
        DataSource,
        MeterTags,
        Logged_In_Users,
        AddonManagement,
        SoftwareAlarms,
        EventsHappened,
        BillingConfiguration
    }
}
