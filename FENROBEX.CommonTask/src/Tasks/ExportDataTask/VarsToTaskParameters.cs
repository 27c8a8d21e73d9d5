/*
 * Names of task details such as name, version and result. The enum is internal to its assembly.
 */
namespace FENROBEX.Data.Tasks.ExportDataTask
{
    enum VarsToTaskParameters
    {
        ComponentsNames,
        TaskName,
        TaskTriggerType,
        TaskVersion,
        TaskType,
        TaskGroup,
        TaskResult
    }
}
