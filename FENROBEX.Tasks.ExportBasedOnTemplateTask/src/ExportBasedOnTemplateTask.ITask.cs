using System;
using System.Collections.Generic;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask
{
    /// <summary>
    /// The ITask and BaseTask members the export task does not serve (written here: the part of the class that held
    /// them is missing); as in the other export tasks, they throw.
    /// </summary>
    public partial class ExportBasedOnTemplateTask
    {
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotImplementedException();
        }

        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Suspend()
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Resume()
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Notify(string request)
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Notify(byte[] request)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Guid> GetProcessedComponents()
        {
            throw new NotImplementedException();
        }

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }
    }
}
