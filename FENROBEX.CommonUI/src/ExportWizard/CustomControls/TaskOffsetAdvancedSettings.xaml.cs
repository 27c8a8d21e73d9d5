/*
 * Backs a user control whose time-zone settings are exposed as WPF dependency properties, so a
 * parent view or view model can bind to them. Each CLR property is a thin wrapper that reads and
 * writes its registered property through GetValue and SetValue. There are no change callbacks or
 * validation, so values move only through bindings or direct assignment. The control also
 * implements INotifyPropertyChanged alongside the dependency properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls
{
    /// <summary>
    /// Interaction logic for TaskOffsetAdvancedSettings.xaml
    /// </summary>
    public partial class TaskOffsetAdvancedSettings : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// All three mode flags default to true, so until a binding supplies values none of them
        /// excludes the others.
        /// </summary>
        public static readonly DependencyProperty IsAutoTimeZoneProperty =
           DependencyProperty.Register("IsAutoTimeZone", typeof(bool),
           typeof(TaskOffsetAdvancedSettings), new PropertyMetadata(true));

        public static readonly DependencyProperty IsCustomTimeZoneProperty =
           DependencyProperty.Register("IsCustomTimeZone", typeof(bool),
           typeof(TaskOffsetAdvancedSettings), new PropertyMetadata(true));

        public static readonly DependencyProperty IsManualUTCOffsetProperty =
           DependencyProperty.Register("IsManualUTCOffset", typeof(bool),
           typeof(TaskOffsetAdvancedSettings), new PropertyMetadata(true));

        /// <summary>
        /// Registered as decimal with a boxed decimal zero as default, because WPF rejects a
        /// default whose type does not match the registered type, so a plain int 0 would fail at
        /// registration.
        /// </summary>
        public static readonly DependencyProperty ManualUtcOffsetValueProperty =
           DependencyProperty.Register("ManualUtcOffsetValue", typeof(decimal),
           typeof(TaskOffsetAdvancedSettings), new PropertyMetadata((decimal)0));

        /// <summary>
        /// Defaults to an empty string rather than null, so the getter's cast yields an empty ID
        /// until a value is bound.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeZoneIDProperty =
           DependencyProperty.Register("SelectedTimeZoneID", typeof(string),
           typeof(TaskOffsetAdvancedSettings), new PropertyMetadata(string.Empty));

        #region General Properties

        public bool IsAutoTimeZone
        {
            get { return (bool)GetValue(IsAutoTimeZoneProperty); }
            set { SetValue(IsAutoTimeZoneProperty, value); }
        }

        public bool IsCustomTimeZone
        {
            get { return (bool)GetValue(IsCustomTimeZoneProperty); }
            set { SetValue(IsCustomTimeZoneProperty, value); }
        }

        public bool IsManualUTCOffset
        {
            get { return (bool)GetValue(IsManualUTCOffsetProperty); }
            set { SetValue(IsManualUTCOffsetProperty, value); }
        }

        public decimal ManualUtcOffsetValue
        {
            get { return (decimal)GetValue(ManualUtcOffsetValueProperty); }
            set { SetValue(ManualUtcOffsetValueProperty, value); }
        }

        public string SelectedTimeZoneID
        {
            get { return (string)GetValue(SelectedTimeZoneIDProperty); }
            set { SetValue(SelectedTimeZoneIDProperty, value); }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public TaskOffsetAdvancedSettings()
        {
            InitializeComponent();
        }

    }
}
