/*
 * Keeps the measurement parameters chosen in the export wizard in a HashSet, so adding the same
 * parameter twice leaves one entry, as judged by the type's equality. Parameters are added or
 * removed one at a time or cleared together. IsEmpty follows the set's count.
 */
using FENROBEX.Data.Measurements;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup
{
    public class SelectedParametersContainerExportWizard
    {
        private HashSet<MeasurementParameterBase> _selectedParameters;
        public bool IsEmpty
        {
            get
            {
                bool returnValue = true;
                if(_selectedParameters.Count != 0)
                {
                    returnValue = false;
                }
                return returnValue;
            }
        }
        public SelectedParametersContainerExportWizard()
        {
            _selectedParameters = new HashSet<MeasurementParameterBase>();
        }
        public void AddParameter(MeasurementParameterBase param)
        {
            _selectedParameters.Add(param);
        }
        public void RemoveParameter(MeasurementParameterBase param)
        {
            // Removing a parameter that is not in the set changes nothing; HashSet.Remove would
            // also return false for it.
            if (_selectedParameters.Contains(param))
            {
                _selectedParameters.Remove(param);
            }
        }
        public void RemoveAllParameters()
        {
            _selectedParameters.Clear();
        }
        /// <summary>
        /// Returns the live set rather than a copy, so a caller's changes to it alter this
        /// selection and IsEmpty.
        /// </summary>
        public HashSet<MeasurementParameterBase> GetSelectedParameters()
        {
            return _selectedParameters;
        }
    }
}
