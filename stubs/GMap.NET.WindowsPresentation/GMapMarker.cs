// Stand-in for GMap.NET.WindowsPresentation's GMapMarker (GMap.NET, not served by any registry here): a UI element
// pinned to a geographic position of a map control, which places it in local (pixel) coordinates.
using System.Windows;

namespace GMap.NET.WindowsPresentation
{
    public class GMapMarker
    {
        private PointLatLng _position;

        public GMapMarker(PointLatLng pos)
        {
            _position = pos;
        }

        public PointLatLng Position
        {
            get { return _position; }
            set
            {
                _position = value;
                UpdateLocalPosition();
            }
        }

        public UIElement Shape { get; set; }

        public int ZIndex { get; set; }

        /// <summary>
        /// Shift of the shape from the position's pixel, in pixels.
        /// </summary>
        public Point Offset { get; set; }

        public double LocalPositionX { get; set; }

        public double LocalPositionY { get; set; }

        public GMapControl Map { get; internal set; }

        /// <summary>
        /// Places the shape at the pixel of Position on the map.
        /// </summary>
        public virtual void UpdateLocalPosition()
        {
            if (Map != null)
            {
                GPoint p = Map.FromLatLngToLocal(Position);
                p.Offset(-(long)Map.MapTranslateTransform.X, -(long)Map.MapTranslateTransform.Y);
                LocalPositionX = p.X + Offset.X;
                LocalPositionY = p.Y + Offset.Y;
            }
        }

        /// <summary>
        /// Lets go of the shape and the map.
        /// </summary>
        public void Clear()
        {
            Shape = null;
            Map = null;
        }
    }
}
