/*
 * Reads the measurement-parameter parts of PQZip XML: visibility condition trees, parameter IDs
 * given by name or by numeric code through a ProtocolMapping, per-parameter value lists with
 * availabilities, timestamp lists, push-event enums and single scalar elements. Every method takes
 * a forward-only XmlReader positioned on a specific element and consumes elements in a fixed
 * document order, so callers must chain the calls in that same order. Most methods finish with
 * MoveToContent, which leaves the reader on the next element or end tag for the caller's loop. Bad
 * input mostly throws InvalidXmlFormatException; condition reading instead records the message in
 * a shared errorMsg string.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace FENROBEX.PQZxml
{
    /// <summary>
    /// A C# class that can read 2.18 PQZip XML documents.
    /// </summary>
    public static partial class PQZxmlReader
    {




        #region Conditions


        /// <summary>
        /// read visibility condition
        /// </summary>
        /// <param name="reader">the reader, must be at the start tag of a ViaibilityCondition</param>
        private static VisibilityClosure ReadVisibilityCondition(XmlReader reader)
        {
            VisibilityClosure visibilityClosure = new VisibilityClosure(); 
            string errorMsg = String.Empty;
            // When the reader is not on a Closure element, an empty VisibilityClosure is returned
            // and the reader does not move. Any message that ReadClosure collects in errorMsg
            // stays inside this method.
            if (reader.Name == PQZXMLAttributes.Closure.ToString())
            {
                ReadClosure(reader, visibilityClosure, ref errorMsg);
            }
            return visibilityClosure;
        }


        private static void ReadClosure(XmlReader reader ,VisibilityClosure parent, ref string errorMsg)
        {

            // Consumes the Closure start tag. MoveToContent then skips whitespace and comments, so
            // the loop sees either the first child element or the closing tag.
            reader.ReadStartElement();
            reader.MoveToContent();

            // This loops until the closing tag of this Closure. An element other than Operator,
            // Closure or Condition is skipped.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Operator is stored as raw text. A second Operator element in the same Closure
                // overwrites the first.
                if(reader.Name == PQZXMLAttributes.Operator.ToString())
                {
                    parent.Operator = reader.ReadElementString();
                    reader.MoveToContent();
                }
                else if(reader.Name == PQZXMLAttributes.Closure.ToString())
                {
                    VisibilityClosure c = new VisibilityClosure();
                    // The recursive call consumes the nested Closure's end tag before the nested
                    // closure is appended. errorMsg is shared across the whole recursion and is
                    // never reset here. After any Condition fails, no later Closure or Condition
                    // anywhere in the tree is appended, although each one is still read so that
                    // the reader stays in step.
                    ReadClosure(reader, c ,ref errorMsg);
                    if (String.IsNullOrEmpty(errorMsg))
                    {
                        parent.AppendElement(c);
                    }
                }
                else if(reader.Name == PQZXMLAttributes.Condition.ToString())
                {
                    // ReadCondition consumes the whole Condition element even when it sets
                    // errorMsg, so the loop stays aligned with the document.
                    ParameterCondition paramCondition = ReadCondition(reader, ref errorMsg);
                    if (String.IsNullOrEmpty(errorMsg))
                    {
                        parent.AppendElement(paramCondition);
                    }
                }               
                else
                {
                    // Skip moves past the whole unknown element, together with its children.
                    reader.Skip();
                    reader.MoveToContent();
                }
            }

            // Consumes this Closure's end tag. The reader is left on the next sibling content of
            // the parent, which the caller's loop expects.
            reader.ReadEndElement();
            reader.MoveToContent();
        }






        private static ParameterCondition ReadCondition(XmlReader reader, ref string errorMsg)
        {
            // Children are expected in this order: the name and type elements read by
            // ReadConfigurationNameAndType, then an optional Value element.
            reader.ReadStartElement();
            reader.MoveToContent();
            string value;
            ParameterCondition paramCondition = new ParameterCondition();

            ConfigurationParameterBase conifgParam = null;
            try
            {
                // A failure to read the name and type is recorded in errorMsg instead of thrown.
                // conifgParam then stays null, and no value is assigned to the condition.
                conifgParam = ReadConfigurationNameAndType(reader, null);
                paramCondition.Parameter = conifgParam;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }

            reader.MoveToContent();
            // The Value text is converted through the parameter's ParameterType. When the
            // parameter could not be read, the text is still consumed but is dropped, and Value
            // stays unset.
            if(reader.Name == PQZXMLAttributes.Value.ToString())
            {
                value = reader.ReadElementString(PQZXMLAttributes.Value.ToString());
                if (conifgParam != null)
                {
                    paramCondition.Value = ConfigurationParametersUtils.GetConfigurationValue(conifgParam.ParameterType, value);
                }
                reader.MoveToContent();
            }

            else if (conifgParam != null)
            {
                // With no Value element, the condition holds a NoValue typed like the parameter.
                paramCondition.Value = new NoValue(conifgParam.ParameterType);
            }

            // Consumes the Condition end tag so that ReadClosure continues with the next sibling.
            reader.ReadEndElement();
            reader.MoveToContent();

            return paramCondition;
        }

        #endregion


        /// <summary>
        /// Read list of measurement parameterID to be replaced inside commandDataValue's Data property
        /// </summary>
        public static List<MeasurementParameterBase> ReadListOfMeasurementParameterID(XmlReader dataReader, ProtocolMapping protocolMapping)
        {

            // Expects NumOfParameters followed by Item elements. The count is only checked to be
            // an integer. The loop runs on the Item start tags that are present, and the splitting
            // can add several parameters per item, so the count does not bound the result.
            List<MeasurementParameterBase>  measurementParameters = new List<MeasurementParameterBase>();
            string numOfItemsStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(numOfItemsStr))
            {
                throw new InvalidXmlFormatException("NumOfParameters element is missing");
            }
            int numOfItems = 0;
            if (!int.TryParse(numOfItemsStr, out numOfItems))
            {
                throw new InvalidXmlFormatException("Con't convert to int type :" + numOfItemsStr);
            }

            // Each Item takes one of three forms: a comma-separated Names list, a comma-separated
            // Codes list, or a single parameter ID read by ReadMeasurementParameterID.
            while(dataReader.IsStartElement(PQZXMLAttributes.Item.ToString()))
            {

                dataReader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                dataReader.MoveToContent();
                if (dataReader.Name == PQZXMLAttributes.Names.ToString())
                {
                    string names = dataReader.ReadElementString(PQZXMLAttributes.Names.ToString());
                    if (string.IsNullOrEmpty(names))
                    {
                        throw new InvalidXmlFormatException("There are no parameter names in the 'Names' element ");
                    }

                    // For example, Names 'A,B' appends the factory's split result for A and then
                    // the one for B, in that order. One name can add several parameters.
                    string[] nameStr = names.Split(new Char[] { ',' });

                    foreach(var name in nameStr)
                    {
                        try
                        {
                            List<MeasurementParameterBase> l = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(name);
                            measurementParameters.AddRange(l);
                        }
                        catch
                        {

                        }
                    }
                }
                else if (dataReader.Name == PQZXMLAttributes.Codes.ToString())
                {
                    string codes = dataReader.ReadElementString(PQZXMLAttributes.Codes.ToString());
                    // Codes may be decimal or hexadecimal. '0x10,16' names the same code twice, so
                    // that parameter's split results are added twice; duplicates are kept.
                    string[] codesArr = codes.Split(new Char[] { ',' });

                    foreach (var code in codesArr)
                    {
                        // A code that does not parse as a uint throws out of this method.
                        string name = ConvertParameterCodeToParameterName(protocolMapping, code);
                        List<MeasurementParameterBase> l = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(name);
                        measurementParameters.AddRange(l);
                    }
                }

                else
                {
                    long? kkk; float? ttt;
                   // The nominal and timestamp read in this form are discarded. Only the generated
                   // parameters are kept.
                   List<MeasurementParameterBase> l = ReadMeasurementParameterID(dataReader, protocolMapping,out ttt, out kkk);
                    measurementParameters.AddRange(l);
                }

                // Consumes the Item end tag. The next iteration then checks for another Item start
                // tag.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();


            }
            return measurementParameters;
        }





        public static List<MeasurementParameterBase> ReadMeasurementParameterID(XmlReader dataReader, ProtocolMapping protocolMapping,out float? nominal, out long? timeStamp)
        {
            string paramName;
            bool isCustom;
            FENROBEXType custConfigType = FENROBEXType.REAL4;
            MeasurmentsParameterDetails details;
            // RaadParameter consumes the Name or Code, Type, Nominal, Timestamp and Details
            // elements, and reports through its out arguments which of them were present.
            RaadParameter(dataReader, protocolMapping,out nominal , out timeStamp, out paramName, out isCustom, out custConfigType, out details);


            List<MeasurementParameterBase> mParameter;



            // A Type element marks a custom parameter, which is built as exactly one parameter of
            // that type. Otherwise the name goes through the factory's split, which can return
            // several parameters.
            if (isCustom)
            {
                mParameter = new List<MeasurementParameterBase>();
                var rr = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramName, custConfigType, null,true,"");
                mParameter.Add(rr);
            }
            else
            {
                mParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(paramName);
            }


            // The same details instance is shared by every parameter produced from this ID.
            // Nominal and timeStamp are only passed back through the out arguments and are not set
            // on the parameters.
            if (details != null)
            {
                foreach(var param in mParameter)
                {
                    param.Details = details;
                }
            }

            return mParameter;
        }




        public static MeasurementParameterBase ReadMeasurementParameterIDWithoutSplit(XmlReader dataReader, ProtocolMapping protocolMapping )
        {

            string paramName;
            bool isCustom;
            FENROBEXType custConfigType = FENROBEXType.REAL4;
            MeasurmentsParameterDetails details;

            float? nominal;
            long? timeStamp;

            RaadParameter(dataReader, protocolMapping, out nominal, out timeStamp, out paramName, out isCustom, out custConfigType, out details ); 


            MeasurementParameterBase mParameter;
            // Always produces exactly one parameter. A custom parameter gets its declared type; a
            // standard one is created with FENROBEXType.UNKNOWN.
            if (isCustom)
            {
                mParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramName, custConfigType, null, true, "");
            }
            else
            {
                mParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramName, FENROBEXType.UNKNOWN, null, true, "");
            }


            if (details != null)
            {
                mParameter.Details = details;
            }

            // Unlike ReadMeasurementParameterID, this method copies Nominal and Timestamp onto the
            // parameter when they are present.
            if (nominal != null)
            {
                mParameter.Nominal = nominal;
            }

            if (timeStamp != null)
            {
                mParameter.TimeStamp = timeStamp;
            }

            return mParameter;
        }

        /// <summary>
        /// Reads a measurement parameter ID in the order WriteMeasurementParameterID writes it: Name,
        /// or Code through the protocol mapping; Type, only for a custom parameter; then the optional
        /// Nominal, Timestamp and Details elements.
        /// </summary>
        private static void RaadParameter(XmlReader dataReader, ProtocolMapping protocolMapping, out float? nominal, out long? timeStamp,
            out string paramName, out bool isCustom, out FENROBEXType custConfigType, out MeasurmentsParameterDetails details)
        {
            // The out values start as absent, so each optional element below overwrites only its
            // own value.
            nominal = null;
            timeStamp = null;
            isCustom = false;
            custConfigType = FENROBEXType.REAL4;
            details = null;

            // Code is tried first. Otherwise a Name element is required, and ReadElementString
            // throws XmlException when the current element has a different name.
            if (dataReader.Name == PQZXMLAttributes.Code.ToString())
            {
                string code = dataReader.ReadElementString(PQZXMLAttributes.Code.ToString());
                paramName = ConvertParameterCodeToParameterName(protocolMapping, code);
            }
            else
            {
                paramName = dataReader.ReadElementString(PQZXMLAttributes.Name.ToString());
            }
            dataReader.MoveToContent();
            // An empty Name is rejected here, and so is a code whose mapping yields a null or
            // empty name.
            if (string.IsNullOrEmpty(paramName))
            {
                throw new InvalidXmlFormatException("Missing element 'Name' or 'Code' in the parameter");
            }

            // The optional elements are checked in the fixed order Type, Nominal, Timestamp,
            // Details. An element that appears out of this order is not read here and is left for
            // the caller.
            if (dataReader.Name == PQZXMLAttributes.Type.ToString())
            {
                string typeStr = dataReader.ReadElementString(PQZXMLAttributes.Type.ToString());
                dataReader.MoveToContent();
                // Enum.TryParse here is case-sensitive. It also accepts numeric strings, so '3'
                // parses even when no FENROBEXType member has that value.
                if (!Enum.TryParse(typeStr, out custConfigType))
                {
                    throw new InvalidXmlFormatException("cant convert " + typeStr + " to FENROBEXType");
                }
                isCustom = true;
            }

            if (dataReader.Name == PQZXMLAttributes.Nominal.ToString())
            {
                string nominalStr = dataReader.ReadElementString(PQZXMLAttributes.Nominal.ToString());
                dataReader.MoveToContent();
                float nominalValue;
                // float.TryParse without a culture argument uses the current culture's number
                // format. ReadFloat, by contrast, uses the invariant culture.
                if (!float.TryParse(nominalStr, out nominalValue))
                {
                    throw new InvalidXmlFormatException("The Nominal '" + nominalStr + "' not a float type");
                }
                nominal = nominalValue;
            }

            if (dataReader.Name == PQZXMLAttributes.Timestamp.ToString())
            {
                string timeStampStr = dataReader.ReadElementString(PQZXMLAttributes.Timestamp.ToString());
                dataReader.MoveToContent();
                long timeStampValue;
                // Timestamp must be an integer that fits in a long; '1.5' or an empty element is
                // rejected.
                if (!long.TryParse(timeStampStr, out timeStampValue))
                {
                    throw new InvalidXmlFormatException("The Timestamp '" + timeStampStr + "' not a long type");
                }
                timeStamp = timeStampValue;
            }

            if (dataReader.Name == PQZXMLAttributes.Details.ToString())
            {
                // RaedMeasurementParameterDetails consumes the whole Details element but does not
                // call MoveToContent after the end tag, so that call is made here.
                details = RaedMeasurementParameterDetails(dataReader);
                dataReader.MoveToContent();
            }
        }




        /// <summary>
        /// converts the parameter code to string
        /// </summary>
        private static string ConvertParameterCodeToParameterName(ProtocolMapping protocolMapping, string parameterCodeSTR)
        {

            uint parseCode;
            // Codes starting with '0x' in either case are read as hexadecimal, so '0x1A' gives 26;
            // all other codes are read as decimal, so '26' gives the same code. Bad hex digits
            // make Convert.ToUInt32 throw FormatException or OverflowException, while a bad
            // decimal code throws a plain Exception.
            if (parameterCodeSTR.ToLower().StartsWith("0x"))
            {
                parseCode = Convert.ToUInt32(parameterCodeSTR, 16);
            }
            else
            {
                if (!UInt32.TryParse(parameterCodeSTR, out parseCode))
                {
                    throw new Exception("con't convert value to uint type. value :" + parameterCodeSTR);
                }
            }

            MeasurementParameterBase measurementParameterBase = null;


            // The parameter object returned through GetParameterName's out argument is discarded;
            // only the name is used.
            return protocolMapping.GetParameterName(parseCode, out measurementParameterBase);
        }

        /// <summary>
        /// converts the configuration code to string
        /// </summary>
        private static string ConvertConfigurationCodeToConfigurationName(ProtocolMapping protocolMapping, string parameterCodeSTR)
        {

            // Parses the code exactly as ConvertParameterCodeToParameterName does, then looks up a
            // configuration name instead of a parameter name.
            uint parseCode;
            if (parameterCodeSTR.ToLower().StartsWith("0x"))
            {
                parseCode = Convert.ToUInt32(parameterCodeSTR, 16);
            }
            else
            {
                if (!UInt32.TryParse(parameterCodeSTR, out parseCode))
                {
                    throw new Exception("con't convert value to uint type. value :" + parameterCodeSTR);
                }
            }
            return protocolMapping.GetConfigurationName(parseCode);
        }



        /// <summary>
        /// Read measurement parameter container (header and values)
        /// </summary>
        private static MeasurementParameterAndValuesContainer ReadMeasurementParametersContainer(XmlReader dataReader, ProtocolMapping protocolMapping)
        {
            MeasurementParameterAndValuesContainer measurementParameterAndValuesContainer = new MeasurementParameterAndValuesContainer();


            // Each Item holds a parameter ID, a Status and, only for OK or REPLACEMENT_OK, an
            // ItemValues element. NumOfParameters is checked to be an integer, but the Item tags
            // drive the loop.
            string numOfItemsStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(numOfItemsStr))
            {
                throw new InvalidXmlFormatException("NumOfParameters element is missing");
            }
            int numOfItems = 0;
            if (!int.TryParse(numOfItemsStr, out numOfItems))
            {
                throw new InvalidXmlFormatException("Con't convert to int type :" + numOfItemsStr);
            }

            while (dataReader.IsStartElement(PQZXMLAttributes.Item.ToString()))
            {


                dataReader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                dataReader.MoveToContent();
                long? ts; float? n;
                // Only the first parameter of the split result is kept. The timestamp is read but
                // not stored; the nominal goes into the container.
                MeasurementParameterBase measurementParameter = ReadMeasurementParameterID(dataReader, protocolMapping,out n, out ts)[0];

                string statusStr = dataReader.ReadElementString(PQZXMLAttributes.Status.ToString());
                if (string.IsNullOrEmpty(statusStr))
                {
                    throw new InvalidXmlFormatException("Status element is missing");
                }
                PQZStatus status;
                // Status names are matched case-sensitively.
                if (!Enum.TryParse(statusStr, false, out status))
                {
                    throw new InvalidXmlFormatException("The status '" + statusStr + "' not supported");
                }

                // The value type comes from the standard parameter's group, or else from the
                // custom parameter's declared Type. That type decides how every value string is
                // converted.
                StandardMeasurementParameter smp = measurementParameter as StandardMeasurementParameter;
                FENROBEXType type;
                if (smp != null)
                {
                    type = MeasurementParameterFactory.GetTypeFromGroup(smp.Group);


                }
                else
                {
                    type = (measurementParameter as CustomMeasurementParameter).Type;
                }


                List<BaseValue> measurementParameterValues = null;
                // Any other status has no ItemValues element to consume, and the parameter is
                // stored with a null value list.
                if (status == PQZStatus.OK || status == PQZStatus.REPLACEMENT_OK)
                {
                    measurementParameterValues = ReadMeasurementParameterValuesAndAvailabilityForBaseData(dataReader, type);

                }

                measurementParameterAndValuesContainer.Add(measurementParameter, measurementParameterValues, status,n);

                // Consumes the Item end tag.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();


            }
            return measurementParameterAndValuesContainer;
        }



        /// <summary>
        /// Read measurement parameter values and Availability
        /// </summary>
        /// <param name="dataReader"></param>
        /// <param name="conftype"></param>
        private static List<BaseValue> ReadMeasurementParameterValuesAndAvailabilityForBaseData(XmlReader dataReader, FENROBEXType conftype)
        {
            int numOfItems;
            List<BaseValue> valuesByType = new List<BaseValue>();

            // Values sit inside an ItemValues element that starts with NumOfValues. Two layouts
            // can follow. In the first, Availabilities and Values each hold a comma list. In the
            // second, a sequence of ItemValue elements each holds one availability and one value.
            dataReader.ReadStartElement(PQZXMLAttributes.ItemValues.ToString());
            dataReader.MoveToContent();

            string numOfItemsStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfValues.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(numOfItemsStr))
            {
                throw new InvalidXmlFormatException("NumOfValues element is missing");
            }

            if (!int.TryParse(numOfItemsStr, out numOfItems))
            {
                throw new InvalidXmlFormatException("Con't convert to int type :" + numOfItemsStr);
            }

            /******************************availability loop read******************************/
            if (dataReader.Name == PQZXMLAttributes.Availabilities.ToString())
            {

                string availabilityStr = dataReader.ReadElementString(PQZXMLAttributes.Availabilities.ToString());
                // An empty Availabilities or Values list is rejected, even when NumOfValues is 0.
                if (string.IsNullOrEmpty(availabilityStr))
                {
                    throw new InvalidXmlFormatException("Availability element values are missing");
                }

                string[] availabilityArr = availabilityStr.Split(new Char[] { ',' });
                List<DataValueStatus> AttributesOfIndicatorsArr = new List<DataValueStatus>();
                // Both comma lists must hold at least NumOfValues entries; entries past that count
                // are ignored. For example, NumOfValues 2 with Availabilities 'OK,OK' and Values
                // '1.5,2.0' gives two values converted by conftype, and the i-th value is paired
                // with the i-th availability.
                for (int i = 0; i < numOfItems; i++)
                {

                    DataValueStatus availability;
                    if (!Enum.TryParse(availabilityArr[i], false, out availability))
                    {
                        throw new InvalidXmlFormatException("The availability '" + availabilityArr[i] + "' not supported");
                    }

                    AttributesOfIndicatorsArr.Add(availability);
                }


                string valuesStr = dataReader.ReadElementString(PQZXMLAttributes.Values.ToString());

                if (string.IsNullOrEmpty(valuesStr))
                {
                    throw new InvalidXmlFormatException("Values element is missing");
                }

               
                string[] valueStrArr = valuesStr.Split(new Char[] { ',' });
                for (int i = 0; i < numOfItems; i++)
                {
                    BaseValue valueByType = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(conftype, valueStrArr[i], AttributesOfIndicatorsArr[i]);
                    valuesByType.Add(valueByType);
                }


            }




            /******************************indicator value read******************************/
            else
            {
                // In this layout the outer NumOfValues does not limit the loop. The loop runs
                // while ItemValue start tags follow, giving one value per ItemValue.
                while (dataReader.IsStartElement(PQZXMLAttributes.ItemValue.ToString()))
                {
                    dataReader.ReadStartElement(PQZXMLAttributes.ItemValue.ToString());
                    dataReader.MoveToContent();
                    string availabilityStr = dataReader.ReadElementString(PQZXMLAttributes.Availabilities.ToString());
                    if (string.IsNullOrEmpty(availabilityStr))
                    {
                        throw new InvalidXmlFormatException("Availability element values are missing");
                    }

                    DataValueStatus availability;
                    if (!Enum.TryParse(availabilityStr, false, out availability))
                    {
                        throw new InvalidXmlFormatException("The availability '" + availabilityStr + "' not supported");
                    }





                    /******************************values read (string)******************************/

                    string numOfItemStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfValues.ToString()); dataReader.MoveToContent();
                    // Each ItemValue has its own NumOfValues, which is only checked to be an
                    // integer.
                    if (string.IsNullOrEmpty(numOfItemStr))
                    {
                        throw new InvalidXmlFormatException("NumOfValues element is missing");
                    }
                    int numOfItem;
                    if (!int.TryParse(numOfItemStr, out numOfItem))
                    {
                        throw new InvalidXmlFormatException("Con't convert to int type :" + numOfItemStr);
                    }



                    // The whole Values text goes to a single conversion, so each ItemValue yields
                    // exactly one BaseValue.
                    string valueStr = dataReader.ReadElementString(PQZXMLAttributes.Values.ToString());
                    BaseValue valueByType = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(conftype, valueStr, availability);
                    valuesByType.Add(valueByType);
                    dataReader.ReadEndElement();
                    dataReader.MoveToContent();
                }
            }







            // Consumes the ItemValues end tag opened at the start of the method.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return valuesByType;
        }




        /// <summary>
        /// Read measurement parameter values and Availability
        /// </summary>
        /// <param name="dataReader"></param>
        /// <param name="protocolMapping"></param>
        private static MeasurementParameterAndValueContainer ReadMeasurementParameterContainerForInstantData(XmlReader dataReader, ProtocolMapping protocolMapping)
        {
            // Uses the same Item layout as ReadMeasurementParametersContainer, but each parameter
            // carries one value, and both the nominal and the timestamp are stored.
            MeasurementParameterAndValueContainer measurementParameterAndValueContainer = new MeasurementParameterAndValueContainer();


            string numOfItemsStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(numOfItemsStr))
            {
                throw new InvalidXmlFormatException("NumOfParameters element is missing");
            }
            int numOfItems = 0;
            if (!int.TryParse(numOfItemsStr, out numOfItems))
            {
                throw new InvalidXmlFormatException("Con't convert to int type :" + numOfItemsStr);
            }

            while (dataReader.IsStartElement(PQZXMLAttributes.Item.ToString()))
            {


                dataReader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                dataReader.MoveToContent();
                long? ts; float? n;
                // Only the first parameter of the split result is kept.
                MeasurementParameterBase measurementParameter = ReadMeasurementParameterID(dataReader, protocolMapping,out n ,out ts)[0];

                dataReader.MoveToContent();
                string statusStr = dataReader.ReadElementString(PQZXMLAttributes.Status.ToString());
                if (string.IsNullOrEmpty(statusStr))
                {
                    throw new InvalidXmlFormatException("Status element is missing");
                }
                PQZStatus status;
                if (!Enum.TryParse(statusStr, false, out status))
                {
                    throw new InvalidXmlFormatException("The status '" + statusStr + "' not supported");
                }




                StandardMeasurementParameter smp = measurementParameter as StandardMeasurementParameter;
                FENROBEXType type;
                if (smp != null)
                {
                    type = MeasurementParameterFactory.GetTypeFromGroup(smp.Group);


                }
                else
                {
                    type = (measurementParameter as CustomMeasurementParameter).Type;
                }


                BaseValue measurementParameterValue;
                // Only OK reads NumOfValues and Values. Every other status, REPLACEMENT_OK
                // included, reads nothing more from the Item and stores a NoValue of the
                // parameter's type.
                if (status == PQZStatus.OK)
                {
                    measurementParameterValue = ReadInstantMeasurementParameterValue(dataReader, type);
                }


                else
                {
                    measurementParameterValue = new NoValue(type);
                }

                measurementParameterAndValueContainer.Add(measurementParameter, measurementParameterValue, status, n, ts);

                dataReader.ReadEndElement();
                dataReader.MoveToContent();


            }
            return measurementParameterAndValueContainer;
        }






        private static BaseValue ReadInstantMeasurementParameterValue(XmlReader dataReader, FENROBEXType conftype)
        {


            // Reads NumOfValues, which is checked only as an integer. It then converts the whole
            // Values text as one value, whose status is always DataValueStatus.OK.
            dataReader.MoveToContent();
            int numOfItem;
            string numOfItemStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfValues.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(numOfItemStr))
            {
                throw new InvalidXmlFormatException("NumOfItems element is missing");
            }
            if (!int.TryParse(numOfItemStr, out numOfItem))
            {
                throw new InvalidXmlFormatException("Con't convert to int type :" + numOfItemStr);
            }



            string valueStr = dataReader.ReadElementString(PQZXMLAttributes.Values.ToString());
            dataReader.MoveToContent();
            BaseValue value = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(conftype, valueStr, DataValueStatus.OK);
            return value;


        }



        private static CustomMeasurementParameter RaedCustomMeasurementParameter(XmlReader dataReader)
        {
            // Expects Name, Type and Details in that order, with no optional elements.
            string name = dataReader.ReadElementString(PQZXMLAttributes.Name.ToString());

            string typeStr = dataReader.ReadElementString(PQZXMLAttributes.Type.ToString());
            FENROBEXType type;
            Enum.TryParse(typeStr, out type);

            CustomMeasurementParameter param = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(name, type,null,true,"") as CustomMeasurementParameter;

            // Details is required here, whereas RaadParameter treats it as optional.
            MeasurmentsParameterDetails details = RaedMeasurementParameterDetails(dataReader);
            param.Details = details;

            return param;
        }



        private static MeasurmentsParameterDetails RaedMeasurementParameterDetails(XmlReader dataReader)
        {
            dataReader.ReadStartElement(PQZXMLAttributes.Details.ToString());
            dataReader.MoveToContent();

            UnitBase units;

            // Units text that names a UnitsEnum member becomes a StandartUnits. Any other text,
            // including an empty element, is kept verbatim as a CustomUnit.
            string unitSTR = dataReader.ReadElementString(PQZXMLAttributes.Units.ToString());
            UnitsEnum configUnit;
            if (Enum.TryParse(unitSTR, out configUnit))
            {
                units = new StandartUnits(configUnit);
            }
            else
            {
                units = new CustomUnit(unitSTR);
            }

            string description = dataReader.ReadElementString(PQZXMLAttributes.Description.ToString());
            dataReader.MoveToContent();


            string friendlyName = string.Empty;
            // The Name element inside Details is optional; without it the friendly name is an
            // empty string.
            if (dataReader.Name == PQZXMLAttributes.Name.ToString())
            {
                friendlyName = dataReader.ReadElementString(PQZXMLAttributes.Name.ToString());
            }

            // Consumes the Details end tag. No MoveToContent follows, so the reader may still sit
            // on whitespace.
            dataReader.ReadEndElement();


            return new MeasurmentsParameterDetails(units, description, friendlyName);

        }



        private static List<PQZDateTime> ReadListOfTimeStamps(XmlReader dataReader)
        {
            List<PQZDateTime> timeStampsList = new List<PQZDateTime>();
            // Expects NumOfTimestamps, then an Items element with comma-separated timestamps only
            // when that count is above 0.
            string numOfTimestampsStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfTimestamps.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(numOfTimestampsStr))
            {
                throw new InvalidXmlFormatException("NumOfTimestamps element is missing");
            }
            int numOfTimestamps = 0;
            if (!int.TryParse(numOfTimestampsStr, out numOfTimestamps))
            {
                throw new InvalidXmlFormatException("Con't convert to int type :" + numOfTimestampsStr);
            }

            // With a count of 0 or less, the Items element is not read and an empty list is
            // returned.
            if (numOfTimestamps > 0)
            {
                string timestampsItemsList = dataReader.ReadElementString(PQZXMLAttributes.Items.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(timestampsItemsList))
                {
                    throw new InvalidXmlFormatException("Items element is missing");
                }

                // One PQZDateTime is added per comma entry, and the entry count is not compared
                // with NumOfTimestamps. A count of 2 with three entries gives three timestamps.
                string[] itemsArr = timestampsItemsList.Split(new Char[] { ',' });

                foreach (var item in itemsArr)
                {
                    // Each entry goes to ConvertStringToPQZDateTime as it stands; Split does not
                    // trim surrounding spaces.
                    PQZDateTime utcTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(item);
                    timeStampsList.Add(utcTime);
                }
            }
            return timeStampsList;
        }



        #region Push


        private static RequestPriority ConvertToRequestPriority(string prioritySTR)
        {
            XMLPriorityRequest xmlPriorityRequest;
            // Only the member names are mapped, and they are matched case-sensitively. A numeric
            // string such as '7' passes Enum.TryParse, but unless it equals a mapped member it
            // reaches the default case and throws NotSupportedException rather than
            // InvalidXmlFormatException.
            if (!Enum.TryParse(prioritySTR, out xmlPriorityRequest))
            {
                throw new InvalidXmlFormatException("priority of XML request '" + prioritySTR + "' is not suported");
            }

            switch (xmlPriorityRequest)
            {
                case XMLPriorityRequest.HIGH:
                    return RequestPriority.High;

                case XMLPriorityRequest.MEDIUM:
                    return RequestPriority.Medium;

                case XMLPriorityRequest.LOW:
                    return RequestPriority.Low;

                default:
                    throw new NotSupportedException(xmlPriorityRequest.ToString());
            }
        }


        private static PushEventCommand ConvertToCommand(string commandSTR)
        {
            XMLPushEventCommand _xMLPushEventCommand;
            // Ten XML command names are mapped to their PushEventCommand counterparts. A parse
            // failure throws InvalidXmlFormatException, and a parsed but unmapped value, such as a
            // number, throws NotSupportedException.
            if (!Enum.TryParse(commandSTR, out _xMLPushEventCommand))
            {
                throw new InvalidXmlFormatException("command is not of enum type 'PushEventCommand'");
            }

            switch (_xMLPushEventCommand)
            {
                case XMLPushEventCommand.SESSION_INITIATION:
                    return PushEventCommand.Session_Initiation;

                case XMLPushEventCommand.SESSION_REQUEST:
                    return PushEventCommand.Session_Request;

                case XMLPushEventCommand.SESSION_TERMINATION:
                    return PushEventCommand.Session_Termination;

                case XMLPushEventCommand.SESSION_INITIATION_OK:
                    return PushEventCommand.Session_Initiation_OK;

                case XMLPushEventCommand.SESSION_REQUEST_OK:
                    return PushEventCommand.Session_Request_OK;

                case XMLPushEventCommand.TIME_OUT:
                    return PushEventCommand.Time_Out;

                case XMLPushEventCommand.SESSION_TERMINATION_OK:
                    return PushEventCommand.Session_Termination_OK;


                case XMLPushEventCommand.UNKNOWN_SESSION_ID:
                    return PushEventCommand.Unknown_Session_ID;

                case XMLPushEventCommand.UNABLE_TO_ALLOCATE_SESSION:
                    return PushEventCommand.Unable_To_Allocate_Session;

                case XMLPushEventCommand.NO_OBJECT_ID_DEFIND:
                    return PushEventCommand.No_ObjectID_Defined;

                default:
                    throw new NotSupportedException(_xMLPushEventCommand.ToString());

            }

        }



        private static SegmentationTypeEnum ConvertToSegmentation(string segmentationSTR)
        {
            XMLSegemntationType xMLSegemntationType;
            // NONE, CLASS and CONFIGURATION_ID map to the matching SegmentationTypeEnum members. A
            // parsed value outside these three, such as a numeric string, throws
            // NotSupportedException.
            if (!Enum.TryParse(segmentationSTR, out xMLSegemntationType))
            {
                throw new InvalidXmlFormatException("cant convert " + segmentationSTR + " to SegmentationTypeEnum");
            }

            switch (xMLSegemntationType)
            {
                case XMLSegemntationType.NONE:
                    return SegmentationTypeEnum.None;

                case XMLSegemntationType.CLASS:
                    return SegmentationTypeEnum.Class;

                case XMLSegemntationType.CONFIGURATION_ID:
                    return SegmentationTypeEnum.Configuration_ID;

                default:
                    throw new NotSupportedException(xMLSegemntationType.ToString());
            }

        }


        #endregion



        public static EventConfigurationStruct ReadEventConfigurationStruct(XmlReader reader)
        {
            uint id;
            // A missing or non-numeric ID leaves id at 0, because TryParse sets its out value to 0
            // on failure.
            uint.TryParse(reader.ReadElementString(PQZXMLAttributes.ID.ToString()), out id);


            string name = reader.ReadElementString(PQZXMLAttributes.Name.ToString());
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();

            // Parameters is optional; without it the struct gets an empty list. Inside it,
            // NumOfParameters and the Item elements are read with no protocol mapping passed.
            if (reader.IsStartElement(PQZXMLAttributes.Parameters.ToString()))
            {
                reader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                reader.MoveToContent();

                parameters = ReadListOfMeasurementParameterID(reader, null);
                // Consumes the Parameters end tag. No MoveToContent follows.
                reader.ReadEndElement();
            }



            return new EventConfigurationStruct(id,name,parameters);
        }





        #region raed simple data type

        private static uint ReadUint(XmlReader dataReader, PQZXMLAttributes xmlAttribute)
        {
            // An empty element throws InvalidXmlFormatException. Non-numeric or out-of-range text
            // makes Convert.ToUInt32 throw FormatException or OverflowException, for example '-1'
            // or '4294967296'.
            string valueStr = dataReader.ReadElementString(xmlAttribute.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(valueStr))
            {
                throw new InvalidXmlFormatException(xmlAttribute.ToString() + " element value is missing");
            }

            return Convert.ToUInt32(valueStr);
        }



        private static float ReadFloat(XmlReader dataReader, PQZXMLAttributes xmlAttribute)
        {
            string valueStr = dataReader.ReadElementString(xmlAttribute.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(valueStr))
            {
                throw new InvalidXmlFormatException(xmlAttribute.ToString() + " value is missing");
            }

            float valueFloat;
            // NumberStyles.Any with the invariant culture accepts ',' as a group separator and
            // also surrounding spaces. So '1,234.5' reads as 1234.5 whatever the machine's culture
            // is.
            if (!float.TryParse(valueStr,NumberStyles.Any,CultureInfo.InvariantCulture, out valueFloat))
            {
                throw new InvalidXmlFormatException(xmlAttribute.ToString() + " can't be converted to float");
            }

            return valueFloat;
        }



        private static PQZStatus ReadPQZStatus(XmlReader dataReader, PQZXMLAttributes xmlAttribute)
        {
            PQZStatus statusPQZ = PQZStatus.OK;

            string responseStatusSTR = dataReader.ReadElementString(xmlAttribute.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(responseStatusSTR))
            {
                throw new InvalidXmlFormatException(xmlAttribute.ToString() + " is missing");
            }

            // Status names are matched case-sensitively, and a numeric string also parses.
            if (!Enum.TryParse(responseStatusSTR, false, out statusPQZ))
            {
                throw new InvalidXmlFormatException(xmlAttribute.ToString() + " not supported");
            }

            return statusPQZ;
        }
        #endregion





    }
}
