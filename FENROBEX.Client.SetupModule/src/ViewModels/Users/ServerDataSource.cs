/*
 * Edit buffer for a server's directory connection settings: user name, domain, the users and
 * groups base DNs, an optional new password and the encrypted-channel flag. AssignData loads
 * values from a configuration container and decrypts the stored user name. Property setters record
 * edits and mark them valid. GetConfigurationsToUpdate builds a container with the parameters to
 * send and writes changed values back into the loaded container. For a source that can be saved,
 * AssignData must first have run with a non-null container, because GetConfigurationsToUpdate
 * reads the stored container.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Security;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class ServerDataSource
    {
        private bool _useLDAP;
        /// <summary>
        /// Set by every setter and never cleared in this class, so once any property is assigned
        /// the source stays changed, even after GetConfigurationsToUpdate.
        /// </summary>
        private bool _isChangeExists = false;
        private ConfigurationParameterAndValueContainer _configurationParameterAndValueContainer;
        private string _domain = String.Empty;
        private string _userName = String.Empty;
        private string _usersBaseDN = String.Empty;
        private string _groupsBaseDN = String.Empty;
        private string _newPassword = String.Empty;

        public ServerDataSource(ServerCompositeKey serverKey)
        {
            this.ServerKey = serverKey;
        }

        public ServerCompositeKey ServerKey { get; set; }

        /// <summary>
        /// Saving needs at least one edit plus a valid domain and user name; the password is
        /// checked only when one was typed. For example, after AssignData with a stored domain and
        /// user name, setting UsersBaseDN alone makes this true. With no stored domain, Domain must
        /// be set first.
        /// </summary>
        public bool IsDataSourceCanBeSaved
        {
            get
            {
                // New password is optional and will be checked if it's present
                bool isNewPasswordValid = true;
                if (!String.IsNullOrEmpty(NewPassword))
                {
                    isNewPasswordValid = IsNewPasswordValid;
                }
                return _isChangeExists && IsDomainValid && IsUserNameValid && isNewPasswordValid;
            }
        }

        /// <summary>
        /// The validity flags can be set from outside; each value setter below sets its own flag
        /// back to true.
        /// </summary>
        public bool IsDomainValid { get; set; }
        public String Domain
        {
            get
            {
                return _domain;
            }
            set
            {
                this._domain = value;
                this._isChangeExists = true;
                this.IsDomainValid = true;
            }
        }
        public bool IsUserNameValid { get; set; }
        public String UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                this._userName = value;
                this._isChangeExists = true;
                this.IsUserNameValid = true;
            }
        }
        public String UsersBaseDN
        {
            get
            {
                return _usersBaseDN;
            }
            set
            {
                this._usersBaseDN = value;
                this._isChangeExists = true;
            }
        }
        public String GroupsBasedDN
        {
            get
            {
                return _groupsBaseDN;
            }
            set
            {
                this._groupsBaseDN = value;
                this._isChangeExists = true;
            }
        }
        public bool IsNewPasswordValid { get; set; }
        public String NewPassword
        {
            get
            {
                return _newPassword;
            }
            set
            {
                this._newPassword = value;
                this._isChangeExists = true;
                this.IsNewPasswordValid = true;
            }
        }
        /// <summary>
        /// The setter is internal, so only this assembly can change the flag.
        /// </summary>
        public bool UseLDAPEncriptionChannel
        {
            get
            {
                return this._useLDAP;
            }
            internal set
            {
                this._useLDAP = value;
                this._isChangeExists = true;
            }
        }
        /// <summary>
        /// A null container is ignored and leaves every field as it was. Empty or missing values
        /// also leave the current field unchanged, so a reload does not clear earlier edits. Only a
        /// non-empty user name or domain sets its validity flag.
        /// </summary>
        public void AssignData(ConfigurationParameterAndValueContainer configurations)
        {
            if (configurations == null) return;
            _configurationParameterAndValueContainer = configurations;
            String userName = _configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.ServerReadingUserName);
            if (!String.IsNullOrEmpty(userName))
            {
                // The container holds the user name TripleDES-encrypted; the field keeps the
                // decrypted text.
                _userName = Security.Encryption.DecryptWithTripleDES(userName);
                IsUserNameValid = true;
            }
            String domain = _configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.ServerDomain);
            if (!String.IsNullOrEmpty(domain))
            {
                _domain = domain;
                IsDomainValid = true;
            }
            String usersBaseDN = _configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.ServerUsersBaseDN);
            if (!String.IsNullOrEmpty(usersBaseDN))
            {
                _usersBaseDN = usersBaseDN;
            }
            String groupsBaseDN = _configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.ServerGroupsBaseDN);
            if (!String.IsNullOrEmpty(groupsBaseDN))
            {
                _groupsBaseDN = groupsBaseDN;
            }
            // _useLDAP changes only when the container holds the parameter; otherwise it keeps its
            // current value, which is false for a new source.
            bool useLDAP = true;
            if (_configurationParameterAndValueContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.ServerLDAPUseEncriptionChannel, out useLDAP))
            {
                _useLDAP = useLDAP;
            }
        }
        /// <summary>
        /// Returns an empty container unless IsDataSourceCanBeSaved. User name and domain are
        /// included only when they differ from the loaded container, and the password whenever a
        /// non-empty, valid one is set. Those three are also written into the loaded container, so
        /// the next comparison sees them. The base DNs and the channel flag are always included.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsToUpdate()
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            if (this.IsDataSourceCanBeSaved)
            {
                //user name should be encrypted
                String existingUserName = _configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.ServerReadingUserName);
                // The comparison is done in plain text: the stored value is decrypted first, and a
                // missing value counts as empty.
                String currentUserName = String.IsNullOrEmpty(existingUserName) ? String.Empty : Encryption.DecryptWithTripleDES(existingUserName);
                if (currentUserName != _userName)
                {
                    String encryptedUserName = Security.Encryption.EncryptWithTripleDES(_userName);
                    _configurationParameterAndValueContainer.AddParamWithValue<String>(StandardConfigurationEnum.ServerReadingUserName, encryptedUserName);
                    configurations.AddParamWithValue<String>(StandardConfigurationEnum.ServerReadingUserName, encryptedUserName);
                }

                //domain
                String existingDomain = _configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.ServerDomain);
                // Compared directly, because the domain is stored unencrypted.
                if (existingDomain != _domain)
                {
                    _configurationParameterAndValueContainer.AddParamWithValue<String>(StandardConfigurationEnum.ServerDomain, _domain);
                    configurations.AddParamWithValue<String>(StandardConfigurationEnum.ServerDomain, _domain);
                }
                //need to upadte password
                if (!String.IsNullOrEmpty(_newPassword) && IsNewPasswordValid)
                {
                    //password should be encrypted
                    String encryptedPassword = Security.Encryption.EncryptWithTripleDES(_newPassword);
                    // _newPassword is kept after this call, so a later save sends it again while
                    // it is still set.
                    _configurationParameterAndValueContainer.AddParamWithValue<String>(StandardConfigurationEnum.ServerUserPassword, encryptedPassword);
                    configurations.AddParamWithValue<String>(StandardConfigurationEnum.ServerUserPassword, encryptedPassword);
                }
                // Sent on every save even when unchanged, and not written back into the loaded
                // container.
                configurations.AddParamWithValue<String>(StandardConfigurationEnum.ServerUsersBaseDN, _usersBaseDN);
                configurations.AddParamWithValue<String>(StandardConfigurationEnum.ServerGroupsBaseDN, _groupsBaseDN);
                configurations.AddParamWithValue<bool>(StandardConfigurationEnum.ServerLDAPUseEncriptionChannel, _useLDAP);
            }
            return configurations;
        }
    }
}
