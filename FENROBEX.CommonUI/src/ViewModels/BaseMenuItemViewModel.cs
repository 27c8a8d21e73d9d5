/*
 * Menu entry view model for a tree of menu items. Each item holds a title, command, enabled and
 * selected state and its own child items, and notifies bindings through Prism's NotificationObject
 * when most of these change. The constructor fills the backing fields directly, so no change
 * notifications fire while an item is being built.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace FENROBEX.CommonUI.ViewModels
{
    public class BaseMenuItemViewModel : NotificationObject
    {
        #region private variables
        private bool _isEnabled;
        private string _title;
        private bool _isSelected;
        private ICommand _Command;
        private ObservableCollection<BaseMenuItemViewModel> _children;
        #endregion



        #region public properties

        /// <summary>
        /// 
        /// a unique key identifies a task
        /// </summary>
        public string ID { get; private set; }



        /// <summary>
        /// 
        /// Gets and sets the title
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }



        /// <summary>
        /// 
        /// Gets and sets whether the item is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // IsEnabled is raised only on a real change, while Title, IsSelected and Command
                // notify on every assignment, even of the same value.
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }



        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }



        /// <summary>
        /// 
        /// Gets and sets the command associated with this item
        /// </summary>
        public ICommand Command
        {
            get { return _Command; }
            set
            {
                _Command = value;
                RaisePropertyChanged("Command");
            }
        }



        /// <summary>
        /// 
        /// Gets and sets the children
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> Children
        {
            get { return _children; }
            // Replacing the collection raises no change notification, so bound views only see
            // changes made inside the current collection.
            set { _children = value; }
        }



        public string ToolTip { get; set; }

        #endregion


        #region constructor


        /// <summary>
        /// 
        /// Public constructor
        /// </summary>
        /// <param name="title"></param>
        /// <param name="command"></param>
        public BaseMenuItemViewModel(string title, ICommand command, string id = null)
        {
            Children = new ObservableCollection<BaseMenuItemViewModel>();
            _title = title;
            _Command = command;
            _isEnabled = true;

            // The tooltip is copied from the title once; later Title changes do not update it.
            ToolTip = title;
            // A null id becomes an empty string, so ID is never null after construction.
            ID = id == null ? string.Empty : id;
        }
        #endregion
    }
}
