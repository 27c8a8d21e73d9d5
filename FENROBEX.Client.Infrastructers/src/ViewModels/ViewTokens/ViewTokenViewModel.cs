/*
 * Wraps a ViewToken for toolbar display. The name, image, location and index come from the token's
 * toolbar settings. The selection, enabled, update, download and reset flags live here and raise
 * change notifications when set. Setting State derives IsEnabled and rebuilds the tooltip from the
 * module name plus a translated license or permission message. UpdateRequired switches ImagePath
 * to the new-version image, and instances sort by toolbar index.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.ViewTokens
{
    using System;
    using FENROBEX.Client.Infrastructers.Data;
    using System.Windows;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Translator;
using FENROBEX.Data.Permissions.Enums;

    public class ViewTokenViewModel : NotificationObject,  IComparable<ViewTokenViewModel>
    {
        /// <summary>
        /// Set once by the constructor and never replaced. Properties read its toolbar settings on
        /// each get rather than caching them.
        /// </summary>
        private ViewToken _viewToken;

        private bool _isSelected;

        private bool _isEnabled;
        
        private string _toolTip = string.Empty;

        private bool _isUpdate;
        
        private SecurityState _state;
       
        private bool _updateRequired;
       
        private bool isDownloadNewVersion;
       
        private bool isResetAsAdminNeeded;

        /// <summary>
        /// Enabled starts true, and the tooltip stays empty until State is set. updateRequired goes
        /// through its setter, which announces ImagePath.
        /// </summary>
        public ViewTokenViewModel(ViewToken viewToken, bool updateRequired = false)
        {
            this._viewToken = viewToken;
            this._isEnabled = true;
            this.UpdateRequired = updateRequired;
        }

        /// <summary>
        /// The private setter discards its value, so the code always comes from the wrapped token.
        /// </summary>
        public string ViewCode
        {
            get
            {
                return _viewToken.ViewCode;
            }

            private set
            {
                return;
            }
        }

        public bool IsDownloadNewVersion
        {
            get
            {
                return this.isDownloadNewVersion;
            }

            set
            {
                this.isDownloadNewVersion = value;
                this.RaisePropertyChanged("IsDownloadNewVersion");
            }
        }

        public bool IsResetAsAdminNeeded
        {
            get
            {
                return this.isResetAsAdminNeeded;
            }

            set
            {
                this.isResetAsAdminNeeded = value;
                this.RaisePropertyChanged("IsResetAsAdminNeeded");
            }
        }

        public bool IsEnabled 
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        public SecurityState State
        {
            get
            {
                return this._state;
            }

            // Setting State also sets IsEnabled, which is true only for SecurityState.Enable, and
            // rebuilds the tooltip. The field is written directly, so IsEnabled is announced
            // together with State below, while ToolTip announces itself.
            set
            {
                _state = value;

                this._isEnabled = this._state == SecurityState.Enable;
                this.ToolTip = this.SetToolTipOnSecurityState();

                this.RaisePropertyChanged("State", "IsEnabled");
            }
        }
        
        public bool IsUpdate
        {
            get
            {
                return _isUpdate;
            }
            set
            {
                this._isUpdate = value;
                this.RaisePropertyChanged("IsUpdate");
            }
        }

        /// <summary>
        /// Returns the tooltip text without setting it; the State setter assigns the result. When
        /// the toolbar display name is empty, the view code serves as the translation key suffix
        /// and the fallback text. Example with default texts: view code "Trends", no display name
        /// and LicenseExpired give "Trends: License expired".
        /// </summary>
        private string SetToolTipOnSecurityState()
        {

            string toolTipValue = string.Empty;
            ToolbarSettings toolbarSettings = this._viewToken.ToolbarSettings;
            string moduleDisplayName = toolbarSettings.DisplayName;
            if (string.IsNullOrEmpty(moduleDisplayName))
            {
                moduleDisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_ModuleDisplayName_" + this._viewToken.ViewCode, this._viewToken.ViewCode);
            }
            switch (this.State)
            {
                case SecurityState.NoLicense:

                    toolTipValue = moduleDisplayName + ": " + TranslationManager.Instance.TranslateOrSetDefault("Inf_Msg_NoLicense", "No license");
                    break;

                case SecurityState.LicenseExpired:

                    toolTipValue = moduleDisplayName + ": " + TranslationManager.Instance.TranslateOrSetDefault("Inf_Msg_LicenseExpired", "License expired");
                    break;

                case SecurityState.NoUserPermissions:

                    toolTipValue = moduleDisplayName + ": " + TranslationManager.Instance.TranslateOrSetDefault("Inf_Msg_NoUserPermissions", "No user permissions");
                    break;

                case SecurityState.ShoulBeAdmin:

                    toolTipValue = moduleDisplayName + ": " + TranslationManager.Instance.TranslateOrSetDefault("Inf_Msg_ShoulBeAdmin", "Windows user should be admin");
                    break;

                // Enable, and any state not listed above, show only the module name.
                case SecurityState.Enable:
                default:
                    toolTipValue = moduleDisplayName;
                    break;
            }
            return toolTipValue;
        }

        /// <summary>
        /// Like ViewCode, the empty private setter means the token cannot be replaced after
        /// construction.
        /// </summary>
        public ViewToken ViewToken
        {
            get
            {
                return this._viewToken;
            }
            
            private set
            {
            }
        }

        /// <summary>
        /// Only ImagePath is announced, because it is the property computed from this flag; no
        /// notification is raised for UpdateRequired itself.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return this._updateRequired;
            }

            set
            {
                this._updateRequired = value;
                this.RaisePropertyChanged("ImagePath");
            }
        }

        /// <summary>
        /// Computed on each get: the new-version image while an update is required, otherwise the
        /// normal toolbar image.
        /// </summary>
        public string ImagePath 
        {
            get
            {
                ToolbarSettings toolBarSetting = this._viewToken.ToolbarSettings;
                if(UpdateRequired)
                {
                    return toolBarSetting.ToolBarNewVersionImage;
                }

                return toolBarSetting.ToolBarImage;
            }

            private set
            {
            }
        }

        public string ToolbarItemName
        {
            get
            {
                return this._viewToken.ToolbarSettings.DisplayName;
            }

            private set
            {
            }
        }

        public string ToolTip
        {
            get
            {
                return this._toolTip;
            }

            set
            {
                this._toolTip = value;
                RaisePropertyChanged("ToolTip");
            
            }
        }
      
        /// <summary>
        /// The location enum is exposed as its name string.
        /// </summary>
        public string ToolBarItemLocation
        {
            get
            {
                return this._viewToken.ToolbarSettings.ToolBarLocation.ToString();
            }

            private set
            {
            }
        }


        public int ToolBarIndex
        {
            get { return _viewToken.ToolbarSettings.ToolBarIndex; }
        }
        
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// Not set by the constructor. MultiOptionTokenViewModel fills it; otherwise it stays null
        /// unless assigned.
        /// </summary>
        public ObservableCollection<ViewTokenViewModel> Submodules { get; set; }

        public ViewTokenViewModel Parent { get; set; }

        #region IComparable<ViewTokenViewModel> Members

        /// <summary>
        /// Orders ascending by toolbar index, and equal indexes compare as 0. other must not be
        /// null, since its settings are read directly.
        /// </summary>
        public int CompareTo(ViewTokenViewModel other)
        {
            ToolbarSettings settings = this._viewToken.ToolbarSettings;

            return settings.ToolBarIndex.CompareTo(other._viewToken.ToolbarSettings.ToolBarIndex);

        }

        #endregion
    }
}
