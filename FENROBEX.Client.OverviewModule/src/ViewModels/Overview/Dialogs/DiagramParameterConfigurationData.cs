/*
 * Pairs a configuration type with the parameter's attribute data. ParameterEditViewModel reads a
 * list of these to choose which editors to build and to initialise each one.
 */
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
  public class DiagramParameterConfigurationData
  {
    public OverviewParameterConfigurationType Type { get; set; }

    public ParameterAttribureData ParameterData { get; set; }

    public DiagramParameterConfigurationData(
      OverviewParameterConfigurationType type,
      ParameterAttribureData parameterData)
    {
      this.Type = type;
      this.ParameterData = parameterData;
    }
  }
}
