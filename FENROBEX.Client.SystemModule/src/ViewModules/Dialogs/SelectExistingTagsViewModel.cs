/*
 * Holds the rows of existing taggable parameters shown in the add-tags dialog and offers delete
 * and edit commands for custom tags. The rows and NoTagsToSelect are filled by the owning dialog;
 * this class never loads them itself. Delete and edit call ISystemController synchronously. When
 * it returns PQZStatus.OK, they raise TagUpdatedEvent so the owner can clear and reload the rows.
 */
using FENROBEX.Data.Configurations;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class SelectExistingTagsViewModel : NotificationObject
    {
        #region Fields

        private bool _noTagsToSelect;
        private readonly ServerCompositeKey _serverKey;
        private readonly ServerCompositeKey _rootServerKey;
        private readonly IConfigurationService _configurationService;
        private readonly ISystemController _systemController;
        #endregion

        #region Ctor
        public SelectExistingTagsViewModel(ServerCompositeKey rootServerKey, ServerCompositeKey serverKey, IConfigurationService configurationService, ISystemController systemController)
        {
            _serverKey = serverKey;
            _rootServerKey = rootServerKey;
            _configurationService = configurationService;
            _systemController = systemController;

            AvailableTags = new ObservableCollection<TagConfigurationViewModel>();
            // Neither command has a CanExecute delegate, so both are always enabled; the row view
            // model is passed as the command parameter.
            DeleteCustomTagCommand = new DelegateCommand<TagConfigurationViewModel>((tag) =>
            {
                DeleteCustomTag(tag);
            });

            EditCustomTagCommand = new DelegateCommand<TagConfigurationViewModel>((tag) =>
            {
                EditCustomTag(tag);
            });
        }

        #endregion

        #region Ui accessors
        /// <summary>
        /// Indicates that all taggable configurations has been added
        /// </summary>
        public bool NoTagsToSelect
        {
            get { return _noTagsToSelect; }
            set
            {
                _noTagsToSelect = value;
                RaisePropertyChanged("NoTagsToSelect");
            }
        }

        /// <summary>
        /// A collection of taggable configuration
        /// </summary>
        public ObservableCollection<TagConfigurationViewModel> AvailableTags { get; private set; }

        /// <summary>
        /// The command to delete a custom tag
        /// </summary>
        public DelegateCommand<TagConfigurationViewModel> DeleteCustomTagCommand { get; set; }

        /// <summary>
        /// The command to edit a custom tag
        /// </summary>
        public DelegateCommand<TagConfigurationViewModel> EditCustomTagCommand { get; set; }


        #endregion


        #region Events

        /// <summary>
        /// Raised after a successful delete or edit; the add-tags dialog reloads its rows when it
        /// fires.
        /// </summary>
        public event EventHandler TagUpdatedEvent;

        #endregion

        #region Methods
        /// <summary>
        /// Delete a custom tag
        /// </summary>
        /// <param name="tag"></param>
        void DeleteCustomTag(TagConfigurationViewModel tag)
        {
            // Delete uses only the server key, not the root key, and passes the row's parameter.
            var result = _systemController.DeleteCustomTag(_serverKey, tag.Parameter);
            // Any status other than OK is ignored here: no message is set and the rows stay as
            // they are.
            if(result == PQZStatus.OK)
            {
                // Raised with a null sender and null args, so handlers must not use either.
                TagUpdatedEvent?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Edit a custom tag
        /// </summary>
        /// <param name="tag"></param>
        void EditCustomTag(TagConfigurationViewModel tag)
        {
            // Edit passes both keys, the row itself and a snapshot list of every parameter
            // currently listed.
            var result = _systemController.EditCustomTag(_rootServerKey, _serverKey, tag, this.AvailableTags.Select(x => x.Parameter).ToList());
            if(result == PQZStatus.OK)
            {
                TagUpdatedEvent?.Invoke(null, null);
            }
        }


        #endregion
    }
}
