/*
 * Fills a wizard page with the chart types available for the investigation being built, then
 * stores the chosen type back on the shared AddInvestigationDataSource. InitData must run before
 * the page is shown: it resets the stored type to Default, clears the options and fills the list
 * according to the data source's ViewDisplayType. Historical views get a fixed list plus options
 * gated by the security service, a workspace setting and the wizard type. Real-time views get a
 * list narrowed by the unit types of the selected components. SaveData writes the current choice
 * to ChartType, and CleanUp resets it to Default.
 */
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.Infrastructers;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectChartDisplayTypePageViewModel : SelectPageViewModel<ChartDisplayType>
    {
        /// <summary>
        /// Shared with the rest of the wizard. ViewDisplayType and SelectedComponents are read from
        /// it, and ChartType is written to it.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;
        private InvestigationWizardType _wizardType;
        private ISecurityService _securityServer;
        private IInvestigationService _investigationService;

        public SelectChartDisplayTypePageViewModel(AddInvestigationDataSource addInvestigationDataSource, InvestigationWizardType wizardType, IInvestigationService investigationService)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectChartType", "Chart Type"))
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            _wizardType = wizardType;

            IServiceLocator locator = ServiceLocator.Current;
            // Resolved once at construction and used only by InitHistoricalCharts. A failure
            // there, including a null service, is caught and logged by that method's try block.
            _securityServer = locator.GetInstance<ISecurityService>();

            _investigationService = investigationService;
        }

        /// <summary>
        /// get currently selected value
        /// </summary>
        public ChartDisplayType SelectedValue
        {
            get
            {
                return GetValue().Value;
            }
        }

        public override void CleanUp()
        {
            if (_addInvestigationDataSource != null)
            {
                // Puts the shared chart type back to Default before the base page cleans up.
                _addInvestigationDataSource.ChartType = ChartDisplayType.Default;
            }

            base.CleanUp();
        }

        public override void SaveData()
        {
            if (_addInvestigationDataSource != null)
            {
                // Overwrites the Default left by CleanUp with the option that is currently
                // selected.
                _addInvestigationDataSource.ChartType = (ChartDisplayType)this.GetValue().Value;
            }
        }

        protected override void SelectedValueChanged()
        {
            // SelectedValue is computed, not stored, so bound views are told to re-read it
            // whenever the base reports a new selection.
            this.RaisePropertyChanged("SelectedValue");
        }

        public void InitData()
        {
            // Resets ChartType to Default, so the data source holds Default until SaveData runs
            // again.
            this.CleanUp();
            // Also Clear the display options, as this wizard can get called more than once
            this.Values.Clear();

            // Any display type other than Historical gets the real-time list.
            if (_addInvestigationDataSource.ViewDisplayType == ViewDisplayType.Historical)
            {
                InitHistoricalCharts();
            }
            else
            {
                InitRealTimeCharts();
            }
        }

        private void InitRealTimeCharts()
        {
            bool hasAnyChannelInVoltageMediumPlus = false;
            bool hasAnyChannelInSmartGridScopeSignals = false;
            // Starts true, so an empty selection still offers PhasorDiagram. It stays true only
            // while every resolved component has one of the three voltage unit types.
            bool hasAllChannelPlusNeutralVoltages = true;
            OptionViewModel<ChartDisplayType> viewModel;
            FENROBEX.Client.Infrastructers.Data.Component component;
            FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum unitType;
            foreach (var channelKeyValuePair in this._addInvestigationDataSource.SelectedComponents)
            {
                // The Try result is ignored, and the null check below decides. A component that
                // cannot be found, or that has no unit type, clears the all-voltages flag.
                _investigationService.GetDataService().TryGetComponent(channelKeyValuePair.Item2, out component);
                if (component != null && component.TryGetUnitType(out unitType))
                {
                    if (unitType == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SmartGridUnit)
                    {
                        // The loop does not stop here and the all-voltages flag is left as it is.
                        // This has no effect on the result, because any SmartGrid component hides
                        // every option after Power.
                        hasAnyChannelInSmartGridScopeSignals = true;
                    }
                    else if (unitType == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Channel_VoltageMediumPlus)
                    {
                        hasAnyChannelInVoltageMediumPlus = true;
                        hasAllChannelPlusNeutralVoltages = false;
                        // Once a VoltageMediumPlus component is found, only Power will be offered,
                        // so the remaining components need not be checked.
                        break;
                    }
                    else if (unitType == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Channel_Voltage ||
                             unitType == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Channel_Voltage_SpecialVirtual ||
                             unitType == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Channel_Voltage_MS)
                    {
                        // leave hasAllChannelPlusNeutralVoltages = true;
                    }
                    else
                    {
                        // Any other unit type rules out the phasor diagram but still allows Trend
                        // and NormalValues.
                        hasAllChannelPlusNeutralVoltages = false;
                    }
                }
                else
                {
                    hasAllChannelPlusNeutralVoltages = false;
                }
            }

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Power), ChartDisplayType.Power);
            viewModel.Margin = new System.Windows.Thickness(5);
            // Power is offered in every real-time case and is preselected.
            viewModel.IsSelected = true;
            this.AddValue(viewModel);

            // Worked cases: two Channel_Voltage components give Power, Trend, NormalValues and
            // PhasorDiagram. Adding one component of another unit type gives the first three only.
            // Any VoltageMediumPlus or SmartGrid component gives Power alone.
            if (!hasAnyChannelInVoltageMediumPlus && !hasAnyChannelInSmartGridScopeSignals)
            {
                viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Trend), ChartDisplayType.Trend);
                viewModel.Margin = new System.Windows.Thickness(5);

                this.AddValue(viewModel);

                viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.NormalValues), ChartDisplayType.NormalValues);
                viewModel.Margin = new System.Windows.Thickness(5);

                this.AddValue(viewModel);

                if (hasAllChannelPlusNeutralVoltages)
                {
                    viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.PhasorDiagram), ChartDisplayType.PhasorDiagram);
                    viewModel.Margin = new System.Windows.Thickness(5);

                    this.AddValue(viewModel);
                }
            }
        }

        private void InitHistoricalCharts()
        {
            OptionViewModel<ChartDisplayType> viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Line), ChartDisplayType.Line);
            viewModel.Margin = new System.Windows.Thickness(5);
            // Line is preselected, and the options are added in the order they appear in the list.
            viewModel.IsSelected = true;
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Table), ChartDisplayType.Table);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Area), ChartDisplayType.Area);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Curve), ChartDisplayType.Curve);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.MultiAxisCurves), ChartDisplayType.MultiAxisCurves);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Box), ChartDisplayType.Box);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Bar), ChartDisplayType.Bar);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            // If the first check throws, the Phasor check is skipped too. Both options are then
            // missing, but the options after the catch are still added.
            try
            {
                if (this._securityServer.IsScatterChartSupported())
                {
                    viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Scatter), ChartDisplayType.Scatter);
                    viewModel.Margin = new System.Windows.Thickness(5);
                    this.AddValue(viewModel);
                }

                if (this._securityServer.IsPhasorChartSupported())
                {
                    viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Phasor), ChartDisplayType.Phasor);
                    viewModel.Margin = new System.Windows.Thickness(5);
                    this.AddValue(viewModel);
                }
            }
            catch (System.Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.StackedBar), ChartDisplayType.StackedBar);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.PercentStackedBar), ChartDisplayType.PercentStackedBar);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);

            viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.FullStackedBar), ChartDisplayType.FullStackedBar);
            viewModel.Margin = new System.Windows.Thickness(5);
            this.AddValue(viewModel);
            // The IEEE1366 option depends on a workspace-wide investigation setting, not on the
            // security service.
            if (FENROBEXClientWorkspace.Instance.InvestigationSettings.ShowIEEE1366Chart)
            {
                viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.IEEE1366_2012), ChartDisplayType.IEEE1366_2012);
                viewModel.Margin = new System.Windows.Thickness(5);
                this.AddValue(viewModel);
            }

            // The ridgeline option is offered only for the Default and AddView wizard types.
            if (this._wizardType == InvestigationWizardType.Default || this._wizardType == InvestigationWizardType.AddView)
            {
                viewModel = new OptionViewModel<ChartDisplayType>(EnumHelper.Description(ChartDisplayType.Volt_RMS_1Cycle_Ridgeline), ChartDisplayType.Volt_RMS_1Cycle_Ridgeline);
                viewModel.Margin = new System.Windows.Thickness(5);
                this.AddValue(viewModel);
            }
        }
    }
}
