/*
 * Immutable value describing how a view appears on a toolbar: its display name, image, alternate
 * image for a new version, location and index. Every property is set once through the constructor
 * and can only be read from outside the struct.
 */
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Data
{
    public struct ToolbarSettings
    {
        public string DisplayName { get; private set; }
        public string ToolBarImage { get; private set; }
        public string ToolBarNewVersionImage { get; private set; }
        public ToolBarLocation ToolBarLocation { get; private set; }
        public int ToolBarIndex { get; private set; }

        /// <summary>
        /// Calling this() zero-initialises the auto-property backing fields before they are
        /// assigned. The new-version image is an empty string unless a path is passed.
        /// </summary>
        public ToolbarSettings(string displayName, string imagePath, ToolBarLocation toolbarLocation, int toolbarIndex, string imageNewVersionPath = "")
            : this()
        {
            ToolBarLocation = toolbarLocation;

            DisplayName = displayName;

            ToolBarImage = imagePath;

            ToolBarIndex = toolbarIndex;

            ToolBarNewVersionImage = imageNewVersionPath;
        }
    }
}
