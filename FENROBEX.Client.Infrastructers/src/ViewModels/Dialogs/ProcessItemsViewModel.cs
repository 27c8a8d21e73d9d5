/*
 * Runs a confirm-then-process dialog over a list of items, each shown with a per-item status
 * starting at Pending. The constructor builds the item rows and a code-to-row map, and adds a
 * delete-database lookup to the request data. Confirming hands the data to the request delegate on
 * a pool thread, with callbacks for progress and completion. UpdateItem and OnEndRequestCallback
 * marshal results back through the dispatcher captured at construction. The State setter keeps
 * button captions and visibility in step with each phase, and VisualState decides whether Cancel
 * closes or cancels.
 */
using System; 
using System.Collections.Generic; 
using System.Collections.ObjectModel; 
using System.Windows.Threading; 
using System.Threading; 
using System.Windows.Input; 
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Commands; 
using FENROBEX.CommonUI.Enums; 
using FENROBEX.CommonUI.Utils; 
using FENROBEX.CommonUI.ViewModels; 
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Common; 
using FENROBEX.Translator; 

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
	public class ProcessItemsViewModel : NotificationObject, ICloseViewModel
	{
		/// <summary>
		/// Approval waits for the user, SendingRequest covers the running delegate, and Finished
		/// follows a success, a failure or an exception.
		/// </summary>
		private enum DialogState {
			Approval,
			SendingRequest,
			Finished,
			Cancel
		}

		protected FENROBEX.CommonUI.Enums.WizardVisualState _wizardVisualState;
		protected string _notificationMessage;
		protected string _additionalMessage;
		private  DialogState _state;
		private SendRequestDelegate _requestDelegate;
		/// <summary>
		/// Keyed by each item's Item2 code, so progress callbacks that name an item by code can
		/// find its row in Items.
		/// </summary>
		private Dictionary<string, ProcessedItemViewModel> _itemMap;
		/// <summary>
		/// Request data as given, plus an appended IsDBShouldBeDeleted delegate that the request
		/// code can use to look up per-item choices.
		/// </summary>
		private object _data;
		private string _description;
		/// <summary>
		/// Taken from the constructing thread, so this view model must be created on the thread
		/// that owns the view for the marshalled updates to reach it.
		/// </summary>
		private Dispatcher _dispatcher;
		/// <summary>
		/// Its token goes to the request delegate and is signalled only by Cancel while a request
		/// is running.
		/// </summary>
		private CancellationTokenSource _cancelToken;
		private bool _supportCancel;

		public ProcessItemsViewModel(string dialogTitle,
			string yestNoApproval,
			string commonDescription,
			string itemCaption,
			IEnumerable<Tuple<string, string>> itemsToProcess,
			SendRequestDelegate sendRequest,
			object data,
			bool supportCancel = false,
			bool showDBOption = false)
		{
			this.Title = dialogTitle;
			this.CommonDescription = yestNoApproval;
			this._description = commonDescription;
			this.ItemCaption = itemCaption;


			this.CancelCommand = new RelayCommand(() => Cancel(), () => true);
			this.OKCommand = new RelayCommand(() => OnOkCommand());

			this.Items = new ObservableCollection<ProcessedItemViewModel>();


			this._itemMap = new Dictionary<string, ProcessedItemViewModel>();

			this._requestDelegate = sendRequest;
			this._data = data;

			this._dispatcher = Dispatcher.CurrentDispatcher;

			this._cancelToken = new CancellationTokenSource();
			this._supportCancel = supportCancel;

			// An object[] is copied with the delegate appended, so {a, b} becomes {a, b, func}.
			// Any other value, including null, becomes a List<object> of {data, func} rather than
			// an array.
			object[] dataArray = data as object[];
			if(dataArray != null)
			{
				List<object> dataList = new List<object>(dataArray);
				dataList.Add(new Func<string, bool>(IsDBShouldBeDeleted));
				this._data = dataList.ToArray();
			}
			else
			{
				this._data = new List<object> { data, new Func<string, bool>(IsDBShouldBeDeleted) };
			}
			// Rows keep the input order. For a duplicate code the later row replaces the earlier
			// one in the map, so only the later row receives status updates, while both rows stay
			// in Items.
			foreach(var item in itemsToProcess)
			{
				ProcessedItemViewModel vmItem = new ProcessedItemViewModel(item.Item1,item.Item2, PQZStatus.Pending);

				this._itemMap[item.Item2] = vmItem;
				this.Items.Add(vmItem);
			}
			// ShowOKButton is set after State because the Approval branch only changes captions.
			this.State = DialogState.Approval;
			this.ShowOKButton = true;
			this.ShowDBColumn = showDBOption;
		}

		public string Title { get; set; }

		public string CommonDescription { get; set; }

		public string OKButtonCaption { get; set; }

		public string CancelButtonCaption { get; set; }

		public ICommand CancelCommand { get; private set; }

		public ICommand OKCommand { get; private set; }

		public ObservableCollection<ProcessedItemViewModel> Items { get; set; }

		public bool ShowOKButton { get; set; }

		public string ItemCaption { get; set; }

		public bool ShowDBColumn { get; set; }

		/// <summary>
		/// Each assignment recomputes the captions for the new phase and raises change
		/// notifications for the three button properties together.
		/// </summary>
		private DialogState State
		{
			get { return this._state; }
			set
			{
				this._state = value;
				switch(this._state)
				{
				case DialogState.Approval:
					OKButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_YesButtonCaption", "Yes");
					CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_NoButtonCaption", "No");
					break;
				case DialogState.SendingRequest:
					ShowOKButton = false;
					CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
					break;
				case DialogState.Finished:
				case DialogState.Cancel:
					CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
					ShowOKButton = false;
					break;
				}
				this.RaisePropertyChanged("OKButtonCaption", "CancelButtonCaption", "ShowOKButton");
			}
		}


		public WizardVisualState VisualState
		{
			get { return this._wizardVisualState; }
			set
			{
				this._wizardVisualState = value;
				RaisePropertyChanged("VisualState");
			}
		}

		public string NotificationMessage
		{
			get { return this._notificationMessage; }
			set
			{
				this._notificationMessage = value;
				this.RaisePropertyChanged("NotificationMessage");
			}
		}

		public event EventHandler RequestClose;

		/// <summary>
		/// Returns false for a code with no row, so the request code gets a plain answer for
		/// unknown items.
		/// </summary>
		private bool IsDBShouldBeDeleted(string itemCode)
		{
			ProcessedItemViewModel item = null;
			return this._itemMap.TryGetValue(itemCode, out item) && item.DeleteDataBase;
		}

		private bool CanInvokeCancelCommand()
		{
			return this.VisualState != WizardVisualState.InProgress || _supportCancel;
		}

		/// <summary>
		/// Closing is blocked only while the visual state is InProgress, which SendRequest sets at
		/// its start.
		/// </summary>
		public bool CanClose
		{
			get { return this.VisualState != WizardVisualState.InProgress; }
		}


		/// <summary>
		/// Closes when allowed. During a running request with cancellation enabled, it only signals
		/// the token, and the dialog stays open until a completion callback moves it to Finished.
		/// </summary>
		public void Cancel()
		{
			if(CanClose)
			{
				this.OnDialogClose();
			}
			else if(_supportCancel)
			{
				if(_state == DialogState.SendingRequest)
				{
					_cancelToken.Cancel(false);
				}
			}
		}

		private void OnDialogClose()
		{
			if(this.RequestClose != null)
				this.RequestClose(this, EventArgs.Empty);
		}

		/// <summary>
		/// The same button first confirms (Approval) and later closes (Finished). Presses during
		/// SendingRequest are ignored, although the button is hidden then anyway.
		/// </summary>
		private void OnOkCommand()
		{
			switch(State)
			{
			case DialogState.Approval:
				this.State = DialogState.SendingRequest;
				this.SendRequest();
				break;
			case DialogState.Finished:
				OnDialogClose();
				break;
			case DialogState.SendingRequest:
				break;
			}
		}

		private void SendRequest()
		{
			// The delegate runs on a pool thread so the UI stays responsive. Any exception it
			// throws is logged, and the dialog then moves to the failed, finished state.
			System.Threading.ThreadPool.QueueUserWorkItem((o) =>
			{
				try
				{
					State = DialogState.SendingRequest;
					this.VisualState = WizardVisualState.InProgress;
					this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

					this.CommonDescription = _description;
					// The delegate reports per-item progress through UpdateItem and the final
					// outcome through OnEndRequestCallback, both of which return to the
					// dispatcher.
					this._requestDelegate(this._data, UpdateItem, OnEndRequestCallback, _cancelToken.Token);
					RaisePropertyChanged("CommonDescription");
				}
				catch(Exception ex)
				{
					UILoggerUtils.LogException(ex, false);
					this._dispatcher.BeginInvoke(new Action(() =>
					{
						this.VisualState = WizardVisualState.Failed;
						this.NotificationMessage = ex.Message;
						this.State = DialogState.Finished;
					}));
				}
			}, this._data);
		}

		/// <summary>
		/// Invoke blocks the reporting thread until the row is updated. Unknown codes are ignored,
		/// and any exception from the marshalling is swallowed.
		/// </summary>
		private void UpdateItem(string itemCode, PQZStatus status)
		{
			try
			{
				_dispatcher.Invoke(new Action(() =>
				{
					ProcessedItemViewModel item = null;
					if(_itemMap.TryGetValue(itemCode, out item))
					{
						item.Status = status;
					}
				}));
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Invoke runs synchronously, so the caller waits until the UI has shown the result.
		/// Per-item statuses are applied only on success. For example, (OK, [("A", OK)]) sets row A
		/// to OK after the dialog switches to Finished.
		/// </summary>
		public void OnEndRequestCallback(PQZStatus commonStatus, IEnumerable<Tuple<string, PQZStatus>> statuses)
		{
			try
			{
				if(commonStatus == PQZStatus.OK)
				{
					this._dispatcher.Invoke((Action<IEnumerable<Tuple<string, PQZStatus>>>)((sts) =>
					{
						try
						{
							this.VisualState = WizardVisualState.Success;
							this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
							this.State = DialogState.Finished;

							// A null list skips the per-item updates. The overall success state
							// and message are still applied.
							if (statuses != null)
							{
								foreach (var item in sts)
								{
									UpdateItem(item.Item1, item.Item2);
								}
							}
						}
						catch (Exception ex)
						{
							FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
						}

					}), new object[] { statuses });
				}
				else
				{
					// Any status other than OK is treated as a failure, its text comes from the
					// status translation, and the statuses list is not used.
					this._dispatcher.Invoke((Action<IEnumerable<Tuple<string, PQZStatus>>>)((s) =>
					{
						try
						{
							this.VisualState = WizardVisualState.Failed;
							this.NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(commonStatus);
							this.State = DialogState.Finished;
						}
						catch(Exception ex)
						{
							FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
						}
					}), new object[] { statuses });
				}
			}
			catch(Exception ex)
			{
				FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
			}
		}
	}
}
