/*
 * Named view-model item for SelectItemsControl. Its selection and enabled flags raise
 * property-change notifications, and a virtual hook lets derived classes react when IsSelected is
 * set.
 */
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Item to use within a SelectItemsControl control
    /// </summary>
    public class SelectableItem : BaseNamedViewModel, ISelectableItem
    {
        #region Fields

        protected bool _isSelected;
        protected bool _isEnabled;

        #endregion Fields

        #region Properties

        public virtual bool IsSelected
        {
            get => _isSelected;

            set
            {
                _isSelected = value;
                // The hook runs before the change notification, and both run on every set, even
                // when the value is unchanged.
                OnIsSelectedChangeHandler();
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public virtual bool IsEnabled
        {
            get => _isEnabled;

            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        #endregion Properties

        public SelectableItem(string displayName, bool isEnabled = true, bool isSelected = false) : base(displayName)
        {
            // Fields are set directly, so the constructor fires neither the hook nor change
            // notifications.
            _isSelected = isSelected;
            _isEnabled = isEnabled;
        }

        protected virtual void OnIsSelectedChangeHandler()
        {
            // Implement in the derived classes
        }
    }
}
