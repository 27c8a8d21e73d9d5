/*
 * Turns the text of stored configuration entries into objects. Parameter names become standard,
 * channel, event, network, feeder or custom configuration objects, and typed value strings become
 * BaseValue instances. Times, time spans and task/compliance codes are converted to and from text.
 * A name is decoded by taking an optional numeric suffix (_CH_n, _EV_n, _NET_n, _FEEDER_n) off a
 * base name and looking the base name up in StandardConfigurationEnum; names without the STD_
 * prefix go on to the FENROBEXType overload. GetConfigurationValue dispatches on the type to a
 * parser, using ConvertStringToPQZDateTime for time values, and BuildConfigurationValues applies
 * it to an array. The methods share only the constants, regexes and static separator fields, so
 * they need no call order.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FENROBEX.Data.Configurations.Utilities
{
    /// <summary>
    /// This is utilities class that has the ability: 
    /// to convert from string to object in the FENROBEX system the currespondent data as in all the options are here
    /// </summary>
    public static class ConfigurationParametersUtils
    {
        #region Consts
        /// <summary>
        /// the postfix of the channel configuration
        /// </summary>
        private const string CHANNEL_CONFIGURATION_POSTFIX = "_CH_";
        /// <summary>
        /// the postfix of the network configuration
        /// </summary>
        private const string NETWORK_CONFIGURATION_POSTFIX = "_NET_";
        /// <summary>
        /// the postfix of the the site feeder configuration
        /// </summary>
        private const string FEEDER_CONFIGURATION_POSTFIX = "_FEEDER_";
        /// <summary>
        /// the header of common configuration
        /// </summary>
        public static string COMMON_CONFIGURATIONS = "CommonConfigurations#0";
        /// <summary>
        /// the separator between headers
        /// </summary>
        public static char HEADERS_SEPARATOR = '#';
        #endregion Consts

        #region Regex
        /// <summary>
        /// "_NET_+" matches "_NET" followed by one or more underscores, and the digits must end the
        /// name: STD_A_NET_7 matches, STD_A_NET_7x does not. Channel names are detected with a
        /// plain Contains instead, so their number need not be checked this way first.
        /// </summary>
        private static Regex NETWORK_CONFIGURATION_REGX = new Regex("_NET_+(\\d+)$");
        /// <summary>
        /// Same shape as the network pattern: "_FEEDER" followed by one or more underscores and
        /// trailing digits.
        /// </summary>
        private static Regex FEEDER_CONFIGURATION_REGX = new Regex("_FEEDER_+(\\d+)$");
        #endregion //Regex

        #region Public Methods
        /// <summary>
        /// Get a ConfigurationParameterBase Object accordingly to its name 
        /// </summary>
        /// <exception cref="Exception"/>
        /// <param name="parameterName">the parameter name which will be in the configuration name ("STD_" + "STD_EnumName **+ _CH_{ChannelNumber}"**</param>
        /// <param name="parameterTypeStr">the the type which was param like "BOOL" if the name is custom and therefore the type is mandatory</param>
        /// <returns></returns>
        public static ConfigurationParameterBase GetConfigurationBase(string parameterName, string parameterTypeStr = null)
        {
            // A null or empty name is rejected at once with a plain System.Exception, the same
            // exception type this method uses for each failure it raises itself.
            if (string.IsNullOrEmpty(parameterName))
            {
                throw new System.Exception("Parameter name is missing");
            }
            // Each suffix number stays 0 unless its branch parses one, and the return step treats
            // 0 as no suffix, so a name such as STD_X_CH_0 comes back as the plain standard
            // configuration.
            uint channelNumber = 0;
            uint networkNumber = 0;
            uint feederNumber = 0;
            uint eventNumber = 0;
            // Events are chosen by this flag rather than by a non-zero number, so event number 0
            // still yields an EventConfiguration.
            bool isEvent = false;
            // check if std channel configuration
            if (parameterName.StartsWith("STD_"))
            {
                // The channel suffix is found anywhere in the name and is tested before the event,
                // network and feeder forms, so a name holding _CH_ and another suffix is decoded
                // as a channel.
                if (parameterName.Contains(ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX))
                {
                    // handle channel parameters
                    // remove parameters name
                    var parsSTR = parameterName.Substring(4);
                    // Worked example: for STD_FOO_CH_3, parsSTR is FOO_CH_3, the base name becomes
                    // STD_FOO and the text after the first _CH_ is 3. Only the first _CH_ counts,
                    // so STD_A_CH_B_CH_2 leaves B_CH_2 to convert, which throws.
                    parameterName = "STD_" + parsSTR.Substring(0, parsSTR.IndexOf(ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX));
                    parsSTR = parsSTR.Substring(parsSTR.IndexOf(ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX) + ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX.Length);
                    // save channelname
                    string channNUm = parsSTR;
                    // convert to int
                    try
                    {
                        // Convert.ToUInt32 throws for non-digits, for empty text (STD_FOO_CH_),
                        // for negatives and for values above uint.MaxValue. Any such error is
                        // rethrown as a plain Exception without the inner cause.
                        channelNumber = System.Convert.ToUInt32(channNUm);
                    }
                    catch
                    {
                        throw new System.Exception("The channel number in the channel configuration name cont be converted to integer");
                    }
                }
                else if (parameterName.StartsWith("STD_EV_"))
                {
                    // handle event
                    int lastEVIndex = parameterName.LastIndexOf("_EV_");
                    // The event number is whatever follows the last _EV_, so STD_EV_NAME_EV_2
                    // gives 2 and base name STD_EV_NAME. With a single _EV_, as in STD_EV_5, the
                    // base name is cut down to STD.
                    string eventString = parameterName.Substring(lastEVIndex + "_EV_".Length, parameterName.Length - lastEVIndex - "_EV_".Length);
                    // When the tail is not a uint, the name is kept whole and isEvent stays false,
                    // so the full name goes to the enum lookup as an ordinary standard parameter.
                    if (uint.TryParse(eventString, out eventNumber))
                    {
                        // remove the event number
                        parameterName = parameterName.Substring(0, parameterName.Length - eventString.Length - "_EV_".Length);
                        // mark that an event config
                        isEvent = true;
                    }
                }
                else if (NETWORK_CONFIGURATION_REGX.IsMatch(parameterName))
                {
                    // handle network parameters
                    // remove parameters name
                    var parsSTR = parameterName.Substring(4);
                    // Same split as the channel case, on the first _NET_: STD_LINE_NET_2 gives
                    // base STD_LINE and number 2. The regex accepts extra underscores
                    // (STD_LINE_NET__2), but here they stay in the number text and the conversion
                    // throws.
                    parameterName = "STD_" + parsSTR.Substring(0, parsSTR.IndexOf(ConfigurationParametersUtils.NETWORK_CONFIGURATION_POSTFIX));
                    parsSTR = parsSTR.Substring(parsSTR.IndexOf(ConfigurationParametersUtils.NETWORK_CONFIGURATION_POSTFIX) + ConfigurationParametersUtils.NETWORK_CONFIGURATION_POSTFIX.Length);
                    // save network number
                    string netNum = parsSTR;
                    // convert to int
                    try
                    {
                        networkNumber = System.Convert.ToUInt32(netNum);
                    }
                    catch
                    {
                        throw new System.Exception("The network number in not uint");
                    }
                }
                else if (FEEDER_CONFIGURATION_REGX.IsMatch(parameterName))
                {
                    // handle feeder parameters
                    // remove parameters name
                    var parsSTR = parameterName.Substring(4);
                    // STD_LINE_FEEDER_4 gives base STD_LINE and feeder 4. The result is later
                    // built as a NetworkFeederConfiguration with the network flag false.
                    parameterName = "STD_" + parsSTR.Substring(0, parsSTR.IndexOf(ConfigurationParametersUtils.FEEDER_CONFIGURATION_POSTFIX));
                    parsSTR = parsSTR.Substring(parsSTR.IndexOf(ConfigurationParametersUtils.FEEDER_CONFIGURATION_POSTFIX) + ConfigurationParametersUtils.FEEDER_CONFIGURATION_POSTFIX.Length);
                    // save feeder number
                    string feedNum = parsSTR;
                    // convert to int
                    try
                    {
                        feederNumber = System.Convert.ToUInt32(feedNum);
                    }
                    catch
                    {
                        throw new System.Exception("The feeder number in not uint");
                    }
                }
                StandardConfigurationEnum confenum;
                // The stripped base name must match a StandardConfigurationEnum member exactly,
                // since this parse is case-sensitive; otherwise the STD_ name is rejected below.
                if (System.Enum.TryParse(parameterName, out confenum))
                {
                    // A new StandardConfiguration is built from the mapping's entry for the enum,
                    // and the cast throws if that entry is not a StandardConfiguration. The
                    // wrappers below receive this new object, not the mapping's entry.
                    StandardConfiguration ans = new StandardConfiguration((StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(confenum));
                    // Only one suffix branch above can run, so at most one wrapper applies. The
                    // network and feeder forms share NetworkFeederConfiguration and differ only in
                    // the boolean.
                    if (channelNumber != 0)
                    {
                        return new ChannelConfiguration(ans, channelNumber);
                    }
                    else if (isEvent)
                    {
                        return new EventConfiguration(ans, eventNumber);
                    }
                    else if (networkNumber != 0)
                    {
                        return new NetworkFeederConfiguration(ans, networkNumber, true);
                    }
                    else if (feederNumber != 0)
                    {
                        return new NetworkFeederConfiguration(ans, feederNumber, false);
                    }
                    else
                        return ans;
                }
                else
                {
                    // Reached when the base name, after any suffix is removed, is not an enum
                    // member, so the STD_ prefix is reserved for standard names.
                    throw new System.Exception("Custom parameter cant start with 'STD_' " + parameterName);
                }
            }
            else
            {
                // if not standard verify that a param type is supported
                if (string.IsNullOrEmpty(parameterTypeStr))
                {
                    // Standard members named without the "STD_" prefix (TASK_TEMP_FOLDER_590 ...)
                    // are written without a type, like every standard parameter, so their type
                    // comes from the standard mapping.
                    StandardConfiguration namedStandard = GetConfigurationBase(FENROBEXType.UNKNOWN, parameterName) as StandardConfiguration;
                    // If the cast gives null, the name is not taken as a standard one and, with no
                    // type string, it is rejected below.
                    if (namedStandard != null)
                    {
                        // The lookup ran with FENROBEXType.UNKNOWN as a placeholder, so the real
                        // type is copied from the standard mapping before returning.
                        namedStandard.ParameterType = StandardConfigurationMapping.Instance.GetParameterBase(namedStandard.ParameterEnum).ParameterType;
                        return namedStandard;
                    }
                    throw new System.Exception("ParameterType is missing");
                }
                FENROBEXType realType;
                // Enum.TryParse is case-sensitive here and also accepts digit text, so a number
                // string is taken as a FENROBEXType value even if no member has that number.
                if (!System.Enum.TryParse(parameterTypeStr, out realType))
                {
                    throw new System.Exception("The ParameterType '" + parameterTypeStr + "' not supported");
                }
                // Names without STD_ go through the typed overload, which can still recognise an
                // enum name followed by a suffix.
                return GetConfigurationBase(realType, parameterName);
            }
        }

        /// <summary>
        /// returns the header without the index of the header
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public static string GetHeaderName(string header)
        {
            // Example: CommonConfigurations#0 gives CommonConfigurations. Text with no # is
            // returned whole, and null or empty gives an empty string.
            if (string.IsNullOrEmpty(header))
            {
                return string.Empty;
            }
            string[] heads = header.Split(HEADERS_SEPARATOR);
            if (heads.Length == 0)
            {
                return header;
            }
            else
                return heads[0];
        }
        /// <summary>
        /// decode from string custom configuration in the DB to a concrete configuration base depend on the configurationvalue is FENROBEX
        /// </summary>
        /// <param name="confName">the configuration name</param>
        /// <param name="conftype">the configuration type</param>
        /// <returns></returns>
        public static ConfigurationParameterBase GetConfigurationBase(FENROBEXType conftype, string confName)
        {
            // Unlike the string overload, no STD_ prefix is removed: the text before the suffix is
            // compared with the enum names as it stands. A null confName throws
            // NullReferenceException at the first Contains.
            bool isCHConf = false;
            bool isNETConf = false;
            bool isFeederConf = false;
            uint chnanelConf = 0;
            uint networkConf = 0;
            uint feeder = 0;
            string chNameToCheck = confName;
            if (confName.Contains(ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX))
            {
                isCHConf = true;
                int channericSTRIndex = confName.IndexOf(ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX);
                chNameToCheck = chNameToCheck.Remove(channericSTRIndex);
                // Example: FOO_CH_12 gives chNameToCheck FOO and channel 12. A tail that is not a
                // uint (FOO_CH_x, or FOO_CH_1_CH_2 whose tail is 1_CH_2) silently leaves the
                // number 0, where the string overload throws.
                uint.TryParse(confName.Substring(channericSTRIndex + ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX.Length, confName.Length - channericSTRIndex - ConfigurationParametersUtils.CHANNEL_CONFIGURATION_POSTFIX.Length), out chnanelConf);
            }
            else if (NETWORK_CONFIGURATION_REGX.IsMatch(confName))
            {
                isNETConf = true;
                int channericSTRIndex = confName.IndexOf(ConfigurationParametersUtils.NETWORK_CONFIGURATION_POSTFIX);
                chNameToCheck = chNameToCheck.Remove(channericSTRIndex);
                // The regex needs trailing digits but the split uses the first _NET_. Extra
                // underscores such as A_NET__5 therefore make TryParse fail, and the number stays
                // 0.
                uint.TryParse(confName.Substring(channericSTRIndex + ConfigurationParametersUtils.NETWORK_CONFIGURATION_POSTFIX.Length, confName.Length - channericSTRIndex - ConfigurationParametersUtils.NETWORK_CONFIGURATION_POSTFIX.Length), out networkConf);
            }
            else if (FEEDER_CONFIGURATION_REGX.IsMatch(confName))
            {
                isFeederConf = true;
                int channericSTRIndex = confName.IndexOf(ConfigurationParametersUtils.FEEDER_CONFIGURATION_POSTFIX);
                chNameToCheck = chNameToCheck.Remove(channericSTRIndex);
                // Feeder suffixes are decoded the same way, and only when neither a channel nor a
                // network suffix was found.
                uint.TryParse(confName.Substring(channericSTRIndex + ConfigurationParametersUtils.FEEDER_CONFIGURATION_POSTFIX.Length, confName.Length - channericSTRIndex - ConfigurationParametersUtils.FEEDER_CONFIGURATION_POSTFIX.Length), out feeder);
            }
            StandardConfigurationEnum standardEnum;
            uint number;
            ConfigurationParameterBase resultConfiguration;
            // Enum.TryParse accepts digit strings, so the uint check stops a base such as 5 from
            // being read as an enum value. Such names, and any non-member, become custom
            // configurations that keep the whole name, suffix included (FOO_CH_2).
            if (System.Enum.TryParse(chNameToCheck, out standardEnum) && !uint.TryParse(chNameToCheck, out number))
            {
                // standard parameter
                if (isCHConf)
                {
                    // Here a channel number of 0 still produces a ChannelConfiguration, because
                    // the flag decides, not the number.
                    resultConfiguration = new ChannelConfiguration(standardEnum, conftype, chnanelConf);
                }
                else if (isNETConf)
                {
                    resultConfiguration = new NetworkFeederConfiguration(standardEnum, conftype, networkConf, true);
                }
                else if (isFeederConf)
                {
                    resultConfiguration = new NetworkFeederConfiguration(standardEnum, conftype, feeder, false);
                }
                else
                    resultConfiguration = new StandardConfiguration(standardEnum, conftype);
            }
            else
            {
                // not a standard
                resultConfiguration = new CustomConfiguration(confName, conftype);
            }
            return resultConfiguration;
        }
        /// <summary>
        /// decode from string custom configuration in the DB to a concrete configurationvalue of the FENROBEX according to the configurationtype
        /// </summary>
        /// <exception cref="System.NotSupportedException"/>
        /// <param name="fenrobexTypeString">the configuration type string</param>
        /// <param name="confValue">the configuration value string</param>
        /// <returns></returns>
        public static BaseValue GetConfigurationValue(string fenrobexTypeString, string confValue)
        {
            if (string.IsNullOrEmpty(fenrobexTypeString))
            {
                throw new System.ArgumentNullException(fenrobexTypeString);
            }
            FENROBEXType conftype;
            // Parsing is case-sensitive and accepts digit text, as in the type lookup of
            // GetConfigurationBase.
            if (!System.Enum.TryParse(fenrobexTypeString, out conftype))
            {
                throw new System.Exception("The ParameterType '" + fenrobexTypeString + "' not supported");
            }
            else
            {
                return GetConfigurationValue(conftype, confValue);
            }
        }
        /// <summary>
        /// decode from string custom configuration in the DB to a concrete configurationvalue of the FENROBEX according to the configurationtype
        /// </summary>
        /// <exception cref="System.NotSupportedException"/>
        /// <param name="conftype">the configuration type</param>
        /// <param name="confValue">the configuration value string</param>
        /// <returns></returns>
        public static BaseValue GetConfigurationValue(FENROBEXType conftype, string confValue)
        {
            // Null text gives NoValue for any type. Empty text or the NoValue marker gives NoValue
            // for every type except STRING, which keeps them as literal strings. List and XML are
            // not exempt, so an empty List or XML setting becomes NoValue.
            if (((conftype != FENROBEXType.STRING) && (string.IsNullOrEmpty(confValue) ||
                confValue.Equals(NoValue.NO_VALUE_STRING))) || confValue == null)
            {
                return new NoValue(conftype);
            }
            switch (conftype)
            {
                case FENROBEXType.BOOL:
                    bool val;
                    // bool.TryParse accepts True or False in any letter case, with surrounding
                    // whitespace. The texts 0 and 1 are accepted too, and anything else throws
                    // NotSupportedException.
                    if (!bool.TryParse(confValue, out val))
                    {
                        switch (confValue)
                        {
                            case "0":
                                val = false;
                                break;
                            case "1":
                                val = true;
                                break;
                            default:
                                throw new System.NotSupportedException("Not Support boolean value : " + confValue);
                        }
                    }
                    return new FENROBEXValue<bool>(val, conftype);
                case FENROBEXType.REAL8:
                    // Numeric types use Parse with the invariant culture, so the decimal point is
                    // '.'. Bad or out-of-range text throws FormatException or OverflowException
                    // instead of yielding NoValue.
                    return new FENROBEXValue<double>(double.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.REAL4:
                    return new FENROBEXValue<float>(float.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                // INT1 and UINT1 are both read into a byte, so either accepts only 0 to 255.
                case FENROBEXType.INT1:
                    return new FENROBEXValue<byte>(byte.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.UINT1:
                    return new FENROBEXValue<byte>(byte.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.INT2:
                    return new FENROBEXValue<System.Int16>(System.Int16.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.UINT2:
                    return new FENROBEXValue<ushort>(System.UInt16.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.INT4:
                    return new FENROBEXValue<System.Int32>(System.Int32.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.UINT4:
                    //added condition to handle -1 the legacy code in C# did not convert MaxInt correctly so this is a patch for that
                    if (confValue == "-1" || confValue == int.MaxValue.ToString())
                    {
                        confValue = "0";
                    }
                    return new FENROBEXValue<uint>(uint.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.INT8:
                    return new FENROBEXValue<long>(long.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.UINT8:
                    return new FENROBEXValue<ulong>(ulong.Parse(confValue, CultureInfo.InvariantCulture), conftype);
                case FENROBEXType.PQZTIME:
                    // PQZTIME text must follow the exact layout that ConvertStringToPQZDateTime
                    // reads, or an ArgumentException is thrown.
                    return new FENROBEXValue<PQZDateTime>(ConvertStringToPQZDateTime(confValue), conftype);
                // A List setting's value is the chosen item's text (the writers write it as text), an XML
                // setting's value is its XML text.
                case FENROBEXType.List:
                case FENROBEXType.XML:
                case FENROBEXType.STRING:
                    return new FENROBEXValue<string>(confValue, conftype);
                case FENROBEXType.VSTRING:
                    // VSTRING keeps empty pieces, so a trailing separator adds an empty string
                    // element.
                    var valuesString = confValue.Split(ListValuesContainer<string>.SEPERATOR);
                    return new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(new List<string>(valuesString)), conftype);
                case FENROBEXType.VINT1:
                    {
                        // Each numeric vector type splits the text on its container's separator
                        // and parses every piece with the invariant culture. One bad or empty
                        // piece, for example from a trailing separator, throws, and no partial
                        // list is returned.
                        var valuesVINT = confValue.Split(ListValuesContainer<byte>.SEPERATOR);
                        List<byte> listValues = new List<byte>(valuesVINT.Length);
                        foreach (var confval in valuesVINT)
                        {
                            listValues.Add(System.Byte.Parse(confval, CultureInfo.InvariantCulture));
                        }
                        return new FENROBEXValue<ListValuesContainer<byte>>(new ListValuesContainer<byte>(listValues), conftype);
                    }
                case FENROBEXType.VINT4:
                    {
                        var valuesVINT = confValue.Split(ListValuesContainer<int>.SEPERATOR);
                        List<int> listValues = new List<int>(valuesVINT.Length);
                        foreach (var confval in valuesVINT)
                        {
                            listValues.Add(int.Parse(confval, CultureInfo.InvariantCulture));
                        }
                        return new FENROBEXValue<ListValuesContainer<int>>(new ListValuesContainer<int>(listValues), conftype);
                    }
                case FENROBEXType.VUINT2:
                    {
                        var valuesVINT = confValue.Split(ListValuesContainer<ushort>.SEPERATOR);
                        List<ushort> listValues = new List<ushort>(valuesVINT.Length);
                        foreach (var confval in valuesVINT)
                        {
                            listValues.Add(ushort.Parse(confval, CultureInfo.InvariantCulture));
                        }
                        return new FENROBEXValue<ListValuesContainer<ushort>>(new ListValuesContainer<ushort>(listValues), conftype);
                    }
                case FENROBEXType.VUINT4:
                    {
                        var valuesVUINT = confValue.Split(ListValuesContainer<uint>.SEPERATOR);
                        List<uint> listValues = new List<uint>(valuesVUINT.Length);
                        foreach (var confval in valuesVUINT)
                        {
                            listValues.Add(uint.Parse(confval, CultureInfo.InvariantCulture));
                        }
                        return new FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(listValues), conftype);
                    }
                case FENROBEXType.VREAL4:
                    {
                        var valuesVREAL = confValue.Split(ListValuesContainer<float>.SEPERATOR);
                        List<float> listValues = new List<float>(valuesVREAL.Length);
                        foreach (var confval in valuesVREAL)
                        {
                            listValues.Add(float.Parse(confval, CultureInfo.InvariantCulture));
                        }
                        return new FENROBEXValue<ListValuesContainer<float>>(new ListValuesContainer<float>(listValues), conftype);
                    }
                case FENROBEXType.VREAL8:
                    {
                        var valuesVREAL = confValue.Split(ListValuesContainer<double>.SEPERATOR);
                        List<double> listValues = new List<double>(valuesVREAL.Length);
                        foreach (var confval in valuesVREAL)
                        {
                            listValues.Add(double.Parse(confval, CultureInfo.InvariantCulture));
                        }
                        return new FENROBEXValue<ListValuesContainer<double>>(new ListValuesContainer<double>(listValues), conftype);
                    }
                case FENROBEXType.VINT8:
                    {
                        var valuesVINT8 = confValue.Split(ListValuesContainer<long>.SEPERATOR);
                        List<long> listValues = new List<long>(valuesVINT8.Length);
                        foreach (var confval in valuesVINT8)
                        {
                            listValues.Add(long.Parse(confval, CultureInfo.InvariantCulture));
                        }
                        return new FENROBEXValue<ListValuesContainer<long>>(new ListValuesContainer<long>(listValues), conftype);
                    }
                default:
                    // UNKNOWN, and any other type without a case above, throws
                    // NotSupportedException.
                    throw new System.NotSupportedException("Not Support Type : " + conftype.ToString());
            }
        }

        /// <summary>
        /// parses confValue according to the type given and returns a corresponding BaseValue
        /// </summary>
        /// <exception cref="System.NotSupportedException"/>
        /// <param name="conftype">the configuration type</param>
        /// <param name="values">The values of the configuration</param>
        /// <returns></returns>
        public static List<BaseValue> BuildConfigurationValues(FENROBEXType conftype, string[] values)
        {
            // Results line up one to one with the input, in order. A null entry becomes NoValue,
            // and the first entry that fails to parse aborts the whole call. A null array throws
            // in the foreach.
            var configurationValues = new List<BaseValue>();
            foreach (var strValue in values)
            {
                BaseValue parsedValue = GetConfigurationValue(conftype, strValue);
                configurationValues.Add(parsedValue);
            }
            return configurationValues;
        }

        /// <summary>
        /// Converts a dictionary containing ConfigurationParameterBase as keys and ConfigurationValueAndTimes as values to a 
        /// dictionary containing PQZDateTime as keys and ConfigurationParameterAndValueContainer as value 
        /// Every ConfigurationParameterBase with its list of times will add an entry to a ConfigurationParameterAndValueContainer
        /// with all ConfigurationParameterBase that are set by the same time
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> ConvertParamAndValuesToTimeAndParams(Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> parameters)
        {
            // Each value's StartTime becomes a PQZDateTime key, and entries whose keys compare
            // equal share one container, so the result is indexed by time instead of by parameter.
            // Every pair is given status OK.
            var trendTimeAndParamValuesData = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            foreach (var kvp in parameters) //looping all configurations and their value ans start time
            {
                foreach (var confValAndTime in kvp.Value) //looping all values and times configurations 
                {
                    var dateTimeKey = new PQZDateTime(confValAndTime.StartTime);
                    var paramAndValues = new ConfigurationParameterAndValue(kvp.Key, confValAndTime.Value, FENROBEX.Data.Common.PQZStatus.OK);
                    // Grouping depends on PQZDateTime equality and hashing. A parameter with two
                    // values at the same start time adds two entries to the same container.
                    if (trendTimeAndParamValuesData.ContainsKey(dateTimeKey))
                    {
                        trendTimeAndParamValuesData[dateTimeKey].Add(paramAndValues);
                    }
                    else
                    {
                        // A time not seen yet starts a new container seeded with this single pair.
                        var lls = new List<ConfigurationParameterAndValue>();
                        {
                            lls.Add(paramAndValues);
                        };
                        var container = new ConfigurationParameterAndValueContainer(lls);
                        trendTimeAndParamValuesData.Add(dateTimeKey, container);
                    }
                }
            }
            return trendTimeAndParamValuesData;
        }

        /// <summary>
        /// Example: code ABC and a Guid give ABC$ followed by the Guid in its default hyphenated
        /// form. ParseTaskIDAndCompliance reverses this.
        /// </summary>
        public static string TaskIDAndComplianceTostring(string compCode, System.Guid taskId)
        {
            return compCode + '$' + taskId.ToString();
        }
        /// <summary>
        /// Returns false for null or empty text, for text without '$', and when the second part is
        /// not a Guid; compCode keeps its value even when the Guid fails. Only the first two
        /// '$'-separated parts are read, so a code that itself contains '$' does not round trip.
        /// </summary>
        public static bool ParseTaskIDAndCompliance(string codeAdnId, out string compCode, out System.Guid taskId)
        {
            compCode = string.Empty;
            taskId = System.Guid.Empty;
            if (string.IsNullOrEmpty(codeAdnId))
            {
                return false;
            }
            var strs = codeAdnId.Split('$');
            if (strs.Length < 2)
            {
                return false;
            }
            compCode = strs[0];
            if (!System.Guid.TryParse(strs[1], out taskId))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Converts a string in form of 2012-09-24T16:19:05.000123067Z 
        /// that represents a time to PQZDateTime
        /// </summary>
        /// <exception cref="System.ArgumentException"/>
        /// <param name="timeStr">
        /// string in form of 2012-09-24T16:19:05.000123067Z 
        /// that represents a time
        /// </param>
        /// <returns>
        /// PQZDateTime that represents the time given in timeStr
        /// </returns>
        public static PQZDateTime ConvertStringToPQZDateTime(string timeStr)
        {
            // The text is consumed from the front: each part is cut up to its separator, parsed,
            // then removed together with that separator. Example: 2012-09-24T16:19:05.000123067Z
            // gives 2012, 9, 24, 16, 19 and 5, then 000, 123 and 067 as millis 0, micro 123 and
            // nano 67.
            int year, month, day, hour, minutes, seconds, millis, micro, nano;
            // A missing separator makes IndexOf return -1 and Substring throw
            // ArgumentOutOfRangeException, which is still an ArgumentException. Null text throws
            // NullReferenceException.
            string yearStr = timeStr.Substring(0, timeStr.IndexOf('-'));
            // int.TryParse also accepts a leading sign and surrounding whitespace, so such parts
            // pass this check.
            if (!int.TryParse(yearStr, out year))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            // IndexOf finds the part at position 0 because it was just taken from the front, so
            // Remove drops the part and the single separator after it.
            timeStr = timeStr.Remove(timeStr.IndexOf(yearStr), yearStr.Length + 1);//+1 to remove the '-'
            string monthStr = timeStr.Substring(0, timeStr.IndexOf('-'));
            if (!int.TryParse(monthStr, out month))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(monthStr), monthStr.Length + 1);//+1 to remove the '-'
            string dayStr = timeStr.Substring(0, timeStr.IndexOf('T'));
            if (!int.TryParse(dayStr, out day))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(dayStr), dayStr.Length + 1);//+1 to remove the 'T'
            string hourStr = timeStr.Substring(0, timeStr.IndexOf(':'));
            if (!int.TryParse(hourStr, out hour))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(hourStr), hourStr.Length + 1);//+1 to remove the ':'
            string minuteStr = timeStr.Substring(0, timeStr.IndexOf(':'));
            if (!int.TryParse(minuteStr, out minutes))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(minuteStr), minuteStr.Length + 1);//+1 to remove the ':'
            string secondsStr = timeStr.Substring(0, timeStr.IndexOf('.'));
            if (!int.TryParse(secondsStr, out seconds))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(secondsStr), secondsStr.Length + 1);//+1 to remove the '.'
            // The fraction must have at least nine digits, read as three groups of three. Fewer
            // digits make Substring throw ArgumentOutOfRangeException.
            string milliStr = timeStr.Substring(0, 3);
            if (!int.TryParse(milliStr, out millis))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(milliStr), milliStr.Length);
            string microStr = timeStr.Substring(0, 3);
            if (!int.TryParse(microStr, out micro))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(microStr), microStr.Length);
            string nanoStr = timeStr.Substring(0, 3);
            if (!int.TryParse(nanoStr, out nano))
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(nanoStr), nanoStr.Length);
            // After the nine digits only Z may remain, so extra digits or an offset such as +02:00
            // are rejected.
            if (timeStr != "Z")
            {
                throw new System.ArgumentException("Time is not in the expected format " +
                    "example : 2012-09-24T16:19:05.000123067Z");
            }
            return new PQZDateTime(year, month, day, hour, minutes, seconds, millis, micro, nano);
        }

        public static PQZTimeSpan ConvertStringInSecToPQZTimeSpan(string timeInSecSTR)
        {
            double time;
            // NumberStyles.Any with the invariant culture accepts forms such as 1.5, 1e3, 1,000
            // and (2). Example: 1.5 gives a span of 1.5 seconds.
            if (!double.TryParse(timeInSecSTR, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out time))
            {
                throw new System.ArgumentException("time cont be converted to double");
            }
            return PQZTimeSpan.FromSeconds(time);
        }

        /// <summary>
        /// Converts a PQZDateTime value to a string in form of 2012-09-24T16:19:05.000123067Z
        /// </summary>
        /// <param name="dateTime">PQZDateTime value</param>
        /// <returns>
        /// a string in form of 2012-09-24T16:19:05.000123067Z 
        /// </returns>
        public static string ConvertPQZDateTimeToString(PQZDateTime dateTime)
        {
            // The sub-second part is packed into nine digits: millis 0, micro 123 and nano 67 give
            // 123067, which the loop below pads to 000123067.
            double nanoAndMicro = dateTime.Millisecond * 1000000 + dateTime.Microsecond * 1000 + dateTime.Nanosecond;
            string nanoAndMicroStr = nanoAndMicro.ToString();
            for (; nanoAndMicroStr.Length < 9; nanoAndMicroStr = "0" + nanoAndMicroStr)
                ;
            // Date and time parts are not zero-padded, so 24 September 2012 16:19:05 is written
            // 2012-9-24T16:19:5 plus the fraction. ConvertStringToPQZDateTime still reads this,
            // because it splits on separators rather than on fixed widths.
            string timeString = dateTime.Year.ToString() + '-' + dateTime.Month.ToString() + '-' + dateTime.Day.ToString() +
                        'T' + dateTime.Hour.ToString() + ':' + dateTime.Minute.ToString() + ':' + dateTime.Second.ToString() + 
                        '.' + nanoAndMicroStr + 'Z';
            return timeString;
        }

        public static string ConvertPQZDateTimeToString(long dateTimeTicks)
        {
            // The ticks are wrapped in a PQZDateTime and then formatted the same way.
            return ConvertPQZDateTimeToString(new PQZDateTime(dateTimeTicks));
        }
        #endregion Public Methods
    }
}
