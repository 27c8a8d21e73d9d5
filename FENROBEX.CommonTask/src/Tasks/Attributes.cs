/*
 * Lists the names of task data entries, from task and log details through components, tags,
 * parameters, attachments, events and outputs to results. No member has an explicit value, so each
 * is numbered 0 upward in declaration order. Adding, removing or moving a member renumbers every
 * member after it, which matters wherever a value rather than a name is kept.
 */
using System;
using System.Threading.Tasks;

namespace FENROBEX.Data.Tasks
{
    public enum Attributes
    {
        Task,
        TasksLog,
        TaskRequiredNotifications,
        IsPopup,
        Emails,
        Phones,
        ComponentID,
        ComponentsParameters,
        TagsParameters,
        TagsOrder,
        TagsOrderIsNull,
        SelectedTagsAndValues,
        SelectedTagsAndValuesIsNull,
        ComponentParameters,
        TagParameters,
        Parameter,
        ComponentsElectricalMapping,
        NumOfParameters,
        Item,
        Parameters,
        /// <summary>
        /// Unlike the other members this name starts with a lowercase letter; ToString() returns an
        /// enum name exactly as written, so any text built from it keeps that case.
        /// </summary>
        componentMapping,
        Values,
        Value,
        NumOfValues,
        NumOfTags,
        Name,
        Type,
        TaskComponentsAndTags,
        ComponentsType,
        ID,
        TriggerType,
        TaskInstance,
        Component,
        ComponentFeederNum,
        StartTime,
        EndTime,
        UseTaksLogDataComopnents,
        Progress,
        SelectedComponents,
        SelectedTags,
        Status,
        TaskList,
        IsPopupNeeded,
        TaskAddOnCode,
        StatusMessage,
        Attchments,
        Attchment,
        AttachmentName,
        AttachmentSize,
        ResultID,
        TaskTags,
        Tag,
        TagValues,
        NextExecution,
        LastInstnce,
        ResolutionsAndParameters,
        ResolutionAndParameters,
        Resolution,
        EventsAndOutpus,
        EventAndOutpus,
        EventIndex,
        Outputs,
        Output,
        TaskResultParameters,
    }
}
