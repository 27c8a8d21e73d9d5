/*
 * Pairs a value with display text and an enabled flag.
 */
namespace FENROBEX.CommonUI.ViewModels
{
    public class SimpleValueAndDescription<T>
    {
        public T Value { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
    }
}
