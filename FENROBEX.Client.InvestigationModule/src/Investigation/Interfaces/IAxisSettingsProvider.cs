/*
 * Gets auto or current axis settings and applies new ones per units code; isAxisY defaults to
 * true, selecting the Y axis.
 */
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Investigation.Interfaces {
    public interface IAxisSettingsProvider {
        AxisSettings GetAxisAutoSettings(string unitsCode, bool isAxisY = true);
        AxisSettings GetAxisCurrentSettings(string unitsCode, bool isAxisY = true);
        void ApplyAxisSettings(string unitCode, AxisSettings axisSettings, bool isAxisY = true);
    }
}
