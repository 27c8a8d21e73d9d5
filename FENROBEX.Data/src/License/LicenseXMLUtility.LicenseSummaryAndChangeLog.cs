/*
 * Converts license records between in-memory objects and text. Private helpers write device,
 * secret-code, network plan and push server sections into an XmlWriter that the caller supplies.
 * Public pairs turn LicenseSummary and LicenseData into '#'-separated strings, and change logs and
 * notes into indented XML, then parse each form back. Each writer and its parser must agree on
 * field order, because the string parsers read fields purely by position and the XML readers
 * expect child elements in the order the writers emit them. LicenseChangeLog groups log items by
 * order ID, and the model classes at the end hold the values that pass through these methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;

using System.Xml;
using System.Linq;
using System.Globalization;
using FENROBEX.Data.License.Device;
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.Enums;
using FENROBEX.Data.License.PushServer;
using FENROBEX.Data.License.NetworkPlan;

namespace FENROBEX.Data.License
{
    public static partial class LicenseXMLUtility
    {
        /// <summary>
        /// Writes a DeviceLicense element with one child per feature flag or limit, in a fixed
        /// order. A null license writes nothing at all. Values use their default ToString, so the
        /// boolean flags come out as "True" or "False".
        /// </summary>
        private static void WriteDeviceLicenseVersion_7(XmlWriter writer, DeviceLicense deviceLicense)
        {
            if (deviceLicense != null)
            {
                writer.WriteStartElement(Attributes.DeviceLicense.ToString());
                
                writer.WriteElementString(Attributes.PMUSupport.ToString(), deviceLicense.PMUSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850GOOSEServerSupport.ToString(), deviceLicense.IEC61850GOOSEServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850MMSServerSupport.ToString(), deviceLicense.IEC61850MMSServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850ReportServerSupport.ToString(), deviceLicense.IEC61850ReportServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850SVServerSupport.ToString(), deviceLicense.IEC61850SVServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850GOOSEClientSupport.ToString(), deviceLicense.IEC61850GOOSEClientSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850MMSClientSupport.ToString(), deviceLicense.IEC61850MMSClientSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850ReportClientSupport.ToString(), deviceLicense.IEC61850ReportClientSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850SVClientSupport.ToString(), deviceLicense.IEC61850SVClientSupport.ToString());
                writer.WriteElementString(Attributes.ICCPTASE2.ToString(), deviceLicense.ICCPTASE2.ToString());
                writer.WriteElementString(Attributes.ModbusSlaveSupport.ToString(), deviceLicense.ModbusSlaveSupport.ToString());
                writer.WriteElementString(Attributes.ModbusMasterSupport.ToString(), deviceLicense.ModbusMasterSupport.ToString());
                writer.WriteElementString(Attributes.DNP3Support.ToString(), deviceLicense.DNP3Support.ToString());
                writer.WriteElementString(Attributes.COMTRADEExportSupport.ToString(), deviceLicense.COMTRADEExportSupport.ToString());
                writer.WriteElementString(Attributes.PQDIFExportSupport.ToString(), deviceLicense.PQDIFExportSupport.ToString());
                writer.WriteElementString(Attributes.CSVExportSupport.ToString(), deviceLicense.CSVExportSupport.ToString());
                writer.WriteElementString(Attributes.EnergyModuleSupport.ToString(), deviceLicense.EnergyModuleSupport.ToString());
                writer.WriteElementString(Attributes.ComplianceModuleSupport.ToString(), deviceLicense.ComplianceModuleSupport.ToString());
                writer.WriteElementString(Attributes.ContinuesRecordingSupport.ToString(), deviceLicense.ContinuesRecordingSupport.ToString());
                // Cast to uint so the element holds the numeric value rather than whatever
                // ToString on the property's own type would produce.
                writer.WriteElementString(Attributes.SamplingRateInSamplesPerCycle.ToString(), ((uint)deviceLicense.SamplingRateInSamplesPerCycle).ToString());
                writer.WriteElementString(Attributes.RecordingTimeInDays.ToString(), deviceLicense.RecordingTimeInDays.ToString());
                writer.WriteElementString(Attributes.PeriodRecording.ToString(), deviceLicense.PeriodRecording.ToString()); 
                writer.WriteElementString(Attributes.NumberOfEvents.ToString(), deviceLicense.NumberOfEvents.ToString());
                writer.WriteElementString(Attributes.FlickerSupport.ToString(), deviceLicense.FlickerSupport.ToString());
                writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), deviceLicense.CBCFrequencySupport.ToString());
                writer.WriteElementString(Attributes.HarmonicsOver50Support.ToString(), deviceLicense.HarmonicsOver50Support.ToString());
                writer.WriteElementString(Attributes.SequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.HarmonicsPowerSupport.ToString(), deviceLicense.HarmonicsPowerSupport.ToString());
                writer.WriteElementString(Attributes.FaultLocationSupport.ToString(), deviceLicense.FaultLocationSupport.ToString());

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the device identity and activation state. UniqueID is always emitted, even when
        /// empty. MacAddress, CPUID, DeviceRevision and DeviceSerial appear only when they have
        /// text, so a reader must treat those four children as optional.
        /// </summary>
        private static void WriteDeviceSecretCode(XmlWriter writer, DeviceSecretCode deviceSecretCode, int licenseVersion)
        {
            if (deviceSecretCode != null)
            {
                writer.WriteStartElement(Attributes.DeviceSecretCode.ToString());

                writer.WriteElementString(Attributes.UniqueID.ToString(), deviceSecretCode.UniqueID);
                if (!String.IsNullOrEmpty(deviceSecretCode.MacAddress))
                {
                    writer.WriteElementString(Attributes.MacAddress.ToString(), deviceSecretCode.MacAddress);
                }
                if (!String.IsNullOrEmpty(deviceSecretCode.CPUID))
                {
                    writer.WriteElementString(Attributes.CPUID.ToString(), deviceSecretCode.CPUID);
                }
                if (!String.IsNullOrEmpty(deviceSecretCode.DeviceRevision))
                {
                    writer.WriteElementString(Attributes.DeviceRevision.ToString(), deviceSecretCode.DeviceRevision.ToString());
                }
                if (!String.IsNullOrEmpty(deviceSecretCode.DeviceSerial))
                {
                    writer.WriteElementString(Attributes.DeviceSerial.ToString(), deviceSecretCode.DeviceSerial.ToString());
                }
                
                writer.WriteElementString(Attributes.IsActivated.ToString(), deviceSecretCode.IsActivated.ToString());

                // Both dates are stored as raw tick counts, so their DateTimeKind is not recorded;
                // a reader has to know which clock the ticks belong to.
                writer.WriteElementString(Attributes.ActivationTime.ToString(), deviceSecretCode.ActivationDate.Ticks.ToString());
                writer.WriteElementString(Attributes.DeactivationTime.ToString(), deviceSecretCode.DeactivationDate.Ticks.ToString()); 
                                
                // LicenseID depends on the file format. With licenseVersion 2 nothing is written
                // even if the ID is set, while version 3 with a value writes the Guid text through
                // Nullable's ToString.
                if (licenseVersion > 2)
                {
                    if (deviceSecretCode.LicenseID.HasValue)
                    {
                        writer.WriteElementString(Attributes.LicenseID.ToString(), deviceSecretCode.LicenseID.ToString()); 
                    }
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Maps exactly two unit strings, G4_FIX_SPACE and G4_PORTABLE_SPACE, to their underscore
        /// counterparts by string equality. Any other value, including null, is returned unchanged.
        /// </summary>
        private static String ReplaceG4UnitsSpacese(String unit)
        {
            if (unit == G4_FIX_SPACE)
            {
                return G4_FIX_UNDERSCORE;
            }
            if (unit == G4_PORTABLE_SPACE)
            {
                return G4_PORTABLE_UNDERSCORE;
            }
            return unit;
        }

        /// <summary>
        /// Writes a NetworkPlanLicense element that carries only the base file's WebsiteOrderID. A
        /// null license writes nothing.
        /// </summary>
        private static void WriteNetworkPlaLicenseFile(XmlWriter writer, LicenseFileBase license)
        {
            if (license != null)
            {
                writer.WriteStartElement(Attributes.NetworkPlanLicense.ToString());
                writer.WriteElementString(Attributes.WebsiteOrederID.ToString(), license.WebsiteOrderID.ToString());
                writer.WriteEndElement();
            }
        }

        private static void WriteNetworkPlanFileLicense(XmlWriter writer, NetworkPlanLicense NetworkPlanLicense,int licenseFileVersion = 1)
        {
            
        }

        /// <summary>
        /// Same shape as the network plan writer, but under the PushServerLicense element name.
        /// </summary>
        private static void WritePushServerLicenseFile(XmlWriter writer, LicenseFileBase license)
        {
            if (license != null)
            {
                writer.WriteStartElement(Attributes.PushServerLicense.ToString());
                writer.WriteElementString(Attributes.WebsiteOrederID.ToString(), license.WebsiteOrderID.ToString());                
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Serialize the LicenseSummary
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string LicenseSummaryToString(LicenseSummary item)
        {
            StringBuilder builder = new StringBuilder();

            // A null summary yields an empty string, which ParseLicenseSummaryStringToObject maps
            // back to null.
            if (item == null)
            {
                return String.Empty;
            }

            // Produces 22 '#'-separated fields, at indexes 0 to 21, in exactly the order
            // ParseLicenseSummaryStringToObject reads them. Inserting or reordering a field here
            // requires the same change in the parser.
            builder.Append(item.LicenseID.ToString());
            builder.Append('#');
            builder.Append(item.Product.ToString());
            builder.Append('#');
            builder.Append(item.CustomerID);
            builder.Append('#');
            builder.Append(item.CustomerCompany);
            builder.Append('#');
            builder.Append(item.CustomerName);
            builder.Append('#');
            builder.Append(item.Creator);
            builder.Append('#');
            // Dates go out as invariant-culture tick counts, so Int64.TryParse can read them back
            // regardless of the machine's culture. The Kind is dropped here and restored as Utc on
            // read.
            builder.Append(item.CreationDate.Ticks.ToString(CultureInfo.InvariantCulture));
            builder.Append('#');
            builder.Append(item.LastModified.Ticks.ToString(CultureInfo.InvariantCulture));
            builder.Append('#');
            builder.Append(item.MaxNumberOfActivations.ToString(CultureInfo.InvariantCulture));
            builder.Append('#');
            builder.Append(item.NumberOfActivations.ToString(CultureInfo.InvariantCulture));
            builder.Append('#');
            builder.Append(item.LicenseType.ToString());
            builder.Append('#');
            builder.Append(item.OrderID.ToString());
            builder.Append('#');
            // bool.ToString gives "True" or "False", which Boolean.Parse on the reading side
            // accepts.
            builder.Append(item.IsMaintenanceValid.ToString());
            builder.Append('#');
            builder.Append(item.FirstActivationTime.Ticks.ToString(CultureInfo.InvariantCulture));
            builder.Append('#');
            builder.Append(item.MainenanceInDays.ToString());
            builder.Append('#');
            builder.Append(item.PeriodicInDays.ToString());
            builder.Append('#');
            builder.Append(item.CustomerCountry.ToString());
            builder.Append('#');
            builder.Append(item.WebsiteOrderID.ToString());
            builder.Append('#');
            // The last four fields sit at indexes 18 to 21. The parser reads them only when the
            // split yields more than 21 parts.
            builder.Append(item.NumberOfDorratorComponents.ToString());
            builder.Append('#');
            builder.Append(item.NumberOfNoneDorratorComponents.ToString());
            builder.Append('#');
            builder.Append(item.ConcurrentUsers.ToString());
            builder.Append('#');
            builder.Append(item.Identifier.ToString());
            return builder.ToString();
        }

        /// <summary>
        /// Rebuilds a summary by position from the '#'-separated form, and returns null for null or
        /// empty input. Fields read with TryParse fall back silently to Guid.Empty, the enum's zero
        /// value, DateTime.MinValue or the constructor's value. Boolean.Parse, uint.Parse and
        /// Int32.Parse, by contrast, throw on text they cannot read.
        /// </summary>
        public static LicenseSummary ParseLicenseSummaryStringToObject(string summary)
        {          
            if (String.IsNullOrEmpty(summary))
            {
                return null;
            }

            string[] splitString = summary.Split('#');
            if (splitString == null)
            {
                return null;
            }

            LicenseSummary item = new LicenseSummary();

            Guid licenseGuid = Guid.Empty;
            // A value that is not a Guid leaves LicenseID as Guid.Empty, because TryParse writes
            // the default on failure.
            Guid.TryParse(splitString[0], out licenseGuid);
            item.LicenseID = licenseGuid;

            ProductType productType;
            // On failure the out parameter holds default(ProductType), the enum's zero value, and
            // that value is stored anyway.
            Enum.TryParse<ProductType>(splitString[1], out productType);
            item.Product = productType;

            item.CustomerID = splitString[2];

            item.CustomerCompany = splitString[3];

            item.CustomerName = splitString[4];

            item.Creator = splitString[5];

            DateTime creationDate = DateTime.MinValue;
            // Ticks are rebuilt as UTC; for example, "0" gives DateTime.MinValue with Kind Utc.
            // Unparseable text also leaves MinValue, but with Kind Unspecified.
            if (Int64.TryParse(splitString[6], out long ticks))
            {
                creationDate = new DateTime(ticks, DateTimeKind.Utc);
            }
            item.CreationDate = creationDate;

            DateTime lastModifed = DateTime.MinValue;
            // The ticks variable from the creation-date parse is reused here. TryParse overwrites
            // it on every call, so no value carries over between fields.
            if (Int64.TryParse(splitString[7], out ticks))
            {
                lastModifed = new DateTime(ticks, DateTimeKind.Utc);
            }
            item.LastModified = lastModifed;

            int numberOfActivation = 0;
            // The same local holds both counts. When a parse fails, the property keeps its default
            // of 0.
            if (Int32.TryParse(splitString[8], out numberOfActivation))
            {
                item.MaxNumberOfActivations = numberOfActivation;
            }

            if (Int32.TryParse(splitString[9], out numberOfActivation))
            {
                item.NumberOfActivations = numberOfActivation;
            }

            FENROBEXLicenseType licenseType = FENROBEXLicenseType.NotDefined;
            // An unreadable type leaves the constructor's NotDefined in place.
            if (Enum.TryParse<FENROBEXLicenseType>(splitString[10], out licenseType))
            {
                item.LicenseType = licenseType;
            }

            item.OrderID = splitString[11];

            item.IsMaintenanceValid = Boolean.Parse(splitString[12]);

            // An unreadable value leaves FirstActivationTime at default(DateTime).
            if (Int64.TryParse(splitString[13], out ticks))
            {
                item.FirstActivationTime = new DateTime(ticks, DateTimeKind.Utc);
            }

            // Unlike the fields above, these numeric parses throw on bad or out-of-range text. For
            // example, "-5" makes uint.Parse throw OverflowException.
            item.MainenanceInDays = uint.Parse(splitString[14]);

            item.PeriodicInDays = Int32.Parse(splitString[15]);

            item.CustomerCountry = splitString[16];


            item.WebsiteOrderID = uint.Parse(splitString[17]);

            // Strings with 21 or fewer parts skip the last four fields. The summary then keeps the
            // constructor's -1 counts and its empty Identifier.
            if (splitString.Length > 21)
            {
                item.NumberOfDorratorComponents = Int32.Parse(splitString[18]);
                item.NumberOfNoneDorratorComponents = Int32.Parse(splitString[19]);

                item.ConcurrentUsers = Int32.Parse(splitString[20]);
                item.Identifier = splitString[21];
            }

            return item;
        }

        /// <summary>
        /// Serialize License Data object
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string LicenseDataToString(LicenseData item)
        {
            StringBuilder builder = new StringBuilder();

            // A null item gives an empty string, which StringToLicenseData maps back to null.
            if (item == null)
            {
                return String.Empty;
            }

            // Six fixed fields come first: ID, product, max activations, edit order number, edit
            // user name, and the license XML at index 5. The parser rejects strings with fewer
            // than six parts.
            builder.Append(item.LicenseID.ToString());
            builder.Append('#');
            builder.Append(item.Product.ToString());
            builder.Append('#');
            builder.Append(item.MaxNumberOfActivations.ToString(CultureInfo.InvariantCulture));
            builder.Append('#');
            builder.Append(item.EditOrderNumber.ToString(CultureInfo.InvariantCulture));
            builder.Append('#');
            builder.Append(item.EditUserName.ToString());
            builder.Append('#');
            builder.Append(item.LicenseXML);

            // ChangeLogXML defaults to String.Empty, so a default-built item still gets a trailing
            // '#' and an empty seventh part. For example, an item with no note yields seven parts
            // and parses back with ChangeLogXML "".
            if (item.ChangeLogXML != null)
            {
                builder.Append('#');
                builder.Append(item.ChangeLogXML);
            }

            // The note is appended only when it has text, which gives an eighth part at index 7.
            if (!String.IsNullOrEmpty(item.Note))
            {
                builder.Append('#');
                builder.Append(item.Note);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Parses the '#'-separated form by position. Null input, empty input, or fewer than six
        /// parts returns null. Optional parts 6 and 7 fill ChangeLogXML and Note; when absent,
        /// those keep their String.Empty defaults.
        /// </summary>
        public static LicenseData StringToLicenseData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            string[] splitString = data.Split('#');
            if(splitString == null || splitString.Length < 6)
            {
                return null;
            }
            
            LicenseData licenseData = new LicenseData();

            Guid licenseGuid = Guid.Empty;
            // An unreadable ID or product falls back to Guid.Empty or the enum's zero value
            // instead of failing.
            Guid.TryParse(splitString[0], out licenseGuid);
            licenseData.LicenseID = licenseGuid;

            ProductType productType;
            Enum.TryParse<ProductType>(splitString[1], out productType);
            licenseData.Product = productType;

            int maxNumberOfActivations = 0;
            // An unreadable count leaves MaxNumberOfActivations at 0, which makes IsValid return
            // false.
            if(int.TryParse(splitString[2], out maxNumberOfActivations))
            {
                licenseData.MaxNumberOfActivations = maxNumberOfActivations;
            }

            licenseData.EditOrderNumber = splitString[3];

            licenseData.EditUserName = splitString[4];

            licenseData.LicenseXML = splitString[5];

            if (splitString.Length > 6)
            {
                licenseData.ChangeLogXML = splitString[6];
            }

            if (splitString.Length > 7)
            {
                licenseData.Note = splitString[7];
            }

            return licenseData;
        }

        /// <summary>
        /// Serialize a License Change Log
        /// </summary>
        /// <param name="licenseChangeLog"></param>
        /// <returns></returns>
        public static string LicenseChangeLogToString(LicenseChangeLog licenseChangeLog)
        {
            // Writes every log item under a ChangeLog root as indented XML. Each entry becomes one
            // LogItem with seven children, in the order StringToLicenseChangeLog checks them.
            // Items come out grouped by order ID, because GetLogItems concatenates the per-order
            // lists.
            string logStr = String.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(sw, xws))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Attributes.ChangeLog.ToString());

                    foreach (LicenseLogItem logItem in licenseChangeLog.GetLogItems())
                    {
                        writer.WriteStartElement(Attributes.LogItem.ToString());
                        writer.WriteElementString(Attributes.OrderID.ToString(), logItem.OrderID.ToString());
                        // Keeps only day, month and year, using the invariant culture so the
                        // reader's ParseExact with the same pattern matches. The time of day is
                        // lost, and the date reads back as midnight.
                        writer.WriteElementString(Attributes.Date.ToString(), logItem.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                        writer.WriteElementString(Attributes.Feature.ToString(), logItem.Feature.ToString());
                        writer.WriteElementString(Attributes.OldValue.ToString(), logItem.OldValue.ToString());
                        writer.WriteElementString(Attributes.NewValue.ToString(), logItem.NewValue.ToString());
                        writer.WriteElementString(Attributes.Note.ToString(), logItem.Note.ToString());
                        writer.WriteElementString(Attributes.ChangedBy.ToString(), logItem.UserName.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement(); //end log element
                    writer.WriteEndDocument();
                }

                // Read after the XmlWriter's using block ends, because disposing the writer
                // flushes its buffered output into the StringWriter.
                logStr = sw.ToString();
            }
                        
            return logStr;
        }

        /// <summary>
        /// Write a string XML into a Change Log object
        /// </summary>
        /// <param name="licenseChangeLogToString"></param>
        /// <returns></returns>
        public static LicenseChangeLog StringToLicenseChangeLog(string licenseChangeLogToString)
        {
            // Reads a ChangeLog XML string into a LicenseChangeLog. Null or empty input, an empty
            // root element, or a root with another name all return an empty log.
            LicenseChangeLog logFile = new LicenseChangeLog();
            if (String.IsNullOrEmpty(licenseChangeLogToString))
            {
                return logFile;
            }
            
            using (XmlReader reader = XmlReader.Create( new StringReader(licenseChangeLogToString)))
            {
                // Read followed by MoveToContent skips the XML declaration and any whitespace,
                // leaving the reader on the root element.
                reader.Read();
                reader.MoveToContent();

                if (!reader.IsEmptyElement)
                {
                    if (reader.Name == Attributes.ChangeLog.ToString())
                    {
                        reader.ReadStartElement(Attributes.ChangeLog.ToString());
                        reader.MoveToContent();

                        // Each LogItem is read as a series of optional children in a fixed order:
                        // OrderID, Date, Feature, OldValue, NewValue, Note, ChangedBy. A child is
                        // consumed only if it is the current element. MoveToContent after each
                        // child skips the indentation whitespace, so reader.Name names the next
                        // element.
                        while (reader.IsStartElement(Attributes.LogItem.ToString()))
                        {
                            reader.ReadStartElement(Attributes.LogItem.ToString());
                            reader.MoveToContent();

                            string logFileOrderID = String.Empty;
                            if (reader.Name == Attributes.OrderID.ToString())
                            {
                                logFileOrderID = reader.ReadElementString(Attributes.OrderID.ToString());
                                // An OrderID element with empty text becomes "NaN", while a
                                // missing element leaves String.Empty. Either value is the key
                                // under which AddItemToLog groups the item.
                                if (String.IsNullOrEmpty(logFileOrderID))
                                {
                                    logFileOrderID = "NaN";
                                }
                                reader.MoveToContent();
                            }

                            // The constructor sets Date to DateTime.Now and the text fields to
                            // empty strings, so any child absent from the XML keeps those values.
                            LicenseLogItem logFileItem = new LicenseLogItem(logFileOrderID);

                            if (reader.Name == Attributes.Date.ToString())
                            {
                                string dateString = reader.ReadElementString(Attributes.Date.ToString());                                
                                if (String.IsNullOrEmpty(dateString))
                                {
                                    dateString = "NaN";
                                }
                                reader.MoveToContent();

                                // Must use the same "dd/MM/yyyy" pattern that
                                // LicenseChangeLogToString writes.
                                logFileItem.Date = DateTime.ParseExact(dateString, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            }

                            if (reader.Name == Attributes.Feature.ToString())
                            {
                                string featureString = reader.ReadElementString(Attributes.Feature.ToString());
                                // Empty Feature, OldValue, NewValue and ChangedBy texts are
                                // replaced with "NaN". Note is the one field kept exactly as read,
                                // so an empty note stays empty.
                                if (String.IsNullOrEmpty(featureString))
                                {
                                    featureString = "NaN";
                                }
                                reader.MoveToContent();

                                logFileItem.Feature = featureString;
                            }

                            if (reader.Name == Attributes.OldValue.ToString())
                            {
                                string oldValueString = reader.ReadElementString(Attributes.OldValue.ToString());
                                if (String.IsNullOrEmpty(oldValueString))
                                {
                                    oldValueString = "NaN";
                                }
                                reader.MoveToContent();

                                logFileItem.OldValue = oldValueString;
                            }

                            if (reader.Name == Attributes.NewValue.ToString())
                            {
                                string newValueString = reader.ReadElementString(Attributes.NewValue.ToString());
                                if (String.IsNullOrEmpty(newValueString))
                                {
                                    newValueString = "NaN";
                                }
                                reader.MoveToContent();

                                logFileItem.NewValue = newValueString;
                            }

                            if (reader.Name == Attributes.Note.ToString())
                            {
                                string note = reader.ReadElementString(Attributes.Note.ToString());                                
                                logFileItem.Note = note;
                                reader.MoveToContent();
                            }

                            if (reader.Name == Attributes.ChangedBy.ToString())
                            {
                                string userName = reader.ReadElementString(Attributes.ChangedBy.ToString());
                                if (String.IsNullOrEmpty(userName))
                                {
                                    userName = "NaN";
                                }
                                reader.MoveToContent();

                                logFileItem.UserName = userName;
                            }

                            // Items are grouped by OrderID on insertion, so the output order can
                            // differ from the XML. For example, XML items A1, B1, A2 come back
                            // from GetLogItems as A1, A2, B1.
                            logFile.AddItemToLog(logFileItem);
                            // move to end <LogItem>
                            reader.ReadEndElement();
                            // ReadEndElement has consumed the closing LogItem tag. MoveToContent
                            // then lands on the next LogItem, or on the closing ChangeLog tag,
                            // which ends the loop.
                            reader.MoveToContent();
                        }
                        reader.ReadEndElement(); //end log element
                    }
                    
                }                
            }

            return logFile;
        }

        public static string LicenseNotesToString(List<LicenseNoteItem> notes)
        {
            // Writes the notes as indented XML under a Notes root. Each NoteItem holds Date, Note
            // and ChangedBy in the order StringToLicenseNotes reads them, and dates keep only day,
            // month and year.
            string logStr = String.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(sw, xws))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Attributes.Notes.ToString());

                    foreach (LicenseNoteItem note in notes)
                    {
                        writer.WriteStartElement(Attributes.NoteItem.ToString());                        
                        writer.WriteElementString(Attributes.Date.ToString(), note.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                        writer.WriteElementString(Attributes.Note.ToString(), note.Note);                        
                        writer.WriteElementString(Attributes.ChangedBy.ToString(), note.UserName.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement(); //end notes element
                    writer.WriteEndDocument();
                }

                logStr = sw.ToString();
            }

            return logStr;
        }

        /// <summary>
        /// Reads the Notes XML written by LicenseNotesToString into a new list. Null or empty
        /// input, an empty root, or a root with another name gives an empty list.
        /// </summary>
        public static List<LicenseNoteItem> StringToLicenseNotes(string notesStr)
        {
            List<LicenseNoteItem> notes = new List<LicenseNoteItem>();

            if (String.IsNullOrEmpty(notesStr))
            {
                return notes;
            }

            using (XmlReader reader = XmlReader.Create(new StringReader(notesStr)))
            {
                reader.Read();
                reader.MoveToContent();                

                if (!reader.IsEmptyElement)
                {
                    if (reader.Name == Attributes.Notes.ToString())
                    {
                        reader.ReadStartElement(Attributes.Notes.ToString());
                        reader.MoveToContent();

                        while (reader.IsStartElement(Attributes.NoteItem.ToString()))
                        {
                            reader.ReadStartElement(Attributes.NoteItem.ToString());
                            reader.MoveToContent();

                            // LicenseNoteItem has no constructor defaults. A missing child
                            // therefore leaves Note or UserName null and Date at
                            // default(DateTime).
                            LicenseNoteItem note = new LicenseNoteItem();

                            if (reader.Name == Attributes.Date.ToString())
                            {
                                string dateString = reader.ReadElementString(Attributes.Date.ToString());
                                if (String.IsNullOrEmpty(dateString))
                                {
                                    dateString = "NaN";
                                }
                                reader.MoveToContent();

                                note.Date = DateTime.ParseExact(dateString, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            }

                            if (reader.Name == Attributes.Note.ToString())
                            {
                                string noteStr = reader.ReadElementString(Attributes.Note.ToString());
                                // Unlike the change log's Note, an empty note text here becomes
                                // "NaN".
                                if (String.IsNullOrEmpty(noteStr))
                                {
                                    noteStr = "NaN";
                                }
                                reader.MoveToContent();

                                note.Note = noteStr;
                            }
                                                      
                            if (reader.Name == Attributes.ChangedBy.ToString())
                            {
                                string userName = reader.ReadElementString(Attributes.ChangedBy.ToString());
                                if (String.IsNullOrEmpty(userName))
                                {
                                    userName = "NaN";
                                }
                                reader.MoveToContent();

                                note.UserName = userName;
                            }

                            // Notes keep document order, because they go straight into a list
                            // rather than being grouped.
                            notes.Add(note);

                            // move to end <NoteItem>
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }
                        reader.ReadEndElement(); //end notes element
                    }

                }
            }

            return notes;
        }
    }

    /// <summary>
    /// Carries a stored license, its edit metadata, change log and note through the '#'-separated
    /// form. EditOrderNumber, EditUserName, ChangeLogXML and Note default to String.Empty, while
    /// LicenseXML starts as null.
    /// </summary>
    public class LicenseData
    {
        public Guid LicenseID { get; set; }

        public ProductType Product { get; set; }

        [Description("Number of activations")]
        public int MaxNumberOfActivations { get; set; }

        public string LicenseXML { get; set; }

        /// <summary>
        /// Valid only with at least one allowed activation and non-empty license XML. For example,
        /// 0 activations or a null LicenseXML both return false.
        /// </summary>
        public bool IsValid()
        {
            return MaxNumberOfActivations > 0 && !String.IsNullOrEmpty(LicenseXML);
        }
        
        public string EditOrderNumber { get; set; } = String.Empty;

        public string EditUserName { get; set; } = String.Empty;

        public string ChangeLogXML { get; set; } = String.Empty;

        public string Note { get; set; } = String.Empty;
    }

    /// <summary>
    /// Keeps log items grouped by OrderID in a dictionary, with one list per order created on first
    /// use.
    /// </summary>
    public class LicenseChangeLog
    {
        private Dictionary<string, List<LicenseLogItem>> _licenseChangeLogMap { get; set; }
        

        public LicenseChangeLog()
        {
            _licenseChangeLogMap = new Dictionary<string, List<LicenseLogItem>>();
        }

        public bool IsEmpty()
        {
            return _licenseChangeLogMap.Count == 0;
        }
        
        /// <summary>
        /// Builds a deferred Concat chain over the per-order lists, in the dictionary's enumeration
        /// order. The chain holds the lists themselves, so items added later to an existing order
        /// appear when the result is enumerated, but new orders do not.
        /// </summary>
        public IEnumerable<LicenseLogItem> GetLogItems()
        {
            IEnumerable<LicenseLogItem> itemLogList = new List<LicenseLogItem>();

            foreach (var items in _licenseChangeLogMap.Values)
            {
                itemLogList = itemLogList.Concat(items);
            }
            return itemLogList;
        }

        /// <summary>
        /// Appends to the existing list for the order ID, or starts a new list. Dictionary rejects
        /// a null OrderID with ArgumentNullException.
        /// </summary>
        public void AddItemToLog(LicenseLogItem logItem)
        {
            if (_licenseChangeLogMap.ContainsKey(logItem.OrderID))
            {
                _licenseChangeLogMap[logItem.OrderID].Add(logItem);
                return;
            }
            _licenseChangeLogMap[logItem.OrderID] = new List<LicenseLogItem>() { logItem };
        }
    }

    /// <summary>
    /// One change record. The constructor stamps Date with the local current time and sets every
    /// text field to an empty string.
    /// </summary>
    public class LicenseLogItem
    {
        public LicenseLogItem(String orderID)
        {
            OrderID = orderID;
            Date = DateTime.Now;

            Feature = String.Empty;
            OldValue = String.Empty;
            NewValue = String.Empty;
            UserName = String.Empty;
            Note = String.Empty;
        }

        public String OrderID { get; set; }
        public DateTime Date { get; set; }
        public String Feature { get; set; }
        public String OldValue { get; set; }
        public String NewValue { get; set; }
        public String UserName { get; set; }
        public String Note { get; set; }        
    }

    public class LicenseNoteItem
    {        
        public string Note { get; set; }
        
        public DateTime Date { get; set; }
        public string UserName { get; set; }        
    }

    public class LicenseSummary
    {
        /// <summary>
        /// Starts the component and user counts at -1; these survive when a summary string lacks
        /// its last four fields. LicenseType starts at NotDefined, which survives an unreadable
        /// type field.
        /// </summary>
        public LicenseSummary()
        {
            DateTime date = DateTime.MinValue;
            this.CreationDate = date.ToUniversalTime();
            this.LicenseType = FENROBEXLicenseType.NotDefined;

            this.NumberOfDorratorComponents = -1;
            this.NumberOfNoneDorratorComponents = -1;
            this.ConcurrentUsers = -1;

            this.Identifier = String.Empty;
        }

        public Guid LicenseID { get; set; }

        public ProductType Product { get; set; }

        public string CustomerID { get; set; }

        public string CustomerName { get; set; }

        public string CustomerCompany { get; set; }

        public string CustomerCountry { get; set; }

        /// <summary>
        /// CustomerAddress is not part of the '#'-separated form, so it is lost when a summary goes
        /// through LicenseSummaryToString and the parser.
        /// </summary>
        public string CustomerAddress { get; set; }

        public string Creator { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime LastModified { get; set; }

        public int MaxNumberOfActivations { get; set; }

        public int NumberOfActivations { get; set; }

        public FENROBEXLicenseType LicenseType { get; set; }

        public string OrderID { get; set; }

        public UInt32 WebsiteOrderID { get; set; }

        public bool IsMaintenanceValid { get; set; }

        public UInt32 MainenanceInDays { get; set; }

        public int PeriodicInDays { get; set; }

        public DateTime FirstActivationTime { get; set; }

        // Number of own-brand HW components
        public int NumberOfDorratorComponents { get; set; }

        // Number of HW of other types
        public int NumberOfNoneDorratorComponents { get; set; }

        // Maximum concurrent users
        public int ConcurrentUsers { get; set; }

        public string Identifier { get; set; }
    }
}
