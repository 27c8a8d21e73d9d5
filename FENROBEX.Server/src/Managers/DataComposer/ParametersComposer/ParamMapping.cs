/*
 * Holds one measurement parameter with its collected values and their start and end times. It also
 * holds the parameters to build from it per sync interval, and a list of component parameters with
 * their own data. The values and times live in a wrapped ParameterDataAndTime object. The Data,
 * StartTimeList and EndTimeList properties hand out those same lists, so callers appending through
 * them change the mapping directly. Data, start and end lists are appended or cleared together so
 * they stay in step. A merge with another mapping keeps the first non-empty data, and once the
 * final flag is true a merge never clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    public class ParamMapping
    {
        /// <summary>
        /// Wrapped parameter with its value and time lists; every data property below reads or
        /// replaces the lists held here.
        /// </summary>
        private ParameterDataAndTime _parameterAndDataAndTime;
        /// <summary>
        /// Component parameters with their own data; the tree's component constructor fills this
        /// list and the copy constructor deep-copies it.
        /// </summary>
        private List<ParameterDataAndTime> _parmaterComponents;

        private ParametersToBuildCollection _parametersToBuildCollection;

        /// <summary>
        /// When true, ClearData leaves the data in place.
        /// </summary>
        private bool _isFinalParamter;

        public ParamMapping(MeasurementParameterBase paramter, bool isFinalParameter)
        {
            _parameterAndDataAndTime = new ParameterDataAndTime(paramter);
            _isFinalParamter = isFinalParameter;
            _parametersToBuildCollection = new ParametersToBuildCollection();
            _parmaterComponents = new List<ParameterDataAndTime>();
        }

        /// <summary>
        /// Deep copy: the wrapped data, the builds collection and each component get new objects,
        /// so later appends or merges on the copy leave the source untouched.
        /// </summary>
        public ParamMapping(ParamMapping paramMapping)
        {
            _parameterAndDataAndTime = new ParameterDataAndTime(paramMapping.ParameterAndDataAndTime);
            _isFinalParamter = paramMapping.IsFinalParameter;
            _parametersToBuildCollection = new ParametersToBuildCollection(paramMapping.ParametersToBuildCollection);
            _parmaterComponents = new List<ParameterDataAndTime>();
            foreach(ParameterDataAndTime parameterData in paramMapping.ParameterComponentsDataAndTime)
            {
                _parmaterComponents.Add(new ParameterDataAndTime(parameterData));
            }
        }

        public ParameterDataAndTime ParameterAndDataAndTime
        {
            get
            {
                return _parameterAndDataAndTime;
            }
        }

        public bool IsFinalParameter
        {
            get
            {
                return _isFinalParamter;
            }
            set
            {
                _isFinalParamter = value;
            }
        }

        public List<BaseValue> Data
        {
            get
            {
                return _parameterAndDataAndTime.Data;
            }

            // Replaces the list object itself, so lists handed out earlier by the getter no longer
            // belong to this mapping.
            set
            {
                _parameterAndDataAndTime.Data = value;
            }
        }

        public List<long> StartTimeList
        {
            get
            {
                return _parameterAndDataAndTime.StartTime;
            }

            set
            {
                _parameterAndDataAndTime.StartTime = value;
            }
        }

        public List<long> EndTimeList
        {
            get
            {
                return _parameterAndDataAndTime.EndTime;
            }

            set
            {
                _parameterAndDataAndTime.EndTime = value;
            }
        }

        public MeasurementParameterBase Parameter
        {
            get
            {
                return _parameterAndDataAndTime.Parameter;
            }
        }

        public ParametersToBuildCollection ParametersToBuildCollection
        {
            get
            {
                return _parametersToBuildCollection;
            }
        }

        public List<ParameterDataAndTime> ParameterComponentsDataAndTime
        {
            get
            {
                return _parmaterComponents;
            }
        }

        /// <summary>
        /// Appends the three lists together so that index i of data, start and end still describes
        /// one sample; a null data list makes the call do nothing.
        /// </summary>
        public void AddNewDataAndTime(List<BaseValue> newData, List<long> newStartTime, List<long> newEndTime)
        {
            if (newData == null)
            {
                return;
            }

            _parameterAndDataAndTime.Data.AddRange(newData);
            _parameterAndDataAndTime.StartTime.AddRange(newStartTime);
            _parameterAndDataAndTime.EndTime.AddRange(newEndTime);
        }

        public void unionParamMapping(ParamMapping newParamMapping)
        {
            // Data is taken from the other mapping only when this one has none and the other has
            // some; e.g. 0 local values and 4 incoming gives 4, while 2 local and 4 incoming keeps
            // the 2.
            if (newParamMapping.Data.Count > 0 && _parameterAndDataAndTime.Data.Count == 0)
            {
                _parameterAndDataAndTime.Data.AddRange(newParamMapping.Data);
                _parameterAndDataAndTime.StartTime.AddRange(newParamMapping.StartTimeList);
                _parameterAndDataAndTime.EndTime.AddRange(newParamMapping.EndTimeList);
            }

            // The flag is only ever raised here, never lowered, so a final parameter stays final
            // after merging with a non-final one.
            if (newParamMapping.IsFinalParameter)
            {
                _isFinalParamter = newParamMapping.IsFinalParameter;
            }

            _parametersToBuildCollection.UnionCollections(newParamMapping.ParametersToBuildCollection);
        }

        public void ClearData()
        {
            // Final parameters keep their values; only non-final ones are emptied.
            if (!_isFinalParamter)
            {
                _parameterAndDataAndTime.Data.Clear();
                _parameterAndDataAndTime.StartTime.Clear();
                _parameterAndDataAndTime.EndTime.Clear();
            }
        }

        public override bool Equals(object obj)
        {
            ParamMapping objParamMapping = obj as ParamMapping;

            if (objParamMapping == null)
            {
                return false;
            }

            if (!_parameterAndDataAndTime.Equals(objParamMapping.ParameterAndDataAndTime))
            {
                return false;
            }

            List<ParameterDataAndTime> parameterComponentsDataAndTime = objParamMapping.ParameterComponentsDataAndTime;
            if (_parmaterComponents.Count != parameterComponentsDataAndTime.Count)
            {
                return false;
            }

            // Components are matched by membership through ParameterDataAndTime.Equals, so their
            // order does not matter once the counts agree.
            foreach (ParameterDataAndTime paramComponent in parameterComponentsDataAndTime)
            {
                if (!this._parmaterComponents.Contains(paramComponent))
                {
                    return false;
                }
            }

            if (!_parametersToBuildCollection.Equals(objParamMapping.ParametersToBuildCollection))
            {
                return false;
            }

            if (!_isFinalParamter.Equals(objParamMapping.IsFinalParameter))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes only the wrapped object, which ParameterDataAndTime hashes by its Parameter, so
        /// mappings that compare equal also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _parameterAndDataAndTime.GetHashCode();
        }
    }
}
