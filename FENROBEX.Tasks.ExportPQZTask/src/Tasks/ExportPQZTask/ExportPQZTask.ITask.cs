using System;
using System.Collections.Generic;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Tasks.ExportPQZTask
{
    /// <summary>
    /// The ITask and BaseTask members the export tasks do not serve (written here: the part of the partial class that
    /// held them is missing); as in the other export tasks, they throw.
    /// </summary>
    public partial class ExportPQZTask
    {
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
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
