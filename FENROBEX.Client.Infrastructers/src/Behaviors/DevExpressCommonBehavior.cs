/*
 * Adds tree-list behavior for the component tree. Every node passed to the custom filter is
 * expanded, and adding a root node refreshes the view's search. Once the control loads, the
 * behaviors listed by the tree's view model are added to the control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class DevExpressCommonBehavior : Behavior<TreeListControl>
    {
        protected TreeViewModel TreeViewModel => AssociatedObject.Tag as TreeViewModel;


        protected override void OnAttached()
        {
            AssociatedObject.View.CustomNodeFilter += TreeListView_CustomNodeFilter;
            AssociatedObject.View.NodeChanged += TreeListView_NodeChanged;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.View.NodeChanged -= TreeListView_NodeChanged;
            AssociatedObject.View.CustomNodeFilter -= TreeListView_CustomNodeFilter;
            base.OnDetaching();
        }


        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            AddAditionalBehaviors();
        }

        void AddAditionalBehaviors()
        {
            var actual = Interaction.GetBehaviors(AssociatedObject);
            // A set of the current behaviors keeps an item that is already on the control from
            // being added twice.
            var asHash = new HashSet<Behavior>(actual);

            if (TreeViewModel?.AvailableBehaviors != null)
            {
                foreach (var item in TreeViewModel.AvailableBehaviors)
                {
                    try
                    {
                        if (!asHash.Contains(item))
                        {
                            // Detaching first frees a behavior still attached to another control,
                            // because a behavior can be attached to only one object at a time.
                            item.Detach();
                            actual.Add(item);
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure is traced and the loop moves on to the next behavior.
                        Trace.TraceError(exc.Message);
                    }
                }
            }
        }

        static void TreeListView_CustomNodeFilter(object sender, TreeListNodeFilterEventArgs e)
        {
            // Each node the filter is asked about is expanded, and the event is marked handled
            // without setting the node's visibility.
            e.Node.IsExpanded = true;
            e.Handled = true;
        }

        static void TreeListView_NodeChanged(object sender, TreeListNodeChangedEventArgs e)
        {
            // Only additions of root nodes go further; setting and then clearing the search string
            // makes the view run its search filtering again with the new root in place.
            if (e.ChangeType != NodeChangeType.Add || e.Node.ParentNode != null)
                return;
            ((sender as TreeListView)).SearchString = "a";
            ((sender as TreeListView)).SearchString = "";
        }
    }
}
