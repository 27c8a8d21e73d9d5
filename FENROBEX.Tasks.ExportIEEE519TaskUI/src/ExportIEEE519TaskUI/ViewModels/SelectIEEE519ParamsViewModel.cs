/*
 * Drives the wizard page where the user picks which of ten compliance report chapters go into the
 * export. SetInitialInput fills the inherited ComplianceParameters list: every chapter is checked
 * for a new task, and in edit mode the choices are read back from the data source's chapter map.
 * SaveData writes each entry's checked state back into that map. IsValid accepts the page only
 * while at least one entry is checked. In SaveData, list position is the only link between an
 * entry and its chapter, so the order built in SetInitialInput and the indices 0 to 9 must stay in
 * step.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.ExportIEEE519TaskUI.ViewModels
{
    /// <summary>
    /// The data source and the ComplianceParameters collection come from the base class; this class
    /// defines only the chapter set, its order and the validation rule.
    /// </summary>
    public class SelectIEEE519ParamsViewModel : SelectComplianceParamsViewModel
    {
        private bool _isThereEditTaskError;

        public SelectIEEE519ParamsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode)
                     : base(wizardDataSource, isInEditMode)
        {
        }

        /// <summary>
        /// Copies each checkbox into the chapter map by position: index i is stored under the
        /// chapter that SetInitialInput placed at i, so clearing the fifth box (index 4) stores
        /// false under CurrentDisortion. The indexer adds missing keys and overwrites existing
        /// ones, so a map restored in edit mode is updated rather than duplicated. The list must
        /// hold at least ten entries, or indexing fails before base.SaveData runs.
        /// </summary>
        public override void SaveData()
        {
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General] = ComplianceParameters[0].IsSelected;// "General"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceCurrents] = ComplianceParameters[1].IsSelected;//"ReconstructedServiceCurrents"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceVoltage] = ComplianceParameters[2].IsSelected; //"ReconstructedServiceVoltage"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.ShortCircuitRatio] = ComplianceParameters[3].IsSelected;//"ShortCircuitRatio"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CurrentDisortion] = ComplianceParameters[4].IsSelected; //"HarmonicCurrentDistortion"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.VoltageDisortion] = ComplianceParameters[5].IsSelected; //"HarmonicVoltageDistortion"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Consummery] = ComplianceParameters[6].IsSelected; //"Conclusion"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.TableList] = ComplianceParameters[7].IsSelected; //"TableList"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppandixAChapter] = ComplianceParameters[8].IsSelected;//"Ieee519AppandixAChapter"
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppendixCChapter] = ComplianceParameters[9].IsSelected; //"Ieee519AppendixCChapter"
            // Runs only after all ten chapter flags are in the map, so any use the base class
            // makes of the map sees this page's choices.
            base.SaveData();
        }

         /// <summary>
         /// Valid means at least one chapter is checked. With all ten cleared the count is 0 and
         /// the result is false, while a single checked entry such as TableList gives 1 and returns
         /// true. An empty list also counts 0 and fails, and the base class's IsValid is not
         /// called.
         /// </summary>
         public override bool IsValid()
        {
            int j = ComplianceParameters.Where(x => x.IsSelected).Count();
            if (j == 0)
            {
                return false;
            }
            return true;
        }

        protected override void SetInitialInput(bool isInEditMode)
        {
            // A missing map is created empty, so the edit-mode lookups and the writes in SaveData
            // have a dictionary to use; an existing map is reused with its earlier values.
            if (_wizardDataSource.CompliancePrmToClientReqMap == null)
            {
                _wizardDataSource.CompliancePrmToClientReqMap = new Dictionary<ComplianceChapterEnum, bool>();
            }

            // Edit mode rebuilds each entry from the map. When a chapter's key is absent,
            // TryGetValue leaves the flag at false, so a chapter the map never recorded comes back
            // unchecked instead of throwing.
            if (isInEditMode)
            {
                //Init in edit mode
                bool isReconstructedServiceCurrentsSelected;
                // Go by the enum value, not the local's name: each pair of lines reads and builds
                // the chapter named in its TryGetValue call, so ReconstructedServiceVoltage holds
                // RecondctedServiceCurrents and tdd750HzCriteria holds Ieee519AppendixCChapter.
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.General, out isReconstructedServiceCurrentsSelected);
                // Every entry is built from the enum member's name, its EnumHelper description and
                // the selection flag just read.
                var ReconstructedServiceCurrents = new ComplianceParameterViewModel(ComplianceChapterEnum.General.ToString(), EnumHelper.Description(ComplianceChapterEnum.General), isReconstructedServiceCurrentsSelected);

                bool isReconstructedServiceVoltageSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.RecondctedServiceCurrents, out isReconstructedServiceVoltageSelected);
                var ReconstructedServiceVoltage = new ComplianceParameterViewModel(ComplianceChapterEnum.RecondctedServiceCurrents.ToString(), EnumHelper.Description(ComplianceChapterEnum.RecondctedServiceCurrents), isReconstructedServiceVoltageSelected);

                bool isHarmoinicCurrentDistributionSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.RecondctedServiceVoltage, out isHarmoinicCurrentDistributionSelected);
                var HarmoinicCurrentDistribution = new ComplianceParameterViewModel(ComplianceChapterEnum.RecondctedServiceVoltage.ToString(), EnumHelper.Description(ComplianceChapterEnum.RecondctedServiceVoltage), isHarmoinicCurrentDistributionSelected);

                bool isharmonicsVoltageDistributionSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.ShortCircuitRatio, out isharmonicsVoltageDistributionSelected);
                var harmonicsVoltageDistribution = new ComplianceParameterViewModel(ComplianceChapterEnum.ShortCircuitRatio.ToString(), EnumHelper.Description(ComplianceChapterEnum.ShortCircuitRatio), isharmonicsVoltageDistributionSelected);

                bool isThdIntervalSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.CurrentDisortion, out isThdIntervalSelected);
                var didIntervalCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.CurrentDisortion.ToString(), EnumHelper.Description(ComplianceChapterEnum.CurrentDisortion), isThdIntervalSelected);

                bool isIflIntervalSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.VoltageDisortion, out isIflIntervalSelected);
                var iflIntervalCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.VoltageDisortion.ToString(), EnumHelper.Description(ComplianceChapterEnum.VoltageDisortion), isIflIntervalSelected);

                bool isontractDemandIntervalSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.Consummery, out isontractDemandIntervalSelected);
                var contractDemandIntervalCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.Consummery.ToString(), EnumHelper.Description(ComplianceChapterEnum.Consummery), isontractDemandIntervalSelected);

                bool isTdd150HzCriteriaSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.TableList, out isTdd150HzCriteriaSelected);
                var tdd150HzCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.TableList.ToString(), EnumHelper.Description(ComplianceChapterEnum.TableList), isTdd150HzCriteriaSelected);

                bool isTdd350HzCriteriaSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.Ieee519AppandixAChapter, out isTdd350HzCriteriaSelected);
                var tdd350HzCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.Ieee519AppandixAChapter.ToString(), EnumHelper.Description(ComplianceChapterEnum.Ieee519AppandixAChapter), isTdd350HzCriteriaSelected);

                bool isTdd750HzCriteriaSelected;
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.Ieee519AppendixCChapter, out isTdd750HzCriteriaSelected);
                var tdd750HzCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.Ieee519AppendixCChapter.ToString(), EnumHelper.Description(ComplianceChapterEnum.Ieee519AppendixCChapter), isTdd750HzCriteriaSelected);

                // Chooses between appending and replacing. When no entry equal to the freshly
                // built General entry is in the list, all ten are appended in chapter order;
                // otherwise the first ten slots are overwritten. Whether a new instance matches an
                // existing one rests on ComplianceParameterViewModel's equality, and that decides
                // which branch runs on a repeated call.
                if (!ComplianceParameters.Contains(ReconstructedServiceCurrents))
                {
                    ComplianceParameters.Add(ReconstructedServiceCurrents);
                    ComplianceParameters.Add(ReconstructedServiceVoltage);
                    ComplianceParameters.Add(HarmoinicCurrentDistribution);
                    ComplianceParameters.Add(harmonicsVoltageDistribution);
                    ComplianceParameters.Add(didIntervalCriteria);
                    ComplianceParameters.Add(iflIntervalCriteria);
                    ComplianceParameters.Add(contractDemandIntervalCriteria);
                    ComplianceParameters.Add(tdd150HzCriteria);
                    ComplianceParameters.Add(tdd350HzCriteria);
                    ComplianceParameters.Add(tdd750HzCriteria);
                }
                else
                {
                    //Load edited complianceParams into main data source.
                    ComplianceParameters[0] = ReconstructedServiceCurrents;
                    // Overwriting keeps General at 0 through Ieee519AppendixCChapter at 9, the
                    // same order SaveData reads, and needs the list to hold at least ten entries
                    // already.
                    ComplianceParameters[1] = ReconstructedServiceVoltage;
                    ComplianceParameters[2] = HarmoinicCurrentDistribution;
                    ComplianceParameters[3] = harmonicsVoltageDistribution;
                    ComplianceParameters[4] = didIntervalCriteria;
                    ComplianceParameters[5] = iflIntervalCriteria;
                    ComplianceParameters[6] = contractDemandIntervalCriteria;
                    ComplianceParameters[7] = tdd150HzCriteria;
                    ComplianceParameters[8] = tdd350HzCriteria;
                    ComplianceParameters[9] = tdd750HzCriteria;
                }
            }
            else
            {
                // Here send complianceParams with default parameters if there is not an edit.
                var ReconstructedServiceCurrents = new ComplianceParameterViewModel(ComplianceChapterEnum.General.ToString(), EnumHelper.Description((ComplianceChapterEnum.General)), true);
                // A new task starts with all ten chapters checked, so IsValid passes before the
                // user changes anything. Entries are appended in the order SaveData indexes, which
                // puts them at 0 to 9 only when the list starts empty, and no lookup in the map
                // happens here.
                ComplianceParameters.Add(ReconstructedServiceCurrents);

                var ReconstructedServiceVoltage = new ComplianceParameterViewModel(ComplianceChapterEnum.RecondctedServiceCurrents.ToString(), EnumHelper.Description((ComplianceChapterEnum.RecondctedServiceCurrents)), true);
                ComplianceParameters.Add(ReconstructedServiceVoltage);

                var HarmoinicCurrentDistribution = new ComplianceParameterViewModel(ComplianceChapterEnum.RecondctedServiceVoltage.ToString(), EnumHelper.Description((ComplianceChapterEnum.RecondctedServiceVoltage)), true);
                ComplianceParameters.Add(HarmoinicCurrentDistribution);

                var harmonicsVoltageDistribution = new ComplianceParameterViewModel(ComplianceChapterEnum.ShortCircuitRatio.ToString(), EnumHelper.Description((ComplianceChapterEnum.ShortCircuitRatio)), true);
                ComplianceParameters.Add(harmonicsVoltageDistribution);

                var didIntervalCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.CurrentDisortion.ToString(), EnumHelper.Description((ComplianceChapterEnum.CurrentDisortion)), true);
                ComplianceParameters.Add(didIntervalCriteria);

                var iflIntervalCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.VoltageDisortion.ToString(), EnumHelper.Description((ComplianceChapterEnum.VoltageDisortion)), true);
                ComplianceParameters.Add(iflIntervalCriteria);

                var contractDemandIntervalCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.Consummery.ToString(), EnumHelper.Description((ComplianceChapterEnum.Consummery)), true);
                ComplianceParameters.Add(contractDemandIntervalCriteria);

                var tdd150HzCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.TableList.ToString(), EnumHelper.Description((ComplianceChapterEnum.TableList)), true);
                ComplianceParameters.Add(tdd150HzCriteria);

                var tdd350HzCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.Ieee519AppandixAChapter.ToString(), EnumHelper.Description((ComplianceChapterEnum.Ieee519AppandixAChapter)), true);
                ComplianceParameters.Add(tdd350HzCriteria);

                var tdd750HzCriteria = new ComplianceParameterViewModel(ComplianceChapterEnum.Ieee519AppendixCChapter.ToString(), EnumHelper.Description((ComplianceChapterEnum.Ieee519AppendixCChapter)), true);
                ComplianceParameters.Add(tdd750HzCriteria);

            }
             // Called after either branch has finished, so the base class's setup runs with the
             // ten entries already in place.
             base.SetInitialInput(isInEditMode);
        }
    }
}
