/*
 * Runs the investigation wizard page where the user picks measurement parameters for the chart
 * type stored in the shared AddInvestigationDataSource. Init first builds a component tree over
 * the selected servers and components. It then creates a parameter workspace that matches the
 * chart type and subscribes it to the tree's SelectionChanged event, so component picks reach the
 * workspace. IsValid lets the wizard proceed only when that workspace holds a selection. SaveData
 * writes the selection back into the data source, and CleanUp clears what SaveData would have
 * written and releases the tree. Init must run before the other members, because they dereference
 * ComponentsTree and CurrentWorkspace without null checks.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Events;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using DevExpress.Mvvm;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectParametersPageViewModel : WizardPageBase
    {
        /// <summary>
        /// Null until InitComponentsTree constructs it. After a caught failure during population,
        /// it may hold a partly filled tree.
        /// </summary>
        public FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree.TreeViewModel ComponentsTree { get; private set; }
        public TagsSelectionViewModel TagsSelectionVM { get; private set; }
        /// <summary>
        /// Stays null for PhasorDiagram, Harmonic3DPolar, WaveformLine, HeatMap, StackedBar and any
        /// unlisted chart type, which makes IsValid return false.
        /// </summary>
        public FENROBEX.Client.Infrastructers.ViewModels.Dialogs.ISelectParameters CurrentWorkspace { get; private set; }

        protected readonly IInvestigationDialogController _investigationDialogController;
        protected readonly IInvestigationService _investigationService;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;
        /// <summary>
        /// State shared with the rest of the wizard. Its chart type, components and server URLs are
        /// read here, and SaveData and CleanUp write the selection results back into it.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;
        /// <summary>
        /// Only consulted for Scatter charts, where it picks the filter workspace over the XY
        /// workspace.
        /// </summary>
        private bool _isScatterParameterFilter;

        /// <summary>
        /// Only stores dependencies; nothing is built until Init is called. The page caption is
        /// translated, falling back to "Parameters".
        /// </summary>
        public SelectParametersPageViewModel(AddInvestigationDataSource addInvestigationDataSource, IEventAggregator eventAggregator, IInvestigationService investigationService, ILoggerFacade logger, IInvestigationDialogController investigationDialogController, bool isScatterParameterFilter = false) : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParametersCaption", "Parameters"))
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            _investigationService = investigationService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _investigationDialogController = investigationDialogController;
            _isScatterParameterFilter = isScatterParameterFilter;
        }

        /// <summary>
        /// The components tree must exist before the tags view and workspace are wired, because
        /// both read from it. If InitComponentsTree fails before the tree is built, its exception
        /// is logged and thrown on to the caller.
        /// </summary>
        public void Init()
        {
            InitComponentsTree();

            // The tags view takes whichever server the freshly built tree has selected at this
            // moment, with its settings panel hidden.
            TagsSelectionVM = new TagsSelectionViewModel();
            TagsSelectionVM.ShowTagsSettings = false;
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;

            // Left null for chart types with no branch below, so CurrentWorkspace ends up null for
            // them.
            ISelectParameters res = null;
            switch (_addInvestigationDataSource.ChartType)
            {
                case ChartDisplayType.Bar:
                case ChartDisplayType.Line:
                case ChartDisplayType.Pie:
                case ChartDisplayType.Histogram:
                case ChartDisplayType.SpectrumLine:
                case ChartDisplayType.SpectrumBar:
                case ChartDisplayType.Vector:
                case ChartDisplayType.HarmonicPolar:
                case ChartDisplayType.ParametersPie:
                case ChartDisplayType.SingleChannelBar:
                case ChartDisplayType.Signal:
                case ChartDisplayType.HarmonicLine:
                    res = new SelectParametersViewModel(_eventAggregator, _investigationService, _logger, _investigationDialogController, _addInvestigationDataSource);
                    // Without this subscription the workspace would never learn which components
                    // the user picked in the tree.
                    ComponentsTree.SelectionChanged += res.OnComponentsTreeSelectionChanged;
                    break;
                case ChartDisplayType.Scatter:
                    // Both Scatter workspaces receive the same dependencies and differ in the
                    // trailing flag they are given: true for the filter workspace, false for the
                    // XY workspace.
                    if (_isScatterParameterFilter)
                    {
                        res = new SelectParametersFilterViewModel(_eventAggregator, _investigationService, _logger, _investigationDialogController, _addInvestigationDataSource, true);
                        ComponentsTree.SelectionChanged += res.OnComponentsTreeSelectionChanged;
                    }
                    else
                    {
                        res = new SelectParametersXYViewModel(_eventAggregator, _investigationService, _logger, _investigationDialogController, _addInvestigationDataSource, false);
                        ComponentsTree.SelectionChanged += res.OnComponentsTreeSelectionChanged;
                    }
                    break;
                case ChartDisplayType.PhasorDiagram:
                    break;
                case ChartDisplayType.Harmonic3DPolar:
                    break;
                case ChartDisplayType.WaveformLine:
                    break;
                case ChartDisplayType.HeatMap:
                    break;
                case ChartDisplayType.StackedBar:
                    break;
            }
            CurrentWorkspace = res;
        }

        public void SetDefaultTreeSelection()
        {
            // Does nothing when no server is selected, so calling it on an empty tree is harmless.
            if (ComponentsTree.SelectedServer != null)
            {
                var handleIDList = ComponentsTree.SelectedServer.GetServerAllComponentsIDs();
                // Both a null list and an empty one are skipped.
                if (handleIDList != null && handleIDList.Count() > 0)
                {
                    // Only the first component ID is selected, even when multi-selection is on.
                    // For example, IDs [A, B, C] select just A on the current server.
                    ComponentsTree.SelectComponentsFromViewModelSide(ComponentsTree.SelectedServer.ServerKey, new List<Guid>() { handleIDList.First() });
                }
            }
        }

        public void NotifySelectParametersWorkspaceParametersArrived()
        {
            // Only the XY workspace reacts to the arrival of available parameters; for the other
            // workspace types, and for a null workspace, this call does nothing.
            if (CurrentWorkspace is SelectParametersXYViewModel)
            {
                SelectParametersXYViewModel selectXYVM = CurrentWorkspace as SelectParametersXYViewModel;
                selectXYVM.OnAvailiableParametersArrived();
            }
        }

        public override bool IsValid()
        {
            if (CurrentWorkspace == null)
            {
                return false;
            }
            // A workspace whose selection is empty keeps the wizard from moving past this page.
            return !CurrentWorkspace.IsSelectedParametersEmpty;
        }

        public override void CleanUp()
        {
            // Clears per chart type what SaveData stores. The per-component selection is set to
            // null, while the XY list is emptied but the list object itself is kept. The chart
            // type is read before the data source is null-checked, so a null data source throws
            // here.
            switch (_addInvestigationDataSource.ChartType)
            {
                case ChartDisplayType.Bar:
                case ChartDisplayType.Line:
                case ChartDisplayType.Pie:
                case ChartDisplayType.Histogram:
                case ChartDisplayType.SpectrumLine:
                case ChartDisplayType.SpectrumBar:
                case ChartDisplayType.Vector:
                case ChartDisplayType.HarmonicPolar:
                case ChartDisplayType.ParametersPie:
                case ChartDisplayType.SingleChannelBar:
                case ChartDisplayType.Signal:
                    if (_addInvestigationDataSource != null)
                    {
                        _addInvestigationDataSource.SelectedParametersPerComponent = null;
                    }
                    break;
                case ChartDisplayType.Scatter:
                    if (_addInvestigationDataSource != null && _addInvestigationDataSource.XYDataSourceList != null)
                    {
                        _addInvestigationDataSource.XYDataSourceList.Clear();
                    }
                    break;
                case ChartDisplayType.PhasorDiagram:
                    break;
                case ChartDisplayType.Harmonic3DPolar:
                    break;
                case ChartDisplayType.WaveformLine:
                    break;
                case ChartDisplayType.HeatMap:
                    break;
                case ChartDisplayType.StackedBar:
                    break;
                default:
                    break;
            }
            // The tree is released after the data source is cleared and before the base cleanup
            // runs.
            if (ComponentsTree != null)
            {
                ComponentsTree.CleanUp();
            }
            base.CleanUp();
        }

        public override void SaveData()
        {
            // GetSelectedParameters returns a value that is cast to the type each chart family
            // expects; if the workspace returns another type, the cast throws
            // InvalidCastException.
            switch (_addInvestigationDataSource.ChartType)
            {
                case ChartDisplayType.Bar:
                case ChartDisplayType.Line:
                case ChartDisplayType.Pie:
                case ChartDisplayType.Histogram:
                case ChartDisplayType.SpectrumLine:
                case ChartDisplayType.SpectrumBar:
                case ChartDisplayType.Vector:
                case ChartDisplayType.HarmonicPolar:
                case ChartDisplayType.ParametersPie:
                case ChartDisplayType.SingleChannelBar:
                case ChartDisplayType.Signal:
                case ChartDisplayType.HarmonicLine:
                    if (_addInvestigationDataSource != null)
                    {
                        _addInvestigationDataSource.SelectedParametersPerComponent = (ComponentsWithSelectedParametersContainer)CurrentWorkspace.GetSelectedParameters();
                    }
                    break;
                // A Scatter chart keeps exactly one XY source. The list is created if it is
                // missing, or emptied if it exists, and then one entry is added. So saving again
                // replaces the earlier entry instead of adding a second one.
                case ChartDisplayType.Scatter:
                    if (_addInvestigationDataSource != null)
                    {
                        if (_addInvestigationDataSource.XYDataSourceList == null)
                        {
                            _addInvestigationDataSource.XYDataSourceList = new List<MeasurementParametersXYDataSource>();
                        }
                        else
                        {
                            _addInvestigationDataSource.XYDataSourceList.Clear();
                        }
                        _addInvestigationDataSource.XYDataSourceList.Add((MeasurementParametersXYDataSource)CurrentWorkspace.GetSelectedParameters());
                    }
                    break;
                case ChartDisplayType.PhasorDiagram:
                    break;
                case ChartDisplayType.Harmonic3DPolar:
                    break;
                case ChartDisplayType.WaveformLine:
                    break;
                case ChartDisplayType.HeatMap:
                    break;
                case ChartDisplayType.StackedBar:
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Builds the tree through a factory limited to the selected components and to those known
        /// to have available parameters. It then sets the selection mode and adds one root node for
        /// each selected server URL that the data service can resolve.
        /// </summary>
        private void InitComponentsTree()
        {
            try
            {
                SelectedComponentsDataSource selectedComponentsDS = new SelectedComponentsDataSource(_addInvestigationDataSource.SelectedComponents);
                SelectParametersTreeItemFactory selectParamsFactory = new SelectParametersTreeItemFactory(_eventAggregator, _logger, _investigationService.GetDataService(), _investigationDialogController, selectedComponentsDS, _addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters, _addInvestigationDataSource.ChartType);
                ComponentsTree = new FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree.TreeViewModel(_eventAggregator, _investigationService.GetDataService(), _logger, null, selectParamsFactory);

                switch (_addInvestigationDataSource.ChartType)
                {
                    case ChartDisplayType.Bar:
                    case ChartDisplayType.Line:
                    case ChartDisplayType.Pie:
                    case ChartDisplayType.Histogram:
                    case ChartDisplayType.SpectrumLine:
                    case ChartDisplayType.SpectrumBar:
                    case ChartDisplayType.Vector:
                    case ChartDisplayType.ParametersPie:
                    case ChartDisplayType.SingleChannelBar:
                    case ChartDisplayType.Signal:
                        // The list-style charts allow several components at once, while Scatter
                        // and HarmonicPolar allow one. Chart types not listed keep the tree's
                        // default setting.
                        ComponentsTree.SupportMultiSelection = true;
                        break;
                    case ChartDisplayType.Scatter:
                    case ChartDisplayType.HarmonicPolar:
                        ComponentsTree.SupportMultiSelection = false;
                        break;
                }

                var srvInfoList = _addInvestigationDataSource.GetSelectedServersURLs();
                FENROBEX.Client.Infrastructers.Services.IDataService dataService = _investigationService.GetDataService();
                foreach (var srvInfo in srvInfoList)
                {
                    var srv = dataService.GetRootServerByURL(srvInfo);
                    // URLs that do not resolve to a root server are skipped silently instead of
                    // failing the whole tree.
                    if (srv != null)
                    {
                        ComponentsTree.AddRootServer(srv.GetServerCompositeKey());
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged. It is rethrown, with its stack trace intact, only if
                // the tree was never constructed. Once the tree exists the failure is swallowed.
                // For example, if the second of three servers throws in AddRootServer, only the
                // first server stays in the tree and Init carries on.
                _logger.Log(ex.ToString(), Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.High);
                if (ComponentsTree == null)
                {
                    throw;
                }
            }
        }

    }

}
