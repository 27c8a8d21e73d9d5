/*
 * Provides a wizard page that lists ServerInfo entries for the user to pick one. Selecting an
 * entry copies its ServerGuid into DBGuid, and IsValid checks only that value. Init fills
 * DetachedDatabases from the given sequence and logs failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Component;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class ListOfServerDBViewModel : BaseNamedViewModel, IWizardPage
    {
        #region Fields

        private ServerInfo _serverDB;
        private WizardPageLocation _pageLocaton;
        private PageStepType _pageType;

        #endregion

        #region Construction
        /// <summary>
        /// The page title is translated, falling back to "List of servers".
        /// </summary>
        public ListOfServerDBViewModel()
            : base(TranslationManager.Instance.TranslateOrSetDefault("System_AttachExistingServerListOfServers", "List of servers"))
        {
            DetachedDatabases = new ObservableCollection<ServerInfo>();
            IsEnabled = true;
        }

        public ListOfServerDBViewModel(IEnumerable<ServerInfo> response)
           : this()
        {
            Init(response);
        }

        #endregion

        #region Properties
        public ObservableCollection<ServerInfo> DetachedDatabases
        {
            get;
            set;
        }

        /// <summary>
        /// Setting null keeps the previous DBGuid, so the page stays valid after a deselection.
        /// Neither property raises a change notification.
        /// </summary>
        public ServerInfo SelectedDB 
        {
            get
            {
                return _serverDB;
            }
            set
            {
                _serverDB = value;
                if(_serverDB != null)
                    DBGuid = _serverDB.ServerGuid;
            }
        }

        /// <summary>
        /// Stays null until a non-null entry is selected.
        /// </summary>
        public Guid? DBGuid 
        {
            get;
            internal set;
        }

        /// <summary>
        /// Set to true in the constructor and never changed here.
        /// </summary>
        public bool IsEnabled
        {
            get;
            set;
        }

        public WizardPageLocation PageLocation
        {
            get
            {
                return _pageLocaton;
            }
            set
            {
                _pageLocaton = value;
                RaisePropertyChanged("PageLocation");
            }
        }

        public PageStepType PageType
        {
            get
            {
                return _pageType;
            }
            set
            {
                _pageType = value;
                RaisePropertyChanged("PageType");
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void CleanUp()
        {
            
        }

        /// <summary>
        /// True once any entry has been selected, even if the selection is later cleared.
        /// </summary>
        public bool IsValid()
        {
            return DBGuid.HasValue;
        }

        /// <summary>
        /// Does nothing, because the chosen value is read from DBGuid.
        /// </summary>
        public void SaveData()
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Clears the list before adding, so calling Init again replaces the contents. A null
        /// response leaves the list empty. If enumeration throws, the entries added so far remain
        /// and the exception is logged.
        /// </summary>
        internal void Init(IEnumerable<ServerInfo> response)
        {
            try
            {

                DetachedDatabases.Clear();

                if(response != null)
                {
                    foreach (ServerInfo serverInfo in response)
                        DetachedDatabases.Add(serverInfo);
                }

            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        #endregion
    }
}
