/*
 * Updates a real-time waveform chart: each new sample replaces the waveform shown by every series
 * of a component. UpdateComponent reads WaveForm points for each parameter data source and records
 * their status. Data and nominal are written only when that status is OK, so a failed update
 * leaves the last waveform on screen. ShowHideAxisXArgs is an event argument that carries one
 * flag, set in its constructor.
 */
using System.Linq;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using System.Collections.Generic;
using TelroLor;
using FENROBEX.Client.Investigation.Behaviors.Chart;
using System.Windows.Interactivity;
using System;
using System.Windows.Threading;
using System.Windows;

using FENROBEX.Client.Investigation.ViewModels;


using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Enums;
using static FENROBEX.CommonUI.Data.ChartDataSourceBase;
using Point = FENROBEX.CommonUI.Data.Point;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class RealTimeWaveFormChartViewModel : RealTimeChartViewModelBase
    {
        RealTimeInvestigationViewViewModel _parentRealTimeInvestigationViewVM;


        #region C`tor
        public RealTimeWaveFormChartViewModel(IEventAggregator eventAggregator,
                                         ILoggerFacade logger,
                                         IInvestigationService investigationService,
                                         IInvestigationDialogController investigationDialogController,
                                         ChartDataSourceBase chartDataSource,
                                         InvestigationViewViewModelBase parentInvestigationViewVM) : base(eventAggregator, logger,
                                                                                               investigationService,
                                                                                               investigationDialogController,
                                                                                               chartDataSource, parentInvestigationViewVM)
        {
            AvailableBehaviors = new List<Behavior>() { new RealTimeWaveformBehavior() };
            // Null when the parent view model is not a RealTimeInvestigationViewViewModel, because
            // of the as-cast.
            _parentRealTimeInvestigationViewVM = parentInvestigationViewVM as RealTimeInvestigationViewViewModel;
        }
        #endregion

        
        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            Tuple<PQZStatus, List<Point>> actPointsResultant;

            ComponentMeasurementParametersData measurementData;
            // Returns without any change when ValidateData rejects the data.
            if (!ValidateData(seriesContainer, compData, out measurementData))
                return;

            foreach (MeasurementParameterDataSource actParameterSource in seriesContainer.GetParameterDataSourceList())
            {
                
                SeriesData seriesDataWaveForm = actParameterSource.Data as SeriesData;

                actPointsResultant = GetPoints(measurementData, actParameterSource.Parameter, QuantityEnum.WaveForm);
                // The status is written for every parameter, including failed ones, so the series
                // status can change while its drawn data does not.
                actParameterSource.Status = actPointsResultant.Item1;
                var actPoints = actPointsResultant.Item2;

                if (actPointsResultant.Item1 == PQZStatus.OK)
                {
                    // The point cap equals the number of points received, so the whole waveform is
                    // kept in each update.
                    seriesDataWaveForm.AssignData(actPoints, null, true, actPointsResultant.Item2.Count);
                    seriesDataWaveForm.Nominal = GetNominal(measurementData, actParameterSource.Parameter, QuantityEnum.WaveForm);
                }

            }
        }

        public virtual RealTimeInvestigationViewViewModel ParentRTInvestigationView
        {
            // Returns the field set in the constructor, which is null when the parent is of
            // another type.
            get { return _parentRealTimeInvestigationViewVM; }
        }

        public void EnableDisableZoom(bool enable)
        {
            // Only RealTimeWaveformBehavior entries receive the zoom switch.
            foreach (Behavior actBehavior in AvailableBehaviors)
            {
                RealTimeWaveformBehavior seriesBehaviuor = actBehavior as RealTimeWaveformBehavior;
                if (seriesBehaviuor != null)
                {
                    seriesBehaviuor.EnableDisableChartNavigationZoom(enable);
                }
            }
        }
    }


    #region EventArgs

    /// <summary>
    /// Event data with one read-only flag, IsLast, fixed when the object is created.
    /// </summary>
    public class ShowHideAxisXArgs : EventArgs
    {
        public ShowHideAxisXArgs(Boolean isLast)
        {
            this.IsLast = isLast;
        }

        public Boolean IsLast { get; private set; }
    }
    #endregion EventArgs
}
