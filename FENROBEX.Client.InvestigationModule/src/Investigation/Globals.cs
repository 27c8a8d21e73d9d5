/*
 * Holds module-wide constants, folder paths and chart settings, and turns a chart width into the
 * number of points to request. The paths chain from the client base directory. The aggregation
 * factors are read from the workspace's investigation settings when the class is first touched.
 * GetWishedNumOfPoints measures or accepts a width, scales it by a configured percentage and caps
 * it at the per-query maximum.
 */
using System;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Data;
using System.IO;
using System.Windows;

namespace FENROBEX.Client.Investigation
{
    public static class Globals
    {
        public static readonly float DEFAULT_DPI = 300f;
        /// <summary>
        /// Scales the 96 DPI WPF unit to 300 DPI export output: 300 / 96 = 3.125.
        /// </summary>
        public static readonly float DEFAULT_DPI_RATIO = 300f / (96f);
        /// <summary>
        /// Fifteen device-independent pixels at export resolution: (int)(15 × 3.125) = (int)46.875
        /// = 46.
        /// </summary>
        public static readonly int EXPORT_GRID_HEIGHT_MARGIN = ((int)(15f * DEFAULT_DPI_RATIO));

        public const string MainModuleName = "InvestigationModule";
        /// <summary>
        /// Points asked for in raw mode by the energy chart's phasor layouts.
        /// </summary>
        public const int NUM_LOCAL_POINTS_48 = 48;
        public static string ToolBarItemImageName = @"settingsToolBarButton.png";
        public static string ToolbarDisplayName = "Investigation";

        public static string userAppdataRoamingDirectory = FENROBEXClientGlobals.BaseDir;
        /// <summary>
        /// Each folder keeps a trailing backslash, and Investigations and Templates are nested
        /// inside this FENROBEX folder.
        /// </summary>
        public static string FENROBEXClientPath = Path.Combine(userAppdataRoamingDirectory, @"FENROBEX\");
        public static string InvestigationsPath = Path.Combine(FENROBEXClientPath, @"Investigations\");
        public static string TemplatesPath = Path.Combine(FENROBEXClientPath, @"Templates\");

        /// <summary>
        /// These are static initializers, so each value is copied once when the type initializes
        /// and does not follow later settings changes.
        /// </summary>
        public static float PhasorChartAggregationFactor = FENROBEXClientWorkspace.Instance.InvestigationSettings.PhasorChartAggregationFactor;
        public static float ScatterParametersChartAggregationFactor = FENROBEXClientWorkspace.Instance.InvestigationSettings.ScatterParametersChartAggregationFactor;

        /// <summary>
        /// With no argument, the width is taken from the main window's root Grid on the UI thread
        /// through Dispatcher.Invoke, or from the primary screen if that throws, then scaled by
        /// 0.75. The point count is width × percentage / 100, truncated and capped at the maximum.
        /// Example: a 1600 px window gives 1200; at 50% that is 600; with a maximum of 500 the
        /// result is 500.
        /// </summary>
        public static int GetWishedNumOfPoints(double? chartWidht = null)
        {
            double width = 0;
            if (chartWidht == null)
            {
                try
                {
                    // first we try to search according the the main window's size
                    width = Application.Current.Dispatcher.Invoke(new Func<double>(() => { return (Application.Current.MainWindow.Content as System.Windows.Controls.Grid).ActualWidth; }));
                }
                catch
                {
                    width = SystemParameters.PrimaryScreenWidth;
                }
                // Only a measured width is reduced to three quarters; an explicit width is used as
                // given.
                width = width * 0.75;
            }
            else
            {
                width = chartWidht.Value;
            }


            int wishedNumberOfPointsByResolution = (int)(width * FENROBEXClientWorkspace.Instance.InvestigationSettings.TrendChartAutoSyncAllParamPercentageFromScreenResolution / 100.0);
            int maxGlobalNumberOfPoints = FENROBEXClientWorkspace.Instance.InvestigationSettings.TrendAutoSyncChartMaxNumOfPointsPerQuery;
            return wishedNumberOfPointsByResolution >= maxGlobalNumberOfPoints ? maxGlobalNumberOfPoints : wishedNumberOfPointsByResolution;
        }
    }
}
