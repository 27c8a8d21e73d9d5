using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
  /// <summary>
  /// Actions permissions workspace handler.
  /// </summary>
  public class PermissionServerActionsWorkspaceViewModel : UsersSectionViewModel, IDataErrorInfo
  {
    private UserGroupDataSourceBase _userGroupDataSource;
    private double? _queryPeriod;

    private bool _createComponent, _createTask, _resetPassowrd;

    private string _qPeriod;

    /// <summary>
    /// Section commands.
    /// </summary>
    public IEnumerable<ICommand> Commands { get; private set; }

    /// <summary>
    /// Flag that corresponds to action "Reset password".
    /// </summary>
    public bool ResetPassword
    {
      get { return _resetPassowrd; }
      set
      {
        _resetPassowrd = value;
        _userGroupDataSource.SetServerActionPermission(ServerActionsEnum.ResetPassword, _resetPassowrd);
      }
    }

    /// <summary>
    /// Flag that corresponds to action "Create component".
    /// </summary>
    public bool CreateComponent
    {
      get { return _createComponent; }
      set
      {
        _createComponent = value;
        _userGroupDataSource.SetServerActionPermission(ServerActionsEnum.CreateComponent, _createComponent);
      }
    }

    /// <summary>
    /// Flag that corresponds to action "Create task".
    /// </summary>
    public bool CreateTask
    {
      get { return _createTask; }
      set
      {
        _createTask = value;
        _userGroupDataSource.SetServerActionPermission(ServerActionsEnum.CreateTask, _createTask);
      }
    }

    /// <summary>
    /// The period for which it is necessary to provide the data;
    /// If value = 0 - all data will be provided.
    /// </summary>
    public double? QueryPeriod
    {
      get { return _queryPeriod; }
      set
      {
        _queryPeriod = value;

        if (value.HasValue && value.Value < 0)
        {
          // Negative input is stored as its magnitude, so -5 becomes 5 rather than being rejected.
          _queryPeriod = Math.Abs(value.Value);
        }

        // Zero is stored as null, which the data source receives as "no period"; a cleared field
        // also ends up as null.
        if (value.HasValue && value.Value == 0)
        {
          _queryPeriod = null;
        }

        _userGroupDataSource.SetQueryPeriod(_queryPeriod);
        // Every assignment through this setter marks the data as valid, undoing any earlier
        // SetValidity(false) from QueryPeriodStr.
        _userGroupDataSource.SetValidity(true);
      }
    }

    /// <summary>
    /// String property to take control over its validity.
    /// </summary>
    public string QueryPeriodStr
    {
      get { return _qPeriod; }
      set
      {
        // The raw text is kept even when it fails to parse, so the indexer can report the error on
        // exactly what the user typed.
        _qPeriod = value;

        double val;
        if (double.TryParse(value, out val))
        {
          // Only positive numbers reach QueryPeriod here; zero and negative values leave the
          // stored period unchanged and just mark the data invalid.
          if (val > 0)
          {
            QueryPeriod = val;
          }
          else
          {
            _userGroupDataSource.SetValidity(false);
          }
        }
        else
        {
          // Empty or null text is accepted and clears the period; any other unparsable text marks
          // the data invalid.
          if (string.IsNullOrEmpty(value))
          {
            QueryPeriod = null;
          }
          else
          {
            _userGroupDataSource.SetValidity(false);
          }
        }
      }
    }

    /// <summary>
    /// Gets an error message indicating what is wrong with this object.
    /// </summary>
    public string Error
    {
      get { return null; }
    }

    /// <summary>
    /// Gets the error message for the property with the given name.
    /// </summary>
    /// <param name="columnName"> Column to be validate. </param>
    /// <value> Validation error message if wrong; null otherwise. </value>
    public string this[string columnName]
    {
      get { return ValidateInput(columnName); }
    }

    private string ValidateInput(string columnName)
    {
      // These checks mirror the QueryPeriodStr setter: "0" or "-1" gives the greater-than-zero
      // message, "abc" gives the numeric message, and empty gives none.
      if (columnName == nameof(QueryPeriodStr))
      {
        double val;
        if (double.TryParse(_qPeriod, out val))
        {
          if (val <= 0)
          {
            return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
          }
        }
        else
        {
          if (!string.IsNullOrEmpty(_qPeriod))
          {
            return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Ctor.
    /// </summary>
    public PermissionServerActionsWorkspaceViewModel(UserGroupDataSourceBase userGroupDataSource) : base("Server actions")
    {
      _userGroupDataSource = userGroupDataSource;
      // InitData writes the backing fields directly, so loading the stored state does not call
      // back into the data source.
      InitData();
    }

    /// <inheritdoc/>
    public override void RefreshViewModel()
    {
    }

    #region Private methods

    private void InitData()
    {
      IEnumerable<ServerActionsEnum> permittedServerActions = _userGroupDataSource.GetPermittedServerActions();
      IEnumerable<ServerActionsEnum> newActions = EnumHelper.GetValues<ServerActionsEnum>();

      // A null list from the data source leaves all three flags false instead of throwing on
      // Contains.
      bool isValid = permittedServerActions != null;

      foreach (ServerActionsEnum permission in newActions)
      {
        // Actions other than the three listed are ignored and have no flag on this screen.
        switch (permission)
        {
          case ServerActionsEnum.CreateComponent:
            if (isValid && permittedServerActions.Contains(permission)) _createComponent = true;
            break;
          case ServerActionsEnum.CreateTask:
            if (isValid && permittedServerActions.Contains(permission)) _createTask = true;
            break;
          case ServerActionsEnum.ResetPassword:
            if (isValid && permittedServerActions.Contains(permission)) _resetPassowrd = true;
            break;
        }
      }

      _queryPeriod = _userGroupDataSource.GetQueryPeriod();
      if (_queryPeriod.HasValue)
      {
        // QueryPeriodStr stays null when no period is stored, so the text box starts empty and
        // passes validation.
        _qPeriod = _queryPeriod.Value.ToString();

      }
    }

    #endregion // Private methods
  }
}
