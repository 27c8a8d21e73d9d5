/*
 * Builds a wizard page offering seven scatter event chart types as options, All through Inrush,
 * and preselects the type already stored on the data source passed in. When no type is stored yet,
 * All is preselected. CleanUp puts the stored type back to All before the base cleanup runs. The
 * data source must not be null at construction, because InitData reads it immediately.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectScatterEventChartTypePageViewModel : SelectPageViewModel<ScatterEventChartTypeEnum>
    {
        #region private field

        /// <summary>
        /// Read to preselect the options and reset by CleanUp.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;

        #endregion private field

        #region constructors

        /// <summary>
        /// The page title is looked up by key, with the English text as the fallback.
        /// </summary>
        public SelectScatterEventChartTypePageViewModel(AddInvestigationDataSource addInvestigationDataSource) : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectScatterEventChartType", "Scatter Event Chart Type"))
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            // Options are built once, here; later changes to the stored type do not reselect them.
            InitData();
        }

        #endregion constructors

        #region overrided method

        public override void CleanUp()
        {
            if (_addInvestigationDataSource != null)
            {
                // Reset to All rather than null; InitData selects All in both cases, so a page
                // built afterwards starts the same way.
                _addInvestigationDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.All;
            }

            base.CleanUp();
        }

        #endregion overrided method

        #region private methods

        /// <summary>
        /// Adds one option per chart type in a fixed display order, each labelled with its enum
        /// description and added through AddValue.
        /// </summary>
        private void InitData()
        {
            var item = new OptionViewModel<ScatterEventChartTypeEnum>(EnumHelper.Description(ScatterEventChartTypeEnum.All),
                ScatterEventChartTypeEnum.All, true);
            // True when no type is stored yet or All itself is stored. Example: with Sag stored
            // this is false, and only the Sag option below becomes true.
            item.IsSelected = !_addInvestigationDataSource.ScatterEventChartType.HasValue || item.Value == _addInvestigationDataSource.ScatterEventChartType;
            AddValue(item);
            item = new OptionViewModel<ScatterEventChartTypeEnum>(EnumHelper.Description(ScatterEventChartTypeEnum.Performance),
                ScatterEventChartTypeEnum.Performance, true);
            // The comparison with a null stored type yields false, so with nothing stored only All
            // ends up selected.
            item.IsSelected = item.Value == _addInvestigationDataSource.ScatterEventChartType;
            AddValue(item);
            item = new OptionViewModel<ScatterEventChartTypeEnum>(EnumHelper.Description(ScatterEventChartTypeEnum.Sag),
                ScatterEventChartTypeEnum.Sag, true);
            item.IsSelected = item.Value == _addInvestigationDataSource.ScatterEventChartType;
            AddValue(item);
            item = new OptionViewModel<ScatterEventChartTypeEnum>(EnumHelper.Description(ScatterEventChartTypeEnum.Swell),
                ScatterEventChartTypeEnum.Swell, true);
            item.IsSelected = item.Value == _addInvestigationDataSource.ScatterEventChartType;
            AddValue(item);
            item = new OptionViewModel<ScatterEventChartTypeEnum>(EnumHelper.Description(ScatterEventChartTypeEnum.Interrupt),
                ScatterEventChartTypeEnum.Interrupt, true);
            item.IsSelected = item.Value == _addInvestigationDataSource.ScatterEventChartType;
            AddValue(item);
            item = new OptionViewModel<ScatterEventChartTypeEnum>(EnumHelper.Description(ScatterEventChartTypeEnum.Flicker),
                ScatterEventChartTypeEnum.Flicker, true);
            item.IsSelected = item.Value == _addInvestigationDataSource.ScatterEventChartType;
            AddValue(item);
            item = new OptionViewModel<ScatterEventChartTypeEnum>(EnumHelper.Description(ScatterEventChartTypeEnum.Inrush),
                ScatterEventChartTypeEnum.Inrush, true);
            item.IsSelected = item.Value == _addInvestigationDataSource.ScatterEventChartType;
            AddValue(item);
        }

        #endregion private methods
    }
}
