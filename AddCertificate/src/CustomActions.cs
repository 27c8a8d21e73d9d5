/*
 * Installer custom action that switches an installed server to HTTPS where the conditions allow.
 * TryUpdateForUsingSSL builds the path of the configuration file under the common application data
 * folder and passes it to BuildCertAndUpdateServerConfigIfNeeded. If there is no file, a
 * certificate is created if none exists. If the file shows a server version above the minimum and
 * its IsHttpsEnable element is false, a certificate is created if needed, the flag is set to true,
 * the thumbprint is written and the file is saved. Any exception goes to the Application event
 * log, and the action still reports success.
 */
using Microsoft.Deployment.WindowsInstaller;
using FENROBEX.Data.Network.Certificate.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using FENROBEX.Data.Network.Certificate;

namespace AddCertificate
{
    public class CustomActions
    {
        private static readonly Version MIN_VERSION_TO_UPGRADE_TO_SSL = new Version("1.0.4.29");
        private const string BASE_DATA_DIRECTORY_POSTFIX = "FENROBEX";

        private const string MANAGER_CONFIGURATION_FILE_NAME = "FENROBEX.config";

        private const int EVENT_VIEWER_ID = 1024;

        [CustomAction]
        public static ActionResult TryUpdateForUsingSSL(Session session)
        {
            session.Log("Begin TryAddCertificate");

            try
            {
                BuildCertAndUpdateServerConfigIfNeeded(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BASE_DATA_DIRECTORY_POSTFIX, MANAGER_CONFIGURATION_FILE_NAME));
            }
            catch (Exception exp)
            { 
                // Log the exception to event viewer   
                EventLog.WriteEntry("Application", string.Format("Custom action TryUpdateForUsingSSL exception: {0}", exp), EventLogEntryType.Error, EVENT_VIEWER_ID);
            }

            // Returned even after an error, so a failed SSL update does not fail the installation.
            return ActionResult.Success;
        }

        private static void BuildCertAndUpdateServerConfigIfNeeded(string baseAppDataDirectory)
        {
            // The parameter holds the full path of the config file; when that file is missing, the
            // run is treated as a new setup.
            if(!File.Exists(baseAppDataDirectory))
            {
                CertificateUtility.BuildCertificateIfNotExist();
                EventLog.WriteEntry("Application", "New setup (not upgrade) - add new certificate to store (if not exists)", EventLogEntryType.Information, EVENT_VIEWER_ID);
            }
            else
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(baseAppDataDirectory);

                // Reads the first ServerVersion element; if there is none, the null node throws
                // and the caller's catch logs it.
                if (new Version(xmlDoc.GetElementsByTagName(ConfsEnum.ServerVersion.ToString())[0].InnerText) > MIN_VERSION_TO_UPGRADE_TO_SSL)
                {
                    XmlNode root = xmlDoc.DocumentElement;
                    X509Certificate2 cert;

                    XmlNodeList enabledHttpsList = xmlDoc.GetElementsByTagName(ConfsEnum.IsHttpsEnable.ToString());

                    // If there is no IsHttpsEnable element, nothing is changed.
                    if (enabledHttpsList != null && enabledHttpsList.Count > 0)
                    {
                        XmlNode enabledHttpsNode = enabledHttpsList[0];

                        // Only a false flag triggers the update; bool.Parse throws on text other
                        // than true or false, which it compares case-insensitively.
                        if (!bool.Parse(enabledHttpsNode.InnerText))
                        {
                            cert = CertificateUtility.BuildCertificateIfNotExist();

                            XmlElement enabledHttpsElem = xmlDoc.CreateElement(ConfsEnum.IsHttpsEnable.ToString());
                            enabledHttpsElem.InnerText = bool.TrueString;

                            // ReplaceChild requires the old node to be a direct child of the root
                            // element.
                            root.ReplaceChild(enabledHttpsElem, enabledHttpsNode);
                            // Runs after the replacement because a new thumbprint element is
                            // inserted next to the new flag element.
                            AddCertThumbprint(xmlDoc, root, cert, enabledHttpsElem);
                            xmlDoc.Save(baseAppDataDirectory);
                        }
                    }
                }
                else
                {
                    EventLog.WriteEntry("Application", "Not issue an automatic upgrade to SSL - Old Server Version", EventLogEntryType.Information, EVENT_VIEWER_ID);
                }
            }  
        }

        /// <summary>
        /// Replaces the first existing Thumbprint element only if its text differs from the
        /// certificate's thumbprint; if there is none, a new element is inserted directly after the
        /// HTTPS flag element.
        /// </summary>
        private static void AddCertThumbprint(XmlDocument xml, XmlNode root, X509Certificate2 cert, XmlElement enabledHttpsElement)
        {
            XmlNodeList certificateElem = xml.GetElementsByTagName(ConfsEnum.Thumbprint.ToString());

            if (certificateElem != null && certificateElem.Count > 0)
            {
                XmlNode thumbprintNode = certificateElem[0];

                if (thumbprintNode.InnerText != cert.Thumbprint)
                {
                    XmlElement certThumbprintElem = xml.CreateElement(ConfsEnum.Thumbprint.ToString());
                    certThumbprintElem.InnerText = cert.Thumbprint;

                    root.ReplaceChild(certThumbprintElem, thumbprintNode);
                }
            }
            else
            {
                XmlElement certThumbprintElem = xml.CreateElement(ConfsEnum.Thumbprint.ToString());
                certThumbprintElem.InnerText = cert.Thumbprint;

                root.InsertAfter(certThumbprintElem, enabledHttpsElement);
            }
        }
    }
}
