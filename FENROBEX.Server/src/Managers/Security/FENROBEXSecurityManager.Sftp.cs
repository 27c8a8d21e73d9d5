/*
 * Tracks which remote servers' certificates are trusted for outgoing connections, and the SFTP
 * fingerprint list. InitCertificates must run first, since it creates the whitelist of full
 * certificate strings and the map of pending endpoints. ServerCertificateValidationCallback
 * accepts a certificate with policy errors only if its full string is whitelisted; otherwise it
 * records the certificate against the request's scheme and host. A caller can then take it with
 * TryGetAndRemoveCertificate and approve it through AddCertificateToWhiteList, which pushes the
 * whole list to SolsaVelsManager.UpdateCertificate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using System.Net;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Server.Managers.Configurations;
using System.Net.Security;
using FENROBEX.Server.Managers.Components;
using System.Collections.Concurrent;
using FENROBEX.Service;

namespace FENROBEX.Server.Managers.Security
{
    /// <summary>
    /// FENROBEX Security manager
    /// </summary>
    public partial class FENROBEXSecurityManager : FENROBEXService
    {
        #region Members

        /// <summary>
        /// Keys are full certificate strings from CertificateUtility; every value is 0 and only the
        /// keys are read.
        /// </summary>
        private ConcurrentDictionary<string, byte> _whiteListCertificatesCertificates;
        /// <summary>
        /// Endpoint key (scheme and host, built as in GetIP) mapped to the full string of the
        /// certificate that failed validation there.
        /// </summary>
        private ConcurrentDictionary<string, string> _waitingValidateIPs;
        /// <summary>
        /// SFTP fingerprints joined with ';', also written to server configuration by
        /// AddSFTPFingerPrint.
        /// </summary>
        private string _fingerPrints;

        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces both dictionaries, so earlier whitelist entries and pending endpoints are
        /// discarded. ConcurrentDictionary's constructor takes the concurrency level first, so
        /// ProcessorCount * 2 is the concurrency level and 101 the initial capacity: on 4 cores, 8
        /// and 101. Failures are only logged.
        /// </summary>
        public void InitCertificates(IEnumerable<string> certificates, string sftpThingerPring)
        {
            try
            {

                int concurrencyLevel = 101;
                int capacity = Environment.ProcessorCount * 2; // how many total removal/additions can run in parallel
                this._whiteListCertificatesCertificates = new ConcurrentDictionary<string, byte>(capacity, concurrencyLevel);
                this._waitingValidateIPs = new ConcurrentDictionary<string, string>(capacity, concurrencyLevel);

                this._fingerPrints = sftpThingerPring;

                // A null list leaves the whitelist empty; duplicates collapse because TryAdd keeps
                // the first.
                if (certificates != null)
                    foreach (var cert in certificates)
                        _whiteListCertificatesCertificates.TryAdd(cert, 0);
            }
            catch (Exception e )
            {
                WriteMessageLog(e.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// A CertificateValue entry takes priority, and the list is pushed only when that
        /// certificate was new. Without it, an SftpFingerprint entry is appended instead; with
        /// neither, nothing happens.
        /// </summary>
        internal void AddCertificateToWhiteList(ConfigurationParameterAndValueContainer operationConfiguration)
        {
            string cert;
            if (operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.CertificateValue, out cert) == true)
            {
                if (_whiteListCertificatesCertificates.TryAdd(cert, 0) == true)
                    SolsaVelsManager.Instance.UpdateCertificate(_whiteListCertificatesCertificates.Keys.ToList());
            }
            else
            {
                string thingerprint;
                if (operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.SftpFingerprint, out thingerprint) == true)
                    AddSFTPFingerPrint(thingerprint);
            }
        }

        internal IEnumerable<string> GetWhiteListCertificates()
        {
            return _whiteListCertificatesCertificates.Keys.ToList();
        }

        /// <summary>
        /// Parses every whitelisted string to read its thumbprint; a string that fails to parse
        /// ends the call with that exception.
        /// </summary>
        internal IEnumerable<string> GetWhiteListCertificatesThumbPrints()
        {
            List<string> _tumbPrints = _whiteListCertificatesCertificates.Keys.ToList();
            List<string> _allTumbPrints = new List<string>();

            foreach (var fss in _tumbPrints)
            {
                var certificate = CertificateUtility.GetCertificateFromFullString(fss);
                _allTumbPrints.Add(certificate.Thumbprint);
            }
            return _allTumbPrints;
        }

        /// <summary>
        /// Returns true when there are no policy errors. Name mismatch, chain errors and missing
        /// certificate are the only SslPolicyErrors flags, so any error sets false first, and a
        /// whitelisted certificate then turns it back to true. Otherwise the certificate is
        /// recorded for the endpoint; TryAdd keeps the first one recorded there until it is taken.
        /// </summary>
        public bool ServerCertificateValidationCallback(
            Object sender,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            bool retVal = true;

            if (sslPolicyErrors != SslPolicyErrors.None)
            {

                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
                    retVal = false;

                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
                    retVal = false;

                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable)
                    retVal = false;

                // Requests that are neither HTTP nor FTP web requests all share the empty-string
                // key.
                string sendIP = GetIP(sender);

                string tumbprint = CertificateUtility.GetFullStrFromCertificate(certificate);
                if (_whiteListCertificatesCertificates.ContainsKey(tumbprint) == true)
                    retVal = true;
                else
                    _waitingValidateIPs.TryAdd(sendIP, tumbprint);
            }

            return retVal;
        }

        /// <summary>
        /// Builds the key from scheme and host only, so port and path are dropped; two ports on one
        /// host share one entry.
        /// </summary>
        private string GetIP(object sender)
        {
            HttpWebRequest request = sender as HttpWebRequest;
            string ip = string.Empty;
            if (request != null)
            {
                ip = new UriBuilder(request.Address.Scheme, request.Address.Host).ToString();
            }
            else
            {
                var webRequset = sender as FtpWebRequest;
                if (webRequset != null)
                    ip = new UriBuilder(webRequset.RequestUri.Scheme, webRequset.RequestUri.Host).ToString();
            }
            return ip;
        }

        internal string GetListOfSHHFingerPrints()
        {
            return _fingerPrints;
        }

        /// <summary>
        /// Clears only the in-memory list; the value saved in server configuration is untouched.
        /// </summary>
        internal void CleanSSHFingerprints()
        {
            _fingerPrints = string.Empty;
        }

        /// <summary>
        /// lock(this) serializes appends so two concurrent calls cannot lose one another. The
        /// string is parsed for its fingerprint, which is appended after ';': existing 'A' plus 'B'
        /// gives 'A;B', and duplicates are not checked. Configuration is written before the field,
        /// so a failure there leaves the field unchanged and returns GENERAL_ERROR.
        /// </summary>
        internal PQZStatus AddSFTPFingerPrint(string thingerPrint)
        {
            PQZStatus status = PQZStatus.GENERAL_ERROR;
            lock (this)
            {
                try
                {
                    var cert = CertificateUtility.GetCertificateFromFullString(thingerPrint);
                    string allTumbPrints = _fingerPrints;
                    StringBuilder sb = new StringBuilder(300);
                    if (string.IsNullOrEmpty(allTumbPrints) == false)
                    {
                        sb.Append(allTumbPrints);
                        sb.Append(";");
                    }
                    sb.Append(cert.FingerPrint);
                    SolsaVelsManager.Instance.SetServerConfiguration(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance[StandardConfigurationEnum.SftpFingerprint], new FENROBEXValue<string>(sb.ToString(), FENROBEXType.STRING), PQZStatus.OK, null));
                    status = PQZStatus.OK;
                    _fingerPrints = sb.ToString();
                }
                catch (Exception e)
                {
                    WriteMessageLog(e.ToString(), EventLogEntryType.Error);
                }
            }
            return status;
        }

        /// <summary>
        /// Normalizes the URI exactly as GetIP does so the keys match. Not found gives false with
        /// certificate null (TryRemove's default); a malformed URI gives false with certificate
        /// empty.
        /// </summary>
        internal bool TryGetAndRemoveCertificate(string uRI, out string certificate)
        {
            bool result = false;
            certificate = string.Empty;
            try
            {
                Uri trueURI = new Uri(uRI);
                var uriBuilder = new UriBuilder(trueURI.Scheme, trueURI.Host).ToString();
                result = _waitingValidateIPs.TryRemove(uriBuilder, out certificate);
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// No values, or an empty sequence, clears the whole whitelist; otherwise only the listed
        /// strings are removed and unknown ones are ignored. Either way the resulting list is
        /// pushed to SolsaVelsManager.
        /// </summary>
        internal void DeleteRemoteServerCertificate(IEnumerable<string> values = null)
        {
            if(values == null || values.Count() == 0)
            {
                _whiteListCertificatesCertificates.Clear();
                SolsaVelsManager.Instance.UpdateCertificate(new List<string>());
            }
            else
            {
                foreach (var ar in values)
                {
                    byte val;
                    _whiteListCertificatesCertificates.TryRemove(ar, out val);
                }
                SolsaVelsManager.Instance.UpdateCertificate(_whiteListCertificatesCertificates.Keys.ToList());
            }
        }

        # endregion
    }
}
