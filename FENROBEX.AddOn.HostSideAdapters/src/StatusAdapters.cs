using System;
using System.Collections.Generic;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Contracts.Tasks;
using FENROBEX.AddOn.HostView;
using FENROBEX.AddOn.HostView.Converter;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.AddOn.HostView.Tasks.Events;

namespace FENROBEX.AddOn.HostSideAdapters
{
    /// <summary>
    /// Turns the data that crosses the pipeline into the host view's statuses, states and outputs. A code is
    /// matched by name; one the host view lacks becomes its NotDefined (a converter's: Fail). A null stays null.
    /// </summary>
    internal static class StatusAdapters
    {
        public static HostView.IOperationStatus ContractToGatewayView(OperationStatusData status)
        {
            return status == null ? null : new GatewayOperationStatus(CodeOf(status.Code, StatusCode.NotDefined), status.Description);
        }

        public static HostView.Converter.IOperationStatus ContractToConverterView(OperationStatusData status)
        {
            return status == null ? null : new ConverterOperationStatus(CodeOf(status.Code, ConverterRecordCode.Fail), status.Description);
        }

        public static HostView.Tasks.IOperationStatus ContractToTaskView(OperationStatusData status)
        {
            return status == null ? null : new TaskOperationStatus(CodeOf(status.Code, OperationCode.NotDefined), status.Description);
        }

        public static ITaskState ContractToView(TaskStateData state)
        {
            return state == null ? null : new TaskState(state, CodeOf(state.StateCode, TaskStateCode.NotDefined));
        }

        public static IOutput ContractToView(OutputData output)
        {
            return output == null ? null : new TaskOutput(output);
        }

        private static T CodeOf<T>(string name, T unknown) where T : struct
        {
            T code;
            return name != null && Enum.TryParse(name, out code) && Enum.IsDefined(typeof(T), code) ? code : unknown;
        }

        private sealed class GatewayOperationStatus : HostView.IOperationStatus
        {
            public GatewayOperationStatus(StatusCode statusCode, string statusDescription)
            {
                StatusCode = statusCode;
                StatusDescription = statusDescription;
            }

            public StatusCode StatusCode { get; private set; }

            public string StatusDescription { get; private set; }
        }

        private sealed class ConverterOperationStatus : HostView.Converter.IOperationStatus
        {
            public ConverterOperationStatus(ConverterRecordCode statusCode, string statusDescription)
            {
                StatusCode = statusCode;
                StatusDescription = statusDescription;
            }

            public ConverterRecordCode StatusCode { get; private set; }

            public string StatusDescription { get; private set; }
        }

        private sealed class TaskOperationStatus : HostView.Tasks.IOperationStatus
        {
            public TaskOperationStatus(OperationCode statusCode, string description)
            {
                StatusCode = statusCode;
                Description = description;
            }

            public OperationCode StatusCode { get; private set; }

            public string Description { get; private set; }
        }

        private sealed class TaskState : ITaskState
        {
            private readonly TaskStateData _state;

            public TaskState(TaskStateData state, TaskStateCode stateCode)
            {
                _state = state;
                StateCode = stateCode;
            }

            public TaskStateCode StateCode { get; private set; }

            public string Description
            {
                get { return _state.Description; }
            }

            public double Progress
            {
                get { return _state.Progress; }
            }

            public Guid TaskID
            {
                get { return _state.TaskID; }
            }

            public string AdditionalData
            {
                get { return _state.AdditionalData; }
            }

            public string SMSNotificationMessage
            {
                get { return _state.SMSNotificationMessage; }
            }

            public string EmailNotificationMessage
            {
                get { return _state.EmailNotificationMessage; }
            }
        }

        private sealed class TaskOutput : IOutput
        {
            private readonly OutputData _output;

            public TaskOutput(OutputData output)
            {
                _output = output;
            }

            public string FullPath
            {
                get { return _output.FullPath; }
            }

            public string OutputType
            {
                get { return _output.OutputType; }
            }

            public IEnumerable<Guid> RelatedComponents
            {
                get { return _output.RelatedComponents; }
            }
        }
    }

    /// <summary>The host view's event arguments (abstract there) for a state that crossed the pipeline.</summary>
    internal sealed class TaskStateChangedArgs : TaskStateChangendArgs
    {
        private readonly ITaskState _taskState;

        public TaskStateChangedArgs(ITaskState taskState)
        {
            _taskState = taskState;
        }

        public override ITaskState TaskState
        {
            get { return _taskState; }
        }
    }
}
