/*
 * Specialises the shared event-log events page for PQDIF export. Only the current unbalance,
 * swell, dip and transient classes can be chosen, and SaveData writes the chosen events and the
 * pre- and post-event margins into the wizard data source. The PQDIF wizard view model creates
 * this page for Periodic exports and calls SaveData when leaving the SelectEventsPQDIF state.
 */
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.CustomControls;
using TelroLor;

namespace FENROBEX.Tasks.ExportPQDIFTaskUI.ViewModels.WizardPages
{
    public class ExportEventsPQDIFViewModel : EventsLogEventsViewModel
    {
        #region Constructor
        /// <summary>
        /// Every construction passes true as the base constructor's third argument.
        /// </summary>
        public ExportEventsPQDIFViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode) :
            base(wizardDataSource, isInEditMode, true)
        {

        }
        #endregion

        #region Init and update view models methods
        protected override List<EventClass> FilterEventsToConfigurableOnes(List<EventClass> sourceItemsCollectionAsList)
        {
            // Keeps the input order and any duplicates. An input with none of the four classes
            // gives an empty list, leaving nothing to configure.
            var sourceList = sourceItemsCollectionAsList
                                .Where(x => x == EventClass.CurrentUnbalance ||
                                            x == EventClass.CurrentSwell ||
                                            x == EventClass.CurrentDip ||
                                            x == EventClass.CurrentTransient)
                                .ToList();

            return sourceList.ToList();
        }
        #endregion

        #region ViewModel Data Save Methods

        public override void SaveData()
        {
            // Both selection lists are cleared on every save, so saving with an empty destination
            // leaves no selected events while the margins keep their previous values.
            _wizardDataSource.EventLogSelectedEvents.SelectedEvents.Clear();
            _wizardDataSource.EventLogSelectedEvents.SelectedCustomEVents.Clear();
            if (DestinationItemsCollection.Count > 0)
            {
                PQZTimeSpan preMargin;
                PQZTimeSpan postMargin;

                foreach (SelectedGroupEvent group in DestinationItemsCollection)
                {
                    foreach (SelectedGroupEvent ev in group.Events)
                    {
                        // An EventConfigID of 0 marks a plain event class. Any other ID is saved
                        // together with its class, so CurrentDip with ID 5 is stored as
                        // (CurrentDip, 5).
                        if (ev.EventConfigID == 0)
                        {
                            _wizardDataSource.EventLogSelectedEvents.SelectedEvents.Add(ev.Class);
                        }
                        else
                        {
                            _wizardDataSource.EventLogSelectedEvents.SelectedCustomEVents.Add(new Tuple<EventClass, uint>(ev.Class, ev.EventConfigID));
                        }
                    }
                }

                // Each margin is built from this page's separate minute, second and millisecond
                // selections.
                preMargin = CreatePQZTimeSpan(SelectedMinutesPreMargin, SelectedSecondsPreMargin, SelectedMilliSecondsPreMargin);

                postMargin = CreatePQZTimeSpan(SelectedMinutesPostMargin, SelectedSecondsPostMargin, SelectedMilliSecondsPostMargin);

                _wizardDataSource.EventLogSelectedEvents.PreEventMargin = preMargin;
                _wizardDataSource.EventLogSelectedEvents.PostEventMargin = postMargin;
            }
        }

        #endregion

        public override void CleanUp()
        {
            // The selections are cleared only when a data source exists; the base cleanup runs
            // either way.
            if (_wizardDataSource != null)
            {
                _wizardDataSource.EventLogSelectedEvents.SelectedEvents.Clear();
                _wizardDataSource.EventLogSelectedEvents.SelectedCustomEVents.Clear();
            }
            base.CleanUp();
        }

        /// <summary>
        /// Returns false whatever the page's state.
        /// </summary>
        public Boolean DoDisplayEventsMargins
        {
            get { return false; }
        }

        

    }
}
