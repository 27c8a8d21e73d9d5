/*
 * Wraps a server broadcast response for display, picks the address to show and builds it with or
 * without the port.
 */
using FENROBEX.Data.Network;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public class ServerInfoViewModel
    {
        private ServerBrodcastResponse _serverResponse;
        public ServerInfoViewModel(ServerBrodcastResponse resp)
        {
            // A null response is rejected here, so the getters can read it without checks.
            if (resp == null)
                throw new ArgumentNullException("resp");

            _serverResponse = resp;
        }
        /// <summary>
        /// HTTPS prefers HostName and plain HTTP prefers MachineName; either falls back to IP when
        /// empty.
        /// </summary>
        public string URL { get
            {
                if (this.IsHttps)
                {
                    if (string.IsNullOrEmpty(this._serverResponse.HostName))
                        return this._serverResponse.IP;
                    else
                        return this._serverResponse.HostName;
                }
                else
                {
                    if (string.IsNullOrEmpty(this._serverResponse.MachineName))
                        return this._serverResponse.IP;
                    else
                        return this._serverResponse.MachineName;
                }
            }
                           }
        /// <summary>
        /// The server name serves as both the translation key and the default, so an untranslated
        /// name is shown unchanged.
        /// </summary>
        public string Name { get { return TranslationManager.Instance.TranslateOrSetDefault(_serverResponse.Name, _serverResponse.Name); } }
        public string HostName { get { return _serverResponse.HostName; } }
        public Version Version { get { return _serverResponse.Version; } }
        public int Port { get { return _serverResponse.Port; } }
        public string UpdateNumber { get { return _serverResponse.UpdateNumber; } }
        public bool IsHttps { get { return _serverResponse.IsHttps; } }
        public string GetURLWithPort()
        {
            // The port is left out when it is not positive, or for plain HTTP on port 80. For
            // example, HTTP host "srv" on port 8080 gives "srv:8080", while HTTPS on port 443
            // still gives "srv:443".
            if ((Port<= 0)
                || (!this.IsHttps && Port == 80))
            {
                return this.URL;
            }
            return this.URL + ":" + Port;
        }
    }
}
