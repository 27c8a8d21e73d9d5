/*
 * Identifies a feeder by its server URL, component Guid and feeder number, and carries editable
 * display names alongside.
 */
using System;

namespace FENROBEX.Data.EnergyModule
{
    public class FeederIdObject : IEquatable<FeederIdObject>
    {
        public FeederIdObject(string serverURL, Guid compId, uint feederID, string CompName = "", string feederName = "")
        {
            ServerURL = serverURL;
            ComponentID = compId;
            FeederID = feederID;
            ComponentName = CompName;
            FeederName = feederName;
        }
        public string ServerURL { get; }
        public Guid ComponentID { get; }
        public uint FeederID { get; }
        public string ComponentName { get; set; }
        public string FeederName { get; set; }

        /// <summary>
        /// Display names are not compared, so renaming a feeder does not change its identity.
        /// </summary>
        public bool Equals(FeederIdObject other)
        {
            return ServerURL == other.ServerURL && ComponentID == other.ComponentID && FeederID == other.FeederID;
        }
        /// <summary>
        /// Joins the two names, e.g. "Bay 3" and "Line A" give "Bay 3 - Line A"; with the default
        /// empty names the result is " - ".
        /// </summary>
        public string GetFeederName()
        {

            return ComponentName + " - " + FeederName;

        }
    }
}
