/*
 * Drives the main form's service, upgrade, import, popup and authorization actions. Tree-list
 * nodes supply names from column 1: a selected node gives the component, and its root node gives
 * the server. Upgrades and imports go through the FENROBEXRepository singleton or the server
 * record. The import runs on a worker thread under OperationWithProgress, and its finish handler
 * refreshes the tree. Alert collections are touched only under _AlertsLock.
 * StartListeningToSystemEvents and StopListeningToSystemEvents are meant to be called as a pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Win32;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform
{
	public partial class frmMain : RibbonForm
	{
		/// <summary>
		/// Both buttons are disabled while the stop call runs, so it cannot be clicked twice. If
		/// the stop fails, only Stop is re-enabled; if it succeeds, only Start is. If the call
		/// throws, the catch leaves both buttons disabled.
		/// </summary>
		private void StopPQSCADAService()
		{
			try
			{
				barButtonItemFENROBEXStop.Enabled = false;
				barButtonItemFENROBEXStart.Enabled = false;
				if (!WindowsServiceUtils.StopPQSCADAService(true))
				{
					barButtonItemFENROBEXStop.Enabled = true;
					barButtonItemFENROBEXStart.Enabled = false;
				}
				else
				{
					barButtonItemFENROBEXStop.Enabled = false;
					barButtonItemFENROBEXStart.Enabled = true;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Items that are not TreeListNode are dropped by OfType. For each node, the component name
		/// comes from the node's column 1 and the server name from its root node's column 1. The
		/// tree is refreshed once, after every node has been handled.
		/// </summary>
		private void Upgrade(List<object> selectedComponents)
		{
			if (selectedComponents == null || selectedComponents.Count == 0)
			{
				return;
			}
			foreach (TreeListNode treeListNodes in selectedComponents.OfType<TreeListNode>())
			{
				string value = (string)treeListNodes.GetValue(1);
				string str = (string)treeListNodes.RootNode.GetValue(1);
				SolsaVelRecord solsaVelRecord = null;
				// The success flag is ignored. A lookup that finds nothing is filtered out below,
				// because a null record fails both the type test and the null check.
				FENROBEXRepository.Instance.TryGetComponent(str, value, out solsaVelRecord);
				// A server record is upgraded only when the repository reports that the server
				// needs it. Any other record relies on its own IsUpgradeRequired flag.
				if (solsaVelRecord is SolsaVelServerRecord)
				{
					if (!FENROBEXRepository.Instance.DoesServerNeedUpgrade(str))
					{
						continue;
					}
					FENROBEXRepository.Instance.UpgradeDatabase(str, solsaVelRecord.PhysicalName);
				}
				else if (solsaVelRecord != null && solsaVelRecord.IsUpgradeRequired)
				{
					FENROBEXRepository.Instance.UpgradeDatabase(str, solsaVelRecord.PhysicalName);
				}
			}
			this.HardRefreshTreeList();
		}

		/// <summary>
		/// The first selected item is taken as a TreeListNode holding the server name in column 1.
		/// Unlike Upgrade, this method does not refresh the tree afterwards.
		/// </summary>
		private void UpgradeAll(List<object> selectedComponents)
		{
			if (selectedComponents == null || selectedComponents.Count == 0)
			{
				return;
			}
			string value = (string)(selectedComponents[0] as TreeListNode).GetValue(1);
			SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(value);
			if (server == null)
			{
				return;
			}
			List<SolsaVelRecord> solsaVelRecords = new List<SolsaVelRecord>();
			foreach (string localComponent in server.LocalComponents)
			{
				SolsaVelRecord solsaVelRecord = null;
				// Components that cannot be resolved, or that need no upgrade, are left out before
				// any upgrade starts.
				if (!FENROBEXRepository.Instance.TryGetComponent(server.PhysicalName, localComponent, out solsaVelRecord) || !solsaVelRecord.IsUpgradeRequired)
				{
					continue;
				}
				solsaVelRecords.Add(solsaVelRecord);
			}
			// The upgrade runs in two passes, with node records held back until every other record
			// is done. Example: with A (node), B (other) and C (node) selected, B is upgraded
			// first, then A, then C.
			List<SolsaVelNodeRecord> solsaVelNodeRecords = new List<SolsaVelNodeRecord>();
			foreach (SolsaVelRecord solsaVelRecord in solsaVelRecords)
			{
				if (!(solsaVelRecord is SolsaVelNodeRecord))
				{
					FENROBEXRepository.Instance.UpgradeDatabase(server.PhysicalName, solsaVelRecord.PhysicalName);
				}
				else
				{
					solsaVelNodeRecords.Add((SolsaVelNodeRecord)solsaVelRecord);
				}
			}
			foreach (SolsaVelNodeRecord solsaVelNodeRecord in solsaVelNodeRecords)
			{
				FENROBEXRepository.Instance.UpgradeDatabase(server.PhysicalName, solsaVelNodeRecord.PhysicalName);
			}
		}

		/// <summary>
		/// The server is resolved the same way as in UpgradeAll, but choosing and ordering the
		/// components is left entirely to the repository.
		/// </summary>
		private void UpgradeAllComponents(List<object> selectedComponents)
		{
			if (selectedComponents == null || selectedComponents.Count == 0)
			{
				return;
			}
			string value = (string)(selectedComponents[0] as TreeListNode).GetValue(1);
			SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(value);
			if (server == null)
			{
				return;
			}
			FENROBEXRepository.Instance.UpgradeAllComponents(server.PhysicalName);
		}

		private void ImportComponents(SolsaVelServerRecord server)
		{
			if (server == null)
			{
				return;
			}
			// The translated text uses '$' as a line separator, and each piece becomes its own
			// line in the dialog.
			string[] strArrays = LanguagePack.Instance.Translate("ImportComponents_ConfirmationMsg").Split(new char[] { '$' });
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < strArrays.Length; i++)
			{
				stringBuilder.AppendLine(strArrays[i]);
			}
			// Cancel is the default button, so pressing Enter aborts the import.
			if (MessageBox.Show(this, stringBuilder.ToString(), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
			{
				return;
			}
			// The server record is passed to DoOperation and reaches the worker as
			// ProgressData.ObjectData.
			OperationWithProgress operationWithProgress = new OperationWithProgress("ImportComponentThread", LanguagePack.Instance.Translate("ImportComponents_InitialMsg"), new OperationWithProgress.DoOperationDelegate(this.importComponents__thread));
			// The finish handler refreshes the tree whatever the outcome, including after cancel
			// or error.
			operationWithProgress.eOperationFinished += new OperationWithProgress.NotifyOperationFinishedHandler(this.operation_eOperationFinished);
			operationWithProgress.DoOperation(server);
		}

		private void operation_eOperationFinished(object result, bool isCancelled, Exception error)
		{
			this.HardRefreshTreeList();
		}

		/// <summary>
		/// This method runs on the OperationWithProgress worker thread and reports only through the
		/// ProgressData fields.
		/// </summary>
		private void importComponents__thread(object obj)
		{
			OperationWithProgress.ProgressData progressDatum = obj as OperationWithProgress.ProgressData;
			SolsaVelServerRecord objectData = progressDatum.ObjectData as SolsaVelServerRecord;
			progressDatum.IsCancelled = false;
			Globals.Log.Report(LogType.Normal, "Import of old components has been initiated...", "system");
			try
			{
				// The reply is cast straight to bool, so it must be a boxed bool. The only
				// exception caught here is ThreadAbortException, which is how a cancel arrives.
				object importResult = objectData.RequestOperation(FENROBEX.Server.Common.Server.OperationRequestType.ImportFromOlderVersion, null, 60);
				if ((bool)importResult)
				{
					progressDatum.Result = true;
					// Progress is set to 100 on both success and failure, so the progress display
					// completes either way.
					progressDatum.Progress = 100;
					progressDatum.Message = LanguagePack.Instance.Translate("ImportComponents_SuccessfulImportMsg");
					Globals.Log.Report(LogType.Normal, "Import of old components finished successfully.", "system");
				}
				else
				{
					progressDatum.Result = false;
					progressDatum.Progress = 100;
					progressDatum.Message = LanguagePack.Instance.Translate("ImportComponents_FailedImportMsg");
					Globals.Log.Report(LogType.FatalError, "Import of old components failed.", "system");
				}
			}
			catch (ThreadAbortException)
			{
				progressDatum.Result = false;
				progressDatum.IsCancelled = true;
				Globals.Log.Report(LogType.Normal, "Import of old components has been canceled.", "system");
			}
		}

		private void StartListeningToSystemEvents()
		{
			// SystemEvents is static, so this subscription keeps the form reachable until it is
			// removed.
			SystemEvents.TimeChanged += new EventHandler(this.SystemEvents_TimeChanged);
		}

		private void StopListeningToSystemEvents()
		{
			// Removing a new delegate works because delegates compare equal by target and method.
			SystemEvents.TimeChanged -= new EventHandler(this.SystemEvents_TimeChanged);
		}

		private void SystemEvents_TimeChanged(object sender, EventArgs e)
		{
			// Clearing the cached time-zone data makes later local-time conversions read the
			// current system settings again.
			TimeZoneInfo.ClearCachedData();
		}

		/// <summary>
		/// Alerts can be changed on other threads, so every read and write of the collections
		/// happens under _AlertsLock.
		/// </summary>
		private void ClearPopups()
		{
			bool flag = false;
			object obj;
			Monitor.Enter(obj = this._AlertsLock, ref flag);
			try
			{
				// The popups count as empty only when the pending, snoozed and displayed
				// collections are all empty. The return inside the try still passes through the
				// finally, so the lock is released.
				if (this._Alerts.Count == 0 && this._SnoozedAlerts.Count == 0 && this._DisplayedAlerts.Count == 0)
				{
					MessageBox.Show(this, LanguagePack.Instance.Translate("MainForm_Popups_NoPopupsMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			// The lock is not held while the user answers this question.
			if (MessageBox.Show(this, LanguagePack.Instance.Translate("MainForm_Popups_ClearPopupsVerifyMsg"), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				bool lockTaken = false;
				object alertsLock;
				Monitor.Enter(alertsLock = this._AlertsLock, ref lockTaken);
				try
				{
					// Only pending alerts are cleared; snoozed and displayed alerts are left as
					// they are.
					this._Alerts.Clear();
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(alertsLock);
					}
				}
				MessageBox.Show(this, LanguagePack.Instance.Translate("MainForm_Popups_ClearPopupsMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch
			{
				MessageBox.Show(this, LanguagePack.Instance.Translate("MainForm_Popups_FailureToClearPopupsMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Returns true at once when security is off. Otherwise the server must list at least one
		/// operation and must include this one. The AuthorizeAction result is then checked, and
		/// each failing case shows a message and returns false.
		/// </summary>
		private bool AuthenticateUserAndAuthrizeAction(SolsaVelServerRecord server, string componentPhysicalName, FENROBEX.Server.Common.Server.ServerOperation operation)
		{
			if (!server.IsSecurityEnabled)
			{
				return true;
			}
			List<FENROBEX.Server.Common.Server.ServerOperation> operations = server.Operations;
			if (operations.Count == 0)
			{
				StringBuilder stringBuilder = new StringBuilder();
				string[] strArrays = LanguagePack.Instance.Translate("Server_OperationsMissingMsg").Split(new char[] { '$' });
				for (int i = 0; i < strArrays.Length; i++)
				{
					stringBuilder.AppendLine(strArrays[i]);
				}
				MessageBox.Show(this, stringBuilder.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			if (!operations.Contains(operation))
			{
				MessageBox.Show(this, LanguagePack.Instance.Translate("Server_OperationNotSupportedMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			// Any code not matched below falls through to the final return true.
			switch (server.AuthorizeAction(server.PhysicalName, componentPhysicalName, operation))
			{
				case FENROBEX.Server.Common.Security.AuthenticationCode.LoginError:
				{
					MessageBox.Show(this, LanguagePack.Instance.Translate("Server_LoginErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
				case FENROBEX.Server.Common.Security.AuthenticationCode.InsufficientAccessRights:
				{
					MessageBox.Show(this, LanguagePack.Instance.Translate("Server_InsufficientAccessRightsMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
				case FENROBEX.Server.Common.Security.AuthenticationCode.NetworkError:
				{
					MessageBox.Show(this, LanguagePack.Instance.Translate("Server_NetworkErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
				case FENROBEX.Server.Common.Security.AuthenticationCode.Success:
				{
					// A non-admin who passes also needs the primary security server to report a
					// status. If no status comes back, or it is one of the eleven states listed
					// below, the action is refused. Example: a status of Stopped shows the down
					// message and returns false, while any unlisted status lets the action
					// proceed.
					if (!server.IsAdminLoggedIn)
					{
						SolsaVelStatus? primarySercurityServerStatus = server.GetPrimarySercurityServerStatus();
						if (!primarySercurityServerStatus.HasValue)
						{
							MessageBox.Show(this, LanguagePack.Instance.Translate("Server_PrimarySecurityServerDownMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							return false;
						}
						switch (primarySercurityServerStatus.Value)
						{
							case SolsaVelStatus.Broken:
							case SolsaVelStatus.ConfigInProgress:
							case SolsaVelStatus.Deconfigured:
							case SolsaVelStatus.InterMessaging:
							case SolsaVelStatus.MaintenanceInProgress:
							case SolsaVelStatus.NotResponding:
							case SolsaVelStatus.Stopped:
							case SolsaVelStatus.StopInProgress:
							case SolsaVelStatus.Unknown:
							case SolsaVelStatus.UpgradeRequired:
							case SolsaVelStatus.UpgradeInProgress:
							{
								MessageBox.Show(this, LanguagePack.Instance.Translate("Server_PrimarySecurityServerDownMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								return false;
							}
						}
					}
					break;
				}
			}
			return true;
		}

		private void SetFENROBEXServiceButtons()
		{
			// Invoke is synchronous, so a caller on another thread waits until the buttons have
			// been updated on the UI thread.
			if (base.InvokeRequired)
			{
				base.Invoke(new frmMain.SetFENROBEXServiceButtons__delegate(this.SetFENROBEXServiceButtons__thread));
				return;
			}
			this.SetFENROBEXServiceButtons__thread();
		}

		private void SetFENROBEXServiceButtons__thread()
		{
			try
			{
				// When the service is not installed, both buttons are disabled.
				if (!WindowsServiceUtils.IsPQSCADAServiceInstalled())
				{
					barButtonItemFENROBEXStop.Enabled = false;
					barButtonItemFENROBEXStart.Enabled = false;
				}
				else
				{
					// Any status other than Stopped, pending states included, enables only Stop.
					// If a call throws, the catch leaves the buttons as they were.
					if (WindowsServiceUtils.GetPQSCADAServiceStatus() != ServiceControllerStatus.Stopped)
					{
						barButtonItemFENROBEXStop.Enabled = true;
						barButtonItemFENROBEXStart.Enabled = false;
					}
					else
					{
						barButtonItemFENROBEXStop.Enabled = false;
						barButtonItemFENROBEXStart.Enabled = true;
					}
				}
			}
			catch
			{
			}
		}
	}
}
