using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Investigation.Data
{
    /// <summary>
    /// Keeps the parameter templates of the client: one XML file per template under
    /// Globals.TemplatesPath, in a folder per template type, named after the template
    /// (the event templates carry their user tag after the last underscore).
    /// </summary>
    public class ParametersTemplatesManager
    {
        #region Fields
        private const string TEMPLATE_FILE_EXTENSION = ".xml";
        private const string EVENTS_FOLDER_NAME = "Events";
        private const string FILES_FOLDER_NAME = "Files";
        private const string INVESTIGATION_FOLDER_NAME = "Investigation";
        private const string REPORT_FOLDER_NAME = "Report";

        private static ParametersTemplatesManager _instance;
        #endregion Fields

        #region Properties
        public static ParametersTemplatesManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public ParametersTemplatesMap TemplatesMap { get; private set; }
        #endregion Properties

        static ParametersTemplatesManager()
        {
            _instance = new ParametersTemplatesManager();
        }

        private ParametersTemplatesManager()
        {
            TemplatesMap = new ParametersTemplatesMap();
        }

        /// <summary>
        /// Loads every template found in the template folders; a corrupt or old template file is deleted.
        /// </summary>
        public void Init()
        {
            var map = new ParametersTemplatesMap();
            foreach (var folder in new[] { EVENTS_FOLDER_NAME, FILES_FOLDER_NAME, INVESTIGATION_FOLDER_NAME, REPORT_FOLDER_NAME })
            {
                var directory = Path.Combine(Globals.TemplatesPath, folder);
                if (!Directory.Exists(directory))
                    continue;

                foreach (var fileName in Directory.GetFiles(directory, "*" + TEMPLATE_FILE_EXTENSION))
                {
                    try
                    {
                        bool shouldBeDeleted;
                        var template = ReadTemplate(fileName, out shouldBeDeleted);
                        if (shouldBeDeleted)
                            File.Delete(fileName);
                        else
                            map.AddTemplateParameters(template);
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }
            }
            TemplatesMap = map;
        }

        /// <summary>
        /// Reads the template file and tells whether it is a template of the given type.
        /// </summary>
        public VaildateTemplateResult ValidateTemplate(string fileName, ParametersTemplateType templateType)
        {
            TemplateBase template;
            try
            {
                bool shouldBeDeleted;
                template = ReadTemplate(fileName, out shouldBeDeleted);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return VaildateTemplateResult.FailedToRead;
            }

            if (template == null)
                return VaildateTemplateResult.FailedToRead;

            // The statistic template of the dialog is saved as an investigation template.
            var expectedType = templateType == ParametersTemplateType.StatisticTemplate ? ParametersTemplateType.Investigation : templateType;
            return template.TemplateType == expectedType ? VaildateTemplateResult.OK : VaildateTemplateResult.InvalidTemplateType;
        }

        /// <summary>
        /// Saves the template in the folder of its type and adds it to the map.
        /// </summary>
        public void SaveTemplate(TemplateBase template, ParametersTemplateType templateType)
        {
            var directory = GetTemplateDirectory(template.TemplateType);
            Directory.CreateDirectory(directory);
            SaveTemplate(template, Path.Combine(directory, template.Name + TEMPLATE_FILE_EXTENSION));
        }

        /// <summary>
        /// Saves the template in the given file and adds it to the map.
        /// </summary>
        public void SaveTemplate(TemplateBase template, string filePath)
        {
            using (var writer = new XmlTextWriter(filePath, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                ParametersTemplatesXMLUtility.WriteParameterTemplate(template, writer);
            }
            TemplatesMap.AddTemplateParameters(template);
        }

        public void DeleteInvestigationTemplate(TemplateBase template)
        {
            var filePath = Path.Combine(GetTemplateDirectory(template.TemplateType), template.Name + TEMPLATE_FILE_EXTENSION);
            if (File.Exists(filePath))
                File.Delete(filePath);
            TemplatesMap.DeleteInvestigationTemplate(template);
        }

        public IEnumerable<string> GetTemplateNames(ParametersTemplateType templateType)
        {
            var expectedType = templateType == ParametersTemplateType.StatisticTemplate ? ParametersTemplateType.Investigation : templateType;
            return TemplatesMap.GetTemplateNames(expectedType);
        }

        private static TemplateBase ReadTemplate(string fileName, out bool shouldBeDeleted)
        {
            var xml = File.ReadAllText(fileName);
            return ParametersTemplatesXMLUtility.ReadParametersTemplate(xml, Path.GetFileNameWithoutExtension(fileName), out shouldBeDeleted);
        }

        private static string GetTemplateDirectory(ParametersTemplateType templateType)
        {
            switch (templateType)
            {
                case ParametersTemplateType.Event:
                    return Path.Combine(Globals.TemplatesPath, EVENTS_FOLDER_NAME);
                case ParametersTemplateType.File:
                    return Path.Combine(Globals.TemplatesPath, FILES_FOLDER_NAME);
                case ParametersTemplateType.Report:
                    return Path.Combine(Globals.TemplatesPath, REPORT_FOLDER_NAME);
                default:
                    return Path.Combine(Globals.TemplatesPath, INVESTIGATION_FOLDER_NAME);
            }
        }
    }
}
