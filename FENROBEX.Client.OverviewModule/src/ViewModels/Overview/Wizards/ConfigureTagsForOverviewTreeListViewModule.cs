/*
 * Wraps the shared tag selection view model in a closable dialog. The constructor loads the server
 * tree, selects the given server and shows the save button. Saving stores the selection and
 * closes. Cancel and the cancel command both restore the earlier settings first, then close
 * through RequestClose.
 */
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Wizards
{
  public class ConfigureTagsForOverviewTreeListViewModule :
    TagsSelectionViewModel,
    ICloseViewModel
  {
    public ConfigureTagsForOverviewTreeListViewModule(
      ServerTreeItemViewModel selectedServer,
      IEnumerable<TreeItemViewModel> rootServers)
    {
      // If setup throws, the exception is logged and the constructor still returns the object as
      // far as it was built.
      try
      {
        this.SetServers(rootServers);
        this.ServerTreeItemVM = selectedServer;
        this.IsVisible = true;
        this.ShowSaveButton = true;
        this.CancelSelectionCommand = new DelegateCommand((Action) (() =>
        {
          this.RestorePreviuosSettings();
          this.Close();
        }));
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    public bool CanClose
    {
      get
      {
        return true;
      }
    }

    public event EventHandler RequestClose;

    public void Cancel()
    {
      this.RestorePreviuosSettings();
      this.Close();
    }

    protected override void SaveSelectionCommandAction()
    {
      this.SaveSelection();
      this.Close();
    }

    private void Close()
    {
      this.RequestClose((object) this, EventArgs.Empty);
    }
  }
}
