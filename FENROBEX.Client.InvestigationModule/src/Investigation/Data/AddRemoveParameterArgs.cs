/*
 * Carries one add or remove request for a measurement parameter, with its data source and original
 * SyncInterval resolution.
 */
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.Investigation.Data {
    public struct AddRemoveParameterArgs {
        public AddRemoveParameterActionType Action;
        public MeasurementParameterDataSource ParameterDataSource;
        public SyncInterval ParameterOriginalResolution;
    }
}
