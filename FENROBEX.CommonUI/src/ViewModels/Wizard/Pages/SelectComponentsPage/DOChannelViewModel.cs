/*
 * Represents one numbered output channel as a selectable item that remembers its starting state,
 * so IsChanged tells whether the user toggled it away from that baseline.
 */
using System;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage
{
    public class DOChannelViewModel : BaseNamedViewModel
    {
        bool _isSelected;
        bool _oldValue;
        uint _channelNum;

        public DOChannelViewModel(uint channelNum, string displayName, bool initialValue=false) : base(displayName)
        {
            ChannelNum = channelNum;
            _oldValue = initialValue;
            IsSelected = initialValue;
        }

        public uint ChannelNum
        {
            get
            {
                return _channelNum;
            }
            set
            {
                _channelNum = value;
                RaisePropertyChanged("ChannelNum");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The getter doubles each underscore so a label that treats a single underscore as an
        /// access-key marker shows it literally; the setter stores the raw text.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _name.Replace("_", "__");
            }
            set
            {
                _name = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Baseline for IsChanged; setting it raises no notification, and assigning the current
        /// IsSelected here makes IsChanged false.
        /// </summary>
        public bool OldValue
        {
            get
            {
                return _oldValue;
            }
            set
            {
                _oldValue = value;
            }
        }

        /// <summary>
        /// Computed on read and raises no change notification of its own.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return !(IsSelected == _oldValue);
            }
        }
    }
}
