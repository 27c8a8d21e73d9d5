// Stand-in for Xamarin's Google Play services bindings (Xamarin.GooglePlayServices: Android.Gms.Maps,
// Android.Gms.Common): no Play services or map tiles here. A SupportMapFragment hands its GoogleMap to the
// ready-callback when its view is created; the map keeps its markers and camera position.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object, IParcelable
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude;
        public double Longitude;
        public int DescribeContents() => 0;
        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags) { dest.WriteDouble(Latitude); dest.WriteDouble(Longitude); }
        public override bool Equals(object obj) => obj is LatLng l && l.Latitude == Latitude && l.Longitude == Longitude;
        public override int GetHashCode() => Latitude.GetHashCode() ^ Longitude.GetHashCode();
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId);
        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor(0);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        readonly GoogleMap _map;
        internal Marker(GoogleMap map, string id, MarkerOptions options) { _map = map; Id = id; Position = options.Position; Title = options.Title; Snippet = options.Snippet; }
        public string Id { get; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public bool Visible { get; set; } = true;
        public bool IsInfoWindowShown { get; private set; }
        public void ShowInfoWindow() => IsInfoWindowShown = true;
        public void HideInfoWindow() => IsInfoWindowShown = false;
        public void Remove() => _map.RemoveMarker(this);
        public void SetIcon(BitmapDescriptor icon) { }
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback : IJavaObject { void OnMapReady(GoogleMap googleMap); }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        readonly List<Marker> _markers = new List<Marker>();
        int _nextId;
        internal GoogleMap() { }

        public IReadOnlyList<Marker> Markers => _markers;
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
        public int MapType { get; set; } = MapTypeNormal;
        public IInfoWindowAdapter InfoWindowAdapter { get; private set; }
        public IOnMarkerClickListener MarkerClickListener { get; private set; }
        public IOnInfoWindowClickListener InfoWindowClickListener { get; private set; }

        public Marker AddMarker(MarkerOptions options) { var m = new Marker(this, "m" + _nextId++, options); _markers.Add(m); return m; }
        internal void RemoveMarker(Marker marker) => _markers.Remove(marker);
        public void Clear() => _markers.Clear();
        public void MoveCamera(CameraUpdate update) => CameraPosition = update.Apply(CameraPosition);
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);
        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => InfoWindowAdapter = adapter;
        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => MarkerClickListener = listener;
        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) => InfoWindowClickListener = listener;
        public void SetOnInfoWindowCloseListener(IOnInfoWindowCloseListener listener) { }
        public UiSettings UiSettings { get; } = new UiSettings();

        public interface IInfoWindowAdapter : IJavaObject
        {
            View GetInfoContents(Marker marker);
            View GetInfoWindow(Marker marker);
        }
        public interface IOnMarkerClickListener : IJavaObject { bool OnMarkerClick(Marker marker); }
        public interface IOnInfoWindowClickListener : IJavaObject { void OnInfoWindowClick(Marker marker); }
        public interface IOnInfoWindowCloseListener : IJavaObject { void OnInfoWindowClose(Marker marker); }
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; }
        public bool CompassEnabled { get; set; }
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        readonly Func<CameraPosition, CameraPosition> _apply;
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { _apply = apply; }
        internal CameraPosition Apply(CameraPosition current) => _apply(current);
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(c => new CameraPosition(latLng, c.Zoom));
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(c => new CameraPosition(latLng, zoom));
        public static CameraUpdate ZoomTo(float zoom) => new CameraUpdate(c => new CameraPosition(c.Target, zoom));
    }

    public sealed class GoogleMapOptions : Java.Lang.Object
    {
        public int MapType { get; private set; } = GoogleMap.MapTypeNormal;
        public bool ZoomControlsEnabled { get; private set; } = true;
        public bool CompassEnabled { get; private set; } = true;
        public GoogleMapOptions InvokeMapType(int mapType) { MapType = mapType; return this; }
        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) { ZoomControlsEnabled = enabled; return this; }
        public GoogleMapOptions InvokeCompassEnabled(bool enabled) { CompassEnabled = enabled; return this; }
    }

    /// <summary>A map fragment: an empty frame; the map is handed to the callbacks once the view exists.</summary>
    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        GoogleMap _map;
        readonly List<IOnMapReadyCallback> _pending = new List<IOnMapReadyCallback>();
        GoogleMapOptions _options = new GoogleMapOptions();

        public static SupportMapFragment NewInstance() => new SupportMapFragment();
        public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment { _options = options };

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _map = new GoogleMap { MapType = _options.MapType };
            _map.UiSettings.ZoomControlsEnabled = _options.ZoomControlsEnabled;
            _map.UiSettings.CompassEnabled = _options.CompassEnabled;
            var view = new Android.Widget.FrameLayout(inflater.Context);
            foreach (var c in _pending) Android.OS.Looper.MainLooper.Post(() => c.OnMapReady(_map));
            _pending.Clear();
            return view;
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (_map != null) Android.OS.Looper.MainLooper.Post(() => callback.OnMapReady(_map));
            else _pending.Add(callback);
        }
    }

    public static class MapsInitializer
    {
        public static int Initialize(Context context) => 0;
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>No Play services here.</summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.ServiceMissing;
        public bool IsUserResolvableError(int errorCode) => false;
    }
}
