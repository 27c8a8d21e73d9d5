/*
 * Holds one named entry for grouped selection: a group label, a selected flag and an enabled flag,
 * each announcing its change through the base view model. Setting IsSelected runs a virtual hook
 * before the notification, so derived items can react first. The constructor sets the fields
 * directly, so it raises no notifications and does not run the hook.
 */
using System;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.CommonUI.CustomControls
{
    public class SelectableGroupItem : BaseNamedViewModel, ISelectableGroupItem
    {
        protected bool _isSelected;
        protected bool _isEnabled;
        protected string _group;
        private EventTypesEnum _groupEnum;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnIsSelectedChangeHandler();
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public string Group
        {
            get { return _group; }
            set
            {
                _group = value;
                RaisePropertyChanged("Group");
            }
        }
        /// <summary>
        /// Unlike the other properties, GroupEnum raises no change notification.
        /// </summary>
        public EventTypesEnum GroupEnum
        {
            get { return _groupEnum; }
            set { _groupEnum = value; }
        }

        /// <summary>
        /// Not supported on this type: both get and set throw NotSupportedException.
        /// </summary>
        public ObservableCollection<SelectedGroupEvent> Events
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public SelectableGroupItem(string displayName, string group, bool isEnabled = true, bool isSelected =  false)
            : base(displayName)
        {
            _group = group;
            _isSelected = isSelected;
            _isEnabled = isEnabled;
        }

        /// <summary>
        /// Empty here; derived types override it to act on a selection change. It runs on every
        /// IsSelected set, even when the value is unchanged.
        /// </summary>
        protected virtual void OnIsSelectedChangeHandler()
        {
        }
    }
}
