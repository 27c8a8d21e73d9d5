/*
 * Collects, for one calculation-and-group key, the unit parameters of several components, and
 * derives from them a shared fetching method and the set of supported methods they have in common.
 * Each new component with parameters narrows the supported methods to their intersection. A
 * component whose first parameter uses a different method sets the shared method to null.
 * FetchingMethod is reported only once the assigned-component count reaches NumberOfComponents. An
 * edit is committed with ApplyNewValue or reverted with RestoreOldValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class ParametersOfUnitGroupedByCalculationAndParameterGroup
  {
    private Dictionary<Guid, HashSet<ParameterOfUnit>> _parametersGroupedByComponent;
    private FetchingMethodEnum? _fetchingMethod;
    private FetchingMethodEnum? _initialFetchingMethod;
    private FetchingMethodEnum? _oldFetchingMethod;
    private IEnumerable<FetchingMethodEnum> _availableMethods;
    private bool _oneOfComponentsHasAutoCalc;
    /// <summary>
    /// Starts at 1 because the constructor registers its componentID. It is compared with
    /// NumberOfComponents to decide whether a fetching method is reported.
    /// </summary>
    private int _assignedComponentsCounter = 1;

    public ParametersOfUnitGroupedByCalculationAndParameterGroup(CalculationAndGroupKey key, int totalNumberOfComponents,
                                                                 Guid componentID,
                                                                 IEnumerable<ParameterOfUnit> parameters, bool isG5)
    {
      IsG5 = isG5;
      _parametersGroupedByComponent = new Dictionary<Guid, HashSet<ParameterOfUnit>>();
      _parametersGroupedByComponent[componentID] = new HashSet<ParameterOfUnit>(parameters);
      NumberOfComponents = totalNumberOfComponents;
      // Only the first parameter supplies the methods. If the set is empty they stay null, and the
      // next component that has parameters supplies them.
      if (parameters.Count() > 0)
      {
        var p = parameters.First();
        _availableMethods = p.GetSupportedMethods();
        _fetchingMethod = p.FetchingMethod;
          
        _oldFetchingMethod = p.FetchingMethod;
        _initialFetchingMethod = p.FetchingMethod;
        if (p.FetchingMethod == FetchingMethodEnum.AutomaticCreate || p.FetchingMethod == FetchingMethodEnum.AutomaticFetch)
          _oneOfComponentsHasAutoCalc = true;
      }
      Key = key;
      
    }

    private void FireFetchingMethodChanged()
    {
      if(FetchingMethodChanged != null)
      {
        FetchingMethodChanged(this, EventArgs.Empty);
      }
    }

    public bool HasChanged { get; set; }

    /// <summary>
    /// Uses whichever component the dictionary enumerates first, and that component's first
    /// parameter. Returns null when there is no component or no parameter; the ParameterOfUnit
    /// property below does the same.
    /// </summary>
    public MeasurementParameterBase GetParameter()
    {
      if (_parametersGroupedByComponent.Count > 0)
      {
        var p = _parametersGroupedByComponent.First().Value;
        if (p.Count > 0)
        {
          return p.First().GetParameterBase();
        }
      }
      return null;
    }

    public FENROBEX.Data.Measurements.ParameterOfUnit.ParameterOfUnit ParameterOfUnit
    {
      get
      {
        if (_parametersGroupedByComponent.Count > 0)
        {
          var p = _parametersGroupedByComponent.First().Value;
          if (p.Count > 0)
          {
            var first = p.First();
            return new FENROBEX.Data.Measurements.ParameterOfUnit.ParameterOfUnit(first);
          }
        }
        return null;
      }
    }
    public int NumberOfComponents { get; set; }

    /// <summary>
    /// A known componentID only gains parameters; the counter and the methods are left as they are.
    /// A new one increments the counter and narrows the supported methods, e.g. {A, B, C} meeting
    /// {B, C, D} leaves {B, C}.
    /// </summary>
    public void AddComponentsParameters(Guid componentID, IEnumerable<ParameterOfUnit> parameters)
    {
      if (!_parametersGroupedByComponent.ContainsKey(componentID))
      {
        _parametersGroupedByComponent[componentID] = new HashSet<ParameterOfUnit>(parameters);
        _assignedComponentsCounter++;
        if (_availableMethods == null)
        {
          if (parameters.Count() > 0)
          {
            var p = parameters.First();
            SetFetchMethods(p);
            _availableMethods = p.GetSupportedMethods();
          }
          return;
        }
        if (parameters.Count() > 0)
        {
          var p = parameters.First();
          SetFetchMethods(p);
          var values = _availableMethods.Intersect(p.GetSupportedMethods());
          _availableMethods = new List<FetchingMethodEnum>(values);
        }
      }
      else
      {
        foreach (var parameter in parameters)
        {
          _parametersGroupedByComponent[componentID].Add(parameter);
        }

      }
    }

    /// <summary>
    /// Rebuilds the auto flag and the intersection from the remaining components. The loop stops at
    /// the first empty intersection. With no components left, _availableMethods is null, so
    /// IsEditable is false.
    /// </summary>
    public void RemoveComponentsParameters(Guid componentID)
    {
      _parametersGroupedByComponent.Remove(componentID);
      _assignedComponentsCounter--;

      IEnumerable<FetchingMethodEnum> values = null;
      _oneOfComponentsHasAutoCalc = false;
      foreach (var hashSet in _parametersGroupedByComponent.Values)
      {
        if (hashSet != null && hashSet.Count > 0)
        {
          var p1 = hashSet.First();
          if (values == null)
          {
            values = new List<FetchingMethodEnum>(p1.GetSupportedMethods());
          }
          else
          {
            values = new List<FetchingMethodEnum>(values.Intersect(p1.GetSupportedMethods()));
            if (values.Count() == 0)
            {
              break;
            }
          }
          SetFetchMethods(p1);
        }
      }
      _availableMethods = values;
    }

    /// <summary>
    /// Needs a resolved FetchingMethod, so a mixed or partly assigned group is never recalculable.
    /// </summary>
    internal bool CanBeRecalculated()
    {
      if (!FetchingMethod.HasValue)
        return false;
      switch (FetchingMethod.Value)
      {
        case FetchingMethodEnum.Zero:
        case FetchingMethodEnum.CreateOnce:
        case FetchingMethodEnum.OnConfigurationChange: 
        case FetchingMethodEnum.CreateOnDemand:
        case FetchingMethodEnum.FetchOnDevice:
          return true;
      }
      return false;
    }

    public IEnumerable<FetchingMethodEnum> AvailableMethods
    {
      get
      {
        if (_availableMethods == null)
        {
          return new List<FetchingMethodEnum>();
        }
        return new List<FetchingMethodEnum>(_availableMethods);
      }
    }

    /// <summary>
    /// The getter goes through CalculateFetchingMethod, while the setter compares against the raw
    /// stored value. Only a real change sets HasChanged and raises FetchingMethodChanged.
    /// </summary>
    public FetchingMethodEnum? FetchingMethod
    {
      get
      {
        return CalculateFetchingMethod();
      }
      set
      {
        if (_fetchingMethod != value)
        {
          HasChanged = true;
          _fetchingMethod = value;
          FireFetchingMethodChanged();
        }
      }
    }

    /// <summary>
    /// An unknown ID yields a new empty set. A known ID returns the stored set itself, after the
    /// resolved method is written onto each parameter in place; if the method is unresolved, the
    /// parameters keep their own.
    /// </summary>
    public IEnumerable<ParameterOfUnit> GetParameters(Guid ID)
    {
      HashSet<ParameterOfUnit> paramsSet;
      if (!_parametersGroupedByComponent.TryGetValue(ID, out paramsSet))
      {
        paramsSet = new HashSet<ParameterOfUnit>();
      }
      else
      {
        if (FetchingMethod.HasValue)
        {
          foreach (ParameterOfUnit p in paramsSet)
          {
            p.FetchingMethod = FetchingMethod.Value;
          }
        }
      }
      return paramsSet;
    }

    public event EventHandler FetchingMethodChanged;

    /// <summary>
    /// Example: with NumberOfComponents 3 and two components assigned, this is false whatever the
    /// methods are.
    /// </summary>
    public bool IsEditable
    {
      get
      {
        return NumberOfComponents == _assignedComponentsCounter && !AutoRecalcMethod() && _availableMethods != null && _availableMethods.Count() > 0;
      }
    }

    /// <summary>
    /// When the method is resolved, only AutomaticCreate counts. Otherwise it falls back to the
    /// flag, which AutomaticFetch also sets.
    /// </summary>
    public bool AutoRecalcMethod()
    {
      if (FetchingMethod.HasValue)
      {
        return FetchingMethod.Value == FetchingMethodEnum.AutomaticCreate;
      }
      return _oneOfComponentsHasAutoCalc;
    }

    public bool IsEmpty
    {
      get
      {
        return _parametersGroupedByComponent.Count == 0;
      }
    }

    public FetchingMethodEnum? OldFetchingMethod
    {
      get
      {
        return _oldFetchingMethod;
      }
      set { _oldFetchingMethod = value; }
    }

    /// <summary>
    /// With notify, the value goes through the FetchingMethod setter. Without it, the previous raw
    /// value moves to _oldFetchingMethod and HasChanged stays untouched.
    /// </summary>
    internal void ApplyMethodDefinedByExternal(FetchingMethodEnum value, bool notify)
    {
      if (notify)
      {
        FetchingMethod = value;
      }
      else
      {
        _oldFetchingMethod = _fetchingMethod;
        _fetchingMethod = value;
      }
    }

    public FetchingMethodEnum? InitialFetchingMethod
    {
      get
      {
        return _initialFetchingMethod;
      }
      set { _initialFetchingMethod = value; }
    }

    private FetchingMethodEnum? CalculateFetchingMethod()
    {
      if (NumberOfComponents != _assignedComponentsCounter)
        return null;
      if (_fetchingMethod.HasValue)
        return _fetchingMethod.Value;
      return null;
    }

    /// <summary>
    /// A method that differs from the stored one clears both the current and the initial method,
    /// which marks the group as mixed. With none stored, the parameter's method becomes the
    /// current, initial and old value.
    /// </summary>
    private void SetFetchMethods(ParameterOfUnit p)
    {
      if (p.FetchingMethod == FetchingMethodEnum.AutomaticCreate || p.FetchingMethod == FetchingMethodEnum.AutomaticFetch )
        _oneOfComponentsHasAutoCalc = true;
      if (_fetchingMethod.HasValue)
      {
        if (_fetchingMethod.Value != p.FetchingMethod)
        {
          _fetchingMethod = null;
          _initialFetchingMethod = null;
        }
      }
      else
      {
        _fetchingMethod = p.FetchingMethod;
        _initialFetchingMethod = p.FetchingMethod;
        _oldFetchingMethod = p.FetchingMethod;
      }
    }

    public CalculationAndGroupKey Key { get; private set; }

    public bool IsG5 { get; internal set; }

    internal bool ContainsAutoMethods()
    {
      return AutoRecalcMethod();
    }
    /// <summary>
    /// Commits an edit: the current method becomes the baseline that RestoreOldValues returns to.
    /// It does nothing unless HasChanged is set.
    /// </summary>
    internal void ApplyNewValue()
    {
      if (HasChanged)
      {
        HasChanged = false;
        _initialFetchingMethod = _fetchingMethod;
        _oldFetchingMethod = _fetchingMethod;
      }
    }


    /// <summary>
    /// Reverts to the initial method without raising FetchingMethodChanged.
    /// </summary>
    internal void RestoreOldValues()
    {
      _oldFetchingMethod = _initialFetchingMethod;
      _fetchingMethod = _initialFetchingMethod;
      HasChanged = false;
    }
  }
}
