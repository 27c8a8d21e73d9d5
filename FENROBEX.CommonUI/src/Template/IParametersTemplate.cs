namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    /// A named parameters template of one template type.
    /// </summary>
    public interface IParametersTemplate
    {
        string Name { get; set; }

        ParametersTemplateType TemplateType { get; }
    }
}
