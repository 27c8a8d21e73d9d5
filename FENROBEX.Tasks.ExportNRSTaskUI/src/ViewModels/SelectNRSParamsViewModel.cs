/*
 * Drives the wizard page where the user picks which of six NRS compliance chapters to include.
 * SetInitialInput fills ComplianceParameters and SaveData writes each entry's IsSelected back into
 * the shared data source map. The link between an entry and its chapter is only its position: 0
 * General, 1 Class_A, 2 Class_S, 3 SPQ, 4 CBEMA_ITIC, 5 Area_Vulnerability. Both methods rely on
 * this order. IsValid blocks the page until at least one chapter is selected.
 */
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using System.Linq;

namespace FENROBEX.Tasks.ExportNRSTaskUI.ViewModels
{
    public class SelectNRSParamsViewModel : SelectComplianceParamsViewModel
    {
        #region fields

        private bool _isThereEditTaskError;

        #endregion

		#region ctors

		public SelectNRSParamsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode)
            :base(wizardDataSource, isInEditMode)
        {
        }

        #region override functions

        /// <summary>
        /// Copies selections by position into the map. The indexer setter adds or replaces each
        /// key, so the map need not hold the chapters beforehand. ComplianceParameters must have at
        /// least six entries, or an index is out of range.
        /// </summary>
        public override void SaveData()
        {
				_wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General] = this.ComplianceParameters[0].IsSelected;
				_wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_A] = this.ComplianceParameters[1].IsSelected;
				_wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Class_S] = this.ComplianceParameters[2].IsSelected;
				_wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.SPQ] = this.ComplianceParameters[3].IsSelected;
				_wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CBEMA_ITIC] = this.ComplianceParameters[4].IsSelected;
				_wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Area_Vulnerability] = this.ComplianceParameters[5].IsSelected;

			// The base save runs only after the six chapter flags are in the map.
			base.SaveData();
        }

        /// <summary>
        /// Counts selected entries. With all six cleared the count is 0 and the page is invalid;
        /// one selected entry is enough.
        /// </summary>
        public override bool IsValid()
        {
            if (this.ComplianceParameters.Where(x => x.IsSelected).Count() == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ensures the map exists before it is read here, or written later by SaveData.
        /// </summary>
        protected override void SetInitialInput(bool isInEditMode)
        {
            if (this._wizardDataSource.CompliancePrmToClientReqMap == null)
            {
                this._wizardDataSource.CompliancePrmToClientReqMap = new System.Collections.Generic.Dictionary<ComplianceChapterEnum, bool>();
            }

            if (isInEditMode)
            {
                bool isSelected;
                // TryGetValue sets isSelected to false when the chapter is missing. In edit mode
                // an absent chapter shows as cleared, unlike LoadPrmSelectionToDataSource, which
                // defaults it to true.
                this._wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.General, out isSelected);
                var complianceViewModelGeneral = new ComplianceParameterViewModel(ComplianceChapterEnum.General.ToString(), ComplianceChapterEnum.General.Description(), isSelected);

				this._wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.Class_A, out isSelected);
				var complianceViewModelClassA = new ComplianceParameterViewModel(ComplianceChapterEnum.Class_A.ToString(), ComplianceChapterEnum.Class_A.Description(), isSelected);

				this._wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.Class_S, out isSelected);
				var complianceViewModelClassS = new ComplianceParameterViewModel(ComplianceChapterEnum.Class_S.ToString(), ComplianceChapterEnum.Class_S.Description(), isSelected);

				this._wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.SPQ, out isSelected);
				var complianceViewModelSPQ = new ComplianceParameterViewModel(ComplianceChapterEnum.SPQ.ToString(), ComplianceChapterEnum.SPQ.Description(), isSelected);

				this._wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.CBEMA_ITIC, out isSelected);
				var complianceViewModelCBEMA_ITIC = new ComplianceParameterViewModel(ComplianceChapterEnum.CBEMA_ITIC.ToString(), ComplianceChapterEnum.CBEMA_ITIC.Description(), isSelected);

				this._wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.Area_Vulnerability, out isSelected);
				var complianceViewModelArea_Vulnerability = new ComplianceParameterViewModel(ComplianceChapterEnum.Area_Vulnerability.ToString(), ComplianceChapterEnum.Area_Vulnerability.Description(), isSelected);

				// If no entry equal to the new General entry is present, all six are appended in
				// chapter order. Otherwise the six slots are overwritten in place with the stored
				// selections. Equality here is whatever ComplianceParameterViewModel defines.
				if (!this.ComplianceParameters.Contains(complianceViewModelGeneral))
                {
                    this.ComplianceParameters.Add(complianceViewModelGeneral);
                    this.ComplianceParameters.Add(complianceViewModelClassA);
					this.ComplianceParameters.Add(complianceViewModelClassS);
					this.ComplianceParameters.Add(complianceViewModelSPQ);
					this.ComplianceParameters.Add(complianceViewModelCBEMA_ITIC);
					this.ComplianceParameters.Add(complianceViewModelArea_Vulnerability);
				}
                else
                {
                    this.ComplianceParameters[0] = complianceViewModelGeneral;
                    this.ComplianceParameters[1] = complianceViewModelClassA;
					this.ComplianceParameters[2] = complianceViewModelClassS;
					this.ComplianceParameters[3] = complianceViewModelSPQ;
					this.ComplianceParameters[4] = complianceViewModelCBEMA_ITIC;
					this.ComplianceParameters[5] = complianceViewModelArea_Vulnerability;
				}
            }
            else
            {
                // For a new task every chapter starts selected, so the page is valid before the
                // user changes anything.
                var complianceViewModelGeneral = new ComplianceParameterViewModel(ComplianceChapterEnum.General.ToString(), ComplianceChapterEnum.General.Description(), true);
                this.ComplianceParameters.Add(complianceViewModelGeneral);

				ComplianceParameterViewModel complianceViewModelClassA = new ComplianceParameterViewModel(ComplianceChapterEnum.Class_A.ToString(), ComplianceChapterEnum.Class_A.Description(), true);
                this.ComplianceParameters.Add(complianceViewModelClassA);

				ComplianceParameterViewModel complianceViewModelClassS = new ComplianceParameterViewModel(ComplianceChapterEnum.Class_S.ToString(), ComplianceChapterEnum.Class_S.Description(), true);
				this.ComplianceParameters.Add(complianceViewModelClassS);

				ComplianceParameterViewModel complianceViewModelSPQ = new ComplianceParameterViewModel(ComplianceChapterEnum.SPQ.ToString(), ComplianceChapterEnum.SPQ.Description(), true);
				this.ComplianceParameters.Add(complianceViewModelSPQ);

				ComplianceParameterViewModel complianceViewModelCBEMA_ITIC = new ComplianceParameterViewModel(ComplianceChapterEnum.CBEMA_ITIC.ToString(), ComplianceChapterEnum.CBEMA_ITIC.Description(), true);
				this.ComplianceParameters.Add(complianceViewModelCBEMA_ITIC);

				ComplianceParameterViewModel complianceViewModelArea_Vulnerability = new ComplianceParameterViewModel(ComplianceChapterEnum.Area_Vulnerability.ToString(), ComplianceChapterEnum.Area_Vulnerability.Description(), true);
				this.ComplianceParameters.Add(complianceViewModelArea_Vulnerability);
			}

            // The base setup runs after the list holds the six entries.
            base.SetInitialInput(isInEditMode);
		}
        #endregion
        #endregion
   }
}
