using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    /// <summary>
    /// Contains a collection of the selected parameters for evrery component
    /// </summary>
    public class ComponentsWithSelectedParametersContainerExportWizard
    {
        /// <summary>
        /// Keys are fixed at construction from the selected components. Each component ID maps to
        /// its own parameter set, which starts empty.
        /// </summary>
        private Dictionary<Guid, HashSet<MeasurementParameterBase>> _selectedComponentsIDsWithSelectedParameters;

        /// <summary>
        /// Gets a value indicating whether there are no parameters selected at all.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get
            {
                // True when no component has any parameter, and also when there are no components
                // at all.
                bool isEmpty = true;
                foreach (var componentParamsCollection in this._selectedComponentsIDsWithSelectedParameters.Values)
                {
                    if (componentParamsCollection.Count != 0)
                    {
                        isEmpty = false;
                    }
                }

                return isEmpty;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentsWithSelectedParametersContainerExportWizard"/> class.
        /// </summary>
        /// <param name="SelectedComponents">The selected components.</param>
        public ComponentsWithSelectedParametersContainerExportWizard(HashSet<SelectedComponent> SelectedComponents)
        {
            _selectedComponentsIDsWithSelectedParameters = new Dictionary<Guid, HashSet<MeasurementParameterBase>>();

            foreach (var componentID in SelectedComponents)
            {
                // Dictionary.Add throws if two selected components share a ComponentID.
                _selectedComponentsIDsWithSelectedParameters.Add(componentID.ComponentID, new HashSet<MeasurementParameterBase>());
            }
        }
        /// <summary>
        /// Adds the parameter to components.
        /// </summary>
        /// <param name="compsIDs">The comps ids.</param>
        /// <param name="param">The parameter.</param>
        public void AddParameterToComponents(HashSet<Guid> compsIDs, MeasurementParameterBase param)
        {
            foreach (var compID in compsIDs)
            {
                // This indexes without checking the key, so it throws KeyNotFoundException for a
                // component that was not selected at construction. The remove methods skip unknown
                // IDs instead.
                _selectedComponentsIDsWithSelectedParameters[compID].Add(param);
            }
        }

        /// <summary>
        /// Removes the parameter from components.
        /// </summary>
        /// <param name="compsIDs">The comps ids.</param>
        /// <param name="param">The parameter.</param>
        public void RemoveParameterFromComponents(HashSet<Guid> compsIDs, MeasurementParameterBase param)
        {
            foreach (var compID in compsIDs)
            {
                if (_selectedComponentsIDsWithSelectedParameters.ContainsKey(compID))
                {
                    _selectedComponentsIDsWithSelectedParameters[compID].Remove(param);
                }
            }
        }

        /// <summary>
        /// Removes all parameters from given components. Usually used when Clear All parameters
        /// is used by user.
        /// </summary>
        /// <param name="compsIDs">The comps ids.</param>
        public void RemoveAllParametersFromComponents(HashSet<Guid> compsIDs)
        {
            foreach (var compID in compsIDs)
            {
                if (_selectedComponentsIDsWithSelectedParameters.ContainsKey(compID))
                {
                    // A new set replaces the old one rather than clearing it. Sets already
                    // returned by GetSelectedParameters keep their old contents.
                    _selectedComponentsIDsWithSelectedParameters[compID] = new HashSet<MeasurementParameterBase>();
                }
            }
        }

        /// <summary>
        /// Gets the selected parameters for given component.
        /// </summary>
        /// <param name="compID">The component ID.</param>
        /// <returns></returns>
        public IEnumerable<MeasurementParameterBase> GetSelectedParameters(Guid compID)
        {
            HashSet<MeasurementParameterBase> selectedParameters = null;
            _selectedComponentsIDsWithSelectedParameters.TryGetValue(compID, out selectedParameters);

            // Returns null for an unknown component, not an empty sequence. Callers must check for
            // null.
            return selectedParameters;
        }

        /// <summary>
        /// Gets the selected components IDs with selected parameters.
        /// </summary>
        /// <returns></returns>
        public Dictionary<Guid, HashSet<MeasurementParameterBase>> GetSelectedComponentsIDsWithSelectedParameters()
        {
            // This is the live dictionary, not a copy. Changes made by the caller affect this
            // container.
            return _selectedComponentsIDsWithSelectedParameters;
        }
    }
}
