using System;
using System.IO;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Investigation.Data
{
    /// <summary>
    /// Keeps the default Word export templates of the client in Globals.TemplatesPath\Export; Init writes the
    /// default templates there when they are missing (a user may replace them with templates of his own).
    /// </summary>
    public class ExportTemplatesManager
    {
        #region Fields
        private const string EXPORT_FOLDER_NAME = "Export";
        private const string VIEW_WORD_TEMPLATE = "ViewWordTemplate.xml";
        private const string INVESTIGATION_WORD_TEMPLATE = "InvestigationWordTemplate.xml";

        /// <summary>
        /// The plainest Word template: no styles, an empty header and footer, and the view images.
        /// </summary>
        private const string DEFAULT_WORD_TEMPLATE =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
            "<WordTemplate>\r\n" +
            "  <Styles></Styles>\r\n" +
            "  <Sturcture>\r\n" +
            "    <Header></Header>\r\n" +
            "    <Footer></Footer>\r\n" +
            "    <View></View>\r\n" +
            "  </Sturcture>\r\n" +
            "</WordTemplate>\r\n";

        private static ExportTemplatesManager _instance;
        #endregion Fields

        #region Properties
        public static ExportTemplatesManager Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion Properties

        static ExportTemplatesManager()
        {
            _instance = new ExportTemplatesManager();
        }

        private ExportTemplatesManager()
        {
        }

        public void Init()
        {
            try
            {
                Directory.CreateDirectory(GetExportTemplateDirectoryPath());
                foreach (var path in new[] { GetDefaultViewWordTemplatePath(), GetDefaultInvestigationWordTemplatePath() })
                {
                    if (!File.Exists(path))
                        File.WriteAllText(path, DEFAULT_WORD_TEMPLATE);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        public string GetDefaultViewWordTemplatePath()
        {
            return Path.Combine(GetExportTemplateDirectoryPath(), VIEW_WORD_TEMPLATE);
        }

        public string GetDefaultInvestigationWordTemplatePath()
        {
            return Path.Combine(GetExportTemplateDirectoryPath(), INVESTIGATION_WORD_TEMPLATE);
        }

        private static string GetExportTemplateDirectoryPath()
        {
            return Path.Combine(Globals.TemplatesPath, EXPORT_FOLDER_NAME);
        }
    }
}
