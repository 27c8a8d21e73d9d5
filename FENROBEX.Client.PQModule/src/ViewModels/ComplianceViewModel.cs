/*
 * Holds the compliance section's list of per-compliance summary view models. It rebuilds that list
 * each time SetCompliances receives a new result set, and it keeps the user's chosen compliance
 * and parameter across rebuilds. _complianceMap and ComplianceSummaries hold the same summary
 * objects, so SetCompliances must run before SetComplianceParametersData. The latter routes data
 * only to keys that the former put in the map. Exceptions in either method are logged and
 * swallowed, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.ViewModels
{
  /// <seealso cref="FENROBEX.Client.PQModule.ViewModels.BasePQSectionViewModel" />
  public class ComplianceViewModel : BasePQSectionViewModel
  {
    private IEventAggregator _eventAggregator;
    private IPQService _pqService;

    /// <summary>
    /// Maps each container key to the summary built for it. SetCompliances removes exactly these
    /// objects from ComplianceSummaries on the next rebuild, and SetComplianceParametersData finds
    /// its targets here. A later duplicate key replaces the earlier entry in the map.
    /// </summary>
    private Dictionary<string, ComplianceSummaryViewModel> _complianceMap;

    /// <summary>
    /// Initializes a new instance of the <see cref="ComplianceViewModel" /> class.
    /// </summary>
    public ComplianceViewModel()
    {
      string displayName = TranslationManager.Instance.TranslateOrSetDefault("PQ_ComplianceSectionTitle", "Compliance");
      DisplayName = displayName;

      this.ComplianceSummaries = new ObservableCollection<ComplianceSummaryViewModel>();

      // The services come from the global Prism service locator, so the container must be set up
      // before this view model is created.
      IServiceLocator locator = ServiceLocator.Current;
      _pqService = locator.GetInstance<IPQService>();
      _eventAggregator = locator.GetInstance<IEventAggregator>();
      _complianceMap = new Dictionary<string, ComplianceSummaryViewModel>();
      // Starts valid; only SetCompliances sets it false, when the overall status is not NONE.
      IsValid = true;

    }

    /// <summary>
    /// Gets or sets the compliance summaries.
    /// </summary>
    /// <value>
    /// The compliance summaries.
    /// </value>
    public ObservableCollection<ComplianceSummaryViewModel> ComplianceSummaries { get; set; }

    /// <summary>
    /// Gets or sets the selected compliance.
    /// </summary>
    /// <value>The selected compliance.</value>
    public ComplianceSummaryViewModel SelectedCompliance { get; set; }

    /// <summary>
    /// Selects the compliance.
    /// </summary>
    /// <param name="code">The code.</param>
    public void SelectCompliance(string code)
    {
      // A linear search where the first summary with a matching code wins; SelectedCompliance is
      // not cleared beforehand.
      for (int i = 0; i < ComplianceSummaries.Count; i++)
      {
        if (ComplianceSummaries[i].ComplianceCode == code)
        {
          SelectedCompliance = ComplianceSummaries[i];
          this.RaisePropertyChanged("SelectedCompliance");
          break;
        }
      }

      // The fallback applies only when nothing is selected. For example, with codes A and B, a
      // null selection and code C, A becomes selected.
      if (SelectedCompliance == null && ComplianceSummaries.Count > 0)
      {
        SelectedCompliance = ComplianceSummaries[0];
        this.RaisePropertyChanged("SelectedCompliance");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is valid.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
    /// </value>
    public bool IsValid { get; set; }

    /// <summary>
    /// Sets the compliances.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <param name="serverKey">The server key.</param>
    /// <param name="component">The component.</param>
    /// <param name="status">The status.</param>
    /// <param name="start">The start.</param>
    /// <param name="end">The end.</param>
    public void SetCompliances(IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>> list, ServerCompositeKey serverKey, Guid component,
                               PQZStatus status, DateTime start, DateTime end)
    {
      try
      {
        // The current choice is captured before the rebuild clears SelectedCompliance, so it can
        // be restored afterwards.
        string selectedComplianceCode = string.Empty;
        string selectedParameterName = string.Empty;
        if (this.SelectedCompliance != null)
        {
          selectedComplianceCode = SelectedCompliance.ComplianceCode;
          if (SelectedCompliance.SelectedParameter != null &&
                SelectedCompliance.SelectedParameter.ComplianceParameter != null)
          {
            selectedParameterName = SelectedCompliance.SelectedParameter.ComplianceParameter.ParamCode;
          }
        }
        else if (ComplianceSummaries.Count == 1)
        {
          // With no selection but exactly one summary, that summary's code and parameter are
          // remembered and reselected.
          selectedComplianceCode = ComplianceSummaries[0].ComplianceCode;
          if (ComplianceSummaries[0].SelectedParameter != null)
          {
            selectedParameterName = ComplianceSummaries[0].SelectedParameter.ComplianceParameter.ParamCode;
          }
        }

        // Removes only the summaries this class added earlier, as tracked by the map; any other
        // items in the collection stay.
        foreach (ComplianceSummaryViewModel item in _complianceMap.Values)
        {
          ComplianceSummaries.Remove(item);
        }
        _complianceMap.Clear();
        // Cleared so that SelectCompliance falls back to the first summary when the remembered
        // code no longer exists.
        this.SelectedCompliance = null;
        // NONE means the request succeeded. Any other status shows an error instead, with the old
        // summaries already removed above.
        if (status == PQZStatus.NONE)
        {
          IsValid = true;
          if (list != null)
          {
            foreach (ObjectConfigurationContainer<string, ComplianceContainer> item in list)
            {
              // Containers whose own status is not NONE get no summary and are not shown.
              if (item.Status == PQZStatus.NONE)
              {
                var value = new ComplianceSummaryViewModel(item.Key, item.Configuration, serverKey, component, start, end,
                                                           item.Configuration.TimeRangeLongerThanEvaluationPeriod);
                value.ComplianceRequestStatus = item.Status;
                ComplianceSummaries.Add(value);
                _complianceMap[item.Key] = value;
              }
            }
          }

          if (ComplianceSummaries.Count > 0)
          {
            if (string.IsNullOrEmpty(selectedComplianceCode))
            {
              // This assignment raises no event by itself; the RaisePropertyChanged call below
              // notifies the view.
              this.SelectedCompliance = ComplianceSummaries[0];
            }
            else
            {
              // If the remembered code is gone, the first summary is selected, and the parameter
              // name is still tried on it.
              SelectCompliance(selectedComplianceCode);
              if (!string.IsNullOrEmpty(selectedParameterName) && SelectedCompliance != null)
              {
                SelectedCompliance.SelectedComplianceParameter(selectedParameterName);
              }
            }
          }
          // Raised even when the list is empty, so the view also sees a null selection.
          this.RaisePropertyChanged(new[] { "SelectedCompliance", "IsValid" });
        }
        else
        {
          IsValid = false;
          ErrorMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
          this.RaisePropertyChanged(new[] { "ErrorMessage", "IsValid" });
        }
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Sets the compliance parameters data.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    public void SetComplianceParametersData(IEnumerable<ObjectConfigurationContainer<string, Dictionary<string, MeasurementParametersData>>> parameters)
    {
      try
      {
        foreach (ObjectConfigurationContainer<string, Dictionary<string, MeasurementParametersData>> item in parameters)
        {
          ComplianceSummaryViewModel compliance;
          // Data whose key has no summary in the map is ignored. A null sequence throws and is
          // logged by the catch below.
          if (_complianceMap.TryGetValue(item.Key, out compliance))
          {
            compliance.SetComplianceData(item.Configuration, item.Status);
          }
        }
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }
  }
}
