using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    /// Represents Report template
    /// </summary>
    public class ReportTemplate : TemplateBase
    {
        /// <summary>
        /// Instantiates <see cref="ReportTemplate"/>
        /// </summary>
        /// <param name="name">template name</param>
        public ReportTemplate(string name)
            : base(ParametersTemplateType.Report)
        {
            // The name is the key in the report map. Reading the XML back gives an
            // InvestigationTemplate.
            Name = name;
        }

        /// <summary>
        /// Gets template name
        /// </summary>
        /// <value>template name</value>
        public override string Name { get; set; }
    }
}
