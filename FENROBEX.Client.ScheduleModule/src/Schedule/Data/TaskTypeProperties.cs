/*
 * Holds descriptive fields for one task type, plus an optional compliance description that decides
 * the display name.
 */
using FENROBEX.Data.Common.Compliance;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Schedule.Data
{
    public class TaskTypeProperties
    {
		public string TaskGroup { get; set; }
		public string TaskCode { get; set; }
		public string TaskVersion { get; set; }
		public string TaskType { get; set; }
		public string TaskDetails { get; set; }
		/// <summary>
		/// Computed on every read. With a Compliance set, it translates the compliance code and
		/// falls back to the compliance name. Otherwise it translates TaskCode and falls back to
		/// TaskType.
		/// </summary>
		public string TaskDisplayName 
		{ 
			get 
			{
				string displayText = String.Empty;
				if (Compliance != null)
				{
					displayText = TranslationManager.Instance.TranslateOrSetDefault(Compliance.ComplianceCode, Compliance.ComplianceName);
				}
				else
				{
					displayText = TranslationManager.Instance.TranslateOrSetDefault(TaskCode, TaskType);
				}
				return displayText;
			} 
		}
		public ComplianceDescription Compliance { get; set; }

		public TaskTypeProperties(string taskGroup, string taskCode, string taskVersion, string taskType, string taskDetails)
		{
			TaskGroup = taskGroup;
			TaskCode = taskCode;
			TaskVersion = taskVersion;
			TaskType = taskType;
			TaskDetails = taskDetails;
		}
	}
}
