/*
 * Code-behind for a triangular edit button. The triangle's fill fades to FILL_OPACITY while
 * hovered, returns to full opacity while pressed, and fades again on release. Releasing the left
 * button raises OnClicked. Size reshapes the triangle, and LabelSize sets the caption's font size
 * or hides the caption.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock
{
    /// <summary>
    /// ucEditButton.xaml 的交互逻辑
    /// </summary>
    public partial class ucEditButton : UserControl
    {
        /// <summary>
        /// The fill opacity used while the pointer hovers over the triangle, and again after a
        /// click is released.
        /// </summary>
        private double FILL_OPACITY = 0.4;

        public delegate void ClickedHandler(object obj, MouseButtonEventArgs e);
        public event ClickedHandler OnClicked;
        /// <summary>
        /// Raises OnClicked with this control as the sender rather than the inner element that got
        /// the mouse event; with no subscribers, nothing happens.
        /// </summary>
        protected void Clicked(object sender, MouseButtonEventArgs e)
        {
            if (OnClicked != null)
            {
                OnClicked(this, e);
            }
        }
        public ucEditButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The right angle sits at the origin. The height sets the extent along x and the width the
        /// extent along y, so Size(20, 10) gives the points (0,0), (10,0) and (0,20).
        /// </summary>
        public void Size(double width, double height)
        {
            this.TriangleEditButton.Points = new PointCollection { new Point(0, 0), new Point(height, 0), new Point(0, width) };
        }

        /// <summary>
        /// The property is write-only. Values below 1, including 0 and negatives, hide the caption
        /// and keep its previous font size. Values of 1 or more set the font size and make the
        /// caption visible.
        /// </summary>
        public double LabelSize
        {
            set
            {
                if (value < 1)
                    this.LabelEdit.Visibility = Visibility.Hidden;
                else
                {
                    this.LabelEdit.FontSize = value;
                    this.LabelEdit.Visibility = Visibility.Visible;
                }
            }
        }

        #region UI Event Methods

        private void TriangleEditButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // These handlers change the opacity of the triangle's Fill brush itself, so any other
            // element that shares that brush changes too.
            TriangleEditButton.Fill.Opacity = FILL_OPACITY;
        }

        private void TriangleEditButton_MouseLeave(object sender, MouseEventArgs e)
        {
            TriangleEditButton.Fill.Opacity = 1;
        }

        private void TriangleEditButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TriangleEditButton.Fill.Opacity = 1;
        }

        /// <summary>
        /// The fill returns to the hover opacity before the click is raised, because the pointer is
        /// still over the triangle at release.
        /// </summary>
        private void TriangleEditButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TriangleEditButton.Fill.Opacity = FILL_OPACITY;

            Clicked(sender, e);
        }

        #endregion

    }
}
