/*
 * Controls Windows services from the WinForms client, mainly the service registered as
 * "FENROBEX.Server". Each public start or stop call first looks the service up through
 * Globals.GetService. It answers the pending states with an information box. Otherwise it starts a
 * background thread with a WinService object that holds the target status and the controller, and
 * shows a modal frmProgressStatus dialog built from that same object. The thread methods wait for
 * the service and record the outcome in IsFinished. Restart is a stop without confirmation
 * followed by a start.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Threading;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.Utils
{
  /// <summary>
  /// This module provide the capability to control windows services
  /// </summary>
  public static class WindowsServiceUtils
  {
    /// <summary>
    /// Start PQSCADA service
    /// </summary>
    public static void StartPQSCADAService()
    {
      // A null controller ends the call silently; IsPQSCADAServiceInstalled treats the same null
      // as "not installed".
      ServiceController fenrobex = Globals.GetService("FENROBEX.Server");
      if (fenrobex == null)
        return;

      try
      {
        // Status is queried live on each read. The three pending states only produce a notice, so
        // no second operation is started while one is in progress.
        if (fenrobex.Status == ServiceControllerStatus.StopPending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_FENROBEXService_PendingStopServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else if (fenrobex.Status == ServiceControllerStatus.PausePending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_FENROBEXService_PendingPauseServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else if (fenrobex.Status == ServiceControllerStatus.StartPending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_FENROBEXService_PendingStartServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else
        {
          // Reached for Stopped, Running, Paused and ContinuePending. The worker calls Start only
          // when the status is Stopped; in the other states it just waits up to 90 seconds for
          // Running.
          Thread ServiceThread = new Thread(FENROBEXService__thread);
          ServiceThread.Name = "FENROBEX Service Thread";

          WinService Service = new WinService();
          Service.Operation = ServiceControllerStatus.Running;
          Service.Service = fenrobex;

          ServiceThread.Start(Service);

          // ShowDialog blocks the UI thread until the dialog closes. The dialog receives the same
          // WinService instance whose IsFinished the worker sets.
          frmProgressStatus frm = new frmProgressStatus(Service, string.Empty, LanguagePack.Instance.Translate("General_FENROBEXService_StartingServiceMsg"), frmProgressStatus.StatusIcon.NoIcon);          
            frm.ShowDialog();

          // Logged once the dialog returns, whatever value the worker left in IsFinished.
          FENROBEX.Client.Winform.Globals.Log.Report(LogType.Information, "Restarted the FENROBEX service.", "system");
        }
      }
      catch (InvalidOperationException ex)
      {        
        // ServiceController reports a failure to query or control the service as
        // InvalidOperationException; the user gets a warning and the exception is logged with it.
        string msg = LanguagePack.Instance.Translate("General_FENROBEXService_ServiceErrorMsg2");
        MessageBox.Show(null, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        FENROBEX.Client.Winform.Globals.Log.Report(LogType.Error, "The FENROBEX service cannot be started, either because it is disabled or because it has no enabled devices associated with it.", ex, "system");    
      }
      catch
      {
        // Any other exception is logged without its details and without telling the user.
        FENROBEX.Client.Winform.Globals.Log.Report(LogType.Error, "An error occurred while trying to start the PQSCADA service.", "system");    
      }
    }

    /// <summary>
    /// Stop PQSCADA service
    /// </summary>
    public static bool StopPQSCADAService(bool ShowConfirmationMsg)
    {
      // True when the service is already stopped or stopping, or once a stop has gone through the
      // progress dialog. False when the service is not found, the user declines, the status is
      // Paused or ContinuePending, or an exception is caught.
      bool result = false;

      ServiceController fenrobex = Globals.GetService("FENROBEX.Server");
      if (fenrobex == null)
        return result;

      // A service that is already stopping counts as success, with no dialog shown.
      if (fenrobex.Status == ServiceControllerStatus.Stopped || fenrobex.Status == ServiceControllerStatus.StopPending)
        return true;

      try
      {
        if (fenrobex.Status == ServiceControllerStatus.StopPending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_FENROBEXService_PendingStopServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else if (fenrobex.Status == ServiceControllerStatus.PausePending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_FENROBEXService_PendingPauseServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else if (fenrobex.Status == ServiceControllerStatus.StartPending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_FENROBEXService_PendingStartServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else if (fenrobex.Status == ServiceControllerStatus.Running)
        {
          // The default button is No (Button2), so pressing Enter cancels the stop.
          if (ShowConfirmationMsg)
          {
            DialogResult iRes = MessageBox.Show(LanguagePack.Instance.Translate("General_FENROBEXService_StopServiceMsg"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (iRes == DialogResult.No)
              return false;
          }

          // The status is Running here, so the worker issues Stop and then waits up to 90 seconds
          // for Stopped.
          Thread ServiceThread = new Thread(FENROBEXService__thread);
          ServiceThread.Name = "FENROBEX Service Thread";

          WinService Service = new WinService();
          Service.Operation = ServiceControllerStatus.Stopped;
          Service.Service = fenrobex;

          ServiceThread.Start(Service);

          frmProgressStatus frm = new frmProgressStatus(Service, string.Empty, LanguagePack.Instance.Translate("General_FENROBEXService_StoppingServiceMsg"), frmProgressStatus.StatusIcon.NoIcon);          
          frm.ShowDialog();

          // Set as soon as the dialog closes; the worker's IsFinished flag is not read here.
          result = true;
          FENROBEX.Client.Winform.Globals.Log.Report(LogType.Information, "Stopped the FENROBEX service.", "system");
        }   
      }
      catch (InvalidOperationException ex)
      {
        MessageBox.Show(null, LanguagePack.Instance.Translate("General_FENROBEXService_ServiceErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        result = false;
        FENROBEX.Client.Winform.Globals.Log.Report(LogType.Error, "Cannot stop the FENROBEX service probably due to insufficient user access rights on the machine.", ex, "system");    
      }
      catch
      {
        FENROBEX.Client.Winform.Globals.Log.Report(LogType.Error, "An error occurred while trying to stop the PQSCADA service.", "system");    
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Restart PQSCADA service
    /// </summary>
    public static void RestartPQSCADAService()
    {
      try
      {
        // The stop result is ignored. If the stop timed out and the service is still StopPending,
        // StartPQSCADAService only shows the pending notice. If it reached Stopped, the service is
        // started again.
        StopPQSCADAService(false);
        StartPQSCADAService();
      }
      catch
      {}
    }

    /// <summary>
    /// Tells whether the FENROBEX service is installed
    /// </summary>
    public static bool IsPQSCADAServiceInstalled()
    {
      // The service counts as installed whenever GetService returns a controller for
      // "FENROBEX.Server".
      ServiceController fenrobex = Globals.GetService("FENROBEX.Server");
      if (fenrobex == null)
        return false;

      return true;
    }

    /// <summary>
    /// Stop any windows service
    /// </summary>
    public static void StopWinService(string ServiceName)
    {
      ServiceController service = Globals.GetService(ServiceName);
      if (service == null)
        return;

      if (service.Status == ServiceControllerStatus.Stopped || service.Status == ServiceControllerStatus.StopPending)
        return;

      try
      {
        if (service.Status == ServiceControllerStatus.StopPending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_WinService_PendingStopServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else if (service.Status == ServiceControllerStatus.PausePending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_WinService_PendingPauseServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else if (service.Status == ServiceControllerStatus.StartPending)
        {
          MessageBox.Show(LanguagePack.Instance.Translate("General_WinService_PendingStartServiceMsg") + "...", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        else
        {
          // Unlike the FENROBEX path, Stop is issued here on the UI thread; the worker only waits for
          // the Stopped status.
          service.Stop();

          // This worker waits only 15 seconds for Stopped, and does so while holding the service's
          // ServiceLock.
          Thread ServiceThread = new Thread(WinService__thread);
          ServiceThread.Name = ServiceName + " Service Thread";

          WinService Service = new WinService();
          Service.Operation = ServiceControllerStatus.Stopped;
          Service.Service = service;

          ServiceThread.Start(Service);

          frmProgressStatus frm = new frmProgressStatus(Service, "", LanguagePack.Instance.Translate("General_WinService_StoppingServiceMsg"), frmProgressStatus.StatusIcon.NoIcon);          
          frm.ShowDialog();
        }
      }
      catch
      {
        FENROBEX.Client.Winform.Globals.Log.Report(LogType.Error, "An error occurred while trying to start the Windows service " + ServiceName, "system");    
      }
    }

    /// <summary>
    /// Get the FENROBEX service status
    /// </summary>
    public static ServiceControllerStatus GetPQSCADAServiceStatus()
    {
      ServiceController service = Globals.GetService("FENROBEX.Server");
      // Returns the status read from the controller at the moment of the call.
      return service.Status;
    }

    /// <summary>
    /// Runs on the worker thread. The parameter is an object to fit Thread's parameterized start,
    /// and anything that is not a WinService is ignored.
    /// </summary>
    private static void FENROBEXService__thread(object Service)
    {
      WinService service = Service as WinService;
      if (service == null)
        return;

      try
      {
        // Only these two combinations issue a command. Any other pairing, such as Running with
        // target Running, sends nothing and just waits for the target status.
        if (service.Service.Status == ServiceControllerStatus.Running && service.Operation == ServiceControllerStatus.Stopped)
        {
          service.Service.Stop();
        }
        else if (service.Service.Status == ServiceControllerStatus.Stopped && service.Operation == ServiceControllerStatus.Running)
        {
          service.Service.Start();
        }

        // 1.5 minutes is 90 seconds. WaitForStatus throws System.ServiceProcess.TimeoutException
        // if the target status is not reached in that time.
        service.Service.WaitForStatus(service.Operation, TimeSpan.FromMinutes(1.5));
      }
      catch (System.ServiceProcess.TimeoutException)
      {
        // A service that ends up Stopped after a timeout is counted as finished, even when
        // Operation was Running.
        if (service.Service.Status == ServiceControllerStatus.Stopped)
        {
          service.IsFinished = true;
          return;
        }

        // Shown from the worker thread with no owner window.
        MessageBox.Show(null, LanguagePack.Instance.Translate("General_FENROBEXService_ServiceErrorMsg3"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        service.IsFinished = false;
        FENROBEX.Client.Winform.Globals.Log.Report(LogType.Warning, "The operation on the FENROBEX service has failed and has reached timeout. Please try again.", "system");
        return;
      }
      catch (InvalidOperationException ex)
      {
        MessageBox.Show(null, LanguagePack.Instance.Translate("General_FENROBEXService_ServiceErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        service.IsFinished = false;
        FENROBEX.Client.Winform.Globals.Log.Report(LogType.Error, "Cannot stop the FENROBEX service probably due to insufficient user access rights on the machine.", ex, "system");
        return;
      }
      catch
      {
        // Any other failure marks the operation as unfinished without a message or a log entry.
        service.IsFinished = false;
        return;
      }

      // Reached only after WaitForStatus returned, meaning the target status was observed.
      service.IsFinished = true;
    }

    private static void WinService__thread(object Service)
    {
      WinService service = Service as WinService;
      if (Service == null)
        return;

      // The lock is held for the whole wait. The finally sets IsFinished to true even after a
      // timeout, so the flag alone does not show whether the service reached Stopped.
      lock (service.ServiceLock)
      {
        try
        {
          // Waits at most 15 seconds, compared with 90 seconds in the FENROBEX worker.
          service.Service.WaitForStatus(service.Operation, new TimeSpan(0, 0, 15));
        }
        catch (System.ServiceProcess.TimeoutException)
        {
          FENROBEX.Client.Winform.Globals.Log.Report(LogType.Error, "A timeout was reached while trying to retrieve the Windows service status.", "system");
        }
        finally
        {
          service.IsFinished = true;
        }
      }
    }
  }
}
