/*
 * Declares the steps of a task-adding wizard and the attribute names of task-type XML properties.
 */
using System;

namespace FENROBEX.Client.Schedule.ViewModels.Tasks.Emuns
{
    internal enum AddTaskWizardState
    {
        SelectTaskGroup,
        SelectTaskType,
        RunTaskUI
    }

    public enum TaskTypePropertiesXMLAttributes
    {
        Group,
        Code,
        Version,
        Type,
        Details
    }
}
