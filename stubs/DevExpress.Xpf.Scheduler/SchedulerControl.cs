// Stand-in for DevExpress WPF scheduler (DevExpress.Xpf.Scheduler), which no registry serves here and Mono can't
// run. The scheduler is a plain WPF control holding its appointment storage, views, selection, services and the
// events the task log handles; it draws no calendar of its own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Scheduler.Drawing;
using DevExpress.XtraScheduler;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/scheduler", "DevExpress.Xpf.Scheduler")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/scheduler", "dxsch")]

namespace DevExpress.Xpf.Scheduler
{
    public delegate void SchedulerMenuEventHandler(object sender, SchedulerMenuEventArgs e);

    public delegate void EditAppointmentFormEventHandler(object sender, EditAppointmentFormEventArgs e);

    public delegate void AppointmentViewInfoCustomizingEventHandler(object sender, AppointmentViewInfoCustomizingEventArgs e);

    /// <summary>A calendar view of the scheduler.</summary>
    public abstract class SchedulerViewBase : DependencyObject
    {
        public bool ShowMoreButtons { get; set; } = true;
    }

    public class DayView : SchedulerViewBase
    {
    }

    public class WorkWeekView : DayView
    {
    }

    public class WeekView : SchedulerViewBase
    {
    }

    public class MonthView : WeekView
    {
    }

    public class SchedulerOptionsView
    {
        public FirstDayOfWeek FirstDayOfWeek { get; set; }
    }

    /// <summary>The appointments of a scheduler; AppointmentDeleting can cancel a deletion.</summary>
    public class SchedulerStorage
    {
        public SchedulerStorage()
        {
            this.Appointments = new ObservableCollection<Appointment>();
        }

        public event PersistentObjectCancelEventHandler AppointmentDeleting;

        public ObservableCollection<Appointment> Appointments { get; private set; }
    }

    public class SchedulerControl : Control, IServiceProvider
    {
        public static readonly DependencyProperty ActiveViewTypeProperty =
            DependencyProperty.Register("ActiveViewType", typeof(SchedulerViewType), typeof(SchedulerControl), new PropertyMetadata(SchedulerViewType.Day));

        private readonly ServiceContainer services = new ServiceContainer();

        public SchedulerControl()
        {
            this.DayView = new DayView();
            this.WorkWeekView = new WorkWeekView();
            this.WeekView = new WeekView();
            this.MonthView = new MonthView();
            this.Storage = new SchedulerStorage();
            this.OptionsView = new SchedulerOptionsView();
            this.SelectedAppointments = new ObservableCollection<Appointment>();
            this.SelectedInterval = new TimeInterval(DateTime.Today, TimeSpan.FromDays(1));
        }

        public event SchedulerMenuEventHandler PopupMenuShowing;

        public event EventHandler VisibleIntervalChanged;

        public event EventHandler SelectionChanged;

        public event EditAppointmentFormEventHandler EditAppointmentFormShowing;

        public event AppointmentViewInfoCustomizingEventHandler AppointmentViewInfoCustomizing;

        public SchedulerViewType ActiveViewType
        {
            get { return (SchedulerViewType)this.GetValue(ActiveViewTypeProperty); }
            set { this.SetValue(ActiveViewTypeProperty, value); }
        }

        public SchedulerViewBase ActiveView
        {
            get
            {
                switch (this.ActiveViewType)
                {
                    case SchedulerViewType.WorkWeek:
                        return this.WorkWeekView;
                    case SchedulerViewType.Week:
                        return this.WeekView;
                    case SchedulerViewType.Month:
                        return this.MonthView;
                    default:
                        return this.DayView;
                }
            }
        }

        public DayView DayView { get; private set; }

        public WorkWeekView WorkWeekView { get; private set; }

        public WeekView WeekView { get; private set; }

        public MonthView MonthView { get; private set; }

        public SchedulerStorage Storage { get; private set; }

        public SchedulerOptionsView OptionsView { get; private set; }

        public ObservableCollection<Appointment> SelectedAppointments { get; private set; }

        public TimeInterval SelectedInterval { get; private set; }

        public T GetService<T>()
        {
            return (T)this.services.GetService(typeof(T));
        }

        public object GetService(Type serviceType)
        {
            return this.services.GetService(serviceType);
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            this.services.AddService(serviceType, serviceInstance);
        }

        public void RemoveService(Type serviceType)
        {
            this.services.RemoveService(serviceType);
        }
    }

    /// <summary>The popup menu about to be shown, and the changes to make to it.</summary>
    public class SchedulerMenuEventArgs : RoutedEventArgs
    {
        public SchedulerMenuEventArgs(PopupMenu menu)
        {
            this.Menu = menu;
            this.Customizations = new BarManagerActionCollection();
        }

        public PopupMenu Menu { get; private set; }

        public BarManagerActionCollection Customizations { get; private set; }
    }

    /// <summary>An appointment about to be edited (a new one when it has no custom fields yet); Cancel stops the form.</summary>
    public class EditAppointmentFormEventArgs : EventArgs
    {
        public EditAppointmentFormEventArgs(Appointment appointment)
        {
            this.Appointment = appointment;
        }

        public Appointment Appointment { get; private set; }

        public bool Cancel { get; set; }
    }

    public class AppointmentViewInfoCustomizingEventArgs : EventArgs
    {
        public AppointmentViewInfoCustomizingEventArgs(AppointmentViewInfo viewInfo)
        {
            this.ViewInfo = viewInfo;
        }

        public AppointmentViewInfo ViewInfo { get; private set; }
    }

    /// <summary>A scheduler command in a popup menu.</summary>
    public class SchedulerBarItem : BarButtonItem
    {
    }

    /// <summary>The names of the scheduler's popup menus and of their items.</summary>
    public static class SchedulerMenuItemName
    {
        public const string DefaultMenu = "DefaultMenu";
        public const string AppointmentMenu = "AppointmentMenu";
        public const string RulerMenu = "RulerMenu";
        public const string NewAppointment = "NewAppointment";
        public const string NewAllDayEvent = "NewAllDayEvent";
        public const string NewRecurringAppointment = "NewRecurringAppointment";
        public const string NewRecurringEvent = "NewRecurringEvent";
        public const string GotoToday = "GotoToday";
        public const string GotoDate = "GotoDate";
        public const string GotoThisDay = "GotoThisDay";
    }
}

namespace DevExpress.Xpf.Scheduler.Drawing
{
    /// <summary>How an appointment is shown; CustomViewInfo carries the client's own data for its template.</summary>
    public class AppointmentViewInfo
    {
        public AppointmentViewInfo(Appointment appointment)
        {
            this.Appointment = appointment;
        }

        public Appointment Appointment { get; private set; }

        public object CustomViewInfo { get; set; }
    }
}
