/*
 * Adapts the shared export-report wizard to NRS compliance reports. It supplies the assembly,
 * resource and folder paths for its language messages and plugs in the NRS chapter-selection page.
 * It converts selections for six compliance chapters between the wizard data source's enum-keyed
 * map and a ComplianceParametersSelection keyed by the chapters' enum names. CreatePrmSelectionMap
 * and LoadPrmSelectionToDataSource are inverses over the same six chapters and the same string
 * keys.
 */
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using System.IO;
using System;

namespace FENROBEX.Tasks.ExportNRSTaskUI.ViewModels
{
    public class ExportNRSReportWizardViewModel : ExportReportWizardViewModel
    {
        #region private fileds

        private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
        private const int INDEX_OF_TASK_TRIGGER_PAGE = 1;

        private const string TASK_ADD_ON_CODE = "ReportNRS";
        private const string TASK_TYPE = "NRS";

        /// <summary>
        /// File name of the messages assembly, combined with the folder returned by
        /// GetAsseblyFolder.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportNRSMessages.dll";
        /// <summary>
        /// Resource path returned by LocalDefaultLanguageResourcePath.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportNRSMessages.Messages.PQSNRS.xml";

        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";

        private const string DEFAULT_LANGUAGE = "en-US";

        #endregion

        #region ctors

        public ExportNRSReportWizardViewModel(string initialConf, string taskType, string taskVersion, string taskAddOnCode, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest) 
			:base(initialConf, taskType, taskVersion, taskAddOnCode, binaryRequest, xmlRequest)
        {
        }

        #region override functions
        /// <summary>
        /// Joins the assembly folder and the assembly name with Path.Combine. A folder F gives F
        /// followed by a separator and "FENROBEX.Tasks.ExportNRSMessages.dll".
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath 
        {
            get { return Path.Combine(GetAsseblyFolder(), LOCAL_ASSEMBLY_NAME); }
        }

        protected override string LocalDefaultLanguageResourcePath
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH; }
        }

        /// <summary>
        /// A "Messages" subfolder of the same folder used for the messages assembly.
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            get { return Path.Combine(GetAsseblyFolder(), "Messages"); }
        }

		/// <summary>
		/// The base wizard asks for its compliance page here. Returning SelectNRSParamsViewModel
		/// gives it the six NRS chapters and their save and validation rules.
		/// </summary>
		protected override SelectComplianceParamsViewModel CreateSelectComplianceParametersPage(ExportWizardDataSource wizardDataSource, bool isWizardRunningInEditMode)
		{
			return new SelectNRSParamsViewModel(wizardDataSource, isWizardRunningInEditMode);
		}

		/// <summary>
		/// Builds the selection tagged with ComplianceType "NRS" and one entry per chapter, keyed
		/// by enum name. Each value is read with the indexer, so all six chapters must already be
		/// in CompliancePrmToClientReqMap; LoadPrmSelectionToDataSource or
		/// SelectNRSParamsViewModel.SaveData fill them. If one is missing, the lookup throws. The
		/// nested initializer has no "new", so it calls Add on the dictionary that the new object
		/// already exposes rather than replacing it.
		/// </summary>
		protected override FENROBEX.PowerQuality.ComplianceParametersSelection CreatePrmSelectionMap()
		{
			return new ComplianceParametersSelection
			{
				ComplianceType = TASK_TYPE,
				ComplianceParamSelectionMap =
				{
					{ ComplianceChapterEnum.General.ToString(), this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General] },

					{ ComplianceChapterEnum.Class_A.ToString(), this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_A] },

					{ ComplianceChapterEnum.Class_S.ToString(), this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_S] },

					{ ComplianceChapterEnum.SPQ.ToString(), this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.SPQ] },

					{ ComplianceChapterEnum.CBEMA_ITIC.ToString(), this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CBEMA_ITIC] },

					{ ComplianceChapterEnum.Area_Vulnerability.ToString(), this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Area_Vulnerability] }
				}
			};
		}

		/// <summary>
		/// Creates the map if it is null, then sets each of the six chapters: first true, then the
		/// stored value if the selection has that chapter's name. Example: a selection holding only
		/// "SPQ" = false leaves SPQ false and the other five chapters true.
		/// </summary>
		protected override void LoadPrmSelectionToDataSource(FENROBEX.PowerQuality.ComplianceParametersSelection complianceParametersSelection)
		{
			if (this._wizardDataSource.CompliancePrmToClientReqMap == null)
			{
				this._wizardDataSource.CompliancePrmToClientReqMap = new System.Collections.Generic.Dictionary<ComplianceChapterEnum, bool>();
			}

			// Setting true before the lookup means a chapter absent from the saved selection comes
			// back selected, not cleared.
			this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General] = true;
			bool isSelected;
			if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.General.ToString(), out isSelected))
			{
				this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General] = isSelected;
			}

			this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_A] = true;
			if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.Class_A.ToString(), out isSelected))
			{
				this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_A] = isSelected;
			}

			this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_S] = true;
			if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.Class_S.ToString(), out isSelected))
			{
				this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_S] = isSelected;
			}

			this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.SPQ] = true;
			if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.SPQ.ToString(), out isSelected))
			{
				this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.SPQ] = isSelected;
			}

			this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CBEMA_ITIC] = true;
			if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.CBEMA_ITIC.ToString(), out isSelected))
			{
				this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CBEMA_ITIC] = isSelected;
			}

			this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Area_Vulnerability] = true;
			if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.Area_Vulnerability.ToString(), out isSelected))
			{
				this._wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Area_Vulnerability] = isSelected;
			}
		}

		#endregion // override functions
		#endregion // ctors
	}
}
