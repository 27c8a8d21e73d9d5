using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Wrap panel that stretches last child item to panel's width
    /// </summary>
    public class FillLastChildWrapPanel : WrapPanel
    {
        private const double DEFAULT_LAST_CHILD_WIDTH = 200;

        public FillLastChildWrapPanel()
            : base()
        {
        }

        /// <summary>
        /// Lays every child out on one row at the top (runningSize.Height stays 0), so children do
        /// not wrap here. Only the last child gets the leftover width.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // get sum of children widths (all children except the last one)
            double sum = 0;

            var itemCollection = this.InternalChildren;

            // With no children nothing is arranged and the full bounds are returned.
            if (itemCollection.Count == 0)
            {
                return arrangeBounds;
            }

            Size runningSize = new Size(0, 0);

            // Stops one short of the end because the last child is sized separately below.
            for (int i = 0; i < itemCollection.Count - 1; i++)
            {
                // sum of children widths
                sum += itemCollection[i].DesiredSize.Width;

                // arrange it to correct position
                itemCollection[i].Arrange(new Rect(runningSize.Width, runningSize.Height,
                                                   itemCollection[i].DesiredSize.Width, itemCollection[i].DesiredSize.Height));

                // increase running position by the size of previous child
                runningSize.Width = runningSize.Width + itemCollection[i].DesiredSize.Width;
            }

            // calculate available width for last child
            double availableWidth = arrangeBounds.Width - sum;

            // Example: bounds 500 wide, earlier children 100 and 150, so the last child starts at
            // x=250 with width 250. If the earlier children use 500 or more, it falls back to 200
            // wide and extends past the bounds.
            if (availableWidth > 0)
            {
                // arrange last children to available size
                itemCollection[itemCollection.Count - 1].Arrange(new Rect(runningSize.Width, runningSize.Height,
                                                   availableWidth, arrangeBounds.Height));
            }
            else
            {
                // arrange last children to default size
                itemCollection[itemCollection.Count - 1].Arrange(new Rect(runningSize.Width, runningSize.Height,
                                                  DEFAULT_LAST_CHILD_WIDTH, arrangeBounds.Height));
            }
            return arrangeBounds;
		}
    }
}
