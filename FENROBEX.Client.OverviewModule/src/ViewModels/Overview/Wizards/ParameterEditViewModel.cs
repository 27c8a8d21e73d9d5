/*
 * Builds and runs the dialog that edits a parameter's display settings. The constructor takes a
 * list of configuration requests and sizes the window from their types. It turns each request into
 * an editor derived from LineDiagramParameterConfiguraion and subscribes to that editor's change
 * event. Every change rebuilds ChangedConfigurations from the current editors, and the OK command
 * is enabled only while that list is non-empty. OK and Cancel both raise RequestClose and record
 * the choice in IsCancel, so the caller reads IsCancel and ChangedConfigurations once the window
 * has closed.
 */
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Wizards
{
  public class ParameterEditViewModel :
    NotificationObject,
    ICloseViewModel
  {
    public string DisplayTitle { get; protected set; }

    /// <summary>
    /// Editors in the order the view shows them; a single Color request adds three entries.
    /// </summary>
    public ObservableCollection<LineDiagramParameterConfiguraion> Configurations { get; protected set; } = new ObservableCollection<LineDiagramParameterConfiguraion>();

    /// <summary>
    /// Holds the changed and valid editors, recomputed on every change event. It is empty whenever
    /// any scanned editor is invalid.
    /// </summary>
    public List<LineDiagramParameterConfiguraion> ChangedConfigurations { get; protected set; } = new List<LineDiagramParameterConfiguraion>();

    public double WindowWidth { get; set; }

    public double WindowHeight { get; set; }

    public DelegateCommand CancelCommand { get; set; }

    public DelegateCommand OKCommand { get; set; }

    /// <summary>
    /// Starts true, so a window closed by any means other than OK reads as cancelled.
    /// </summary>
    public bool IsCancel { get; private set; } = true;

    public bool CanClose
    {
      get
      {
        return true;
      }
    }

    public event EventHandler RequestClose;

    /// <summary>
    /// Cancel and OK both set IsCancel before raising RequestClose, so a handler that reads
    /// IsCancel during the close sees the new value. With no subscriber, the flag is still set.
    /// </summary>
    public void Cancel()
    {
      this.IsCancel = true;
      if (this.RequestClose == null)
        return;
      this.RequestClose((object) this, EventArgs.Empty);
    }

    public void OK()
    {
      this.IsCancel = false;
      if (this.RequestClose == null)
        return;
      this.RequestClose((object) this, EventArgs.Empty);
    }

    public ParameterEditViewModel(
      string title,
      List<DiagramParameterConfigurationData> parameterConfiguration)
    {
      this.DisplayTitle = title;
      this.SetWindowDimensions(parameterConfiguration);
      this.SetConfigurations(parameterConfiguration);
      this.CancelCommand = new DelegateCommand((Action) (() => this.Cancel()), (Func<bool>) (() => this.CanClose));
      // The OK command executes only while CanApply holds. OnConfigurationChangedEvent raises
      // CanExecuteChanged, so the button state follows each edit.
      this.OKCommand = new DelegateCommand((Action) (() => this.OK()), (Func<bool>) (() => this.CanApply()));
    }

    private void SetConfigurations(
      List<DiagramParameterConfigurationData> parameterConfiguration)
    {
      this.Configurations.Clear();
      foreach (DiagramParameterConfigurationData configurationData in parameterConfiguration)
      {
        LineDiagramParameterConfiguraion diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) null;
        ParameterAttribureData parameterData = configurationData.ParameterData;
        // Maps each request type to its editor class. Any type not listed throws
        // NotImplementedException and aborts the constructor.
        switch (configurationData.Type)
        {
          case OverviewParameterConfigurationType.Font:
            diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new NumericParameterConfiguraion(configurationData.Type);
            diagramParameterConfiguraion.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Overview_Parameter_Size", "Font size");
            break;
          case OverviewParameterConfigurationType.Color:
            // Color requests add their editors in SetColorConfiguration and skip the shared Init
            // and subscription below.
            this.SetColorConfiguration(parameterData);
            continue;
          case OverviewParameterConfigurationType.Name:
            diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new TextParameterConfiguration(configurationData.Type);
            break;
          case OverviewParameterConfigurationType.Threshold:
            diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new ThresholdParameterConfiguration(configurationData.Type);
            break;
          case OverviewParameterConfigurationType.ApplyAllParametersInTable:
            diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new CheckBoxParameterConfiguration(configurationData.Type);
            string inTableText = TranslationManager.Instance.TranslateOrSetDefault("Overview_LineDiagram_InTable", "in table");
            // Both apply-all options share one translation key and differ only in the argument
            // passed to it.
            diagramParameterConfiguraion.DisplayName = TranslationManager.Instance.TranslateWithArgs("Overview_LineDiagram_ApplyAll", "Apply all parameters", inTableText);
            break;
          case OverviewParameterConfigurationType.ApplyAllParametersInDiagram:
            diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new CheckBoxParameterConfiguration(configurationData.Type);
            string inDiagramText = TranslationManager.Instance.TranslateOrSetDefault("Overview_LineDiagram_InSpecificDiagram", "in specific diagram");
            diagramParameterConfiguraion.DisplayName = TranslationManager.Instance.TranslateWithArgs("Overview_LineDiagram_ApplyAll", "Apply all parameters", inDiagramText);
            break;
          case OverviewParameterConfigurationType.SetAsDefault:
            diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new CheckBoxParameterConfiguration(configurationData.Type);
            diagramParameterConfiguraion.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Overview_LineDiagram_SetAsDefalut", "Set as default for all diagrams");
            break;
          default:
            throw new NotImplementedException("No such overview parameter configuration type");
        }
        // Init runs before the handler is attached, so changes an editor raises while setting
        // itself up do not trigger a recalculation. ThresholdParameterConfiguration, for example,
        // raises such changes when it enables its limits through its setters.
        diagramParameterConfiguraion.Init(parameterData);
        diagramParameterConfiguraion.ConfigurationHasChanged += new EventHandler(this.OnConfigurationChangedEvent);
        this.Configurations.Add(diagramParameterConfiguraion);
      }
    }

    /// <summary>
    /// Adds three color editors for the connected, error and event colors of the same parameter
    /// data, each starting from the matching color in attrData. Here the handler is attached before
    /// Init, but the color editor's Init only stores the data and raises no change.
    /// </summary>
    private void SetColorConfiguration(ParameterAttribureData attrData)
    {
      LineDiagramParameterConfiguraion diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new ColorParameterConfiguration(attrData.ConnectedColor, DiagramParameterColorType.Connected, TranslationManager.Instance.TranslateOrSetDefault("Overview_ConnectedColor", "Connected"), OverviewParameterConfigurationType.Color);
      diagramParameterConfiguraion.ConfigurationHasChanged += new EventHandler(this.OnConfigurationChangedEvent);
      diagramParameterConfiguraion.Init(attrData);
      this.Configurations.Add(diagramParameterConfiguraion);
      diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new ColorParameterConfiguration(attrData.ErrorColor, DiagramParameterColorType.ERROR, TranslationManager.Instance.TranslateOrSetDefault("Overview_ErrorColor", "Error"), OverviewParameterConfigurationType.Color);
      diagramParameterConfiguraion.ConfigurationHasChanged += new EventHandler(this.OnConfigurationChangedEvent);
      diagramParameterConfiguraion.Init(attrData);
      this.Configurations.Add(diagramParameterConfiguraion);
      diagramParameterConfiguraion = (LineDiagramParameterConfiguraion) new ColorParameterConfiguration(attrData.EventColor, DiagramParameterColorType.Event, TranslationManager.Instance.TranslateOrSetDefault("Overview_EventColor", "Event"), OverviewParameterConfigurationType.Color);
      diagramParameterConfiguraion.ConfigurationHasChanged += new EventHandler(this.OnConfigurationChangedEvent);
      diagramParameterConfiguraion.Init(attrData);
      this.Configurations.Add(diagramParameterConfiguraion);
    }

    /// <summary>
    /// Starts at 250 by 150 and grows to the largest size any requested type needs. Types without
    /// an entry leave double.MinValue, so Math.Max keeps the current size. For example, Font plus
    /// Name gives width max(250, 330, 450) = 450 and height max(150, 220, 350) = 350.
    /// </summary>
    private void SetWindowDimensions(
      List<DiagramParameterConfigurationData> parameterConfiguration)
    {
      double width = 250.0;
      double height = 150.0;
      parameterConfiguration.Count<DiagramParameterConfigurationData>();
      if (parameterConfiguration != null && parameterConfiguration.Count > 0)
      {
        foreach (OverviewParameterConfigurationType parameterConfigurationType in parameterConfiguration.Select<DiagramParameterConfigurationData, OverviewParameterConfigurationType>((Func<DiagramParameterConfigurationData, OverviewParameterConfigurationType>) (x => x.Type)))
        {
          double requiredWidth = double.MinValue;
          double requiredHeight = double.MinValue;
          switch (parameterConfigurationType)
          {
            case OverviewParameterConfigurationType.Font:
              requiredWidth = 330.0;
              requiredHeight = 220.0;
              break;
            case OverviewParameterConfigurationType.Color:
              requiredWidth = 330.0;
              requiredHeight = 220.0;
              break;
            case OverviewParameterConfigurationType.Name:
              requiredWidth = 450.0;
              requiredHeight = 350.0;
              break;
            case OverviewParameterConfigurationType.Threshold:
              requiredWidth = requiredHeight = 350.0;
              break;
          }
          width = Math.Max(width, requiredWidth);
          height = Math.Max(height, requiredHeight);
        }
      }
      this.WindowWidth = width;
      this.WindowHeight = height;
    }

    /// <summary>
    /// True only when the last change event found every scanned editor valid and at least one
    /// changed.
    /// </summary>
    public bool CanApply()
    {
      return this.ChangedConfigurations.Count > 0;
    }

    /// <summary>
    /// The list is cleared and refilled on each call, so it reflects only the present state. The
    /// scan stops at the first invalid editor and then empties the list, which keeps OK disabled
    /// until every editor is valid. For example, a threshold with min 10 and max 5 blocks OK even
    /// if a color was changed.
    /// </summary>
    private void OnConfigurationChangedEvent(object sender, EventArgs e)
    {
      this.ChangedConfigurations.Clear();
      bool flag = true;
      using (IEnumerator<LineDiagramParameterConfiguraion> enumerator = this.Configurations.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          LineDiagramParameterConfiguraion current = enumerator.Current;
          if (!current.IsValidConfiguration())
          {
            flag = false;
            break;
          }
          if (current.IsConfiguraionChanged())
            this.ChangedConfigurations.Add(current);
        }
      }
      if (!flag)
        this.ChangedConfigurations.Clear();
      this.OKCommand.RaiseCanExecuteChanged();
    }
  }
}
