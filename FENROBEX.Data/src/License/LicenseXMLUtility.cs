/*
 * Converts license data between XML strings and license objects, with one public method per
 * document shape in each direction. Each reader wraps the string in a forward-only XmlReader and
 * checks the root element name, returning null when it differs. It then passes the same reader to
 * helpers that each consume their own element and leave the reader on the next one, so the helpers
 * must run in document order. Each writer emits those sections, in that order, into an indented
 * document. The product argument, or the product stored in the document, picks the secret code and
 * license body helpers, and unlisted products throw ArgumentException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.Device;
using FENROBEX.Data.License.Enums;
using FENROBEX.Data.License.NetworkPlan;
using FENROBEX.Logging;
using FENROBEX.Translator;

namespace FENROBEX.Data.License
{
    public static partial class LicenseXMLUtility
    {
        #region Constants
        private const string G4_FIX_SPACE = "G4 Fix";
        private const string G4_FIX_UNDERSCORE = "G4_Fix";
        private const string G4_PORTABLE_SPACE = "G4 Portable";
        private const string G4_PORTABLE_UNDERSCORE = "G4_Portable";
        #endregion Constants

        #region Convertors
        /// <summary>
        /// Parses a document with root LicenseInfoAndSecertCode into a secret code plus a full
        /// license file, and returns null when the root has another name. The product is taken from
        /// the argument, and nothing here checks it against the document's content.
        /// </summary>
        public static SecretCodeAndLicenseFile XMLToSecretCodeAndLicenseFile(string licenseServerInfoAndLicenseFileXml, ProductType product)
        {
            SecretCodeAndLicenseFile secretCodeAndLicenseFile = null;

            using (StringReader textReader = new StringReader(licenseServerInfoAndLicenseFileXml))
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                // Read moves onto the first node, and MoveToContent skips the XML declaration,
                // comments and whitespace, so Name becomes the root element's name.
                reader.Read();
                reader.MoveToContent();

                if (reader.Name == Attributes.LicenseInfoAndSecertCode.ToString())
                {
                    reader.ReadStartElement(Attributes.LicenseInfoAndSecertCode.ToString());
                    reader.MoveToContent();

                    // Version 1 is the default when the element is absent, which matches the
                    // writers leaving the element out for FENROBEX and Device version 1.
                    int licenseFileVersion = 1;

                    if (reader.Name == Attributes.LicenseFileVersion.ToString())
                    {
                        string licenseFileVersionStr = reader.ReadElementString(Attributes.LicenseFileVersion.ToString());
                        reader.MoveToContent();

                        // The TryParse result is ignored. On a non-numeric value such as "abc" it
                        // sets licenseFileVersion to 0, so 0 < 7 holds and FENROBEX maintenance is
                        // then read in years.
                        int.TryParse(licenseFileVersionStr, out licenseFileVersion);
                    }

                    SecretCodeBase secretCode = null;
                    LicenseFileBase licenseFile = null;

                    // In every branch the reads run in this order: secret code, customer info,
                    // order info, activation info, product body. The reader only moves forward,
                    // and each helper expects its own element to be the current one.
                    switch (product)
                    {
                        case ProductType.FENROBEX:
                            secretCode = ReadFENROBEXLicenseSecretCode(reader);
                            licenseFile = new FENROBEXLicenseFile();
                            // LicenseFileVersion is set before ReadLicenseOrderInfo runs, because
                            // that helper checks it to decide whether a ProductDescriptor may
                            // follow.
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            // In the order info read that follows, version 6 gives 6 < 7, so a
                            // MaintenanceInYears of 2 is stored as 730 days. With version 7,
                            // MaintenanceInDays is read unchanged.
                            licenseFile.CustomerInfo = ReadLicenseCustomerInfo(reader);
                            // FENROBEX files before version 7 store maintenance in years. Version 7 and
                            // later store it in days.
                            ReadLicenseOrderInfo(reader, licenseFileVersion < 7, ref licenseFile);
                            
                            ReadActivationInfo(reader, ref licenseFile);
                            ReadFENROBEXLicenseFile(reader, ref licenseFile);
                            
                            break;
                        case ProductType.Device:
                            secretCode = ReadDeviceLicenseSecretCode(reader);
                            licenseFile = new DeviceLicenseFile();
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            // In the order info read that follows, version 4 gives 4 < 5, so years
                            // are expected, while version 5 reads days.
                            licenseFile.CustomerInfo = ReadLicenseCustomerInfo(reader);
                            // Device files switch from years to days at version 5, not 7 as FENROBEX
                            // does.
                            ReadLicenseOrderInfo(reader, licenseFileVersion < 5, ref licenseFile);

                            ReadActivationInfo(reader, ref licenseFile);
                            ReadDeviceLicenseFile(reader, ref licenseFile);
                            
                            break;
                        case ProductType.NetworkPlan:
                            // NetworkPlan reuses the FENROBEX secret code layout.
                            secretCode = LicenseXMLUtility.ReadFENROBEXLicenseSecretCode(reader);
                            licenseFile = new NetworkPlanFile();
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            licenseFile.CustomerInfo = ReadLicenseCustomerInfo(reader);
                            // NetworkPlan always reads maintenance in days, whatever its version.
                            ReadLicenseOrderInfo(reader, isMaintananceInYears : false, license : ref licenseFile);
                            ReadActivationInfo(reader, ref licenseFile);
                            ReadNetworkPlanLicenseFile(reader, ref licenseFile);

                            break;
                        case ProductType.PushServer:
                            secretCode = LicenseXMLUtility.ReadFENROBEXLicenseSecretCode(reader);
                            // PushServer, like NetworkPlan, uses the FENROBEX secret code reader
                            // and always reads maintenance in days.
                            licenseFile = new PushServer.PushServerFile();
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            licenseFile.CustomerInfo = ReadLicenseCustomerInfo(reader);
                            ReadLicenseOrderInfo(reader, isMaintananceInYears: false, license: ref licenseFile);
                            ReadActivationInfo(reader, ref licenseFile);
                            ReadPushServerLicenseFile(reader, ref licenseFile);

                            break;
                        default:
                            throw new ArgumentException();
                    }

                    secretCodeAndLicenseFile = new SecretCodeAndLicenseFile(secretCode, licenseFile);
                }
            }

            return secretCodeAndLicenseFile;
        }

        /// <summary>
        /// Parses a LicenseInfoAndSecertCode document whose LicenseInfo header carries the license
        /// id, product and version, so no product argument is needed. It returns null when the root
        /// has another name, and it reads only the secret code after the header, not a license
        /// body.
        /// </summary>
        public static LicenseInfoAndSecretCode XMLToLLicenseInfoAndSecertCode(string licenseCodeAndLicenseServerInfoXml)
        {
            LicenseInfoAndSecretCode secertCodeAndLicenseServereInfo = null;

            using (StringReader textReader = new StringReader(licenseCodeAndLicenseServerInfoXml))
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                reader.Read();
                reader.MoveToContent();

                if (reader.Name == Attributes.LicenseInfoAndSecertCode.ToString())
                {
                    reader.ReadStartElement(Attributes.LicenseInfoAndSecertCode.ToString());
                    reader.MoveToContent();

                    Guid licenseId;
                    ProductType productType;
                    SecretCodeBase secretCode = null;
                    int licenseFileVersion = 1;

                    // When the LicenseInfo element is absent, this leaves an empty Guid, FENROBEX
                    // and version 1, so the FENROBEX secret code reader runs next on whatever
                    // element is current.
                    ReadLicenseInfo(reader, out licenseId, out productType, out licenseFileVersion);

                    switch (productType)
                    {
                        // NetworkPlan and PushServer share the FENROBEX secret code reader, and
                        // only Device has its own.
                        case ProductType.FENROBEX:
                        case ProductType.NetworkPlan:
                        case ProductType.PushServer:
                            secretCode = LicenseXMLUtility.ReadFENROBEXLicenseSecretCode(reader);
                            break;
                        case ProductType.Device:
                            secretCode = ReadDeviceLicenseSecretCode(reader);
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    // The version from the header is handed to the result, and
                    // LicenseInfoAndSecertCodeToXML later passes that same value back to the
                    // secret code writers.
                    secertCodeAndLicenseServereInfo = new LicenseInfoAndSecretCode(licenseId, productType, secretCode, licenseFileVersion);
                }
            }

            return secertCodeAndLicenseServereInfo;
        }

        /// <summary>
        /// Parses a LicenseCustomerAndSecretCode document: customer info first, then the secret
        /// code, which is the order LicenseCustomerAndSecretCodeToXML writes. No version element is
        /// read. Returns null when the root has another name.
        /// </summary>
        public static LicenseCustomerAndSecretCode XMLToLicenseCustomerAndSecretCode(string licenseCustomerAndServerInfoXml, ProductType product)
        {
            LicenseCustomerAndSecretCode licenseCustomerAndSecretCode = null;

            using (StringReader textReader = new StringReader(licenseCustomerAndServerInfoXml))
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                reader.Read();
                reader.MoveToContent();

                if (reader.Name == Attributes.LicenseCustomerAndSecretCode.ToString())
                {
                    reader.ReadStartElement(Attributes.LicenseCustomerAndSecretCode.ToString());
                    reader.MoveToContent();

                    // Customer info comes before the secret code here, the reverse of
                    // XMLToSecretCodeAndLicenseFile. If the CustomerInfo element is missing, this
                    // yields null and the secret code is read from the current position.
                    LicenseCustomerInfo licenseCustomerInfo = ReadLicenseCustomerInfo(reader);
                    SecretCodeBase secretCode = null;

                    switch (product)
                    {
                        case ProductType.FENROBEX:
                        case ProductType.NetworkPlan:
                        case ProductType.PushServer:
                            secretCode = LicenseXMLUtility.ReadFENROBEXLicenseSecretCode(reader);
                            break;
                        case ProductType.Device:
                            secretCode = ReadDeviceLicenseSecretCode(reader);
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    licenseCustomerAndSecretCode = new LicenseCustomerAndSecretCode(licenseCustomerInfo, secretCode);
                }
            }

            return licenseCustomerAndSecretCode;
        }

        /// <summary>
        /// Reads a bare secret code with no wrapping root element. NetworkPlan is not accepted here
        /// and throws, although PushServer, which shares the FENROBEX layout, is accepted.
        /// </summary>
        public static SecretCodeBase XMLToLicenseSecretCode(string licenseSecretCode, ProductType product)
        {
            using (StringReader textReader = new StringReader(licenseSecretCode))
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                // No root name is checked. After skipping the declaration, the first element is
                // handed as it is to the secret code reader.
                reader.Read();
                reader.MoveToContent();

                SecretCodeBase secretCodeBase = null;

                switch (product)
                {
                    case ProductType.FENROBEX:
                        secretCodeBase = ReadFENROBEXLicenseSecretCode(reader);
                        break;
                    case ProductType.Device:
                        secretCodeBase = ReadDeviceLicenseSecretCode(reader);
                        break;
                    case ProductType.PushServer:
                        secretCodeBase = ReadFENROBEXLicenseSecretCode(reader);
                        break;
                    default:
                        throw new ArgumentException();
                }

                return secretCodeBase;
            }
        }

        /// <summary>
        /// Parses a stand-alone license file with root LicenseFile, the form LicenseFileToXML
        /// writes, and returns null when the root has another name. It follows the same optional
        /// version element and section order as XMLToSecretCodeAndLicenseFile, but it has no secret
        /// code section.
        /// </summary>
        public static LicenseFileBase XMLToLicenseFile(string licenseXml, ProductType product)
        {
            LicenseFileBase licenseFile = null;

            #region Convert XML to License

            using (StringReader textReader = new StringReader(licenseXml))
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                reader.Read();
                reader.MoveToContent();

                if (reader.Name == Attributes.LicenseFile.ToString())
                {
                    reader.ReadStartElement(Attributes.LicenseFile.ToString());
                    reader.MoveToContent();

                    int licenseFileVersion = 1;

                    if (reader.Name == Attributes.LicenseFileVersion.ToString())
                    {
                        string licenseFileVersionStr = reader.ReadElementString(Attributes.LicenseFileVersion.ToString());
                        reader.MoveToContent();

                        // As in the other readers, a non-numeric version becomes 0 because the
                        // TryParse result is ignored.
                        int.TryParse(licenseFileVersionStr, out licenseFileVersion);
                    }

                    // Customer info is read once before the switch because every product places it
                    // at this point; the result is null when the element is missing.
                    LicenseCustomerInfo licenseCustomerInfo = ReadLicenseCustomerInfo(reader);

                    switch (product)
                    {
                        case ProductType.FENROBEX:
                            licenseFile = new FENROBEXLicenseFile();
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            licenseFile.CustomerInfo = licenseCustomerInfo;
                            // The thresholds match XMLToSecretCodeAndLicenseFile: FENROBEX reads
                            // years below version 7, Device below version 5, and NetworkPlan and
                            // PushServer always read days.
                            ReadLicenseOrderInfo(reader, licenseFileVersion < 7, ref licenseFile);
                            ReadActivationInfo(reader, ref licenseFile);
                            ReadFENROBEXLicenseFile(reader, ref licenseFile);
                            break;
                        case ProductType.Device:
                            licenseFile = new DeviceLicenseFile();
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            licenseFile.CustomerInfo = licenseCustomerInfo;
                            ReadLicenseOrderInfo(reader, licenseFileVersion < 5, ref licenseFile);
                            ReadActivationInfo(reader, ref licenseFile);
                            ReadDeviceLicenseFile(reader, ref licenseFile);
                            break;
                        case ProductType.NetworkPlan:
                            licenseFile = new NetworkPlanFile();
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            licenseFile.CustomerInfo = licenseCustomerInfo;
                            ReadLicenseOrderInfo(reader, isMaintananceInYears : false, license : ref licenseFile);
                            ReadActivationInfo(reader, ref licenseFile);
                            ReadNetworkPlanLicenseFile(reader, ref licenseFile);
                            break;
                        case ProductType.PushServer:
                            licenseFile = new PushServer.PushServerFile();
                            licenseFile.LicenseFileVersion = licenseFileVersion;

                            licenseFile.CustomerInfo = licenseCustomerInfo;
                            ReadLicenseOrderInfo(reader, isMaintananceInYears: false, license: ref licenseFile);
                            ReadActivationInfo(reader, ref licenseFile);
                            ReadPushServerLicenseFile(reader, ref licenseFile);
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    // The closing LicenseFile tag is consumed here. If the product body left
                    // elements unread, ReadEndElement throws XmlException because the reader is
                    // not on an end tag.
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
            }

            #endregion Convert XML to License

            return licenseFile;
        }

        /// <summary>
        /// Parses a document whose root is CustomerInfo, as CustomerInfoToXML writes. It returns
        /// null when the root has another name, and it throws when CustomerID or CustomerName is
        /// missing or empty.
        /// </summary>
        public static LicenseCustomerInfo XMLToLicenseCustomerInfo(string licenseXml)
        {
            LicenseCustomerInfo customerInfo = null;

            using (StringReader textReader = new StringReader(licenseXml))
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                reader.Read();
                reader.MoveToContent();

                customerInfo = ReadLicenseCustomerInfo(reader);
            }
            return customerInfo;
        }
        #endregion Convertors

        #region Write License To XML

        /// <summary>
        /// Serialises a secret code and license file under a LicenseInfoAndSecertCode root, in the
        /// order XMLToSecretCodeAndLicenseFile reads back. The product argument, not the runtime
        /// types, chooses the branch. An as cast yields null when the secret code is of another
        /// type, and that null is passed on to the writer.
        /// </summary>
        public static string SecretCodeAndLicenseFileToXML(SecretCodeAndLicenseFile secretCodeAndLicenseFile, ProductType product, bool writeActivateData)
        {
            string result = null;

            using (StringWriter textWriter = new StringWriter())
            {
                // Indentation only adds whitespace, which the readers skip through MoveToContent.
                XmlWriterSettings licenseWriterSettings = new XmlWriterSettings();
                licenseWriterSettings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(textWriter, licenseWriterSettings))
                {
                    writer.WriteStartDocument();
                    // The readers XMLToSecretCodeAndLicenseFile and XMLToLLicenseInfoAndSecertCode
                    // both check for this root name, but this method writes no LicenseInfo header.
                    // The latter reader would therefore fall back to its defaults.
                    writer.WriteStartElement(Attributes.LicenseInfoAndSecertCode.ToString());

                    switch (product)
                    {
                        case ProductType.FENROBEX:
                            FENROBEXSecretCode fenroBexSecretCode = secretCodeAndLicenseFile.SecretCode as FENROBEXSecretCode;
                            LicenseFileBase fenroBexLicenseFile = secretCodeAndLicenseFile.LicenseFile;
                            
                            // Version 1 is left out because the readers default to 1 when the
                            // element is absent, so a round trip gives back the same number.
                            if (secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion != 1)
                            {
                                writer.WriteElementString(Attributes.LicenseFileVersion.ToString(), secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion.ToString());
                            }
                            // writeActivateData reaches the FENROBEX and NetworkPlan secret code
                            // writers only; the Device branch does not pass it on.
                            WriteFENROBEXSecretCode(writer, fenroBexSecretCode, writeActivateData, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion);
                            // The SalesPersonID field is written for FENROBEX from version 5 on and for
                            // Device from version 4 on. NetworkPlan and PushServer always write
                            // it.
                            WriteLicenseCustomerInfo(writer, secretCodeAndLicenseFile.LicenseFile.CustomerInfo, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion > 4);
                            // For the output to read back, the maintenance element must be the one
                            // ReadLicenseOrderInfo expects: MaintenanceInYears for FENROBEX below
                            // version 7 and Device below version 5, MaintenanceInDays otherwise.
                            // This writer receives both the version and the product.
                            WriteLicenseOrderInfo(writer, secretCodeAndLicenseFile.LicenseFile, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, secretCodeAndLicenseFile.LicenseFile);
                            WriteFENROBEXLicenseFile(writer, fenroBexLicenseFile);
                            break;
                        case ProductType.Device:
                            Device.DeviceSecretCode deviceSecretCode = secretCodeAndLicenseFile.SecretCode as Device.DeviceSecretCode;
                            LicenseFileBase deviceLicenseFile = secretCodeAndLicenseFile.LicenseFile;

                            if (secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion != 1)
                            {
                                writer.WriteElementString(Attributes.LicenseFileVersion.ToString(), secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion.ToString());
                            }
                            WriteDeviceSecretCode(writer, deviceSecretCode, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion);
                            // With version 4, 4 > 3 is true here, while the FENROBEX branch's 4 >
                            // 4 is false.
                            WriteLicenseCustomerInfo(writer, secretCodeAndLicenseFile.LicenseFile.CustomerInfo, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion > 3);
                            WriteLicenseOrderInfo(writer, secretCodeAndLicenseFile.LicenseFile, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, secretCodeAndLicenseFile.LicenseFile);
                            WriteDeviceLicenseFile(writer, deviceLicenseFile);
                            break;
                        case ProductType.NetworkPlan:
                            FENROBEXSecretCode networkPlanSecretCode = secretCodeAndLicenseFile.SecretCode as FENROBEXSecretCode;
                            LicenseFileBase networkLicenseFile = secretCodeAndLicenseFile.LicenseFile;

                            // NetworkPlan writes the version element even for version 1. Reading
                            // it back gives the same value, since 1 is also the default.
                            writer.WriteElementString(Attributes.LicenseFileVersion.ToString(), secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion.ToString());
                            WriteNetworkPlanSecretCode(writer, networkPlanSecretCode, writeActivateData);
                            WriteLicenseCustomerInfo(writer, secretCodeAndLicenseFile.LicenseFile.CustomerInfo, true);
                            WriteLicenseOrderInfo(writer, secretCodeAndLicenseFile.LicenseFile, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, secretCodeAndLicenseFile.LicenseFile);
                            WriteNetworkPlaLicenseFile(writer, networkLicenseFile);
                            break;
                        case ProductType.PushServer:
                            FENROBEXSecretCode pushServerSecretCode = secretCodeAndLicenseFile.SecretCode as FENROBEXSecretCode;
                            LicenseFileBase pushServerLicenseFile = secretCodeAndLicenseFile.LicenseFile;

                            writer.WriteElementString(Attributes.LicenseFileVersion.ToString(), secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion.ToString());
                            // PushServer goes through the NetworkPlan secret code writer with no
                            // version argument, mirroring the reader side, where it shares the
                            // FENROBEX secret code reader with NetworkPlan.
                            WriteNetworkPlanSecretCode(writer, pushServerSecretCode, writeActivateData);
                            WriteLicenseCustomerInfo(writer, secretCodeAndLicenseFile.LicenseFile.CustomerInfo, true);
                            WriteLicenseOrderInfo(writer, secretCodeAndLicenseFile.LicenseFile, secretCodeAndLicenseFile.LicenseFile.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, secretCodeAndLicenseFile.LicenseFile);
                            WritePushServerLicenseFile(writer, pushServerLicenseFile);
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // The StringWriter is read only after the XmlWriter's using block ends, because
                // disposing the XmlWriter flushes its buffered output, including the closing tags.
                result = textWriter.ToString();
            }


            return result;
        }

        /// <summary>
        /// Serialises the LicenseInfo header followed by the secret code, the layout
        /// XMLToLLicenseInfoAndSecertCode parses. The product stored in the object chooses the
        /// secret code writer.
        /// </summary>
        public static string LicenseInfoAndSecertCodeToXML(LicenseInfoAndSecretCode licenseInfoAndSecertCode, bool writeActivationDate)
        {
            string result = null;

            using (StringWriter textWriter = new StringWriter())
            {
                XmlWriterSettings licenseWriterSettings = new XmlWriterSettings();
                licenseWriterSettings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(textWriter, licenseWriterSettings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Attributes.LicenseInfoAndSecertCode.ToString());

                    // The header goes first because the reader takes the product from it before it
                    // can choose a secret code reader.
                    WriteLicenseInfo(writer, licenseInfoAndSecertCode);

                    switch (licenseInfoAndSecertCode.Product)
                    {
                        case ProductType.FENROBEX:
                            FENROBEXSecretCode fenroBexSecretCode = licenseInfoAndSecertCode.SecretCode as FENROBEXSecretCode;
                            WriteFENROBEXSecretCode(writer, fenroBexSecretCode, writeActivationDate, licenseInfoAndSecertCode.LicenseFileVersion);
                            break;
                        case ProductType.Device:
                            Device.DeviceSecretCode deviceSecretCode = licenseInfoAndSecertCode.SecretCode as Device.DeviceSecretCode;
                            WriteDeviceSecretCode(writer, deviceSecretCode, licenseInfoAndSecertCode.LicenseFileVersion);
                            break;
                        case ProductType.NetworkPlan:
                            FENROBEXSecretCode networkPlanSecretCode = licenseInfoAndSecertCode.SecretCode as FENROBEXSecretCode;
                            WriteNetworkPlanSecretCode(writer, networkPlanSecretCode, writeActivationDate);
                            break;
                        case ProductType.PushServer:
                            FENROBEXSecretCode pushServerSecretCode = licenseInfoAndSecertCode.SecretCode as FENROBEXSecretCode;
                            WriteNetworkPlanSecretCode(writer, pushServerSecretCode, writeActivationDate);
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                result = textWriter.ToString();
            }

            return result;
        }

        /// <summary>
        /// Serialises a license without its secret code under a LicenseFile root, which
        /// XMLToLicenseFile reads back. After the optional version element, the order is customer
        /// info, order info, activation info, product body.
        /// </summary>
        public static string LicenseFileToXML(LicenseFileBase license, ProductType product)
        {
            string result = null;
            using (StringWriter textWriter = new StringWriter())
            {
                XmlWriterSettings licenseWriterSettings = new XmlWriterSettings();
                licenseWriterSettings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(textWriter, licenseWriterSettings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Attributes.LicenseFile.ToString());

                    // Version 1 is omitted for every product here, unlike
                    // SecretCodeAndLicenseFileToXML, where NetworkPlan and PushServer always write
                    // it.
                    if (license.LicenseFileVersion != 1)
                    {
                        writer.WriteElementString(Attributes.LicenseFileVersion.ToString(), license.LicenseFileVersion.ToString());
                    }

                    switch (product)
                    {
                        case ProductType.FENROBEX:
                            // Version 5 gives 5 > 4 for FENROBEX, while Device compares against 3
                            // below, and NetworkPlan and PushServer pass true.
                            WriteLicenseCustomerInfo(writer, license.CustomerInfo, license.LicenseFileVersion > 4);
                            WriteLicenseOrderInfo(writer, license, license.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, license);
                            WriteFENROBEXLicenseFile(writer, license);
                            break;
                        case ProductType.Device:
                            WriteLicenseCustomerInfo(writer, license.CustomerInfo, license.LicenseFileVersion > 3);
                            WriteLicenseOrderInfo(writer, license, license.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, license);
                            WriteDeviceLicenseFile(writer, license);
                            break;
                        case ProductType.NetworkPlan:
                            WriteLicenseCustomerInfo(writer, license.CustomerInfo, writeCountry: true);
                            WriteLicenseOrderInfo(writer, license, license.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, license);
                            WriteNetworkPlaLicenseFile(writer, license);
                            break;
                        case ProductType.PushServer:
                            WriteLicenseCustomerInfo(writer, license.CustomerInfo, writeCountry: true);
                            WriteLicenseOrderInfo(writer, license, license.LicenseFileVersion, product);
                            WriteLicenseActivationInfo(writer, license);
                            WritePushServerLicenseFile(writer, license);
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                result = textWriter.ToString();
            }

            return result;
        }

        /// <summary>
        /// Writes a secret code with no wrapping root element, matching XMLToLicenseSecretCode.
        /// Only FENROBEX and Device are accepted.
        /// </summary>
        public static string SecretCodeXML(SecretCodeBase secretCode, ProductType product, bool writeActivationDate, int licenseVersion)
        {
            string result = null;

            using (StringWriter textWriter = new StringWriter())
            {
                XmlWriterSettings licenseWriterSettings = new XmlWriterSettings();
                licenseWriterSettings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(textWriter, licenseWriterSettings))
                {
                    // No root element is opened here, so whatever the secret code writer emits
                    // forms the whole document body.
                    writer.WriteStartDocument();

                    switch (product)
                    {
                        case ProductType.FENROBEX:
                            FENROBEXSecretCode fenroBexSecretCode = secretCode as FENROBEXSecretCode;
                            WriteFENROBEXSecretCode(writer, fenroBexSecretCode, writeActivationDate, licenseVersion);
                            break;
                        case ProductType.Device:
                            Device.DeviceSecretCode deviceSecretCode = secretCode as Device.DeviceSecretCode;
                            WriteDeviceSecretCode(writer, deviceSecretCode, licenseVersion);
                            break;
                        default:
                            throw new ArgumentException();
                    }


                    writer.WriteEndDocument();
                }

                result = textWriter.ToString();
            }

            return result;
        }

        /// <summary>
        /// Serialises customer info followed by the secret code under a
        /// LicenseCustomerAndSecretCode root, the order XMLToLicenseCustomerAndSecretCode reads.
        /// The version is a separate argument because it is not written to the document, yet it
        /// still sets the customer info flag and is passed to the FENROBEX and Device secret code
        /// writers.
        /// </summary>
        public static string LicenseCustomerAndSecretCodeToXML(LicenseCustomerAndSecretCode licenseCustomerAndSecretCode, ProductType product, bool writeActivation, int licenseVersion)
        {
            string result = null;

            using (StringWriter textWriter = new StringWriter())
            {
                XmlWriterSettings licenseWriterSettings = new XmlWriterSettings();
                licenseWriterSettings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(textWriter, licenseWriterSettings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Attributes.LicenseCustomerAndSecretCode.ToString());

                    switch (product)
                    {
                        case ProductType.FENROBEX:
                            // Customer info precedes the secret code in every branch, the reverse
                            // of SecretCodeAndLicenseFileToXML.
                            WriteLicenseCustomerInfo(writer, licenseCustomerAndSecretCode.CustomerInfo, licenseVersion > 4);
                            FENROBEXSecretCode fenroBexSecretCode = licenseCustomerAndSecretCode.SecretCode as FENROBEXSecretCode;
                            WriteFENROBEXSecretCode(writer, fenroBexSecretCode, writeActivation, licenseVersion);

                            break;
                        case ProductType.Device:
                            WriteLicenseCustomerInfo(writer, licenseCustomerAndSecretCode.CustomerInfo, licenseVersion > 3);
                            Device.DeviceSecretCode deviceSecretCode = licenseCustomerAndSecretCode.SecretCode as Device.DeviceSecretCode;
                            WriteDeviceSecretCode(writer, deviceSecretCode, licenseVersion);
                            break;
                        case ProductType.NetworkPlan:
                            WriteLicenseCustomerInfo(writer, licenseCustomerAndSecretCode.CustomerInfo, writeCountry: true);

                            FENROBEXSecretCode networkPlanSecretCode = licenseCustomerAndSecretCode.SecretCode as FENROBEXSecretCode;
                            WriteNetworkPlanSecretCode(writer, networkPlanSecretCode, writeActivation);
                            break;
                        case ProductType.PushServer:
                            WriteLicenseCustomerInfo(writer, licenseCustomerAndSecretCode.CustomerInfo, writeCountry: true);

                            FENROBEXSecretCode pushServerSecretCode = licenseCustomerAndSecretCode.SecretCode as FENROBEXSecretCode;
                            WriteNetworkPlanSecretCode(writer, pushServerSecretCode, writeActivation);
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                result = textWriter.ToString();
            }

            return result;
        }

        /// <summary>
        /// Writes customer info as the whole document. It always passes true, the same flag
        /// NetworkPlan and PushServer always pass.
        /// </summary>
        public static string CustomerInfoToXML(LicenseCustomerInfo customerInfo)
        {
            string result = null;

            using (StringWriter textWriter = new StringWriter())
            {
                XmlWriterSettings licenseWriterSettings = new XmlWriterSettings();
                licenseWriterSettings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(textWriter, licenseWriterSettings))
                {
                    writer.WriteStartDocument();

                    WriteLicenseCustomerInfo(writer, customerInfo, true);

                    writer.WriteEndDocument();
                }

                result = textWriter.ToString();
            }

            return result;
        }

        /// <summary>
        /// Wraps WriteFENROBEXServerLicenseVersion_1 in an indented document, with no root element
        /// of its own.
        /// </summary>
        public static string FENROBEXServerLicenseToXMLVersion_1(FENROBEXServerLicense serverLicense)
        {
            string result = null;
            using (StringWriter textWriter = new StringWriter())
            {
                XmlWriterSettings licenseWriterSettings = new XmlWriterSettings();
                licenseWriterSettings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(textWriter, licenseWriterSettings))
                {
                    writer.WriteStartDocument();

                    WriteFENROBEXServerLicenseVersion_1(writer, serverLicense);

                    writer.WriteEndDocument();
                }

                result = textWriter.ToString();
            }

            return result;
        }

        #endregion Write License To XML

        #region Read From Xml Helper Methods

        /// <summary>
        /// Reads an optional CustomerInfo element. When the reader is on any other element, it
        /// returns null and leaves the reader where it was. Child order is fixed: CustomerID and
        /// CustomerName first and required, then Company, Country, Address and Phone, each
        /// optional.
        /// </summary>
        private static LicenseCustomerInfo ReadLicenseCustomerInfo(XmlReader reader)
        {
            LicenseCustomerInfo customerInfo = null;

            if (reader.Name == Attributes.CustomerInfo.ToString())
            {
                reader.ReadStartElement(Attributes.CustomerInfo.ToString());
                reader.MoveToContent();

                // ReadElementString with a name throws XmlException when the current element has
                // another name, so CustomerID must be the first child. An empty element gives an
                // empty string, which then triggers the exception below.
                string customerID = reader.ReadElementString(Attributes.CustomerID.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(customerID))
                {
                    throw new Exception("CustomerID value is missing");
                }

                string customerName = reader.ReadElementString(Attributes.CustomerName.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(customerName))
                {
                    throw new Exception("CustomerName value is missing");
                }

                // The optional fields are matched only in this order. A field that appears out of
                // order stays unread, and ReadEndElement below then throws because the reader is
                // not on the closing tag. Absent fields become string.Empty rather than null.
                string customerCompany = string.Empty;
                if (reader.Name == Attributes.CustomerCompany.ToString())
                {
                    customerCompany = reader.ReadElementString(Attributes.CustomerCompany.ToString());
                    reader.MoveToContent();
                }

                string customerCountry = string.Empty;
                if (reader.Name == Attributes.CustomerCountry.ToString())
                {
                    customerCountry = reader.ReadElementString(Attributes.CustomerCountry.ToString());
                    reader.MoveToContent();
                }

                string customerAddress = string.Empty;
                if (reader.Name == Attributes.CustomerAddress.ToString())
                {
                    customerAddress = reader.ReadElementString(Attributes.CustomerAddress.ToString());
                    reader.MoveToContent();
                }

                string customerPhone = string.Empty;
                if (reader.Name == Attributes.CustomerPhone.ToString())
                {
                    customerPhone = reader.ReadElementString(Attributes.CustomerPhone.ToString());
                    reader.MoveToContent();
                }

                customerInfo = new LicenseCustomerInfo(customerID, customerName, customerCompany, customerCountry, customerAddress, customerPhone);

                // Consumes the closing CustomerInfo tag and moves to the next element, so the
                // caller's next helper sees its own element name.
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return customerInfo;
        }

        /// <summary>
        /// Reads the LicenseInfo header. When the element is absent, the defaults set below are
        /// returned: an empty Guid, FENROBEX and version 1. A missing or malformed LicenseID throws.
        /// </summary>
        private static void ReadLicenseInfo(XmlReader reader, out Guid licenseID, out ProductType product, out int licenseFileVersion)
        {
            // The defaults are assigned first because out parameters must be set on every path,
            // including when the LicenseInfo element is absent.
            licenseID = Guid.Empty;
            product = ProductType.FENROBEX;
            licenseFileVersion = 1;
            
            if (reader.Name == Attributes.LicenseInfo.ToString())
            {
                reader.ReadStartElement(Attributes.LicenseInfo.ToString());
                reader.MoveToContent();

                string licenseCode = reader.ReadElementString(Attributes.LicenseID.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(licenseCode))
                {
                    throw new Exception("LicenseCode value is missing");
                }

                // A value that is present but not a Guid throws; only an absent LicenseInfo
                // element yields Guid.Empty.
                if (!Guid.TryParse(licenseCode, out licenseID))
                {
                    throw new Exception("LicenseCode value is wrong");
                }

                // An unrecognised ProductType string leaves product at its zero value, not at the
                // FENROBEX default set above. The parse failure is ignored.
                Enum.TryParse<ProductType>(reader.ReadElementString(Attributes.ProductType.ToString()), out product);
                reader.MoveToContent();

                // The version element is optional inside LicenseInfo, and a non-numeric value sets
                // licenseFileVersion to 0 because the TryParse result is ignored.
                if (reader.Name == Attributes.LicenseFileVersion.ToString())
                {
                    string licenseFileVersionStr = reader.ReadElementString(Attributes.LicenseFileVersion.ToString());
                    reader.MoveToContent();

                    int.TryParse(licenseFileVersionStr, out licenseFileVersion);
                }

                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Reads an optional ActivationInfo element into the license. Its children must come in
        /// order: LicenseTimeLimitType, ActivationTime, TimeValidity, then optionally
        /// FirstActivationTime. Any exception inside is caught and dropped, so fields assigned
        /// before the failure remain and the reader stays wherever it stopped.
        /// </summary>
        private static void ReadActivationInfo(XmlReader reader, ref LicenseFileBase license)
        {
            if (reader.Name == Attributes.ActivationInfo.ToString())
            {
                try
                {
                    reader.ReadStartElement(Attributes.ActivationInfo.ToString());
                    string timeLimitType = reader.ReadElementString(Attributes.LicenseTimeLimitType.ToString());
                    reader.MoveToContent();

                    LicenseTimeLimitType timeLimit;
                    // An unknown time limit name leaves license.TimeLimitType as it was, so the
                    // Periodic check below uses that earlier value.
                    if (Enum.TryParse<LicenseTimeLimitType>(timeLimitType, out timeLimit))
                    {
                        license.TimeLimitType = timeLimit;
                    }

                    // ActivationTime and TimeValidity are always consumed to move the reader
                    // forward, but they are applied only when the limit type is Periodic.
                    string activationTime = reader.ReadElementString(Attributes.ActivationTime.ToString());
                    reader.MoveToContent();

                    string validDays = reader.ReadElementString(Attributes.TimeValidity.ToString());
                    reader.MoveToContent();

                    if (license.TimeLimitType == LicenseTimeLimitType.Periodic)
                    {
                        // The ActivationTime text is stored as ExpiredDate. It must be a two-digit
                        // day, a two-digit month and a four-digit year separated by slashes, or
                        // ParseExact throws and the catch skips the rest of the element.
                        license.ExpiredDate = DateTime.ParseExact(activationTime, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                        int days = 0;
                        // A TimeValidity of "30" becomes a 30-day TimeSpan, while a non-numeric
                        // value leaves TimeValidity unchanged.
                        if (int.TryParse(validDays, out days))
                        {
                            license.TimeValidity = TimeSpan.FromDays(days);
                        }
                    }

                    if (reader.Name == Attributes.FirstActivationTime.ToString())
                    {
                        string firstActivationTime = reader.ReadElementString(Attributes.FirstActivationTime.ToString());
                        // FirstActivationTime uses the same day-month-year format and is read
                        // whether or not the limit type is Periodic.
                        license.FirstActivationTime = DateTime.ParseExact(firstActivationTime, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads an optional OrderInfo element: OrderID, then maintenance, then an optional
        /// ProductDescriptor. isMaintananceInYears selects which maintenance element name is
        /// required; the other name makes ReadElementString throw, and the catch drops the rest of
        /// the element. Callers must set license.LicenseFileVersion first, because the
        /// ProductDescriptor step checks it.
        /// </summary>
        private static void ReadLicenseOrderInfo(XmlReader reader, bool isMaintananceInYears, ref LicenseFileBase license)
        {
            if (reader.Name == Attributes.OrderInfo.ToString())
            {
                try
                {
                    reader.ReadStartElement(Attributes.OrderInfo.ToString());

                    string orderID = reader.ReadElementString(Attributes.OrderID.ToString());
                    license.OrderID = orderID;
                    reader.MoveToContent();

                    if (isMaintananceInYears)
                    {
                        uint maintenaceInYears;
                        if (uint.TryParse(reader.ReadElementString(Attributes.MaintenanceInYears.ToString()), out maintenaceInYears))
                        {
                            // Each year counts as 365 days, so 3 years become 1095.
                            license.MaintenanceInDays = maintenaceInYears * 365;
                        }
                    }
                    else
                    {
                        uint maintenaceInDays;
                        // An empty or non-numeric value leaves MaintenanceInDays unchanged.
                        if (uint.TryParse(reader.ReadElementString(Attributes.MaintenanceInDays.ToString()), out maintenaceInDays))
                        {
                            license.MaintenanceInDays = maintenaceInDays;
                        }
                    }

                    reader.MoveToContent();

                    // Version 1 files never read a ProductDescriptor. If one is present, it stays
                    // unread, and ReadEndElement then throws into the catch.
                    if (license.LicenseFileVersion != 1)
                    {
                        if (reader.Name == Attributes.ProductDescriptor.ToString())
                        {
                            string productDescriptor = reader.ReadElementString(Attributes.ProductDescriptor.ToString());
                            license.ProductDescriptor = productDescriptor;
                            reader.MoveToContent();
                        }
                    }

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion Read From Xml Helper Methods
    }
}
