/*
 * Wraps a display name with a typed payload that is set once at construction and is read-only
 * afterwards.
 */
namespace FENROBEX.CommonUI.CustomControls
{
    public class SelectableItemWithValue<T> : SelectableItem
    {
        public SelectableItemWithValue(string displayName, T value, bool isEnabled = true, bool isSelected = false)
            : base(displayName, isEnabled, isSelected)
        {
            this.Value = value;
        }
        public T Value { get; private set; }
    }
}
