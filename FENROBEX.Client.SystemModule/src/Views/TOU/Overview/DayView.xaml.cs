/*
 * Turns a double left click on the view's border into a bubbling routed event,
 * MouseLeftButtonDoubleClick, so parent elements can handle double clicks on any day view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.Views.TOU.Overview
{
	/// <summary>
	/// Interaction logic for DayView.xaml
	/// </summary>
	public partial class DayView
	{
		public static readonly RoutedEvent MouseLeftButtonDoubleClickEvent = EventManager.RegisterRoutedEvent("MouseLeftButtonDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DayView));

		public event RoutedEventHandler MouseLeftButtonDoubleClick
		{
			add { AddHandler(MouseLeftButtonDoubleClickEvent, value); }
			remove { RemoveHandler(MouseLeftButtonDoubleClickEvent, value); }
		}

		private void RaiseMouseLeftButtonDoubleClickEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(MouseLeftButtonDoubleClickEvent);
			RaiseEvent(newEventArgs);
		}

		public DayView()
		{
			this.InitializeComponent();
		}

		private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// ClickCount is 2 only on the second press of a double click, so single presses do
			// nothing, and a third quick press (ClickCount 3) raises nothing either.
			if (e.ClickCount == 2)
			{
				RaiseMouseLeftButtonDoubleClickEvent();
			}
		}
	}
}
