/*
 * Holds loaded templates in four dictionaries, one per template kind: event templates keyed by
 * event class and user tag, file templates by format, and investigation and report templates by
 * name. Templates enter through AddTemplateParameters, which routes each one by its TemplateType,
 * and a second add with the same key replaces the first. Lookups hand back the stored objects,
 * while the list getters return new collections, so callers can enumerate them while templates are
 * added or removed.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Events.Enums;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    /// Contains list of Event and File Template
    /// </summary>
    public class ParametersTemplatesMap
    {
        private Dictionary<EventTemplateKey, EventParametersTemplate> _evenClassToParametersMap;
        private Dictionary<SupportedFileFormatType, FileExtentionParametersTemplate> _fileExtensionToParameterListMap;
        private Dictionary<string, InvestigationTemplate> _investigationTemplateMap;
        private Dictionary<string, ReportTemplate> _reportTemplates;

        public ParametersTemplatesMap()
        {
            _evenClassToParametersMap = new Dictionary<EventTemplateKey, EventParametersTemplate>();
            _fileExtensionToParameterListMap = new Dictionary<SupportedFileFormatType, FileExtentionParametersTemplate>();
            _investigationTemplateMap = new Dictionary<string, InvestigationTemplate>();
            _reportTemplates = new Dictionary<string, ReportTemplate>();
        }

        /// <summary>
        /// Dispatch is on TemplateType, followed by a type check; null input, or a template whose
        /// class does not match its declared type, fails the check and is silently not stored.
        /// </summary>
        public void AddTemplateParameters(TemplateBase parametersTemplate)
        {
            if (parametersTemplate == null)
                return;

            switch (parametersTemplate.TemplateType)
            {
                case ParametersTemplateType.Event:
                    var e = parametersTemplate as EventParametersTemplate;
                    if (e != null)
                        _evenClassToParametersMap[e.EventKey] = e;
                    break;

                case ParametersTemplateType.File:
                    var f = parametersTemplate as FileExtentionParametersTemplate;
                    if (f != null)
                        _fileExtensionToParameterListMap[f.FileType] = f;
                    break;

                case ParametersTemplateType.Report:
                    var r = parametersTemplate as ReportTemplate;
                    // Report and investigation entries are keyed by Name, so a null name makes the
                    // dictionary indexer throw ArgumentNullException, and a repeated name
                    // overwrites the earlier template.
                    if (r != null)
                        _reportTemplates[r.Name] = r;
                    break;

                case ParametersTemplateType.Investigation:
                    var i = parametersTemplate as InvestigationTemplate;
                    if (i != null)
                        _investigationTemplateMap[i.Name] = i;
                    break;
            }
        }

        public bool TryGetEventParameters(EventTemplateKey eventKey, out EventParametersTemplate eventTemplate)
        {
            return _evenClassToParametersMap.TryGetValue(eventKey, out eventTemplate);
        }

        public bool TryGetFileParameters(SupportedFileFormatType fileType,
            out FileExtentionParametersTemplate fileExtentionTemplate)
        {
            // EPQZIP has no template of its own: it is looked up as PQZIP, so both formats share
            // one file template.
            if (fileType == SupportedFileFormatType.EPQZIP)
                fileType = SupportedFileFormatType.PQZIP;
            return _fileExtensionToParameterListMap.TryGetValue(fileType, out fileExtentionTemplate);
        }

        public IEnumerable<EventParametersTemplate> GetAllEventParametersTemplates()
        {
            // Returns a copy, so later adds do not change the returned sequence.
            return _evenClassToParametersMap.Values.ToList();
        }

        public IEnumerable<TemplateBase> GetInvestigationTemplates()
        {
            return new List<TemplateBase>(_investigationTemplateMap.Values);
        }

        public IEnumerable<TemplateBase> GetReportTemplates()
        {
            return new List<TemplateBase>(_reportTemplates.Values);
        }

        public IEnumerable<FileExtentionParametersTemplate> GetAllFileParametersTemplates()
        {
            return _fileExtensionToParameterListMap.Values.ToList();
        }

        /// <summary>
        /// Total over all four maps; InvestigationTemplatesCount gives only the investigation
        /// share.
        /// </summary>
        public int Count()
        {
            return _evenClassToParametersMap.Count
                   + _fileExtensionToParameterListMap.Count
                   + _investigationTemplateMap.Count
                   + _reportTemplates.Count;
        }

        public int InvestigationTemplatesCount()
        {
            return _investigationTemplateMap.Count;
        }

        public IEnumerable<string> GetTemplateNames(ParametersTemplateType templateType)
        {
            // Report names are taken from _reportTemplates, not from the investigation map.
            if (templateType == ParametersTemplateType.Investigation)
                return _investigationTemplateMap.Keys.ToList();
            if (templateType == ParametersTemplateType.Report)
                return _reportTemplates.Keys.ToList();

            return new List<string>();
        }

        /// <summary>
        /// Searches only investigation templates; on a miss oldTemplate is null and the result is
        /// false, and a null name throws from TryGetValue.
        /// </summary>
        public bool TryGetInvestigation(string name, out TemplateBase oldTemplate)
        {
            oldTemplate = null;
            InvestigationTemplate template = null;
            var retVal = _investigationTemplateMap.TryGetValue(name, out template);
            oldTemplate = template;
            return retVal;
        }

        public void DeleteInvestigationTemplate(TemplateBase template)
        {
            // Removes by the template's current Name, so renaming a stored investigation template
            // before deleting it leaves the entry in place; an absent name is a no-op.
            _investigationTemplateMap.Remove(template.Name);
        }
    }
}
