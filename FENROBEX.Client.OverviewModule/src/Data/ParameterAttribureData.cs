/*
 * Wraps a CAD text attribute so that the settings of one diagram parameter label (component id,
 * measurement parameter, display name, three status colors, min/max thresholds, font size,
 * movability) live as JSON in the attribute's Prompt string. The constructor reads Prompt either
 * as that JSON or as an older semicolon-delimited format, and rewrites the older format as JSON.
 * Every property setter calls SaveData, so the Prompt is reserialized after each change while an
 * attribute is attached. SetColor also repaints the attribute according to the current Status.
 */
using devDept.Eyeshot.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FENROBEX.Client.OverviewModule.Defaults;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using System;
using System.Drawing;
using System.Linq;
using Attribute = devDept.Eyeshot.Entities.Attribute;
using ErrorEventArgs = Newtonsoft.Json.Serialization.ErrorEventArgs;

namespace FENROBEX.Client.OverviewModule.Data
{
    /// <summary>
    /// Instances built with the parameterless constructor have no attached attribute, so their
    /// setters change only memory until AttachedAttribute is assigned.
    /// </summary>
    public class ParameterAttribureData
    {
        private string _displayName;
        /// <summary>
        /// The default colors and font size are read from the workspace diagram settings when the
        /// instance is created, so later changes to those defaults do not reach existing instances.
        /// </summary>
        private Color _errorColor = ElectricalDiagramDefaults.ERROR_COLOR;
        private Color _connectedColor = ElectricalDiagramDefaults.CONNECTED_COLOR;
        private Color _eventColor = ElectricalDiagramDefaults.EVENT_COLOR;
        /// <summary>
        /// The thresholds start at the extremes of the float range and keep them until stored data
        /// supplies values.
        /// </summary>
        private float _maxThreshold = float.MaxValue;
        private float _minThreshold = float.MinValue;
        private bool _isMovable = true;
        private double _fontSize = ElectricalDiagramDefaults.FONT_SIZE;

