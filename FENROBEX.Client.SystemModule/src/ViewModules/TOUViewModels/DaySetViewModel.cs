/*
 * Presents the day parts of one day set of a TOU calendar, such as a single weekday, weekdays,
 * weekend or day off. A template-based instance reads its parts from one slot of a
 * DailyGroupData's DayCollection, chosen by the set type and the billing week start. Assigning
 * DayParts writes the parts back into every slot that type covers. A record-based instance shows
 * the parts of a DailyRecordData and is not editable. Both forms subscribe to the data model's
 * TariffsChanged event to move day parts off tariffs that no longer exist.
 */
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class DaySetViewModel : BestSetViewModel
    {
        #region Private Attributes
        private List<DayPartData> _DayParts;
        private DailyGroupData _templateData;
        private TOUMainViewModel _touMainVM;
        #endregion

        #region Public Properties
        /// <summary>
        /// IsEditable (private set getter only) property
        /// </summary>
        public bool IsEditable { get; private set; }

        /// <summary>
        /// DayParts property that represents the day parts of this day set.
        /// Setting it stores the day parts in the template data.
        /// </summary>
        public List<DayPartData> DayParts
        {
            get { return _DayParts; }
            // The template is updated only when the list is assigned. Adding to or removing from
            // the returned list does not reach the template until the list is assigned again.
            set
            {
                _DayParts = value;
                StoreDayPartsInTemplateData(ref _templateData, _daySetType);
            }
        }


        public DailyRecordData RecordData { get; private set; }

        /// <summary>
        /// This value is recomputed from the configuration on each read, so a week-start change
        /// alters the slot index used by the next read or store.
        /// </summary>
        public DayType WeekStartsAt
        {
            get { return _dataModel.Configuration.GetBillingWeekStartDay(); }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DaySetViewModel" /> class.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="templateData">The template data.</param>
        /// <param name="daySetType">Type of the day set.</param>
        /// <param name="isEditable">if set to <c>true</c> [is editable].</param>
        /// <param name="touMainVM">The tou main viewmodel.</param>
        public DaySetViewModel(DataModel dataModel, DailyGroupData templateData, WeekDays daySetType, bool isEditable, TOUMainViewModel touMainVM)
        {
            _dataModel = dataModel;
            _templateData = templateData;
            TariffDataList = dataModel.Tariffs.Items;
            dataModel.TariffsChanged += OnTariffsChanged;
            _daySetType = daySetType;
            this.IsEditable = isEditable;
            Name = base.SetTypeToStringConverter(daySetType);
            // _DayParts is filled directly rather than through the DayParts setter, so building
            // the view model writes nothing back into the template. It runs after _dataModel and
            // _daySetType are set because the slot lookup reads WeekStartsAt.
            _DayParts = GetDayPartDataFromTemplateData(templateData, daySetType);
            _touMainVM = touMainVM;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DaySetViewModel" /> class.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="recordData">The record data.</param>
        public DaySetViewModel(DataModel dataModel, DailyRecordData recordData)
        {
            _dataModel = dataModel;
            TariffDataList = dataModel.Tariffs.Items;
            dataModel.TariffsChanged += OnTariffsChanged;
            IsEditable = false;
            Name = recordData.Name;
            // This list is the record's own DayPartCollection, not a copy, so edits to it change
            // the record. This constructor leaves the template and the main view model unset.
            _DayParts = recordData.DayPartCollection;
            RecordData = recordData;
        }

        #endregion
        #region Helpers
        /// <summary>
        /// Populates the day parts from data.
        /// </summary>
        /// <param name="templateData">The template data.</param>
        /// <param name="daySetType">Type of the day set.</param>
        /// <returns></returns>
        internal List<DayPartData> GetDayPartDataFromTemplateData(DailyGroupData templateData, WeekDays daySetType)
        {
            var retVal = new List<DayPartData>();
            // Group types read one representative slot: WeekDay, WorkDay, NonWorkDay and WeekEnd
            // read slot 0, Weekend reads slot 5 and DayOff reads slot 6. A type matching no case
            // yields an empty list. The list holds the template's own DayPartData objects, not
            // copies.
            switch (daySetType)
            {
                case WeekDays.Sunday:
                case WeekDays.Monday:
                case WeekDays.Tuesday:
                case WeekDays.Wednesday:
                case WeekDays.Thursday:
                case WeekDays.Friday:
                case WeekDays.Saturday:
                    // The cast reuses the numeric value, so Sunday to Saturday in WeekDays must
                    // carry the same numbers as System.DayOfWeek (Sunday 0 through Saturday 6).
                    // The slot index depends on both the day and WeekStartsAt.
                    var dayIndex = DateTimeManipulations.GetIndexOfDay((System.DayOfWeek)daySetType, WeekStartsAt);
                    foreach (var dayPart in templateData.DayCollection[dayIndex].DayPartCollection)
                    {
                        retVal.Add(dayPart);
                    }
                    break;
                case WeekDays.WeekDay:
                case WeekDays.WorkDay:
                    foreach (var dayPart in templateData.DayCollection[0].DayPartCollection)
                    {
                        retVal.Add(dayPart);
                    }
                    break;
                case WeekDays.Weekend:
                    foreach (var dayPart in templateData.DayCollection[5].DayPartCollection)
                    {
                        retVal.Add(dayPart);
                    }
                    break;
                case WeekDays.NonWorkDay:
                case WeekDays.WeekEnd:
                    foreach (var dayPart in templateData.DayCollection[0].DayPartCollection)
                    {
                        retVal.Add(dayPart);
                    }
                    break;
                case WeekDays.DayOff:
                    foreach (var dayPart in templateData.DayCollection[6].DayPartCollection)
                    {
                        retVal.Add(dayPart);
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Stores the day parts in template data.
        /// </summary>
        /// <param name="templateData">The template data.</param>
        /// <param name="daySetType">Type of the day set.</param>
        internal void StoreDayPartsInTemplateData(ref DailyGroupData templateData, WeekDays daySetType)
        {
            // Each covered slot is cleared before it is filled, so older parts do not remain, and
            // slots outside the set are left untouched. The same DayPartData objects go into every
            // covered slot, so a change to one part shows in all of those slots.
            switch (daySetType)
            {
                case WeekDays.Sunday:
                case WeekDays.Monday:
                case WeekDays.Tuesday:
                case WeekDays.Wednesday:
                case WeekDays.Thursday:
                case WeekDays.Friday:
                case WeekDays.Saturday:
                    var dayIndex = DateTimeManipulations.GetIndexOfDay((System.DayOfWeek)daySetType, WeekStartsAt);
                    templateData.DayCollection[dayIndex].DayPartCollection.Clear();
                    foreach (var dayPart in _DayParts)
                    {
                        templateData.DayCollection[dayIndex].DayPartCollection.Add(dayPart);
                    }
                    break;
                // WeekDay and WeekEnd overwrite all slots from 0 to 6 with the same parts.
                case WeekDays.WeekDay:
                case WeekDays.WeekEnd:
                    templateData.DayCollection[0].DayPartCollection.Clear();
                    templateData.DayCollection[1].DayPartCollection.Clear();
                    templateData.DayCollection[2].DayPartCollection.Clear();
                    templateData.DayCollection[3].DayPartCollection.Clear();
                    templateData.DayCollection[4].DayPartCollection.Clear();
                    templateData.DayCollection[5].DayPartCollection.Clear();
                    templateData.DayCollection[6].DayPartCollection.Clear();
                    foreach (var dayPart in _DayParts)
                    {
                        templateData.DayCollection[0].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[1].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[2].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[3].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[4].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[5].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[6].DayPartCollection.Add(dayPart);
                    }
                    break;
                // WorkDay and NonWorkDay cover slots 0 to 4 only.
                case WeekDays.WorkDay:
                case WeekDays.NonWorkDay:
                    templateData.DayCollection[0].DayPartCollection.Clear();
                    templateData.DayCollection[1].DayPartCollection.Clear();
                    templateData.DayCollection[2].DayPartCollection.Clear();
                    templateData.DayCollection[3].DayPartCollection.Clear();
                    templateData.DayCollection[4].DayPartCollection.Clear();
                    foreach (var dayPart in _DayParts)
                    {
                        templateData.DayCollection[0].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[1].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[2].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[3].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[4].DayPartCollection.Add(dayPart);
                    }
                    break;
                // Weekend and DayOff cover slots 5 and 6. For example, storing two parts for
                // Weekend leaves two entries in each of slots 5 and 6, while slots 0 to 4 are
                // unchanged.
                case WeekDays.Weekend:
                case WeekDays.DayOff:
                    templateData.DayCollection[5].DayPartCollection.Clear();
                    templateData.DayCollection[6].DayPartCollection.Clear();
                    foreach (var dayPart in _DayParts)
                    {
                        templateData.DayCollection[5].DayPartCollection.Add(dayPart);
                        templateData.DayCollection[6].DayPartCollection.Add(dayPart);
                    }
                    break;
            }
        }
        /// <summary>
        /// Gets the original daily group data.
        /// </summary>
        /// <returns></returns>
        public DailyGroupData GetOriginalDailyGroupData()
        {
            return _templateData;
        }

        /// <summary>
        /// The given value is copied to the parent's flag, so passing false clears it.
        /// </summary>
        public void DaySetChanged(bool isChanged)
        {
            _touMainVM.IsConfigurationChanged = isChanged;
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// Called when [tariffs changed].
        /// This will happen when Tariffs are changed by the user. 
        /// If there is any daypart using a tariff that does not exist, we should replace it with an existing one.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnTariffsChanged(object sender, System.EventArgs e)
        {
            // The list is re-read first so that the Contains test below checks against the tariffs
            // as they are after the change.
            TariffDataList = _dataModel.Tariffs.Items;
            foreach (DayPartData dayPart in DayParts)
            {
                if (!TariffDataList.Contains(dayPart.Tariff))
                {
                    var tariff = TariffDataList.FirstOrDefault();
                    if (tariff != null)
                    {
                        // The assignment changes the shared DayPartData object itself, so the
                        // template slots or the record holding that object see the new tariff
                        // without a separate store.
                        dayPart.Tariff = tariff;
                        continue;
                    }

                    dayPart.Tariff = TariffData.Empty;
                    continue;
                }
            }

        }
        #endregion

    }
}
