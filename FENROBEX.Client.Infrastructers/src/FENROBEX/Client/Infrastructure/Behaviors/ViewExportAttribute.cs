using System;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// Exports a view to MEF with the name of the region it goes into; AutoPopulateExportedViewsBehavior
    /// imports every such export and adds it to the region of that name.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute, IViewRegionRegistration
    {
        public ViewExportAttribute()
            : base(typeof(object))
        {
        }

        public string ViewName { get; set; }

        public string RegionName { get; set; }
    }
}
