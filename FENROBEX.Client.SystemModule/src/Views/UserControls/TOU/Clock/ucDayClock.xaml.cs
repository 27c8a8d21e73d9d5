using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data;
using Microsoft.Expression.Shapes;
using Microsoft.Expression.Media;

namespace FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock
{
    /// <summary>
    /// Interaction logic for ucDayClock.xaml
    /// </summary>
    public partial class ucDayClock : UserControl
    {
        /// <summary>
        /// Fraction of the smaller side (width or height) used for tariff arc thickness, centre arc
        /// size and label font sizes. At 400 px, tariff arcs are 124 px thick.
        /// </summary>
        double ARC_THIKNESS = 0.31;
        /// <summary>
        /// Tick lengths are percentages of the smaller side. At 400 px a bold tick is 40 px long
        /// and a small tick is 24 px.
        /// </summary>
        double BIG_LINE_PERCENT = 10;
        double SMALL_LINE_PERCENT = 6;
        /// <summary>
        /// Opacity of the tariff and centre arcs while the mouse hovers an editable clock. Other
        /// handlers set it back to 1.
        /// </summary>
        double OPACITY = 0.7;

        double EDIT_BUTTON_FONT_SIZE = 0.05;
        double EDIT_BUTTON_SIZE_PERCENTAGE = 0.2;

        /// <summary>
        /// Arcs grouped by tariff ID, so one tariff can own several separate pieces of the day.
        /// </summary>
        private Dictionary<int, List<Arc>> _ArcCollection;
        /// <summary>
        /// Keyed by hour 0..23. SetLinesProperties indexes every key, so AddLines must have filled
        /// all 24 before any resize.
        /// </summary>
        private Dictionary<int, ucClockLine> _LineList;
        private Dictionary<int, ucDayLabel> _LinesLabels;

        private List<Arc> _CenterArcs;
        private List<System.Windows.Controls.Label> _CenterLabels;

        private List<DayPartData> _DayParts;

        private Brush _NightColor;
        private Brush _DayColor;
        private Brush _LineColor;

        private int _InitHour;
        private int _clockHourPosition;

        private double _NightTimeStart;
        private double _DayTimeStart;


        private System.Windows.Point _StartPoint;
        private bool _IsEditable;

        /// <summary>
        /// True only while DoDragDrop runs, so CanDrag refuses to start a second, nested drag.
        /// </summary>
        private volatile bool _IsBeingDragged;
        private DragDropEffects _DDEffect;

        public delegate void DataChangedHandler(object obj, System.EventArgs e);
        public event DataChangedHandler OnDataChanged;

        public delegate void EditClickedHandler(object obj, MouseButtonEventArgs e);
        public event EditClickedHandler OnEditClicked;

        /// <summary>
        /// Registered under the name "IsEditableDP" so that it matches the CLR wrapper below. The
        /// default is false, but the constructor sets _IsEditable to true directly, so the field
        /// and this property can differ until the property is assigned.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
           DependencyProperty.Register("IsEditableDP", typeof(bool), typeof(ucDayClock), new PropertyMetadata(false, IsEditablePropertyChanged));

        public bool IsEditableDP
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// Forwards to IsEditable so that binding the property also shows or hides the edit button.
        /// </summary>
        static void IsEditablePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((ucDayClock)obj).IsEditable = (bool)e.NewValue;
        }

        public ucDayClock()
        {
            InitializeComponent();

            _ArcCollection = new Dictionary<int, List<Arc>>();
            _LineList = new Dictionary<int, ucClockLine>();
            _CenterArcs = new List<Arc>();
            _LinesLabels = new Dictionary<int, ucDayLabel>();
            _CenterLabels = new List<System.Windows.Controls.Label>();
            _DayParts = new List<DayPartData>();

            // Colours must exist before InitControls, because the centre arcs and ticks read them.
            // At this point ActualWidth/Height are still 0, so everything is drawn at zero size
            // until the first SizeChanged.
            InitColors();
            InitControls();
            InitData();

            // Set after InitControls, so the drawing steps above run with the field at its default
            // of false.
            _IsEditable = true;
            _IsBeingDragged = false;

            EditButton.OnClicked += new ucEditButton.ClickedHandler(EditButton_OnClicked);
        }

