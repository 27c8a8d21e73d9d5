/*
 * On a double click in a ListBox, finds the data object under the mouse with
 * GetObjectDataFromPoint and passes it to the INotifyDoubleClick held in the Tag, if there is one.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ListBoxDoubleClickBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.MouseDoubleClick += AssociatedObject_MouseDoubleClick;
        }

        void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The position is relative to the sender, which is the ListBox that raised
            // MouseDoubleClick.
            var point = e.GetPosition(sender as System.Windows.UIElement);
            object o = AssociatedObject.GetObjectDataFromPoint(point);
            INotifyDoubleClick notifyDoubleClick = AssociatedObject.Tag as INotifyDoubleClick;
            if (notifyDoubleClick != null)
            {
                notifyDoubleClick.NotifyDoubleClick(o);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }

}
