/*
 * Caches icon image streams per component type in two separate maps: one for regular icons and one
 * for geo-map icons, chosen by the isGeoMap flag. AddIcon passes the stream through a BitmapImage
 * before storing it. GetIcon hands back a fresh MemoryStream copy, so each caller reads its own
 * stream while the cached one stays in the map.
 */
using FENROBEX.Data.Common;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace FENROBEX.CommonUI.Data
{
    public class ComponentIconCache
    {
        #region private members

        private Dictionary<string, Stream> _imagesMap;
        private Dictionary<string, Stream> _geoMapImagesMap;

        #endregion //private members

        #region Ctor

        public ComponentIconCache()
        {
            this._imagesMap = new Dictionary<string, Stream>();
            this._geoMapImagesMap = new Dictionary<string, Stream>();
        }

        #endregion //Ctor

        #region Public API

        public Stream GetIcon(string componentType, bool isGeoMap = false)
        {
            Dictionary<string, Stream> map = isGeoMap ? this._geoMapImagesMap : this._imagesMap;
            Stream iconStream;
            // An unknown type returns null; a null componentType throws from the dictionary
            // lookup.
            if (map.TryGetValue(componentType, out iconStream))
            {
                var ms = new MemoryStream();
                // Rewinding a seekable stream lets each call copy the whole image, even after an
                // earlier copy or the bitmap load moved the position.
                if (iconStream.CanSeek)
                {
                    iconStream.Position = 0;
                }
                iconStream.CopyTo(ms);
                // Rewound so the caller reads the copy from its start.
                ms.Position = 0;
                return ms;
            }
            return null;
        }

        public void AddIcon(string componentType, Stream iconStream, bool isGeoMap = false)
        {
            Dictionary<string, Stream> map = isGeoMap ? this._geoMapImagesMap : this._imagesMap;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = iconStream;
            bitmap.EndInit();
            // EndInit runs before this assignment, so if it throws the map is left unchanged.
            // Adding again for the same type replaces the stored stream.
            map[componentType] = iconStream;
        }

        public void Clear()
        {
            var geomap = this._geoMapImagesMap;
            var regularMap = this._imagesMap;
            geomap.Clear();
            // The stored streams are dropped from both maps, not disposed here.
            regularMap.Clear();
        }
        #endregion //Public API
    }
}
