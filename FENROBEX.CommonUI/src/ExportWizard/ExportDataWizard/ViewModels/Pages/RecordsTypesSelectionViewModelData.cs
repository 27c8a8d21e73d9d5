/*
 * A wizard page that lets the user choose which kind of records to export: periodic only, events
 * only or RMS values. The constructor builds the options at once from the shared wizard data
 * source, so that source must be set first. The option that starts selected depends on whether
 * this is an edit and on the record type already held. CleanUp resets that record type before the
 * base class tears down the page.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ViewModels.Configuration;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages
{
    public class RecordsTypesSelectionViewModelData : SelectPageViewModel<ExportDataRecordsType>
    {
        private ExportWizardDataSource _wizardDataSource;
        private bool _IsInEditMode;
        private bool _isWithPeriodicAndEvents;

        public RecordsTypesSelectionViewModelData(ExportWizardDataSource wizardDataSource, bool isEditMode, bool isWithPeriodicAndEvents = true)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_RecordsTypeSelection", "Records Type Selection"))
        {
            _wizardDataSource = wizardDataSource;
            _isWithPeriodicAndEvents = isWithPeriodicAndEvents;
            _IsInEditMode = isEditMode;
            InitData(isEditMode);
        }

        #region IWizardPage
        /// <summary>
        /// Puts the record type on the data source back to PeriodicOnly, and only then runs the
        /// base cleanup.
        /// </summary>
        public override void CleanUp()
        {
            if (_wizardDataSource != null)
            {
                _wizardDataSource.ExportDataOutputRecordsType = ExportDataRecordsType.PeriodicOnly;
            }

            base.CleanUp();
        }
        #endregion

        #region init
        /// <summary>
        /// Three cases decide which option starts selected. For a new task with periodic offered,
        /// Periodic is selected. For a new task without periodic, Events is selected. For an edit,
        /// the option whose value matches ExportDataOutputRecordsType is selected. The RMS check
        /// reads the data source on every call, so it must not be null.
        /// </summary>
        private void InitData(bool isInEditMode)
        {
            // The periodic option is added only when periodic data is offered. When it is missing,
            // Events takes its place as the default for a new task.
            if (_isWithPeriodicAndEvents)
            {
                var perodicValue = new OptionViewModel<ExportDataRecordsType>(EnumHelper.Description(ExportDataRecordsType.PeriodicOnly), ExportDataRecordsType.PeriodicOnly, isSelectionEnabled: true);
                if (!isInEditMode || _wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.PeriodicOnly)
                    perodicValue.IsSelected = true;
                AddValue(perodicValue);
            }

            var eventsValue = new OptionViewModel<ExportDataRecordsType>(EnumHelper.Description(ExportDataRecordsType.EventsOnly), ExportDataRecordsType.EventsOnly, isSelectionEnabled: true);
            // When periodic is not offered and this is not an edit, the first test succeeds and
            // the second is skipped. In every other case the record type already stored decides.
            if ((!_isWithPeriodicAndEvents && !isInEditMode) || _wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventsOnly)
                eventsValue.IsSelected = true;
            AddValue(eventsValue);

            var rmsValue = new OptionViewModel<ExportDataRecordsType>(EnumHelper.Description(ExportDataRecordsType.RMSValues), ExportDataRecordsType.RMSValues, isSelectionEnabled: true);
            if (_wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.RMSValues)
                rmsValue.IsSelected = true;
            AddValue(rmsValue);
        }
        #endregion
    }
}
