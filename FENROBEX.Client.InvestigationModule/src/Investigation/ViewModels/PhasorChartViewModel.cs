/*
 * Provides the view model for a phasor chart: it always queries plain measurement data with a cut
 * count of 0 and the sub-minute flag off. UpdateData marks every series of a failed server with
 * that server's status and clears its points. For successful servers it passes each known
 * component to UpdateComponent, which validates the data, updates the time sync object and sets
 * phasor data on every parameter series.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using System.Windows.Interactivity;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Compression;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using TelroLor;
using System.Windows;
using System.ComponentModel.Composition.Primitives;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.CommonTask;
using System.Windows.Threading;
using FENROBEX.Client.InvestigationModule.Behaviors;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class PhasorChartViewModel : ParametersChartViewModel
    {
        private const int RESOLUTION_AUTO_DEFAULT_NUM_OF_POINTS = 15;

        public PhasorChartViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM) :
            base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // Registers the phasor behavior and hides the measurement parameter sorting choice for
            // this chart type.
            AvailableBehaviors = new List<Behavior> { new PhasorChartBehavior() };
            DisplayMeasurementParameterSortingTypes = false;
        }

        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            // Passes a cut count of 0 and false for the sub-minute flag. The chart's resolution
            // plays no part in its query.
            return await _investigationService.GetInvestigationViewChartMeasurementDataAsync(ParametersChartDataSource, _currentQueryCancellationTokenSource.Token, 0, false);
        }

        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> item in data)
            {
                // As in the grid chart, a failed server status is copied to every series of each
                // of its registered components, and their points are cleared.
                if (item.Status != PQZStatus.OK) //then set quality to all parameters
                {
                    HashSet<Guid> serverComponents;
                    if (_chartDataSource.TryGetServerComponents(item.Key, out serverComponents))
                    {
                        //item.Key is serverUrl
                        foreach (Guid componentID in serverComponents)
                        {
                            ComponentParametersContainer dataContainer;
                            if (ParametersChartDataSource.TryGetParameterContainer(componentID, out dataContainer))
                            {
                                foreach (MeasurementParameterDataSource parSeries in dataContainer.GetParameterDataSourceList())
                                {
                                    parSeries.Status = item.Status;
                                    parSeries.Data.Clear();
                                }
                            }
                        }
                    }
                }
                else //get data
                {
                    foreach (ObjectConfigurationContainer<Guid, IComponentData> compData in item.Configuration)
                    {
                        ComponentParametersContainer seriesContainer;
                        // Unlike the grid chart, there is no shared time vector and no percentile
                        // handling. Components not in the chart data source are ignored.
                        if (ParametersChartDataSource.TryGetParameterContainer(compData.Key, out seriesContainer))
                        {
                            UpdateComponent(seriesContainer, compData);
                        }
                    }
                }
            }
        }

        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            ComponentMeasurementParametersData mData;
            // When validation fails, the container is left untouched.
            if (!ValidateData(seriesContainer, compData, out mData))
            {
                return;
            }

            // The time sync object is updated from this component's data before any parameter gets
            // its phasor values.
            UpdateTimeSyncObject(mData);

            foreach (MeasurementParameterDataSource param in seriesContainer.GetParameterDataSourceList())
            {
                InvestigationUtils.SetPhasorData(mData, param);
            }
        }
    }
}
