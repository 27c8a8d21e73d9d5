/*
 * Keeps the drawing colour for measurement parameters in two layers. The first is a custom
 * per-group map loaded from its own XML file. The second is a table of colours per base phase,
 * loaded from or written to an XML template in the same folder. GetColor asks the custom map
 * first, then maps the parameter's phase to a base phase and looks it up in the table. The single
 * shared instance is created by the static constructor with both layers empty. Init sets the file
 * paths that the save methods write to, so it must be called before them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Logging;

namespace FENROBEX.Data.CommonUI.ColorDrawingManager
{
    public class ParameterDrawingColorManager
    {
        /// <summary>
        /// Colour per base phase, filled by Init, InitByXmlString, LoadDefaultsPerPhase and
        /// SetColors. L12/L23/L31 are rewritten from L1N/L2N/L3N whenever those are set through
        /// SetColors.
        /// </summary>
        private Dictionary<BasePhaseTypeEnum, Color> _colorByPhaseDictionary;
        /// <summary>
        /// Custom colours, consulted by GetColor before the phase table, so an entry here overrides
        /// the phase colour.
        /// </summary>
        private ParametersColorObectBase _colorByParamMap;
        /// <summary>
        /// Path of the phase template; null until Init runs.
        /// </summary>
        private string _fullFilePath;
        /// <summary>
        /// Path of the custom template, set by Init after the phase template has been handled.
        /// </summary>
        private string _fullFilePathCustom;

        /// <summary>
        /// Created once by the static constructor; the instance constructor is private, so this is
        /// the only instance.
        /// </summary>
        private static ParameterDrawingColorManager _instance;
        private const string COLORS_TEMPLATE_FOLDER_NAME = "ParameterColors";
        private const string FILE_NAME = "ParameterColorTemplate.xml";
        private const string FILE_NAME_COLOR_PER_PARAM = "ColorPerParameterCustomTemplate.xml";

        /// <summary>
        /// instance
        /// </summary>
        public static ParameterDrawingColorManager Instance
        {
            get => _instance;
        }

        #region [public methods region]

        /// <summary>
        /// Init manager by loading configuration from directory
        /// </summary>
        public void Init(string templateFolder)
        {
            // Any exception in the body lands in the catch, which loads default phase colours but
            // writes no file, so a broken template stays on disk.
            try
            {
                //compose file path
                var tempFolder = Path.Combine(templateFolder, COLORS_TEMPLATE_FOLDER_NAME, FILE_NAME);
                // The folder is created if missing so that SaveTemplate and SaveCustomTemplate
                // below can create their files in it.
                var folder = Path.Combine(templateFolder, COLORS_TEMPLATE_FOLDER_NAME);
                //check directory
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Must be set before SaveTemplate below, which writes to this path.
                _fullFilePath = tempFolder;

                //parse file or load defaults
                if (System.IO.File.Exists(tempFolder))
                {
                    // If reading or parsing the file throws, the outer catch loads defaults
                    // instead.
                    var items = ParseFile(tempFolder);

                    if (items != null)
                    {
                        // load colors from xml file
                        foreach (var item in items)
                        {
                            // File entries overwrite existing ones; phases absent from the file
                            // keep whatever the table already held, which is nothing on a first
                            // Init.
                            _colorByPhaseDictionary[item.Item1] = item.Item2;
                        }


                        if (!_colorByPhaseDictionary.ContainsKey(BasePhaseTypeEnum.RegressionLine))
                        {
                            // A template without a regression line entry still gets one, with the
                            // same value as the default in LoadDefaultsPerPhase.
                            _colorByPhaseDictionary[BasePhaseTypeEnum.RegressionLine] = Color.FromArgb((0), (255), (255));
                        }
                    }
                    else
                    {
                        // load defaults
                        LoadDefaultsPerPhase();
                        // Defaults are written back so a valid template exists on the next start.
                        SaveTemplate();
                    }
                }
                else
                {
                    // load defaults
                    LoadDefaultsPerPhase();
                    // No template yet: defaults are written so the file exists from now on.
                    SaveTemplate();
                }

                _fullFilePathCustom = Path.Combine(templateFolder, COLORS_TEMPLATE_FOLDER_NAME, FILE_NAME_COLOR_PER_PARAM);
                if (System.IO.File.Exists(_fullFilePathCustom))
                {
                    // Merges each parsed group into the custom map.
                    ParseCustomFile();
                }
                else
                {
                    // Writes the current custom map, empty on first start, so the file exists for
                    // later edits.
                    SaveCustomTemplate();
                }
            }
            catch (Exception)
            {
                //try to load defaults
                LoadDefaultsPerPhase();
            }
        }

        /// <summary>
        /// Init manager by loading configuration from xml string
        /// </summary>
        /// <param name="colorsXml"></param>
        public void InitByXmlString(string colorsXml)
        {
            // Changes only the phase table: the file paths and custom map are untouched and
            // nothing is saved. Exceptions are swallowed, so entries applied before a failure stay
            // in place.
            try
            {
                List<Tuple<BasePhaseTypeEnum, Color>> items = null;

                using (var reader = XmlReader.Create(new StringReader(colorsXml)))
                {
                    //parse template from string
                    items = ParameterColorXmlUtils.ParseParameterColors(reader);
                }

                // Null from the parser means nothing usable, so defaults are loaded instead;
                // existing entries for other phases remain.
                if (items != null)
                {
                    // load colors from xml
                    foreach (var item in items)
                    {
                        // Overwrites per phase; phases not in the XML keep their current colour.
                        _colorByPhaseDictionary[item.Item1] = item.Item2;
                    }
                }
                else
                {
                    // load defaults
                    LoadDefaultsPerPhase();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Retrieve colors as xml string
        /// </summary>
        /// <returns></returns>
        public string GetPhaseColorsAsXmlString()
        {
            // Serialises the phase table in the same format as the template file, so the result
            // can be fed back to InitByXmlString.
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    // The writer gets a separate dictionary, so nothing it does to it changes the
                    // live table.
                    var dictionaryCopy = new Dictionary<BasePhaseTypeEnum, Color>();
                    foreach (var item in _colorByPhaseDictionary)
                    {
                        dictionaryCopy.Add(item.Key, item.Value);
                    }
                    ParameterColorXmlUtils.WriteParametersToTemplate(dictionaryCopy, writer);
                }

                // Read only after the XmlWriter's using block has disposed it, so its buffered
                // output has reached the StringWriter.
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// On a miss the out value is still Color.Aqua and the result is false, so callers that
        /// ignore the flag still get a drawable colour.
        /// </summary>
        public bool TryGetColorOfRegressionLine(out Color color)
        {
            color = Color.Aqua;
            if (_colorByPhaseDictionary.TryGetValue(BasePhaseTypeEnum.RegressionLine, out Color result))
            {
                color = result;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns copy of custom phase colors
        /// </summary>
        /// <returns></returns>
        public Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> GetCustomPhaseColors()
        {
            return _colorByParamMap.GetColorPerPhase();
        }

        /// <summary>
        /// Returns copy of custom channel colors
        /// </summary>
        /// <returns></returns>
        public Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> GetCustomChannelColors()
        {
            return _colorByParamMap.GetColorPerChannel();
        }

        /// <summary>
        /// Set and save custom colors
        /// </summary>
        /// <param name="phaseColors"></param>
        /// <param name="channels"></param>
        public void SetColors(Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> phaseColors, Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> channels)
        {
            // Only exceptions from the map's SetColors reach the log; SaveCustomTemplate swallows
            // its own errors, so a failed save is not reported.
            try
            {
                _colorByParamMap.SetColors(phaseColors, channels);
                // Persisted right away, so the custom file always follows the last accepted
                // change.
                SaveCustomTemplate();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, LogLevelEnum.Error, null);
            }
        }

        /// <summary>
        /// Gets color for measurement parameter
        /// </summary>
        /// <param name="baseParam">measurement parameter</param>
        /// <returns>color</returns>
        public Color? GetColor(MeasurementParameterBase baseParam)
        {
            // Resolution order is: null parameter gives null, then a custom colour, then the phase
            // table. A parameter without a translatable phase, a phase missing from the table, or
            // any exception all give null.
            try
            {
                if (baseParam == null)
                {
                    return null;
                }

                // A custom colour wins even when the phase table also has an entry for the
                // parameter's phase.
                var customColor = _colorByParamMap.GetSystemColor(baseParam);
                if (customColor != null)
                {
                    return customColor;
                }

                // Only NetworkFeederMeasurementParameter instances yield a phase; every other
                // parameter type gives None here.
                var phase = TranslatePhase(baseParam);
                if (phase == BasePhaseTypeEnum.None)
                {
                    return null;
                }

                if (_colorByPhaseDictionary.TryGetValue(phase, out Color color))
                {
                    return color;
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Sets and saves template
        /// </summary>
        /// <param name="colorsToChange"></param>
        public void SetColors(List<Tuple<BasePhaseTypeEnum, Color>> colorsToChange)
        {
            // Each setting is stored, and a phase-to-neutral colour also overwrites its
            // line-to-line partner with an offset colour. Later items win: for [L12 = red, L1N =
            // blue], L12 ends as the offset of blue, not red.
            try
            {
                foreach (var setting in colorsToChange)
                {
                    _colorByPhaseDictionary[setting.Item1] = setting.Item2;

                    switch (setting.Item1)
                    {
                        case BasePhaseTypeEnum.L1N:
                            {
                                _colorByPhaseDictionary[BasePhaseTypeEnum.L12] = ParameterColorXmlUtils.ApplyOffsetToColor(setting.Item2);
                                break;
                            }
                        case BasePhaseTypeEnum.L2N:
                            {
                                _colorByPhaseDictionary[BasePhaseTypeEnum.L23] = ParameterColorXmlUtils.ApplyOffsetToColor(setting.Item2);
                                break;
                            }
                        case BasePhaseTypeEnum.L3N:
                            {
                                _colorByPhaseDictionary[BasePhaseTypeEnum.L31] = ParameterColorXmlUtils.ApplyOffsetToColor(setting.Item2);
                                break;
                            }
                    }
                }

                // Saved once after the whole list. If anything throws, the save is skipped but
                // settings applied so far stay in memory.
                SaveTemplate();
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Gets colors to configure. IEnumerable of phases type and their corresponding colors.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Tuple<BasePhaseTypeEnum, Color>> GetColorsToConfigure()
        {
            // Lists only colours a user sets directly. L12/L23/L31 are left out because SetColors
            // derives them from L1N/L2N/L3N, and None has no colour of its own.
            var coloredParameters = new List<Tuple<BasePhaseTypeEnum, Color>>();
            foreach (var kvp in _colorByPhaseDictionary)
            {
                var basePhaseEnum = kvp.Key;
                switch (basePhaseEnum)
                {
                    case BasePhaseTypeEnum.L12:
                    case BasePhaseTypeEnum.L23:
                    case BasePhaseTypeEnum.L31:
                    case BasePhaseTypeEnum.None:
                        continue;
                }

                coloredParameters.Add(new Tuple<BasePhaseTypeEnum, Color>(kvp.Key, kvp.Value));
            }

            return coloredParameters;
        }

        #endregion [public methods region]

        #region [private methods region]

        /// <summary>
        /// Private, so callers must use Instance; both layers start empty.
        /// </summary>
        private ParameterDrawingColorManager()
        {
            _colorByPhaseDictionary = new Dictionary<BasePhaseTypeEnum, Color>();
            _colorByParamMap = new ParametersColorObectBase();
        }

        /// <summary>
        /// Runs before the first use of the type, so Instance is never null. The tables stay empty
        /// until an Init method runs.
        /// </summary>
        static ParameterDrawingColorManager()
        {
            _instance = new ParameterDrawingColorManager();
        }

        /// <summary>
        /// Sets eleven entries, overwriting those phases and leaving any other entries as they are.
        /// The L12/L23/L31 defaults are fixed values, not offsets of L1N/L2N/L3N.
        /// </summary>
        private void LoadDefaultsPerPhase()
        {
            try
            {
                _colorByPhaseDictionary[BasePhaseTypeEnum.L1N] = Color.FromArgb((128), (0), (0));
                _colorByPhaseDictionary[BasePhaseTypeEnum.L2N] = Color.FromArgb((0), (128), (0));
                _colorByPhaseDictionary[BasePhaseTypeEnum.L3N] = Color.FromArgb((0), (0), (128));
                _colorByPhaseDictionary[BasePhaseTypeEnum.L12] = Color.FromArgb((128), (64), (0));
                _colorByPhaseDictionary[BasePhaseTypeEnum.L23] = Color.FromArgb((0), (192), (0));
                _colorByPhaseDictionary[BasePhaseTypeEnum.L31] = Color.FromArgb((0), (64), (128));
                _colorByPhaseDictionary[BasePhaseTypeEnum.LN] = Color.FromArgb((128), (128), (128));
                _colorByPhaseDictionary[BasePhaseTypeEnum.Frequency] = Color.FromArgb((177), (36), (213));
                _colorByPhaseDictionary[BasePhaseTypeEnum.Aux] = Color.FromArgb((64), (0), (0));
                _colorByPhaseDictionary[BasePhaseTypeEnum.Total] = Color.FromArgb((202), (105), (25));
                _colorByPhaseDictionary[BasePhaseTypeEnum.RegressionLine] = Color.FromArgb((0), (255), (255));
            }
            catch (Exception exc)
            {
                Logger.LogError(exc, LogLevelEnum.Error, null);
            }
        }

        /// <summary>
        /// Translates measurement parameter to its base phase
        /// </summary>
        /// <param name="baseParam"></param>
        /// <returns></returns>
        public static BasePhaseTypeEnum TranslatePhase(MeasurementParameterBase baseParam)
        {
            // Only network feeder parameters carry a phase; any other subtype maps to None.
            if (baseParam is NetworkFeederMeasurementParameter)
            {
                var paramPhase = (NetworkFeederMeasurementParameter)baseParam;
                return TranslatePhase(paramPhase.Phase);
            }

            return BasePhaseTypeEnum.None;
        }

        /// <summary>
        /// Translates phase measurement parameter to its base phase
        /// </summary>
        /// <param name="bphase"></param>
        /// <returns></returns>
        public static BasePhaseTypeEnum TranslatePhase(PhaseMeasurementEnum bphase)
        {
            // Voltage, current and power variants of one phase share a base phase, e.g. UI2 and
            // UP2 both give L2N. Any value not listed gives None, which GetColor treats as having
            // no phase colour.
            switch (bphase)
            {
                case PhaseMeasurementEnum.UIAUX:
                    return BasePhaseTypeEnum.Aux;
                case PhaseMeasurementEnum.UV123:
                case PhaseMeasurementEnum.UI123:
                case PhaseMeasurementEnum.UP123:
                    return BasePhaseTypeEnum.Total;
                case PhaseMeasurementEnum.UFREQUENCY:
                    return BasePhaseTypeEnum.Frequency;
                case PhaseMeasurementEnum.UVN:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UPN:
                    return BasePhaseTypeEnum.LN;
                case PhaseMeasurementEnum.UV12:
                case PhaseMeasurementEnum.UI12:
                case PhaseMeasurementEnum.UP12:
                    return BasePhaseTypeEnum.L12;
                case PhaseMeasurementEnum.UV23:
                case PhaseMeasurementEnum.UI23:
                case PhaseMeasurementEnum.UP23:
                    return BasePhaseTypeEnum.L23;
                case PhaseMeasurementEnum.UV31:
                case PhaseMeasurementEnum.UI31:
                case PhaseMeasurementEnum.UP31:
                    return BasePhaseTypeEnum.L31;
                case PhaseMeasurementEnum.UV1N:
                case PhaseMeasurementEnum.UI1:
                case PhaseMeasurementEnum.UP1:
                    return BasePhaseTypeEnum.L1N;
                case PhaseMeasurementEnum.UV2N:
                case PhaseMeasurementEnum.UI2:
                case PhaseMeasurementEnum.UP2:
                    return BasePhaseTypeEnum.L2N;
                case PhaseMeasurementEnum.UV3N:
                case PhaseMeasurementEnum.UI3:
                case PhaseMeasurementEnum.UP3:
                    return BasePhaseTypeEnum.L3N;
            }

            return BasePhaseTypeEnum.None;
        }

        /// <summary>
        /// Reads the whole file into a string first, then copies the parsed pairs into a new list.
        /// A return value is therefore a list, possibly empty, and a parse failure surfaces as an
        /// exception.
        /// </summary>
        private IEnumerable<Tuple<BasePhaseTypeEnum, Color>> ParseFile(string path)
        {
            List<Tuple<BasePhaseTypeEnum, Color>> ret = null;
            using (var sr = new StreamReader(path))
            {
                using (var reader = XmlReader.Create(new StringReader(sr.ReadToEnd())))
                {
                    //parse template from file
                    var templateFile = ParameterColorXmlUtils.ParseParameterColors(reader);
                    ret = new List<Tuple<BasePhaseTypeEnum, Color>>();
                    foreach (var item in templateFile)
                    {
                        ret.Add(new Tuple<BasePhaseTypeEnum, Color>(item.Item1, (item.Item2)));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Groups are passed to SetGroup one by one without clearing the map first, so entries
        /// already present stay unless a group replaces them.
        /// </summary>
        private void ParseCustomFile()
        {
            using (var sr = new StreamReader(_fullFilePathCustom))
            {
                using (var reader = XmlReader.Create(new StringReader(sr.ReadToEnd())))
                {
                    //parse template from file
                    var groups = ParameterColorXmlUtils.ParseCustomParameterColors(reader);

                    foreach (var groupItem in groups)
                    {
                        _colorByParamMap.SetGroup(groupItem);
                    }
                }
            }
        }

        /// <summary>
        /// Saves _colorByPhase dictionary to template file
        /// </summary>
        public void SaveTemplate()
        {
            // File.Create truncates any existing file, so the template holds exactly the current
            // table. Failures, including a path not yet set by Init, are swallowed.
            try
            {
                using (Stream fileStream = System.IO.File.Create(_fullFilePath))
                {
                    using (var myXmlTextWriter = new XmlTextWriter(fileStream, Encoding.UTF8))
                    {
                        var dictionaryCopy = new Dictionary<BasePhaseTypeEnum, Color>();
                        foreach (var item in _colorByPhaseDictionary)
                        {
                            dictionaryCopy.Add(item.Key, item.Value);
                        }
                        ParameterColorXmlUtils.WriteParametersToTemplate(dictionaryCopy, myXmlTextWriter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Save _customColor map to template file
        /// </summary>
        private void SaveCustomTemplate()
        {
            try
            {
                // Overwrites the custom file with the whole current custom map; errors are
                // swallowed.
                using (Stream fileStream = System.IO.File.Create(_fullFilePathCustom))
                {
                    using (var myXmlTextWriter = new XmlTextWriter(fileStream, Encoding.UTF8))
                    {
                        ParameterColorXmlUtils.WriteCustomParametersToTemplate(_colorByParamMap, myXmlTextWriter);
                        fileStream.Flush();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion [private methods region]
    }
}
