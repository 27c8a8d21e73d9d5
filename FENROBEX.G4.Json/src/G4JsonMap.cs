/*
 * Builds two name-keyed lookup tables from an XML map and translates configuration objects into
 * numeric JSON codes and back. LoadMapFromDisc reads the XML. LoadJsonMap then walks every Item
 * element and sends it either to TryParseConfiguration or to TryParseParameter, both of which use
 * ParseParameter to collect the ParamName, ValueType, Code and CalculationBase child texts.
 * TryGetParameter, TryGetConfiguration and GetSupportedParameters only read the resulting
 * dictionaries, so they find nothing until a load has run. GetJsonCode and GetJsonCodes map a
 * ConfigurationParameterBase to a numeric code through ConfBaseToJsonCode, which can also turn a
 * selected value into a code string. The static Get...FromJsonCode helpers map such value codes
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.G4.Json.Enums;

namespace FENROBEX.G4.Json
{
    /// <summary>
    /// G4 Json Map
    /// </summary>
    public class G4JsonMap
    {
        #region "fields"

        /// <summary>
        /// Parameter Map
        /// </summary>
        private Dictionary<string, JsonParameter> _parameterMapping;

        /// <summary>
        /// Configuration Map
        /// </summary>
        private Dictionary<string, JsonParameterBase> _configMapping;

        /// <summary>
        /// Is Configuration Attr
        /// </summary>
        private const string IsConfigurationAttr = "IsConfiguration";

        /// <summary>
        /// Gets OptionalCalculationBases
        /// </summary>
        /// <value>
        /// The optional calculation bases.
        /// </value>
        public HashSet<CalculationBase> OptionalCalculationBases { get; internal set; }

        #endregion

        #region "construction"

        /// <summary>
        /// Initializes a new instance of the <see cref="G4JsonMap"/> class.
        /// </summary>
        public G4JsonMap()
        {
            // Keyed by the ParamName text of each non-configuration Item; the default comparer
            // makes lookups case-sensitive, and a later item with the same name replaces an
            // earlier one.
            _parameterMapping = new Dictionary<string, JsonParameter>();
            // Holds only Items whose first attribute is IsConfiguration set to true, keyed the
            // same way as the parameter map but kept apart, so a name can exist in both maps
            // without collision.
            _configMapping = new Dictionary<string, JsonParameterBase>();
            // Filled during loading with the Base of every parameter accepted; the set keeps one
            // entry per distinct calculation base, however many parameters share it.
            this.OptionalCalculationBases = new HashSet<CalculationBase>();
        }

        #endregion


        #region "public methods"

        /// <summary>
        /// Gets the G4 Code for all available Parameters
        /// </summary>
        /// <returns>
        /// IEnum of Strings
        /// </returns>
        public IEnumerable<string> GetSupportedParameters()
        {
            // ToList copies the keys, so the caller gets a snapshot that later loads do not change
            // and that cannot modify the map.
            return _parameterMapping.Keys.ToList();
        }

        /// <summary>
        /// Loads the map from Configuration xml.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        public void LoadMapFromDisc(string fileName)
        {
            // The load does not clear the existing maps, so loading a second file merges into the
            // first, and same-named entries from the newer file win.
            XmlDocument g4JasonMap = new XmlDocument();
            // With no resolver, the document does not fetch external resources such as DTDs or
            // entities that the file references.
            g4JasonMap.XmlResolver = null;
            // Load runs outside LoadJsonMap's try block, so a missing file or malformed XML throws
            // to the caller and the maps stay as they were.
            g4JasonMap.Load(fileName);

            // All parsing and storing happens in LoadJsonMap; the two overloads differ only in
            // where the XML comes from.
            LoadJsonMap(g4JasonMap);
        }

        /// <summary>
        /// Loads the map from disc.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        public void LoadMapFromDisc(Stream fileStream)
        {
            // Reads from the stream's current position; this method does not close or dispose the
            // stream, so the caller keeps ownership of it.
            XmlDocument g4JasonMap = new XmlDocument();
            g4JasonMap.XmlResolver = null;
            // As with the file overload, a read or XML error here propagates to the caller before
            // any map is touched.
            g4JasonMap.Load(fileStream);

            LoadJsonMap(g4JasonMap);
        }

        /// <summary>
        /// Loads the json map.
        /// </summary>
        /// <param name="g4JasonMap">The g4 Json map.</param>
        private void LoadJsonMap(XmlDocument g4JasonMap)
        {
            // Any exception inside the loop ends the whole load silently. Items already stored
            // stay in the maps and the items after the failing one are never read, so a partial
            // map is possible without any signal to the caller.
            try
            {
                // GetElementsByTagName finds Item elements at any depth, in document order, so
                // their nesting in the file does not matter. Document order also decides which
                // duplicate name wins.
                var nodes = g4JasonMap.GetElementsByTagName("Item");
                foreach (XmlNode item in nodes)
                {
                    // Only the first attribute is checked, and ToLower makes the value test
                    // case-insensitive. An Item with IsConfiguration="True" as its first attribute
                    // goes to the configuration map. One with IsConfiguration="false", no
                    // attributes, or IsConfiguration placed after another attribute is parsed as a
                    // measurement parameter.
                    if (item.Attributes.Count > 0 && item.Attributes.Item(0).Name == IsConfigurationAttr &&
                        item.Attributes.Item(0).Value.ToLower() == "true")
                    {
                        JsonParameterBase conf;
                        // A configuration that fails validation is dropped and is not retried as a
                        // parameter, because the continue below runs either way.
                        if (TryParseConfiguration(item, out conf))
                        {
                            // The indexer rather than Add is used, so a duplicate name overwrites
                            // the earlier entry instead of throwing and aborting the load.
                            _configMapping[conf.Name] = conf;
                        }
                        // Keeps configuration Items out of the parameter path whether or not they
                        // parsed.
                        continue;
                    }
                    JsonParameter parm;
                    // TryParseParameter reports false only when an exception occurs while it
                    // builds the parameter, so almost every remaining Item is accepted.
                    if (TryParseParameter(item, out parm))
                    {
                        // Duplicate names overwrite, as with configurations;
                        // OptionalCalculationBases may still hold the base of the replaced entry.
                        _parameterMapping[parm.Name] = parm;
                        // The Base added is whatever TryParseParameter left on the object, which
                        // is the property's default when CalculationBase text was missing or
                        // unparsable.
                        OptionalCalculationBases.Add(parm.Base);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Tries to parse the configuration.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="conf">Configuration Json object</param>
        /// <returns>True is successfully parsed, otherwise false</returns>
        private bool TryParseConfiguration(XmlNode item, out JsonParameterBase conf)
        {
            // conf stays null whenever this method returns false, so callers must check the result
            // before using it.
            conf = null;
            string name = string.Empty;
            string code = string.Empty;

            string vType = string.Empty;
            string cbase = string.Empty;
            // Each child element is offered to ParseParameter; children with other names are
            // ignored, and a repeated child name leaves the last one's text.
            foreach (XmlNode prop in item.ChildNodes)
            {
                ParseParameter(ref name, ref vType, ref cbase, ref code, prop);
            }

            // A configuration needs all three of ParamName, Code and ValueType with non-empty
            // text; CalculationBase is optional here. For example, an Item with ParamName and Code
            // but no ValueType child is rejected.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(code) || string.IsNullOrEmpty(vType))
            {
                return false;
            }

            int codeId = 0;
            // Code must be a plain decimal integer even though the stored Code stays a string:
            // "17" passes, while "0x11" or "17a" make the item fail. The parsed number is used
            // only for this check.
            if (!int.TryParse(code, out codeId))
            {
                return false;
            }
            FENROBEXType conVal = FENROBEXType.STRING;
            Enum.TryParse<FENROBEXType>(vType, out conVal);
            // Every configuration gets JParameterType Configuration; Name and Code keep the XML
            // text exactly as read.
            conf = new JsonParameterBase()
            {
                Name = name,
                Code = code,
                JParameterType = JsonParameterType.Configuration,
                ParameterType = conVal
            };

            return true;
        }

        /// <summary>
        /// Tries to parse the parameter.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="jp">The Json Parameter object</param>
        /// <returns></returns>
        private bool TryParseParameter(XmlNode item, out JsonParameter jp)
        {
            // jp stays null only when an exception occurs before construction; once created, jp is
            // returned even when its fields are partly empty.
            jp = null;
            // Any exception, including one from the measurement factory, turns into false, so
            // LoadJsonMap skips that Item and continues with the rest.
            try
            {
                string name = string.Empty;
                string code = string.Empty;

                // Unlike configurations, parameters have no required fields. Missing children
                // leave empty strings, so an Item without ParamName is stored under the empty key.
                string vType = string.Empty;
                string cbase = string.Empty;
                foreach (XmlNode prop in item.ChildNodes)
                {
                    ParseParameter(ref name, ref vType, ref cbase, ref code, prop);
                }

                // The JsonParameter constructor sets JParameterType to Common, so an Item whose
                // group matches no case below, or whose name gives no measurement parameter, keeps
                // Common.
                jp = new JsonParameter();
                jp.Code = code;
                jp.Name = name;

                // The factory is asked by ParamName; its result decides the parameter category
                // through its GroupCode.
                var sMparameter =
                    MeasurementParameterFactory.GenerateRealtimeMesuarmentParameterWithoutSplit(jp.Name);
                // A null factory result skips classification, leaving Common with IsPF and
                // IsReactivePower false.
                if (sMparameter != null)
                {
                    Group group;
                    // GroupCode must parse as a Group name or number; if it doesn't,
                    // classification is skipped just as for a null factory result.
                    if (Enum.TryParse(sMparameter.GroupCode, out group))
                    {
                        // Harmonic and non-harmonic groups go through separate switches because
                        // the same group can need a different category in each.
                        if (AttributeHelper.IsHarmonic(group))
                        {
                            // In the harmonic branch, phasor-style groups become Phasor, the power
                            // harmonic groups become PowerHarmonics, and any other harmonic group
                            // becomes VoltageCurrentHarmonics.
                            switch (group)
                            {
                                case Group.PHASORAMPANG:
                                case Group.Voltage:
                                case Group.Current:
                                case Group.HfVoltage:
                                    jp.JParameterType = JsonParameterType.Phasor;
                                    break;
                                case Group.PowerHarmonicP:
                                    jp.JParameterType = JsonParameterType.PowerHarmonics;
                                    break;
                                case Group.PowerHarmonicD:
                                    jp.JParameterType = JsonParameterType.PowerHarmonics;
                                    break;
                                case Group.PowerHarmonicPf:
                                    jp.JParameterType = JsonParameterType.PowerHarmonics;
                                    break;
                                // Of the power harmonic cases, only this one and SoftVi set
                                // IsReactivePower explicitly; the others leave it at its default
                                // of false.
                                case Group.PowerHarmonicQ:
                                    jp.JParameterType = JsonParameterType.PowerHarmonics;
                                    jp.IsReactivePower = false;
                                    break;
                                // SoftVi is the only case that marks a parameter as reactive
                                // power, while still sharing the PowerHarmonics category.
                                case Group.SoftVi:
                                    jp.JParameterType = JsonParameterType.PowerHarmonics;
                                    jp.IsReactivePower = true;
                                    break;
                                case Group.PowerHarmonicS:
                                    jp.JParameterType = JsonParameterType.PowerHarmonics;
                                    break;
                                // The fallback here, unlike the non-harmonic switch, always
                                // assigns a category, so every harmonic parameter ends up with a
                                // non-Common type.
                                default:
                                    jp.JParameterType = JsonParameterType.VoltageCurrentHarmonics;
                                    break;
                            }
                        }
                        else
                        {
                            // This switch has no default, so any non-harmonic group not listed
                            // keeps the Common type set by the constructor.
                            switch (group)
                            {
                                // These power-related groups only set IsPF and leave
                                // JParameterType at Common; IsPF is the only trait they carry
                                // beyond a Common parameter.
                                case Group.PowerSlowPf:
                                case Group.PowerSlowQ:
                                case Group.HfPowerPf:
                                case Group.HfPowerQ:
                                case Group.PF:
                                case Group.Power:
                                    jp.IsPF = true;
                                    break;
                                // The same four groups map to Phasor in both branches, so their
                                // harmonic classification does not change their category.
                                case Group.PHASORAMPANG:
                                case Group.Voltage:
                                case Group.Current:
                                case Group.HfVoltage:
                                    jp.JParameterType = JsonParameterType.Phasor;
                                    break;
                                // Digital input, digital output and relay groups each get their
                                // own category, which callers can use to treat them apart from
                                // analog values.
                                case Group.DI:
                                    jp.JParameterType = JsonParameterType.DI;
                                    break;
                                case Group.DO:
                                    jp.JParameterType = JsonParameterType.DO;
                                    break;
                                case Group.RELAY:
                                    jp.JParameterType = JsonParameterType.Relay;
                                    break;
                            }
                        }
                    }
                }

                // The result of TryParse is checked, so a missing or unknown ValueType leaves
                // ParameterType at its property default instead of taking the failed parse's
                // output.
                FENROBEXType paraValue = FENROBEXType.STRING;
                if (Enum.TryParse<FENROBEXType>(vType, out paraValue))
                {
                    jp.ParameterType = paraValue;
                }

                CalculationBase cb = CalculationBase.G4;
                // CalculationBase text is matched against the enum by name or number; when it is
                // absent or unknown, Base keeps its property default, and that default is what
                // LoadJsonMap adds to OptionalCalculationBases.
                if (Enum.TryParse<CalculationBase>(cbase, out cb))
                {
                    jp.Base = cb;
                }
                // Reaching this point means no exception occurred; empty names, codes or types are
                // still reported as success.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the parameter.
        /// </summary>
        /// <param name="codeName">Name of the code.</param>
        /// <param name="vType">Type of the v.</param>
        /// <param name="cbase">Calculation base</param>
        /// <param name="g4Code">The code.</param>
        /// <param name="prop">The property.</param>
        private void ParseParameter(ref string codeName, ref string vType, ref string cbase, ref string g4Code, XmlNode prop)
        {
            // Element names are compared exactly and case-sensitively, so "paramname" is ignored.
            // InnerText gathers all nested text of the child, not only its direct text.
            if (prop.Name == "ParamName")
            {
                codeName = prop.InnerText;
                // Each branch returns at once because a node has only one name; the order of the
                // checks does not change the result.
                return;
            }

            if (prop.Name == "ValueType")
            {
                vType = prop.InnerText;
                return;
            }

            if (prop.Name == "Code")
            {
                g4Code = prop.InnerText;
                return;
            }

            // CalculationBase is collected for every Item, but only TryParseParameter uses it.
            if (prop.Name == "CalculationBase")
            {
                cbase = prop.InnerText;
                return;
            }
        }

        /// <summary>
        /// Tries to get the JParameter by Param_STR.
        /// </summary>
        /// <param name="paramSTR">Param_STR.</param>
        /// <param name="modbusParam">Json Parameter object</param>
        /// <returns></returns>
        public bool TryGetParameter(string paramSTR, out JsonParameter modbusParam)
        {
            // Exact, case-sensitive lookup by ParamName; on a miss modbusParam is null. A null
            // paramSTR throws from the dictionary rather than returning false.
            if (_parameterMapping.TryGetValue(paramSTR, out modbusParam))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to get the JParameter by Param_STR.
        /// </summary>
        /// <param name="paramSTR">Param_STR.</param>
        /// <param name="config">Json Configuration object</param>
        /// <returns></returns>
        public bool TryGetConfiguration(string paramSTR, out JsonParameterBase config)
        {
            // Looks only in the configuration map, so a name that was loaded as a parameter is not
            // found here.
            if (_configMapping.TryGetValue(paramSTR, out config))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the G4 codes.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        /// <returns></returns>
        internal List<int> GetJsonCodes(IEnumerable<ConfigurationParameterBase> configurations)
        {
            // Passing null as the selected value means only the returned numeric code matters; any
            // selected-value code produced along the way is discarded.
            string g4Code;
            List<int> codes = new List<int>();
            foreach (var item in configurations)
            {
                var code = ConfBaseToJsonCode(item, null, out g4Code);
                // -1 is the marker for a configuration with no JSON code, so such items are
                // dropped. Duplicate codes from different items are all kept in input order.
                if (code != -1)
                {
                    codes.Add(code);
                }
            }
            return codes;
        }

        /// <summary>
        /// Single-item form that also passes a selected value and hands back its translated code
        /// string. Unlike GetJsonCodes, it can return -1, so callers must check for that.
        /// </summary>
        internal int GetJsonCode(ConfigurationParameterBase item, string selectedValPQZCode, out string selectedValG4Code)
        {
            return ConfBaseToJsonCode(item, selectedValPQZCode, out selectedValG4Code);
        }
        #endregion

        #region "Helpers"

        /// <summary>
        /// Only 32 and 128 give IMA; every other value, listed or not, gives the transducer type,
        /// so an unknown code can't be told apart from a known transducer code.
        /// </summary>
        internal static string GetDeviceTypeFromJsonCode(int deviceType)
        {
            switch (deviceType)
            {
                //generic transducer
                case 2:
                case 4:
                case 8:
                case 16:
                case 64:
                    return ComponentUnitTypeEnum.g4_Transducer.ToString();
                //ima
                case 32:
                case 128:
                    return ComponentUnitTypeEnum.IMA.ToString();
                default:
                    return ComponentUnitTypeEnum.g4_Transducer.ToString();
            }
        }

        /// <summary>
        /// Reverses the topology step in ConfBaseToJsonCode: 5024 to SinglePhase, 5025 to
        /// f3WYResistanceGround, and so on up to 5028. Unknown codes fall back to
        /// f3WYResistanceGround, the same result as 5025.
        /// </summary>
        internal static TopologyEnum GetTopologyFromJsonCode(int topologyCode)
        {
            switch (topologyCode)
            {
                case 5024://Single-phase
                    return TopologyEnum.SinglePhase;
                case 5025://Three-phase Delta 3V
                    return TopologyEnum.f3WYResistanceGround;
                case 5026://Three-phase Delta 4.5V
                    return TopologyEnum.f3DeltaWith2_to_1PT;
                case 5027://Three-phase Wye 4V
                    return TopologyEnum.f3WYDirect;
                case 5028://Three-phase Wye 6V
                    return TopologyEnum.f3WithOnly2VT;
                default://not found
                    return TopologyEnum.f3WYResistanceGround;

            }
        }

        /// <summary>
        /// Reverses the CT_Polarity mapping: 5023 gives 1 and 5022 or any other value gives 0.
        /// </summary>
        internal static float GetPolarityFromJsonCode(int polarityG4Code)
        {
            switch (polarityG4Code)
            {
                case 5022: //NonPolarity
                    return 0f;
                case 5023: //Polarity
                    return 1f;
                default://not found
                    return 0f;
            }
        }


        /// <summary>
        /// Uses the same two codes as the polarity helper but yields a sign: 5022 gives -1, 5023
        /// gives 1, and anything else gives the positive value 1.
        /// </summary>
        internal static float GetVIRatioFromJsonCode(int VIRatioCode)
        {
            switch (VIRatioCode)
            {
                case 5022: //Negative
                    return -1f;
                case 5023: //Positive
                    return 1f;
                default://not found
                    return 1f;
            }
        }

        /// <summary>
        /// Reverses the boolean mappings in ConfBaseToJsonCode, where true becomes "5021" and false
        /// "5020"; unknown codes read as disabled.
        /// </summary>
        internal static bool GetDisableEnableFromJsonCode(int enableFlagCode)
        {
            switch (enableFlagCode)
            {
                case 5020:
                    return false;
                case 5021:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Exact mirror of the STD_COMPONENT_TIME_ZONE table in ConfBaseToJsonCode: for example,
        /// 5061 gives index 8 here, and index 8 gives "5061" there. The codes are not in index
        /// order, so the cases can't be replaced by arithmetic.
        /// </summary>
        internal static string GetTimeZoneFromJsonCode(int selectedValCode)
        {
            byte result;
            switch (selectedValCode)
            {
                case 5035://-11:00
                    result = 0;
                    break;
                case 5036://-10:00
                    result = 1;
                    break;
                case 5037://-09:30
                    result = 2;
                    break;
                case 5038://-09:00
                    result = 3;
                    break;
                case 5039://-08:00
                    result = 4;
                    break;
                case 5040://-07:00
                    result = 5;
                    break;
                case 5041://-06:00
                    result = 6;
                    break;
                case 5042://-05:00
                    result = 7;
                    break;
                case 5061://-04:00
                    result = 8;
                    break;
                case 5043://-03:30
                    result = 9;
                    break;
                case 5062://-03:00
                    result = 10;
                    break;
                case 5044://-02:00
                    result = 11;
                    break;
                case 5380://Cabo Verde
                    result = 12;
                    break;
                case 5045://-01:00
                    result = 13;
                    break;
                case 5046://+00:00
                    result = 14;
                    break;
                case 5047://+01:00
                    result = 15;
                    break;
                case 5048://+02:00
                    result = 16;
                    break;
                case 5049://+03:00
                    result = 17;
                    break;
                case 5050://+03:30
                    result = 18;
                    break;
                case 5063://+04:00
                    result = 19;
                    break;
                case 5051://+04:30
                    result = 20;
                    break;
                case 5064://+05:00
                    result = 21;
                    break;
                case 5052://+05:30
                    result = 22;
                    break;
                case 5065://+05:45
                    result = 23;
                    break;
                case 5066://+06:00
                    result = 24;
                    break;
                case 5053://+06:30
                    result = 25;
                    break;
                case 5067://+07:00
                    result = 26;
                    break;
                case 5381://+07:30
                    result = 27;
                    break;
                case 5054://+08:00
                    result = 28;
                    break;
                case 5382://+08:45
                    result = 29;
                    break;
                case 5055://+09:00
                    result = 30;
                    break;
                case 5056://+09:30
                    result = 31;
                    break;
                case 5068://+10:00
                    result = 32;
                    break;
                case 5057://+10:30
                    result = 33;
                    break;
                case 5383://+11:00
                    result = 34;
                    break;
                case 5058://+12:00
                    result = 35;
                    break;
                case 5059://+13:00
                    result = 36;
                    break;
                case 5060://+13:45
                    result = 37;
                    break;
                case 5384://+14:00
                    result = 38;
                    break;
                // An unknown code gives index 0, the same as 5035, so a wrong code reads as the
                // first zone.
                default:
                    result = 0;
                    break;
            }
            // Returns the zone index as decimal text, e.g. 5048 gives "16", rather than the byte
            // itself.
            return result.ToString();
        }

        /// <summary>
        /// Reverses the STD_TIME_SYNC_MODE mapping, where 0, 1 and 2 become "5159", "5160" and
        /// "5161"; unknown codes give 0, the same as NTP.
        /// </summary>
        internal static byte GetClockSourceFromJsonCode(int selectedValCode)
        {
            byte result;
            switch (selectedValCode)
            {
                case 5159://NTP
                    result = 0;
                    break;
                case 5160://Meter
                    result = 1;
                    break;
                case 5161://Deployment software
                    result = 2;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Reverses the SplitMode mapping: 5144 through 5148 give 0 through 4, and 5265 gives 5;
        /// unknown codes give 0.
        /// </summary>
        internal static byte GetFileCapacityFromJsonCode(int selectedValCode)
        {
            byte result;
            switch (selectedValCode)
            {
                case 5144://SixWeeks
                    result = 0;
                    break;
                case 5145://ThreeMonths
                    result = 1;
                    break;
                case 5146://SixMonths
                    result = 2;
                    break;
                case 5147://NineMonths
                    result = 3;
                    break;
                case 5148://OneYear
                    result = 4;
                    break;
                case 5265://OneYear and 6 months
                    result = 5;
                    break;
                default://SixWeeks
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Reverses the G4_PQZIP_MODE mapping: 5150 gives 1, while 5149 and every other value give
        /// 0.
        /// </summary>
        internal static byte GetFilePQZipModeFromJsonCode(int pqzipModeCode)
        {
            byte result;
            switch (pqzipModeCode)
            {
                case 5149://Disable
                    result = 0;
                    break;
                case 5150://Enable
                    result = 1;
                    break;
                default://Disable
                    return 0;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Configurations the BASE to G4 code.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="selectedValPQZCode">The selected value in PQZip.</param>
        /// <param name="selectedValG4Code">The selected value G4 code. generaly is null</param>
        /// <returns></returns>
        private int ConfBaseToJsonCode(ConfigurationParameterBase item, string selectedValPQZCode, out string selectedValG4Code)
        {
            // Starts as null, so a caller that gets back a code with a null value string knows no
            // value translation applied, or the input did not match.
            selectedValG4Code = null;
            // Standard configurations switch on their ParameterEnum, while custom ones are matched
            // by parsing their ParameterCode text; any other subclass returns -1 at the end.
            if (item is StandardConfiguration)
            {
                var stdConf = item as StandardConfiguration;
                var paraStdEnum = stdConf.ParameterEnum;
                switch (paraStdEnum)
                {
                    //ALARM_ON_UOFF_TIME
                    case StandardConfigurationEnum.AlarmOnOffTime:
                        return 4822;
                    //PHASE_DEVIATION_THR
                    case StandardConfigurationEnum.PhaseDeviationThreshold:
                        return 196;
                    //VT_DEV_RATIO
                    case StandardConfigurationEnum.VTDeviceRatio:
                        return 17;
                    //TDATE_TIME: 
                    case StandardConfigurationEnum.DateTime:
                        // With a null selected value, only the code is returned. Otherwise the
                        // parsed date is formatted with two-digit month, day, hour, minute and
                        // second, so a month of 7 becomes "07", while the year is written as it
                        // is.
                        if (selectedValPQZCode != null)
                        {
                            TelroLor.PQZDateTime sDate;
                            // The TryParse result is not checked, so formatting goes ahead with
                            // whatever sDate holds after the call.
                            TelroLor.PQZDateTime.TryParse(selectedValPQZCode, out sDate);
                            var strDate = string.Format("yy:{0}&mm:{1}&dd:{2}&hr:{3}&min:{4}&sec:{5}",
                                sDate.Year, sDate.Month.ToString("00"), sDate.Day.ToString("00"),
                                sDate.Hour.ToString("00"), sDate.Minute.ToString("00"), sDate.Second.ToString("00"));
                            selectedValG4Code = strDate;
                        }
                        return 4102;
                    //TIME_SYNC_TYPE: 
                    case StandardConfigurationEnum.STD_TIME_SYNC_MODE:
                        byte synR;
                        // Null or non-numeric input fails TryParse and leaves the value string
                        // null. 0 gives "5159", 1 gives "5160", and any other byte, not just 2,
                        // gives "5161".
                        if (byte.TryParse(selectedValPQZCode, out synR))
                        {
                            if (synR == 0)
                            {
                                selectedValG4Code = "5159";
                            }
                            else if (synR == 1)
                            {
                                selectedValG4Code = "5160";
                            }
                            else
                            {
                                //if 2 then
                                selectedValG4Code = "5161";
                            }
                        }
                        return 248;
                    //PHASE_SEL
                    case StandardConfigurationEnum.PhaSel:
                        return 80;
                    //TRIGGER
                    case StandardConfigurationEnum.Trigger:
                        return 87;
                    //EPRI_EMI16_MAPALTERNATIVE
                    case StandardConfigurationEnum.EPRI_EMI16_MAPALTERNATIVE:
                        // The selected value passes through unchanged, so no translation applies
                        // to this setting.
                        selectedValG4Code = selectedValPQZCode;
                        return 130;
                    //CT_DEV_RATIO
                    case StandardConfigurationEnum.CT_DEV_RATIO:
                        return 19;
                    //PT_DEV_RATIO
                    case StandardConfigurationEnum.PT_DEV_RATIO:
                        return 35;
                    //Topology
                    case StandardConfigurationEnum.STD_TOPOLOGY_TYPE:
                        // The selected value is compared as decimal text against each topology's
                        // byte value, in the order SinglePhase, f3WYResistanceGround,
                        // f3DeltaWith2_to_1PT, f3WYDirect. The first match picks "5024" through
                        // "5027".
                        byte TopologyValue = (byte)TopologyEnum.SinglePhase;
                        //SINGLE_PHASE
                        if (TopologyValue.ToString() == selectedValPQZCode)
                        {
                            selectedValG4Code = "5024";
                        }
                        else
                        {
                            TopologyValue = (byte)TopologyEnum.f3WYResistanceGround;
                            if (TopologyValue.ToString() == selectedValPQZCode)
                            {
                                selectedValG4Code = "5025";
                            }
                            else
                            {
                                TopologyValue = (byte)TopologyEnum.f3DeltaWith2_to_1PT;
                                if (TopologyValue.ToString() == selectedValPQZCode)
                                {
                                    selectedValG4Code = "5026";
                                }
                                else
                                {
                                    TopologyValue = (byte)TopologyEnum.f3WYDirect;
                                    if (TopologyValue.ToString() == selectedValPQZCode)
                                    {
                                        selectedValG4Code = "5027";
                                    }
                                    else
                                    {
                                        // Everything that matched none of the four, including null
                                        // from GetJsonCodes and f3WithOnly2VT, ends up as "5028".
                                        selectedValG4Code = "5028";
                                    }
                                }
                            }
                        }
                        return 131;
                    //Nominal VRMS ph is 128
                    case StandardConfigurationEnum.NominalVRMSph:
                        // The item must be a ChannelConfiguration; otherwise the as cast yields
                        // null and reading Channel throws. Channels 1 to 4 share one code, while 5
                        // and 15, 6 and 16, and 7 and 17 each share a code, so for example channel
                        // 16 gives 175.
                        var vphCh = (stdConf as ChannelConfiguration).Channel;
                        switch (vphCh)
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                                return 128;
                            case 12:
                            case 13:
                            case 14:
                                return 197;
                            case 5:
                            case 15:
                                return 174;
                            case 6:
                            case 16:
                                return 175;
                            case 7:
                            case 17:
                                return 176;
                            case 8:
                                return 177;
                            case 9:
                                return 255;
                            default:
                                //should not be this
                                return 128;
                        }
                        break;
                    //VT1_RATIO_NUM
                    case StandardConfigurationEnum.VT1_RATIO_NUM:
                        return 94;
                    //VT2_RATIO_NUM
                    case StandardConfigurationEnum.VT2_RATIO_NUM:
                        return 95;
                    //Nominal PRIMARY SECONDARY 
                    case StandardConfigurationEnum.NomPrimarySecondary:
                        // Same channel pairing as above: 5 and 15 give 143, 6 and 16 give 145, 7
                        // and 17 give 147, 8 gives 149 and 9 gives 213; other channels fall back
                        // to 143.
                        var primarySecondaryCh = (stdConf as ChannelConfiguration).Channel;
                        switch (primarySecondaryCh)
                        {
                            case 5:
                            case 15:
                                return 143;
                            case 6:
                            case 16:
                                return 145;
                            case 7:
                            case 17:
                                return 147;
                            case 8:
                                return 149;
                            case 9:
                                return 213;
                            default:
                                //should not be this
                                return 143;
                        }
                        break;
                    //K Factor is 144
                    case StandardConfigurationEnum.KFactor:
                        // Mirrors the nominal primary/secondary table with its own codes; for
                        // example, channel 17 gives 148 and channel 9 gives 214.
                        var kFactorCh = (stdConf as ChannelConfiguration).Channel;
                        switch (kFactorCh)
                        {
                            case 5:
                            case 15:
                                return 144;
                            case 6:
                            case 16:
                                return 146;
                            case 7:
                            case 17:
                                return 148;
                            case 8:
                                return 150;
                            case 9:
                                return 214;
                            default:
                                //should not be this
                                return 144;
                        }
                        break;
                    //name
                    case StandardConfigurationEnum.ChannelName:
                        // The same channel pairing selects the name code; for example, channel 6
                        // or 16 gives 4715. The description codes below follow the same pairs.
                        var nameCh = (stdConf as ChannelConfiguration).Channel;
                        switch (nameCh)
                        {
                            case 5:
                            case 15:
                                return 4712;
                            case 6:
                            case 16:
                                return 4715;
                            case 7:
                            case 17:
                                return 4718;
                            case 8:
                                return 4682;
                            case 9:
                                return 4685;
                            default:
                                //should not be this
                                return 4712;
                        }
                        break;
                    // Each description code sits next to its channel's name code, e.g. 4715 for
                    // the name and 4716 for the description of channel 6 or 16.
                    case StandardConfigurationEnum.Channel_Description:
                        var desCh = (stdConf as ChannelConfiguration).Channel;
                        switch (desCh)
                        {
                            case 5:
                            case 15:
                                return 4713;
                            case 6:
                            case 16:
                                return 4716;
                            case 7:
                            case 17:
                                return 4719;
                            case 8:
                                return 4683;
                            case 9:
                                return 4686;
                            default:
                                //should not be this
                                return 4713;
                        }
                        break;
                    case StandardConfigurationEnum.CT_Polarity:
                        // Only the exact text "1" counts as polarity and yields "5023"; "0", null
                        // or any other text yields "5022". That value is set before the channel
                        // switch, so it is produced for every channel.
                        if (selectedValPQZCode == "1")//polarity
                        {
                            selectedValG4Code = "5023";
                        }
                        else
                        {
                            selectedValG4Code = "5022";
                        }
                        // The numeric code depends on the channel with the usual pairing, e.g. 5
                        // or 15 give 164 and 9 gives 215; the item must again be a
                        // ChannelConfiguration.
                        var CTCh = (stdConf as ChannelConfiguration).Channel;
                        switch (CTCh)
                        {
                            case 5:
                            case 15:
                                return 164;
                            case 6:
                            case 16:
                                return 165;
                            case 7:
                            case 17:
                                return 166;
                            case 8:
                                return 163;
                            case 9:
                                return 215;
                            default:
                                //should not be this
                                return 144;
                        }
                        break;
                    //TIMEZONE: 
                    case StandardConfigurationEnum.STD_COMPONENT_TIME_ZONE:
                        int selectedVal;
                        // Non-integer or null input skips the table, leaves the value string null
                        // and still returns 32. The table runs from index 0 to 38 and is the exact
                        // inverse of GetTimeZoneFromJsonCode.
                        if (int.TryParse(selectedValPQZCode, out selectedVal))
                        {
                            switch (selectedVal)
                            {
                                case 0://-11:00
                                    selectedValG4Code = "5035";
                                    break;
                                case 1://-10:00
                                    selectedValG4Code = "5036";
                                    break;
                                case 2://-09:30
                                    selectedValG4Code = "5037";
                                    break;
                                case 3://-09:00
                                    selectedValG4Code = "5038";
                                    break;
                                case 4://-08:00
                                    selectedValG4Code = "5039";
                                    break;
                                case 5://-07:00
                                    selectedValG4Code = "5040";
                                    break;
                                case 6://-06:00
                                    selectedValG4Code = "5041";
                                    break;
                                case 7://-05:00
                                    selectedValG4Code = "5042";
                                    break;
                                case 8://-04:00
                                    selectedValG4Code = "5061";
                                    break;
                                case 9://-03:30
                                    selectedValG4Code = "5043";
                                    break;
                                case 10://-03:00
                                    selectedValG4Code = "5062";
                                    break;
                                case 11://-02:00
                                    selectedValG4Code = "5044";
                                    break;
                                case 12://Cabo Verde
                                    selectedValG4Code = "5380";
                                    break;
                                case 13://-01:00
                                    selectedValG4Code = "5045";
                                    break;
                                case 14://+00:00
                                    selectedValG4Code = "5046";
                                    break;
                                case 15://+01:00
                                    selectedValG4Code = "5047";
                                    break;
                                case 16://+02:00
                                    selectedValG4Code = "5048";
                                    break;
                                case 17://+03:00
                                    selectedValG4Code = "5049";
                                    break;
                                case 18://+03:30
                                    selectedValG4Code = "5050";
                                    break;
                                case 19://+04:00
                                    selectedValG4Code = "5063";
                                    break;
                                case 20://+04:30
                                    selectedValG4Code = "5051";
                                    break;
                                case 21://+05:00
                                    selectedValG4Code = "5064";
                                    break;
                                case 22://+05:30
                                    selectedValG4Code = "5052";
                                    break;
                                case 23://+05:45
                                    selectedValG4Code = "5065";
                                    break;
                                case 24://+06:00
                                    selectedValG4Code = "5066";
                                    break;
                                case 25://+06:30
                                    selectedValG4Code = "5053";
                                    break;
                                case 26://+07:00
                                    selectedValG4Code = "5067";
                                    break;
                                case 27://+07:30
                                    selectedValG4Code = "5381";
                                    break;
                                case 28://+08:00
                                    selectedValG4Code = "5054";
                                    break;
                                case 29://+08:45
                                    selectedValG4Code = "5382";
                                    break;
                                case 30://+09:00
                                    selectedValG4Code = "5055";
                                    break;
                                case 31://+09:30
                                    selectedValG4Code = "5056";
                                    break;
                                case 32://+10:00
                                    selectedValG4Code = "5068";
                                    break;
                                case 33://+10:30
                                    selectedValG4Code = "5057";
                                    break;
                                case 34://+11:00
                                    selectedValG4Code = "5383";
                                    break;
                                case 35://+12:00
                                    selectedValG4Code = "5058";
                                    break;
                                case 36://+13:00
                                    selectedValG4Code = "5059";
                                    break;
                                case 37://+13:45
                                    selectedValG4Code = "5060";
                                    break;
                                case 38://+14:00
                                    selectedValG4Code = "5384";
                                    break;
                                // An integer outside 0 to 38 returns 5047 straight away with a
                                // null value string, instead of reaching the return of 32 below.
                                default:
                                    //should not be this
                                    return 5047;
                            }
                        }
                        return 32;
                    //PT_PRI_VRMS
                    case StandardConfigurationEnum.PT_PRI_VRMS:
                        return 24;
                    //PT_SEC_VRMS
                    case StandardConfigurationEnum.PT_SEC_VRMS:
                        return 25;
                    //EN_EMISSION
                    case StandardConfigurationEnum.EN_EMISSION:
                        return 224;
                    //LDEV_VTHD_THR
                    case StandardConfigurationEnum.LDEV_VTHD_THR:
                        return 179;
                    // Any standard enum not listed has no JSON code, so GetJsonCodes leaves it
                    // out.
                    default:
                        return -1;
                }
            }
            else if (item is CustomConfiguration)
            {
                var cusConf = item as CustomConfiguration;
                CustomConfigurationEnum outVal;
                // The text may name an enum member or hold its number; text that parses as neither
                // skips the switch and falls through to the final -1.
                if (Enum.TryParse<CustomConfigurationEnum>(cusConf.ParameterCode, out outVal))
                {
                    switch (outVal)
                    {
                        // These custom settings are recognized but have no JSON code; break leaves
                        // the switch and the method ends with -1, the same as an unknown setting.
                        case CustomConfigurationEnum.ChannelWeight:
                        case CustomConfigurationEnum.ChannelDevicePhase:
                        case CustomConfigurationEnum.ChannelDevicePod:
                        case CustomConfigurationEnum.ChannelYds7:
                        case CustomConfigurationEnum.ChannelYds8:
                        case CustomConfigurationEnum.ChannelYds9:
                        case CustomConfigurationEnum.ChannelYds10:
                        case CustomConfigurationEnum.ChannelYds11:
                        case CustomConfigurationEnum.ChannelYds12:
                        case CustomConfigurationEnum.ChannelYds13:
                        case CustomConfigurationEnum.ChannelYds14:
                        case CustomConfigurationEnum.ChannelYds15:
                        case CustomConfigurationEnum.ChannelYds16:
                        case CustomConfigurationEnum.START_SEVERITY_THR:
                        case CustomConfigurationEnum.MIN_THRESH:
                        case CustomConfigurationEnum.MAX_THRESH:
                        case CustomConfigurationEnum.MIN_VRMS_THRESH:
                        case CustomConfigurationEnum.SWELL_THR:
                        case CustomConfigurationEnum.SWELL_DUR:
                        case CustomConfigurationEnum.SARC_THRESH:
                        case CustomConfigurationEnum.IMPULSE_NOM_V:
                        case CustomConfigurationEnum.IMPULSE_NOM_F:
                        case CustomConfigurationEnum.IMPULSE_NOM_T:
                        case CustomConfigurationEnum.CT_PRI_IRMS:
                        case CustomConfigurationEnum.CT_SEC_IRMS:
                        case CustomConfigurationEnum.Channel_FlickerFactor:
                            {
                                break;
                            }
                        //Impling
                        case CustomConfigurationEnum.Impling:
                            bool impValue;
                            // The selected value must be "true" or "false", case-insensitively, as
                            // bool.TryParse expects. true gives "5021", false gives "5020", and
                            // anything else leaves the value string null. The other boolean
                            // settings below follow the same rule.
                            if (bool.TryParse(selectedValPQZCode, out impValue))
                            {
                                selectedValG4Code = impValue ? "5021" : "5020";
                            }
                            return 111;
                        //IS_dip1 -> Vdev type
                        case CustomConfigurationEnum.IsDip1:
                            bool IsDip1R;
                            if (bool.TryParse(selectedValPQZCode, out IsDip1R))
                            {
                                selectedValG4Code = IsDip1R ? "5021" : "5020";
                            }
                            return 81;
                        //DIF THRESHOLD
                        case CustomConfigurationEnum.DIF_THRESHOLD:
                            return 83;
                        //DIF DUR
                        case CustomConfigurationEnum.DIF_DUR:
                            return 84;
                        //Enable Frequency Control Override
                        case CustomConfigurationEnum.EnableFrequencyControlOverride:
                            bool IsFrequencyR;
                            if (bool.TryParse(selectedValPQZCode, out IsFrequencyR))
                            {
                                selectedValG4Code = IsFrequencyR ? "5021" : "5020";
                            }
                            return 91;
                        //FLUCT_BIN_LOWTHR
                        case CustomConfigurationEnum.FLUCT_BIN_LOWTHR:
                            return 88;
                        //FLUCT_BIN_HIGHTHR
                        case CustomConfigurationEnum.FLUCT_BIN_HIGHTHR:
                            return 89;
                        //Split Mode
                        case CustomConfigurationEnum.SplitMode:
                            // Unlike the boolean cases, byte.Parse is used, so non-numeric text or
                            // a number above 255 throws to the caller. Values 0 to 5 map to the
                            // codes that GetFileCapacityFromJsonCode reverses, and 6 to 255 leave
                            // the value string null.
                            if (selectedValPQZCode != null)
                            {
                                byte r8 = byte.Parse(selectedValPQZCode);
                                switch (r8)
                                {
                                    case 0:
                                        selectedValG4Code = "5144";
                                        break;
                                    case 1:
                                        selectedValG4Code = "5145";
                                        break;
                                    case 2:
                                        selectedValG4Code = "5146";
                                        break;
                                    case 3:
                                        selectedValG4Code = "5147";
                                        break;
                                    case 4:
                                        selectedValG4Code = "5148";
                                        break;
                                    case 5:
                                        selectedValG4Code = "5265";
                                        break;
                                }
                            }
                            return 224;
                        //PQZIP Mode
                        case CustomConfigurationEnum.G4_PQZIP_MODE:
                            if (selectedValPQZCode != null)
                            {
                                // Same parsing rule as SplitMode: 0 gives "5149", 1 gives "5150",
                                // other bytes leave null, and unparsable text throws.
                                var r14 = byte.Parse(selectedValPQZCode);
                                switch (r14)
                                {
                                    case 0:
                                        selectedValG4Code = "5149";
                                        break;
                                    case 1:
                                        selectedValG4Code = "5150";
                                        break;
                                }
                            }
                            return 179;
                        //LINK_FREQ
                        case CustomConfigurationEnum.LINK_FREQ:
                            return 98;
                        //NETWORK_VTHD_THRESH
                        case CustomConfigurationEnum.NETWORK_VTHD_THRESH:
                            return 105;
                        //EnablePFMeteringMode
                        case CustomConfigurationEnum.EnablePFMeteringMode:
                            // Same true/false translation as the other boolean settings; only the
                            // returned code differs.
                            bool IsPFMetering;
                            if (bool.TryParse(selectedValPQZCode, out IsPFMetering))
                            {
                                selectedValG4Code = IsPFMetering ? "5021" : "5020";
                            }
                            return 1255;
                        //BlockPQZipFileWriting
                        case CustomConfigurationEnum.BlockPQZipFileWriting:
                            bool IsBlockPQZipFileWriting;
                            if (bool.TryParse(selectedValPQZCode, out IsBlockPQZipFileWriting))
                            {
                                selectedValG4Code = IsBlockPQZipFileWriting ? "5021" : "5020";
                            }
                            return 4800;
                        //AbsoluteSymmetricalCalculation
                        case CustomConfigurationEnum.AbsoluteSymmetricalCalculation:
                            return 207;
                        //TransientLogicBlockingTimeMilliseconds
                        case CustomConfigurationEnum.TransientLogicBlockingTimeMilliseconds:
                            return 4386;
                        //Channel_Unit
                        case CustomConfigurationEnum.Channel_Unit:
                            return 4714;
                        case CustomConfigurationEnum.Channel_Label1:
                            return 4717;
                        case CustomConfigurationEnum.Channel_Label2:
                            return 4720;
                        case CustomConfigurationEnum.Channel_Label1_Description:
                            return 4684;
                        case CustomConfigurationEnum.Channel_Label2_Description:
                            return 4687;

                        // A parsed custom enum with no case here gets no JSON code.
                        default:
                            return -1;
                    }
                }
            }

            // Reached by custom items whose code doesn't parse, by the recognized-but-unmapped
            // group above, and by any configuration type other than standard or custom.
            return -1;
        }
    }
}
