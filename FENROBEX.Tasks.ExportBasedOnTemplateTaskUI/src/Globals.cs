/*
 * Builds the folder and file paths used to find templates. It picks a base directory from the
 * SCADA_ENV variable, adds a FENROBEX subfolder and then a Templates subfolder, and joins caption
 * folders and a default Word template file onto that. The two path fields are computed once, when
 * the class is first used, so later changes to SCADA_ENV or the current directory do not reach
 * them.
 */
using System;
using System.IO;
using System.Linq;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI
{
    public static class Globals
    {
        /// <summary>
        /// Reads BaseDir during static initialization. The trailing backslash lets the getters
        /// below join names by plain concatenation.
        /// </summary>
        public static string FENROBEXClientPath = Path.Combine(BaseDir, @"FENROBEX\");
        public static string TemplatesPath = Path.Combine(FENROBEXClientPath, @"Templates\");        
        public static string BaseDir
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("SCADA_ENV");

                // Only the exact value "development" selects the solution's bin folder; any other
                // value, or none, uses the user's roaming application data folder.
                if (!string.IsNullOrEmpty(env) && env == "development")
                {
                    return Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin");
                }
                else
                {
                    // With one argument, Path.Combine returns the folder path unchanged.
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                }
            }
        }
        public static string EVENTS_CAPTION = "Events";
        public static string FILES_CAPTION = "Files";
        public static string EXPORT_CAPTION = "Export";
        public static string INVESTIGATION_CAPTION = "Investigation";
        private static string INVESTIGATION_DOC_TEMPLATE = "InvestigationWordTemplate.xml";


        //get paths
        public static string GetInvestigationTemplateDirectoryPath()
        {
            // Plain concatenation relies on TemplatesPath ending in a backslash, giving for
            // example "...\FENROBEX\Templates\Investigation".
            return TemplatesPath + INVESTIGATION_CAPTION;
        }
        public static string GetEventsTemplateDirectoryPath()
        {
            return TemplatesPath + EVENTS_CAPTION;
        }
        public static string GetExportTemplateDirectoryPath()
        {
            return TemplatesPath + EXPORT_CAPTION;
        }
        public static string GetDefaultInvestigationWordTemplatePath()
        {
            // Gives "...\Templates\Export\InvestigationWordTemplate.xml", so the default Word
            // template sits in the Export folder, not the Investigation one.
            return TemplatesPath + EXPORT_CAPTION + "\\" + INVESTIGATION_DOC_TEMPLATE;
        }
        public static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(
                currentPath ?? Directory.GetCurrentDirectory());
            // Walks upward from the given path, or from the current directory, until it finds a
            // folder holding a .sln file; returns null if it passes the root without finding one.
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory;
        }
    }
}
