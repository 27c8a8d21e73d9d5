/*
 * Holds the module's fixed name plus the toolbar image file name and caption as static values
 * shared across the module.
 */
using System;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.PQModule
{
    public static class Globals
    {
        #region General Settings
        public const String MainModuleName = "PQModule";
        public static String ToolBarItemImageName = "settingsToolBarButton.png";
        public static String ToolbarDisplayName = "Power Quality";

        #endregion

    }
}
