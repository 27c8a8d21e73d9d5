/*
 * Opens a component's web page when its image is left-clicked. It reads the
 * OverviewComponentViewModel from the image's DataContext and asks the server, through one instant
 * configuration request, for IP, HTTP port, HTTP API mode and credentials that depend on the unit
 * type. It then builds the address and starts it through the shell. For "G5" units it may first
 * probe the device or ask the server for a login session, so the address carries a session ID or a
 * username and password; units whose type starts with "G4" get a password. Services are fetched
 * from the ServiceLocator on each click.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

using Microsoft.Practices.ServiceLocation;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;
using FENROBEX.Translator;

namespace FENROBEX.Client.OverviewModule.Behaviors
{
	public class WebClickBehavior : Behavior<Image>
	{
		protected override void OnAttached()
		{
			base.OnAttached();

			// Removing before adding keeps a single subscription if OnAttached runs more than once
			// on the same image.
			AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
			AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
		}

		private async void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Marking the event handled stops the click from bubbling to parent elements.
			e.Handled = true;

			bool openG5Session = false;

			var copmVM = AssociatedObject.DataContext as OverviewComponentViewModel;
			var communicationService = ServiceLocator.Current.GetInstance<ICommunicationService>();
			var dataService = ServiceLocator.Current.GetInstance<IDataService>();
			var server = dataService.GetServer(copmVM.Server);
			var req = new GetInstantConfigurationRecord(copmVM.ComponentID);
			req.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.IP, FENROBEXType.COMPONENT));
			req.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.SERVICE_HTTP_PORT, FENROBEXType.COMPONENT));
			req.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.Service_Http_API, FENROBEXType.COMPONENT));

			Component cmp = null;

			// "G5" must match exactly, while any type beginning with "G4" takes the second branch;
			// cmp stays null if the server has no cached component with this ID.
			if (copmVM.UnitType == "G5")
			{
				if (server.TryGetComponent(copmVM.ComponentID, out cmp))
				{
					openG5Session = SupportOpenNewSessionMethod(cmp);
				}

				req.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.WebUsername, FENROBEXType.COMPONENT));
				req.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.WebPassword, FENROBEXType.COMPONENT));
			}
			else if (copmVM.UnitType.StartsWith("G4"))
			{
				req.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.G4_Web_Loco_Password, FENROBEXType.COMPONENT));
			}

			// The request gets a fresh Guid and runs under the root server's session.
			var request = new FENROBEXRequest(System.Guid.NewGuid(), server.RootServer.SessionID);
			request.AddRecord(req);

			var res = await communicationService.RequestAsync(request, copmVM.Server.RootURL);
			var resData = IfrastructuresUtils.ParseInstantConfigurationResponse(res);

			// If the status is not OK or no IP value comes back, the click does nothing more.
			if (resData.ResponseStatus == PQZStatus.OK)
			{
				var configurations = resData.Response;

				string ip;
				if (resData.Response.TryGetConfigurationValue(StandardConfigurationEnum.IP, out ip))
				{
					if (!string.IsNullOrEmpty(ip))
					{
						bool isEnableHttps = false;

						string isWEBInterfaceSelectedGet;
						if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.Service_Http_API, out isWEBInterfaceSelectedGet))
						{
							// HTTPS is used only when the API setting equals the name of
							// FetchTypeEnum.Https; a missing or other value gives HTTP.
							if (isWEBInterfaceSelectedGet == FetchTypeEnum.Https.ToString())
							{
								isEnableHttps = true;
							}
						}

						string url;
						if (isEnableHttps)
						{
							url = "https://" + ip;
						}
						else
						{
							url = "http://" + ip;
						}

						string port;
						configurations.TryGetConfigurationValue(StandardConfigurationEnum.SERVICE_HTTP_PORT, out port);

						if (!string.IsNullOrEmpty(port))
						{
							url += ":" + port;
						}

						if (copmVM.UnitType == "G5")
						{
							string sessionIdFromRegistry;
							// The probe runs only if session support is not yet known and the
							// component is missing or lacks a PQZXMLRegistryData2 value. After the
							// unreachable message, the flow still goes on and may open the page.
							if (!openG5Session && (cmp == null || !cmp.TryGetConfigurationValue(StandardConfigurationEnum.PQZXMLRegistryData2, out sessionIdFromRegistry)))
							{
								var res2 = await SupportNewOpenSessionMethod(isEnableHttps, url);

								if (res2 == PQZStatus.OK)
								{
									openG5Session = true;
								}
								else if(res2 == PQZStatus.DeviceCanNotBeReached)
								{
									IDialogController dialogController = ServiceLocator.Current.GetInstance<IDialogController>();
									string caption = TranslationManager.Instance.TranslateOrSetDefault("Overview_System_Web_Link_No_IP_Header", "Web link");
									string message = "Failed to connect to device";

									dialogController.ShowMessage(caption, message);
								}
							}

							string userName;
							string password;

							// Both WebUsername and WebPassword must be present in the response, or
							// no page opens for a G5 unit.
							if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.WebUsername, out userName) && configurations.TryGetConfigurationValue(StandardConfigurationEnum.WebPassword, out password))
							{
								Guid? sessionID = null;

								if (openG5Session)
								{
									request = BuildOpenSessionOnDeviceRequest(copmVM.ComponentID, server);
									var resSeesion = await communicationService.RequestAsync(request, copmVM.Server.RootURL);
									sessionID = GetSessionID(resSeesion);
								}

								// With a session ID the address carries the username and session
								// instead of the password; if either credential is empty, only the
								// bare address opens.
								if (sessionID.HasValue)
								{
									if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
									{
										url += "/sessionLogin.cgi?u=" + userName + "&s=" + sessionID.Value.ToString();
									}
								}
								else
								{
									if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
									{
										url += "/quickLogin.cgi?u=" + userName + "&p=" + password;
									}
								}

								Process.Start(url);
							}
						}
						else if (copmVM.UnitType.StartsWith("G4"))
						{
							string pass;
							if (!configurations.TryGetConfigurationValue(StandardConfigurationEnum.G4_Web_Loco_Password, out pass))
							{
								// The fixed default applies only when the setting is absent; an
								// empty value that was returned is kept as is.
								pass = "123";
							}

							url += "/login.asp?pass=" + pass;

							Process.Start(url);
						}
						else
						{
							Process.Start(url);
						}
					}
					else
					{
						IDialogController dialogController = ServiceLocator.Current.GetInstance<IDialogController>();
						string caption = TranslationManager.Instance.TranslateOrSetDefault("Overview_System_Web_Link_No_IP_Header", "Web link");
						string ipNotDefined = TranslationManager.Instance.TranslateOrSetDefault("Overview_System_Web_Link_No_IP_Message", "IP is not defined for component");

						dialogController.ShowMessage(caption, ipNotDefined);
					}
				}
			}
		}

		private async Task<PQZStatus> SupportNewOpenSessionMethod(bool isEnableHttps, string url)
		{
			var hostAndPort = url != null && url.Contains("://") ? url.Substring(url.IndexOf("://") + 3) : url;

			string request;
			if (!isEnableHttps)
			{
				request = $"http://{hostAndPort}/rpqz/identify";
			}
			else
			{
				request = $"https://{hostAndPort}/rpqz/identify";
			}

			// ServicePointManager settings are process-wide and affect every later request the
			// application makes.
			ServicePointManager.Expect100Continue = false;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			// Any exception from the download or the XML read is swallowed and reported as
			// DeviceCanNotBeReached.
			try
			{
				using (WebClient wc = new WebClient())
				{
					var res = await wc.DownloadStringTaskAsync(request);
					if (!string.IsNullOrEmpty(res))
					{
						Version version;
						if (Version.TryParse(PQZxmlReader.ReadDeviceIdentifyResponseXML(res).SWVersion, out version) && version >= new Version(1, 1, 0, 0))
						{
							return PQZStatus.OK;
						}
					}
					else
					{
						return PQZStatus.DeviceCanNotBeReached;
					}
				}
			}
			catch (System.Exception)
			{
			}

			return PQZStatus.DeviceCanNotBeReached;
		}

		private static bool SupportOpenNewSessionMethod(Component cmp)
		{
			bool supported = false;

			if (cmp.SupportOpenWebWithSession())
			{
				supported = true;
			}

			return supported;
		}

		/// <summary>
		/// Returns null when the status is not OK, or when the first record is an error or a failed
		/// or missing operation response. It also returns null when that record lacks
		/// SESSION_USR_LOGIN or its value is not a Guid. Only the first record is examined. An OK
		/// response with zero records yields Guid.Empty, which still counts as a value for the
		/// caller.
		/// </summary>
		private Guid? GetSessionID(FENROBEXResultStatusPair<FENROBEX.Data.RecordsContainer.FENROBEXResponse> resSeesion)
		{
			var sessionID = System.Guid.Empty;

			if (resSeesion.ResponseStatus != PQZStatus.OK)
			{
				return null;
			}

			if (resSeesion.Response.RecordsCount > 0)
			{
				var r1 = resSeesion.Response.GetRecord(0);

				if (r1 is ErrorRecord)
				{
					return null;
				}

				var operationRes = r1 as OperationResponseRecord;

				if (operationRes == null || operationRes.Status != PQZStatus.OK)
				{
					return null;
				}

				string value;
				if (!operationRes.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.SESSION_USR_LOGIN, out value))
				{
					return null;
				}

				if (!System.Guid.TryParse(value, out sessionID))
				{
					return null;
				}
			}

			return sessionID;
		}

		/// <summary>
		/// Builds a USR_LOGIN_SESSION operation for the component, with an empty parameter
		/// container, under the root server's session and a new request Guid.
		/// </summary>
		private FENROBEXRequest BuildOpenSessionOnDeviceRequest(System.Guid componentID, Server s)
		{
			var root = s.RootServer;

			var rq = new FENROBEXRequest(System.Guid.NewGuid(), root.SessionID);
			var req = new OperationRequestRecord(componentID, OperationType.USR_LOGIN_SESSION, new ConfigurationParameterAndValueContainer());

			rq.AddRecord(req);

			return rq;
		}
	}
}
