namespace FENROBEX.Translator
{
    /// <summary>
    /// An enum value and its (translated) description, as EnumHelper lists them for combo boxes
    /// and lists.
    /// </summary>
    public class ValueAndDescription
    {
        public object Value { get; set; }

        public string Description { get; set; }
    }
}
