/*
 * Task descriptions that a server compares with a client's copies. TaskBaseData bases identity
 * (Equals and GetHashCode) on TaskID alone, while the virtual HaveTheSameState decides whether a
 * copy is stale. TaskListData extends that check with status, progress, popup flag, next run time
 * and last instance. TaskLogData extends it with its instance list, compared position by position
 * through TaskInstanceStatus.Equals. TaskRequiredNotifications only gathers email and phone lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Tasks.Enums;

namespace FENROBEX.Data.Tasks
{
    /// <summary>
    /// Task state is made of TaskID+TaskName
    /// </summary>
    public abstract class TaskBaseData : IEquatable<TaskBaseData>
    {
        public Guid TaskID { get; private set; }
        public string TaskName { get; private set; }
        public TaskTriggerType TriggerType { get; private set; }
        public TaskSelectedComponentsAndTags TaskComponentsAndTags { get; private set; }
        public string TaskAddOnCode { get; private set; }

        public TaskBaseData(Guid taskID, string taskName, TaskTriggerType triggerType, TaskSelectedComponentsAndTags componentsAndTags, string taskAddOnCode)
        {
            TaskID = taskID;
            TaskName = taskName;
            TriggerType = triggerType;
            TaskComponentsAndTags = componentsAndTags;
            TaskAddOnCode = taskAddOnCode;
        }

        /* comparing two tasks to make sure state has changed so that client will update it
         * Task state is made of TaskID+TaskName
         */
        public virtual bool HaveTheSameState(TaskBaseData task)
        {
            if (TaskID != task.TaskID)
                return false;
            if (TaskName != task.TaskName)
                return false;
            return true;
        }

        #region IEquatable<TaskBaseData> Members

        //Base comparer is mostly used to check if server needs to delete a task from client list
        //We must keep the base comparer so we have unique logic for both.
        public bool Equals(TaskBaseData other)
        {
            // Equality uses TaskID only. Two tasks with the same ID but different names are equal
            // here, though HaveTheSameState reports them as different.
            if (other == null)
                return false;
            return TaskID.Equals(other.TaskID);
        }
        /// <summary>
        /// The hash uses TaskID, matching Equals, so hashed collections group tasks by ID.
        /// </summary>
        public override int GetHashCode()
        {
            return TaskID.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// One run of a task. Its Equals ignores StatusMessage, attachments, components and
    /// ResultParameters.
    /// </summary>
    public class TaskInstanceStatus : IEquatable<TaskInstanceStatus>
    {
        public FENROBEX.Data.Tasks.Enums.TaskStatus Status { get; private set; }
        public string StatusMessage { get; private set; }
        public long StartTime { get; private set; }
        public long EndTime { get; private set; }
        public bool UseTaksLogDataComopnents { get; private set; }
        public TaskSelectedComponentsAndTags TaskComponentsAndTags { get; private set; }
        public double Progress { get; private set; }

        /// <summary>
        /// A dictionary of attachments:
        /// Key: attachment Full FileName, inlcuding path
        /// Value: attachment file size
        /// </summary>
        public Dictionary<string, long> AttachmentsFileNameAndSize { get; private set; }
        public ConfigurationParameterAndValueContainer ResultParameters { get; set; }
        public long? ResultID { get; private set; }


        public TaskInstanceStatus(ConfigurationParameterAndValueContainer resultParameters, TaskStatus status, string statusMessage, double progress, long startTime, long endTime = 0L, TaskSelectedComponentsAndTags componentsAndTags = null, Dictionary<string, long> attachmentsFullNameAndSize = null, long? resultID = null)
        {
            Status = status;
            StartTime = startTime;
            EndTime = endTime;
            Progress = progress;
            AttachmentsFileNameAndSize = attachmentsFullNameAndSize;
            StatusMessage = statusMessage;
            // When componentsAndTags is null, the flag is set and TaskComponentsAndTags stays
            // null, which tells readers to use the log's components instead.
            if (componentsAndTags == null)
                UseTaksLogDataComopnents = true;
            else
            {
                UseTaksLogDataComopnents = false;
                TaskComponentsAndTags = componentsAndTags;
            }
            ResultID = resultID;

            ResultParameters = resultParameters;
        }

        public bool Equals(TaskInstanceStatus other)
        {
            if (other == null)
                return false;
            if (Status != other.Status)
                return false;
            // Progress is compared exactly as a double, so 0.5 and 0.5000001 count as different.
            if (Progress != other.Progress)
                return false;
            if (EndTime != other.EndTime || StartTime != other.StartTime)
                return false;
            // These three checks make ResultID equal only when both are null or both hold the same
            // value. For example, 7 and null differ, and 7 and 8 differ.
            if (ResultID.HasValue)
                if (other.ResultID.HasValue)
                    if (ResultID.Value != other.ResultID.Value)
                        return false;
            if (!ResultID.HasValue)
                if (other.ResultID.HasValue)
                    return false;

            if (ResultID.HasValue)
                if (!other.ResultID.HasValue)
                    return false;

            return true;
        }

        /// <summary>
        /// Same result as Equals, including false for null.
        /// </summary>
        public bool IsTheSame(TaskInstanceStatus olddata)
        {
            return Equals(olddata);
        }

    }

    public class TaskListData : TaskBaseData, IEquatable<TaskListData>
    {
        public TaskStatus TaskStatus { get; private set; }
        public double Progress { get; private set; }
        public bool IsPopupNeeded { get; private set; }
        public long? NextExecutionTime { get; private set; }
        public TaskInstanceStatus LastInstance { get; private set; }
        public String ComplianceCode { get; set; }

        public TaskListData(Guid taskID, string taskName, TaskStatus status, TaskTriggerType triggerType, TaskSelectedComponentsAndTags componentsAndTags, string taskAddOnCode, double progress, bool ispopup, long? nextExecutionTime, TaskInstanceStatus lastInstance)
            : base(taskID, taskName, triggerType, componentsAndTags, taskAddOnCode)
        {
            TaskStatus = status;
            Progress = progress;
            IsPopupNeeded = ispopup;
            NextExecutionTime = nextExecutionTime;
            LastInstance = lastInstance;
        }

        /// <summary>
        /// Task state is made of TaskID+TaskName+State+PopState+LastInstance
        /// </summary>
        public override bool HaveTheSameState(TaskBaseData task)
        {
            //We use the Base comparer to identify even if it's the same task
            if (!base.HaveTheSameState(task))
                return false;

            // A task that is not a TaskListData never has the same state.
            TaskListData listTask = task as TaskListData;

            if (listTask == null)
                return false;

            if (listTask.Progress != Progress)
                return false;

            if (listTask.TaskStatus != TaskStatus)
                return false;

            if (listTask.IsPopupNeeded != IsPopupNeeded)
                return false;

            // When both last instances exist, they must match; NextExecutionTime is still compared
            // afterwards.
            if (listTask.LastInstance != null && LastInstance != null)
                if (!listTask.LastInstance.IsTheSame(LastInstance))
                    return false;
            // This is a lifted nullable comparison: null equals null, but null and 5 differ.
            if (listTask.NextExecutionTime != NextExecutionTime)
                return false;

            // Together with the next check, this rejects the case where only one side has a last
            // instance. When both are null, the states can still match.
            if (listTask.LastInstance == null && LastInstance != null)
                return false;

            if (listTask.LastInstance != null && LastInstance == null)
                return false;

            return true;
        }

        #region IEquatable<TaskBaseData> Members

        //Base comparer is mostly used to check if server needs to delete a task from client list
        //We must keep the base comparer so we have unique logic for both.
        public bool Equals(TaskListData other)
        {
            // Delegates to TaskID-only equality, so list entries are matched by ID even if their
            // state differs.
            return base.Equals(other);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

    }
    public class TaskLogData : TaskBaseData, IEquatable<TaskLogData>
    {
        /// <summary>
        /// Created empty by the constructor. AddTaskInstance appends, and order matters when states
        /// are compared.
        /// </summary>
        public List<TaskInstanceStatus> TaskInstances { get; private set; }
        public IEnumerable<TaskInstanceStatus> DeletedInstances { get; set; }

        public TaskLogData(Guid taskID, string taskName, TaskTriggerType triggerType, TaskSelectedComponentsAndTags componentsAndTags, string taskAddOnCode)
            : base(taskID, taskName, triggerType, componentsAndTags, taskAddOnCode)
        {
            TaskInstances = new List<TaskInstanceStatus>();
        }

        public void AddTaskInstance(TaskInstanceStatus taskInstance)
        {
            TaskInstances.Add(taskInstance);
        }

        /// <summary>
        /// Task state is made of TaskID+TaskName+TaskInstances
        /// </summary>
        public override bool HaveTheSameState(TaskBaseData other)
        {
            if (!base.HaveTheSameState(other))
                return false;

            TaskLogData task = other as TaskLogData;
            if (task != null)
            {
                // Two empty lists match. Otherwise the counts must agree and each position must be
                // Equal. DeletedInstances is not compared.
                if (TaskInstances == null || TaskInstances.Count == 0)
                {
                    return (task.TaskInstances == null || task.TaskInstances.Count == 0);
                }
                else
                {
                    if (task.TaskInstances == null || task.TaskInstances.Count == 0)
                    {
                        return false;
                    }
                    if (task.TaskInstances.Count != TaskInstances.Count)
                        return false;
                    int forLength = task.TaskInstances.Count;
                    for (int i = 0; i < forLength; i++)
                    {
                        if (!task.TaskInstances[i].Equals(TaskInstances[i]))
                            return false;
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IEquatable<TaskBaseData> Members

        //Base comparer is mostly used to check if server needs to delete a task from client list
        //We must keep the base comparer so we have unique logic for both.
        public bool Equals(TaskLogData other)
        {
            return base.Equals(other);
        }

        #endregion

        /// <summary>
        /// True if any instance starts after the current UTC tick value from PQZDateTime. StartTime
        /// is compared directly with that value, so it must be in the same tick units.
        /// </summary>
        public bool HasFutureTask()
        {
            if (TaskInstances == null || TaskInstances.Count == 0)
                return false;

            long now = PQZDateTime.UtcNowTelroLor.TicksTelroLor;

            var forLenght = TaskInstances.Count;
            for (int i = 0; i < forLenght; i++)
            {
                if (TaskInstances[i].StartTime > now)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The email and phone lists start empty and are never null. The Add methods append without
    /// removing duplicates, and AddRange throws ArgumentNullException for a null list.
    /// </summary>
    public class TaskRequiredNotifications
    {
        public bool IsPopupNeeded { get; private set; }
        public List<string> Emails { get; private set; }
        public List<string> Phones { get; private set; }

        public TaskRequiredNotifications(bool isPopupNeeded)
        {
            IsPopupNeeded = isPopupNeeded;
            Emails = new List<string>();
            Phones = new List<string>();
        }

        public void AddEmail(string email)
        {
            Emails.Add(email);
        }
        public void AddEmails(List<string> emails)
        {
            Emails.AddRange(emails);
        }
        public void AddPhosne(string phosne)
        {
            Phones.Add(phosne);

        }
        public void AddPhosne(List<string> phosnes)
        {
            Phones.AddRange(phosnes);
        }
    }
}
