// Stand-in for DevExpress scheduler core types (DevExpress.XtraScheduler, DevExpress.Services), which no registry
// serves here: appointments with their custom fields, time intervals, view types, and the mouse handler service the
// task log wraps. Only FENROBEX.Client.ScheduleModule's WPF scheduler uses them.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.XtraScheduler
{
    public enum SchedulerViewType
    {
        Day,
        Week,
        Month,
        Timeline,
        WorkWeek,
        Gantt,
        FullWeek,
        Agenda,
        Year
    }

    public enum FirstDayOfWeek
    {
        System,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }

    /// <summary>A span of time.</summary>
    public class TimeInterval
    {
        public TimeInterval(DateTime start, TimeSpan duration)
        {
            this.Start = start;
            this.Duration = duration;
        }

        public DateTime Start { get; private set; }

        public TimeSpan Duration { get; private set; }

        public DateTime End
        {
            get { return this.Start + this.Duration; }
        }
    }

    /// <summary>The client's own values of an appointment, by name or by place.</summary>
    public class CustomFieldCollection
    {
        private readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();

        public object this[string name]
        {
            get
            {
                int index = this.fields.FindIndex(f => f.Key == name);
                return index >= 0 ? this.fields[index].Value : null;
            }
            set
            {
                int index = this.fields.FindIndex(f => f.Key == name);
                if (index >= 0) this.fields[index] = new KeyValuePair<string, object>(name, value);
                else this.fields.Add(new KeyValuePair<string, object>(name, value));
            }
        }

        public object this[int index]
        {
            get { return index >= 0 && index < this.fields.Count ? this.fields[index].Value : null; }
        }

        public int Count
        {
            get { return this.fields.Count; }
        }
    }

    public class Appointment
    {
        public Appointment()
        {
            this.CustomFields = new CustomFieldCollection();
        }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string Subject { get; set; }

        public CustomFieldCollection CustomFields { get; private set; }
    }

    public delegate void PersistentObjectCancelEventHandler(object sender, PersistentObjectCancelEventArgs e);

    /// <summary>An object about to be changed or deleted; Cancel stops it.</summary>
    public class PersistentObjectCancelEventArgs : EventArgs
    {
        public PersistentObjectCancelEventArgs(object obj)
        {
            this.Object = obj;
        }

        public object Object { get; private set; }

        public bool Cancel { get; set; }
    }
}

namespace DevExpress.Services
{
    /// <summary>Handles the mouse for a control.</summary>
    public interface IMouseHandlerService
    {
        void OnMouseDown(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);
        void OnMouseMove(MouseEventArgs e);
        void OnMouseWheel(MouseEventArgs e);
    }

    /// <summary>Passes each call on to the wrapped service; a derived class changes the calls it overrides.</summary>
    public class MouseHandlerServiceWrapper : IMouseHandlerService
    {
        private readonly IMouseHandlerService service;

        public MouseHandlerServiceWrapper(IMouseHandlerService service)
        {
            this.service = service;
        }

        protected IMouseHandlerService Service
        {
            get { return this.service; }
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            if (this.service != null) this.service.OnMouseDown(e);
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            if (this.service != null) this.service.OnMouseUp(e);
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
            if (this.service != null) this.service.OnMouseMove(e);
        }

        public virtual void OnMouseWheel(MouseEventArgs e)
        {
            if (this.service != null) this.service.OnMouseWheel(e);
        }
    }
}
