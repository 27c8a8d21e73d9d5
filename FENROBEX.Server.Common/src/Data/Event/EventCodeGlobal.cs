using System;

namespace FENROBEX.Server.Common.Data.Event
{
    /// <summary>
    /// Designates the range of event codes that are available to each schema type.
    /// </summary>
    public static class EventCodeGlobal
    {
        /// <summary>
        /// Lower limit of system events on Item Editor
        /// </summary>
        public const int G4K_SYSTEM_EVENTS_LOWER_LIMIT = 0;

        /// <summary>
        /// Upper limit of system events on Item Editor
        /// </summary>
        public const int G4K_SYSTEM_EVENTS_UPPER_LIMIT = 200;

        /// <summary>
        /// Lower limit of user defined events on Item Editor
        /// </summary>
        public const int G4K_USER_DEFINED_EVENTS_LOWER_LIMIT = 201;

        /// <summary>
        /// Upper limit of user defined events on Item Editor
        /// </summary>
        public const int G4K_USER_DEFINED_EVENTS_UPPER_LIMIT = 232;

        /// <summary>
        /// Lower limit of Power Quality events on Item Editor
        /// </summary>
        public const int G4K_PQ_EVENTS_LOWER_LIMIT = 233;

        /// <summary>
        /// Upper limit of Power Quality events on Item Editor
        /// </summary>
        public const int G4K_PQ_EVENTS_UPPER_LIMIT = 299;

        /// <summary>
        /// Lower limit of general events on Item Editor
        /// </summary>
        public const int G4K_GENERAL_EVENTS_LOWER_LIMIT = 300;

        /// <summary>
        /// Upper limit of general events on Item Editor
        /// </summary>
        public const int G4K_GENERAL_EVENTS_UPPER_LIMIT = 450;

        /// <summary>
        /// Lower limit of system events defined by the Enterprise FENROBEX node
        /// </summary>
        public const int FENROBEX_NODE_SYSTEM_EVENTS_LOWER_LIMIT = 1000000;

        /// <summary>
        /// Upper limit of system events defined by the Enterprise FENROBEX node
        /// </summary>
        public const int FENROBEX_NODE_SYSTEM_EVENTS_UPPER_LIMIT = 1999999;

        /// <summary>
        /// Lower limit of system events defined by the Enterprise FENROBEX site
        /// </summary>
        public const int FENROBEX_SITE_SYSTEM_EVENTS_LOWER_LIMIT = 2000000;

        /// <summary>
        /// Upper limit of system events defined by the Enterprise FENROBEX site
        /// </summary>
        public const int FENROBEX_SITE_SYSTEM_EVENTS_UPPER_LIMIT = 2999999;

        /// <summary>
        /// Lower limit of general events trigerred by the Enterprise FENROBEX 
        /// </summary>
        public const int FENROBEX_GENERAL_EVENTS_LOWER_LIMIT = 3000000;

        /// <summary>
        /// Upper limit of general events trigerred by the Enterprise FENROBEX 
        /// </summary>
        public const int FENROBEX_GENERAL_EVENTS_UPPER_LIMIT = 3999999;

        /// <summary>
        /// Lower limit of job events trigerred by the Enterprise FENROBEX 
        /// </summary>
        public const int FENROBEX_JOBS_EVENTS_LOWER_LIMIT = 4000000;

        /// <summary>
        /// Upper limit of job events trigerred by the Enterprise FENROBEX 
        /// </summary>
        public const int FENROBEX_JOBS_EVENTS_UPPER_LIMIT = 4999999;

        /// <summary>
        /// Gets the EventGroup based on the event code
        /// </summary>
        public static EventGroup GetEventGroupFromCode(EventCode code)
        {
            // The ranges are tested in rising order and do not overlap. For example, code 250
            // falls between 233 and 299, so it is PowerQuality. Codes between 451 and 999999 match
            // no range and throw.
            if (code >= (EventCode)G4K_SYSTEM_EVENTS_LOWER_LIMIT && code <= (EventCode)G4K_SYSTEM_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KSystem;
            }
            else if (code >= (EventCode)G4K_USER_DEFINED_EVENTS_LOWER_LIMIT && code <= (EventCode)G4K_USER_DEFINED_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KUserDefined;
            }
            else if (code >= (EventCode)G4K_PQ_EVENTS_LOWER_LIMIT && code <= (EventCode)G4K_PQ_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KPowerQuality;
            }
            else if (code >= (EventCode)G4K_GENERAL_EVENTS_LOWER_LIMIT && code <= (EventCode)G4K_GENERAL_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KGeneral;
            }
            else if (code >= (EventCode)FENROBEX_NODE_SYSTEM_EVENTS_LOWER_LIMIT && code <= (EventCode)FENROBEX_NODE_SYSTEM_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXNodeSystem;
            }
            else if (code >= (EventCode)FENROBEX_SITE_SYSTEM_EVENTS_LOWER_LIMIT && code <= (EventCode)FENROBEX_SITE_SYSTEM_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXSiteSystem;
            }
            else if (code >= (EventCode)FENROBEX_GENERAL_EVENTS_LOWER_LIMIT && code <= (EventCode)FENROBEX_GENERAL_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXGeneral;
            }
            else if (code >= (EventCode)FENROBEX_JOBS_EVENTS_LOWER_LIMIT && code <= (EventCode)FENROBEX_JOBS_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXJob;
            }
            else
            {
                // Any code outside every range throws instead of returning a default group.
                throw new NotImplementedException("Event " + code + " does not have a group");
            }
        }
    }
 }
