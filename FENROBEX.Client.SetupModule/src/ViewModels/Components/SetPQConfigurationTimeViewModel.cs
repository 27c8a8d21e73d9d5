/*
 * Bindable time range for a configuration, defaulting to the last day and ending now, with the now
 * option selected. IsNowSelected and IsNewSelected are kept as opposites: each setter flips the
 * other field and raises a change only for the other property.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class SetPQConfigurationTimeViewModel : NotificationObject
    {
        private DateTime _start;
        private DateTime _end;

        private bool _isNowSelected;
        private bool _isNewSelected;

        public SetPQConfigurationTimeViewModel()
        {
            StartTime = DateTime.Now.Subtract(TimeSpan.FromDays(1));
            EndTime = DateTime.Now;

            // Set through the property so that _isNewSelected becomes false as well.
            IsNowSelected = true;
        }

        #region Bindiings

        public DateTime StartTime
        {
            get => _start;
            set
            {
                _start = value;
            }
        }

        public DateTime EndTime
        {
            get => _end;
            set
            {
                _end = value;
            }
        }

        public bool IsRangeValid { get; set; }

        public bool IsNowSelected
        {
            get => _isNowSelected;
            set
            {
                _isNowSelected = value;

                _isNewSelected = !value;

                RaisePropertyChanged(nameof(IsNewSelected));
            }
        }
        public bool IsNewSelected
        {
            get => _isNewSelected;
            set
            {
                _isNewSelected = value;

                _isNowSelected = !value;

                RaisePropertyChanged(nameof(IsNowSelected));
            }
        }

        /// <summary>
        /// The now option is always valid. Otherwise StartTime must be strictly before EndTime, so
        /// equal times fail.
        /// </summary>
        public bool IsValid
        {
            get => IsNowSelected || StartTime < EndTime;
        }

        public bool ClearAllOldRecords { get; set; }

        #endregion

    }
}
