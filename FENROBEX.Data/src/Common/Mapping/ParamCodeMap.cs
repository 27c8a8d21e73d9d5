/*
 * Converts between parameter or configuration names and packed uint codes, using a template name
 * (NameBase) in which each section appears as a '#' tag that owns a bit range of the code.
 * AddSection registers sections and, for some names, fills a measurement-parameter template from
 * their start values; NameBase must be set before the first AddSection call. Encoding walks a
 * concrete name token by token while keeping a cursor aligned with the template, and adds each
 * number, less its section's start value and shifted to the section's first bit, onto CodeBase.
 * Decoding subtracts the section offset, isolates the section's bits with two shifts, adds the
 * start value back and writes the result over the '#' tag. The static GetPartial methods turn a
 * concrete name into a shape with "#$" in place of each number and report where each number stood.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Data.Common.Mapping
{
    /// <summary>
    /// Holds one name template with its base code and the bit layout of each section, used to
    /// encode names into codes and decode codes back into names.
    /// </summary>
    public class ParamCodeMap
    {
        /// <summary>
        /// Template name. Section tags are '#' followed by the section name, then '_' or the end of
        /// the string. The encode path expects each tag at the same offset as the matching number
        /// in a concrete name.
        /// </summary>
        public string NameBase { get; set; }
        /// <summary>
        /// Code for the name with every section at its start value; encoding adds each section's
        /// contribution onto it.
        /// </summary>
        public uint CodeBase { get; set; }
        public List<uint> AlternateCodes { get; set; }
        /// <summary>
        /// Keyed by section name and read by both encoding and decoding, which throw when a tag
        /// names a section missing from here.
        /// </summary>
        public Dictionary<string, CodeIndexing> SectionNameToIndexingList { get; set; }
        /// <summary>
        /// Filled in step with SectionsNameList, one entry per AddSection call, including repeated
        /// section names.
        /// </summary>
        public BitRangeList CodeBitRangeList { get; set; }
        public SectionNameList SectionsNameList { get; set; }
        /// <summary>
        /// Set only by AddSection, and only when NameBase's second '_' part is a Group name.
        /// GetParameterNameWithSections clones it on each call.
        /// </summary>
        public MeasurementParameterBase MeasurementParameter { get; set; }
        public FENROBEX.Data.Common.Units.UnitBase Unit { get; set; }
        public FENROBEX.Data.Configurations.Enums.FENROBEXType DataType { get; set; }


        /// <summary>
        /// Creates empty collections so AddSection can append at once. NameBase stays null and must
        /// be assigned before AddSection, which splits it.
        /// </summary>
        public ParamCodeMap()
        {
            SectionNameToIndexingList = new Dictionary<string, CodeIndexing>();
            CodeBitRangeList = new BitRangeList();
            SectionsNameList = new SectionNameList();
            AlternateCodes = new List<uint>();
            MeasurementParameter = null;
            Unit = null;
            // REAL4 is the data type until a caller assigns another.
            DataType = FENROBEXType.REAL4;
        }

        /// <summary>
        /// Registers one section's indexing and bit range. Adding an existing name again replaces
        /// its dictionary entry but appends to both lists a second time.
        /// </summary>
        public void AddSection(string sectionName, CodeBitRange codeBitRange, uint startValue, uint endValue, uint offset)
        {

            SectionNameToIndexingList[sectionName] = new CodeIndexing(sectionName, codeBitRange, startValue, endValue, offset);
            CodeBitRangeList.List.Add(codeBitRange);
            SectionsNameList.Add(sectionName);

            // With at least three '_' parts and a Group name as the second part, the section's
            // start value is also recorded on the measurement parameter. H sets the harmonic, C
            // the channel, F the feeder and N the network, each only when the parameter is of the
            // matching subtype.
            string[] nameEvents = this.NameBase.Split('_');
            Group group;
            if (nameEvents.Length > 2 && Enum.TryParse<Group>(nameEvents[1], out group))
            {
                // Created on the first qualifying section and reused by later calls, so each
                // section updates the same object.
                if (MeasurementParameter == null)
                {
                    this.MeasurementParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(this.NameBase, FENROBEXType.REAL4, null, false);
                }

                switch (sectionName)
                {
                    case "H":
                        {
                            if (MeasurementParameter as StandardMeasurementParameter != null)
                            {
                                // The uint start value is cast to int for the harmonic number.
                                MeasurementParameter.HarmonicNum = (int)startValue;
                            }
                            break;
                        }
                    case "C":
                        {
                            ChannelMeasurementParameter channelMeasurementParameter = MeasurementParameter as ChannelMeasurementParameter;
                            if (channelMeasurementParameter != null)
                            {
                                channelMeasurementParameter.ChannelNumber = startValue;
                            }
                            break;
                        }
                    // F and N both target NetworkFeederMeasurementParameter, so one parameter can
                    // hold both a feeder and a network number.
                    case "F":
                        {
                            NetworkFeederMeasurementParameter networkFeederMeasurementParameter = MeasurementParameter as NetworkFeederMeasurementParameter;
                            if (networkFeederMeasurementParameter != null)
                            {
                                networkFeederMeasurementParameter.FeederNumber = startValue;
                            }
                            break;
                        }
                    case "N":
                        {
                            NetworkFeederMeasurementParameter networkFeederMeasurementParameter = MeasurementParameter as NetworkFeederMeasurementParameter;
                            if (networkFeederMeasurementParameter != null)
                            {
                                networkFeederMeasurementParameter.NetworkNumber = startValue;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The method parses parameter full name IN THIS FORMATE: AS_GR_2_IS_U_CH_26 into its code,
        /// there are no sections(in samsh parameters)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public uint GetParameterCodeWithoutSections(string name)
        {
            // The name argument is not read; every name maps to CodeBase.
            return CodeBase;
        }

        /// <summary>
        /// The method parses parameter full name into IN THIS FORMATE: AS_GR_2_IS_U_CH_26 its code.
        /// The method takes the base code and increment it with the value of the sections 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public uint GetParameterCodeWithSections(string name)
        {
            // Starts from CodeBase; each numeric token found below adds its section's shifted
            // value.
            uint code = this.CodeBase;
            string nameTemp = string.Copy(name);

            int beginIndex = 0; //beginIndex include- ignore the sectionName
            // The first four characters are skipped. beginIndex indexes NameBase, not name:
            // literal tokens have the same length in both, and AddValueOfSectionToBaseCode steps
            // over each template tag in place of the number.
            nameTemp = nameTemp.Substring(4);
            beginIndex += 4;
            Group group;
            // The token up to the next '_' must be a Group name or an exception is thrown. If no
            // '_' is left, IndexOf returns -1 and Substring throws.
            string UnitInName = nameTemp.Substring(0, nameTemp.IndexOf("_"));
            nameTemp = nameTemp.Substring(UnitInName.Length + 1); //Remove the Unit + "_"
            if (!Enum.TryParse<Group>(UnitInName, out group))
            {
                throw new Exception("Parameter not found");
            }
            beginIndex += UnitInName.Length + 1; /*Add Unit.Length for the uname the next group num*/

            // For groups that carry a harmonic number, the next token is encoded into the section
            // whose tag sits at the template cursor.
            if (MeasurementParameterFactory.IsHarmonicNumNeeded(group))
            {
                // Here the harmonic token must parse as a uint or an exception is thrown, unlike
                // in GetPartialBaseParameterName.
                string NumInName = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                uint numVal;
                if (!uint.TryParse(NumInName, out numVal))
                {
                    throw new Exception("Parameter not found");
                }
                nameTemp = nameTemp.Substring(NumInName.Length + 1);
                AddValueOfSectionToBaseCode(ref code, numVal, ref beginIndex);
            }

            // Optional literal tokens starting with IS, B or Q are skipped only when another '_'
            // follows. Both cursors advance past them and the code is unchanged.
            if ((nameTemp.StartsWith("IS")) && (nameTemp.Contains('_')))
            {
                string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                beginIndex += val.Length + 1;
            }

            if ((nameTemp.StartsWith("B")) && (nameTemp.Contains('_')))
            {
                string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                beginIndex += val.Length + 1;
            }

            if ((nameTemp.StartsWith("Q")) && (nameTemp.Contains('_')))
            {
                string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                beginIndex += val.Length + 1;
            }

            // A CH token ends the name: everything after its '_' is the channel number. So FEEDER,
            // NET and SRC are not looked at for channel names.
            if (nameTemp.StartsWith("CH"))
            {
                string channelIndexStr = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                // Three characters for "CH_" in the template, so the cursor lands on the channel
                // tag.
                beginIndex += 3;
                uint channelValue;
                if (!uint.TryParse(channelIndexStr, out channelValue))
                {
                    throw new Exception("Parameter not found");
                }
                AddValueOfSectionToBaseCode(ref code, channelValue, ref beginIndex);
                beginIndex += channelIndexStr.Length + 1;
            }
            else
            {
                // Without CH, an optional U token is skipped, then FEEDER, NET and SRC numbers are
                // encoded in that order when present.
                if ((nameTemp.StartsWith("U")) && (nameTemp.Contains('_')))
                {
                    string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                    nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                    beginIndex += val.Length + 1;
                }

                if (nameTemp.StartsWith("FEEDER"))
                {
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                    // Seven characters for "FEEDER_" in the template.
                    beginIndex += 7;
                    string feederIndexStr;
                    // The feeder number is the next token, or the whole remainder when no '_' is
                    // left.
                    if (nameTemp.IndexOf("_") != -1)
                    {
                        feederIndexStr = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                    }
                    else
                    {
                        feederIndexStr = nameTemp;
                    }
                    uint feederValue;
                    if (!uint.TryParse(feederIndexStr, out feederValue))
                    {
                        throw new Exception("Parameter not found");
                    }
                    AddValueOfSectionToBaseCode(ref code, feederValue, ref beginIndex);
                    // If the number was last, IndexOf gives -1 and Substring(0) leaves only the
                    // digits, which cannot start with NET or SRC, so the next checks fall through.
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                }

                if (nameTemp.StartsWith("NET"))
                {
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                    // Four characters for "NET_" in the template.
                    beginIndex += 4;
                    string netIndexStr;
                    if (nameTemp.IndexOf("_") != -1)
                    {
                        netIndexStr = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                    }
                    else
                    {
                        netIndexStr = nameTemp;
                    }
                    uint netValue;
                    if (!uint.TryParse(netIndexStr, out netValue))
                    {
                        throw new Exception("Parameter not found");
                    }
                    AddValueOfSectionToBaseCode(ref code, netValue, ref beginIndex);
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);

                }

                // SRC must be the last token, since its number is the whole remainder; "SRC_3"
                // encodes 3.
                if (nameTemp.StartsWith("SRC"))
                {
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                    beginIndex += 4;
                    string SrcIndexStr = nameTemp;
                    uint SrcValue;
                    if (!uint.TryParse(SrcIndexStr, out SrcValue))
                    {
                        throw new Exception("Parameter not found");
                    }
                    AddValueOfSectionToBaseCode(ref code, SrcValue, ref beginIndex);
                    beginIndex += SrcIndexStr.Length + 1;
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                }
            }

            return code;
        }

        /// <summary>
        /// The method parses configuration event full name IN THIS FORMATE: CFG_AS_DEF_VOLTAGE_SAG_CH_1,
        /// and takes the base code and increment it with the value of the sections
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public uint GetConfigurationCodeWithSections(string name)
        {
            // Only one trailing number is encoded: the text after the first matching postfix.
            uint code = this.CodeBase;
            string nameTemp = string.Copy(name);
            string numbStr = string.Empty;
            uint num;
            int index = 0;

            // Postfixes are tried in the order CH, FEEDER, NET, EV, and the first match wins; EV
            // uses its last occurrence. For CFG_AS_DEF_VOLTAGE_SAG_CH_1, "_CH_" starts at 22, so
            // index is 26 and numbStr is "1".
            if (nameTemp.Contains(CHANNEL_CONFIGURATION_POSTFIX))
            {
                index = nameTemp.IndexOf(CHANNEL_CONFIGURATION_POSTFIX) + CHANNEL_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(index);

            }
            else if (nameTemp.Contains(FEEDER_CONFIGURATION_POSTFIX))
            {
                index = nameTemp.IndexOf(FEEDER_CONFIGURATION_POSTFIX) + FEEDER_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(index);
            }
            else if (nameTemp.Contains(NETWORK_CONFIGURATION_POSTFIX))
            {
                index = nameTemp.IndexOf(NETWORK_CONFIGURATION_POSTFIX) + NETWORK_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(index);
            }
            else if (nameTemp.Contains(EVENT_CONFIGURATION_POSTFIX))
            {
                index = nameTemp.LastIndexOf(EVENT_CONFIGURATION_POSTFIX) + EVENT_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(index);
            }
            // When no postfix matches, numbStr stays empty and the conversion fails, so such names
            // throw here. A remainder holding more than a number fails the same way.
            try
            {
                num = Convert.ToUInt32(numbStr);
            }
            catch
            {
                throw new Exception("The number in theconfiguration name cont be converted to integer");
            }
            // index is a position in name but is read against NameBase. So the template must share
            // the name's prefix and have its section tag at that spot.
            AddValueOfSectionToBaseCode(ref code, num, ref index);
            return code;
        }

        /// <summary>
        /// The method parses parameter code into IN THIS FORMATE: AS_GR_2_IS_U_CH_26 its name.
        /// There are no sections(in samsh use parameters)
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetParameterWithoutSections(uint code)
        {
            // The code argument is not read; the result is NameBase as a string.
            return NameBase.Clone() as string;
        }

        /// <summary>
        /// The method parses sh paramter code into IN THIS FORMATE: CR_GR_59_CH_1 its name.
        /// the method returns the sh name with actual sections values, and also gathers
        /// the MeasurmentParameter relevent data
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetParameterNameWithSections(uint code, out MeasurementParameterBase measurementParameter)
        {
            // The caller receives a clone, so setting section values below leaves the shared
            // template as it was. The out value is null when there is no template.
            measurementParameter = null;
            if (MeasurementParameter != null)
            {
                measurementParameter = this.MeasurementParameter.Clone() as MeasurementParameterBase;
            }
            string outName = string.Copy(NameBase);
            // Each piece after a '#' names its section by its first character only, so sections
            // decoded here must have one-letter names. A NameBase with no '#' is returned as it
            // is.
            string[] sectionArray = outName.Split('#');
            for (int i = 1; i < sectionArray.Length; i++)
            {
                string sectionName = string.Empty;
                sectionName += sectionArray[i][0].ToString();
                // Decodes the section's value from code and writes it over its "#X" tag in
                // outName. The split was taken before any replacement, so the loop is not
                // disturbed.
                uint valueOfSection = UpdateSectionValueInNewStringNameNoDiez(ref outName, sectionName, code);
                if(measurementParameter != null)
                {
                    // Unlike AddSection, which records start values, this records the values
                    // decoded from the code.
                    switch (sectionName)
                    {
                        case "H":
                            {
                                if (measurementParameter as StandardMeasurementParameter != null)
                                {
                                    measurementParameter.HarmonicNum = (int)valueOfSection;
                                }
                                break;
                            }
                        case "C":
                            {
                                ChannelMeasurementParameter channelMeasurementParameter = measurementParameter as ChannelMeasurementParameter;
                                if (channelMeasurementParameter != null)
                                {
                                    channelMeasurementParameter.ChannelNumber = valueOfSection;
                                }
                                break;
                            }
                        case "F":
                            {
                                NetworkFeederMeasurementParameter networkFeederMeasurementParameter = measurementParameter as NetworkFeederMeasurementParameter;
                                if (networkFeederMeasurementParameter != null)
                                {
                                    networkFeederMeasurementParameter.FeederNumber = valueOfSection;
                                }
                                break;
                            }
                        case "N":
                            {
                                NetworkFeederMeasurementParameter networkFeederMeasurementParameter = measurementParameter as NetworkFeederMeasurementParameter;
                                if (networkFeederMeasurementParameter != null)
                                {
                                    networkFeederMeasurementParameter.NetworkNumber = valueOfSection;
                                }
                                break;
                            }
                    }
                }
            }
            return outName;
        }

        /// <summary>
        /// The method parses configuration event code into IN THIS FORMATE: CFG_AS_DEF_VOLTAGE_SAG_CH_1 its full name.
        /// the method returns the sh name with actual sections values
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetConfigurationNameWithSections(uint code)
        {
            string outName = string.Copy(NameBase);
            string numbStr = string.Empty;
            int index = 0;
          
            // Same postfix order as encoding, but searched in NameBase, so numbStr is the
            // template's tag text, such as "#C", not a number.
            if (outName.Contains(CHANNEL_CONFIGURATION_POSTFIX))
            {
                index = outName.IndexOf(CHANNEL_CONFIGURATION_POSTFIX) + CHANNEL_CONFIGURATION_POSTFIX.Length;
                numbStr = outName.Substring(index);
            }
            else if (outName.Contains(FEEDER_CONFIGURATION_POSTFIX))
            {
                index = outName.IndexOf(FEEDER_CONFIGURATION_POSTFIX) + FEEDER_CONFIGURATION_POSTFIX.Length;
                numbStr = outName.Substring(index);
            }
            else if (outName.Contains(NETWORK_CONFIGURATION_POSTFIX))
            {
                index = outName.IndexOf(NETWORK_CONFIGURATION_POSTFIX) + NETWORK_CONFIGURATION_POSTFIX.Length;
                numbStr = outName.Substring(index);
            }
            else if (outName.Contains(EVENT_CONFIGURATION_POSTFIX))
            {
                index = outName.LastIndexOf(EVENT_CONFIGURATION_POSTFIX) + EVENT_CONFIGURATION_POSTFIX.Length;
                numbStr = outName.Substring(index);
            }

            // A remainder without a leading '#' leaves the name unchanged, including the empty one
            // left when no postfix matched.
            UpdateSectionValueInNewStringName(ref outName, numbStr, code);

            return outName;
        }

        /// <summary>
        /// This method gets the name and returns a union string
        /// with sections tags instead of no diez numbers.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="indexSectionList"></param>
        /// <returns></returns>
        public static string GetPartialBaseParameterName(string name, out List<int> indexSectionList)
        {
            // Walks a concrete name with the same token rules as GetParameterCodeWithSections.
            // Instead of encoding, it replaces each number with "#$" and records where each
            // replacement starts. Numbers are not checked to be numeric here.
            indexSectionList = new List<int>();
            // partialParameterName is edited while nameTemp is consumed, so the two differ after
            // the first replacement. The cursor follows the edited string, where each number
            // becomes a two-character tag as in NameBase.
            string partialParameterName = string.Copy(name);
            string nameTemp = string.Copy(name);

            int beginIndex = 0; //beginIndex include- ignore the sectionName
            nameTemp = nameTemp.Substring(4);
            beginIndex += 4;
            Group group;
            string UnitInName = nameTemp.Substring(0, nameTemp.IndexOf("_"));
            nameTemp = nameTemp.Substring(UnitInName.Length + 1); //Remove the Unit + "_"
            if (!Enum.TryParse<Group>(UnitInName, out group))
            {
                throw new Exception("Parameter not found");
            }
            beginIndex += UnitInName.Length + 1; /*Add Unit.Length for the uname the next group num*/

            if (MeasurementParameterFactory.IsHarmonicNumNeeded(group))
            {
                string NumInName = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                nameTemp = nameTemp.Substring(NumInName.Length + 1);
                // A harmonic token "5" at cursor p becomes "#$" at p; p is recorded and the cursor
                // moves to p + 3, past the tag and its '_'.
                ReplaceNumWithGenericSTR(ref partialParameterName, ref beginIndex, NumInName, ref indexSectionList);
            }

            if ((nameTemp.StartsWith("IS")) && (nameTemp.Contains('_')))
            {
                string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                beginIndex += val.Length + 1;
            }

            if ((nameTemp.StartsWith("B")) && (nameTemp.Contains('_')))
            {
                string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                beginIndex += val.Length + 1;
            }

            if ((nameTemp.StartsWith("Q")) && (nameTemp.Contains('_')))
            {
                string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                beginIndex += val.Length + 1;
            }

            // As in encoding, CH takes the rest of the name as its number.
            if (nameTemp.StartsWith("CH"))
            {
                string channelIndexStr = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                beginIndex += 3;
                ReplaceNumWithGenericSTR(ref partialParameterName, ref beginIndex, channelIndexStr, ref indexSectionList);
            }
            else
            {
                if ((nameTemp.StartsWith("U")) && (nameTemp.Contains('_')))
                {
                    string val = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                    nameTemp = nameTemp.Substring(val.Length + 1); //Remove the channel + "_"
                    beginIndex += val.Length + 1;
                }

                if (nameTemp.StartsWith("FEEDER"))
                {
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                    beginIndex += 7;
                    string feederIndexStr;
                    if (nameTemp.IndexOf("_") != -1)
                    {
                        feederIndexStr = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                    }
                    else
                    {
                        feederIndexStr = nameTemp;
                    }
                    // The feeder number is replaced whether it is followed by more tokens or ends
                    // the name.
                    ReplaceNumWithGenericSTR(ref partialParameterName, ref beginIndex, feederIndexStr, ref indexSectionList);
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                }

                if (nameTemp.StartsWith("NET"))
                {
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                    beginIndex += 4;
                    string netIndexStr;
                    if (nameTemp.IndexOf("_") != -1)
                    {
                        netIndexStr = nameTemp.Substring(0, nameTemp.IndexOf("_"));
                    }
                    else
                    {
                        netIndexStr = nameTemp;
                    }
                    ReplaceNumWithGenericSTR(ref partialParameterName, ref beginIndex, netIndexStr, ref indexSectionList); ;
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                }

                if (nameTemp.StartsWith("SRC"))
                {
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                    beginIndex += 4;
                    string SrcIndexStr = nameTemp;
                    ReplaceNumWithGenericSTR(ref partialParameterName, ref beginIndex, SrcIndexStr, ref indexSectionList); ;
                    nameTemp = nameTemp.Substring(nameTemp.IndexOf("_") + 1);
                }
            }
            return partialParameterName;
        }

        /// <summary>
        /// Replaces the number after the first matching postfix with "#$" and records its position.
        /// With no matching postfix, beginIndex is 0 and numbStr is empty, so "#$" is inserted at
        /// the start and 0 is recorded.
        /// </summary>
        public static string GetPartialBaseConfigurationName(string name, out List<int> indexSectionList)
        {
            indexSectionList = new List<int>();
            string partialConfigurationName = string.Copy(name);
            string nameTemp = string.Copy(name);
            int beginIndex = 0;
            string numbStr = string.Empty;

            if (nameTemp.Contains(CHANNEL_CONFIGURATION_POSTFIX))
            {
                beginIndex = nameTemp.IndexOf(CHANNEL_CONFIGURATION_POSTFIX) + CHANNEL_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(beginIndex);

            }
            else if (nameTemp.Contains(FEEDER_CONFIGURATION_POSTFIX))
            {
                beginIndex = nameTemp.IndexOf(FEEDER_CONFIGURATION_POSTFIX) + FEEDER_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(beginIndex);
            }
            else if (nameTemp.Contains(NETWORK_CONFIGURATION_POSTFIX))
            {
                beginIndex = nameTemp.IndexOf(NETWORK_CONFIGURATION_POSTFIX) + NETWORK_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(beginIndex);
            }
            else if (nameTemp.Contains(EVENT_CONFIGURATION_POSTFIX))
            {
                beginIndex = nameTemp.LastIndexOf(EVENT_CONFIGURATION_POSTFIX) + EVENT_CONFIGURATION_POSTFIX.Length;
                numbStr = nameTemp.Substring(beginIndex);
            }
            ReplaceNumWithGenericSTR(ref partialConfigurationName, ref beginIndex, numbStr, ref indexSectionList);
            return partialConfigurationName;
        }

        /// <summary>
        /// This method updates the parameterCode with the given value and the indexing arguments of the 
        /// specified section
        /// </summary>
        /// <param name="code"></param>
        /// <param name="numVal"></param>
        /// <param name="index"></param>
        private void AddValueOfSectionToBaseCode(ref uint code, uint numVal, ref int index)
        {
            // NameBase at index must hold a tag such as "#C_". The first character is dropped and
            // the rest up to '_' (or to the end) is the section name.
            string sectionName = NameBase.Substring(index);
            if (sectionName.IndexOf("_") != -1)
            {
                sectionName = sectionName.Substring(1, sectionName.IndexOf("_") - 1);
            }
            else
            {
                sectionName = sectionName.Substring(1);
            }

            CodeIndexing indexingPosition;
            // Throws when the tag names a section that was never added with AddSection.
            if (!SectionNameToIndexingList.TryGetValue(sectionName, out indexingPosition))
            {
                throw new Exception("Parameter not found");
            }

            // The value is stored relative to the section's start value. With a start of 1 and
            // first bit 8, channel 26 adds (26 - 1) << 8 = 6400 to the code.
            uint sectionValue = numVal - indexingPosition.ValueStartRange;
            code += sectionValue << indexingPosition.BitRange.BitStartRange;
            // Moves past '#', the section name and the following '_': 3 for "#C_".
            index += (sectionName.Length + 2);
        }
        /// <summary>
        /// This method gets the num string and replace it with Generic String and updates the indexes list
        /// </summary>
        /// <param name="partialBaseName"></param>
        /// <param name="index"></param>
        /// <param name="numSTR"></param>
        /// <param name="indexSectionList"></param>
        private static void ReplaceNumWithGenericSTR(ref string partialBaseName, ref int index, string numSTR, ref List<int> indexSectionList)
        {
            // For "..._CH_26" with index at the '2', the name becomes "..._CH_#$". The recorded
            // index is where "#$" starts, and the cursor ends three past it, matching one template
            // tag plus '_'.
            partialBaseName = partialBaseName.Insert(index, "#$"); //In order to recognize the deciaml number as a section we will upput serial diez before every number
            indexSectionList.Add(index); //Add where the number STR was left
            index += 2; //jump over the diez charecters 

            partialBaseName = partialBaseName.Remove(index, numSTR.Length); //remove the number from the name
            index++; //increment index by 1 for the "_" of the uint
        }
        

        /// <summary>
        /// The method get the parameter name retreived from DB with section representors and replce it
        /// with the actual values.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sectionName"></param>
        /// <param name="code"></param>
        private void UpdateSectionValueInNewStringName(ref string name, string sectionName, uint code)
        {
            // Only a remainder starting with '#' is treated as a tag. All of the text after '#' is
            // the section name, so names longer than one letter work here.
            if(sectionName.StartsWith("#"))
            {
                sectionName = sectionName.Substring(1);
                CodeIndexing indexingPosition;
                if (!SectionNameToIndexingList.TryGetValue(sectionName, out indexingPosition))
                {
                    throw new Exception("Parameter not found");
                }

                // Removes Offset, then shifts left by 31 - BitEndRange to drop higher bits and
                // right by 31 - BitEndRange + BitStartRange to drop lower bits and right-align.
                // The start value is added back. With offset 0, bits 8 to 15, start 1 and code
                // 6405 (0x1905): 0x19050000, then 0x19 = 25, then 26.
                uint newVal = code - indexingPosition.Offset;
                newVal <<= 31 - indexingPosition.BitRange.BitEndRange;
                newVal >>= 31 - indexingPosition.BitRange.BitEndRange + indexingPosition.BitRange.BitStartRange;
                newVal += indexingPosition.ValueStartRange;

                // Every occurrence of the tag in the name is replaced.
                name = name.Replace("#" + sectionName, newVal.ToString());
            }
        }




        /// <summary>
        /// The method get the parameter name retreived from DB with section representors and replce it
        /// with the actual values.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sectionName"></param>
        /// <param name="code"></param>
        private uint UpdateSectionValueInNewStringNameNoDiez(ref string name, string sectionName, uint code)
        {
            // Same decoding as UpdateSectionValueInNewStringName, but sectionName comes without
            // '#'. The decoded value is returned so GetParameterNameWithSections can set it on its
            // measurement parameter.
            CodeIndexing indexingPosition;
            if (!SectionNameToIndexingList.TryGetValue(sectionName, out indexingPosition))
            {
                throw new Exception("Parameter not found");
            }

            uint newVal = code - indexingPosition.Offset;
            newVal <<= 31 - indexingPosition.BitRange.BitEndRange;
            newVal >>= 31 - indexingPosition.BitRange.BitEndRange + indexingPosition.BitRange.BitStartRange;
            newVal += indexingPosition.ValueStartRange;

            name = name.Replace("#" + sectionName, newVal.ToString());
            return newVal;
        }
        /// <summary>
        /// Markers for the trailing number in configuration names. The configuration methods check
        /// them in this order, CH first and EV last.
        /// </summary>
        private const string CHANNEL_CONFIGURATION_POSTFIX = "_CH_";
        private const string FEEDER_CONFIGURATION_POSTFIX = "_FEEDER_";
        private const string NETWORK_CONFIGURATION_POSTFIX = "_NET_";
        private const string EVENT_CONFIGURATION_POSTFIX = "_EV_";
    }
}
