/*
 * Once the attached Grid first loads, adds to it each behavior its chart view model offers that
 * the Grid does not already carry. The Loaded handler is hooked on attach and unhooked on detach,
 * and a flag makes later Loaded events return early. A failure adding one behavior is traced and
 * the loop moves on.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation.ViewModels;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class CommonChartBehavior : Behavior<Grid>
    {
        protected bool _isControlLoaded;

        /// <summary>
        /// Null when the DataContext is not a ChartViewModelBase, which skips the merge entirely.
        /// </summary>
        protected ChartViewModelBase ChartVM => AssociatedObject.DataContext as ChartViewModelBase;

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // A Grid can raise Loaded again when it re-enters the visual tree, so only the first
            // event merges behaviors.
            if (!_isControlLoaded)
            {
                _isControlLoaded = !_isControlLoaded;
            }
            else
            {
                return;
            }

            AddAditionalBehaviors();
        }

        private void AddAditionalBehaviors()
        {
            var behaviors = Interaction.GetBehaviors(AssociatedObject);
            // Snapshot of the behaviors present before the merge, used for lookups.
            var behaviorsColl = new System.Collections.Generic.HashSet<Behavior>(behaviors);
            
            if (ChartVM != null && ChartVM.AvailableBehaviors != null)
            {
                foreach (var behavior in ChartVM.AvailableBehaviors)
                {
                    try
                    {
                        if (!behaviorsColl.Contains(behavior))
                        {
                            // A behavior can be attached to only one object, so it is detached
                            // first; adding it to the collection attaches it to the Grid.
                            behavior.Detach();
                            behaviors.Add(behavior);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError(e.Message);
                    }
                }
            }
        }
    }
}
