/*
 * Indexes event definitions twice, by numeric code and by string code, so either form finds the
 * same definition object. Both dictionaries are filled only through Add, which the array
 * constructor calls for each element in order.
 */
using System.Collections.Generic;


namespace FENROBEX.Common.Data.Event
{
    /// <summary>Used to define a pack of EventDefinition</summary>
    public class EventDefinitionPack
    {

        #region Properties

        private Dictionary<EventCode, EventDefinition> _EventHashByCode;
        private Dictionary<string, EventDefinition> _EventHashByString;

        #endregion //Properties

        #region Constructors
        
        public EventDefinitionPack()
        {
            _EventHashByCode = new Dictionary<EventCode, EventDefinition>();
            _EventHashByString = new Dictionary<string, EventDefinition>();
        }

        public EventDefinitionPack(EventDefinition[] EventDefs)
        {
            _EventHashByCode = new Dictionary<EventCode, EventDefinition>();
            _EventHashByString = new Dictionary<string, EventDefinition>();
            

            for (int i = 0; i < EventDefs.Length; i++)
            {
                Add(EventDefs[i]);
            }
        }

        #endregion //Constructors
        
        #region Methods

        /// Summary:
        ///     Insert record in to allow handling of events...
        public void Add(EventDefinition NewDef)
        {

            // Null definitions are silently skipped.
            if (NewDef == null)
                return;

            // First definition for a code wins: adding A then B, both with code 5, keeps A. Each
            // dictionary is checked separately, so B can still be indexed by a new string code.
            if (!_EventHashByCode.ContainsKey(NewDef.Code))
            {
                _EventHashByCode.Add(NewDef.Code, NewDef);
            }

            // A null string code is not indexed, because a Dictionary key cannot be null.
            if (NewDef.StringCode != null && !_EventHashByString.ContainsKey(NewDef.StringCode))
            {
                _EventHashByString.Add(NewDef.StringCode, NewDef);
            }
        }
        #endregion


        #region Indexers
        /// <summary>
        /// Throws KeyNotFoundException for an unknown code rather than returning null.
        /// </summary>
        public EventDefinition this[EventCode Code] {
            get {
                return _EventHashByCode[Code];
            }
        }


        public EventDefinition this[string Code]
        {
            get
            {
                return _EventHashByString[Code];
            }
        }

        #endregion //Indexers
    }
}
