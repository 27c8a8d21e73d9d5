/*
 * Pairs a value of any type with a description and an enabled flag.
 */
namespace FENROBEX.CommonUI.ExportWizard.Data
{
    public class ValueAndDescriptionExportWizard<T>
    {
        public T Value { get; set; }

        public string Description { get; set; }

        public bool IsEnabled { get; set; }
    }
}
