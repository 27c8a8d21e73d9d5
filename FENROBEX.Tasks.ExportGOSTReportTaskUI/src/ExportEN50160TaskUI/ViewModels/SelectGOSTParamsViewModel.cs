/*
 * Fills the GOST parameter page with one check item per compliance chapter, writes the user's
 * choices back to the data source's chapter map, and accepts the page only when at least one item
 * is checked. SetInitialInput and SaveData share a fixed positional order of seven items:
 * 15-minute, 150 to 180, flicker, transients, frequency deviation, voltage harmonics and
 * interharmonics. SaveData maps each list index to its chapter by that position alone. Both
 * methods end by calling the base implementation.
 */
using System.Collections.Generic;
using System.Linq;

using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.ExportEN50160TaskUI.ViewModels
{
    public class SelectGOSTParamsViewModel : SelectComplianceParamsViewModel
    {
        bool _isThereEditTaskError;

        public SelectGOSTParamsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode)
            : base(wizardDataSource, isInEditMode)
        {
        }

        /// <summary>
        /// In edit mode each chapter's checked state is read from the data source map; for a new
        /// task all seven items start checked.
        /// </summary>
        protected override void SetInitialInput(bool isInEditMode)
        {
            // Gives TryGetValue below a map to read. With a newly created empty map, every item in
            // edit mode comes out unchecked.
            if (_wizardDataSource.CompliancePrmToClientReqMap == null)
            {
                _wizardDataSource.CompliancePrmToClientReqMap = new Dictionary<ComplianceChapterEnum, bool>();
            }

            if (isInEditMode == true)
            {
                bool isSelected;

                // When the chapter is absent, TryGetValue sets isSelected to false, so a missing
                // chapter shows unchecked instead of taking the true default used for new tasks.
                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.prm15min, out isSelected);
                // Each item takes the enum member name as its key and EnumHelper.Description of
                // the enum value as its display text.
                ComplianceParameterViewModel prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prm15min.ToString(),
                                                                                         EnumHelper.Description(ComplianceChapterEnum.prm15min),
                                                                                         isSelected);

                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.prm150to180, out isSelected);
                ComplianceParameterViewModel prm150to180 = new ComplianceParameterViewModel(ComplianceChapterEnum.prm150to180.ToString(),
                                                                                            EnumHelper.Description(ComplianceChapterEnum.prm150to180),
                                                                                            isSelected);

                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.prmFlicker, out isSelected);
                ComplianceParameterViewModel prmFlicker = new ComplianceParameterViewModel(ComplianceChapterEnum.prmFlicker.ToString(),
                                                                                           EnumHelper.Description(ComplianceChapterEnum.prmFlicker),
                                                                                           isSelected);

                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.prmTransients, out isSelected);
                ComplianceParameterViewModel prmTransients = new ComplianceParameterViewModel(ComplianceChapterEnum.prmTransients.ToString(),
                                                                                              EnumHelper.Description(ComplianceChapterEnum.prmTransients),
                                                                                              isSelected);

                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.prmFreqDev, out isSelected);
                ComplianceParameterViewModel prmFreqDev = new ComplianceParameterViewModel(ComplianceChapterEnum.prmFreqDev.ToString(),
                                                                                           EnumHelper.Description(ComplianceChapterEnum.prmFreqDev),
                                                                                           isSelected);

                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.prmVoltageHarmonics, out isSelected);
                ComplianceParameterViewModel prmVoltageHarmonics = new ComplianceParameterViewModel(ComplianceChapterEnum.prmVoltageHarmonics.ToString(),
                                                                                                    EnumHelper.Description(ComplianceChapterEnum.prmVoltageHarmonics),
                                                                                                    isSelected);

                _wizardDataSource.CompliancePrmToClientReqMap.TryGetValue(ComplianceChapterEnum.prmInterHarmonics, out isSelected);
                ComplianceParameterViewModel prmInterHarmonics = new ComplianceParameterViewModel(ComplianceChapterEnum.prmInterHarmonics.ToString(),
                                                                                                  EnumHelper.Description(ComplianceChapterEnum.prmInterHarmonics),
                                                                                                  isSelected);

                // If the list already holds an item equal to the new 15-minute item, the seven
                // slots are replaced in place, which needs the list to hold at least seven items
                // in this order. Otherwise all seven items are appended.
                if (ComplianceParameters.Contains(prm15min) == false)
                {
                    ComplianceParameters.Add(prm15min);
                    // The order of these Add calls fixes the indexes that SaveData reads, so
                    // reordering them means changing SaveData to match.
                    ComplianceParameters.Add(prm150to180);
                    ComplianceParameters.Add(prmFlicker);
                    ComplianceParameters.Add(prmTransients);
                    ComplianceParameters.Add(prmFreqDev);
                    ComplianceParameters.Add(prmVoltageHarmonics);
                    ComplianceParameters.Add(prmInterHarmonics);
                }
                else
                {
                    ComplianceParameters[0] = prm15min;
                    ComplianceParameters[1] = prm150to180;
                    ComplianceParameters[2] = prmFlicker;
                    ComplianceParameters[3] = prmTransients;
                    ComplianceParameters[4] = prmFreqDev;
                    ComplianceParameters[5] = prmVoltageHarmonics;
                    ComplianceParameters[6] = prmInterHarmonics;
                }
            }
            else
            {
                // The one variable is reused for every chapter. The Add calls must keep the same
                // order as in the edit-mode branch so that SaveData's indexes still match.
                ComplianceParameterViewModel prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prm15min.ToString(),
                                                                                         EnumHelper.Description(ComplianceChapterEnum.prm15min),
                                                                                         true);
                ComplianceParameters.Add(prm15min);

                prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prm150to180.ToString(),
                                                            EnumHelper.Description(ComplianceChapterEnum.prm150to180),
                                                            true);
                ComplianceParameters.Add(prm15min);

                prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prmFlicker.ToString(),
                                                            EnumHelper.Description(ComplianceChapterEnum.prmFlicker),
                                                            true);
                ComplianceParameters.Add(prm15min);

                prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prmTransients.ToString(),
                                                            EnumHelper.Description(ComplianceChapterEnum.prmTransients),
                                                            true);
                ComplianceParameters.Add(prm15min);

                prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prmFreqDev.ToString(),
                                                            EnumHelper.Description(ComplianceChapterEnum.prmFreqDev),
                                                            true);
                ComplianceParameters.Add(prm15min);

                prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prmVoltageHarmonics.ToString(),
                                                            EnumHelper.Description(ComplianceChapterEnum.prmVoltageHarmonics),
                                                            true);
                ComplianceParameters.Add(prm15min);

                prm15min = new ComplianceParameterViewModel(ComplianceChapterEnum.prmInterHarmonics.ToString(),
                                                            EnumHelper.Description(ComplianceChapterEnum.prmInterHarmonics),
                                                            true);
                ComplianceParameters.Add(prm15min);
            }
            // The base step runs after the list is filled, so it sees all seven items.
            base.SetInitialInput(isInEditMode);
        }

        /// <summary>
        /// Copies each item's IsSelected back by position: index 0 is prm15min, 2 is prmFlicker, 3
        /// is prmTransients, and so on up to 6, prmInterHarmonics. The list must hold at least
        /// seven items in SetInitialInput's order. The indexer setter adds any chapter missing from
        /// the map and overwrites any that is present.
        /// </summary>
        public override void SaveData()
        {
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm15min] = ComplianceParameters[0].IsSelected;
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm150to180] = ComplianceParameters[1].IsSelected;
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFlicker] = ComplianceParameters[2].IsSelected;
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmTransients] = ComplianceParameters[3].IsSelected;
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFreqDev] = ComplianceParameters[4].IsSelected;
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmVoltageHarmonics] = ComplianceParameters[5].IsSelected;
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmInterHarmonics] = ComplianceParameters[6].IsSelected;

            //General page save data
            base.SaveData();
        }

        /// <summary>
        /// Counts the checked items, and a count of zero returns false. So clearing all seven makes
        /// the page invalid, while a single checked chapter, for example only flicker, makes it
        /// valid.
        /// </summary>
        public override bool IsValid()
        {
            int nullVlaues = ComplianceParameters.Where((x) => { return x.IsSelected == true; }).Count();

            if (nullVlaues == 0)
            {
                return false;
            }

            return true;
        }
    }
}