        /// <summary>
        /// Event fires when data about time and colors data changed. Event notifies all subscribers about new data;
        /// </summary>
        /// <param name="obj">object which sends this event. (assigned by CLR)</param>
        /// <param name="e">arguments of this event. (assigned by CLR)</param>
        protected void DataChanged(object obj, EventArgs e)
        {
            if (OnDataChanged != null)
            {
                OnDataChanged(this, e);
            }
        }

        /// <summary>
        /// Event is fired, when user press left mouse button 2 times inside clock.
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">fill this argument with new data and call it as method. (assigned by CLR)</param>
        protected void EditClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OnEditClicked != null)
            {
                OnEditClicked(this, e);
            }
        }

        /// <summary>
        /// Set color of day part where tariff part is chosen
        /// </summary>
        /// <param name="tariff">tariff which time part is changed</param>
        public void SetArcTariffColor(TariffViewModel tariff)
        {
            // Throws KeyNotFoundException if no piece was ever added for this tariff ID.
            foreach (Arc arc in _ArcCollection[tariff.ID])
            {
                arc.Fill = new SolidColorBrush(tariff.Color);
            }
        }

        /// <summary>
        /// clear tariff by ID
        /// </summary>
        /// <param name="tariffID">ID of tariff</param>
        internal void ClearArcTariff(int tariffID)
        {
            // Throws if the tariff ID is unknown. The key stays in the dictionary with an empty
            // list. _DayParts is not changed here.
            foreach (Arc arc in _ArcCollection[tariffID])
            {
                ucGrid.Children.Remove(arc);
            }
            _ArcCollection[tariffID].Clear();
        }

        /// <summary>
        /// Sets clock control's settings.
        /// </summary>
        public void Set()
        {
            // AddCenterControls rebuilds the centre arcs and labels from the current colours and
            // day/night hours, so changed settings only show after this call or a resize.
            SetGridProperties();
            SetArcsProperties();
            AddCenterControls();
            SetLinesProperties();
        }

        /// <summary>
        /// Clear all dayParts on early day
        /// </summary>
        public void ClearDayParts()
        {
            //delete from grid all pices which is beloning time part
            foreach (var list in _ArcCollection.Values)
            {
                foreach (Arc arc in list)
                {
                    ucGrid.Children.Remove(arc);
                }
            }
            // Clears arcs and their data together, so DayParts stays in step with what is drawn.
            _ArcCollection.Clear();
            _DayParts.Clear();
        }

        /// <summary>
        /// Adds new dayPart piece of day
        /// </summary>
        /// <param name="start">start time of part</param>
        /// <param name="end">end time of part</param>
        /// <param name="tariff">tariff of part</param>
        public void AddNewPiece(HoursAndMinutesData start, HoursAndMinutesData end, TariffData tariff)
        {
            // Arc thickness is fixed from the current size. Later resizes correct it through
            // SetArcsProperties.
            double wh = Math.Min(ActualWidth, ActualHeight);

            Arc arc = new Arc();

            arc.StartAngle = start.ToClockAngle();
            arc.EndAngle = end.ToClockAngle();

            // A missing colour is replaced with the string of default(Color) and written back onto
            // the shared TariffData.
            if (tariff.Color == null)
                tariff.Color = (new Color()).ToString();

            arc.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(tariff.Color));
            arc.ArcThickness = ARC_THIKNESS * wh;
            arc.ArcThicknessUnit = UnitType.Pixel;
            arc.Stretch = System.Windows.Media.Stretch.None;
            arc.Stroke = _LineColor;
            //if it's first part to tariff in arc collection
            if (!_ArcCollection.ContainsKey(tariff.ID))
            {
                _ArcCollection.Add(tariff.ID, new List<Arc>());
            }

            //add new part to collection.
            _ArcCollection[tariff.ID].Add(arc);

            ucGrid.Children.Add(arc);

            // Each piece is recorded so it can be copied when this clock is dropped onto another
            // one.
            DayPartData newDayPart = new DayPartData(start, end, tariff);

            _DayParts.Add(newDayPart);

        }

        /// <summary>
        /// Returns the live list, not a copy. Ellipse_Drop reads the source clock's list while
        /// rebuilding the target.
        /// </summary>
        public List<DayPartData> DayParts
        {
            get
            {
                return _DayParts;
            }
        }

        /// <summary>
        /// Gets or sets night color.
        /// </summary>
        public Brush NighColor
        {
            get
            {
                return _NightColor;
            }
            set
            {
                // Only a SolidColorBrush is accepted, because AddCenterControls parses the brush's
                // ToString() back into a Color.
                if (!(value is SolidColorBrush))
                    throw new System.ArgumentException(" SolidColorBrush object expected");

                _NightColor = value;
            }
        }

        /// <summary>
        /// Gets or sets day color.
        /// </summary>
        public Brush DayColor
        {
            get
            {
                return _DayColor;
            }
            set
            {
                if (!(value is SolidColorBrush))
                    throw new System.ArgumentException(" SolidColorBrush object expected");

                _DayColor = value;
            }
        }

        /// <summary>
        /// Gets or sets line color.
        /// </summary>
        public Brush LineColor
        {
            get
            {
                return _LineColor;
            }
            set
            {
                if (!(value is SolidColorBrush))
                    throw new System.ArgumentException(" SolidColorBrush object expected");

                _LineColor = value;
            }
        }

        public double DayTimeStart
        {
            get
            {
                return _DayTimeStart;
            }
            set
            {
                _DayTimeStart = value;
            }
        }

        public double NightTimeStart
        {
            get
            {
                return _NightTimeStart;
            }
            set
            {
                _NightTimeStart = value;
            }
        }

        /// <summary>
        /// Both values must be within 0..24 inclusive. Ticks are then turned by (clockHourPosition
        /// - initHour) * 15 degrees. For example, 6 and 0 rotate them by 90 degrees. The turn takes
        /// effect on the next Set or resize.
        /// </summary>
        public void SetInitHour(int initHour, int clockHourPosition)
        {
            if (initHour > 24 || initHour < 0 || clockHourPosition > 24 || clockHourPosition < 0)
            {
                throw new Exception("Unvalid Data");
            }

            _InitHour = initHour;
            _clockHourPosition = clockHourPosition;
        }

        /// <summary>
        /// Gets or sets task type. Edit task:true , Add task:false.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return _IsEditable;
            }
            set
            {
                _IsEditable = value;
                if (!value)
                {
                    EditButton.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }
                EditButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        // Clock Methods

        /// <summary>
        /// Rotates clock line from some centerX and centerY coordinates.
        /// </summary>
        private void RotateLine(ucClockLine l, double angle, double centerX, double centerY)
        {
            l.RenderTransform = new RotateTransform(angle, centerX, centerY);
        }
        /// <summary>
        /// Sets clock line settings.
        /// </summary>
        /// <param name="l">line object</param>
        /// <param name="c">new Color of line</param>
        /// <param name="x1">first x coordinate</param>
        /// <param name="y1">first y coordinate</param>
        /// <param name="x2">second x coordinate</param>
        /// <param name="y2">second y coordinate</param>
        private void SetLine(ucClockLine l, Brush c, double x1, double y1, double x2, double y2)
        {
            l.Stroke = c;
            l.X1 = x1;
            l.Y1 = y1;
            l.X2 = x2;
            l.Y2 = y2;
        }

        // Clock Events

        /// <summary>
        /// Seting control when control size changed.
        /// </summary>
        /// <param name="sender">object which sends this event.</param>
        /// <param name="e">arguments of this event.</param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetGridProperties();
            SetArcsProperties();
            SetLinesProperties();
            AddCenterControls();
            SetEditButtonControl();
        }
        /// <summary>
        /// Adds lines and numbers of them on the clock.
        /// </summary>

        private void AddLines()
        {
            double wh = Math.Min(ActualWidth, ActualHeight);
            double canvasRadius = Math.Min(wh, wh);
            //big line
            double centerLinePointX1 = BIG_LINE_PERCENT * canvasRadius / 100;
            //small line 
            double centerLinePointX1_small = SMALL_LINE_PERCENT * canvasRadius / 100;
            // One hour is 15 degrees (360 / 24).
            double ccwRotateAngle = (_clockHourPosition - _InitHour) * 15;

            for (int i = 0; i < 24; i++)
            {
                ucDayLabel l = new ucDayLabel();

                l.Content = i.ToString();

                ucClockLine k = new ucClockLine();

                k.Hour = i;

                // The -135 offset puts hour 0 at -135 degrees before the extra rotation, so with
                // no rotation hours 1, 4, 7, … fall on multiples of 45 and get the bold style. The
                // % 45 test uses exact double equality, which is exact only because every term is
                // a whole number.
                double alpha = (i) * 15 - 135 + ccwRotateAngle;

                if (alpha % 45 == 0)
                {
                    l.FontSize = ARC_THIKNESS * (canvasRadius + 1) / 8;
                    l.FontWeight = FontWeights.Bold;
                    l.Margin = new Thickness(wh / 2, wh / 2, 0, 0);
                    // Bold labels have margin wh/2, so the rotate offsets come to 0.
                    l.Rotate(alpha, wh / 2 - wh / 2, wh / 2 - wh / 2);
                    _LinesLabels.Add(i, l);
                    ucGrid.Children.Add(l);

                    k.StrokeThickness = 1.5;
                    // The tick starts at the right edge (x = wh, y = wh/2) and points inward. It
                    // is then rotated about the centre into its place.
                    SetLine(k, _LineColor, wh, wh / 2, wh - centerLinePointX1, wh / 2);
                    RotateLine(k, alpha, wh / 2, wh / 2);
                    _LineList.Add(i, k);
                    ucGrid.Children.Add(k);
                }
                else
                {
                    l.FontSize = ARC_THIKNESS * (canvasRadius + 1) / 10;
                    // Small labels sit further out, at wh/1.7. The rotate offsets wh/2 - wh/1.7
                    // bring the pivot back to the clock centre.
                    l.Margin = new Thickness(wh / 1.7, wh / 1.7, 0, 0);
                    l.Rotate(alpha, wh / 2 - wh / 1.7, wh / 2 - wh / 1.7);
                    _LinesLabels.Add(i, l);

                    ucGrid.Children.Add(l);

                    k.StrokeThickness = 1;
                    SetLine(k, _LineColor, wh, wh / 2, wh - centerLinePointX1_small, wh / 2);
                    RotateLine(k, alpha, wh / 2, wh / 2);
                    _LineList.Add(i, k);

                    ucGrid.Children.Add(k);
                }
            }
            MainEllipse.Stroke = _LineColor;
        }

        /// <summary>
        /// Sets the lines property.
        /// </summary>
        private void SetLinesProperties()
        {
            double wh = Math.Min(ActualWidth, ActualHeight);
            double canvasRadius = Math.Min(wh, wh);
            double centerLinePointX1 = BIG_LINE_PERCENT * canvasRadius / 100;
            double centerLinePointX1_small = SMALL_LINE_PERCENT * canvasRadius / 100;
            // Must match the angle formula in AddLines, so that resizes keep every label in the
            // same style branch.
            double ccwRotateAngle = (_clockHourPosition - _InitHour) * 15;
            for (int i = 0; i < 24; i++)
            {
                double alpha = (i) * 15 - 135 + ccwRotateAngle;

                ucDayLabel l = _LinesLabels[i];
                l.Content = i.ToString();
                l.SetValue(Panel.ZIndexProperty, 4);

                ucClockLine k = _LineList[i];

                k.Hour = i;

                k.SetValue(Panel.ZIndexProperty, 4);

                RotateLine(k, alpha, wh / 2, wh / 2);

                if (alpha % 45 == 0)
                {
                    l.FontSize = ARC_THIKNESS * (canvasRadius + 1) / 8;
                    l.FontWeight = FontWeights.Bold;
                    l.Margin = new Thickness(wh / 2, wh / 2, 0, 0);
                    l.Rotate(alpha, wh / 2 - wh / 2, wh / 2 - wh / 2);


                    k.StrokeThickness = 1.5;
                    SetLine(k, _LineColor, wh, wh / 2, wh - centerLinePointX1, wh / 2);
                }
                else
                {
                    l.Content = i.ToString();
                    // Reset explicitly, because a label can move between the bold and normal
                    // branch after SetInitHour changes the rotation.
                    l.FontWeight = FontWeights.Normal;
                    l.FontSize = ARC_THIKNESS * (canvasRadius + 1) / 10;
                    l.Margin = new Thickness(wh / 1.7, wh / 1.7, 0, 0);
                    l.Rotate(alpha, wh / 2 - wh / 1.7, wh / 2 - wh / 1.7);
                    k.Hour = i;
                    k.StrokeThickness = 1;
                    SetLine(k, _LineColor, wh, wh / 2, wh - centerLinePointX1_small, wh / 2);
                }
            }
            MainEllipse.Stroke = _LineColor;
        }

        private void SetEditButtonControl()
        {
            double wh = Math.Min(ActualWidth, ActualHeight);
            EditButton.Size(wh * EDIT_BUTTON_SIZE_PERCENTAGE, wh * EDIT_BUTTON_SIZE_PERCENTAGE);
            EditButton.LabelSize = wh * EDIT_BUTTON_FONT_SIZE;
            // The label is turned -45 degrees about a point near one third of the button size. For
            // example, a 400 px clock gives an 80 px button and a pivot of about (26.7, 25.8).
            EditButton.LabelEdit.RenderTransform = new RotateTransform(-45, wh * EDIT_BUTTON_SIZE_PERCENTAGE / 3, wh * EDIT_BUTTON_SIZE_PERCENTAGE / 3.1);
        }
        /// <summary>
        /// Sets the arcs property.
        /// </summary>
        private void SetArcsProperties()
        {
            double wh = Math.Min(ActualWidth, ActualHeight);
            foreach (var list in _ArcCollection.Values)
            {
                foreach (Arc arc in list)
                {
                    arc.ArcThickness = ARC_THIKNESS * wh;
                }
            }
        }

        /// <summary>
        /// Sets gradient color for arc (that's how it looks 3d)
        /// </summary>
        /// <param name="a">Arc object which need to be colored with gradient color</param>
        /// <param name="c">color</param>
        private void SetArcColor(Arc a, Color c)
        {
            LinearGradientBrush brush = new LinearGradientBrush();
            brush.GradientStops.Add(new GradientStop(c, 0.0));

            // ScR/ScG/ScB are linear values normally in 0..1. Adding 1 makes the middle stop
            // brighter, and subtracting 1 restores the start colour for the end stop. This gives a
            // highlight across the middle of the arc.
            c.ScR += 1; c.ScG += 1; c.ScB += 1;
            brush.GradientStops.Add(new GradientStop(c, 0.5));


            c.ScR -= 1; c.ScG -= 1; c.ScB -= 1;
            brush.GradientStops.Add(new GradientStop(c, 1.0));

            a.Fill = brush;
        }

        /// <summary>
        /// Check if can drag and drop event to do
        /// </summary>
        /// <param name="e">arguments what controll save informatino about mouse (assigned by CLR)</param>
        /// <returns>return true if can do event, and false when can't.</returns>
        private bool CanDrag(System.Windows.Input.MouseEventArgs e)
        {
            if (_IsEditable == false)
                return false;

            if (_IsBeingDragged)
                return false;

            {
                System.Windows.Point position = e.GetPosition(null);

                Vector diff = _StartPoint - position;

                // Both axes must pass the system minimum. A purely horizontal or purely vertical
                // move never starts a drag.
                if (Math.Abs(diff.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(diff.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// method, provide callig drag and drop event.
        /// </summary>
        /// <param name="e">arguments what controll save informatino about mouse (assigned by CLR)</param>
        private void StartDrag(System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                //assing control as handeled if you don't want to fire it again.
                e.Handled = true;
                _IsBeingDragged = true;
                // DoDragDrop blocks until the drop finishes. The finally block clears the flag
                // even if it throws.
                _DDEffect = System.Windows.DragDrop.DoDragDrop(ucGrid, this, DragDropEffects.Copy);
            }
            finally
            {
                _IsBeingDragged = false;
            }
        }


        /// <summary>
        /// shows where the clock can be dropped.
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments what controll save informatino about mouse (assigned by CLR)</param>
        private void Ellipse_DragOver(object sender, DragEventArgs e)
        {
            // The data object is the source clock itself, as passed to DoDragDrop in StartDrag.
            ucDayClock ucToMove = e.Data.GetData(typeof(ucDayClock)) as ucDayClock;
            ucDayClock ucDependable = sender as ucDayClock;

            if (ucToMove == null || sender == null)
            {
                e.Effects = System.Windows.DragDropEffects.None;
                e.Effects = System.Windows.DragDropEffects.None;
            }
            else if (ucToMove == ucDependable)
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            else if (ucDependable.IsEditable)
            {
                e.Effects = System.Windows.DragDropEffects.None;
                e.Effects = System.Windows.DragDropEffects.Copy;
            }
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;
                e.Effects = System.Windows.DragDropEffects.None;
            }
        }


        /// <summary>
        /// take data from dragged clock and drops it on the top of this clock.
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments of this event</param>
        private void Ellipse_Drop(object sender, DragEventArgs e)
        {
            // Restores the opacity that was dimmed on hover, even when the drop is ignored.
            SetArcOpacity(1);

            if (!IsPointInEllipse(e.GetPosition(MainEllipse)))
                return;

            if (!_IsEditable)
                return;

            ucDayClock ucToMove = e.Data.GetData(typeof(ucDayClock)) as ucDayClock;
            // A source clock with no day parts leaves this one unchanged.
            if (ucToMove != null && ucToMove.DayParts.Count >= 1)
            {
                if (this != ucToMove)
                {
                    // This clock's schedule is fully replaced, not merged. Pieces keep the
                    // source's TariffData instances.
                    ClearDayParts();
                    foreach (DayPartData dp in ucToMove.DayParts)
                    {
                        AddNewPiece(dp.Start, dp.End, dp.Tariff);
                    }

                    //send information about change
                    DataChanged(sender, e);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// shows the arc and sets default effects.
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments of this event</param>
        private void Ellipse_DragLeave(object sender, DragEventArgs e)
        {
            SetArcOpacity(1);
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        /// <summary>
        /// Inits the control data.
        /// </summary>
        private void InitData()
        {
            _InitHour = 0;
            _clockHourPosition = 0;
            _DayTimeStart = 6;
            _NightTimeStart = 18;
        }

        /// <summary>
        /// Inits the colors for options to set.
        /// </summary>
        private void InitColors()
        {
            _NightColor = Brushes.DarkBlue;
            _DayColor = Brushes.Yellow;
            _LineColor = Brushes.Black;
        }

        /// <summary>
        /// Inits the kontrols to set.
        /// </summary>
        private void InitControls()
        {
            AddCenterControls();
            AddLines();
        }
        /// <summary>
        /// Adds the center controls.
        /// </summary>
        private void AddCenterControls()
        {            
            double w = ActualWidth;

            double h = ActualHeight;

            double backCircleRadius = Math.Min(w, h);

            //clear old centere arc's and labels
            foreach (Arc arc in _CenterArcs)
            {
                ucGrid.Children.Remove(arc);
            }
            _CenterArcs.Clear();

            foreach (System.Windows.Controls.Label label in _CenterLabels)
            {
                ucGrid.Children.Remove(label);
            }
            _CenterLabels.Clear();


            //night arc
            Arc ncArc = new Arc();


            // Takes the brush's "#AARRGGBB" text and parses it back into a Color. This relies on
            // the SolidColorBrush rule enforced by the colour setters.
            SetArcColor(ncArc, (Color)ColorConverter.ConvertFromString(_NightColor.ToString()));

            // Hours become degrees at 15 per hour. With the defaults, night runs from 270 to 90
            // degrees and day from 90 to 270.
            ncArc.StartAngle = _NightTimeStart * 15;
            ncArc.EndAngle = _DayTimeStart * 15;

            ncArc.ArcThickness = 1;

            ncArc.ArcThicknessUnit = UnitType.Percent;

            ncArc.Stretch = System.Windows.Media.Stretch.None;

            ncArc.Stroke = _LineColor;

            ncArc.Width = backCircleRadius * ARC_THIKNESS;
            ncArc.Height = backCircleRadius * ARC_THIKNESS;

            System.Windows.Controls.Label WriteNight = new System.Windows.Controls.Label();
            WriteNight.Content = "Night Time";
            WriteNight.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            WriteNight.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            WriteNight.Margin = new Thickness(0, 0, 0, backCircleRadius * ARC_THIKNESS / 2);
            WriteNight.FontWeight = FontWeights.Bold;
            WriteNight.FontSize = ARC_THIKNESS * (backCircleRadius + 1) / 10;


            //day arc
            Arc dAr = new Arc();

            SetArcColor(dAr, (Color)ColorConverter.ConvertFromString(_DayColor.ToString()));
            dAr.StartAngle = _DayTimeStart * 15;
            dAr.EndAngle = _NightTimeStart * 15;

            dAr.ArcThickness = 1;

            dAr.ArcThicknessUnit = UnitType.Percent;

            dAr.Stretch = System.Windows.Media.Stretch.None;


            dAr.Stroke = _LineColor;
            dAr.Width = backCircleRadius * ARC_THIKNESS;
            dAr.Height = backCircleRadius * ARC_THIKNESS;

            System.Windows.Controls.Label WriteDay = new System.Windows.Controls.Label();

            WriteDay.Content = "Day Time";
            WriteDay.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            WriteDay.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // The negative bottom margin moves the day label down, opposite the night label.
            WriteDay.Margin = new Thickness(0, 0, 0, backCircleRadius * ARC_THIKNESS / -2);
            WriteDay.FontWeight = FontWeights.Bold;
            WriteDay.FontSize = ARC_THIKNESS * (backCircleRadius + 1) / 10;


            // The night arc and its label are added after the day ones, so they are drawn on top
            // where the two overlap.
            ucGrid.Children.Add(dAr);
            _CenterArcs.Add(dAr);

            ucGrid.Children.Add(WriteDay);
            _CenterLabels.Add(WriteDay);

            ucGrid.Children.Add(ncArc);
            _CenterArcs.Add(ncArc);

            ucGrid.Children.Add(WriteNight);
            _CenterLabels.Add(WriteNight);

            MainEllipse.Stroke = _LineColor;
        }

        /// <summary>
        /// Sets the grid properties.
        /// </summary>
        private void SetGridProperties()
        {
            double wh = Math.Min(ActualWidth, ActualHeight);
            // The grid is kept square, so the circle fits inside any non-square size.
            ucGrid.Width = wh;
            ucGrid.Height = wh;
        }

        /// <summary>
        /// sets arc opasity.
        /// </summary>
        /// <param name="value">double number in interdval [0;1], where 0 is totaly transparent and 1 is 100% visiable.</param>
        private void SetArcOpacity(double value)
        {
            foreach (var list in _ArcCollection.Values)
            {
                foreach (Arc arc in list)
                {
                    arc.Opacity = value;
                }
            }

            foreach (Arc arc in _CenterArcs)
            {
                arc.Opacity = value;
            }
        }

        /// <summary>
        /// Event which handels mouse movement on the clock.
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments of this event</param>
        private void Ellipse_MouseMove(object sender, MouseEventArgs e)
        {
            //if user holding cursor on ellipse undashed color will be shown.
            //get position of cursor.
            System.Windows.Point position = e.GetPosition(MainEllipse);


            // Hit testing is done against the circle, not the control's bounding box, so corners
            // do not react.
            if (IsPointInEllipse(position))
            {
                if (IsEditable)
                {
                    SetArcOpacity(OPACITY);
                }
            }
            //On ellipse 
            if (IsPointInEllipse(position) && IsEditable)
            {
                //if bottom button pressed and user pressed clock then we initiate drag and drop operation.
                if (e.LeftButton == MouseButtonState.Pressed && CanDrag(e))
                {
                    StartDrag(e);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Checks if point is inside the ellipes.
        /// </summary>
        /// <param name="p">2D point which needs to be checked</param>
        /// <returns>returns true if inside ellipse and false if outside.</returns>
        private bool IsPointInEllipse(System.Windows.Point p)
        {
            Point center = new Point(MainEllipse.ActualWidth / 2, MainEllipse.ActualHeight / 2);
            // Assumes MainEllipse is a circle, using its width as the radius.
            double r = MainEllipse.ActualWidth / 2;

            if (Math.Sqrt(Math.Pow(p.X - center.X, 2) + Math.Pow(p.Y - center.Y, 2)) <= r)
            {
                return true;
            }
            return false;

        }

        private void EditButton_OnClicked(object sender, MouseButtonEventArgs e)
        {
            EditClicked(sender, e);
        }

        /// <summary>
        /// get position on mouse when it is pressed
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments of this event</param>
        private void Ellipse_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ucDayClock ucDependable = sender as ucDayClock;

            if (ucDependable == null)
            {
                return;
            }

            if (!IsPointInEllipse(e.GetPosition(MainEllipse)))
                return;

            if (ucDependable.IsEditable == false)
                return;

            // Recorded in window coordinates (null), the same space CanDrag measures the drag
            // distance in.
            _StartPoint = e.GetPosition(null);
        }



        /// <summary>
        /// event for begining of mouse click
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments of this event</param>
        private void Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point position = e.GetPosition(MainEllipse);
            if (IsPointInEllipse(position) && _IsEditable)
            {
                //show arc at full opacity.
                SetArcOpacity(1);

                // A second click within the system double-click time raises OnEditClicked, the
                // same as the edit button.
                if (e.ClickCount >= 2)
                {
                    EditClicked(sender, e);
                }
            }
        }

        /// <summary>
        /// event of end of mouse click
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments of this event</param>
        private void Ellipse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point position = e.GetPosition(MainEllipse);
            if (IsPointInEllipse(position) && _IsEditable)
            {
                SetArcOpacity(OPACITY);
            }
        }

        /// <summary>
        /// event when mouse leaves the clock ellipse.
        /// </summary>
        /// <param name="sender">object which send's this event (assigned by CLR)</param>
        /// <param name="e">arguments of this event</param>
        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            SetArcOpacity(1);
        }
    }
}
