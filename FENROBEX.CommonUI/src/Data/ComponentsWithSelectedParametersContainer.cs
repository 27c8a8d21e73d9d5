/*
 * Tracks, for each selected component ID, the set of measurement parameter data sources chosen for
 * it. The constructor seeds an empty set for each given component, and the add methods create a
 * set for any component not yet known. The remove methods act only on components already present.
 * Readers get the sets one component at a time, as a shallow dictionary copy, or re-keyed by
 * parameter text.
 */
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data {
    public class ComponentsWithSelectedParametersContainer {
        Dictionary<Guid, HashSet<MeasurementParameterDataSource>> _selectedComponentsIDsWithSelectedParameters;
        /// <summary>
        /// True when no component has a selected source, including when there are no components at
        /// all. Every set is visited; the loop does not stop at the first non-empty one.
        /// </summary>
        public bool IsEmpty {
            get {
                bool res = true;
                foreach (var compParams in _selectedComponentsIDsWithSelectedParameters.Values) {
                    if (compParams.Count != 0) {
                        res = false;
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Uses Add, so a component ID repeated in the input throws.
        /// </summary>
        public ComponentsWithSelectedParametersContainer(IEnumerable<Guid> selectedComponents) {
            _selectedComponentsIDsWithSelectedParameters = new Dictionary<Guid, HashSet<MeasurementParameterDataSource>>();
            foreach (var component in selectedComponents) {
                _selectedComponentsIDsWithSelectedParameters.Add(component, new HashSet<MeasurementParameterDataSource>());
            }
        }

        /// <summary>
        /// Each source goes to the set for its own ComponentID, so one call can fill several
        /// components. The set's equality drops repeated sources.
        /// </summary>
        public void AddParameterToComponents(IEnumerable<MeasurementParameterDataSource> paramDataSources) {
            foreach (var paramDataSource in paramDataSources) {
                HashSet<MeasurementParameterDataSource> compParams;
                if (!_selectedComponentsIDsWithSelectedParameters.TryGetValue(paramDataSource.ComponentID, out compParams)) {
                    compParams = new HashSet<MeasurementParameterDataSource>();

                    _selectedComponentsIDsWithSelectedParameters[paramDataSource.ComponentID] = compParams;
                }
                compParams.Add(paramDataSource);
            }
        }

        public void AddParametersToComponent(Guid compID, IEnumerable<MeasurementParameterDataSource> parameters) {
            HashSet<MeasurementParameterDataSource> compParams;
            if (!_selectedComponentsIDsWithSelectedParameters.TryGetValue(compID, out compParams)) {
                compParams = new HashSet<MeasurementParameterDataSource>();

                _selectedComponentsIDsWithSelectedParameters[compID] = compParams;
            }

            foreach (var param in parameters) {
                compParams.Add(param);
            }
        }

        public void RemoveParameterFromComponents(HashSet<Guid> compsIDs, MeasurementParamBaseWithQuantity param) {
            foreach (var idComp in compsIDs) {
                RemoveParameterFromComponent(idComp, param);
            }
        }

        /// <summary>
        /// Drops every source whose Parameter and Quantity both match the given pair. Unknown
        /// component IDs are ignored.
        /// </summary>
        public void RemoveParameterFromComponent(Guid compID, MeasurementParamBaseWithQuantity param) {
            if (_selectedComponentsIDsWithSelectedParameters.ContainsKey(compID)) {
                _selectedComponentsIDsWithSelectedParameters[compID].RemoveWhere(x => x.Parameter == param.Parameter && x.Quantity == param.Quantity);
            }
        }

        /// <summary>
        /// Replaces each known component's set with a new empty one instead of clearing it. A set
        /// already handed out by TryGetComponentSelectedParameters or GetComponentsWithParameters
        /// therefore keeps its old contents.
        /// </summary>
        public void RemoveAllParametersFromComponents(HashSet<Guid> compsIDs) {
            foreach (var compID in compsIDs) {
                if (_selectedComponentsIDsWithSelectedParameters.ContainsKey(compID)) {
                    _selectedComponentsIDsWithSelectedParameters[compID] = new HashSet<MeasurementParameterDataSource>();
                }
            }
        }

        public bool TryGetComponentSelectedParameters(Guid compID, out HashSet<MeasurementParameterDataSource> result) {
            return _selectedComponentsIDsWithSelectedParameters.TryGetValue(compID, out result);
        }

        /// <summary>
        /// The dictionary is new but its sets are the live ones, so changing a returned set changes
        /// this container.
        /// </summary>
        public Dictionary<Guid, HashSet<MeasurementParameterDataSource>> GetComponentsWithParameters() {
            return new Dictionary<Guid, HashSet<MeasurementParameterDataSource>>(_selectedComponentsIDsWithSelectedParameters);
        }

        /// <summary>
        /// Re-keys each component's sources by Parameter.ToString() and skips sources with no
        /// parameter. Add throws if two sources of one component produce the same text. Every
        /// component appears, even one with an empty inner map.
        /// </summary>
        public Dictionary<Guid, Dictionary<String, MeasurementParameterDataSource>> GetComponentsWithParametersName() {
            var result = new Dictionary<Guid, Dictionary<String, MeasurementParameterDataSource>>();
            var compIDs = _selectedComponentsIDsWithSelectedParameters.Keys;
            foreach (var compID in compIDs) {
                result[compID] = new Dictionary<string, MeasurementParameterDataSource>();
                foreach (var paramDataSource in _selectedComponentsIDsWithSelectedParameters[compID]) {
                    if(paramDataSource.Parameter != null) {
                        result[compID].Add(paramDataSource.Parameter.ToString(), paramDataSource);
                    }
                }
            }
            return result;
        }

        public IEnumerable<Guid> GetAllComponents() {
            return _selectedComponentsIDsWithSelectedParameters.Keys.ToList();
        }
    }
}
