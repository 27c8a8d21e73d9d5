/*
 * Base node for the common tree views. The display name is a WPF dependency property that defaults
 * to an empty string, so bindings see its changes. The constructor creates an empty child
 * collection of the same node type. Subclasses add selection or images and may override the empty
 * CleanUp hook.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.CommonTree
{
    using System.Windows;
    using FENROBEX.CommonUI.Data;

    public class CommonTreeItemViewModel : DependencyObject
    {
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(CommonTreeItemViewModel), new PropertyMetadata(string.Empty));

        public CommonTreeItemViewModel(string displayName)
        {
            this.Children = new RangeObservableCollection<CommonTreeItemViewModel>();
            this.DisplayName = displayName;
        }

        public RangeObservableCollection<CommonTreeItemViewModel> Children { get; private set; }

        public bool IsDisabled { get; set; }

        public virtual void CleanUp()
        {
           
           
        }

        /// <summary>
        /// These are plain auto-properties, so unlike DisplayName they raise no change
        /// notification.
        /// </summary>
        public bool IsExpanded { get; set; }
        public string DisplayName 
        {
            get
            {
                return (string)GetValue(CommonTreeItemViewModel.DisplayNameProperty);
            }

            set
            {
                SetValue(CommonTreeItemViewModel.DisplayNameProperty, value);
            }
        }
    }
}
