/*
 * Describes a request for objects of one ObjectType, selected by a filter type and a filter
 * configuration. It also names the extra configuration parameters to return for each matching
 * object. The constructor replaces a null filter or null list with an empty one, so the getters
 * and Equals never see null. Equality adds these four fields to the base comparison, and the hash
 * stays index-only.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;



namespace FENROBEX.Data.RecordsContainer.Records
{
    public class ObjectsRequestRecord : FENROBEXRecordBase
    {
        private ObjectType _objectType;
        private ObjectFilterType _filterType;
        private ConfigurationParameterAndValueContainer _objectsFilterConfiguration;
        private List<ConfigurationParameterBase> _requestedConfigurationsForFilteredObjects;

        /// <summary>
        /// The parameter list is copied into a new list, so later changes to the caller's list
        /// don't reach the record. The filter container, by contrast, is kept by reference.
        /// </summary>
        public ObjectsRequestRecord(Guid? objectID,ObjectType objectType, ObjectFilterType filterType, ConfigurationParameterAndValueContainer objectsFilterConfiguration = null, List<ConfigurationParameterBase> objectsAditionalConfiguration = null) : base(objectID,RecordType.ObjectsRequest)
        {
            _objectType = objectType;
            _filterType = filterType;
            if (objectsFilterConfiguration == null) {
                _objectsFilterConfiguration = new ConfigurationParameterAndValueContainer ();
 
            } else {
                _objectsFilterConfiguration = objectsFilterConfiguration;
            }
            if (objectsAditionalConfiguration == null) {
                _requestedConfigurationsForFilteredObjects = new List<ConfigurationParameterBase> ();
            } else {
                _requestedConfigurationsForFilteredObjects = new List<ConfigurationParameterBase> (objectsAditionalConfiguration);
            }
        }

        public ObjectType ObjectsType
        {
            get { return _objectType;}
        }

        public ObjectFilterType FilterType
        {
            get { return _filterType;}
        }
        public ConfigurationParameterAndValueContainer ObjectsFilterConfiguration
        {
            get { return _objectsFilterConfiguration;}
        }

        public List<ConfigurationParameterBase> RequestedConfigurationsForFilteredObjects {
            get {return _requestedConfigurationsForFilteredObjects;}
        }


        public override bool Equals (object obj)
        {
            ObjectsRequestRecord objectsRequestRecord = obj as ObjectsRequestRecord;
            if (objectsRequestRecord == null) {

                return false;

            }

          
            if (!_objectType.Equals(objectsRequestRecord.ObjectsType)) {
                return false;

            }
                

            if (!_filterType.Equals(objectsRequestRecord.FilterType)) {
                return false;
            }

    

            if (!_objectsFilterConfiguration.Equals(objectsRequestRecord.ObjectsFilterConfiguration))
                return false;


            // Matching counts plus containment make the comparison order-insensitive: [A, B]
            // equals [B, A]. Containment uses ConfigurationParameterBase equality.
            if (_requestedConfigurationsForFilteredObjects.Count != objectsRequestRecord.RequestedConfigurationsForFilteredObjects.Count) {
                return false;
            }

            foreach (var parameter in objectsRequestRecord.RequestedConfigurationsForFilteredObjects) {
                if (!_requestedConfigurationsForFilteredObjects.Contains (parameter)) {
                    return false;
                }

            }


            // Finally compares index, record type, object ID and session ID.
            return base.Equals (objectsRequestRecord);

        }

        /// <summary>
        /// Kept equal to the base hash, so records that are equal here also hash alike.
        /// </summary>
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }

    }
}
