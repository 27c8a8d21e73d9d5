/*
 * Holds how often each measurement parameter group is synchronized, together with a maximum gap in
 * seconds and a config file name. A caller either passes the file name and gap to the second
 * constructor, which starts with an empty group map to be filled later, or calls InitDefaultValues
 * to load the built-in table. The properties have private setters, so code outside the class can
 * change them only through the constructors and InitDefaultValues.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Belnorel.Gateway
{
    public class MsrPrmSyncIntervalDefinition
    {
        public string ConfigFileName { get; private set; }
        public double MaxIntervalBetweenISNInSec { get; private set; }
        public Dictionary<Group, SyncInterval> MsrPrmGroupToSyncIntervalMap { get; private set; }

        /// <summary>
        /// Leaves ConfigFileName and MsrPrmGroupToSyncIntervalMap null and the gap at 0 until
        /// InitDefaultValues runs.
        /// </summary>
        public MsrPrmSyncIntervalDefinition()
        {
        }

        public MsrPrmSyncIntervalDefinition(string configFileName, double maxIntervalBetweenISNInSec)
        {
            this.ConfigFileName = configFileName;
            this.MaxIntervalBetweenISNInSec = maxIntervalBetweenISNInSec;
            // The map starts empty, and no defaults are loaded here.
            this.MsrPrmGroupToSyncIntervalMap = new Dictionary<Group, SyncInterval>();
        }

        /// <summary>
        /// this function used to init the default values.
        /// </summary>
        public void InitDefaultValues()
        {
            // seconds.
            this.MaxIntervalBetweenISNInSec = 10;

            // A new dictionary replaces any earlier map, so calling this twice does not hit
            // Dictionary.Add's duplicate-key exception; ConfigFileName keeps whatever value it
            // had.
            this.MsrPrmGroupToSyncIntervalMap = new Dictionary<Group, SyncInterval>();

            this.MsrPrmGroupToSyncIntervalMap.Add(Group.RMS, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.THD, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.THDODD, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.THDEVEN, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.HRMS, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.IHRMS, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.IHRMSPER, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.HRMSPER, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.FREQ, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.PST, new SyncInterval(IntervalSynchronized.IS200MS));
            // PLT is the only group given BUF_10cycles; every other group in this table except
            // WAVE uses IS200MS.
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.PLT, new SyncInterval(IntervalSynchronized.BUF_10cycles));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.ACTPWR, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.REAPWR, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.APPPWR, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.PF, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.REAPWRH, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.UNBAL, new SyncInterval(IntervalSynchronized.IS200MS));
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.PWRHRMSANG, new SyncInterval(IntervalSynchronized.IS200MS));
            // WAVE is set from a numeric interval rather than an IntervalSynchronized value, so it
            // goes through a different SyncInterval constructor.
            this.MsrPrmGroupToSyncIntervalMap.Add(Group.WAVE, new SyncInterval(9.765625e-05));
        }
    }
}
