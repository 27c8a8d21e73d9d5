/*
 * Dialog for choosing which fault event classes and which search period apply to compensation
 * systems. The constructor copies the period and the selected classes from the shared
 * FENROBEXClientWorkspace. It offers a fixed list of eight event classes as selectable items and
 * marks those found in the saved selection. Nothing is written back until ApplySettings stores the
 * period and the checked classes, saves the workspace and raises RequestClose. CloseSettings and
 * Cancel close without writing anything.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Wizards
{
  public class CompensationSystemSaveEventsConfigurationViewModel :
    NotificationObject,
    ICloseViewModel
  {
    private FaultLocationTimePeriod _selectedInterval;

    public CompensationSystemSaveEventsConfigurationViewModel()
    {
      this.SelectedTimePeriod = FENROBEXClientWorkspace.Instance.TimeToSearchForCompensationSystemEvents;
      this.ApplySettingsCommand = new DelegateCommand(new Action(this.ApplySettings));
      this.CancelSettingsCommand = new DelegateCommand(new Action(this.CloseSettings));
      // Only classes in the fixed list below become items. A saved class outside it is not shown,
      // and since ApplySettings rebuilds the array from Events alone, it is not written back.
      List<EventClass> list = FENROBEXClientWorkspace.Instance.CompensationSystemsSelectedEvents.ToList<EventClass>();
      List<EventClass> foundFaults = new List<EventClass>()
      {
        EventClass.PhEvent,
        EventClass.NPEvent,
        EventClass.PpEvent,
        EventClass.NgEvent,
        EventClass.PgFdEvent,
        EventClass.NgFdEvent,
        EventClass.NpFdEvent,
        EventClass.PpFdEvent
      };
      List<FaultSelectedItem> source = this.InitEvents(foundFaults, list);
      this.Events = new ReadOnlyCollection<FaultSelectedItem>((IList<FaultSelectedItem>) source);
    }

    /// <summary>
    /// Items keep the order of eventsClasses. The saved classes go into a HashSet, so each
    /// membership test is a constant-time lookup and duplicates in the saved list have no effect.
    /// </summary>
    private List<FaultSelectedItem> InitEvents(
      List<EventClass> eventsClasses,
      List<EventClass> selectedeventsClasses)
    {
      List<FaultSelectedItem> faultSelectedItemList = new List<FaultSelectedItem>();
      HashSet<EventClass> eventClassSet = new HashSet<EventClass>((IEnumerable<EventClass>) selectedeventsClasses);
      foreach (EventClass eventsClass in eventsClasses)
      {
        FaultSelectedItem faultSelectedItem = new FaultSelectedItem(eventsClass);
        faultSelectedItem.IsSelected = eventClassSet.Contains(eventsClass);
        faultSelectedItemList.Add(faultSelectedItem);
      }
      return faultSelectedItemList;
    }

    /// <summary>
    /// Built anew from the FaultLocationTimePeriod enum on each read.
    /// </summary>
    public IEnumerable<ValueAndDescription> AvailableTimeIntervals
    {
      get
      {
        return EnumHelper.GetAllValuesAndDescriptions<FaultLocationTimePeriod>();
      }
    }

    public DelegateCommand ApplySettingsCommand { get; set; }

    public DelegateCommand CancelSettingsCommand { get; set; }

    public FaultLocationTimePeriod SelectedTimePeriod
    {
      get
      {
        return this._selectedInterval;
      }
      set
      {
        this._selectedInterval = value;
        this.RaisePropertyChanged("SelectedTimePeriod");
      }
    }

    public bool CanClose
    {
      get
      {
        return true;
      }
    }

    public ReadOnlyCollection<FaultSelectedItem> Events { get; }

    public event EventHandler RequestClose;

    public void CloseSettings()
    {
      if (this.RequestClose == null)
        return;
      // The event is raised with a null sender, so handlers cannot use the sender to identify this
      // view model.
      this.RequestClose((object) null, EventArgs.Empty);
    }

    /// <summary>
    /// The period is written outside the try block. If building the event array throws, the error
    /// is logged and the old event selection stays, but the workspace is still saved and the dialog
    /// closed.
    /// </summary>
    public void ApplySettings()
    {
      FENROBEXClientWorkspace.Instance.TimeToSearchForCompensationSystemEvents = this.SelectedTimePeriod;
      try
      {
        List<EventClass> eventClassList = new List<EventClass>();
        for (int index = 0; index < this.Events.Count; ++index)
        {
          if (this.Events[index].IsSelected)
            eventClassList.Add(this.Events[index].Value);
        }
        FENROBEXClientWorkspace.Instance.CompensationSystemsSelectedEvents = eventClassList.ToArray();
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
      FENROBEXClientWorkspace.Instance.Save();
      this.CloseSettings();
    }

    public void Cancel()
    {
      this.CloseSettings();
    }
  }
}
