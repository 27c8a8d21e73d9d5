/*
 * A WPF adorner that hosts a single control over an adorned element and positions it from a
 * component location. Child attaches the control to the visual tree and detaches the previous one.
 * Measuring passes the constraint straight to the child, and arranging places the child at an
 * offset taken from the location.
 */
using System;



using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps
{
    public class OverviewComponentAdorner : Adorner
    {
        private FENROBEX.Client.Infrastructers.ViewModels.Overview.ComponentLocation _componentLocation;
        private Control _child;
        public OverviewComponentAdorner(System.Windows.UIElement adornedElement, FENROBEX.Client.Infrastructers.ViewModels.Overview.ComponentLocation componentLocation)
            : base(adornedElement)
        {
            _componentLocation = componentLocation;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Always reports one visual child, matching GetVisualChild, which accepts only
                // index 0.
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException();
            return _child;
        }

        public Control Child
        {
            get { return _child; }
            set
            {
                // The previous control is detached before the new one is attached, so the adorner
                // holds at most one child.
                if (_child != null)
                    RemoveVisualChild(_child);

                _child = value;

                if (_child != null)
                    AddVisualChild(_child);
            }
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // The location's Latitude is used as the X offset and its Longitude as the Y offset,
            // and the child is given the full final size. The returned size is the child's current
            // ActualWidth and ActualHeight.
            _child.Arrange(new System.Windows.Rect(
                new System.Windows.Point(_componentLocation.Latitude, _componentLocation.Longitude), finalSize));
            return new System.Windows.Size(_child.ActualWidth, _child.ActualHeight);
        }


    }
}
