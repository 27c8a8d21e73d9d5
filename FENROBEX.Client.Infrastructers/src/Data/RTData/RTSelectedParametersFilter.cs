/*
 * Works out, across several selected components, which parameters all of them have and how far
 * each one is selected. LoadParameters must run first: it counts selections per parameter and
 * stores the shared and full parameter sets. The query methods read what it stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.Infrastructers.Data.RTData
{
    public class RTSelectedParametersFilter<T> where T : MeasurementParameterBase
    {
        public RTSelectedParametersFilter()
        {

            _selectedParametersMap = new Dictionary<MeasurementParameterBase, SelectedRTParameter<MeasurementParameterBase>>();
        }


        /// <summary>
        /// Passing no components leaves the shared set empty and the union null, so both getters
        /// then return empty lists.
        /// </summary>
        public void LoadParameters(int componentCount, IEnumerable<IEnumerable<MeasurementParameterBase>> selectedParametersPerComponent, IEnumerable<IEnumerable<T>> parametersPerComponent)
        {

            _selectedParametersMap.Clear();
            SortSelectedParameters(componentCount, selectedParametersPerComponent);

            IEnumerable<T> shared = null;
            IEnumerable<T> union = null;

            foreach (var prms in parametersPerComponent)
            {
                // Intersection and union are built as deferred LINQ chains. The shared set is
                // fixed right away into a HashSet, but the union stays lazy and is evaluated again
                // on each GetAllParameters call.
                shared = shared == null ? prms : shared.Intersect(prms);
                union = union == null ? prms : union.Union(prms);
            }


            _sharedParametersHashSet = shared == null ? new HashSet<T>() : new HashSet<T>(shared);
            _allPArameters = union;

        }

        private void SortSelectedParameters(int componentCount, IEnumerable<IEnumerable<MeasurementParameterBase>> selectedParametersPerComponent)
        {
            foreach (var selectedParameters in selectedParametersPerComponent)
            {
                foreach (var selectedParameter in selectedParameters)
                {
                    SelectedRTParameter<MeasurementParameterBase> selectedParam;
                    if (_selectedParametersMap.TryGetValue(selectedParameter, out selectedParam))
                    {

                        // Each further component that selected this parameter raises its count by
                        // one.
                        selectedParam.Count();
                    }
                    else
                    {
                        // A new entry already counts this first occurrence, which is why the count
                        // starts at 1.
                        selectedParam = new SelectedRTParameter<MeasurementParameterBase>(componentCount, selectedParameter);
                        _selectedParametersMap[selectedParameter] = selectedParam;
                    }

                }
            }
        }



        private Dictionary<MeasurementParameterBase, SelectedRTParameter<MeasurementParameterBase>> _selectedParametersMap;

        private HashSet<T> _sharedParametersHashSet;

        private IEnumerable<T> _allPArameters;


        /// <summary>
        /// A parameter outside the intersection is reported NotShared even if some components
        /// selected it. Calling this before LoadParameters throws, because the shared set is still
        /// null.
        /// </summary>
        public SelectedState DefineParameterState(MeasurementParameterBase parameter)
        {
            if (_sharedParametersHashSet.Contains(parameter))
            {
                SelectedRTParameter<MeasurementParameterBase> selectedParam;
                if (_selectedParametersMap.TryGetValue(parameter, out selectedParam))
                {
                    return selectedParam.SelectedState;
                }
                return SelectedState.SharedButNotSelected;
            }
            return SelectedState.NotShared;
        }

        public IEnumerable<T> GetAllSharedParameters()
        {

            return new List<T>(_sharedParametersHashSet);
        }

        public IEnumerable<T> GetAllParameters()
        {
            if (_allPArameters != null)
            {
                return new List<T>(_allPArameters);
            }
            return new List<T>();
        }
    }

    /// <summary>
    /// Tracks how many of the total components selected one parameter.
    /// </summary>
    public class SelectedRTParameter<T>
    {
        public SelectedRTParameter(int totalCount, T parameter)
        {
            _overallCount = totalCount;
            _count = 1;
            Parameter = parameter;
        }

        private int _overallCount;
        private int _count;

        public T Parameter { get; private set; }

        public SelectedState SelectedState
        {
            get
            {
                // For example, with 3 components and 2 selections, 3 > 2 gives PartiallySelected.
                // With 3 of 3 it gives AllSelected.
                if (_overallCount > _count)
                {
                    return SelectedState.PartiallySelected;
                }
                return SelectedState.AllSelected;
            }
        }

        public void Count()
        {

            _count++;
        }
    }
}
