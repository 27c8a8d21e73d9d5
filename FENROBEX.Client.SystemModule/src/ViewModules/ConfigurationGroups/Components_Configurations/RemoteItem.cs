/*
 * Wraps a component so that its string form is whatever the component's GetVirtualName returns,
 * keeping the component itself available as Item.
 */
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Components_Configurations
{
    public class RemoteItem<T> where T : Component
    {
        public RemoteItem(T item)
        {
            Item = item;
        }

        public T Item { get;  private set; }

        public override string ToString()
        {

            return Item.GetVirtualName();
        }
    }
}
