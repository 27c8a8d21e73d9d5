using System;
using System.Collections.Generic;
using System.Diagnostics;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Tasks.FaultLocationTasks
{
    /// <summary>
    /// The ITask and base task members the fault location task does not serve (written here: the part of the class
    /// that held them is missing); as in the other tasks, they throw NotSupportedException. The task takes its event
    /// and its waveforms from the server itself (Run).
    /// </summary>
    public partial class FaultLocationTask
    {
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }

        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
            throw new NotSupportedException();
        }

        protected override Dictionary<Guid, SystemElectricalMappingByTime> GetElectricalMapFromServer(long startTime, long endTime, IEnumerable<Guid> comps)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A task setting the configuration lacks: logged as the reason the input was refused.
        /// </summary>
        private void SetInvalidinputResult(string parameterName)
        {
            WriteLog("Input parsing:Missing " + parameterName, EventLogEntryType.Error);
        }

        public IOperationStatus Suspend()
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Resume()
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Notify(string request)
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Notify(byte[] request)
        {
            throw new NotSupportedException();
        }

        public string Request(string request)
        {
            throw new NotSupportedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotSupportedException();
        }
    }
}
