using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU
{
    /// <summary>
    /// The  add new day structure dialog viewmodel
    /// </summary>
    public class AddNewDayStructureDialogViewModel : ViewModelBase, FENROBEX.CommonUI.ViewModels.ICloseViewModel
    {
        #region Fields
        private DayStructureBaseViewModel _selectedWorkspace;

        private Data.TOU.DataModel _dataContainer;

        public event EventHandler RequestClose;

        public event EventHandler ApplyConfiguration;

        public delegate void SaveToTemplateEventHandler(object obj, List<DayPartData> listDayParts);

        public event SaveToTemplateEventHandler SaveToTemplate;
        #endregion

        #region Ctor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataContainer"></param>
        public AddNewDayStructureDialogViewModel(Data.TOU.DataModel dataContainer)
        {
            _dataContainer = dataContainer;
            CancelCommand = new DelegateCommand(Cancel);
            ApplyCommand = new DelegateCommand(Apply);
            SaveTemplateCommand = new DelegateCommand(SaveTemplate);
        }

        #endregion

        #region Ui accessors

        /// <summary>
        /// gets or sets the Selected DayPartData list
        /// </summary>
        public List<DayPartData> SelectedDayPartDataList { get; set; }

        /// <summary>
        /// The selected tab item
        /// </summary>       
        public DayStructureBaseViewModel SelectedWorkspace
        {
            get { return _selectedWorkspace; }
            set { _selectedWorkspace = value; }
        }

        /// <summary>
        /// Gets the tabs collection
        /// </summary>
        public ObservableCollection<ViewModelBase> Tabs { get; set; }

        /// <summary>
        /// Gets the cancel ui-command
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Gets the apply ui-command
        /// </summary>
        public DelegateCommand ApplyCommand { get; set; }

        /// <summary>
        /// Gets the save template ui-command
        /// </summary>
        public DelegateCommand SaveTemplateCommand { get; set; }

        /// <summary>
        /// Check if this viewModel can be closed
        /// </summary>
        public bool CanClose => true;

        /// <summary>
        /// Gets the DataModel container
        /// </summary>
        public Data.TOU.DataModel DataContainer => _dataContainer;

        #endregion

        #region Functions

        /// <summary>
        /// Cancel changes
        /// </summary>
        public void Cancel()
        {
            Close();
        }

        /// <summary>
        /// Apply changes
        /// </summary>
        public void Apply()
        {
            try
            {
                TemplateDayStructureViewModel templateStructureVM = _selectedWorkspace as TemplateDayStructureViewModel;
                if (templateStructureVM != null && templateStructureVM.SelectedDaySet != null)
                {
                    SelectedDayPartDataList = templateStructureVM.SelectedDaySet.DayParts;
                }
                else if (_selectedWorkspace.DayStructureList != null)
                {
                    SelectedDayPartDataList = _selectedWorkspace.DayStructureList.Select(o => o.DayPartData).ToList();
                }

                ApplyConfigurationEvent(this);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            Close();
        }

        /// <summary>
        /// Unlike Apply, this leaves the dialog open, and it always uses the tab's rows, never a
        /// template's day set.
        /// </summary>
        public void SaveTemplate()
        {
            try
            {
                SelectedDayPartDataList = _selectedWorkspace.DayStructureList.Select(o => o.DayPartData).ToList();

                //Open save template dialog
                SaveToTemplate(this, SelectedDayPartDataList);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        public void ApplyConfigurationEvent(object obj)
        {
            // Sent with null event args; subscribers read SelectedDayPartDataList from the sender.
            if (ApplyConfiguration != null) ApplyConfiguration(obj, null);
        }

        /// <summary>
        /// Close the dialog
        /// </summary>
        public void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
