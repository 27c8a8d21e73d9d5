/*
 * Defines inclusive numeric ranges for event codes and sorts a code into its group by testing the
 * ranges in turn. The four G4K ranges cover 0 to 450 without gaps. The node, site, general, job
 * and console ranges each take one block of a million, starting at 1000000.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    public static class EventCodeGlobal
    {
        #region G4k events
        /// <summary>
        /// Both limits of each range are inclusive, so 200 is a system event and 201 is user
        /// defined.
        /// </summary>
        public const int G4K_SYSTEM_EVENTS_LOWER_LIMIT = 0; 
        public const int G4K_SYSTEM_EVENTS_UPPER_LIMIT = 200; 
        public const int G4K_USER_DEFINED_EVENTS_LOWER_LIMIT = 201; 
        public const int G4K_USER_DEFINED_EVENTS_UPPER_LIMIT = 232; 
        public const int G4K_PQ_EVENTS_LOWER_LIMIT = 233; 
        public const int G4K_PQ_EVENTS_UPPER_LIMIT = 299;
        public const int G4K_GENERAL_EVENTS_LOWER_LIMIT = 300; 
        public const int G4K_GENERAL_EVENTS_UPPER_LIMIT = 450; 
        #endregion

        // Events raised only by a node 
        #region Node System events
        public const int FENROBEX_NODE_SYSTEM_EVENTS_LOWER_LIMIT = 1000000; 
        public const int FENROBEX_NODE_SYSTEM_EVENTS_UPPER_LIMIT = 1999999; 
        #endregion

        // Events raised only by a site
        #region Site System events
        public const int FENROBEX_SITE_SYSTEM_EVENTS_LOWER_LIMIT = 2000000; 
        public const int FENROBEX_SITE_SYSTEM_EVENTS_UPPER_LIMIT = 2999999; 
        #endregion

        #region General events
        public const int FENROBEX_GENERAL_EVENTS_LOWER_LIMIT = 3000000; 
        public const int FENROBEX_GENERAL_EVENTS_UPPER_LIMIT = 3999999; 
        #endregion

        #region Job events
        public const int FENROBEX_JOBS_EVENTS_LOWER_LIMIT = 4000000; 
        public const int FENROBEX_JOBS_EVENTS_UPPER_LIMIT = 4999999; 
        #endregion

        #region Console events
        public const int FENROBEX_CONSOLE_EVENTS_LOWER_LIMIT = 5000000; 
        public const int FENROBEX_CONSOLE_EVENTS_UPPER_LIMIT = 5999999; 
        #endregion

        /// <summary>
        /// Casts the code to int and returns the group whose range holds it. The ranges do not
        /// overlap, so the order of the tests does not change the result. Example: 250 falls in 233
        /// to 299 and returns G4KPowerQuality. Codes from 451 to 999999, negative codes and codes
        /// above 5999999 have no group and raise NotImplementedException.
        /// </summary>
        public static EventGroup GetEventGroupFromCode(EventCode code)
        {
            if ((int)code >= G4K_SYSTEM_EVENTS_LOWER_LIMIT &&
                (int)code <= G4K_SYSTEM_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KSystem; 
            }
            else if ((int)code >= G4K_USER_DEFINED_EVENTS_LOWER_LIMIT &&
                (int)code <= G4K_USER_DEFINED_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KUserDefined; 
            }
            else if ((int)code >= G4K_PQ_EVENTS_LOWER_LIMIT &&
                (int)code <= G4K_PQ_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KPowerQuality; 
            }
            else if ((int)code >= G4K_GENERAL_EVENTS_LOWER_LIMIT &&
                (int)code <= G4K_GENERAL_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.G4KGeneral; 
            }
            else if ((int)code >= FENROBEX_NODE_SYSTEM_EVENTS_LOWER_LIMIT &&
                (int)code <= FENROBEX_NODE_SYSTEM_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXNodeSystem; 
            }
            else if ((int)code >= FENROBEX_SITE_SYSTEM_EVENTS_LOWER_LIMIT &&
                (int)code <= FENROBEX_SITE_SYSTEM_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXSiteSystem; 
            }
            else if ((int)code >= FENROBEX_GENERAL_EVENTS_LOWER_LIMIT &&
                (int)code <= FENROBEX_GENERAL_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXGeneral; 
            }
            else if ((int)code >= FENROBEX_JOBS_EVENTS_LOWER_LIMIT &&
                (int)code <= FENROBEX_JOBS_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXJob; 
            }
            else if ((int)code >= FENROBEX_CONSOLE_EVENTS_LOWER_LIMIT &&
                (int)code <= FENROBEX_CONSOLE_EVENTS_UPPER_LIMIT)
            {
                return EventGroup.FENROBEXConsole; 
            }
            else
            {
                throw new System.NotImplementedException("Event " + code.ToString() + " does not have a group"); 
            }
        }
    }
}
