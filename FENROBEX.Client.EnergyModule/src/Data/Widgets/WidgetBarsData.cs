/*
 * Holds parameter selections for bar and pie chart widgets and keeps them in line with billing
 * configurations. A selection may carry a charge view model. UpdateChargeData hands it a billing
 * and, when that yields a charge, rebuilds the measurement parameter from the charge while keeping
 * the old sync interval and feeder number. WidgetBarsData runs this for every billing over every
 * selection and exposes the resulting parameters as base types. The ToString overrides build a
 * translated summary of the grouping choices.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Translator;
using FENROBEX.CommonUI.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.Data.Widgets
{
    public class SelectedParametersData
    {
        public EnergyParameterType? ParameterGroup { get; set; }
        public NetworkFeederMeasurementParameter MeasurementParameter { get; set; }
        public BaseNamedViewModel PhaseCharge { get; set; }

        /// <summary>
        /// Only a ChargeViewModel phase charge triggers an update; a null or other phase charge
        /// leaves the selection untouched.
        /// </summary>
        public void UpdateChargeData(TOUConfigurationData billing)
        {
            if (PhaseCharge is ViewModel.Wizard.Widgets.ChargeViewModel)
            {
                var chargeVM = PhaseCharge as ViewModel.Wizard.Widgets.ChargeViewModel;

                chargeVM.SetCharge(billing);
                // If the billing yields no charge, the previous measurement parameter is kept.
                if (chargeVM.Charge == null)
                {
                    return;
                }

                // A selection with no measurement parameter has no sync interval or feeder number
                // to carry over, so it stays null.
                if (MeasurementParameter != null)
                {
                    MeasurementParameter = EnergyUtils.CreateParameterByCharge(MeasurementParameter.SyncInterval, MeasurementParameter.FeederNumber, chargeVM.Charge);
                }
            }
        }
    }

    public class BarsSelectedParametersData : SelectedParametersData
    {
        public WidgetParameterArrangement? GroupedBy { get; set; }
        public WidgetParameterArrangement? PivotBy { get; set; }
        public WidgetParameterArrangement? Display { get; set; }

        /// <summary>
        /// Each label is always added, and its value follows only when set. Example: with group X
        /// and only GroupedBy Y set, the default texts give "X: Grouped By - Y, Pivot ByDisplay".
        /// </summary>
        public override string ToString()
        {
            string ret = string.Empty;
            if (ParameterGroup.HasValue)
            {
                ret += ParameterGroup.Value.Description() + ": ";
            }
            ret += TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_WidgetBilling_GroupedBy", "Grouped By");
            if (GroupedBy.HasValue)
            {
                ret += " - " + GroupedBy.Value.Description() + ", ";
            }

            ret += TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_WidgetBilling_PivotBy", "Pivot By");
            if (PivotBy.HasValue)
            {
                ret += " - " + PivotBy.Value.Description() + ", ";
            }

            ret += TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_WidgetBilling_Display", "Display");
            if (Display.HasValue)
            {
                ret += " - " + Display.Value.Description();
            }
            return ret;
        }
    }
    public class PieSelectedParametersData : SelectedParametersData
    {
        public WidgetParameterArrangement? GroupedBy { get; set; }
        /// <summary>
        /// Shows only the parameter group and the grouping; the ", " after the grouping value stays
        /// at the end.
        /// </summary>
        public override string ToString()
        {
            string ret = string.Empty;
            if (ParameterGroup.HasValue)
            {
                ret += ParameterGroup.Value.Description() + ": ";
            }
            ret += TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_WidgetBilling_GroupedBy", "Grouped By - ");
            if (GroupedBy.HasValue)
            {
                ret += " - " + GroupedBy.Value.Description() + ", ";
            }

            return ret;
        }
    }
    public class WidgetBarsData : WidgetChartData
    {
        public List<BarsSelectedParametersData> SelectedParameters { get; internal set; } = new List<BarsSelectedParametersData>();
        public bool RotateAxes { get; internal set; }

        /// <summary>
        /// Each selection is updated once per billing in list order, so a later billing can replace
        /// a parameter built from an earlier one; an empty list changes nothing.
        /// </summary>
        public override void UpdateData(List<TOUConfigurationData> billings)
        {
            foreach (var billing in billings)
            {
                foreach (var p in SelectedParameters)
                {
                    p.UpdateChargeData(billing);
                }
            }
        }

        /// <summary>
        /// Returns one entry per selection in order, with a null entry where a selection has no
        /// measurement parameter.
        /// </summary>
        public override List<MeasurementParameterBase> GetSelectedParameters()
        {
            return SelectedParameters.Select(x => x.MeasurementParameter).ToList().ConvertAll(x => (MeasurementParameterBase)x);
        }
    }
}
