/*
 * Code-behind for a clock label made of an outer and an inner grid, each rotated by the third
 * transform in its transform group. Rotate turns the outer frame. The inner frame is
 * counter-rotated so the label's net angle stays at InnerAgnle. Content, FontSize and FontWeight
 * pass through to the inner label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock
{
    /// <summary>
    /// ucDayLabel.xaml 的交互逻辑
    /// </summary>
    public partial class ucDayLabel : UserControl
    {
        /// <summary>
        /// Holds the angle the label should show regardless of how the outer frame is rotated. It
        /// starts at 0, so by default the text stays unrotated.
        /// </summary>
        private double _InnerAngle;
        public ucDayLabel()
        {
            InitializeComponent();

            _InnerAngle = 0;
        }

        /// <summary>
        /// These members hide the UserControl versions and forward to the inner label. Code that
        /// goes through a UserControl reference reaches the base properties instead.
        /// </summary>
        public new String Content
        {
            set { LabelInnerFrame.Content = value; }
            get { return LabelInnerFrame.Content.ToString(); }
        }
        public new double FontSize
        {
            set { LabelInnerFrame.FontSize = value; }
            get { return LabelInnerFrame.FontSize; }
        }
        public new FontWeight FontWeight
        {
            set { LabelInnerFrame.FontWeight = value; }
            get { return LabelInnerFrame.FontWeight; }
        }
        /// <summary>
        /// The setter stores the target angle and sets the inner rotation to the target minus the
        /// outer angle, so the two rotations add up to the target. For example, with the outer
        /// frame at 90 and a target of 0, the inner frame gets -90.
        /// </summary>
        public double InnerAgnle
        {
            set
            {
                _InnerAngle = value;
                // This requires each grid's RenderTransform to be a TransformGroup whose element
                // at index 2 is a RotateTransform. Any other layout throws a cast or index
                // exception.
                double ang = ((RotateTransform)(((TransformGroup)this.gridOutterFrame.RenderTransform).Children[2])).Angle;
                ((RotateTransform)(((TransformGroup)this.gridInnerFrame.RenderTransform).Children[2])).Angle = _InnerAngle - ang;
            }
            get { return _InnerAngle; }
        }

        /// <summary>
        /// The outer frame is turned by ang about the given center, and the inner frame is reset to
        /// _InnerAngle - ang. Calling this keeps the label's net angle at InnerAgnle; with ang 30
        /// and InnerAgnle 0, the inner frame gets -30.
        /// </summary>
        public void Rotate(double ang, double centerX, double centerY)
        {
            ((RotateTransform)(((TransformGroup)this.gridOutterFrame.RenderTransform).Children[2])).Angle = ang;
            ((RotateTransform)(((TransformGroup)this.gridOutterFrame.RenderTransform).Children[2])).CenterX = centerX;
            ((RotateTransform)(((TransformGroup)this.gridOutterFrame.RenderTransform).Children[2])).CenterY = centerY;
            ((RotateTransform)(((TransformGroup)this.gridInnerFrame.RenderTransform).Children[2])).Angle = _InnerAngle - ang;
        }
    }
}
