/*
 * Edits the default authentication type and shows the certificate white list. The constructor
 * snapshots the stored authentication type, copies the white-list certificates into an observable
 * collection, and wires a command that clears the list. Change detection compares the snapshot
 * with the current selection. SaveWorkspace writes the selection to the workspace, saves it and
 * moves the snapshot forward, so no change remains afterwards.
 */
using System;
using System.Threading;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System.Collections.ObjectModel;
using FENROBEX.Data.Network.Certificate;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    class SecurityViewModel : ClientSettingsWorkspaceViewModel
    {
        /// <summary>
        /// The value last loaded or saved; IsChangesExistImpl compares the current selection
        /// against it.
        /// </summary>
        AuthenticationType _oldValueAuthenticationMode;
        AuthenticationType _defaultAuthenticationMode;

        public SecurityViewModel() : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettingsTreeItemType_Security", "Security settings"))
        {
            this._oldValueAuthenticationMode = FENROBEXClientWorkspace.Instance.DefaultAuthenticationTypeSetting;

            // Set through the property so that the initial value raises PropertyChanged like any
            // later edit.
            this.DefaultAuthenticationType = this._oldValueAuthenticationMode;

            // Filled once here from the workspace list; the clear command below empties both.
            this.WhiteCertificates = new ObservableCollection<CertificateObj>();
            foreach (var c in FENROBEXClientWorkspace.Instance.GetWhiteListCertificates())
            {
                this.WhiteCertificates.Add(c);
            }

            // The stored list is cleared first and the visible collection only if that succeeds; a
            // failure is logged and leaves the collection as shown.
            this.ClearWhiteListCommand = new DelegateCommand(() =>
            {
                try
                {
                    FENROBEXClientWorkspace.Instance.ClearCertificateWhiteList();
                    this.WhiteCertificates.Clear();
                }
                catch (Exception eNegotiate)
                {
                    eNegotiate.LogException();
                }
            });
        }

        public AuthenticationType DefaultAuthenticationType
        {
            get { return this._defaultAuthenticationMode; }
            set
            {
                this._defaultAuthenticationMode = value;
                RaisePropertyChanged(nameof(DefaultAuthenticationType));
            }
        }

        public System.Collections.Generic.IEnumerable<ValueAndDescription> DefaultAuthenticationTypeValues
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<AuthenticationType>(); }
        }

        public Boolean ValidateCA { get; set; }

        /// <summary>
        /// True only when the selection differs from the snapshot; picking another value and then
        /// the original again counts as no change.
        /// </summary>
        protected override bool IsChangesExistImpl()
        {
            return !(this._oldValueAuthenticationMode == this._defaultAuthenticationMode);
        }

        protected override bool IsWorkspaceCanBeSaved()
        {
            return IsChangesExistImpl();
        }

        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, 
                                                                    CancellationToken cancelToken, 
                                                                    Action<string, double> updateCallback)
        {
            FENROBEXClientWorkspace.Instance.DefaultAuthenticationTypeSetting = this.DefaultAuthenticationType;
            // Moving the snapshot forward makes IsChangesExistImpl report false after the save.
            this._oldValueAuthenticationMode = this.DefaultAuthenticationType;

            FENROBEXClientWorkspace.Instance.Save();
            this.Clear();

            return new Tuple<PQZStatus, string>(PQZStatus.OK, "");
        }

        public DelegateCommand ClearWhiteListCommand { get; set; }
        public ObservableCollection<CertificateObj> WhiteCertificates { get; set; }
    }
}
