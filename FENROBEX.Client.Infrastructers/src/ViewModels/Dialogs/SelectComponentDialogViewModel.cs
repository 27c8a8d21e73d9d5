/*
 * Lets the user pick one component from a server/component tree, either the full tree or one
 * filtered to components that can take a given set of files. With files given, the view model
 * validates them through the transfer service. It then asks the configuration service which
 * servers and components fit the detected format, and fills the tree with that result. Each
 * server's stored tag selection from TagManager is then applied. Close keeps the current
 * selection, while Cancel clears it, and both raise RequestClose so the host can close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Tags;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
	public class SelectComponentDialogViewModel : VisualStateViewModel, ICloseViewModel
	{
		private TreeItemViewModel _treeItem;
		private ITransferFilesService _transferFileService;
		private IConfigurationService _configurationService;

        /// <summary>
        /// Services for file transfer and configuration come from the service locator, and the
        /// others come in as arguments. When files are given, the filtered load starts but is not
        /// awaited, so the constructor returns while the dialog still shows InProgress.
        /// </summary>
        public SelectComponentDialogViewModel(IDataService dataService, IEventAggregator eventAggregator, ILoggerFacade logger, IDialogController commonDialogController, IEnumerable<string> filesToCheck = null)
		{
			IServiceLocator locator = ServiceLocator.Current;
			this._transferFileService = locator.GetInstance<ITransferFilesService>();
			this._configurationService = locator.GetInstance<IConfigurationService>();
			this.CloseCommand = new DelegateCommand(() =>
			{
				if(this.RequestClose != null)
				{
					this.RequestClose(this, EventArgs.Empty);
				}
			});

			this.CancelCommand = new DelegateCommand(() =>
			{
				CancelSelect();
			});

            this.ComponentsTree = new TreeViewModel(eventAggregator, dataService, logger, commonDialogController, new DefaultTreeItemFactory(dataService));
			if(filesToCheck != null)
			{
				LoadServersAmdComponentsFilteredByFiles(filesToCheck);
			}
			else
			{
				this.ComponentsTree.Initialize();
			}
		}

		/// <summary>
		/// Reports each phase through NotificationMessage and VisualState. A failed validation ends
		/// in Failed with the translated status, and no tree is loaded.
		/// </summary>
		private async void LoadServersAmdComponentsFilteredByFiles(IEnumerable<string> filesToCheck)
		{
			this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ValidateFiles", "Validate files");
			this.VisualState = WizardVisualState.InProgress;
			UploadFilesObject uploadObects = await this._transferFileService.ValidateFilesAndFoldersAsync(filesToCheck, false, Enums.Upload.UploadMethodType.Local, true);
			if(uploadObects.Status == PQZStatus.OK)
			{
				this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_SearchForAppropriateComponents", "Finish validate files, looking for appropriate components");
				Dictionary<ServerCompositeKey, IEnumerable<Guid>> serversAndComponents = null;
                // COMTRADE, PQZ and ZIP formats are matched by file extension. All other formats,
                // including IEC61850, PQDIF and unlisted ones, are matched by converter code.
                switch (uploadObects.FileFormat)
                {
                    case CommonUI.Enums.SupportedFileFormatType.COMTRADE:
                    case CommonUI.Enums.SupportedFileFormatType.PQZFile:
                    case CommonUI.Enums.SupportedFileFormatType.ZIPFile:
                        serversAndComponents = await _configurationService.GetServersAndComponentsSupportedConfigurationsBaseOnFileExtention(AttributeHelper.GetFileExtension(uploadObects.FileFormat));
                        break;
                    case CommonUI.Enums.SupportedFileFormatType.IEC61850:
                    case CommonUI.Enums.SupportedFileFormatType.PQDIF:
                    default:
                        serversAndComponents = await _configurationService.GetServersAndComponentsSupportedConfigurationsBaseOnConverterType(AttributeHelper.GetConverterCode(uploadObects.FileFormat));
						break;
                }


				// An empty result leaves the tree unloaded and shows Failed. Otherwise the visual
				// state is reset to None before the tree is filled.
				if(serversAndComponents.Count == 0)
				{
					this.VisualState = WizardVisualState.Failed;
					this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_NoAppropriateComponentsToDragFiles", "There are no appropriate components to drag files");
				}
				else
				{
					this.VisualState = WizardVisualState.None;
					this.ComponentsTree.Initialize(serversAndComponents);

					// Only ServerTreeItemViewModel roots are changed. A server takes a tag
					// selection only when TagManager holds one for its RootURL.
					foreach(var server in this.ComponentsTree.RootServers)
					{
						var serverVM = server as ServerTreeItemViewModel;
						if(serverVM != null)
						{
                            serverVM.ShouldUpdateTagManager = false;

                            ServerWithTags selectedTags;
                            if (TagManager.Instance.TryGetServer(serverVM.ServerKey.RootURL, out selectedTags))
							{
								serverVM.ApplyTagSelection(selectedTags.Tags, selectedTags.IsTagHierarchy, false, selectedTags.ShowSecondaryServers);
							}
						}
					}
				}
			}
			else
			{
				this.VisualState = WizardVisualState.Failed;
				this.NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(uploadObects.Status);
			}
		}

		/// <summary>
		/// Clearing SelectedComponent first lets the host tell a cancelled dialog from a closed one
		/// with a choice.
		/// </summary>
		private void CancelSelect()
		{
			this.SelectedComponent = null;
			if(this.RequestClose != null)
			{
				this.RequestClose(this, EventArgs.Empty);
			}
		}

        public TreeViewModel ComponentsTree { get; protected set; }

		/// <summary>
		/// Any item that is not a component, such as a server node, sets SelectedComponent to null,
		/// which makes IsComponentSelected false.
		/// </summary>
		public TreeItemViewModel SelectedItem
		{
			get { return this._treeItem; }
			set
			{
				this._treeItem = value;
				this.SelectedComponent = _treeItem as ComponentTreeItemViewModel;
				this.RaisePropertyChanged("IsComponentSelected");
			}
		}

		public ComponentTreeItemViewModel SelectedComponent { get; set; }

		public bool IsComponentSelected { get { return this.SelectedComponent != null; } }

		public ICommand CloseCommand { get; set; }

		public ICommand CancelCommand { get; set; }

		public event EventHandler RequestClose;

		public void CleanUp()
		{
			this.ComponentsTree.CleanUp();
		}

		/// <summary>
		/// Closing is never blocked, even while files are still being validated.
		/// </summary>
		public bool CanClose
		{
			get { return true; }
		}

		public void Cancel()
		{
			this.CancelSelect();
		}
	}
}
