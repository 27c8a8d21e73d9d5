/*
 * Keeps the list of configuration groups shown for a selected server or set of components, tracks
 * which group is selected, and saves pending edits when the selection changes or a save event
 * arrives. SetSelectServer and SetSelectedComponents rebuild SystemConfigurations: they stop
 * refreshing the old groups, detach handlers from the old statuses group, put a new statuses group
 * first, then add one group per server group or component group name, reselecting the group whose
 * code matches LastSelectedGroup or falling back to the statuses group. The SelectedGroup setter
 * calls SaveConfigurations when the current group has changes, and the flags _inSaveMode,
 * _ignoreLastOperations and _inCleanGroups let it tell a normal selection from one made during a
 * save or a cleanup. ServerConfigurationFactory maps each server configuration group value to its
 * view model.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Security;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;


namespace FENROBEX.Client.SystemModule.ViewModules.MainViewModel
{
   public class ConfigurationWorkspace : NotificationObject
   {
      #region Data Member
      private DynamicComponentStatusesViewModel _statuses = null;
      private DynamicLoadedConfigurationGroupBase _selectrdGroup = null;
      private IDialogController _commonDialogController = null;
      private ISystemController _sController = null;
      private ISecurityService _securityService = null;
      /// <summary>
      /// Identifies this workspace's entry in SaveModuleDataContainer; HasUpdatedValues adds it
      /// while the selected group has changes and removes it otherwise, and OnSaveEvent removes it
      /// after a save attempt.
      /// </summary>
      private Guid _changeToken = Guid.NewGuid();
      /// <summary>
      /// True only while SaveConfigurations runs; it is set inside the try and cleared in the
      /// finally, so every return path resets it.
      /// </summary>
      private bool _inSaveMode = false;
      private bool _canConfigureSolutions;
      /// <summary>
      /// Set when a selection arrives during a save, so the setter call that started that save
      /// returns without applying its own value and the selection made during the save wins.
      /// </summary>
      private bool _ignoreLastOperations;
      /// <summary>
      /// While true, any assignment to SelectedGroup ignores the new value and only stops and drops
      /// the current group.
      /// </summary>
      private bool _inCleanGroups = false;
      #endregion

      /// <summary>
      /// Resolves the event aggregator and security service from ServiceLocator.Current, so the
      /// locator must be configured before construction; solution configuration stays disallowed
      /// until a server selection validates it.
      /// </summary>
      public ConfigurationWorkspace(IDialogController commonDialogController, ISystemController sController)
      {
         SystemConfigurations = new RangeObservableCollection<DynamicLoadedConfigurationGroupBase>();
         _commonDialogController = commonDialogController;
         IServiceLocator _locator = ServiceLocator.Current;
         IEventAggregator _eventAggregator = _locator.GetInstance<IEventAggregator>();
         _eventAggregator.GetEvent<SaveAsDefaultEvent>().Subscribe(OnSaveAsDefault);
         _eventAggregator.GetEvent<SaveConfigurationsEvent>().Subscribe(OnSaveEvent);
         _securityService = _locator.GetInstance<ISecurityService>();
         _canConfigureSolutions = false;
         _sController = sController;
      }

      #region Propeties
      /// <summary>
      /// Group code remembered across rebuilds of SystemConfigurations; SetSelectServer and
      /// AddGroup reselect a new group whose code equals it.
      /// </summary>
      public string LastSelectedGroup { get; internal set; }

      public bool IsInSaveMode
      {
         get { return _inSaveMode; }
      }

      public DynamicLoadedConfigurationGroupBase SelectedGroup
      {
         get { return _selectrdGroup; }
         set
         {
            // During CleanUPGroups the incoming value is discarded; the current group stops
            // refreshing and the selection becomes null.
            if (_inCleanGroups)
            {
               if (_selectrdGroup != null) { _selectrdGroup.StopRefresh(); _selectrdGroup = null; }

               return;
            }


            // An assignment made while a save is running only records the value and its code,
            // without starting a second save, and flags the outer setter call to stop.
            if (_inSaveMode)
            {
               _ignoreLastOperations = true;
               _selectrdGroup = value;
               if (_selectrdGroup != null)
                  LastSelectedGroup = _selectrdGroup.GroupCode;
               return;
            }




            // Normal path: the old group stops refreshing before it is left, and if it has unsaved
            // changes they are saved before the new value is taken.
            if (_selectrdGroup != null)
            {
               _selectrdGroup.StopRefresh();
               if (_selectrdGroup.IsConfigurationChanged())
               {
                  var sc = SaveConfigurations(false);

                  // Example: A has edits and the user selects B, so this setter calls
                  // SaveConfigurations; if C is assigned during that save, the save-mode branch
                  // stores C and sets the flag, and here the flag is reset and the method returns,
                  // leaving C selected rather than B.
                  if (_ignoreLastOperations)
                  {
                     _ignoreLastOperations = false;
                     return;
                  }


                  // NotSaved keeps the old group selected, as when the user chooses to return and
                  // fix invalid values or the save throws; Succeeded and Failed move to the new
                  // group; any other result, such as InvalidValuesExist, also keeps the old group.
                  switch (sc)
                  {
                     case SaveConfigurationResultState.NotSaved:
                        break;
                     case SaveConfigurationResultState.Succeeded:
                        _selectrdGroup = value;
                        break;


                     case SaveConfigurationResultState.Failed:
                        _selectrdGroup = value;
                        break;
                     default:
                        break;
                  }
               }
               else
               {
                  _selectrdGroup = value;
               }

               // After a NotSaved result this records the old group's code again, since the old
               // group is still selected.
               if (_selectrdGroup != null)
                  LastSelectedGroup = _selectrdGroup.GroupCode;

            }
            else
            {
               // With no current group there is nothing to save, so the value is taken directly;
               // SetSelectServer and AddGroup rely on this when they reselect a group after
               // clearing the field.
               _selectrdGroup = value;
               if (_selectrdGroup != null)
                  LastSelectedGroup = _selectrdGroup.GroupCode;

            }

         }
      }

      #region Methods

      /// <summary>
      /// Works on the currently selected group and returns the result state the setter and
      /// OnSaveEvent act on. When onChangeComponentOrSever is false, a successful save applies
      /// NotUpdatedConfigurations back onto the group. An exception anywhere, including a null
      /// selected group, is logged and reported as NotSaved.
      /// </summary>
      public SaveConfigurationResultState SaveConfigurations(bool onChangeComponentOrSever = true, object args = null)
      {
         var r = SaveConfigurationResultState.Succeeded;
         try
         {
            _inSaveMode = true;
            var cSelGrp = _selectrdGroup; // don't change selected group right away ant validate onChange field values 
            if (_selectrdGroup.HasInvalidValues())
            {
               string t = TranslationManager.Instance.TranslateOrSetDefault("System_InvalidValues_Title", "Invalid values");
               string m = TranslationManager.Instance.TranslateOrSetDefault("System_InvalidValues_Msg", "There are invalid configuration values, select yes to return and fix them , other changes will be ignored");
               // Nothing is sent to the server on either answer: Yes returns NotSaved, which keeps
               // the group selected, and No returns Failed, which lets the setter move on.
               if (_commonDialogController.ShowYesNoMessage(t, m))
                  return SaveConfigurationResultState.NotSaved;
               else
                  return SaveConfigurationResultState.Failed;

            }


            // When ConfigurationFiles is among the updated values, GetAllParams receives the
            // change set as a ComponentChangedConfiguration (null if it is another type) before
            // sending.
            var ch = cSelGrp.GetUpdatedValues();
            if (ch.UpdatedValues != null && ch.UpdatedValues.Contains(StandardConfigurationEnum.ConfigurationFiles))
            {
               cSelGrp.GetAllParams(((ch as ComponentChangedConfiguration)));
            }


            // The controller returns a pair: Item1 is the result state and Item2 holds the invalid
            // parameters used for InvalidValuesExist.
            var svr = _sController.SaveConfigurations(ch, true);

            r = svr.Item1;
            switch (svr.Item1)
            {
               case SaveConfigurationResultState.Succeeded:
                  if (!onChangeComponentOrSever)
                  {
                     cSelGrp.ApplyNewValues(ch.NotUpdatedConfigurations);
                  }
                  break;

               case SaveConfigurationResultState.InvalidValuesExist:
                  InsertInvalidValues(svr.Item2);
                  break;

               case SaveConfigurationResultState.Failed:
                  // On a server failure the group's edits are reverted to their previous values.
                  cSelGrp.RestoreOldValues();
                  break;
               case SaveConfigurationResultState.NotSaved:
                  break;
               default:
                  break;
            }
            // Returning from inside the try still runs the finally, so _inSaveMode is cleared here
            // as on the dialog returns and the exception path.
            return r;
         }
         catch (Exception ex)
         {
            UILoggerUtils.LogException(ex, false);
            r = SaveConfigurationResultState.NotSaved;
         }
         finally
         {
            _inSaveMode = false;
         }

         return r;


      }


      /// <summary>
      /// Reading this has a side effect: it registers or removes _changeToken in
      /// SaveModuleDataContainer, keeping the shared notification set in step with the selected
      /// group's changed state.
      /// </summary>
      public bool HasUpdatedValues
      {
         get
         {
            if (SelectedGroup == null)
               return false;


            if (SelectedGroup.IsConfigurationChanged())
            {
               SaveModuleDataContainer.Instance.AddNotification(_changeToken);
               return true;
            }
            else
            {
               SaveModuleDataContainer.Instance.RemoveNotification(_changeToken);
               return false;
            }

         }
      }

      public RangeObservableCollection<DynamicLoadedConfigurationGroupBase> SystemConfigurations { get; set; }

      /// <summary>
      /// False when no group is selected.
      /// </summary>
      public bool HasInvalidValues
      {
         get
         {
            if (_selectrdGroup != null && _selectrdGroup.HasInvalidValues())
               return true;

            return false;
         }
      }

      /// <summary>
      /// Write-only; forwarded to the statuses group and ignored while no server or components have
      /// been selected.
      /// </summary>
      public bool SupportDataAcqusition
      {
         set
         {
            if (_statuses != null)
            {
               _statuses.Statuses.SupportDataAcqusition = value;
            }
         }
      }

      /// <summary>
      /// True after SetSelectedComponents and false after SetSelectServer; OnSaveAsDefault acts
      /// only while it is true.
      /// </summary>
      public bool IsComponentsSelected { get; internal set; }
      #endregion

      #endregion

      #region Private Function
      /// <summary>
      /// Handles SaveConfigurationsEvent: saves only when the selected group has changes, marks
      /// SaveConfigurationsEventArgs as canceled when the result is NotSaved, and removes the
      /// change notification after the attempt. An exception, such as one raised with no selected
      /// group, is logged.
      /// </summary>
      public void OnSaveEvent(object o)
      {
         try
         {
            if (_selectrdGroup.IsConfigurationChanged())
            {
               var sc = SaveConfigurations(false);
               if (sc == SaveConfigurationResultState.NotSaved)
               {
                  SaveConfigurationsEventArgs sea = o as SaveConfigurationsEventArgs;
                  if (sea != null)
                  {
                     sea.IsCanceled = true;
                  }
               }
               SaveModuleDataContainer.Instance.RemoveNotification(_changeToken);
            }



         }
         catch (Exception ex)
         {
            UILoggerUtils.LogException(ex, false);
         }


      }




      /// <summary>
      /// Saves the selected component's settings as the default, only when components are selected
      /// and exactly one is in the configuration. With pending changes it sends the updated set and
      /// its first component; without them it sends the current configuration and a null change
      /// set. Succeeded applies NotUpdatedConfigurations from the change set, and Failed restores
      /// the old values.
      /// </summary>
      private void OnSaveAsDefault(EventArgs args)
      {

         if (IsComponentsSelected)
         {
            try
            {


               var cnfg = SelectedGroup.Configuration as ComponentDataSourceConfiguration;

               if (cnfg.Components.Count() == 1)
               {
                  var loc = ServiceLocator.Current;

                  try
                  {
                     SaveConfigurationResultState svr;
                     ChangedConfigurationsBase ch = null;
                     // Reading HasUpdatedValues also updates the change token registration.
                     if (HasUpdatedValues)
                     {
                        ch = this.SelectedGroup.GetUpdatedValues();

                        var uupdated = ch as ComponentChangedConfiguration;
                        svr = _sController.SaveComponentAsDefault(ch.ServerKey, uupdated.Components.First(), uupdated);
                     }
                     else
                     {
                        // An empty change set is created so the Succeeded branch can still read
                        // NotUpdatedConfigurations.
                        ch = new ChangedConfigurationsBase();
                        svr = _sController.SaveComponentAsDefault(cnfg.ServerKey, cnfg.Components.First(), null);
                     }

                     switch (svr)
                     {

                        case SaveConfigurationResultState.Succeeded:
                           SelectedGroup.ApplyNewValues(ch.NotUpdatedConfigurations);
                           break;



                        case SaveConfigurationResultState.Failed:
                           SelectedGroup.RestoreOldValues();
                           break;
                        case SaveConfigurationResultState.NotSaved:
                           break;
                        default:
                           break;
                     }
                  }
                  catch (Exception ex)
                  {
                     UILoggerUtils.LogException(ex, false);
                  }
               }
            }
            catch (Exception ex)
            {
               UILoggerUtils.LogException(ex, false);
            }

         }
      }


      private void InsertInvalidValues(ConfigurationParameterAndValueContainer item2)
      {
      }

      /// <summary>
      /// Rebuilds the groups for a selected server. The selection field is cleared directly,
      /// bypassing the setter, so the previous group's pending edits are not saved here. Handlers
      /// are detached from the old statuses group so it no longer calls back. If the response is
      /// not OK, the list stays empty and nothing is selected.
      /// </summary>
      internal void SetSelectServer(FENROBEXResultStatusPair<SelectServerResponse> res)
      {
         IsComponentsSelected = false;
         foreach (var item in SystemConfigurations)
         {
            item.StopRefresh();
         }

         SystemConfigurations.Clear();
         _selectrdGroup = null;
         if (_statuses != null)
         {
            _statuses.Statuses.ReloadComponent -= OnReloadComponent;
            _statuses.Statuses.ComponentsDeleteStatusChanged -= OnDeletingStatusChanged;
         }

         _statuses = null;
         if (res.ResponseStatus == PQZStatus.OK)
         {


            if (_statuses == null)
            {
               var cnfg = new ServerDataSourceConfiguration(res.Response.ServerKey);
               cnfg.GroupCode = "Statuses";
               _statuses = new DynamicComponentStatusesViewModel(cnfg, Dispatcher.CurrentDispatcher);
               _statuses.Statuses.ReloadComponent += OnReloadComponent;
               _statuses.Statuses.ComponentsDeleteStatusChanged += OnDeletingStatusChanged;
            }
            else
            {
               var cnfg = new ServerDataSourceConfiguration(res.Response.ServerKey);

               _statuses.Statuses.IsAtLeastOneComponentInDeleteStatus = false;
               _statuses.SetConfiguration(cnfg, true);

            }

            // The statuses group is always the first entry of the rebuilt list.
            List<DynamicLoadedConfigurationGroupBase> groups = new List<DynamicLoadedConfigurationGroupBase>();
            groups.Add(_statuses);


            // Each enum value's text becomes the group code; groups the factory returns as null
            // are skipped. A match with LastSelectedGroup is selected through the setter before
            // the groups are added to the collection, and with no current group no save is
            // attempted.
            foreach (var item in res.Response.GroupsEnums)
            {
               var cnfg = new ServerDataSourceConfiguration(res.Response.ServerKey);
               cnfg.GroupCode = item.ToString();
               cnfg.IsEditable = res.Response.IsEditable;
               cnfg.ServerGroup = item;
               var g = ServerConfigurationFactory.CreateServerConfigurationGroup(cnfg);
               if (g != null)
               {
                  groups.Add(g);
                  if (g.GroupCode == LastSelectedGroup)
                  {
                     SelectedGroup = g;
                  }
               }


            }

            SystemConfigurations.AddRange(groups);

            // When the service is absent or validation throws, _canConfigureSolutions keeps its
            // earlier value; an exception is logged.
            try
            {
               if (_securityService != null)
               {
                  _canConfigureSolutions = _securityService.Validate(SecurityActions.ConfigureServer, res.Response.ServerKey.InnerID, res.Response.ServerKey.RootURL) == SecurityState.Valid;

               }

               if (_canConfigureSolutions)
               {
                  var cnfg = new ServerDataSourceConfiguration(res.Response.ServerKey);
                  cnfg.GroupCode = ServerConfigurationGroup.Solutions.ToString();
                  cnfg.IsEditable = true;
                  cnfg.ServerGroup = ServerConfigurationGroup.Solutions;
                  var g = ServerConfigurationFactory.CreateServerConfigurationGroup(cnfg);
                  // The Solutions group is appended after the others and is not compared with
                  // LastSelectedGroup, so it is not reselected after a rebuild.
                  SystemConfigurations.Add(g);

               }



            }

            catch (Exception ex)
            {
               UILoggerUtils.LogException(ex, false);
            }



            // Falls back to the statuses group; the property change is raised here because the
            // setter itself raises none.
            if (SelectedGroup == null)
            {
               SelectedGroup = _statuses;
            }
            RaisePropertyChanged("SelectedGroup");
         }



      }

      /// <summary>
      /// Copies the statuses group's delete flag onto every other group, so each one reflects
      /// whether at least one component is being deleted.
      /// </summary>
      void OnDeletingStatusChanged(object sender, EventArgs e)
      {
         foreach (var item in SystemConfigurations)
         {
            if (item != _statuses)
            {
               if (_statuses.Statuses.IsAtLeastOneComponentInDeleteStatus)
               {
                  item.SetDataDeleteStatus(true);
               }
               else
               {
                  item.SetDataDeleteStatus(false);
               }
            }


         }
      }

      /// <summary>
      /// Rebuilds the groups for a set of selected components, following SetSelectServer: stop
      /// refreshing, clear, detach handlers, and then on an OK response build the statuses group
      /// from a ComponentDataSourceConfiguration. Groups come from the response's group names, and
      /// the PushRemoteComponent group is added only for the ProductionSoftware application type.
      /// </summary>
      internal void SetSelectedComponents(FENROBEXResultStatusPair<SelectComponentResponse> res)
      {
         IsComponentsSelected = true;
         foreach (var item in SystemConfigurations)
         {
            item.StopRefresh();
         }

         _selectrdGroup = null;

         SystemConfigurations.Clear();
         if (_statuses != null)
         {
            _statuses.Statuses.ReloadComponent -= OnReloadComponent;
            _statuses.Statuses.ComponentsDeleteStatusChanged -= OnDeletingStatusChanged;
         }
         _statuses = null;
         if (res.ResponseStatus == PQZStatus.OK)
         {
            var cnfg = new ComponentDataSourceConfiguration(res.Response.ServerKey, res.Response.SelectedComponents);
            if (_statuses == null)
            {
               _statuses = new DynamicComponentStatusesViewModel(cnfg, Dispatcher.CurrentDispatcher);
               _statuses.Statuses.ReloadComponent += OnReloadComponent;
               _statuses.Statuses.ComponentsDeleteStatusChanged += OnDeletingStatusChanged;
            }
            _statuses.SetConfiguration(cnfg, true);


            List<DynamicLoadedConfigurationGroupBase> groups = new List<DynamicLoadedConfigurationGroupBase>();
            groups.Add(_statuses);

            foreach (var grp in res.Response.Groups)
            {
               AddGroup(res, groups, grp);
            }
            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.ProductionSoftware)
            {
               AddGroup(res, groups, "PushRemoteComponent");
            }

            SystemConfigurations.AddRange(groups);
            if (SelectedGroup == null)
            {
               SelectedGroup = _statuses;
            }
            RaisePropertyChanged("SelectedGroup");
         }
      }

      /// <summary>
      /// Each group gets its own configuration instance for the same server and components; a null
      /// from the factory is skipped, and a group whose code matches LastSelectedGroup is selected.
      /// </summary>
      private void AddGroup(FENROBEXResultStatusPair<SelectComponentResponse> res, List<DynamicLoadedConfigurationGroupBase> groups, string grp)
      {
         var cnfg = new ComponentDataSourceConfiguration(res.Response.ServerKey, res.Response.SelectedComponents);
         cnfg.GroupCode = grp;
         cnfg.IsEditable = res.Response.IsEditable;
         var g = ComponentConfigurationFactory.CreateServerConfigurationGroup(cnfg, Dispatcher.CurrentDispatcher);
         if (g != null)
         {
            groups.Add(g);
            if (g.GroupCode == LastSelectedGroup)
            {
               SelectedGroup = g;
            }
         }
      }

      /// <summary>
      /// Marks every group except the statuses group as not loaded; any exception is ignored.
      /// </summary>
      private void OnReloadComponent(object sender, ReloadComponentArgs e)
      {
         try
         {
            for (int i = 0; i < SystemConfigurations.Count; i++)
            {
               if (SystemConfigurations[i] != _statuses)
               {
                  SystemConfigurations[i].IsLoaded = false;

               }


            }
         }
         catch (Exception)
         {
         }






      }

      /// <summary>
      /// Clears the selection without going through the setter, so there is no save and no
      /// StopRefresh.
      /// </summary>
      internal void ClearSelectedGroup()
      {
         _selectrdGroup = null;
      }

      /// <summary>
      /// Stops every group and empties the list while _inCleanGroups is set; the finally resets the
      /// flag whether or not an exception is swallowed.
      /// </summary>
      public void CleanUPGroups()
      {
         try
         {
            _inCleanGroups = true;
            foreach (var cnfg in SystemConfigurations)
            {
               cnfg.StopRefresh();
            }
            SystemConfigurations.Clear();

         }
         catch (Exception)
         {
            return;
         }
         finally
         {
            _inCleanGroups = false;
         }
      }

      /// <summary>
      /// Returns null when no group is selected.
      /// </summary>
      internal BaseDataSourceConfiguration GetConfiguration()
      {
         if (_selectrdGroup != null)
         {
            return _selectrdGroup.Configuration;
         }

         return null;
      }

      /// <summary>
      /// Needs a statuses group from an earlier successful selection. Leaves only that group in the
      /// list, and selecting it through the setter first saves any pending edits of the current
      /// group.
      /// </summary>
      internal void SetNoComponentsSelected()
      {
         SystemConfigurations.Clear();

         var s = _statuses.Configuration;
         _statuses.SetNoComponentsSelected();
         SystemConfigurations.Add(_statuses);
         SelectedGroup = _statuses;
      }
      #endregion
   }

   /// <summary>
   /// Maps a server group value to its view model, created on the current thread's dispatcher.
   /// DataSource and MeterTags share one view model type, BillingConfiguration also resolves a
   /// system service and controller from the locator, and values without a case return null.
   /// </summary>
   public  static class ServerConfigurationFactory 
   {
      public static DynamicLoadedConfigurationGroupBase CreateServerConfigurationGroup(ServerDataSourceConfiguration cnfg)
      {

         DynamicLoadedConfigurationGroupBase ret = null;


         switch (cnfg.ServerGroup)
         {
            case ServerConfigurationGroup.General:
               ret = new ListConfigurationViewModel(cnfg, cnfg.ServerGroup.Description(), System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;


            case ServerConfigurationGroup.SmsConfiguration:

               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.SMSConfigurationViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);

               break;

            case ServerConfigurationGroup.EmailConfiguration:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.EmailConfigurationGroupViewModule(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;


            case ServerConfigurationGroup.URLS:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.LineDiagraqmViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;


            case ServerConfigurationGroup.DataSource:
            case ServerConfigurationGroup.MeterTags:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.ServerTagsConfigurationViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;
            case ServerConfigurationGroup.Logged_In_Users:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.LoggedUsersViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;

            case ServerConfigurationGroup.AddonManagement:
            ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.AddonManagementViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
            break;

            case ServerConfigurationGroup.SoftwareAlarms:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.EventsManagementViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;

            case ServerConfigurationGroup.EventsHappened:
               ret = new EventsLogViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;

            case ServerConfigurationGroup.ServerCommunication:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.ServerCommunicationViewModule(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;
            case ServerConfigurationGroup.SecondaryServers:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.SecondaryServersConfigurationViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;

            case ServerConfigurationGroup.License:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.LicenseViewModel(cnfg, cnfg.ServerGroup.Description(), System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;
            case ServerConfigurationGroup.BillingConfiguration:
               var svr = ServiceLocator.Current.GetInstance<ISystemService>();
               var ctrl = ServiceLocator.Current.GetInstance<ISystemController>();
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.BillingConfigurationViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher, svr, ctrl);
               break;

            case ServerConfigurationGroup.UserCredentials:
               ret = new FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.UserCredentialsViewModel(cnfg, System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;

            case ServerConfigurationGroup.Solutions:
               ret = new SolutionsGroupConfigurationViewModel(cnfg, cnfg.ServerGroup.Description(), System.Windows.Threading.Dispatcher.CurrentDispatcher);
               break;

         }

         if (ret != null)
         {
            // Copies the editable flag onto the view model; SetSelectServer sets it to true for
            // Solutions and otherwise copies it from the server response.
            ret.IsEditable = cnfg.IsEditable;
         }
         return ret;
      }

   }

}
