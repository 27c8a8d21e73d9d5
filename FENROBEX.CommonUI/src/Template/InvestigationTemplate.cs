using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    ///  Represents Investigation template
    /// </summary>
    public class InvestigationTemplate : TemplateBase
    {
        /// <summary>
        /// Instantiates <see cref="InvestigationTemplate" />
        /// </summary>
        /// <param name="name">Template name</param>
        public InvestigationTemplate(string name)
            : base(ParametersTemplateType.Investigation)
        {
            // The name is the key in the investigation map, so renaming an added template leaves
            // it under its old key.
            Name = name;
        }

        /// <summary>
        /// Gets template name
        /// </summary>
        /// <value>template name</value>
        public override string Name { get; set; }
    }
}
