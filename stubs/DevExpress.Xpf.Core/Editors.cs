// Stand-in for DevExpress WPF editors and their column settings (DevExpress.Xpf.Editors, .Editors.Settings), which
// no registry serves here: plain WPF controls with the properties the client's code and XAML set.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors.Settings")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/editors", "dxe")]

namespace DevExpress.Xpf.Editors
{
    /// <summary>Base of the editors: the edited value.</summary>
    public abstract class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public event EditValueChangedEventHandler EditValueChanged;

        public object EditValue
        {
            get { return this.GetValue(EditValueProperty); }
            set { this.SetValue(EditValueProperty, value); }
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (BaseEdit)d;
            var handler = edit.EditValueChanged;
            if (handler != null) handler(edit, new EditValueChangedEventArgs(e.OldValue, e.NewValue));
        }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }

    /// <summary>A number editor with up/down steps of Increment.</summary>
    public class SpinEdit : BaseEdit
    {
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(decimal), typeof(SpinEdit), new PropertyMetadata(1m));

        public decimal Increment
        {
            get { return (decimal)this.GetValue(IncrementProperty); }
            set { this.SetValue(IncrementProperty, value); }
        }
    }

    /// <summary>A color picker; its EditValue is the Color.</summary>
    public class ColorEdit : BaseEdit
    {
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public enum EditSettingsHorizontalAlignment
    {
        Default,
        Left,
        Right,
        Center,
        Stretch
    }

    /// <summary>How a grid column shows and edits its cells.</summary>
    public abstract class BaseEditSettings : FrameworkContentElement
    {
        public EditSettingsHorizontalAlignment HorizontalContentAlignment { get; set; }

        public string DisplayFormat { get; set; }

        public IValueConverter DisplayTextConverter { get; set; }
    }

    public class TextEditSettings : BaseEditSettings
    {
        public bool ShowTooltipForTrimmedText { get; set; }
    }
}
