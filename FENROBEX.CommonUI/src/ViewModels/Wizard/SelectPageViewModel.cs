/*
 * Wizard page that offers a list of options and tracks which one was picked. Options go into
 * Values through the AddValue overloads. A selection arrives through SelectValueCommand or the
 * SelectedValue setter, and both route through OnSelectionChanged to raise SelectionChanged and
 * then the SelectedValueChanged hook. IsValid passes once any option is selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.ViewModels.Configuration;

namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    public class SelectPageViewModel<TValue> : BaseWorkspaceViewModel, IWizardPage
    {
        #region Constructors

        public SelectPageViewModel(string pageName)
            : base(pageName)
        {
            // New pages start as a plain step placed before the current page; the location is set
            // through its field, so no PageLocation notification fires here.
            PageType = PageStepType.None;
            _pageLocation = WizardPageLocation.BeforeCurrent;
            IsBeforeCurrentPage = true;
            SelectValueCommand =
                new DelegateCommand<object>(val =>
                                                {
                                                    // Any exception raised while selecting, including
                                                    // one from a SelectionChanged subscriber, is caught
                                                    // and discarded, so the command never passes it on.
                                                    try
                                                    {
                                                        // The parameter is cast with as, so a parameter that
                                                        // is not an option of this type is ignored and the
                                                        // selection stays unchanged.
                                                        var v = val as OptionViewModel<TValue>;
                                                        if (v != default(OptionViewModel<TValue>))
                                                        {
                                                            _selectedValue = v;
                                                            _selectedValue.IsSelected = true;
                                                            OnSelectionChanged(v.Value);
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                });
            Values = new ObservableCollection<OptionViewModel<TValue>>();
        }

        #endregion

        #region Properties

        public PageStepType PageType
        {
            get { return _stepType; }
            set
            {
                _stepType = value;
                RaisePropertyChanged("PageType");
            }
        }

        public WizardPageLocation PageLocation
        {
            get { return _pageLocation; }
            set
            {
                _pageLocation = value;
                RaisePropertyChanged("PageLocation");
            }
        }

        public bool IsCurrentPage
        {
            get { return _isCurrentPage; }
            set
            {
                _isCurrentPage = value;
                RaisePropertyChanged("IsCurrentPage");
            }
        }

        public bool IsBeforeCurrentPage
        {
            get { return _isBeforeCurrentPage; }
            set
            {
                _isBeforeCurrentPage = value;
                RaisePropertyChanged("IsBeforeCurrentPage");
            }
        }

        public OptionViewModel<TValue> SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                _selectedValue = value;
                OnSelectionChanged(value.Value);
            }
        }

        public DelegateCommand<object> SelectValueCommand { get; private set; }

        public ObservableCollection<OptionViewModel<TValue>> Values { get; private set; }

        #endregion

        #region IWizardPage Members

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value; 
                RaisePropertyChanged("IsEnabled");
            }
        }

        #endregion

        #region Public methods

        public void AddValue(TValue value, string displayName, int sortValue)
        {
            Values.Add(new OptionViewModel<TValue>(displayName, value, sortValue));
        }

        public void AddValue(OptionViewModel<TValue> value)
        {
            // An option that is already marked selected becomes the page's selection without
            // raising SelectionChanged; the other overloads add new options unselected.
            if (value.IsSelected)
                _selectedValue = value;

            Values.Add(value);
        }

        public void AddValue(TValue value, string displayName)
        {
            Values.Add(new OptionViewModel<TValue>(displayName, value));
        }

        /// <summary>
        /// Returns the same option as SelectedValue, or null while nothing has been picked.
        /// </summary>
        public OptionViewModel<TValue> GetValue()
        {
            return _selectedValue;
        }

        public virtual bool IsValid()
        {
            // Virtual, so derived pages can add checks beyond having a selection.
            return (_selectedValue != default(OptionViewModel<TValue>));
        }

        public virtual void SaveData()
        {
        }

        public virtual void CleanUp()
        {
        }

        protected virtual void SelectedValueChanged()
        {
        }

        #endregion

        #region Events

        public event SelectionChangeDelegate<TValue> SelectionChanged;

        protected virtual void OnSelectionChanged(TValue newSelection)
        {
            // Copying the handler first means a subscriber removed between the check and the call
            // cannot cause a null invocation.
            var evt = SelectionChanged;
            if (evt != null)
                evt(newSelection);

            // The subclass hook runs after all SelectionChanged subscribers have been notified.
            SelectedValueChanged();
        }

        #endregion

        #region Fields

        private bool _isCurrentPage;
        private bool _isBeforeCurrentPage;
        /// <summary>
        /// Protected so subclasses can read or set the selection directly; assigning the field
        /// skips every notification.
        /// </summary>
        protected OptionViewModel<TValue> _selectedValue;
        private PageStepType _stepType;
        private WizardPageLocation _pageLocation;
        private bool _isEnabled = true;

        #endregion


    }
}
