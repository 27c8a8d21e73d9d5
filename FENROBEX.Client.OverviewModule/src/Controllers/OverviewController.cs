/*
 * Opens modal dialogs for choosing real-time parameters, configuring overview tags and events, and
 * saving a map configuration. Each dialog gets a new view model built from the services injected
 * into the constructor. The two parameter-selection routines are exposed as delegate properties,
 * assigned once in the constructor, so callers invoke them through the interface rather than
 * through the private methods. Four of the five dialog routines catch exceptions raised in their
 * dialog code and log them with UILoggerUtils; SaveMapConfigurationDialog lets them reach the
 * caller. As a shared MEF export, one instance serves every importer.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs;
using FENROBEX.Client.OverviewModule.Views.Dialogs;
using FENROBEX.Client.OverviewModule.Views.Overview;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Wizards;

namespace FENROBEX.Client.OverviewModule.Controllers
{
    [Export(typeof(IOverviewController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class OverviewController : IOverviewController
    {

        /// <summary>
        /// These service references are set only in the constructor and handed to the dialog view
        /// models; the class holds no other state.
        /// </summary>
        IDataService _dataservice;
        ICommunicationService _communicationService;
        IEventAggregator _eventAggregator;
        IConfigurationService _configurationService;
        ILicenseService _licenseService;
        IRealTimeDataService _rtService;
        [ImportingConstructor]
        public OverviewController(IDataService dataservice, ICommunicationService communicationService, IEventAggregator eventAggregator,
            IConfigurationService configurationService, ILicenseService licenseService,
            IRealTimeDataService rtService
            )
        {
            _dataservice = dataservice;
            _communicationService = communicationService;
            _eventAggregator = eventAggregator;
            _configurationService = configurationService;
            _licenseService = licenseService;
            _rtService = rtService;

            // Both delegates are bound to this instance's private methods, and because the setters
            // are private they stay fixed after construction.
            AddRemoveRTParameters =  new Action<Dictionary<ServerCompositeKey, IEnumerable<Guid>>>(SelectUnselectRealTimeParameters);
            AddRemoveElectricalDiagramRTParameters = new Func<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>>( AddRemoveElectricalDiagramRTParametersImpl);
        }

        /// <summary>
        /// The input dictionary is the current selection per component; the returned dictionary
        /// replaces it, with null meaning keep nothing new.
        /// </summary>
        public Func<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> AddRemoveElectricalDiagramRTParameters { get; private set; }

        public Action<Dictionary<ServerCompositeKey, IEnumerable<Guid>>> AddRemoveRTParameters
        {
            get; private set;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or throws, and otherwise the chosen parameters
        /// per component. Callers must tell null apart from an empty result.
        /// </summary>
        private Dictionary<Guid, IEnumerable<MeasurementParameterBase>> AddRemoveElectricalDiagramRTParametersImpl(ServerCompositeKey serverKey, Dictionary<Guid,IEnumerable<MeasurementParameterBase>> selectedCompsAndParams)
        {
            Dictionary<Guid, IEnumerable<MeasurementParameterBase>> result = new Dictionary<Guid, IEnumerable<MeasurementParameterBase>>();
            try
            {
                AddRemoveMultiComponentsParametersDialog d = new AddRemoveMultiComponentsParametersDialog();
                // The existing selection goes into the view model, so the dialog opens with those
                // parameters already marked.
                SelectRealTimeMulticomponentParamsViewModel vm = new SelectRealTimeMulticomponentParamsViewModel(serverKey, _eventAggregator, _configurationService,_dataservice,selectedCompsAndParams);
                d.DataContext = vm;
                 // ShowDialog blocks until the dialog closes, so IsCanceled and
                 // GetSelectedParameters are read only after the user has finished.
                 d.ShowDialog();
                if (vm.IsCanceled)
                {

                    return null;
                }

                // The view model's own selection is returned as is. A confirmed dialog with
                // nothing chosen can give an empty dictionary, which differs from the null
                // returned on cancel.
                result = vm.GetSelectedParameters() ;
            }
            catch (Exception e)
            {
                result = null;
                UILoggerUtils.LogException(e);
            }

            return result;

        }
        private void SelectUnselectRealTimeParameters(Dictionary<ServerCompositeKey, IEnumerable<Guid>> serversAndcomponents)
        {

            List<IEnumerable<MeasurementParameterBase>> rtPars = new List<IEnumerable<MeasurementParameterBase>>();
            // Maps each server to its components and their parameter lists; one server with two
            // component ids yields one outer entry holding two inner entries.
            Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> pars = new Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>>();


            // This queries each component's parameter list before the dialog opens. A component
            // listed twice under one server makes Add throw outside the try block.
            foreach (KeyValuePair<ServerCompositeKey, IEnumerable<Guid>> serv in serversAndcomponents)
            {
                Dictionary<Guid, IEnumerable<MeasurementParameterBase>> d = new Dictionary<Guid, IEnumerable<MeasurementParameterBase>>();
                foreach (Guid c in serv.Value)
                {
                    IEnumerable<MeasurementParameterBase> rtPs = _rtService.GetListOfParametersFromComponent(serv.Key, c);
                    d.Add(c, rtPs);
                }
                // The indexer is used here, so a server key seen again would overwrite the earlier
                // entry instead of throwing.
                pars[serv.Key] = d;
            }

            

            try
            {
                // The view model receives the whole server-to-component map, so a single dialog
                // covers every server passed in.
                SelectRealtimeParametersViewModel vm = new SelectRealtimeParametersViewModel(_eventAggregator,pars,_configurationService);

                AddRemoveParametersDialog d = new AddRemoveParametersDialog();
                d.DataContext = vm;
                d.ShowDialog();
                // Cancel and confirm both end the method here. Any applying of the selection
                // happens inside the view model.
                if (vm.IsCanceled)
                {

                    return;
                }
            }
            catch(Exception e)
            {
                UILoggerUtils.LogException(e);
            }

        }


        public void ShowConfigureTagsDialog(Infrastructers.ViewModels.ComponentsTree.ServerTreeItemViewModel selectedServer, IEnumerable<Infrastructers.ViewModels.ComponentsTree.TreeItemViewModel> rootServers)
        {
            try
            {
                ConfigureTagsForOverviewTreeListViewModule vm = new ConfigureTagsForOverviewTreeListViewModule(selectedServer, rootServers);
                ConfigureTagsForOverviewTreeListView view = new ConfigureTagsForOverviewTreeListView();
                view.DataContext = vm;
                // The dialog's return value is not checked; any changes happen through the view
                // model while the dialog is open.
                view.ShowDialog();
            }

            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Returns OK_0 only when the dialog closes with a true result. Cancel, close and
        /// exceptions all give Remote_Operation_Failed_253.
        /// </summary>
        public PQZStatus ShowConfigureEventsDialog()
        {
            try
            {
                CompensationSystemSaveEventsConfigurationViewModel vm = new CompensationSystemSaveEventsConfigurationViewModel();
                CompensationSystemSaveEventsConfigurationDialog d = new CompensationSystemSaveEventsConfigurationDialog();
                d.DataContext = vm;
                // ShowDialog returns a nullable bool, so a null result, like false, falls through
                // to the failure status.
                if (d.ShowDialog() == true)
                {
                    return PQZStatus.OK;
                }
            }

            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            return PQZStatus.Remote_Operation_Failed_253;

        }


    
        /// <summary>
        /// Nothing here catches exceptions, so any failure from the dialog reaches the caller. The
        /// save delegate is handed to the view model and is not invoked here.
        /// </summary>
        public Infrastructers.Enums.SaveConfigurationResultState SaveMapConfigurationDialog(Func<Task<FENROBEX.Data.Common.PQZStatus>> save)
        {
            // The save delegate is stored by the view model, which decides if and when to run it.
            SaveMapConfigurationsDialogsViewModel vm = new SaveMapConfigurationsDialogsViewModel(save);
            SaveConfigurationDialog d = new SaveConfigurationDialog();
            d.DataContext = vm;
            d.ShowDialog();
            // Result is read after the modal dialog closes, so it reflects whatever the view model
            // set while the dialog was open.
            return vm.Result;


        }
    }
}
