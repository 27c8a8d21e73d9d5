using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Translator;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;

namespace FENROBEX.Mobile.Activities.Devices
{
    /// <summary>
    /// A device settings screen that lists the values the gateway loaded for it, one label and field per
    /// parameter. Edits go to the gateway's edit map of the screen (through GenericTextWatcher, as on the other
    /// settings screens); the button writes them with the screen's set call and reads the values back.
    /// </summary>
    public abstract class ConfigurationListSettingsActivity : DeviceSettingConfBaseActivity
    {
        private LinearLayout _list;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private readonly List<TextView> _labels = new List<TextView>();

        protected abstract ConfigurationParameterAndValueContainer LoadedValues { get; }
        protected abstract Dictionary<ConfigurationParameterBase, ConfValueAndState> GetEditedMap();
        protected abstract Task<PQZStatus> LoadConfs();
        protected abstract Task<PQZStatus> SetConfs();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _generalDeviceTypeConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as DeviceConnectionGateway;

            _list = new LinearLayout(this) { Orientation = Orientation.Vertical };
            var scroll = new ScrollView(this);
            scroll.AddView(_list);
            _swipeRefreshLayout = new SwipeRefreshLayout(this);
            _swipeRefreshLayout.AddView(scroll);
            _swipeRefreshLayout.SetOnRefreshListener(this);
            var root = new FrameLayout(this);
            root.AddView(_swipeRefreshLayout);
            var updateConfFAB = new FloatingActionButton(this);
            updateConfFAB.Click += OnFABClick;
            root.AddView(updateConfFAB);
            SetContentView(root);

            GenericTextWatcher.ConfEditedMap = GetEditedMap();
            LoadConfigurationIntoUI(false);
        }

        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            _list.RemoveAllViews();
            _labels.Clear();
            foreach (ConfigurationParameterAndValue confAndVal in LoadedValues)
            {
                var conf = confAndVal.ConfigurationParameter;
                var label = new TextView(this) { Text = (conf as StandardConfiguration)?.ParameterEnum.Description() ?? conf.ToString() };
                string value = confAndVal.ConfigurationValue?.ToStringOneWord() ?? string.Empty;
                var field = new EditText(this) { Text = value };
                field.AddTextChangedListener(new GenericTextWatcher(label, conf, value));
                _list.AddView(label);
                _list.AddView(field);
                _labels.Add(label);
            }
        }

        public override async Task<PQZStatus> UpdateDeviceConfs()
        {
            var status = await SetConfs();
            if (status == PQZStatus.OK)
            {
                status = await LoadConfs();
                ResetWindowState();
                LoadConfigurationIntoUI(true);
            }
            FENROBEXApplication.Instance.ShowSnackbar(this, _list, status, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);
            return status;
        }

        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;
            if (!_generalDeviceTypeConnectionGateway.IsConfChanged(GenericTextWatcher.ConfEditedMap))
            {
                var status = await LoadConfs();
                if (status == PQZStatus.OK)
                {
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(this, _list, status, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);
            }
            _swipeRefreshLayout.Refreshing = false;
        }

        public override void ResetWindowState()
        {
            ResetTxtViewValState(GenericTextWatcher.ConfEditedMap);
            foreach (var label in _labels)
            {
                label.SetTextColor(Android.Graphics.Color.Black);
            }
        }
    }

    [Activity(Label = "G6DeviceNetworkSettingsActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class G6DeviceNetworkSettingsActivity : ConfigurationListSettingsActivity
    {
        private G6DeviceConnectionGateway Gateway => FENROBEXApplication.Instance.GeneralConnectionGateway as G6DeviceConnectionGateway;
        protected override ConfigurationParameterAndValueContainer LoadedValues => Gateway.NetConfigurationParametersVal;
        protected override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetEditedMap() => Gateway.GetNetworkWindowConfValState();
        protected override Task<PQZStatus> LoadConfs() => Gateway.LoadNetworkConfsSettings();
        protected override Task<PQZStatus> SetConfs() => Gateway.SetNetworkWindowConfs();
    }

    [Activity(Label = "G6CustomFolderSettingsActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class G6CustomFolderSettingsActivity : ConfigurationListSettingsActivity
    {
        private G6DeviceConnectionGateway Gateway => FENROBEXApplication.Instance.GeneralConnectionGateway as G6DeviceConnectionGateway;
        protected override ConfigurationParameterAndValueContainer LoadedValues => Gateway.CustomPathConfigurationParametersVal;
        protected override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetEditedMap() => Gateway.GetCustomPathWindowConfValState();
        protected override Task<PQZStatus> LoadConfs() => Gateway.LoadCustomFolderConfsSettings();
        protected override Task<PQZStatus> SetConfs() => Gateway.SetCustomFolderWindowConfs();
    }

    /// <summary>
    /// The power quality settings of a fixed (not portable) G4: the values LoadPowerQualityConfs read, written
    /// one by one (the per-channel form of SetPowerQualityConfs).
    /// </summary>
    [Activity(Label = "G4FixDevicePQSettingsActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class G4FixDevicePQSettingsActivity : ConfigurationListSettingsActivity
    {
        private G4DeviceConnectionGateway Gateway => FENROBEXApplication.Instance.GeneralConnectionGateway as G4DeviceConnectionGateway;
        protected override ConfigurationParameterAndValueContainer LoadedValues => Gateway.PQConfigurationParametersVal;
        protected override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetEditedMap() => Gateway.GetPQConfValState();
        protected override Task<PQZStatus> LoadConfs() => Gateway.LoadPowerQualityConfs();
        protected override Task<PQZStatus> SetConfs() => Gateway.SetPowerQualityConfs(true);
    }
}
