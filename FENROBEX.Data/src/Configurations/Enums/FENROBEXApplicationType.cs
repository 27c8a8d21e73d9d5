/*
 * Lists application kinds as an int-backed enum whose values are implicit ordinals counting from
 * zero, so inserting, removing or reordering members shifts every later stored value.
 */
namespace FENROBEX.Data.Configurations.Enums
{
    public enum FENROBEXApplicationType : int
    {
        /// <summary>
        /// Scada = 0 and Push = 1 by ordinal.
        /// </summary>
        Scada,  
        Push,
        LocalMonitoring,
        Pusher,
        StandaloneTrends,
        FENROBEX,
        PQZMob,
        Marketing,
        DataEditor,
        Investigation,
        Remote,
        // Names the server and other parts use.
        FENROBEXOut,
        Client,
        LogSys,
        Server,
        Collector,
        PushServer,
        QscadaServer,
        REMOTE_SERVER,
        Professional,
        SETUP,
        AnalyticsModule,
        Tracking,
        QualityAnalyzer,
        LocalAnalysis,
        G5,
        GMax,
        FENROBEXOnline,
        Dashboard,
        Administrator,
        User,
        ServerStore,
        /// <summary>
        /// Last member; appending new members after it leaves all existing ordinals unchanged.
        /// </summary>
        ProductionSoftware
    }
}
