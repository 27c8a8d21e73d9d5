using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.PrivateLabel;
using FENROBEX.Translator;
using System;
using System.Reflection;

namespace FENROBEX.Client.CoreModule.ViewModels
{
  public class AboutDialogViewModel : NotificationObject, ICloseViewModel, IInvokeFormOnEnterKeyViewModel
  {
    public AboutDialogViewModel()
    {
      this.OKCommand = new DelegateCommand(this.OKCommandHandler);
    }

    public DelegateCommand OKCommand { get; private set; }

    public string AppName { get { return FENROBEXPrivateLabel.Instance.AppName; } }

    public string Title { get { return TranslationManager.Instance.TranslateOrSetDefault("Info_About", "About") + " " + FENROBEXPrivateLabel.Instance.AppName; } }

    public string Version
    {
      get
      {
        string version = string.Empty;
        // The version number comes from the entry assembly, but the update number below is read
        // from the assembly running this code, so the two can come from different assemblies.
        string assemblyVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
        int updateNumber = 0;
        try
        {
          // Any exception while reading the attribute is logged without being rethrown and leaves
          // updateNumber at 0.
          object[] updateNumberAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(UpdateNumberAttribute), false);
          if (updateNumberAttributes != null)
            updateNumber = (updateNumberAttributes[0] as UpdateNumberAttribute).UpdateNumber;
        }
        catch (Exception ex)
        {
          UILoggerUtils.LogException(ex, false);
        }

        version += TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Version", "Version") + " " + assemblyVersion;
        if (updateNumber != 0)
          version += " " + TranslationManager.Instance.TranslateOrSetDefault("Inf_UpdateButtonCaption", "Update") + " " + updateNumber.ToString();

        return version;
      }
    }

    public string AllRightsReservedMessage
    {
      get
      {
        string companyName = FENROBEXPrivateLabel.Instance.CompanyName;
        string allRightsReservedMsgTranslated = TranslationManager.Instance.TranslateOrSetDefault("Setup_Common_AllRightsReservedMsg", "All rights reserved.");
        // The current clock year, the company name and the translated text are joined with single
        // spaces.
        return DateTime.Now.Year.ToString() + " " + companyName + " " + allRightsReservedMsgTranslated;
      }
    }

    #region ICloseViewModel Members

    public event EventHandler RequestClose;

    public bool CanClose
    {
      get
      {
        return true;
      }
    }

    public void Cancel()
    {
      this.Close();
    }

    #endregion

    #region Utils
    protected void Close()
    {
      // The sender is null, and nothing happens when no one has subscribed.
      if (this.RequestClose != null)
        this.RequestClose(null, EventArgs.Empty);
    }
    #endregion

    #region IInvokeFormOnEnterKeyViewModel

    public bool CanInvoke
    {
      get
      {
        return true;
      }
    }

    public void Invoke()
    {
      this.Close();
    }
    #endregion

    #region Command Handlers
    private void OKCommandHandler()
    {
      this.Close();
    }
    #endregion

  }
}
