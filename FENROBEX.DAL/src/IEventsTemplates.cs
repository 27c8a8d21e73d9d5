/*
 * Event template storage in which templates are addressed by integer ID, and GetAllTemplates
 * returns an ID-to-string map.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.EventTemplates;

namespace FENROBEX.DAL
{
  public interface IEventsTemplates
  {
    int InsertTemplate(EventTemplate Template);

    void UpdateTemplate(EventTemplate Template);

    void DeleteTemplate(int TemplateID);

    EventTemplate GetTemplate(int TemplateID);

    Dictionary<int, string> GetAllTemplates();
  }
}
