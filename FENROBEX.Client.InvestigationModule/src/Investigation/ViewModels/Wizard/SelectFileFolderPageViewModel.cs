/*
 * Lets the user pick local files and folders in the shell dialog and keeps them in a dictionary
 * keyed by full path, along with an observable list the view binds to. Each entry removes itself
 * by path through UnselectPathCommandHandler, and ClearAllItems empties both collections. IsValid
 * needs at least one path, SaveData copies the full paths into the shared
 * AddInvestigationDataSource, and CleanUp empties the page and sets that list to null.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Enums;
using Microsoft.WindowsAPICodePack.Dialogs;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Component.Enum;
using System.IO;
using FENROBEX.Data.Device;
using FENROBEX.CommonUI.CustomControls;
using DevExpress.Xpf.Grid;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// Wizard page for choosing local files and folders. Paths are stored as full local paths.
    /// </summary>
    public class SelectFileFolderPageViewModel : WizardPageBase
    {

        protected readonly IInvestigationDialogController _investigationDialogController;
        protected readonly IInvestigationService _investigationService;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ILoggerFacade _logger;

        // must be set on construction
        protected AddInvestigationDataSource _addInvestigationDataSource;
        /// <summary>
        /// Keyed by the full path the dialog returns; every key also has its entry in
        /// SelectedPaths.
        /// </summary>
        protected Dictionary<string, SelectedPathViewModel> _selectedPathsMap;

        public SelectFileFolderPageViewModel(
            AddInvestigationDataSource addInvestigationDataSource,
            IEventAggregator eventAggregator,
            IInvestigationService investigationService,
            ILoggerFacade logger,
            IInvestigationDialogController investigationDialogController
            )
            : base(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_FileFolderCaption", "File/Folder"))
        {
            this._addInvestigationDataSource = addInvestigationDataSource;
            this._investigationService = investigationService;
            this._eventAggregator = eventAggregator;
            this._logger = logger;
            this._investigationDialogController = investigationDialogController;

            // Unlike the FTP page, these commands are always enabled.
            BrowseFileCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(BrowseFileCommandHandler);
            BrowseFolderCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(BrowseFolderCommandHandler);
            ClearAllItemsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ClearAllItemsCommandHandler);

            // Both start directories begin empty, and the two browsers handle an empty value
            // differently.
            this.BrowseFileInitDirectory = string.Empty;
            this.BrowseFolderInitDirectory = string.Empty;

            SelectedPaths = new ObservableCollection<SelectedPathViewModel>();
            _selectedPathsMap = new Dictionary<string, SelectedPathViewModel>();
        }

        public Window ParentWindow { get; set; }

        /// <summary>
        /// Plain auto-properties, so a change raises no PropertyChanged and a view bound to them
        /// does not update.
        /// </summary>
        public string BrowseFileInitDirectory { get; set; }

        public string BrowseFolderInitDirectory { get; set; }

        public DelegateCommand BrowseFileCommand { get; set; }
        public DelegateCommand BrowseFolderCommand { get; set; }


        public DelegateCommand ClearAllItemsCommand { get; private set; }

        public ObservableCollection<SelectedPathViewModel> SelectedPaths { get; private set; }


        /// <summary>
        /// The page can move on only once at least one path is in the map.
        /// </summary>
        public override bool IsValid()
        {
            return _selectedPathsMap.Count != 0;
        }

        public override void CleanUp()
        {
            // Empties both collections and nulls the saved path list before base.CleanUp runs.
            SelectedPaths.Clear();
            _selectedPathsMap.Clear();

            if (_addInvestigationDataSource != null)
            {
                _addInvestigationDataSource.FilesAndFoldersPathes = null;
            }

            base.CleanUp();
        }

        public override void SaveData()
        {
            if (_addInvestigationDataSource != null)
            {
                // Saves full local paths as a new list, so later changes to the map do not reach
                // the data source.
                _addInvestigationDataSource.FilesAndFoldersPathes = new List<string>(this._selectedPathsMap.Keys);
            }
        }

        private void BrowseFileCommandHandler()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = false;
            // Only real file-system items are accepted, so the returned names are ordinary local
            // paths.
            dialog.AllowNonFileSystemItems = false;
            // EnsureValidNames asks the dialog to reject invalid names before it returns.
            dialog.EnsureValidNames = true;
            dialog.Multiselect = true;
            if (!string.IsNullOrEmpty(this.BrowseFileInitDirectory))
            {
                dialog.InitialDirectory = this.BrowseFileInitDirectory;
            }
            else
            {
                // When no start directory is set, the dialog opens on the desktop.
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            CommonFileDialogResult result;
            if (ParentWindow != null)
            {
                result= dialog.ShowDialog(ParentWindow);
            }
            else
            {
                result = dialog.ShowDialog();
            }

            if (result == CommonFileDialogResult.Ok)
            {
                foreach (var folderOrFilePath in dialog.FileNames)
                {
                    // Duplicates are skipped, and the comparison is case-sensitive, so the same
                    // path in a different case is added twice.
                    if (!this._selectedPathsMap.ContainsKey(folderOrFilePath))
                    {
                        // The entry receives the remove handler, so its own command can drop it by
                        // this key.
                        var selectedPath = new SelectedPathViewModel(folderOrFilePath, true, UnselectPathCommandHandler);
                        this._selectedPathsMap.Add(folderOrFilePath, selectedPath);
                        this.SelectedPaths.Add(selectedPath);
                    }
                }
            }
        }

        private void BrowseFolderCommandHandler()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            dialog.AllowNonFileSystemItems = false;
            dialog.EnsureValidNames = true;
            dialog.Multiselect = true;

            // Here an empty string is passed straight through, with no desktop fallback as in the
            // file browser.
            dialog.InitialDirectory = this.BrowseFolderInitDirectory;

            CommonFileDialogResult result;
            if (ParentWindow != null)
            {
                result= dialog.ShowDialog(ParentWindow);
            }
            else
            {
                result = dialog.ShowDialog();
            }

            if (result == CommonFileDialogResult.Ok)
            {
                foreach (var folderOrFilePath in dialog.FileNames)
                {
                    // Same duplicate check as the file browser, on the full local path.
                    if (!this._selectedPathsMap.ContainsKey(folderOrFilePath))
                    {
                        var selectedPath = new SelectedPathViewModel(folderOrFilePath, true, UnselectPathCommandHandler);
                        this._selectedPathsMap.Add(folderOrFilePath, selectedPath);
                        this.SelectedPaths.Add(selectedPath);
                    }
                }
            }
        }


        /// <summary>
        /// Called by an entry's own command with its stored path. Paths that are not in the map are
        /// ignored.
        /// </summary>
        private void UnselectPathCommandHandler(string path)
        {
            SelectedPathViewModel selectedPath = null;
            if (this._selectedPathsMap.TryGetValue(path, out selectedPath))
            {
                this._selectedPathsMap.Remove(path);
                this.SelectedPaths.Remove(selectedPath);
            }
        }

        /// <summary>
        /// Both collections are emptied together so the map and the visible list stay in step.
        /// </summary>
        private void ClearAllItemsCommandHandler()
        {
            if (SelectedPaths != null)
            {
                SelectedPaths.Clear();
            }

            if (_selectedPathsMap != null)
            {
                _selectedPathsMap.Clear();
            }
        }

    }
}
