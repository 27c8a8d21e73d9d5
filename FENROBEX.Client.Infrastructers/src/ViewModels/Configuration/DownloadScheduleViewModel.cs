/*
 * Edits a download schedule, which is a set of weekdays plus a start and end time, held as a
 * DataFetcherSchdeule that is read from and written back to an XML string. Two copies are kept:
 * _dataFetcher is the working copy that the bound properties change, and _oldataFetcher is the
 * baseline that IsChanged is measured against. Each setter changes the working copy and then calls
 * UpdateValue. UpdateValue serializes the working copy again, compares it with the baseline and
 * raises UpdateValueEvent with the shared parameter and the new string value. ApplyNewValues
 * copies the working values into the baseline, so later edits are measured from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.DataFetcher;
using FENROBEX.Data.DataFetcher.Utilities;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DownloadScheduleViewModel : NotificationObject, IConfigurationElement
    {
        private DataFetcherSchdeule _dataFetcher;
        private DataFetcherSchdeule _oldataFetcher;

        private bool _isEnable;
        private bool _isVisible;
        /// <summary>
        /// Static, so it is looked up once for the type and every instance reports the same
        /// parameter.
        /// </summary>
        private static ConfigurationParameterBase _param = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DownloadSchedule);

        public DownloadScheduleViewModel(string xmlValues)
        {
            InidData(xmlValues);

        }

        public string Description
        {
            get
            {
                return FENROBEX.Translator.EnumHelper.Description(StandardConfigurationEnum.DownloadSchedule);
            }
        }

        /// <summary>
        /// Empty input builds a 01:00-03:00 working window but a 00:00-23:59 baseline, so the two
        /// differ from the start. A parse failure falls back to the same defaults as empty input.
        /// </summary>
        private void InidData(string xmlValues)
        {
            if (string.IsNullOrEmpty(xmlValues))
            {
                _dataFetcher = new DataFetcherSchdeule(new HashSet<DayOfWeek>(), TimeSpan.FromHours(1), TimeSpan.FromHours(3));
                _oldataFetcher = new DataFetcherSchdeule(new HashSet<DayOfWeek>(), TimeSpan.FromHours(0), TimeSpan.FromMinutes(1439));
            }
            else
            {
                try
                {
                    // The string is parsed a second time for the baseline instead of sharing one
                    // reference. If both fields held the same object, edits would also change the
                    // baseline and the Equals check in UpdateValue could never report a change.
                    _dataFetcher = DataFetcherSchdeuleXMLUtility.XMLToDataFetcherSchdeule(xmlValues);
                    _oldataFetcher = DataFetcherSchdeuleXMLUtility.XMLToDataFetcherSchdeule(xmlValues);
                }
                catch (Exception e) { InidData(null); }
            }
        }

        /// <summary>
        /// Each weekday property follows the same pattern. The getter reports whether the day is in
        /// DownloadDays, and the setter adds or removes it and then calls UpdateValue, even when
        /// the value did not change.
        /// </summary>
        public bool Sunday
        {
            get { return _dataFetcher.DownloadDays.Contains(DayOfWeek.Sunday); }
            set { if (value) { _dataFetcher.DownloadDays.Add(DayOfWeek.Sunday); } else { _dataFetcher.DownloadDays.Remove(DayOfWeek.Sunday); } UpdateValue(); }
        }
        public bool Monday
        {
            get { return _dataFetcher.DownloadDays.Contains(DayOfWeek.Monday); }
            set { if (value) { _dataFetcher.DownloadDays.Add(DayOfWeek.Monday); } else { _dataFetcher.DownloadDays.Remove(DayOfWeek.Monday); } UpdateValue(); }
        }
        public bool Tuesday
        {
            get { return _dataFetcher.DownloadDays.Contains(DayOfWeek.Tuesday); }
            set { if (value) { _dataFetcher.DownloadDays.Add(DayOfWeek.Tuesday); } else { _dataFetcher.DownloadDays.Remove(DayOfWeek.Tuesday); } UpdateValue();}
        }
        public bool Wednesday
        {
            get { return _dataFetcher.DownloadDays.Contains(DayOfWeek.Wednesday); }
            set { if (value) { _dataFetcher.DownloadDays.Add(DayOfWeek.Wednesday); } else { _dataFetcher.DownloadDays.Remove(DayOfWeek.Wednesday); } UpdateValue(); }
        }
        public bool Thursday
        {
            get { return _dataFetcher.DownloadDays.Contains(DayOfWeek.Thursday); }
            set { if (value) { _dataFetcher.DownloadDays.Add(DayOfWeek.Thursday); } else { _dataFetcher.DownloadDays.Remove(DayOfWeek.Thursday); } UpdateValue(); }
        }
        public bool Friday
        {
            get { return _dataFetcher.DownloadDays.Contains(DayOfWeek.Friday); }
            set { if (value) { _dataFetcher.DownloadDays.Add(DayOfWeek.Friday); } else { _dataFetcher.DownloadDays.Remove(DayOfWeek.Friday); } UpdateValue(); }
        }
        public bool Saturday
        {
            get { return _dataFetcher.DownloadDays.Contains(DayOfWeek.Saturday); }
            set { if (value) { _dataFetcher.DownloadDays.Add(DayOfWeek.Saturday); } else { _dataFetcher.DownloadDays.Remove(DayOfWeek.Saturday); } UpdateValue(); }
        }


        /// <summary>
        /// From and To write straight into the working schedule without checking one against the
        /// other. A bad range is only reported through IsInvalid.
        /// </summary>
        public TimeSpan From
        {
            get { return _dataFetcher.StartTime; }
            set { _dataFetcher.StartTime = value; UpdateValue(); }
        }
        public TimeSpan To
        {
            get { return _dataFetcher.EndTime; }
            set { _dataFetcher.EndTime = value; UpdateValue(); }
        }


        /// <summary>
        /// True only when start equals end. For example, From=To=01:00 is invalid, but From=03:00
        /// with To=01:00 is not flagged. The setter ignores writes, and no change notification is
        /// raised for this property.
        /// </summary>
        public bool IsInvalid { get { return this.From == this.To; } set {} }

        public bool IsEnabled
        {
            get { return _isEnable; }
            set { _isEnable = value; RaisePropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// Set by UpdateValue and ApplyNewValues, which each raise the IsChanged notification
        /// themselves.
        /// </summary>
        public bool IsChanged { get; set; }
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }
        public ConfigurationParameterBase Parameter
        {
            get { return _param; }
        }

        /// <summary>
        /// Serializes the working copy on every read, so it always reflects unsaved edits.
        /// </summary>
        public BaseValue Value
        {
            get 
            {
                var xmlStr = DataFetcherSchdeuleXMLUtility.DataFetcherSchdeuleToXML(_dataFetcher);
                return new FENROBEXValue<string>(xmlStr,type: FENROBEXType.STRING);
            }
        }
        public event EventHandler<ConfigurationUpdateArgs> UpdateValueEvent;
        /// <summary>
        /// The validity flag is copied onto the event args before listeners run, so they can reject
        /// a same-time range. IsChanged depends on DataFetcherSchdeule.Equals between the working
        /// copy and the baseline.
        /// </summary>
        public void UpdateValue()
        {
            var str = DataFetcherSchdeuleXMLUtility.DataFetcherSchdeuleToXML(_dataFetcher);
            var arg = new ConfigurationUpdateArgs(_param, new FENROBEXValue<string>(str, type: FENROBEXType.STRING));
            arg.IsInvalid = this.IsInvalid;
            this.IsChanged = !_dataFetcher.Equals(_oldataFetcher);
            RaisePropertyChanged("IsChanged");
            if (UpdateValueEvent != null)
            {
                UpdateValueEvent(this,arg  );
            }
        }

        /// <summary>
        /// After this call the baseline matches the working copy, so the next UpdateValue reports
        /// no change until another edit is made.
        /// </summary>
        internal void ApplyNewValues()
        {
            this.IsChanged = false;
            this._oldataFetcher.Update(this._dataFetcher);
            RaisePropertyChanged("IsChanged");
            return;
        }
    }
}
