/*
 * Configuration group that fills lists of remote servers and their components and preselects the
 * pair stored on a component. LoadConfigurationImpl gets the data source's server and its first
 * component, then reads a '$'-separated server/component GUID pair from that component's setting.
 * On the dispatcher, it adds each direct remote server. The server with the stored ID becomes
 * SelectedServer, whose setter rebuilds Components and selects the component with the stored ID.
 * Refresh on selection is switched off.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Components_Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;


namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
	public class RemoteComponentConfiguration : DynamicLoadedConfigurationGroupBase
	{
		private Guid _selectedServerID;
		private Guid _selectedComponentID;

		public RemoteComponentConfiguration(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher)
			: base(configuration, groupName,dispatcher)
		{
			SupportRefreshOnSelection = false;
		}

		public ObservableCollection<RemoteItem<Server>> Servers { get; set; } = new ObservableCollection<RemoteItem<Server>>();
		public ObservableCollection<RemoteItem<Component>> Components { get; set; } = new ObservableCollection<RemoteItem<Component>>();
		
		protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
		{
			// Awaiting a zero delay finishes at once, so the rest runs synchronously.
			await Task.Delay(0);

			var server = ConfigurationService.GetServer(dsConf.ServerKey);

			var compSource = dsConf as ComponentDataSourceConfiguration;

			Component comp;

			if (server != null && server.TryGetComponent(compSource.Components.First(), out comp))
			{
				string atr = null;
				if(comp.TryGetConfigurationValue(StandardConfigurationEnum.GD_REMOTE_SERVER_AND_COMPONENT_SELECTION, out atr) && !string.IsNullOrEmpty(atr))
				{
					// Only exactly two parts are parsed. If a part is not a GUID, TryParse leaves
					// that ID as Guid.Empty.
					var arr = atr.Split('$');
					if (arr.Length == 2)
					{
						var ser = arr[0];
						var com = arr[1];
						Guid.TryParse(ser, out _selectedServerID);
						Guid.TryParse(com, out _selectedComponentID);
					}
				}
			}

			// The collections are filled on the dispatcher, and setting SelectedServer here also
			// fills Components.
			Dispatcher.Invoke(() =>
			{
				if (server != null)
				{
					var subServers = server.GetDirectRemoteServers();
					foreach (var s in subServers)
					{
						Servers.Add(new RemoteItem<Server>(s));
						if (s.ID == _selectedServerID)
						{
							SelectedServer = Servers.Last();
						}
					}
				}
			});
			
		}

		protected override Task StartRefresh(CancellationToken ct)
		{
			return null;
		}

		public RemoteItem<Server> SelectedServer
		{
			get { return _selectedServerItem; }
			set { _selectedServerItem = value;

				RaisePropertyChanged(nameof(SelectedServer));

				// Components is cleared first, so a null server leaves the list empty.
				Components.Clear();

				if (value != null)
				{
					var comps = value.Item.GetAllComponents();
					foreach (var c in comps)
					{
						Components.Add(new RemoteItem<Component>(c));
						if (c.ID == _selectedComponentID)
						{
							SelectedComponent = Components.Last();
							// SelectedComponent is an auto-property that raises nothing itself, so
							// the notification is raised here.
							RaisePropertyChanged(nameof(SelectedComponent));
						}
					}
				}
			}
		}

		public RemoteItem<Component> SelectedComponent { get; set; }

		private RemoteItem<Server> _selectedServerItem;

	}
}
