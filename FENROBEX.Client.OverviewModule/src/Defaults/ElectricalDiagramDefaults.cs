/*
 * Holds the separator characters and name prefixes used for diagram attributes and blocks, plus
 * the default font size and status colors. The colors and font size are not stored here. They read
 * and write the electrical diagram settings of the client workspace, converting between
 * System.Windows.Media and System.Drawing colors. Changes persist only when SaveDefaults saves the
 * workspace.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace.Overview;
using System.Windows.Media;

namespace FENROBEX.Client.OverviewModule.Defaults
{
    public static class ElectricalDiagramDefaults
    {
        public static readonly char PARAMETER_DISPLAY_NAME_SEPARATOR = ':';
        /// <summary>
        /// Separates the top-level fields of a legacy Prompt string; the sub separator splits the
        /// color and threshold lists inside a field.
        /// </summary>
        public static readonly char ATTRIBURE_DATA_SEPARATOR = ';';
        public static readonly char ATTRIBURE_SUB_DATA_SEPARATOR = '$';
        /// <summary>
        /// A legacy parameter code is turned into a parameter only when it contains this text.
        /// </summary>
        public static readonly string PARAMETER_IDENTIFIER = "_";

        public static readonly string BLOCK_PREFIX = "Param_Block_";
        public static readonly string BLOCK_ENTITY_PREFIX = BLOCK_PREFIX + "Entity_";
        public static readonly string BLOCK_TABLE_PREFIX = BLOCK_PREFIX + "Table_";
        public static readonly string PARAMETRER_PREFIX = "Param_Attr_";
        
        /// <summary>
        /// Captured once when the class is first used, so these properties keep pointing at the
        /// settings object that existed at that moment.
        /// </summary>
        private static ElectricalDiagramSettings _electricalDiagramSettings = FENROBEXClientWorkspace.Instance.OverviewSettings.ElectricalDiagram;

        public static double FONT_SIZE {
            get {
                return _electricalDiagramSettings.FontSize;
            }
            set {
                _electricalDiagramSettings.FontSize = value;
            }
        }

        public static System.Drawing.Color ERROR_COLOR {
            get {
                return ToDrawingColor(_electricalDiagramSettings.ErrorColor);
            }
            set {
                _electricalDiagramSettings.ErrorColor = ToMediaColor(value);
            }
        }
        public static System.Drawing.Color CONNECTED_COLOR {
            get {
                return ToDrawingColor(_electricalDiagramSettings.ConnectedColor);
            }
            set {
                _electricalDiagramSettings.ConnectedColor = ToMediaColor(value);
            }
        }
        public static System.Drawing.Color EVENT_COLOR {
            get {
                return ToDrawingColor(_electricalDiagramSettings.EventColor);
            }
            set {
                _electricalDiagramSettings.EventColor = ToMediaColor(value);
            }
        }

        public static void SaveDefaults() => FENROBEXClientWorkspace.Instance.Save();

        /// <summary>
        /// Copies alpha and each color channel unchanged, so converting in either direction loses
        /// nothing.
        /// </summary>
        private static System.Drawing.Color ToDrawingColor(Color color) {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        private static Color ToMediaColor(System.Drawing.Color color) {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }    
}
