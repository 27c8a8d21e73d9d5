/*
 * Pairs an add or remove action with a single XY parameter data source.
 */
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Investigation.Data {
    public struct AddRemoveScatterParameterArgs {
        public AddRemoveParameterActionType Action;
        public MeasurementParametersXYDataSource XYParameterDS;
    }
}