        /// <summary>
        /// SaveData writes to this attribute; while it is null, setters update only the backing
        /// fields.
        /// </summary>
        public Attribute AttachedAttribute { get; set; }
        public Guid ComponentID { get; set; }
        public MeasurementParameterBase Parameter { get; set; }
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                SaveData();
            }
        }
        public Color ErrorColor
        {
            get => _errorColor;
            set
            {
                _errorColor = value;
                SaveData();
            }
        }
        public Color ConnectedColor
        {
            get => _connectedColor;
            set
            {
                _connectedColor = value;
                SaveData();
            }
        }
        public Color EventColor
        {
            get => _eventColor;
            set
            {
                _eventColor = value;
                SaveData();
            }
        }
        public float MaxThreshold
        {
            get => _maxThreshold;
            set
            {
                _maxThreshold = value;
                SaveData();
            }
        }
        public float MinThreshold
        {
            get => _minThreshold;
            set
            {
                _minThreshold = value;
                SaveData();
            }
        }
        public double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                SaveData();
            }
        }
        public bool IsMovable
        {
            get => _isMovable;
            set
            {
                _isMovable = value;
                SaveData();
            }
        }
        /// <summary>
        /// Not persisted: neither CreateJsonData nor the constructor touches it, and SetColor uses
        /// it to pick which color to paint.
        /// </summary>
        public DiagramParameterStatus Status { get; set; }

        public ParameterAttribureData() { }

        /// <summary>
        /// AttachedAttribute is set first, so every property assignment below already writes a
        /// fresh JSON Prompt. The incoming Prompt is split or deserialized before the first
        /// assignment, so those writes do not disturb parsing.
        /// </summary>
        public ParameterAttribureData(Attribute attr)
        {
            AttachedAttribute = attr;
            if (!IsValidJson(attr.Prompt))
            {
                // In the legacy layout, field 0 is the component Guid and field 1 is the parameter
                // code. Field 2 holds the connected, error and event colors as '$'-separated ARGB
                // integers, and field 3 holds the min and max thresholds, also '$'-separated.
                // Missing trailing fields keep their defaults. For example, a third field
                // "-16711936$-65536" sets connected to opaque green and error to opaque red, and
                // leaves the event color at its default.
                string[] splitted = attr.Prompt.Split(ElectricalDiagramDefaults.ATTRIBURE_DATA_SEPARATOR);
                if (splitted.Count() > 0)
                {
                    try
                    {
                        Guid guidFromPrompt;
                        // A Guid that cannot be parsed leaves ComponentID as Guid.Empty.
                        if (Guid.TryParse(splitted[0], out guidFromPrompt))
                        {
                            ComponentID = guidFromPrompt;
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }

                if (splitted.Count() > 1)
                {
                    try
                    {
                        // Only parameter codes containing the identifier are built; otherwise
                        // Parameter stays null and is stored with a null parameter code.
                        if (splitted[1].Contains(ElectricalDiagramDefaults.PARAMETER_IDENTIFIER))
                        {
                            Parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(splitted[1], FENROBEXType.Event, null, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }

                if (splitted.Count() > 2)
                {
                    try
                    {
                        // Int32.Parse throws on a bad entry and the exception is logged. Colors
                        // before that entry are already applied, and colors after it in the list
                        // are skipped.
                        string[] subArray = splitted[2].Split(ElectricalDiagramDefaults.ATTRIBURE_SUB_DATA_SEPARATOR);
                        for (int i = 0; i < subArray.Length; i++)
                        {
                            string item = subArray[i];
                            switch (i)
                            {
                                case 0:
                                    {
                                        ConnectedColor = System.Drawing.Color.FromArgb(Int32.Parse(item));
                                        break;
                                    }
                                case 1:
                                    {
                                        ErrorColor = System.Drawing.Color.FromArgb(Int32.Parse(item));
                                        break;
                                    }
                                case 2:
                                    {
                                        EventColor = System.Drawing.Color.FromArgb(Int32.Parse(item));
                                        break;
                                    }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }

                if (splitted.Count() > 3)
                {
                    try
                    {
                        // Unlike the colors, a threshold that fails TryParse is skipped silently
                        // and the other one is still read; entries past the second are ignored.
                        string[] subArray = splitted[3].Split(ElectricalDiagramDefaults.ATTRIBURE_SUB_DATA_SEPARATOR);
                        for (int i = 0; i < subArray.Length; i++)
                        {
                            string item = subArray[i];
                            float parsed = 0;
                            switch (i)
                            {
                                case 0:
                                    {
                                        if (float.TryParse(item, out parsed))
                                        {
                                            MinThreshold = parsed;
                                        }
                                        break;
                                    }
                                case 1:
                                    {
                                        if (float.TryParse(item, out parsed))
                                        {
                                            MaxThreshold = parsed;
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }

                // The display name is the Tag up to its last colon, so a Tag "Voltage:2" gives
                // "Voltage"; a Tag without a colon is used whole.
                var index = attr.Tag.LastIndexOf(':');
                DisplayName = index > -1 ? attr.Tag.Substring(0, index) : attr.Tag;
                // Writing the JSON form back means the next load of this attribute takes the JSON
                // branch.
                attr.Prompt = ToString();
            }
            else
            {
                // Restores every stored field. A null ParameterCode leaves Parameter null;
                // otherwise the code is rebuilt through the same factory call as the legacy path.
                var obj = JsonConvert.DeserializeObject<ParameterAttribureJsonData>(attr.Prompt);
                ComponentID = obj.ComponentID;
                Parameter = obj.ParameterCode == null ? null : MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(obj.ParameterCode, FENROBEXType.Event, null, true);
                DisplayName = obj.DisplayName;
                ErrorColor = obj.ErrorColor;
                ConnectedColor = obj.ConnectedColor;
                EventColor = obj.EventColor;
                MaxThreshold = obj.MaxThreshold;
                MinThreshold = obj.MinThreshold;
                FontSize = obj.FontSize;
                IsMovable = obj.IsMoveble;
            }
            // Runs after both branches, so the attribute's actual text height replaces any stored
            // FontSize and is saved again through the setter.
            FontSize = ((Text)attr).Height;
        }

        /// <summary>
        /// Returns the same JSON that SaveData writes into Prompt.
        /// </summary>
        public override string ToString()
        {
            var obj = CreateJsonData();
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Parameter is stored as its ToString() text so the constructor can rebuild it from
        /// ParameterCode.
        /// </summary>
        private ParameterAttribureJsonData CreateJsonData()
        {
            var obj = new ParameterAttribureJsonData
            {
                ComponentID = ComponentID,
                ParameterCode = Parameter?.ToString(),
                DisplayName = DisplayName,
                ErrorColor = ErrorColor,
                ConnectedColor = ConnectedColor,
                EventColor = EventColor,
                MaxThreshold = MaxThreshold,
                MinThreshold = MinThreshold,
                FontSize = FontSize,
                IsMoveble = IsMovable
            };
            return obj;
        }

        /// <summary>
        /// A cheap shape check runs first: only text wrapped in braces or brackets reaches
        /// JToken.Parse. Empty or whitespace input returns false. Any parse failure is printed to
        /// the console and reported as false, which sends the caller to the legacy parser.
        /// </summary>
        private bool IsValidJson(string strInput)
        {
            if (string.IsNullOrWhiteSpace(strInput)) { return false; }
            strInput = strInput.Trim();
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    var obj = JToken.Parse(strInput);
                    return true;
                }
                catch (JsonReaderException jex)
                {
                    //Exception in parsing json
                    Console.WriteLine(jex.Message);
                    return false;
                }
                catch (Exception ex) //some other exception
                {
                    Console.WriteLine(ex.ToString());
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // Saves the data back to the attached attribute using the Newtonsoft.Json serialization
        internal void SaveData()
        {
            // With no attribute attached there is nowhere to store the data, so changes stay in
            // memory only.
            if(AttachedAttribute != null)
            {
                var data = CreateJsonData();
                AttachedAttribute.Prompt = JsonConvert.SerializeObject(data);
            }
        }

        /// <summary>
        /// Each color setter saves on its own. The attribute is then painted with the color
        /// matching Status; for any other Status its color is left unchanged.
        /// </summary>
        internal void SetColor(Color connectedColor, Color errorColor, Color eventColor)
        {
            ConnectedColor = connectedColor;
            ErrorColor = errorColor;
            EventColor = eventColor;
            switch (Status)
            {
                case DiagramParameterStatus.Connected:
                    {
                        AttachedAttribute.Color = connectedColor;
                        break;
                    }
                case DiagramParameterStatus.Error:
                    {
                        AttachedAttribute.Color = errorColor;
                        break;
                    }
                case DiagramParameterStatus.Event:
                    {
                        AttachedAttribute.Color = eventColor;
                        break;
                    }
            }
            SaveData();
        }
    }
}
