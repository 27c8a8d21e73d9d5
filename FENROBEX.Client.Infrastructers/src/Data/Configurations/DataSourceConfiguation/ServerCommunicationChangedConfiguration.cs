/*
 * Carries a server's changed communication settings: the new values from the base class, the
 * previous OldConfigurations, certificate lists and a connection-changed flag. IsURLChanged
 * compares the new and old HTTPS flag and port settings and works out the server URL that follows
 * from them. Each URL is built from a scheme, a host, a port and the fixed path suffix. The method
 * returns true with that URL when the HTTPS flag was toggled or a port changed, and false with an
 * empty URL otherwise.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation
{
    public class ServerCommunicationChangedConfiguration : ServerChangedConfiguration
    {

        public string NewFTPCertificatePath
        { get; set; }

        public const string GENERAL_CONFIGURATION = "General";
        public const string SECURITY_CONFIGURATION = "Security";

        public string NewFTPCertificateName;

        public FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer OldConfigurations
        { get; set; }

        public List<string> NewCertificates
        { get; set; }
        public bool IsURLChanged(Server server, out string newURL)
        {
            // Stays empty whenever the method returns false.
            newURL = string.Empty;

            // Both containers are used without a null check, so UpdatedValues and
            // OldConfigurations must be set before calling.
            FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer newSettings = this.UpdatedValues;
            FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer prevSettings = this.OldConfigurations;        

            //check if http to https or other way
            bool newInternetPublicationStateActive;
            // If the new settings carry no HTTPS flag, nothing else is checked and the method
            // returns false.
            if (newSettings.TryGetConfigurationValue<bool>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_IS_ENABLE_HTTPS, out newInternetPublicationStateActive))
            {
                bool oldInternetPublicationStateActive = false;
                // When the old settings lack the flag, the old value stays false, so a new value
                // of true counts as a toggle.
                prevSettings.TryGetConfigurationValue<bool>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_IS_ENABLE_HTTPS, out oldInternetPublicationStateActive);
                if (oldInternetPublicationStateActive != newInternetPublicationStateActive)
                {
                    // Switched to HTTPS: the host comes from server.HostName and the new HTTPS
                    // port is preferred. The old port is used only when the new settings have
                    // none. For example, old port 443 and new port 8443 give an https URL on port
                    // 8443.
                    if (newInternetPublicationStateActive)
                    {
                        int newTcpPortNumberHTTPS;
                        int oldTcpPortNumberHTTPS;
                        if (newSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTPS_PORT, out newTcpPortNumberHTTPS))
                        {
                            if (prevSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTPS_PORT, out oldTcpPortNumberHTTPS))
                            {
                                if (newTcpPortNumberHTTPS != oldTcpPortNumberHTTPS)
                                {
                                    var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttps, server.HostName, newTcpPortNumberHTTPS, FENROBEX_URL_SUFFIX);
                                    newURL = newUrlBuilder.Uri.ToString();
                                    return true;
                                }
                                else
                                {
                                    // The two ports are equal here, so this builds the same URL as
                                    // the branch above.
                                    var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttps, server.HostName, oldTcpPortNumberHTTPS, FENROBEX_URL_SUFFIX);
                                    newURL = newUrlBuilder.Uri.ToString();
                                    return true;
                                }
                            }
                            else
                            {
                                var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttps, server.HostName, newTcpPortNumberHTTPS, FENROBEX_URL_SUFFIX);
                                newURL = newUrlBuilder.Uri.ToString();
                                return true;
                            }
                        }
                        else
                        {
                            // The new settings have no HTTPS port, so the old one is used; if
                            // neither has a port, control falls through to return false.
                            if (prevSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTPS_PORT, out oldTcpPortNumberHTTPS))
                            {
                                var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttps, server.HostName, oldTcpPortNumberHTTPS, FENROBEX_URL_SUFFIX);
                                newURL = newUrlBuilder.Uri.ToString();
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Switched to HTTP: the same port preference applies, with the HTTP port
                        // setting. Where a new port exists, the host is parsed from server.URL
                        // instead of HostName. That URL must be absolute, or the Uri constructor
                        // throws.
                        int newTcpPortNumberHTTP;
                        int oldTcpPortNumberHTTP;
                        if (newSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTP_PORT, out newTcpPortNumberHTTP))
                        {
                            if (prevSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTP_PORT, out oldTcpPortNumberHTTP))
                            {
                                if (newTcpPortNumberHTTP != oldTcpPortNumberHTTP)
                                {
                                    var oldUrl = new Uri(server.URL);
                                    var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttp, oldUrl.Host, newTcpPortNumberHTTP, FENROBEX_URL_SUFFIX);
                                    newURL = newUrlBuilder.Uri.ToString();
                                    return true;
                                }
                                else
                                {
                                    var oldUrl = new Uri(server.URL);
                                    var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttp, oldUrl.Host, oldTcpPortNumberHTTP, FENROBEX_URL_SUFFIX);
                                    newURL = newUrlBuilder.Uri.ToString();
                                    return true;
                                }
                            }
                            else
                            {
                                var oldUrl = new Uri(server.URL);
                                var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttp, oldUrl.Host, newTcpPortNumberHTTP, FENROBEX_URL_SUFFIX);
                                newURL = newUrlBuilder.Uri.ToString();
                                return true;
                            }
                        }
                        else
                        {
                            // Here the host comes from server.HostName, unlike the branches above
                            // that parse server.URL.
                            if (prevSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTP_PORT, out oldTcpPortNumberHTTP))
                            {
                                var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttp, server.HostName, oldTcpPortNumberHTTP, FENROBEX_URL_SUFFIX);
                                newURL = newUrlBuilder.Uri.ToString();
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // Flag unchanged: the old flag is read into the same variable and, being equal
                    // to the new one, decides whether the HTTPS or the HTTP port is compared. If
                    // the old settings lack the flag, control falls through to return false.
                    if (prevSettings.TryGetConfigurationValue<bool>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_IS_ENABLE_HTTPS, out newInternetPublicationStateActive))
                    {
                        int portNumber;
                        if (newInternetPublicationStateActive)
                        {
                            if (newSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTPS_PORT, out portNumber))
                            {
                                int oldInternetServicesPort;
                                if (prevSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTPS_PORT, out oldInternetServicesPort))
                                {
                                    // A URL is reported only when the port actually moved, e.g.
                                    // 443 to 8443 returns true while 443 to 443 falls through to
                                    // false.
                                    if (portNumber != oldInternetServicesPort)
                                    {
                                        var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttps, server.HostName, portNumber, FENROBEX_URL_SUFFIX);
                                        newURL = newUrlBuilder.Uri.ToString();
                                        return true;
                                    }
                                }
                                else
                                {
                                    // No old port is recorded, so any new port is treated as a
                                    // change.
                                    var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttps, server.HostName, portNumber, FENROBEX_URL_SUFFIX);
                                    newURL = newUrlBuilder.Uri.ToString();
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // Same rule as the HTTPS case, applied to the HTTP port.
                            if (newSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTP_PORT, out portNumber))
                            {
                                int oldInternetServicesPort;
                                if (prevSettings.TryGetConfigurationValue<int>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SERVER_HTTP_PORT, out oldInternetServicesPort))
                                {
                                    if (portNumber != oldInternetServicesPort)
                                    {
                                        var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttp, server.HostName, portNumber, FENROBEX_URL_SUFFIX);
                                        newURL = newUrlBuilder.Uri.ToString();
                                        return true;
                                    }
                                }
                                else
                                {
                                    var newUrlBuilder = new UriBuilder(Uri.UriSchemeHttp, server.HostName, portNumber, FENROBEX_URL_SUFFIX);
                                    newURL = newUrlBuilder.Uri.ToString();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached when the new settings have no HTTPS flag, when no port is found in either
            // container, or when the flag and port are both unchanged.
            return false;
        }

        public List<string> DeletedCertificates
        { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connection is changed or not.
        /// </summary>
        /// <value>The connection changed.</value>
        public bool ConnectionChanged
        {
            get; set;
        }

        /// <summary>
        /// Path appended to every URL that IsURLChanged builds.
        /// </summary>
        private const string FENROBEX_URL_SUFFIX = "FENROBEX5";
    }
}
