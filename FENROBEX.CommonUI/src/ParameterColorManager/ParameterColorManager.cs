/*
 * Keeps one shared set of chart colors for measurement parameters: a per-phase color table read
 * from and written to one XML template, and a custom per-parameter map read from and written to a
 * second XML file. GetColor asks the custom map first and falls back to the phase table after
 * reducing the parameter's phase to a base phase. Init sets both file paths and loads or creates
 * both files, so until it runs the phase table is empty and the save methods write nothing. The
 * SetColors overloads change memory and then rewrite the matching file. ParameterColorXmlUtils
 * does all XML reading and writing.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.CommonUI.Utils;
using Enum = System.Enum;

using System.Windows.Media;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

#endregion

namespace FENROBEX.CommonUI.ParameterColorManager
{
    /// <summary>
    /// Callers use the single instance from Instance, because the constructor is private.
    /// </summary>
    public class ParameterColorManager
    {
        #region Fields

        /// <summary>
        /// Base phase to color. It is empty after construction and is filled only by Init,
        /// InitByXmlString or SetColors, so phase lookups return nothing before one of these runs.
        /// </summary>
        private Dictionary<BasePhaseTypeEnum, Color> _colorByPhaseDictionary;
        /// <summary>
        /// Path of the phase template file, set by Init. While it is null, File.Create throws
        /// inside SaveTemplate and the empty catch swallows it.
        /// </summary>
        private string _fullFilePath;
        /// <summary>
        /// Path of the custom per-parameter file, set by Init and used by SaveCustomTemplate and
        /// ParseCustomFile.
        /// </summary>
        private string _fullFilePathCustom;
        private const string COLORS_TEMPLATE_FOLDER_NAME = "ParameterColors";
        private const string FILE_NAME = "ParameterColorTemplate.xml";
        private const string FILE_NAME_COLOR_PER_PARAM = "ColorPerParameterCustomTemplate.xml";
        /// <summary>
        /// Custom colors keyed per group, phase or channel and quantity. They take priority over
        /// the phase table in GetColor.
        /// </summary>
        private ParametersColorObect _colorByParamMap;
        /// <summary>
        /// Created once by the static constructor, so Instance is never null.
        /// </summary>
        private static ParameterColorManager _instance;

        #endregion Fields

        #region Properties

        public static ParameterColorManager Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Properties

        static ParameterColorManager()
        {
            _instance = new ParameterColorManager();
        }

        private ParameterColorManager()
        {
            // Only empty containers are created here. Defaults are loaded later by Init or by
            // InitByXmlString when it cannot parse its input.
            _colorByPhaseDictionary = new Dictionary<BasePhaseTypeEnum, Color>();
            _colorByParamMap = new ParametersColorObect();
        }

        /// <summary>
        /// Overwrites the entries for eleven base phases and leaves any other keys in the table as
        /// they are.
        /// </summary>
        private void LoadDefaultsPerPhase()
        {
            try
            {
                _colorByPhaseDictionary[BasePhaseTypeEnum.L1N] = Color.FromRgb(128, 0, 0);            // dark red
                _colorByPhaseDictionary[BasePhaseTypeEnum.L2N] = Color.FromRgb(0, 128, 0);            // dark green
                _colorByPhaseDictionary[BasePhaseTypeEnum.L3N] = Color.FromRgb(0, 0, 128);            // dark blue
                _colorByPhaseDictionary[BasePhaseTypeEnum.L12] = Color.FromRgb(128, 64, 0);           // brown
                _colorByPhaseDictionary[BasePhaseTypeEnum.L23] = Color.FromRgb(0, 192, 0);            // light green
                _colorByPhaseDictionary[BasePhaseTypeEnum.L31] = Color.FromRgb(0, 64, 128);           // blue gray
                _colorByPhaseDictionary[BasePhaseTypeEnum.LN] = Color.FromRgb(128, 128, 128);         // gray
                _colorByPhaseDictionary[BasePhaseTypeEnum.Frequency] = Color.FromRgb(177, 36, 213);
                _colorByPhaseDictionary[BasePhaseTypeEnum.Aux] = Color.FromRgb(64, 0, 0);             // very dark red
                _colorByPhaseDictionary[BasePhaseTypeEnum.Total] = Color.FromRgb(202, 105, 25);
                // This cyan matches the RegressionLine fallback that Init adds and the Aqua that
                // TryGetColorOfRegressionLine reports.
                _colorByPhaseDictionary[BasePhaseTypeEnum.RegressionLine] = Color.FromRgb(0, 255, 255);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// get color for specific parameter or null in case parameter cannot be colorized
        /// </summary>
        public Color? GetColor(MeasurementParameterBase baseParam)
        {
            // Any exception in the lookup is swallowed and turns into a null result.
            Color col;

            try
            {
                if (baseParam == null)
                    return null;

                // A custom color for this exact parameter wins over the phase color.
                Color? retVal = _colorByParamMap.GetColor(baseParam);
                if(retVal.HasValue)
                    return retVal;

                // Parameters that are not network feeder parameters, or whose phase is unmapped,
                // translate to None and count as not colorizable.
                var bphase = TranslatePhase(baseParam);
                if (bphase == BasePhaseTypeEnum.None)
                    return null;

                // A base phase missing from the table, for example before Init, falls through to
                // null.
                if (_colorByPhaseDictionary.TryGetValue(bphase, out col))
                    return col;
            }
            catch (Exception)
            {
            }

            return null;
        }

        public bool TryGetColorOfRegressionLine(out Color color)
        {
            // The out value is Aqua even when the method returns false, so callers always receive
            // a usable color.
            color = Colors.Aqua;
            Color col;
            if (_colorByPhaseDictionary.TryGetValue(BasePhaseTypeEnum.RegressionLine, out col))
            {
                color = col;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Many-to-one mapping. For example, Pb1, PSb1 and Push1 all become L12, and Neutral,
        /// Phase3Real and Phase3Imag all become Total. Any value not listed gives None.
        /// </summary>
        public static BasePhaseTypeEnum TranslatePhase(PhaseMeasurementEnum bphase)
        {
            switch (bphase)
            {
                case PhaseMeasurementEnum.Auxiliary:
                    return BasePhaseTypeEnum.Aux;
                case PhaseMeasurementEnum.Neutral:
                case PhaseMeasurementEnum.Phase3Real:
                case PhaseMeasurementEnum.Phase3Imag:
                    return BasePhaseTypeEnum.Total;
                case PhaseMeasurementEnum.Frequency:
                    return BasePhaseTypeEnum.Frequency;
                case PhaseMeasurementEnum.PNt:
                case PhaseMeasurementEnum.Pt:
                case PhaseMeasurementEnum.PSt:
                case PhaseMeasurementEnum.PNush:
                    return BasePhaseTypeEnum.LN;
                case PhaseMeasurementEnum.Pb1:
                case PhaseMeasurementEnum.PSb1:
                case PhaseMeasurementEnum.Push1:
                    return BasePhaseTypeEnum.L12;
                case PhaseMeasurementEnum.Pb2:
                case PhaseMeasurementEnum.PSb2:
                case PhaseMeasurementEnum.Push2:
                    return BasePhaseTypeEnum.L23;
                case PhaseMeasurementEnum.Pb3:
                case PhaseMeasurementEnum.PSb3:
                case PhaseMeasurementEnum.Push3:
                    return BasePhaseTypeEnum.L31;
                case PhaseMeasurementEnum.P1t:
                case PhaseMeasurementEnum.PS1t:
                    return BasePhaseTypeEnum.L1N;
                case PhaseMeasurementEnum.P2t:
                case PhaseMeasurementEnum.PS2t:
                case PhaseMeasurementEnum.P2ush:
                    return BasePhaseTypeEnum.L2N;
                case PhaseMeasurementEnum.P3t:
                case PhaseMeasurementEnum.PS3t:
                case PhaseMeasurementEnum.P3ush:
                    return BasePhaseTypeEnum.L3N;
            }
            return BasePhaseTypeEnum.None;
        }
        
        public Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, Color> GetCustomPhaseColors()
        {
            // Passes straight through to the custom map. Nothing is read from disk here.
            return _colorByParamMap.GetColorPerPhase();
        }

        public Dictionary<Tuple<Group, uint, QuantityType>, Color> GetCustomChannelColors()
        {
            return _colorByParamMap.GetColorPerChannel();
        }

        /// <summary>
        /// Replaces the custom colors and rewrites the custom file. Only a failure in the map
        /// update is logged, because SaveCustomTemplate swallows its own errors.
        /// </summary>
        public void SetColors(Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, Color> phaseColors, Dictionary<Tuple<Group, uint, QuantityType>, Color> channels)
        {
            try
            {
                _colorByParamMap.SetColors(phaseColors, channels);
                SaveCustomTemplate();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// get base phase from parameter
        /// </summary>
        public static BasePhaseTypeEnum TranslatePhase(MeasurementParameterBase baseParam)
        {
            // Only NetworkFeederMeasurementParameter carries a phase. Every other parameter type
            // maps to None.
            if (baseParam is NetworkFeederMeasurementParameter)
                return TranslatePhase((baseParam as NetworkFeederMeasurementParameter).Phase);

            return BasePhaseTypeEnum.None;
        }

        public void Init(string templateFolder)
        {
            try
            {
                // Despite its name, this holds the full path of the template file. The folder path
                // is built on the next line.
                string directoryPath = Path.Combine(templateFolder, COLORS_TEMPLATE_FOLDER_NAME, FILE_NAME);
                string configPath = Path.Combine(templateFolder, COLORS_TEMPLATE_FOLDER_NAME);
                // The folder is created first so that the later File.Create calls for both
                // templates can succeed.
                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }

                _fullFilePath = directoryPath;

                // file template
                if (File.Exists(directoryPath))
                {
                    // A null result means the file could not be parsed. The colors it does hold
                    // are merged over the existing entries, and keys missing from the file keep
                    // their current values.
                    var lst = ParseFile(directoryPath);
                    if(lst != null)
                    {
                        foreach (var keyValue in lst)
                        {
                            _colorByPhaseDictionary[keyValue.Item1] = keyValue.Item2;
                        }

                        // A template without a RegressionLine entry still gets the default cyan.
                        if (!_colorByPhaseDictionary.ContainsKey(BasePhaseTypeEnum.RegressionLine))
                        {
                            _colorByPhaseDictionary[BasePhaseTypeEnum.RegressionLine] = Color.FromRgb(0, 255, 255);
                        }
                    }
                    else
                    {
                        // file exists but with errors (loaded default)
                        LoadDefaultsPerPhase();
                        // A file that exists but cannot be parsed is overwritten with the
                        // defaults.
                        SaveTemplate();
                    }
                }
                else
                {
                    // file not exists (loaded default)
                    LoadDefaultsPerPhase();

                    // save to file
                    SaveTemplate();
                }

                _fullFilePathCustom = Path.Combine(templateFolder, COLORS_TEMPLATE_FOLDER_NAME, FILE_NAME_COLOR_PER_PARAM);
                if (File.Exists(_fullFilePathCustom))
                {
                    // Errors while parsing the custom file are thrown to the catch below, which
                    // reloads the phase defaults over any colors already read from the phase
                    // template.
                    ParseCustomFile();
                }
                else
                {
                    SaveCustomTemplate();
                }
            }
            catch (Exception)
            {
                LoadDefaultsPerPhase();
            }
        }

        /// <summary>
        /// File.Create truncates an existing file. Write errors are swallowed, so a failed save
        /// leaves only the in-memory colors changed.
        /// </summary>
        private void SaveCustomTemplate()
        {
            try
            {
                using (var stream = File.Create(_fullFilePathCustom))
                {
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, Encoding.UTF8))
                    {
                        ParameterColorXmlUtils.WriteCustomParametersToTemplate(_colorByParamMap, xmlTextWriter);

                        stream.Flush();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies colors from an XML string without touching files or paths. Unlike Init, it adds
        /// no RegressionLine fallback when the XML lacks that entry. A null string or malformed XML
        /// throws into the empty catch and changes nothing.
        /// </summary>
        public void InitByXmlString(string colorsXml)
        {
            try
            {
                List<Tuple<BasePhaseTypeEnum, Color>> keyValues = null;
                using (XmlReader reader = XmlReader.Create(new StringReader(colorsXml)))
                {
                    keyValues = ParameterColorXmlUtils.ParseParameterColors(reader);
                }
                if (keyValues != null)
                {
                    foreach (var keyValue in keyValues)
                    {
                        _colorByPhaseDictionary[keyValue.Item1] = keyValue.Item2;
                    }
                }
                else
                {
                    LoadDefaultsPerPhase();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overwrites the template file with the whole phase table, including the derived delta
        /// colors. Errors are swallowed.
        /// </summary>
        public void SaveTemplate()
        {
            try
            {
                using (var stream = File.Create(_fullFilePath))
                {
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, Encoding.UTF8))
                    {
                        ParameterColorXmlUtils.WriteParametersToTemplate(_colorByPhaseDictionary, xmlTextWriter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same helper as SaveTemplate but writes into a string. Exceptions here are not
        /// caught and reach the caller.
        /// </summary>
        public string GetPhaseColorsAsXmlString()
        {
            using (var stream = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stream))
                {
                    ParameterColorXmlUtils.WriteParametersToTemplate(_colorByPhaseDictionary, xmlWriter);
                }

                return stream.ToString();
            }
        }

        /// <summary>
        /// Reads the whole file into a string before parsing. Read errors reach Init's catch, and a
        /// null parse result is returned unchanged.
        /// </summary>
        private IEnumerable<Tuple<BasePhaseTypeEnum, Color>> ParseFile(string path)
        {
            List<Tuple<BasePhaseTypeEnum, Color>> keyValues = null;
            using (var newStream = new StreamReader(path))
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(newStream.ReadToEnd())))
                {
                    keyValues = ParameterColorXmlUtils.ParseParameterColors(reader);
                }
            }

            return keyValues;
        }

        /// <summary>
        /// Each parsed group is added to the existing map without clearing it first. Parse errors
        /// reach Init's catch.
        /// </summary>
        private void ParseCustomFile()
        {
            using (var newStream = new StreamReader(_fullFilePathCustom))
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(newStream.ReadToEnd())))
                {
                    List<GroupObject> groupType = ParameterColorXmlUtils.ParseCustomParameterColors(reader).ToList();
                    foreach (var group in groupType)
                    {
                        _colorByParamMap.SetGroup(group);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of the user-editable entries only. It skips None and the delta phases
        /// L12, L23 and L31, whose colors SetColors derives from L1N, L2N and L3N. With only the
        /// defaults loaded, eight of the eleven entries are returned.
        /// </summary>
        public IEnumerable<Tuple<BasePhaseTypeEnum, Color>> GetColorsToConfigure()
        {
            var colorsToConfigure = new List<Tuple<BasePhaseTypeEnum, Color>>();

            foreach (var keyValue in _colorByPhaseDictionary)
            {
                BasePhaseTypeEnum key = keyValue.Key;
                //Decision that we do not need to configure color for Delta phases, it is configured automatically. Also can be configured as other value is used for regression line.
                //For Regression Line phase, because of need to differentiate between other colors we want to set it manually.
                if(!(key == BasePhaseTypeEnum.None || key == BasePhaseTypeEnum.L12 || key == BasePhaseTypeEnum.L23 || key == BasePhaseTypeEnum.L31))
                {
                    colorsToConfigure.Add(new Tuple<BasePhaseTypeEnum, Color>(keyValue.Key, keyValue.Value));
                }
            }

            return colorsToConfigure;
        }
        
        public void SetColors(List<Tuple<BasePhaseTypeEnum, Color>> colorsToChange)
        {
            try
            {
                foreach (var pair in colorsToChange)
                {
                    // Entries are applied in list order. A delta phase listed after its base phase
                    // replaces the derived color, and one listed before it is overwritten by the
                    // derived color.
                    _colorByPhaseDictionary[pair.Item1] = pair.Item2;
                    //Change also color for delta phases (double of phase L1N == Phase L12 etc.)
                    switch (pair.Item1)
                    {
                        case BasePhaseTypeEnum.L1N:
                            // The L12 color is derived from the new L1N color by
                            // ApplyOffsetToColor and is stored even though L12 was never passed
                            // in. L2N to L23 and L3N to L31 work the same way.
                            _colorByPhaseDictionary[BasePhaseTypeEnum.L12] = ParameterColorXmlUtils.ApplyOffsetToColor(pair.Item2);
                            break;
                        case BasePhaseTypeEnum.L2N:
                            _colorByPhaseDictionary[BasePhaseTypeEnum.L23] = ParameterColorXmlUtils.ApplyOffsetToColor(pair.Item2);
                            break;
                        case BasePhaseTypeEnum.L3N:
                            _colorByPhaseDictionary[BasePhaseTypeEnum.L31] = ParameterColorXmlUtils.ApplyOffsetToColor(pair.Item2);
                            break;
                    }
                }
                // The file is rewritten only after every entry has been applied. If an exception
                // occurs partway, earlier changes stay in memory and the file is not rewritten.
                SaveTemplate();
            }
            catch (Exception)
            {
            }
        }
    }
}
