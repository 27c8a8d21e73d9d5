using System;
using System.Collections.Generic;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Tasks.UnitMaintenanceTask
{
    /// <summary>
    /// The ITask and export base members the maintenance task does not serve (written here: the part of the class
    /// that held them is missing); as in the other control tasks, they throw NotSupportedException.
    /// </summary>
    public partial class UnitMaintenanceTask
    {
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }

        protected override string GetAssemblyDirectoryName()
        {
            throw new NotSupportedException();
        }

        protected override bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            throw new NotSupportedException();
        }

        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsToRecordsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            throw new NotSupportedException();
        }

        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
            throw new NotSupportedException();
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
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

        public IEnumerable<Guid> GetProcessedComponents()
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
