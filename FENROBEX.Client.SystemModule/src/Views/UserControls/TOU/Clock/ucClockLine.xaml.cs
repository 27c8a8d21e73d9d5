/*
 * Draws one straight WPF line from (X1, Y1) to (X2, Y2) and tags it with an hour number. The
 * coordinates are plain properties rather than dependency properties, so changing them does not by
 * itself invalidate the rendered shape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock
{
    /// <summary>
    /// Interaction logic for ucClockLine.xaml
    /// </summary>
    public partial class ucClockLine : Shape
    {
        private int _Hour;

        public ucClockLine()
        {
            InitializeComponent();
        }

        protected override Geometry DefiningGeometry
        {
            // A new geometry is built on every read, using whatever coordinate values are set at
            // that moment.
            get { return new LineGeometry(new Point(X1, Y1), new Point(X2, Y2)); }
        }

        public int Hour
        {
            get
            {
                return _Hour;
            }
            set
            {
                _Hour = value;
            }
        }

        public double X1 { get; set; }
        public double Y1 { get; set; }

        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
