/*
 * User control that turns a double click on its month-name area into a bubbling
 * MouseLeftButtonDoubleClick routed event, so that ancestor elements can react.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.Views.TOU.Overview
{
    /// <summary>
    /// Interaction logic for MonthView.xaml
    /// </summary>
    public partial class MonthView : UserControl
    {
        /// <summary>
        /// Registered as a bubbling routed event, so a handler attached on any ancestor container
        /// receives it, and the CLR event wrapper below simply adds or removes handlers for it.
        /// </summary>
        public static readonly RoutedEvent MouseLeftButtonDoubleClickEvent = EventManager.RegisterRoutedEvent("MouseLeftButtonDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MonthView));
        public event RoutedEventHandler MouseLeftButtonDoubleClick
        {
            add { this.AddHandler(MouseLeftButtonDoubleClickEvent, value); }
            remove { this.RemoveHandler(MouseLeftButtonDoubleClickEvent, value); }
        }         

        void RaiseMouseLeftButtonDoubleClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MouseLeftButtonDoubleClickEvent);
            RaiseEvent(newEventArgs);
        }


        public MonthView()
        {
            InitializeComponent();
        }

        private void GridMonthName_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // ClickCount is 2 on the second press of a double click, so a single click raises
            // nothing, and a triple click (count 3) raises nothing further.
            if (e.ClickCount == 2)
                RaiseMouseLeftButtonDoubleClickEvent();
        }   
    }
}
