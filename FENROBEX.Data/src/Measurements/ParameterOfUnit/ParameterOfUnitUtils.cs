/*
 * Converts collections of ParameterOfUnit to XML and back. Writing produces a Parameters root with
 * one Item per parameter; each Item holds fixed child elements in WriteParameterOfUnit's order,
 * with an optional details fragment last. The private reader consumes those children by position
 * in the same order, so writer and reader must change together. The public readers walk the Item
 * elements, build each parameter through the private reader and drop items whose enum values fail
 * to parse, returning what remains.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.ParameterOfUnit
{
    public static class ParameterOfUnitUtils
    {
        /// <summary>
        /// Member names serve as XML element names through ToString, so renaming a member changes
        /// the format and breaks reading of existing XML. Details is matched only when reading; the
        /// writer copies the details fragment with whatever root it has.
        /// </summary>
        enum ParameterXMLAttributes
        {
            Parameters,
            Item,
            ParamName,
            Quantity,
            Interval,
            SupportChannelTypeEnum,
            SupportInstant,
            FetchDataMethodFlag,
            SupportFetchingMethodFlag,
            FetchingPeriod,
            FetchingHistoricalPeriod,
            Resolution2,
            Resolution3,
            Details,
        }

        #region Write ParameterOfUnit
        /// <summary>
        /// Generates XML string from the collection of ParameterOfUnit
        /// </summary>
        public static string WriteParammeterOfUnits(IEnumerable<ParameterOfUnit> parameters)
        {
            Encoding enc;
            // The text is taken from this stream only after the using block disposes the writer,
            // which flushes pending output. ToArray still works even though disposal also closes
            // the MemoryStream.
            MemoryStream mstream = new MemoryStream();

            // A UTF8Encoding built this way emits no byte order mark. No XML declaration is
            // written either, because WriteStartDocument is never called.
            enc = new UTF8Encoding();
            using (XmlTextWriter writer = new XmlTextWriter(mstream, enc))
            {
                writer.WriteStartElement(ParameterXMLAttributes.Parameters.ToString());

                foreach (ParameterOfUnit param in parameters)
                {
                    writer.WriteStartElement(ParameterXMLAttributes.Item.ToString());
                    WriteParameterOfUnit(param, writer);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            //convert memory stream to string and return
            return new StreamReader(new MemoryStream(mstream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes XML of the collection of ParameterOfUnit to the given stream
        /// </summary>
        public static void WriteParammeterOfUnits(IEnumerable<ParameterOfUnit> parameters, Stream sm)
        {
            Encoding enc;
            
            enc = new UTF8Encoding();
            // Disposing the XmlTextWriter also closes sm, so the caller cannot use that stream
            // after this returns.
            using (XmlTextWriter writer = new XmlTextWriter(sm, enc))
            {
                writer.WriteStartElement(ParameterXMLAttributes.Parameters.ToString());

                foreach (ParameterOfUnit param in parameters)
                {
                    writer.WriteStartElement(ParameterXMLAttributes.Item.ToString());
                    WriteParameterOfUnit(param, writer);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }


        /// <summary>
        /// Writes the Parameter of Unit XML node for the given ParameterOfUnit instance
        /// </summary>
        private static void WriteParameterOfUnit(ParameterOfUnit param, XmlWriter writer)
        {
            // The reader depends on this order of children. Quantity is written as its
            // CompositeQuantityEnum name, or as a number if the byte has no named value;
            // Enum.TryParse accepts both forms on reading.
            writer.WriteElementString(ParameterXMLAttributes.ParamName.ToString(), param.ParameterName);
            writer.WriteElementString(ParameterXMLAttributes.Quantity.ToString(), ((CompositeQuantityEnum)param.Quantity).ToString());
            writer.WriteElementString(ParameterXMLAttributes.Interval.ToString(), param.SyncInterval);
            writer.WriteElementString(ParameterXMLAttributes.SupportChannelTypeEnum.ToString(), param.SupportChannelType.ToString());
            writer.WriteElementString(ParameterXMLAttributes.SupportInstant.ToString(), param.SupportInstant.ToString());
            writer.WriteElementString(ParameterXMLAttributes.FetchDataMethodFlag.ToString(), param.FetchingMethod.ToString());
            writer.WriteElementString(ParameterXMLAttributes.SupportFetchingMethodFlag.ToString(), param.SupportFetching.ToString());
            // The invariant culture writes 2.5 as 2.5, not 2,5 under decimal-comma locales, which
            // matches float.Parse in the reader.
            writer.WriteElementString(ParameterXMLAttributes.FetchingPeriod.ToString(), param.FetchPeriod.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString(ParameterXMLAttributes.FetchingHistoricalPeriod.ToString(), param.FetchHistoricalPeriod.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString(ParameterXMLAttributes.Resolution2.ToString(), param.IsResolution2.ToString());
            writer.WriteElementString(ParameterXMLAttributes.Resolution3.ToString(), param.IsResolution3.ToString());
            
            // The details text must be well-formed XML with a single root. It is parsed and copied
            // node by node, and malformed text throws and aborts the whole write. The reader keeps
            // it only if that root is named Details.
            if (!string.IsNullOrEmpty(param.ParamDetails))
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(param.ParamDetails)))
                {
                    writer.WriteNode(reader, true);
                }
            }

        }

        #endregion


        #region Read ParameterOfUnit
        /// <summary>
        /// Parses Parameter of Unit XML and returns collection of ParameterOfUnit
        /// </summary>
        public static List<ParameterOfUnit> ReadParameterOfUnits(string parameterXML)
        {

            //create empty return list
            List<ParameterOfUnit> parameters = new List<ParameterOfUnit> { };

            // Only the first pass over the root checks for an empty element. A self-closing
            // Parameters root gives an empty list here, as it does in the stream overload below.
            using (XmlReader reader = XmlReader.Create(new StringReader(parameterXML)))
            {
                //read past xml starter elt 
                reader.Read();

                //read past xml starter elt
                reader.MoveToContent();
                
                //read items
                //<XmlSource> will not have any parameters at first
                if (!reader.IsEmptyElement)
                {
                    // Throws XmlException if the root is not named Parameters. The call is outside
                    // the try, so the exception is not caught.
                    reader.ReadStartElement(ParameterXMLAttributes.Parameters.ToString());

                    reader.MoveToContent();
                    // Loops while the current node is named Item. After a successful item,
                    // ReadEndElement plus MoveToContent leave the reader on the next Item or on
                    // the Parameters end tag.
                    while (reader.Name == ParameterXMLAttributes.Item.ToString())
                    {
                        // The enum checks in the private reader throw only after all of the item's
                        // fields are consumed. Such an item is left out of the result without any
                        // signal to the caller.
                        try
                        {
                            reader.MoveToContent();
                            reader.ReadStartElement(ParameterXMLAttributes.Item.ToString());

                            reader.MoveToContent();
                            ParameterOfUnit param = ReadParameterOfUnits(reader);

                            reader.ReadEndElement();
                            reader.MoveToContent();
                            parameters.Add(param); 
                        }
                        catch
                        {
                            // An item that failed after all its fields were read leaves the reader on its end tag.
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == ParameterXMLAttributes.Item.ToString())
                            {
                                reader.ReadEndElement();
                                reader.MoveToContent();
                            }
                        } //just proceed to the next parameter

                        
                    };
                    // Consumes the Parameters end tag, which is only reached when the root has
                    // content.
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }


            }


            return parameters;
        }


        /// <summary>
        /// Reads Parameter of unit's from the given stream
        /// </summary>
        public static List<ParameterOfUnit> ReadParameterOfUnits(Stream parameterStream)
        {

            //create empty return list
            List<ParameterOfUnit> parameters = new List<ParameterOfUnit> { };

            // The default reader settings leave CloseInput false, so the caller keeps ownership of
            // parameterStream.
            using (XmlReader reader = XmlReader.Create(parameterStream))
            {
                //read past xml starter elt 
                reader.Read();

                //read past xml starter elt
                reader.MoveToContent();

                //read items
                //<XmlSource> will not have any parameters at first
                bool emptyRoot = reader.IsEmptyElement;
                // ReadStartElement also accepts an empty root and consumes it whole, so no guard
                // is needed first. emptyRoot is captured beforehand because the reader no longer
                // shows that afterwards.
                reader.ReadStartElement(ParameterXMLAttributes.Parameters.ToString());

                reader.MoveToContent();
                while (reader.Name == ParameterXMLAttributes.Item.ToString())
                {
                    try
                    {
                        reader.MoveToContent();
                        reader.ReadStartElement(ParameterXMLAttributes.Item.ToString());

                        reader.MoveToContent();
                        ParameterOfUnit param = ReadParameterOfUnits(reader);

                        reader.ReadEndElement();
                        reader.MoveToContent();

                        parameters.Add(param);
                    }
                    catch
                    {
                        // An item that failed after all its fields were read leaves the reader on its end tag.
                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == ParameterXMLAttributes.Item.ToString())
                        {
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }
                    } //just proceed to the next parameter


                };
                reader.MoveToContent();
                // An empty root has no end tag, so ReadEndElement is skipped.
                if (!emptyRoot)
                    reader.ReadEndElement();
                reader.MoveToContent();
            }


            return parameters;
        }

        /// <summary>
        /// Reads parameter of units' from the XML stream
        /// After reading return the parameter
        /// </summary>
        private static ParameterOfUnit ReadParameterOfUnits(XmlReader reader)
        {
            // Each ReadElementString consumes one element and returns its text without checking
            // the name. A missing or reordered element therefore shifts every later value. An
            // empty element yields an empty string.
            string paramName = reader.ReadElementString();
            string quantityStr = reader.ReadElementString();
            string interval = reader.ReadElementString();
            string chType = reader.ReadElementString();
            string instantSupported = reader.ReadElementString();
            string fmethod = reader.ReadElementString();
            string fsupport = reader.ReadElementString();
            // A non-numeric period throws FormatException here, before the enum checks run.
            float fperiod = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

            reader.MoveToContent();
            float fHistPeriod = 0;
            // FetchingHistoricalPeriod is optional; XML without it leaves the period at 0.
            if (reader.Name.Equals(ParameterXMLAttributes.FetchingHistoricalPeriod.ToString()))
            {
                fHistPeriod = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            }


            bool res2 = bool.Parse(reader.ReadElementString());
            bool res3 = bool.Parse(reader.ReadElementString());

            string details = string.Empty;
            reader.MoveToContent();
            // Details is optional and kept as outer XML, root included, so writing it back
            // reproduces the same element.
            if (reader.Name == ParameterXMLAttributes.Details.ToString())
            {
                //this reads the whole outer xml node with all elemenst including the outer xml node
                details = reader.ReadOuterXml();
            }

            CompositeQuantityEnum readquantity;
            // The result of this parse is ignored. An unparseable quantity leaves readquantity at
            // its default, and the item is still kept, whereas the four enums below throw and the
            // item is dropped.
            Enum.TryParse<CompositeQuantityEnum>(quantityStr, out readquantity);
            SupportChannelTypeEnum chTypeEnumV;
            if (!Enum.TryParse<SupportChannelTypeEnum>(chType, out chTypeEnumV))
                throw new Exception("Unable to parse SupportChannelTypeEnum");
            SupportInstantParameterEnum instantSupportedEnum;
            if (!Enum.TryParse<SupportInstantParameterEnum>(instantSupported, out instantSupportedEnum))
                throw new Exception("Unable to parse SupportInstantParameterEnum");
            FetchingMethodEnum fmethodEnum;
            if (!Enum.TryParse<FetchingMethodEnum>(fmethod, out fmethodEnum))
                throw new Exception("Unable to parse fetch data method flag");
            SupportFetchingMethodEnum fmethodSupportEnum;
            if (!Enum.TryParse<SupportFetchingMethodEnum>(fsupport, out fmethodSupportEnum))
                throw new Exception("Unable to parse support fetch data method flag");

            // Using the full constructor keeps the historical period. ParamType falls back to
            // REAL4 and STDParam stays null.
            return new ParameterOfUnit(
                paramName,
                (byte)readquantity,
                interval,
                instantSupportedEnum,
                fmethodEnum,
                fmethodSupportEnum,
                fperiod,
                fHistPeriod,
                res2,
                res3,
                chTypeEnumV,
                details);
        }

        #endregion
    }

}
