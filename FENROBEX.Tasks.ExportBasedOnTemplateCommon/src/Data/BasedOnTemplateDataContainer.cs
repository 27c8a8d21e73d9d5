/*
 * Holds the settings of a template-based export: a list of parameter templates, each with its own
 * templates per event class, plus one layout template and a few display options. Entries are added
 * or removed by Guid. ToXmlStr passes the whole container to BasedOnTemplateXMLUtility, which
 * writes it out as XML.
 */
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Template;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data
{
    /// <summary>
    /// Template bound to one event class. Type is also the key under which this entry sits in
    /// ParameterTemplateData.EventsToTemplateMap, and TemplateObject is parsed from TemplateXml
    /// when the XML is read.
    /// </summary>
    public class EventTemplateData
    {
        public string Name { get; set; }
        public EventClass Type { get; set; }
        public TemplateBase TemplateObject { get; set; }
        public string TemplateXml { get; set; }
    }

    public class ParameterTemplateData
    {
        public string Name { get; set; }
        public ParametersTemplateType Type { get; set; }
        public TemplateBase TemplateObject { get; set; }
        public string Xml { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// Keyed by event class, so a parameter template holds at most one event template per
        /// class; when read from XML, a later entry of the same class replaces an earlier one. An
        /// empty map writes no EventsTemplates element.
        /// </summary>
        public Dictionary<EventClass, EventTemplateData> EventsToTemplateMap { get; set; } = new Dictionary<EventClass, EventTemplateData>();
    }

    public class BasedOnTemplateDataContainer
    {
        public List<ParameterTemplateData> ParameterTemplates { get; set; } = new List<ParameterTemplateData>();

        public LayoutTemplateData LayoutTemplate { get; set; }

        public PowerFactorDisplayModeEnum PowerFactorDisplayMode { get; set; }

        public AngleModeEnum AngelMode { get; set; }
        public FlaggingApproachEnum FlaggingApproach { get; set; }

        /// <summary>
        /// Appends without checking for an existing Id, so duplicate Ids can occur. Only the raw
        /// XML is stored; TemplateObject stays null here.
        /// </summary>
        public void AddParameterTemplate(string paramName,ParametersTemplateType type, string templateXmL, Guid id)
        {
            ParameterTemplateData parameterTemplateData = new ParameterTemplateData();
            parameterTemplateData.Id=(id);
            parameterTemplateData.Name=(paramName);
            parameterTemplateData.Type=(type);
            parameterTemplateData.Xml=(templateXmL);

            ParameterTemplates.Add(parameterTemplateData);
        }

        /// <summary>
        /// Removes only the first entry whose Id matches; an unknown Id leaves the list unchanged.
        /// </summary>
        public void RemoveParameterTemplate(Guid templateID)
        {
            ParameterTemplateData parameterTemplateData = ParameterTemplates.FirstOrDefault(x => x.Id == templateID);
            if (parameterTemplateData != null)
            {
                ParameterTemplates.Remove(parameterTemplateData);
            }
        }

        /// <summary>
        /// Writes UTF-8 XML holding only ParameterTemplates and LayoutTemplate, so
        /// PowerFactorDisplayMode, AngelMode and FlaggingApproach are not part of this string.
        /// LayoutTemplate must be set, because the writer reads its Name and Xml.
        /// </summary>
        public string ToXmlStr()
        {
            return BasedOnTemplateXMLUtility.WriteXML(this);
        }
    }

    public class LayoutTemplateData 
    {
        public string Name { get; set; }

        public string Xml { get; set; }
        public WordTemplate Template { get; set; }
    }
}
