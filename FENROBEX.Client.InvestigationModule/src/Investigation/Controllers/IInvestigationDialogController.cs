/*
 * Defines the calls through which a caller opens dialogs and wizards and gets their results back.
 * Nearly every member is a delegate property. The caller invokes it with the current value or a
 * context object and receives what the dialog returns, for example a Color? in and a Color? out,
 * or a string in and a string out. Export members take a provider plus an ExportDataType and
 * report a PQZStatus. MaskUnmaskEvents is the only ordinary method.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Template;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Client.Investigation.Controllers {
    public interface IInvestigationDialogController {
        /// <summary>
        /// The wizard commands share AddInvestigationDataSource as input but differ in result:
        /// sequences for investigations, views and charts, one chart source for parameter editing,
        /// and one XY source for selection.
        /// </summary>
        Func<AddInvestigationDataSource, IEnumerable<InvestigationDataSource>> AddInvestigationWizardCommand { get; }
        Func<AddInvestigationDataSource, IEnumerable<InvestigationViewDataSource>> AddInvestigationViewWizardCommand { get; }
        Func<AddInvestigationDataSource, IEnumerable<ChartDataSourceBase>> AddInvestigationViewChartWizardCommand { get; }
        Func<AddInvestigationDataSource, ChartDataSourceBase> AddRemoveInvestigationParametersWizardCommand { get; }
        Func<AddInvestigationDataSource, MeasurementParametersXYDataSource> SelectParameterWizardCommand { get; }
        Func<IEnumerable<string>, IEnumerable<InvestigationDataSource>> AddInvestigationByDragAndDropFilesCommand { get; }
        Action<IEnumerable<Guid>> SaveComponentsGroupCommand { get; }
        Func<IEnumerable<Guid>> LoadComponentsGroupCommand { get; }
        Action<string, string> ShowOKMessageWindowCommand { get; }
        Func<Color?, Color?> GetColorCommand { get; }
        Func<uint, uint> GetChangeNumberOfRangesCommand { get; }
        /// <summary>
        /// Low and high arrive as two floats and return as one Tuple; the min/max variant below
        /// uses float? so either bound may be absent.
        /// </summary>
        Func<float, float, Tuple<float, float>> ChangePercentageLowHighCommand { get; }
        Func<float?, float?, Tuple<float?, float?>> SetMinMaxValuesCommand { get; }
        Func<IChartLayoutProvider, ExportDataType, PQZStatus> ExportChartDataCommand { get; }
        Func<IViewLayoutProvider, ExportDataType, PQZStatus> ExportViewDataCommand { get; }
        Func<IInvestigationLayoutProvider, ExportDataType, PQZStatus> ExportInvestigationDataCommand { get; }
        Func<IExportChartToImage, PQZStatus> ExportChartToImageCommand { get; }
        Func<string, string> RenameCommand { get; }
        /// <summary>
        /// Both return a nullable of the enum they receive, so callers must handle a null result.
        /// </summary>
        Func<CyclicHistogramAxisYScalingType, CyclicHistogramAxisYScalingType?> GetYScaleTypeCommand { get; }
        Func<CyclicHistogramGridLinesSpacingEnum, CyclicHistogramGridLinesSpacingEnum?> ChangeGridLinesSpacingCommand { get; }
        Func<ConfigurationParameterAndValueContainer, bool, bool, SupportedFileFormatType, FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> DisplayPresetConfigurationWindowCommand { get; }
        Action<InvestigationViewDataSource> SaveInvestigationViewAsTemplateCommand { get; }
        Action<string, IAxisSettingsProvider, bool> AxisSettingsCommand { get; }
        Func<float> SetLimitValueCommand { get; }
        Func<int> SetNumberBins { get; }
        Func<int, int> SetMaxEventsToDisplayCommand { get; }
        Func<double, double> FilterEventsByComponentDataAvailabilityCommand { get; }
        Func<AddInvestigationDataSource, IEnumerable<Tuple<string, Guid>>> AddComponentsToExistingInvestigationCommand { get; }
        Func<TemplateBase, bool> DeleteTemplateCommand { get; }
        /// <summary>
        /// setUnsetMask is one flag applied to the whole list of selected events in a single call.
        /// </summary>
        PQZStatus MaskUnmaskEvents(List<Tuple<string, Guid, long>> selectedEvents, bool setUnsetMask);
        Func<Tuple<CalculationBase, double>, Tuple<CalculationBase, double>> GetPercentileConfigurationsChartDataCommand { get; }
    }
}
