/*
 * Holds a template topology with its charts and event classes, copying both sequences into new
 * lists on construction.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.CommonUI.Template
{
    public class TemplateTopologyContainer
    {
        public IEnumerable<TemplateChart> Charts { get; set; }
        public TemplateTopologyEnum Topology { get; private set; }
        public IEnumerable<EventClass> Events { get; set; }

        public bool IsEmpty { get; private set; }

        /// <summary>
        /// Each access builds a new instance with no topology and no charts; IsEmpty is set to true
        /// only here.
        /// </summary>
        public static TemplateTopologyContainer Empty
        {
            get { return new TemplateTopologyContainer(TemplateTopologyEnum.NO_TOPOLOGY, new List<TemplateChart>()) { IsEmpty = true }; }
        }

        public TemplateTopologyContainer(TemplateTopologyEnum toplogy, IEnumerable<TemplateChart> charts, IEnumerable<EventClass> events = null)
        {
            Charts = new List<TemplateChart>(charts);
            // A null events argument becomes an empty list, while charts must be non-null because
            // the List constructor throws on null.
            if (events != null)
            {
                Events = new List<EventClass>(events);
            }
            else
            {
                Events = new List<EventClass>();
            }
            this.Topology = toplogy;
        }
    }
}
