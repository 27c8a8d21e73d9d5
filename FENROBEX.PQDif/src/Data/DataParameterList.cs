using System;
using System.Collections.Generic;
using FENROBEX.PQDif;

namespace FENROBEX.PQDif.Data
{
    /// <summary>
    /// Data parameter list which holds vendor data parameters.
    /// </summary>
    public class DataParameterList : List<DataParameter>
    {
        /// <summary>
        /// The empty default is set here and again in the constructor, so either assignment alone
        /// keeps the name non-null.
        /// </summary>
        string _observationName = string.Empty;
        DateTime _start; 
        DateTime _end;
		/// <summary>
		/// CreateTime is not set by the constructor, so it stays default(DateTime) until a caller
		/// assigns it.
		/// </summary>
		DateTime _createTime;
        TriggerMethod _triggerMethodID;
        DateTime _triggeredTime;
        DisturbanceCategoryID _disturbanceCategoryID;
        List<int> _channelTriggerIndx;

        /// <summary>
        /// Initializes data parameters with default values.
        /// 
        /// - TriggerTime = DateTime.MinValue
        /// 
        /// - TriggerMethodID = TriggerMethod.ID_TRIGGER_METH_NONE
        /// 
        /// - ObservationName = string.Empty
        /// 
        /// - StartTime = DateTime.MaxValue (This value will change accordingly).
        /// 
        /// - EndTime = DateTime.MinValue (This value will change accordingly).
        /// 
        /// - DisturbanceCategory = DisturbanceCategoryID.ID_DISTURB_1159_NONE
        /// </summary>
        public DataParameterList()
        {
            _triggeredTime = DateTime.MinValue;
            _triggerMethodID = TriggerMethod.ID_TRIGGER_METH_NONE;
            _observationName = "";
            // Start begins at MaxValue and end at MinValue so that any real sample time compared
            // with them can narrow the range; until then StartTime is later than EndTime.
            _start = DateTime.MaxValue;
            _end = DateTime.MinValue;
            _disturbanceCategoryID = DisturbanceCategoryID.ID_DISTURB_1159_NONE;
            // Null means no channel is marked as a trigger source; readers must check for null
            // before iterating.
            _channelTriggerIndx = null;
        }

        /// <summary>
        /// Gets or sets end time for waveform,
        /// </summary>
        public DateTime EndTime
        {
            get 
            { 
                return _end; 
            }
            set 
            { 
                _end = value; 
            }
        }

        /// <summary>
        /// Gets or sets name of event container.
        /// </summary>
        public string ObservationName
        {
            get { return _observationName; }
            set { _observationName = value; }
        }
        
        /// <summary>
        /// Gets or sets time when the container record was created
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return _createTime;
            }
            set
            {
                _createTime = value;
            }
        }

        /// <summary>
        /// Gets or sets start time for waveform.
        /// </summary>
        public DateTime StartTime
        {
            get 
            { 
                return _start; 
            }
            set 
            { 
                this._start = value; 
            }
        }

        /// <summary>
        /// Gets or sets Trigger method (automatic or remote).
        /// </summary>
        public TriggerMethod TriggerMethod
        {
            get 
            { 
                return _triggerMethodID; 
            }
            set
            {
                _triggerMethodID = value; 
            }
        }

        /// <summary>
        /// Gets or sets trigger time.
        /// 
        /// NOTE: This parameter is not mandatory in PQDIF.
        /// </summary>
        public DateTime TriggeredTime
        {
            get 
            { 
                return _triggeredTime; 
            }
            set
            {
                _triggeredTime = value; 
            }
        }

        /// <summary>
        /// Gets or sets disturbance category.
        /// </summary>
        public DisturbanceCategoryID DisturbanceCategory
        {
            get 
            { 
                return _disturbanceCategoryID; 
            }
            set
            { 
                _disturbanceCategoryID = value; 
            }
        }

        /// <summary>
        /// Gets or sets the indicies of channels which caused trigger and should be marked.
        /// </summary>
        public List<int> ChannelTriggerIdx
        {
            // The list is returned by reference, so changes made by the caller show up here.
            get
            {
                return _channelTriggerIndx;
            }
            set
            {
                _channelTriggerIndx = value;
            }
        }
    }
}
