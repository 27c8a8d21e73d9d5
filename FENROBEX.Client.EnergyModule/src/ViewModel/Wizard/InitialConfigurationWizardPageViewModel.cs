/*
 * Backs the first page of the new-dashboard flow, where the user names the dashboard, picks a
 * resolution and a sub-resolution, and gives custom dates for Custom. The name, sub-resolution and
 * dates are written straight to the shared CustomDashboardDatasource. Choosing a resolution
 * rebuilds the sub-resolution choices and selects the first one. IsValid checks that the chosen
 * sub-resolution belongs to the current choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.ViewModels.Wizard;
using System.Windows;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class InitialConfigurationWizardPageViewModel : WizardPageBase
    {
        /// <summary>
        /// Kept here as well as on the dashboard; only the Resolution setter keeps the two in step.
        /// </summary>
        private Resolution _resolution;
        private CustomDashboardDatasource _customDashboardDatasource;
        private WidgetDataSource _widgetDataSource;

        /// <summary>
        /// Local copies for binding. They start at DateTime's default and are not read back from
        /// the dashboard.
        /// </summary>
        private DateTime _customStart;
        private DateTime _customEnd;

        /// <summary>
        /// Without a widget source, the Resolution setter runs for Day: it fills Today and
        /// Yesterday, writes Day to the dashboard and selects Today. Otherwise the dashboard's
        /// stored resolution is adopted without the setter, and a None sub-resolution is replaced
        /// by the first option. AddEnergyWizardViewModel always passes a non-null source, so it
        /// takes this second branch.
        /// </summary>
        public InitialConfigurationWizardPageViewModel(CustomDashboardDatasource customDashboardDatasource, 
            WidgetDataSource widgetDataSource) :
            base(TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_AddEnergyWizard_EnergyInitialConfiguration", "Energy Initial Configuration"))
        {
            this._customDashboardDatasource = customDashboardDatasource;

            if (widgetDataSource == null)
            {
                _widgetDataSource = new WidgetDataSource(true);
                this.Resolution = Resolution.Day;

            }
            else
            {
                _widgetDataSource = widgetDataSource;
                this._resolution = customDashboardDatasource.Resolution.Resolution;
                // The stored resolution must be one of the five in ResolutionOptions; any other
                // value gives null options, and First would then throw.
                this.SubResolutionOptions = this.CreateSubResolutionOptionsPerResolution(customDashboardDatasource.Resolution.Resolution);

                if (customDashboardDatasource.Resolution.SubResolution == Resolution.None)
                {
                    customDashboardDatasource.Resolution.SubResolution = (Resolution)this.SubResolutionOptions.First().Value;
                }
            }
        }

        #region Public Properties


        /// <summary>
        /// Builds a new list on each get. The relative periods and CustomPeriod are offered only as
        /// sub-resolutions.
        /// </summary>
        public IEnumerable<ValueAndDescription> ResolutionOptions
        {
            get
            {
                return EnumHelper.GetValuesAndDescriptions<Resolution>(
                    new List<Resolution>
                    {
                        Resolution.Day, 
                        Resolution.Week,
                        Resolution.Month, 
                        Resolution.Year, 
                        Resolution.Custom
                    });
            }
        }

        public IEnumerable<ValueAndDescription> SubResolutionOptions{ get; set; }

        public string EnergyName
        {
            get
            {
                return this._customDashboardDatasource.Name;
            }
            set
            {
                this._customDashboardDatasource.Name = value;
            }
        }

        public Resolution Resolution
        {
            get
            {
                return this._resolution;
            }
            // Order matters: the options are rebuilt and announced before SubResolution is reset
            // to their first entry, so the bound list already holds it. For example, Week gives
            // Last7Days, ThisWeek and LastWeek and selects Last7Days. No change is raised for
            // Resolution itself.
            set
            {
                this._resolution = value;
                this.SubResolutionOptions = CreateSubResolutionOptionsPerResolution(value);
                this._customDashboardDatasource.Resolution.Resolution = value;
                this.RaisePropertyChanged("SubResolutionOptions");

                this.SubResolution = (Resolution)this.SubResolutionOptions.First().Value;
            }
        }

        /// <summary>
        /// Has no local field; reads and writes the dashboard's Resolution object directly.
        /// </summary>
        public Resolution SubResolution
        {
            get
            {
                return this._customDashboardDatasource.Resolution.SubResolution;
            }
            set
            {
                this._customDashboardDatasource.Resolution.SubResolution = value;
                RaisePropertyChanged("SubResolution");
            }
        }
        public DateTime CustomStartDate
        {
            get
            {
                return this._customStart;
            }
            // Stores the DateTime for binding and a PQZDateTime wrapper on the dashboard; no
            // change notification is raised.
            set
            {
                this._customStart = value;
                this._customDashboardDatasource.Resolution.CustomStart = new PQZDateTime(value);
            }
        }

        public DateTime CustomEndDate
        {
            get
            {
                return this._customEnd;
            }
            set
            {
                this._customEnd = value;
                this._customDashboardDatasource.Resolution.CustomEnd = new PQZDateTime(value);
            }
        }

        /// <summary>
        /// Not computed here; IsValid consults it only when Resolution is Custom.
        /// </summary>
        public bool IsDateTimeRangeValid { get; set; } 
        #endregion

        #region Private Methods
        /// <summary>
        /// Maps a resolution to its allowed sub-resolutions; any other value, such as None, yields
        /// null.
        /// </summary>
        private IEnumerable<ValueAndDescription> CreateSubResolutionOptionsPerResolution(Resolution value)
        {
            switch (value)
            {
                case Resolution.Day:
                    return EnumHelper.GetValuesAndDescriptions<Resolution>(new List<Resolution> { Resolution.Today, Resolution.Yesterday });
                case Resolution.Week:
                    return EnumHelper.GetValuesAndDescriptions<Resolution>(new List<Resolution> { Resolution.Last7Days, Resolution.ThisWeek, Resolution.LastWeek });
                case Resolution.Month:
                    return EnumHelper.GetValuesAndDescriptions<Resolution>(new List<Resolution> { Resolution.Last30Days, Resolution.ThisMonth, Resolution.LastMonth });
                case Resolution.Year:
                    return EnumHelper.GetValuesAndDescriptions<Resolution>(new List<Resolution> { Resolution.Last12Month, Resolution.ThisYear, Resolution.LastYear });
                case Resolution.Custom:
                    return EnumHelper.GetValuesAndDescriptions<Resolution>(new List<Resolution> { Resolution.CustomPeriod });
                default:
                    return null;
            }
        } 
        #endregion

        #region Base

        /// <summary>
        /// Example: Month with SubResolution Today fails, because Today is not among Last30Days,
        /// ThisMonth and LastMonth. An empty name also fails.
        /// </summary>
        public override bool IsValid()
        {
            var baseValidation = base.IsValid() && !string.IsNullOrEmpty(EnergyName) && 
                SubResolutionOptions.Any(x => (Resolution)x.Value == SubResolution);

            if (Resolution == Resolution.Custom)
            {
                return baseValidation && IsDateTimeRangeValid;
            }

            return baseValidation;
        }

        #endregion

    }

}
