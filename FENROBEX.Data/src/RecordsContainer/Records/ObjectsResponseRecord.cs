/*
 * Answers an objects request. For an ObjectType and filter, it maps each matched object's Guid to
 * its configuration container and carries a PQZStatus. The constructor without a map starts an
 * empty one. The two constructors without a status leave _Status at the enum's default value.
 * Equals compares type, filter and status, then the map key by key, and finally the base fields.
 */
using System;
using FENROBEX.Data.Configurations;
using System.Collections.Generic;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class ObjectsResponseRecord : FENROBEXRecordBase
    {
        private ObjectType _ObjectType;
        private ObjectFilterType _FilterType;
        private Dictionary<Guid,ConfigurationParameterAndValueContainer> _objectsAndConfigurations;
        private PQZStatus _Status;

        public ObjectsResponseRecord(Guid? objectID,ObjectType objectType ,ObjectFilterType  filterType, Dictionary<Guid,ConfigurationParameterAndValueContainer> componentsAndConfigurations):base(objectID,RecordType.ObjectsResponse)
        {
            _ObjectType = objectType;
            _FilterType = filterType;
            // The dictionary is kept by reference, not copied, so the caller's later changes show
            // through ObjectsAndConfigurations.
            _objectsAndConfigurations = componentsAndConfigurations;
        }

        public ObjectsResponseRecord(Guid? objectID,ObjectType objectType ,ObjectFilterType  filterType, Dictionary<Guid,ConfigurationParameterAndValueContainer> componentsAndConfigurations,PQZStatus responseResult):base(objectID,RecordType.ObjectsResponse)
        {
            _ObjectType = objectType;
            _FilterType = filterType;
            _Status = responseResult;
            _objectsAndConfigurations = componentsAndConfigurations;
        }

        public ObjectsResponseRecord(Guid? objectID,ObjectType objectType ,ObjectFilterType  filterType):base(objectID,RecordType.ObjectsResponse)
        {
            _ObjectType = objectType;
            _FilterType = filterType;
            _objectsAndConfigurations = new Dictionary<Guid,ConfigurationParameterAndValueContainer>();
        }
      
        public ObjectType ObjectsType
        {
            get { return _ObjectType;}
        }
        public ObjectFilterType FilterType
        {
            get { return _FilterType;}
        }

        /// <summary>
        /// This status is a field of its own here rather than the one in FENROBEXStatusRecordeBase,
        /// which this class doesn't derive from.
        /// </summary>
        public PQZStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }
        public Dictionary<Guid,ConfigurationParameterAndValueContainer> ObjectsAndConfigurations
        {
            get { return _objectsAndConfigurations; }
            set { _objectsAndConfigurations = value; }
        } 


        public override bool Equals (object obj)
        {
            ObjectsResponseRecord objectRequestRecord = obj as ObjectsResponseRecord;
            if (objectRequestRecord == null) {

                return false;

            }
 
            if (!_ObjectType.Equals(objectRequestRecord.ObjectsType)) {
                return false;

            }
                

            if (!_FilterType.Equals(objectRequestRecord.FilterType)) {
                return false;
            }


            if (!_Status.Equals(objectRequestRecord.Status))
                return false;


            // With equal counts and every key of the other map found here, the two maps have the
            // same key set. For example, {a:X, b:Y} equals {b:Y, a:X}, while {a:X} differs from
            // {a:Z} in the per-key check below.
            if (_objectsAndConfigurations.Count != objectRequestRecord.ObjectsAndConfigurations.Count)
                return false;

            foreach (Guid id in objectRequestRecord.ObjectsAndConfigurations.Keys)
            {
                if (!ObjectsAndConfigurations.ContainsKey(id))
                {
                    return false;
                }
                if (!ObjectsAndConfigurations[id].Equals(objectRequestRecord.ObjectsAndConfigurations[id]))
                    return false;

            }

            return base.Equals (objectRequestRecord);

        }

        /// <summary>
        /// Index-only hash, matching the base.
        /// </summary>
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }

    }
}
