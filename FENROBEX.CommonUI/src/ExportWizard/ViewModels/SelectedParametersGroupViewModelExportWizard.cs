using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    /// <summary>
    /// A view model for a collection of selected parameters.
    /// </summary>
    public class SelectedParametersGroupViewModelExportWizard : BaseNamedViewModel
    {
        private ComponentsWithSelectedParametersContainerExportWizard _selectedComponentsWithSelectedParameters;
        private WizardDialogController _wizardDialogController;
        private ExportWizardDataSource _exportWizardDataSource;

        /// <summary>
        /// Keeps track of the amount of components that have the parameter.
        /// </summary>
        private Dictionary<MeasurementParameterBase, SelectedParameterViewModelExportWizard> _selectedParameters;
        private HashSet<Guid> _currentSelectedComponents;

        /// <summary>
        /// Gets the selected items - as a collection of SelectedParameterViewModels.
        /// </summary>
        /// <value>
        /// The selected items.
        /// </value>
        public ObservableCollection<SelectedParameterViewModelExportWizard> SelectedItems { get; private set; }

        /// <summary>
        /// Gets the load items group command.
        /// </summary>
        /// <value>
        /// The load items group command.
        /// </value>
        public DelegateCommand LoadItemsGroupCommand { get; private set; }
        /// <summary>
        /// Gets the save items group command.
        /// </summary>
        /// <value>
        /// The save items group command.
        /// </value>
        public DelegateCommand SaveItemsGroupCommand { get; private set; }
        /// <summary>
        /// Gets the clear all items command.
        /// </summary>
        /// <value>
        /// The clear all items command.
        /// </value>
        public DelegateCommand ClearAllItemsCommand { get; private set; }

        /// <summary>
        /// Gets the items group caption.
        /// </summary>
        /// <value>
        /// The items group caption.
        /// </value>
        public string ItemsGroupCaption { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoadSaveGroupFunctionalityEnabled {
            get;private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectedParametersEmpty
        {
            get
            {
                return _selectedComponentsWithSelectedParameters.IsEmpty;
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedParametersGroupViewModelExportWizard"/> class.
        /// </summary>
        /// <param name="wizardDialogController">The wizard dialog controller.</param>
        /// <param name="exportWizardDataSource">The export wizard data source.</param>
        public SelectedParametersGroupViewModelExportWizard(WizardDialogController wizardDialogController,
            ExportWizardDataSource exportWizardDataSource)
            : base("")
        {
            this._wizardDialogController = wizardDialogController;
            this._exportWizardDataSource = exportWizardDataSource;
            LoadItemsGroupCommand = new DelegateCommand(() => { LoadParametersGroup(); });
            SaveItemsGroupCommand = new DelegateCommand(() => { SaveParametersGroup(); });
            ClearAllItemsCommand = new DelegateCommand(() => { ClearAllParameters(); });
            this.ItemsGroupCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_SelectedParametersCaption", "Selected Parameters");

            this._currentSelectedComponents = new HashSet<Guid>();
            this._selectedParameters = new Dictionary<MeasurementParameterBase, SelectedParameterViewModelExportWizard>();
            this.SelectedItems = new ObservableCollection<SelectedParameterViewModelExportWizard>();

            // The container is built from SelectedComponents at construction, so the components
            // have to be selected before this view model is created.
            _selectedComponentsWithSelectedParameters = new ComponentsWithSelectedParametersContainerExportWizard(_exportWizardDataSource.SelectedComponents);

            this.IsLoadSaveGroupFunctionalityEnabled = false;
        }

        /// <summary>
        /// Sets the selected parameters from selected components. If this components are already selected with 
        /// some parameters, they will be selected here.
        /// </summary>
        /// <param name="componentsIDs">The components ids.</param>
        public void SetSelectedParametersFromSelectedComponents(IEnumerable<Guid> componentsIDs)
        {
            // The old view is always cleared, even when the new selection is null or empty. Later
            // adds then go to no component.
            _currentSelectedComponents.Clear();
            
            _selectedParameters.Clear();
            this.SelectedItems.Clear();

            if (componentsIDs == null || componentsIDs.Count() == 0)
            {
                return;
            }

            IEnumerable<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
            foreach (var compID in componentsIDs)
            {
                _currentSelectedComponents.Add(compID);
                var compSelectedParameters = this._selectedComponentsWithSelectedParameters.GetSelectedParameters(compID);

                if (compSelectedParameters != null)
                {
                    // Concat keeps duplicates across components, which is what the counting below
                    // relies on.
                    parameters = parameters.Concat(compSelectedParameters);
                }
            }

            // Counts how many selected components hold each parameter. For example, with three
            // components where A is in two and B in one, A counts 2 and B counts 1.
            var parametersAmountDictionary = new Dictionary<MeasurementParameterBase, int>();

            foreach (var parameter in parameters)
            {

                if (parametersAmountDictionary.ContainsKey(parameter))
                {
                    parametersAmountDictionary[parameter] = parametersAmountDictionary[parameter] + 1;
                }
                else
                {
                    parametersAmountDictionary[parameter] = 1;
                }
            }


            foreach (var param in parametersAmountDictionary.Keys)
            {
                bool isEnabled;
                if (componentsIDs.Count() == 1)
                {
                    isEnabled = true;
                }
                else
                {
                    // With several components selected, a parameter held by exactly one of them is
                    // shown disabled.
                    isEnabled = parametersAmountDictionary[param] != 1; // enabled only for parameters that more than one of the selected components have. (the count != 1)
                }

                SelectedParameterViewModelExportWizard selectedParameter = new SelectedParameterViewModelExportWizard(param, isEnabled, UnselectParameter);

                this._selectedParameters.Add(param, selectedParameter);
                this.SelectedItems.Add(selectedParameter);
            }
        }

        /// <summary>
        /// Adds the parameter to components.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void AddSelectedParameter(MeasurementParameterBase param)
        {
            MeasurementParameterBase temp = param;
            SelectedParameterViewModelExportWizard selectedParameter;

            if (!_selectedParameters.ContainsKey(temp))
            {
                // New parameters go to every currently selected component. A parameter that is
                // already listed but disabled is added the same way and then enabled, so it
                // becomes shared.
                _selectedComponentsWithSelectedParameters.AddParameterToComponents(_currentSelectedComponents, temp);

                selectedParameter = new SelectedParameterViewModelExportWizard(param, true, UnselectParameter);
                _selectedParameters.Add(temp, selectedParameter);
                this.SelectedItems.Add(selectedParameter);
            }
            else
            {
                if (_selectedParameters.TryGetValue(temp, out selectedParameter))
                {
                    _selectedComponentsWithSelectedParameters.AddParameterToComponents(_currentSelectedComponents, temp);
                    selectedParameter.IsEnabled = true;
                }
            }
        }        

        /// <summary>
        /// Gets the selected parameters.
        /// </summary>
        /// <returns></returns>
        public ComponentsWithSelectedParametersContainerExportWizard GetSelectedParameters()
        {
            return _selectedComponentsWithSelectedParameters;
        }

        /// <summary>
        /// Loads the parameters group.
        /// </summary>
        private void LoadParametersGroup()
        {
        }

        /// <summary>
        /// Saves the parameters group.
        /// </summary>
        private void SaveParametersGroup()
        {
        }

        /// <summary>
        /// Clears all parameters of the currently selected components.
        /// </summary>
        private void ClearAllParameters()
        {
            // Only the currently selected components lose their parameters. Other components keep
            // their own selections.
            this._selectedParameters.Clear();
            this.SelectedItems.Clear();
            this._selectedComponentsWithSelectedParameters.RemoveAllParametersFromComponents(_currentSelectedComponents);
        }

        /// <summary>
        /// Unselects the parameter. Removes from local selected parameters dictionary and from SelectedItems ObservableCollection.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void UnselectParameter(MeasurementParameterBase parameter)
        {
            MeasurementParameterBase tempParam = parameter;
            SelectedParameterViewModelExportWizard selectedParamVM = null;

            if (_selectedParameters.TryGetValue(tempParam, out selectedParamVM))
            {
                _selectedParameters.Remove(tempParam);
                this.SelectedItems.Remove(selectedParamVM);
                // The parameter is removed from every currently selected component, including
                // those whose row showed it as disabled.
                _selectedComponentsWithSelectedParameters.RemoveParameterFromComponents(_currentSelectedComponents, tempParam);
            }
        }               
    }
}
