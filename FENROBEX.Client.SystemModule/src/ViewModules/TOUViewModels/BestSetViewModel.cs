/*
 * Turns a WeekDays day-set value into a display label and holds the naming, data model and tariff
 * list that the day-set screens bind to. Each label comes from
 * TranslationManager.Instance.TranslateOrSetDefault, so a missing translation falls back to the
 * English default given beside its key. Range values are built by joining the labels of their
 * first and last day with "-", reusing the single-day keys rather than separate range keys.
 */
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System.Collections.Generic;
using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    /// <summary>
    /// Holds no logic beyond the label conversion, so derived view models supply the values in
    /// Name, _dataModel and TariffDataList.
    /// </summary>
    public class BestSetViewModel : ViewModelBase
    {
        #region Fields
        protected WeekDays _daySetType;
        
        protected DataModel _dataModel;
        #endregion


        #region Methods
        /// <summary>
        /// Returns a localized label for one day or a day range; for example SundayToThursday with
        /// no translations loaded yields "Sunday-Thursday", built from the two single-day keys and
        /// a literal hyphen that is not translated.
        /// </summary>
        protected string SetTypeToStringConverter(WeekDays daySetType)
        {
            switch (daySetType)
            {
                case WeekDays.Sunday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Sunday","Sunday");

                case WeekDays.Monday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Monday", "Monday");

                case WeekDays.Tuesday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Tuesday", "Tuesday");

                case WeekDays.Wednesday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Wednesday", "Wednesday");

                case WeekDays.Thursday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Thursday", "Thursday");

                case WeekDays.Friday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Friday", "Friday");

                case WeekDays.Saturday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Saturday", "Saturday");

                // WeekDays.WeekDays is rendered as the full span from Sunday to Saturday, not as a
                // word of its own.
                case WeekDays.WeekDays:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Sunday", "Sunday") 
                        + "-" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Saturday", "Saturday");

                case WeekDays.SundayToThursday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Sunday", "Sunday")
                        + "-" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Thursday", "Thursday");

                case WeekDays.FridayToSaturday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Friday", "Friday")
                        + "-" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Saturday", "Saturday");

                case WeekDays.MondayToSunday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Monday", "Monday")
                        + "-" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Sunday", "Sunday");

                case WeekDays.MondayToFriday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Monday", "Monday")
                        + "-" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Friday", "Friday");

                case WeekDays.SaturdayToSunday:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Saturday", "Saturday")
                        + "-" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Sunday", "Sunday");

                // Any value not listed above, including combined flag values if the enum allows
                // them, gives an empty label instead of throwing.
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Only this class and its subclasses can change the name; bound views can only read it.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Read-only view of the protected _dataModel field, which only this class and its
        /// subclasses can assign.
        /// </summary>
        public DataModel DataContainer
        {
            get
            {
                return _dataModel;
            }
        }

        public List<TariffData> TariffDataList { get; set; }

        #endregion
    }
}
