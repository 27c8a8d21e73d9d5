/*
 * A chart-manipulation payload describing a new investigation built from a start and end time. It
 * also carries lists of measurement parameters grouped by chart display type. The constructor
 * calls the parameterless base and then fills every property.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using TelroLor;

namespace FENROBEX.Client.Infrastructers.Events
{
    public class CreateInvestigationBasedOnParametersArgs : InvestigationEvents.ChartManipulationEventArgsBase
    {
        public CreateInvestigationBasedOnParametersArgs(PQZDateTime start, PQZDateTime end, 
            Dictionary<ChartDisplayType, List<MeasurementParameterBase>> parameters)
            : base()
        {
            // Set to false on construction, which marks this payload as built from parameters
            // rather than from an existing investigation.
            IsBasedOnExistingInvestigation = false;
            Start = start;
            End = end;
            Parmameters = parameters;
        }

        public Dictionary<ChartDisplayType, List<MeasurementParameterBase>> Parmameters { get; set; }

        public PQZDateTime Start { get; private set; }

        public PQZDateTime End { get; private set; }
    }
}
