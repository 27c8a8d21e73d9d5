using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using DevExpress.Xpf.Core;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU;
using FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock;
using FENROBEX.Translator;
using Item = FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.Views.Dialogs.TOU
{
    /// <summary>
    /// Interaction logic for AddNewDayStructureDialog.xaml
    /// </summary>
    public partial class AddNewDayStructureDialog : DXWindow
    {
        /// <summary>
        /// Set only by the two-argument constructor; the parameterless constructor leaves it null.
        /// </summary>
        private DataModel _dataContainer;
        // ucDayClock object, handling the clock visual representation; assigned in the constructor
        private ucDayClock dayClock;

        public AddNewDayStructureDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The caller supplies the data model and the clock. The dialog's DataContext is expected
        /// to be an AddNewDayStructureDialogViewModel, which InitWindow depends on.
        /// </summary>
        public AddNewDayStructureDialog(DataModel dataContainer, ucDayClock dayClock)
        {
            InitializeComponent();
            _dataContainer = dataContainer;
            this.dayClock = dayClock;

            var viewModel = this.DataContext;
        }

        /// <summary>
        /// Handles the dialog initialization by assigning one view and one view-model
        /// for the new day structure and template creation two workspaces.
        /// </summary>
        internal void InitWindow(List<Item.DayPartData> dayPart)
        {
            // Any exception during setup is swallowed, so a failure leaves the tabs only partly
            // initialised and shows nothing to the user.
            try
            {
                // retrieve the view-model for the dialog itself
                AddNewDayStructureDialogViewModel dialogViewModel =
                    this.DataContext as AddNewDayStructureDialogViewModel;

                // Without the dialog view-model there is nothing to give the child views, so both
                // tabs are left uninitialised.
                if (dialogViewModel == null)
                {
                    return;
                }

                // retrieve, assign, and initialize the child view-model for the new day structure
                NewDayStructureViewModel newDaySturcutreViewModel = new NewDayStructureViewModel(dialogViewModel.DataContainer);

                // make the assignment of the child view-model to the corrent child view itself
                NewDayStructure.DataContext = newDaySturcutreViewModel;
                // The child DataContext has to be set before InitWindow, because
                // NewDayStructure.InitWindow reads its view-model from DataContext.
                NewDayStructure.InitWindow(dayPart);

                // retrieve, assign, and initialize the child view-model for the template day structure
                TemplateDayStructureViewModel templateDaySturcutreViewModel = new TemplateDayStructureViewModel(dialogViewModel.DataContainer);

                // make the assignment of the child view-model to the corrent child view itself
                TemplateDayStructure.DataContext = templateDaySturcutreViewModel;

                // change events
                dialogViewModel.SaveToTemplate -= saveTemplate;
                // Unsubscribing first means that calling InitWindow more than once still leaves
                // exactly one handler, so a save opens one name dialog, not several.
                dialogViewModel.SaveToTemplate += saveTemplate;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the click selection event of one of the two tab controls
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            TabControl tc = sender as TabControl;
            if (tc != null)
            {
                var viewModel = this.DataContext as AddNewDayStructureDialogViewModel;
                TabItem ti = tc.SelectedItem as TabItem;
                // Each tab is recognised by the type of its content and that content's view-model.
                // Only the new-structure tab shows the Save button.
                NewDayStructureViewModel newDayStructureVM = (ti.Content as NewDayStructure)?.DataContext as NewDayStructureViewModel;
                if (newDayStructureVM != null)
                {
                    viewModel.SelectedWorkspace = newDayStructureVM;
                    SaveButton.Visibility = Visibility.Visible;
                }
                else
                {
                    TemplateDayStructureViewModel templateViewModel =
                        (ti.Content as TemplateDayStructure)?.DataContext as TemplateDayStructureViewModel;
                    if (templateViewModel != null)
                    {
                        // An empty template list leaves SelectedWorkspace on its previous value,
                        // so the template tab never becomes the workspace with nothing to pick
                        // from.
                        if (templateViewModel.DaySetList.Count > 0)
                            viewModel.SelectedWorkspace = templateViewModel;
                        SaveButton.Visibility = Visibility.Hidden;
                    }

                }
            }
        }

        /// <summary>
        /// Saves the day structure to template
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="dayPartsList">The list of the day structure day parts to be saved to template</param>
        private void saveTemplate(object sender, List<Item.DayPartData> dayPartsList)
        {
            TemplateDayStructureViewModel templateVM = TemplateDayStructure.DataContext as TemplateDayStructureViewModel;

            // retrieve the template names
            List<string> namesList = templateVM.DaySetList.Select(x => x.Name).ToList();

            // The existing template names are passed so SaveNameDialog can check the new name
            // against them. The name starts out empty.
            SaveNameDialog saveDialog = new SaveNameDialog(
                    TranslationManager.Instance.TranslateOrSetDefault("System_TOU_AddNewDayStructure_SaveToTemplateDialogTitle", "Save as template"), namesList, "");
            saveDialog.ShowDialog();

            // IsForSave is false when the user cancels, and then no template is added.
            if (saveDialog.IsForSave)
            {
                // retrieve the view-model for the top dialog
                AddNewDayStructureDialogViewModel dialogViewModel =
                    this.DataContext as AddNewDayStructureDialogViewModel;
                templateVM.AddTemplate(
                    saveDialog.NameToSave,
                    dialogViewModel.SelectedDayPartDataList);
            }
        }

        /// <summary>
        /// Handles the closing event of the dialog
        /// </summary>
        private void DXWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // remove the subscription for saving day structure to template
            var viewModel = this.DataContext as AddNewDayStructureDialogViewModel;
            if (viewModel == null)
            {
                return;
            }
            // Removing the handler on close keeps the view-model from holding on to this closed
            // window through SaveToTemplate.
            viewModel.SaveToTemplate -= saveTemplate;
        }
    }
}
