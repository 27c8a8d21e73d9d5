using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Contracts.Tasks;
using FENROBEX.AddOn.Views.Tasks;
using System.Linq;

namespace FENROBEX.AddOn.AddInSideAdapters
{
    /// <summary>
    /// Turns the add-in view's statuses, states and outputs into the data that crosses the pipeline; a null
    /// stays null.
    /// </summary>
    internal static class StatusAdapters
    {
        public static OperationStatusData ViewToContract(Views.IOperationStatus status)
        {
            return status == null ? null : new OperationStatusData(status.StatusCode.ToString(), status.StatusDescription);
        }

        public static OperationStatusData ViewToContract(Views.Converter.IOperationStatus status)
        {
            return status == null ? null : new OperationStatusData(status.Code.ToString(), status.Description);
        }

        public static OperationStatusData ViewToContract(Views.Tasks.IOperationStatus status)
        {
            return status == null ? null : new OperationStatusData(status.StatusCode.ToString(), status.Description);
        }

        public static TaskStateData ViewToContract(ITaskState state)
        {
            if (state == null)
            {
                return null;
            }
            return new TaskStateData
            {
                StateCode = state.StateCode.ToString(),
                Description = state.Description,
                Progress = state.Progress,
                Type = state.Type,
                Name = state.Name,
                TaskID = state.TaskID,
                AdditionalData = state.AdditionalData,
                SMSNotificationMessage = state.SMSNotificationMessage,
                EmailNotificationMessage = state.EmailNotificationMessage
            };
        }

        public static OutputData ViewToContract(IOutput output)
        {
            if (output == null)
            {
                return null;
            }
            return new OutputData
            {
                FullPath = output.OutputFullName,
                OutputType = output.OutputType,
                RelatedComponents = output.RelatedComponents == null ? null : output.RelatedComponents.ToArray()
            };
        }
    }
}
