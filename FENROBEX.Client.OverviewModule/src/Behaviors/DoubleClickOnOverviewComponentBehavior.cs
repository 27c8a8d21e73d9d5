/*
 * Toggles an overview component between hidden and shown on double-click. The view model arrives
 * through the constructor, so this behavior is created in code rather than declared in XAML.
 */
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FENROBEX.Client.OverviewModule.Behaviors
{
    public class DoubleClickOnOverviewComponentBehavior : Behavior<UserControl>
    {

        private OverviewComponentViewModel _viewModel;
        public DoubleClickOnOverviewComponentBehavior(OverviewComponentViewModel vm)
        {
            _viewModel = vm;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            
            AssociatedObject.MouseDoubleClick += AssociatedObject_MouseDoubleClick;
        }

        private void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A hidden component is unhidden by a double-click anywhere on it. OnHideUnhide is
            // true while IsHidden is cleared and false afterwards.
            if (_viewModel.IsHidden)
            {
                _viewModel.OnHideUnhide = true;
                _viewModel.IsHidden = false;
                _viewModel.OnHideUnhide = false;
                e.Handled = true;
            }
            else 
            {
                // A visible component is hidden only when the double-click lands on the Image
                // named ComponentIcon, and other double-clicks pass on unhandled. Here
                // OnHideUnhide is false while IsHidden is set and true afterwards, the reverse of
                // the unhide branch.
                if (e.OriginalSource is Image && ((Image)e.OriginalSource).Name == "ComponentIcon")
                {
                    _viewModel.OnHideUnhide = false;
                    _viewModel.IsHidden = true;
                    _viewModel.OnHideUnhide = true;
                    e.Handled = true;
                }            
            }

            
        }
    }
}
