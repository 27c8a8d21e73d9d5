/*
 * Builds a menu dialog with one item per menu command type, each labelled with that type's
 * Description() text. Assigning SelectedItem stores the pick and raises RequestClose with null
 * event args. Cancel raises RequestClose with EventArgs.Empty. CanClose returns true, so the
 * cancel command is never blocked.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using DevExpress.Mvvm;
    using Microsoft.Practices.Prism.ViewModel;

    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.Client.Infrastructers.Enums.Overview;
    using FENROBEX.Translator;

    internal class MenuDialogViewModel : NotificationObject, ICloseViewModel
    {
        private List<MenuDialogCommandType> _menuCommands;

        public bool IsMenuAvailable
        {
            get
            {
                // Reports false for a null or empty list, so an empty command list leaves the menu
                // unavailable.
                return MenuItems != null && MenuItems.Count > 0;
            }
        }

        public ObservableCollection<BaseMenuItemViewModel> MenuItems { get; protected set; }
        
        public DelegateCommand CancelCommand { get; set; }

        private BaseMenuItemViewModel _selectedItem;
        public BaseMenuItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;

                // Any assignment raises the close, even null or the same item again.
                this.RequestClose?.Invoke(this, null);
            }
        }
        public MenuDialogViewModel(List<MenuDialogCommandType> menuCommands)
        {
            // The copy keeps later changes to the caller's list out of the menu; a null list
            // throws here.
            _menuCommands = new List<MenuDialogCommandType>(menuCommands);
            InitMenuItems();
            CancelCommand = new DelegateCommand(Cancel, () => CanClose);
        }

        private void InitMenuItems()
        {
            MenuItems = new ObservableCollection<BaseMenuItemViewModel>();
            foreach (MenuDialogCommandType commandType in _menuCommands)
            {
                // Items carry only the text, so their order, duplicates included, follows
                // _menuCommands.
                MenuItems.Add(new BaseMenuItemViewModel(commandType.Description(), null, null));
            }
            RaisePropertyChanged(nameof(MenuItems));
            RaisePropertyChanged(nameof(IsMenuAvailable));

        }
        #region ICloseViewModel

        public bool CanClose
        {
            get { return true; }
        }

        public event EventHandler RequestClose;

        public void Cancel()
        {
            this.RequestClose?.Invoke(this, EventArgs.Empty);
        }

        #endregion

    }
}
