/*
 * Marks the ISelecteableUnitConfiguration held in a control's Tag as selected whenever a mouse
 * button goes down on the control.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using FENROBEX.Client.Infrastructers.ViewModels.Preset;

    public class SelectOnClickBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewMouseDown tunnels, so the selection happens even when a child control handles
            // the click itself.
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject.Tag is ISelecteableUnitConfiguration)
            {
                ISelecteableUnitConfiguration selecteableUnitConfiguration = AssociatedObject.Tag as ISelecteableUnitConfiguration;
                if (selecteableUnitConfiguration != null)
                {
                    selecteableUnitConfiguration.IsSelected = true;
                }
            }
        }
    }
}
