/*
 * Edits one of a parameter's colors as a WPF media color, while taking and returning
 * System.Drawing colors. The constructor seeds both the current and the original value from the
 * given color. It also builds a command that asks the setup dialog controller for a new color.
 * Assigning Value notifies the view and raises the change event, and IsConfiguraionChanged
 * compares the current color with the original. Callers read the result back through
 * GetDrawingColor.
 */
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Windows.Media;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
  internal class ColorParameterConfiguration : LineDiagramParameterConfiguraion
  {
    private ISetupDialogController _sdc;
    private Color _color;
    private Color _originColor;

    public DiagramParameterColorType ColorType { get; private set; }

    public Color Value
    {
      get
      {
        return this._color;
      }
      set
      {
        this._color = value;
        this.RaisePropertyChanged("Value");
        this.RaiseConfigurationChangedEvent();
      }
    }

    public DevExpress.Mvvm.DelegateCommand OpenChooseColorDialog { get; set; }

    public ColorParameterConfiguration(
      System.Drawing.Color selectedColor,
      DiagramParameterColorType colorType, string displayName,
      OverviewParameterConfigurationType type) : 
      base(type)
    {
      this._originColor = this.ToMediaColor(selectedColor);
      this._color = this.ToMediaColor(selectedColor);
      this.DisplayName = displayName;
      this.ColorType = colorType;
      this._sdc = ServiceLocator.Current.GetInstance<ISetupDialogController>();
      // The current color is passed in, and a null result leaves Value untouched. Any exception is
      // logged instead of propagating out of the command.
      this.OpenChooseColorDialog = new DevExpress.Mvvm.DelegateCommand((Action) (() =>
      {
        try
        {
          Color color = this.Value;
          Color? nullable = this._sdc.GetColorCommand((Color?) color);
          if (!nullable.HasValue)
            return;
          this.Value = nullable.Value;
        }
        catch (Exception ex)
        {
          UILoggerUtils.LogException(ex, false);
        }
      }));
    }

    public override bool IsConfiguraionChanged()
    {
      return this._color != this._originColor;
    }

    public System.Drawing.Color GetDrawingColor()
    {
      return this.ToDrawingColor(this._color);
    }

    /// <summary>
    /// Alpha, red, green and blue are copied one to one, so a conversion and its reverse give back
    /// the same four channel values.
    /// </summary>
    private Color ToMediaColor(System.Drawing.Color color)
    {
      return Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    private System.Drawing.Color ToDrawingColor(Color color)
    {
      return System.Drawing.Color.FromArgb((int) color.A, (int) color.R, (int) color.G, (int) color.B);
    }
  }
}
