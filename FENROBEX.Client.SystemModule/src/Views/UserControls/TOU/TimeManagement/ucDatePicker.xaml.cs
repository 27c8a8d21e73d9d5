/*
 * Wraps a WPF DatePicker and exposes its date as the SelectedDate dependency property, so parent
 * views can bind a non-nullable DateTime. The constructor binds the inner picker two-way to that
 * property, keeping both values in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Views.UserControls.TOU.TimeManagement
{
    /// <summary>
    /// Lógica de interacción para ucDatePicker.xaml
    /// </summary>
    public partial class ucDatePicker : UserControl    
    {
        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// The DateTime.Now default is evaluated once, when the property is registered, and is
        /// shared by every instance as its starting value.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate",
                                                                 typeof(DateTime),
                                                                 typeof(ucDatePicker),
                                                                 new PropertyMetadata(DateTime.Now, null));

        public ucDatePicker()
        {
            InitializeComponent();

            // Binds the inner picker's SelectedDate to this control's own SelectedDate, so changes
            // on either side update the other.
            datePicker.SetBinding(DatePicker.SelectedDateProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("SelectedDate"),
                Mode = BindingMode.TwoWay
            });

        }
    }
}
