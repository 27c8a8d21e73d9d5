namespace FENROBEX.Server.Common.Tasks
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds a named binary payload that is attached to a task result.
    /// </summary>
    public class FENROBEXResultAttachment
    {
        public string AttachmentName { get; private set; }

        public byte[] AttachmentData { get; private set; }

        public FENROBEXResultAttachment(string name, byte[] data)
        {
            this.AttachmentName = name;
            this.AttachmentData = data;
        }
    }
    /// <summary>
    /// FENROBEXTaskResult
    /// </summary>
    public class FENROBEXTaskResult
    {
        /// <summary>
        /// Gets or sets the result identifier.
        /// </summary>
        /// <value>
        /// The result identifier.
        /// </value>
        public long ResultID { get; set; }

        /// <summary>
        /// Gets the task identifier.
        /// </summary>
        /// <value>
        /// The task identifier.
        /// </value>
        public Guid TaskID { get; private set; }

        /// <summary>
        /// Gets the result status.
        /// </summary>
        /// <value>
        /// The result status.
        /// </value>
        public FENROBEX.Data.Tasks.Enums.TaskStatus ResultStatus { get; private set; }

        /// <summary>
        /// Gets the task components and tags.
        /// </summary>
        /// <value>
        /// The task components and tags.
        /// </value>
        public FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags TaskComponentsAndTags { get; private set; }

        /// <summary>
        /// Gets or sets the required notifications.
        /// </summary>
        /// <value>
        /// The required notifications.
        /// </value>
        public FENROBEX.Data.Tasks.TaskRequiredNotifications RequiredNotifications { get; set; }

        /// <summary>
        /// Gets the result message.
        /// </summary>
        /// <value>
        /// The result message.
        /// </value>
        public string ResultMessage { get; private set; }

        /// <summary>
        /// Gets the task start.
        /// </summary>
        /// <value>
        /// The task start.
        /// </value>
        public long TaskStart { get; private set; }

        /// <summary>
        /// Gets the task end.
        /// </summary>
        /// <value>
        /// The task end.
        /// </value>
        public long TaskEnd { get; private set; }

        /// <summary>
        /// Gets or sets the attachments.
        /// </summary>
        /// <value>
        /// The attachments.
        /// </value>
        public List<FENROBEXResultAttachment> Attachments { get; set; }

        /// <summary>
        /// Gets or sets the result parameters.
        /// </summary>
        /// <value>
        /// The result parameters.
        /// </value>
        public FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer ResultParameters { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXTaskResult" /> class.
        /// </summary>
        /// <param name="resultID">The result identifier.</param>
        /// <param name="taskID">The task identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="message">The message.</param>
        /// <param name="taskStart">The task start.</param>
        /// <param name="taskEnd">The task end.</param>
        /// <param name="componentsAndTags">The components and tags.</param>
        /// <param name="resultParameters">The result parameters.</param>
        public FENROBEXTaskResult(long resultID, Guid taskID, FENROBEX.Data.Tasks.Enums.TaskStatus status, string message, long taskStart,
                                long taskEnd, FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags componentsAndTags, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer resultParameters )
        {
            // This constructor is for results that already have an identifier, for example ones
            // that were stored before.
            this.ResultID = resultID;
            this.TaskID = taskID;
            this.ResultStatus = status;
            this.ResultMessage = message;
            this.TaskStart = taskStart;
            this.TaskEnd = taskEnd;
            this.TaskComponentsAndTags = componentsAndTags;
            // Attachments always start empty, so AddAttachment can be called without a null check.
            this.Attachments = new List<FENROBEXResultAttachment>();
            this.ResultParameters = resultParameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXTaskResult" /> class.
        /// </summary>
        /// <param name="taskID">The task identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="message">The message.</param>
        /// <param name="taskStart">The task start.</param>
        /// <param name="taskEnd">The task end.</param>
        /// <param name="componentsAndTags">The components and tags.</param>
        /// <param name="resultParameters">The result parameters.</param>
        public FENROBEXTaskResult(Guid taskID, FENROBEX.Data.Tasks.Enums.TaskStatus status, string message, long taskStart, long taskEnd, FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags componentsAndTags, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer resultParameters)
        {
            // ResultID is left at 0 here and can be set later through its public setter.
            this.TaskID = taskID;
            this.ResultStatus = status;
            this.ResultMessage = message;
            this.TaskStart = taskStart;
            this.TaskEnd = taskEnd;
            this.TaskComponentsAndTags = componentsAndTags;
            this.Attachments = new List<FENROBEXResultAttachment>();
            this.ResultParameters = resultParameters;
        }


        /// <summary>
        /// Adds the attachment.
        /// </summary>
        /// <param name="atach">The atach.</param>
        public void AddAttachment(FENROBEXResultAttachment atach)
        {
            // Duplicates are not checked, so adding the same attachment twice stores it twice.
            this.Attachments.Add(atach);
        }
    }

    /// <summary>
    /// TaskAttachment
    /// </summary>
    public class TaskAttachment
    {
        /// <summary>
        /// Gets or sets the full path.
        /// </summary>
        /// <value>
        /// The full path.
        /// </value>
        public string FullPath { get; set; }

        /// <summary>
        /// Gets or sets the type of the attached.
        /// </summary>
        /// <value>
        /// The type of the attached.
        /// </value>
        public string AttachedType { get; set; }

        /// <summary>
        /// Gets or sets the related components.
        /// </summary>
        /// <value>
        /// The related components.
        /// </value>
        public IEnumerable<Guid> RelatedComponents { get; set; }
    }
}
