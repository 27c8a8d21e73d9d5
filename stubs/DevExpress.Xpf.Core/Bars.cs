// Stand-in for DevExpress WPF bars and popup menus (DevExpress.Xpf.Bars), which no registry serves here: bar items
// raise ItemClick; links and menu customizations are kept in lists.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/bars", "dxb")]

namespace DevExpress.Xpf.Bars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            this.Item = item;
            this.Link = link;
        }

        public BarItem Item { get; private set; }

        public BarItemLink Link { get; private set; }
    }

    /// <summary>A command of a bar or menu.</summary>
    public class BarItem : FrameworkContentElement, IBarManagerControllerAction
    {
        public event ItemClickEventHandler ItemClick;

        public object Content { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsEnabled { get; set; } = true;
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarSubItem : BarItem
    {
    }

    /// <summary>An appearance of an item in a bar or menu.</summary>
    public abstract class BarItemLinkBase : FrameworkContentElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class BarItemLink : BarItemLinkBase
    {
        public BarItem Item { get; set; }

        public string BarItemName { get; set; }
    }

    public class BarButtonItemLink : BarItemLink
    {
    }

    public class BarSubItemLink : BarItemLink
    {
    }

    public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
    {
    }

    /// <summary>A popup menu: its name and the links it shows.</summary>
    public class PopupMenu : FrameworkContentElement
    {
        public PopupMenu()
        {
            this.ItemLinks = new BarItemLinkCollection();
        }

        public BarItemLinkCollection ItemLinks { get; private set; }
    }

    /// <summary>A change to a menu made before it is shown: an item to add, or an item to remove.</summary>
    public interface IBarManagerControllerAction
    {
    }

    public class RemoveBarItemAndLinkAction : FrameworkContentElement, IBarManagerControllerAction
    {
        public string ItemName { get; set; }
    }

    public class BarManagerActionCollection : ObservableCollection<IBarManagerControllerAction>
    {
    }
}
