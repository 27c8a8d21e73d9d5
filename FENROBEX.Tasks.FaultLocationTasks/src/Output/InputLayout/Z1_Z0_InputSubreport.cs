using DevExpress.XtraReports.UI;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.FaultLocationTasks.Output.InputLayout
{
    /// <summary>
    /// The line setting entered as Z1 and Z0 (amplitude and angle each), as K_ZInput shows K and Z (written here:
    /// the part that held the subreport is missing).
    /// </summary>
    public class Z1_Z0_InputSubreport : XtraReport
    {
        public Z1_Z0_InputSubreport(double z1, double z1angle, double z0, double z0angle)
        {
            var decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            string degrees = EnumHelper.Description(UnitsEnum.STD_DEGREES);
            var detail = new DetailBand { HeightF = 75F };
            detail.Controls.Add(Label(0, 10F, TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_Z1_Caption", "Z1:")));
            detail.Controls.Add(Label(200F, 10F, NumericFormatUtils.Format(z1, "Ω", culture, decimalPlaces)));
            detail.Controls.Add(Label(400F, 10F, NumericFormatUtils.Format(z1angle, degrees, culture, decimalPlaces)));
            detail.Controls.Add(Label(0, 40F, TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_Z0_Caption", "Z0:")));
            detail.Controls.Add(Label(200F, 40F, NumericFormatUtils.Format(z0, "Ω", culture, decimalPlaces)));
            detail.Controls.Add(Label(400F, 40F, NumericFormatUtils.Format(z0angle, degrees, culture, decimalPlaces)));
            Bands.Add(detail);
        }

        private static XRLabel Label(float x, float y, string text)
        {
            return new XRLabel { Text = text, LocationFloat = new DevExpress.Utils.PointFloat(x, y), SizeF = new System.Drawing.SizeF(150F, 23F) };
        }
    }
}
