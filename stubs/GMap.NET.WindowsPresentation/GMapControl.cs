// Stand-in for GMap.NET.WindowsPresentation's GMapControl (GMap.NET, not served by any registry here): a map control.
// It keeps the view (centre position, zoom, markers) and converts between geographic and local pixel coordinates
// with the Web Mercator projection of 256-pixel tiles; it draws no tiles (a renderer the project doesn't serve).
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GMap.NET.WindowsPresentation
{
    public delegate void PositionChanged(PointLatLng point);

    public class GMapControl : Control
    {
        private const double TILE_SIZE = 256;
        private PointLatLng _position;
        private double _zoom;

        public GMapControl()
        {
            Markers = new ObservableCollection<GMapMarker>();
            Markers.CollectionChanged += OnMarkersChanged;
            MapTranslateTransform = new TranslateTransform();
            Manager = GMaps.Instance;
            CanDragMap = true;
            MaxZoom = 17;
        }

        public event PositionChanged OnPositionChanged;

        public ObservableCollection<GMapMarker> Markers { get; private set; }

        public GMaps Manager { get; private set; }

        public TranslateTransform MapTranslateTransform { get; private set; }

        public int MaxZoom { get; set; }

        public int MinZoom { get; set; }

        public bool CanDragMap { get; set; }

        public bool IgnoreMarkerOnMouseWheel { get; set; }

        /// <summary>
        /// The area the user selected on the map (empty until one is selected).
        /// </summary>
        public RectLatLng SelectedArea { get; set; }

        /// <summary>
        /// Geographic centre of the control.
        /// </summary>
        public PointLatLng Position
        {
            get { return _position; }
            set
            {
                _position = value;
                UpdateMarkers();
                OnPositionChanged?.Invoke(value);
            }
        }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value));
                UpdateMarkers();
            }
        }

        /// <summary>
        /// The geographic area the control shows.
        /// </summary>
        public RectLatLng ViewArea
        {
            get
            {
                PointLatLng topLeft = FromLocalToLatLng(0, 0);
                PointLatLng bottomRight = FromLocalToLatLng((int)ActualWidth, (int)ActualHeight);
                return RectLatLng.FromLTRB(topLeft.Lng, topLeft.Lat, bottomRight.Lng, bottomRight.Lat);
            }
        }

        public GPoint FromLatLngToLocal(PointLatLng point)
        {
            double x, y, cx, cy;
            ToPixel(point, _zoom, out x, out y);
            ToPixel(_position, _zoom, out cx, out cy);
            return new GPoint((long)Math.Round(x - cx + ActualWidth / 2), (long)Math.Round(y - cy + ActualHeight / 2));
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            double cx, cy;
            ToPixel(_position, _zoom, out cx, out cy);
            return FromPixel(cx + x - ActualWidth / 2, cy + y - ActualHeight / 2, _zoom);
        }

        /// <summary>
        /// The largest zoom (within MinZoom..MaxZoom) at which the rectangle fits in the control.
        /// </summary>
        public int GetOptZoom(RectLatLng rect)
        {
            int zoom = MinZoom;
            for (int z = MaxZoom; z >= MinZoom; z--)
            {
                double left, top, right, bottom;
                ToPixel(new PointLatLng(rect.Lat, rect.Lng), z, out left, out top);
                ToPixel(new PointLatLng(rect.Lat - rect.HeightLat, rect.Lng + rect.WidthLng), z, out right, out bottom);
                if (right - left <= ActualWidth && bottom - top <= ActualHeight)
                {
                    zoom = z;
                    break;
                }
            }
            return zoom;
        }

        /// <summary>
        /// Centres the map on the markers (those of the given ZIndex, or all) and zooms so that they all show.
        /// </summary>
        public bool ZoomAndCenterMarkers(int? zIndex)
        {
            double left = double.MaxValue, top = double.MinValue, right = double.MinValue, bottom = double.MaxValue;
            foreach (GMapMarker marker in Markers)
            {
                if (zIndex.HasValue && marker.ZIndex != zIndex.Value)
                {
                    continue;
                }
                left = Math.Min(left, marker.Position.Lng);
                right = Math.Max(right, marker.Position.Lng);
                top = Math.Max(top, marker.Position.Lat);
                bottom = Math.Min(bottom, marker.Position.Lat);
            }
            if (left == double.MaxValue)
            {
                return false;
            }
            RectLatLng rect = RectLatLng.FromLTRB(left, top, right, bottom);
            Zoom = GetOptZoom(rect);
            Position = new PointLatLng(rect.Lat - rect.HeightLat / 2, rect.Lng + rect.WidthLng / 2);
            return true;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Zoom += e.Delta > 0 ? 1 : -1;
        }

        private void OnMarkersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (GMapMarker marker in e.NewItems)
                {
                    marker.Map = this;
                    marker.UpdateLocalPosition();
                }
            }
            if (e.OldItems != null)
            {
                foreach (GMapMarker marker in e.OldItems)
                {
                    marker.Map = null;
                }
            }
        }

        private void UpdateMarkers()
        {
            foreach (GMapMarker marker in Markers)
            {
                marker.UpdateLocalPosition();
            }
        }

        private static void ToPixel(PointLatLng point, double zoom, out double x, out double y)
        {
            double size = TILE_SIZE * Math.Pow(2, zoom);
            double sinLat = Math.Sin(Math.Max(-85.05112878, Math.Min(85.05112878, point.Lat)) * Math.PI / 180);
            x = (point.Lng + 180) / 360 * size;
            y = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size;
        }

        private static PointLatLng FromPixel(double x, double y, double zoom)
        {
            double size = TILE_SIZE * Math.Pow(2, zoom);
            double lng = x / size * 360 - 180;
            double lat = 90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            return new PointLatLng(lat, lng);
        }
    }
}
