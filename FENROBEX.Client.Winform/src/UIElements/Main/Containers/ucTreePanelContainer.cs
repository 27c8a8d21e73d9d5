/*
 * Shows a component tree on the left and a site map picture on the right, and places one draggable
 * icon per site component over the map image. Tree selection and focus events drive LoadMap, which
 * picks the site image from the repository, and then LoadMapItems, which builds the icons from
 * each component's stored X1/Y1 relations. Icon positions are measured against a cached rectangle
 * of where the zoomed image is actually drawn inside the Map control, and Map_SizeChanged rebuilds
 * that cache together with the point-keyed location map. Dragging an icon clamps it into that
 * rectangle and saves the new relations through the site record. UI work goes through Invoke
 * wrappers, and a hidden debug panel shows sizes and mouse positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Server.Common.Site;
using DevExpress.XtraTreeList.Nodes;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace FENROBEX.Client.Winform.UIElements.Main.Containers
{
    public partial class ucTreePanelContainer : ucDockPanelContainerBase
    {
        /// <summary>
        /// Per-icon data kept in each map icon's Tag; the drag, drop, resize and click handlers
        /// cast the Tag back to this type to find the component's names and its relative
        /// coordinates.
        /// </summary>
        class ItemComponents
        {
            /// <summary>
            /// Repository info for the component; X1 and Y1 hold the icon's position as fractions
            /// of the drawn image width and height, and drag handling writes the clamped new
            /// fractions here.
            /// </summary>
            public RequestComponentInfo ComponentInfo;
            public string ItemPhysicalName;
            /// <summary>
            /// Physical name of the site whose LocalComponents produced the icon; Map_DragDrop
            /// looks this up to reach the site record that saves coordinates.
            /// </summary>
            public string ParentPhysicalName;
            public string ServerPhysicalName;
        }

        /// <summary>
        /// Orders the keys of the point-keyed location map. It returns 0 only for identical points,
        /// -1 only when the first point has a smaller Y and a different X, and 1 in every other
        /// case. For example (10,5) against (20,9) gives -1, while (10,5) against (10,9) gives 1
        /// because the X values are equal. GetItemNextAvailableLocation takes Last() under this
        /// ordering.
        /// </summary>
        class PointComparer : IComparer<Point>
        {
            int IComparer<Point>.Compare(Point Point1, Point Point2)
            {
                if (Point1.X == Point2.X && Point1.Y == Point2.Y)
                    return 0;
                else if (Point1.X < Point2.X && Point1.Y < Point2.Y)
                    return -1;
                else if (Point1.X < Point2.X && Point1.Y > Point2.Y)
                    return 1;
                else if (Point1.X > Point2.X && Point1.Y < Point2.Y)
                    return -1;
                else
                    return 1;
            }
        }

        #region Fields

        /// <summary>
        /// Client point of the last mouse press on an icon, used as the origin of the 5-pixel drag
        /// threshold; Point.Empty means no press has been recorded yet.
        /// </summary>
        private Point _MouseSourcePoint;
        /// <summary>
        /// Tree node that was focused when LoadMap__thread last ran; LoadMapItems__thread reads it
        /// to decide which site's components to draw, so LoadMap has to run first.
        /// </summary>
        private TreeListNode _SelectedNode;
        private bool _AllowItemsDragNDrop;
        private bool _IsBottomPanelVisible;
        /// <summary>
        /// Unfaded, unzoomed site image; brightness and zoom are applied to this copy rather than
        /// to Map.Image. Its Tag holds the physical name that SetImageOpacity uses as its cache
        /// key.
        /// </summary>
        private Image _SiteImageDisplayed;
        /// <summary>
        /// Set only when a site record, not a device, is loaded; SetMapBrightness changes no image
        /// while this is empty.
        /// </summary>
        private string _SelectedSitePhysicalName;
        private List<string> _TreeSelectedComponents;
        /// <summary>
        /// Icon placements keyed by point, each value mapping a physical name to the icon size.
        /// Entries come from automatic placement and from successful drops, and
        /// IsItemExistsInItemLocationMap searches it, so a placed icon keeps its point across
        /// reloads until a resize or the context menu clears it.
        /// </summary>
        private SortedDictionary<Point, Dictionary<string, Size>> _ComponentsMapLocation;
        /// <summary>
        /// Opacity per physical name in tenths (0.7 is stored as 7), so a reloaded site image gets
        /// back the level it last had.
        /// </summary>
        private Dictionary<string, int> _MapOpacityCache;
        /// <summary>
        /// Top-left corner of the drawn image inside Map, in Map client coordinates; null means
        /// stale, and readers recalculate it through CalculateMapImageSizeAndLocation before use.
        /// </summary>
        private Point? _MapTopLeftCoordinatesCache;
        /// <summary>
        /// Size of the image as drawn in Zoom mode; paired with the corner above and cleared
        /// together with it in Map_SizeChanged.
        /// </summary>
        private Size? _MapImageSizeCache;

        /// <summary>
        /// Delegate types for the Invoke wrappers below, each matching the signature of its
        /// __thread method.
        /// </summary>
        private delegate void AddItemToMap__delegate(Control item);
        private delegate void ClearMap__delegate();
        private delegate void LoadMapItems__delegate();
        private delegate void LoadMap__delegate(object SelectedComponent);
        private delegate void UpdateControlLocation__delegate(Control control, Point point);
        private delegate void UpdateControlSize__delegate(Control control, Size size);

        #endregion Fields

        #region Properties

        /// <summary>
        /// Determines if the user can change item's location on the map
        /// </summary>
        public bool AllowItemsDragNDrop
        {
            get { return _AllowItemsDragNDrop; }
            set { _AllowItemsDragNDrop = value; }
        }

        #endregion Properties

        #region Constructor

        public ucTreePanelContainer()
        {
            // Creates the designer controls (Map, mainTreeList, the bottom debug panel), which
            // every line below relies on.
            InitializeComponent();

            _TreeSelectedComponents = new List<String>();
            // The comparer is required: Point has no default ordering, so a SortedDictionary keyed
            // by Point would fail when comparing keys without one.
            _ComponentsMapLocation = new SortedDictionary<Point, Dictionary<string, Size>>(new PointComparer());
            _MapOpacityCache = new Dictionary<string, int>();
            _SelectedSitePhysicalName = string.Empty;
            // Both image rectangle caches start null so that the first reader computes them.
            _MapTopLeftCoordinatesCache = null;
            _MapImageSizeCache = null;
            _SelectedNode = null;
            _IsBottomPanelVisible = false;

            // Needed for Map to receive the DragOver and DragDrop events wired at the end of the
            // constructor.
            Map.AllowDrop = true;

            //Tree init
            mainTreeList.IsSingleColumnTree = true;
            mainTreeList.RootComponent = null;
            mainTreeList.AllowDragAndDrop = true;
            // Tree events are relayed: structural changes and context menu actions are re-raised
            // to this control's subscribers, while load-finished, selection and focus changes
            // reload the map and its icons.
            mainTreeList.eTreeChanged += new ucMainTreeList.NotifyTreeChanged__delegate(mainTreeList_eTreeChanged);
            mainTreeList.eTreeLoadFinished += new ucMainTreeList.NotifyTreeLoadFinished__delegate(mainTreeList_eTreeLoadFinished);
            mainTreeList.eComponentSelectionChanged += new ucMainTreeList.ComponentSelectionChangedHandler(mainTreeList_eComponentSelectionChanged);
            mainTreeList.eComponentFocusChanged += new ucMainTreeList.ComponentFocusChangedHandler(mainTreeList_eComponentFocusChanged);
            mainTreeList.eContextMenuItemActivated += new ucMainTreeList.ContextMenuItemActivatedHandler(mainTreeList_eContextMenuItemActivated);
            Map.DragOver += new DragEventHandler(Map_DragOver);
            Map.DragDrop += new DragEventHandler(Map_DragDrop);
        }
        #endregion Constructor

        #region Loading handling

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            mainTreeList.ActivateRepositoryListener();

            // The debug panel starts hidden and disabled; Ctrl+Alt+F12 on the map toggles it in
            // Map_KeyUp, which sets the flag checked here.
            if (!_IsBottomPanelVisible)
            {
                this.bottomDockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
                this.bottomDockPanel.Enabled = false;
            }

        }

        /// <summary>
        /// Resets stored icon placements and selects the given components in the tree. An empty
        /// list returns right after the caption is set, leaving the earlier tree selection in
        /// place. When the first entry is a tree node, the value of its physical name column
        /// becomes the focused component.
        /// </summary>
        public void LoadData(List<object> SelectedComponents)
        {
            _ComponentsMapLocation.Clear();

            // The left dock panel caption comes from the language pack, so it follows the current
            // UI language.
            leftDockPanel.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_Components");

            if (SelectedComponents.Count == 0)
                return;

            //Select node on the tree
            mainTreeList.SelectedNodes.Clear();
            mainTreeList.ClearSelectedComponents();
            mainTreeList.SetSelectedComponents(SelectedComponents);

            if (SelectedComponents[0] is TreeListNode)
            {
                TreeListNode selectedNode = (TreeListNode)SelectedComponents[0];
                object compPhysicalName =
                    selectedNode.GetValue(
                        ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());
                mainTreeList.SetFocusedComponent(compPhysicalName);
            }
        }
        #endregion Loading handling

        AnchorStyles CheckItemLocation(Control parent, Control child)
        {
            Rectangle TopLeft_Area = new Rectangle(0, 0, parent.Width / 3, parent.Height / 3);
            Rectangle TopRight_Area = new Rectangle((parent.Width / 3) * 2, 0, parent.Width / 3, parent.Height / 3);
            Rectangle BottomLeft_Area = new Rectangle(0, (parent.Height / 3) * 2, parent.Width / 3, parent.Height / 3);
            Rectangle BottomRight_Area = new Rectangle((parent.Width / 3) * 2, (parent.Height / 3) * 2, parent.Width / 3, parent.Height / 3);
            Rectangle Top_Area = new Rectangle(0, parent.Width / 3, parent.Width / 3, parent.Height / 3);
            Rectangle Bottom_Area = new Rectangle(parent.Width / 3, (parent.Height / 3) * 2, parent.Width / 3, parent.Height / 3);
            Rectangle Left_Area = new Rectangle(0, parent.Height / 3, parent.Width / 3, parent.Height / 3);
            Rectangle Right_Area = new Rectangle((parent.Width / 3) * 2, parent.Height / 3, parent.Width / 3, parent.Height / 3);

            Rectangle Item_Location = new Rectangle(child.Location, child.Size);
            
            return AnchorStyles.None;
        }

        /// <summary>
        /// Works out where a Zoom-mode PictureEdit draws the image: fitted to the control with its
        /// aspect ratio kept and centred on the unused axis. Results go into the two caches, and
        /// nothing is stored when Map has no image. Example: Map 800x400 (ratio 2) with a 1000x1000
        /// image (ratio 1) takes the second branch, giving a 400x400 image at (200,0).
        /// </summary>
        private void CalculateMapImageSizeAndLocation()
        {
            //Should be called once the image was set
            double xNewWidth = 0;
            double yNewHeight = 0;
            double xLocation = 0;
            double yLocation = 0;

            if (Map.Image == null)
                return;

            double rendererRatio = (double)Map.ClientRectangle.Width / (double)Map.ClientRectangle.Height;
            double imageRatio = (double)Map.Image.Width / (double)Map.Image.Height;

            // The control is relatively taller than the image, so the image fills the width and is
            // centred vertically: Map 400x800 with a 1000x500 image (ratio 2) gives 400x200 placed
            // at (0,300).
            if (rendererRatio < imageRatio)
            {
                double resizedWidth = Map.Width;
                double resizedHeight = resizedWidth / imageRatio;
                xNewWidth = (int)resizedWidth;
                yNewHeight = (int)resizedHeight;
                xLocation = 0;
                yLocation = (Map.Height - resizedHeight) / 2f;
            }
            else if (rendererRatio > imageRatio)
            {
                double resizedHeight = Map.Height;
                double resizedWidth = resizedHeight * imageRatio;

                xNewWidth = (int)resizedWidth;
                yNewHeight = (int)resizedHeight;

                xLocation = (Map.Width - resizedWidth) / 2f;
                yLocation = 0;

            }
            else
            {
                // With equal ratios the image's own pixel size is cached, with the origin at
                // (0,0).
                xNewWidth = Map.Image.Width;
                yNewHeight = Map.Image.Height;

                xLocation = 0;
                yLocation = 0;
            }

            // Fractions are truncated to whole pixels, so a centring offset of 150.5 is stored as
            // 150.
            _MapTopLeftCoordinatesCache = new Point((int)xLocation, (int)yLocation);
            _MapImageSizeCache = new Size((int)xNewWidth, (int)yNewHeight);

        }

        /// <summary>
        /// Asks the site record for its map image with a 30-second timeout and returns the raw
        /// bytes, or null when the reply has no image entry. Comp must be a site record, since the
        /// cast throws InvalidCastException otherwise; LoadMap__thread only passes site records
        /// here.
        /// </summary>
        private byte[] GetComponentImage(SolsaVelRecord Comp)
        {
            List<SiteParameter> sites = new List<SiteParameter>();
            sites.Add(SiteParameter.MapImage);

            // request component data
            Dictionary<SiteParameter, object> compData =
                ((SolsaVelSiteRecord)Comp).GetSiteConfig(sites, TimeSpan.FromSeconds(30));

            object bmp;
            if (compData.TryGetValue(SiteParameter.MapImage, out bmp))
                return (byte[])bmp;

            return null;
        }

        /// <summary>
        /// Calculates the X and Y relation between control's location and the map image dimensions
        /// X means the location is on the left side of the map
        /// X=1 means the location is on the very right side of the map
        /// </summary>
        /// <param name="control"></param>
        /// <param name="xRel">The relation of the control's location to the map's width (ranges from 0 to 1)</param>
        /// <param name="yRel">The relation of the control's location to the map's height (ranges from 0 to 1)</param>
        private void CalculateCurrentXYRelations(Control control, out double xRel, out double yRel)
        {
            //Default:
            xRel = 0;
            yRel = 0;

            // Works from the icon's current Location, not from a requested one. Example: with the
            // image drawn at (200,0) in 400x400, an icon at (300,100) gives xRel 0.25 and yRel
            // 0.25. Non-PictureEdit controls, a missing image or a zero-sized drawn image leave
            // both at 0.
            PictureEdit item = control as PictureEdit;

            if (item == null)
                return;

            if (Map.Image == null)
                return;

            if (!_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue)
                CalculateMapImageSizeAndLocation();

            // Guards the divisions below; a zero drawn width or height would make them give
            // infinity or NaN.
            if (_MapImageSizeCache.Value.Height == 0 || _MapImageSizeCache.Value.Width == 0)
                return;

            xRel = ((double)item.Location.X - (double)_MapTopLeftCoordinatesCache.Value.X)
                                                            / (double)_MapImageSizeCache.Value.Width;
            yRel = ((double)item.Location.Y - (double)_MapTopLeftCoordinatesCache.Value.Y)
                                                            / (double)_MapImageSizeCache.Value.Height;
        }

        /// <summary>
        /// Calculates the item's X relation to the current map width
        /// </summary>
        /// <param name="control">Should be a type of DevExpress.XtraEditors.PictureEdit</param>
        /// <param name="mapCurrentWidth">Current map width</param>
        /// <returns></returns>
        private double CalculateItemXRelation(Control control, double mapCurrentWidth)
        {
            // Returns the largest fraction at which the icon still fits inside the given width,
            // (width - icon width) / width. Example: a 400-wide image and a 42-wide icon give
            // 0.895. CalculateControlNewLocationWithAdjustments uses it as the upper clamp for
            // xRel.
            PictureEdit item = control as PictureEdit;

            if (item == null)
                return 0;

            if (Map.Image == null)
                return 0;

            double xRel = (mapCurrentWidth - item.Width) / mapCurrentWidth;

            return xRel;
        }

        /// <summary>
        /// Calculates the item's Y relation to the current map height
        /// </summary>
        /// <param name="control">Should be a type of DevExpress.XtraEditors.PictureEdit</param>
        /// <param name="mapCurrentWidth">Current map height</param>
        /// <returns></returns>
        private double CalculateItemYRelation(Control control, double mapCurrentHeight)
        {
            // Same calculation for heights: a 400-high image and a 42-high icon give 0.895, the
            // largest Y fraction that keeps the icon's bottom edge on the image.
            PictureEdit item = control as PictureEdit;

            if (item == null)
                return 0;

            if (Map.Image == null)
                return 0;

            double yRel = (mapCurrentHeight - item.Height) / mapCurrentHeight;

            return yRel;
        }

        /// <summary>
        /// Calculates the X and Y relation between control's location and the map image dimentions WITH ADJUSTMENTS
        /// This method Adjusts the new location of the control, so it won't be able to be located outside the map
        /// X means the location is on the left side of the map
        /// X=1 means the location is on the very right side of the map
        /// </summary>
        /// <param name="control"></param>
        /// <param name="xRel">The relation of the control's location to the map's width (ranges from 0 to 1)</param>
        /// <param name="yRel">The relation of the control's location to the map's height (ranges from 0 to 1)</param>
        private void CalculateControlNewLocationWithAdjustments(Control control, Point newRawLocation,
                                                                    out double xRel, out double yRel)
        {
            // Two things happen here: the relations are clamped to the range from 0 up to the
            // largest fraction that fits and written to the icon's ComponentInfo, and the
            // requested point is clamped into the drawn image rectangle and becomes the icon's
            // Location.
            xRel = 0;
            yRel = 0;

            PictureEdit item = control as PictureEdit;

            if (item == null)
                return;

            //Make sure we have the correct map size
            if (!_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue)
                CalculateMapImageSizeAndLocation();

            // The relations come from where the icon sits before this call moves it; during a drag
            // Map_DragOver has already moved it to the last hovered point, so on drop they reflect
            // that point.
            CalculateCurrentXYRelations(item, out xRel, out yRel);

            double xItemRel = CalculateItemXRelation(item, _MapImageSizeCache.Value.Width);
            double yItemRel = CalculateItemYRelation(item, _MapImageSizeCache.Value.Height);

            //Make sure we are in the range
            if (xRel < 0)
                xRel = 0;
            if (yRel < 0)
                yRel = 0;
            // Example: with a 400-wide image and a 42-wide icon, an icon found at 0.95 is pulled
            // back to 0.895 so its right edge stays on the image.
            if (xRel > xItemRel)
                xRel = xItemRel;
            if (yRel > yItemRel)
                yRel = yItemRel;

            //Update item component
            ((ItemComponents)item.Tag).ComponentInfo.X1 = xRel;
            ((ItemComponents)item.Tag).ComponentInfo.Y1 = yRel;

            //Make sure is is in the bounds of the map, and set min\max bound accordingly.
            if (newRawLocation.X < _MapTopLeftCoordinatesCache.Value.X)
                newRawLocation.X = _MapTopLeftCoordinatesCache.Value.X;
            if (newRawLocation.Y < _MapTopLeftCoordinatesCache.Value.Y)
                newRawLocation.Y = _MapTopLeftCoordinatesCache.Value.Y;
            if (newRawLocation.X + item.Width > _MapTopLeftCoordinatesCache.Value.X + _MapImageSizeCache.Value.Width)
                newRawLocation.X = (int)(_MapTopLeftCoordinatesCache.Value.X + _MapImageSizeCache.Value.Width - item.Width);
            if (newRawLocation.Y + item.Height > _MapTopLeftCoordinatesCache.Value.Y + _MapImageSizeCache.Value.Height)
                newRawLocation.Y = (int)(_MapTopLeftCoordinatesCache.Value.Y + _MapImageSizeCache.Value.Height - item.Height);

            item.Location = newRawLocation;
        }

        /// <summary>
        /// Redraws the image into a new bitmap with its alpha multiplied by (1 - opacity): opacity
        /// 0 keeps it unchanged and 0.7 leaves 30% alpha. The level is cached in tenths under the
        /// image's Tag, so img.Tag must hold the physical name string; a null Tag makes the
        /// dictionary indexer throw ArgumentNullException.
        /// </summary>
        private Image SetImageOpacity(Image img, float opacity)
        {
            if (img == null)
                return null;

            _MapOpacityCache[(string)img.Tag] = (int)Math.Round(opacity * 10d);

            Bitmap bmp = new Bitmap(img.Width, img.Height);
            Graphics g = Graphics.FromImage(bmp);
            // A new ColorMatrix is the identity, so only the alpha scale in Matrix33 differs from
            // a plain copy.
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix33 = 1;
            matrix.Matrix33 = 1 - opacity;
            ImageAttributes imgAttr = new ImageAttributes();
            imgAttr.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            g.DrawImage(img, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttr);
            g.Dispose();

            return bmp;
        }

        /// <summary>
        /// Chooses the opacity to apply. Unless the call is external, a cached level for the
        /// physical name wins over the passed value and is announced through eOpacityLevelChanged;
        /// for example a cached 7 gives 0.7 whatever was passed. External calls from
        /// SetMapBrightness apply the passed value, which SetImageOpacity then caches.
        /// </summary>
        private Image SetImageOpacityLevel(string physicalName, Image img, float opacity, bool isExternalOperation)
        {
            int cacheItemOpacity;

            if (_MapOpacityCache.TryGetValue(physicalName, out cacheItemOpacity) && !isExternalOperation)
            {
                NotifyOpacityLevelChanged(physicalName, cacheItemOpacity);
                opacity = (float)(cacheItemOpacity / 10d);
                //Set the opacity to the new value
                return SetImageOpacity(img, opacity);
            }

            return SetImageOpacity(img, opacity);
        }

        /// <summary>
        /// Two paths. When ClientSize times a factor is 0 on either axis, icons are put back at
        /// their stored relative positions over the drawn image and the original image is returned.
        /// Otherwise the image is drawn with a scale transform into a bitmap of its own size, and
        /// each child's coordinates are multiplied by the scaled width and height.
        /// </summary>
        private Image ZoomImage(Control container,Image img, float xFactor, float yFactor)
        {
            if (img == null)
                return null;


            Bitmap tmpimg = new Bitmap(img.Width, img.Height);
            Graphics g = Graphics.FromImage(tmpimg);
            float newWidth = container.ClientSize.Width * xFactor;
            float newHeight = container.ClientSize.Height * yFactor;

            // SetMapZooming with zoomLevel 0 gives both factors 0 and lands here, which acts as
            // the zoom reset.
            if (newWidth == 0 || newHeight == 0)
            {
                //resetting zooms
                if (container is PictureEdit)
                {
                    foreach (Control ctl in ((PictureEdit)container).Controls)
                    {
                        if (!_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue)
                            CalculateMapImageSizeAndLocation();

                        double newX = _MapTopLeftCoordinatesCache.Value.X +
                                      (_MapImageSizeCache.Value.Width * ((ItemComponents)ctl.Tag).ComponentInfo.X1);
                        double newY = _MapTopLeftCoordinatesCache.Value.Y +
                                      (_MapImageSizeCache.Value.Height * ((ItemComponents)ctl.Tag).ComponentInfo.Y1);

                        if (newX < 0)
                            newX = _MapTopLeftCoordinatesCache.Value.X;
                        if (newY < 0)
                            newY = _MapTopLeftCoordinatesCache.Value.Y;

                        ctl.Location = new Point((int)newX, (int)newY);
                    }
                }
                return img;
            }

            // Example: ClientSize 400x300 with both factors 0.5 gives scales of 200 and 150, so a
            // child at (2,1) moves to (400,150).
            g.ScaleTransform(newWidth, newHeight);
            g.DrawImage(img, new Rectangle(0, 0, tmpimg.Width, tmpimg.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
            g.Dispose();

            if (container is PictureEdit)
            {
                foreach (Control ctl in ((PictureEdit)container).Controls)
                {
                    Point newLocation = new Point();
                    newLocation.X = (int)(ctl.Location.X * newWidth);
                    newLocation.Y = (int)(ctl.Location.Y * newHeight);
                    ctl.Location = newLocation;
                }
            }

            return tmpimg;
        }

        /// <summary>
        /// Keeps the original image for later brightness and zoom, tagging it with the physical
        /// name that SetImageOpacity uses as its cache key; a null image is stored without a tag.
        /// </summary>
        private void SetImageDisplayed(string physicalName, Image image)
        {
            _SiteImageDisplayed = image;

            if (image != null)
                image.Tag = physicalName;
        }

        /// <summary>
        /// Linear search over every stored point for the physical name, returning the first
        /// matching point as doubles. An empty name or an empty map returns false with both outputs
        /// at 0.
        /// </summary>
        private bool IsItemExistsInItemLocationMap(string physicalName, out double xLoc, out double yLoc)
        {
            xLoc = 0;
            yLoc = 0;

            if (string.IsNullOrEmpty(physicalName)) return false;
            if (_ComponentsMapLocation.Count == 0) return false;

            foreach (KeyValuePair<Point, Dictionary<string, Size>> item in _ComponentsMapLocation)
            {
                if (item.Value.ContainsKey(physicalName))
                {
                    xLoc = item.Key.X;
                    yLoc = item.Key.Y;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Will update the map item location on the map
        /// </summary>
        /// <param name="newPoint"></param>
        private void UpdateItemLocationMap(Point newPoint, string physicalName, Size size)
        {
            double xLoc = 0, yLoc = 0;

            Dictionary<string, Size> newMapEntry = new Dictionary<string, Size>();

            // A new name is added under newPoint, and SortedDictionary.Add throws
            // ArgumentException if the comparer already finds an entry at that point. For a known
            // name the entry at its existing point is replaced rather than moved to newPoint.
            if (!IsItemExistsInItemLocationMap(physicalName, out xLoc, out yLoc))
            {
                newMapEntry.Add(physicalName, size);
                _ComponentsMapLocation.Add(newPoint, newMapEntry);
            }
            else
            {
                Point key = new Point((int)xLoc, (int)yLoc);
                _ComponentsMapLocation[key] = newMapEntry;
            }

        }

        /// <summary>
        /// Will return the location of the next available location on the map which is not occupied already by another
        /// item on the map
        /// The locations will be increased by the item Width and item Height, 
        /// until it will finds a proper location
        /// </summary>
        /// <param name="newPoint"></param>
        private Point GetItemNextAvailableLocation(PictureEdit item)
        {
            // Needs the image rectangle cache to be filled, since the .Value reads throw
            // InvalidOperationException when it is null, so callers compute it first. An empty map
            // starts at the image's top-left corner.
            if (_ComponentsMapLocation.Count == 0)
                return new Point(_MapTopLeftCoordinatesCache.Value.X, _MapTopLeftCoordinatesCache.Value.Y);

            // Steps from the last key in PointComparer order: right by one icon width on the same
            // row, or back to the image's left edge and down one icon height when the next icon
            // would pass Map's width.
            var lastElement = _ComponentsMapLocation.Last();

            int X = _MapTopLeftCoordinatesCache.Value.X;
            int Y = _MapTopLeftCoordinatesCache.Value.Y;

            // When the last placement already overflows both Map's width and height, placement
            // restarts at the image corner, so later icons can land on earlier ones.
            if ((this.Map.Width - lastElement.Key.X - item.Size.Width < 0) &&
                (this.Map.Height - lastElement.Key.Y - item.Size.Height < 0))
                return new Point(_MapTopLeftCoordinatesCache.Value.X,
                                 _MapTopLeftCoordinatesCache.Value.Y);

            // Example: Map 800x600, last key (760,100) and a 42x42 icon: 800-760-42 = -2 passes
            // the width, while 600-100-42 does not pass the height, giving (image X, 142).
            bool isPassedWidth = (this.Map.Width - lastElement.Key.X - item.Size.Width < 0);
            bool isPassedHeight = (this.Map.Height - lastElement.Key.Y - item.Size.Height < 0);

            //Update X:
            if (isPassedWidth)
                X = _MapTopLeftCoordinatesCache.Value.X;
            else
                X = lastElement.Key.X + item.Size.Width;

            //Update Y
            if (isPassedHeight)
                Y = _MapTopLeftCoordinatesCache.Value.Y;
            else if (isPassedWidth)
                Y = lastElement.Key.Y + item.Size.Height;
            else
                Y = lastElement.Key.Y;

            return new Point(X, Y);
        }

        /// <summary>
        /// This and the other wrappers call the __thread method directly on the UI thread and
        /// otherwise marshal it with Invoke, which blocks the caller until the UI thread has run
        /// it.
        /// </summary>
        private void LoadMap(object SelectedComponent)
        {
            if (this.InvokeRequired)
                this.Invoke(new LoadMap__delegate(LoadMap__thread), new object[] { SelectedComponent });
            else
                LoadMap__thread(SelectedComponent);
        }

        /// <summary>
        /// SelectedComponent is only checked for null; the component actually shown comes from the
        /// tree's focused node. The map image is chosen by record type: a server clears it, a site
        /// uses its own image, and a device uses its parent's image when that parent is a site.
        /// </summary>
        private void LoadMap__thread(object SelectedComponent)
        {
            if (SelectedComponent == null)
            {
                _SelectedNode = null;
                return;
            }

            // Stays empty for a root node, in which case the parent lookup for a device uses an
            // empty name.
            string parentCompPhysicalName = string.Empty;

            _SelectedNode = mainTreeList.GetFocusedComponent();

            if (_SelectedNode == null || _SelectedNode.Tag == null)
                return;

            //Get full path - site and server
            // Get the physical name of the component we want to load (the one we just clicked)
            var compPhysicalName = (string)_SelectedNode.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());
            TreeListNode comp = _SelectedNode.ParentNode;
            // if this component has a parent, get the parent physical name
            if (comp != null)
                parentCompPhysicalName = (string)comp.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

            // Get the physical name of the server the component belongs to
            var serverPhysicalName = (string)_SelectedNode.RootNode.GetValue(
                ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

            SolsaVelRecord selectedComponent = null;
            SolsaVelRecord parent = null;

            // Try getting the component and the parent from the repository
            if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, compPhysicalName, out selectedComponent))
            {
                // Icons from the previous selection are dropped as soon as the component is found,
                // before the new image is chosen.
                Map.Controls.Clear();

                if (selectedComponent is SolsaVelServerRecord)
                {
                    Map.Image = null;
                    SetImageDisplayed(selectedComponent.PhysicalName, null);
                    return;
                }

                if (selectedComponent is SolsaVelSiteRecord)
                {
                    try
                    {
                        // get the table component from the repository
                        byte[] bmp = GetComponentImage(selectedComponent);

                        if (bmp != null)
                        {
                            // The stream is left open because Image.FromStream needs it for as
                            // long as the image is used.
                            MemoryStream ms = new MemoryStream(bmp);
                            Map.Image = Image.FromStream(ms);
                            // The unfaded image is kept before the cached opacity is applied, so
                            // later brightness changes start from the original.
                            SetImageDisplayed(selectedComponent.PhysicalName, Map.Image);
                            // Passing 0 with isExternalOperation false reuses a cached level when
                            // one exists and otherwise leaves the image fully opaque.
                            Map.Image = SetImageOpacityLevel(selectedComponent.PhysicalName, Map.Image, (float)0, false);
                            Map.BackgroundImage = null;
                        }
                        else
                        {
                            Map.Image = null;
                            // Without a map image the placeholder background is shown, and
                            // LoadMapItems__thread returns early because Map.Image is null, so no
                            // icons appear.
                            Map.BackgroundImage = FENROBEX.Client.Winform.Properties.Resources.AddSiteMsg;
                            SetImageDisplayed(selectedComponent.PhysicalName, null);
                        }


                        //Set the current map site id
                        _SelectedSitePhysicalName = selectedComponent.PhysicalName;

                    }
                    catch (ArgumentNullException)
                    {
                        // Only ArgumentNullException is caught and logged at debug level; other
                        // exceptions from the request or the image decoding reach the caller.
                        Globals.Log.Report(LogType.Debug,
                            "Failed to load map for site " + selectedComponent.PhysicalName, "system");
                    }

                    // Zoom mode is what CalculateMapImageSizeAndLocation assumes when it fits the
                    // image inside the control with its aspect ratio kept.
                    Map.Properties.SizeMode = PictureSizeMode.Zoom;
                    return;
                }

                // A device whose parent is not found or is not a site leaves the previous image in
                // place, with its icons already cleared above.
                if (selectedComponent is SolsaVelNodeRecord)
                {
                    // if the component is a device, get its parent
                    if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, parentCompPhysicalName, out parent) && parent is SolsaVelSiteRecord)
                    {
                        try
                        {
                            // get the related table component from the repository
                            byte[] bmp = GetComponentImage(parent);

                            if (bmp != null)
                            {
                                MemoryStream ms = new MemoryStream(bmp);
                                Map.Image = Image.FromStream(ms);
                                SetImageDisplayed(selectedComponent.PhysicalName, Map.Image);
                                Map.Image = SetImageOpacityLevel(parent.PhysicalName, Map.Image, (float)0, false);
                                Map.BackgroundImage = null;
                            }
                            else
                            {
                                Map.Image = null;
                                Map.BackgroundImage = FENROBEX.Client.Winform.Properties.Resources.AddSiteMsg;
                                SetImageDisplayed(selectedComponent.PhysicalName, null);
                            }

                        }
                        catch (ArgumentNullException)
                        {
                            Globals.Log.Report(LogType.Debug,
                                "Failed to load map for site " + parent.PhysicalName, "system");
                        }

                        Map.Properties.SizeMode = PictureSizeMode.Zoom;
                    }
                }

            }
        }
        private void LoadMapItems()
        {
            if (this.InvokeRequired)
                this.Invoke(new LoadMapItems__delegate(LoadMapItems__thread));
            else
                LoadMapItems__thread();
        }

        /// <summary>
        /// Rebuilds the icons for the site related to _SelectedNode: the site itself, a device's
        /// site parent, or, when a device's parent is another device, the site returned by
        /// GetComponentSiteRelation. Each local component becomes a PictureEdit placed from a
        /// stored point or from its X1/Y1 relations, and eMapItemSelected is raised at the end.
        /// </summary>
        private void LoadMapItems__thread()
        {
            //Clear map
            ClearMap();

            //Image was not loaded yet
            if (Map.Image == null)
                return;

            // This is the node LoadMap__thread last recorded, which is why the handlers call
            // LoadMap before this method.
            TreeListNode node = _SelectedNode;
            if (node == null)
                return;

            //Get full path - site and server
            var compPhysicalName = (string)node.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());
            string parentCompPhysicalName = string.Empty;

            if (node.ParentNode != null)
                parentCompPhysicalName = (string)node.ParentNode.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

            var serverPhysicalName = (string)node.RootNode.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

            SolsaVelRecord selectedComponent = null;
            SolsaVelRecord selectedParent = null;

            // The lookup results are not checked; a failed lookup leaves the record null, and the
            // type tests below then return without drawing.
            FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, compPhysicalName, out selectedComponent);
            FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, parentCompPhysicalName, out selectedParent);

            IEnumerable<RequestComponentInfo> components = null;
            SolsaVelSiteRecord repositoryComponent = null;

            if (selectedComponent is SolsaVelSiteRecord)
            {
                repositoryComponent = (selectedComponent as SolsaVelSiteRecord);
                // The values of the site's LocalComponents supply the icons, and their order sets
                // the order of automatic placement.
                components = repositoryComponent.LocalComponents.Values;
            }
            else if (selectedComponent is SolsaVelNodeRecord)
            {
                if (selectedParent is SolsaVelSiteRecord)
                {
                    repositoryComponent = (SolsaVelSiteRecord)selectedParent;
                    components = repositoryComponent.LocalComponents.Values;
                }
                else if (selectedParent is SolsaVelNodeRecord)
                {
                    //For the SMS
                    repositoryComponent = FENROBEXRepository.Instance.GetComponentSiteRelation(serverPhysicalName, compPhysicalName);
                    // A device with no site relation draws nothing.
                    if (repositoryComponent == null) return;
                    components = repositoryComponent.LocalComponents.Values;
                }
                else
                    return;
            }
            else
                return;

            //Create the image and set its location
            foreach (RequestComponentInfo tableComponent in components)
            {
                //Create the picture box
                PictureEdit pictureBox = new PictureEdit();
                // The Tag object ties the icon back to its component, site and server for the
                // drag, drop, resize and click handlers.
                ItemComponents itemComponent = new ItemComponents();

                itemComponent.ComponentInfo = tableComponent;
                itemComponent.ItemPhysicalName = tableComponent.PhysicalName;
                itemComponent.ParentPhysicalName = repositoryComponent.PhysicalName;
                itemComponent.ServerPhysicalName = serverPhysicalName;
                pictureBox.Tag = itemComponent;
                pictureBox.BackColor = Color.Transparent;
                pictureBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
                pictureBox.Properties.ShowMenu = false;
                // Stretch keeps the icon image filling its box, which is the image size plus 10
                // pixels on each axis, so a W by H image gets a W+10 by H+10 box.
                pictureBox.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Stretch;
                pictureBox.ToolTip = tableComponent.VirtualName;

                // set the image and rectangle size based on the component type
                switch (tableComponent.ComponentType)
                {
                    case SolsaVelType.Generator:
                        pictureBox.Image = FENROBEX.Client.Winform.Properties.Resources.G4k_32x321;
                        pictureBox.Size = new Size(pictureBox.Image.Width + 10, pictureBox.Image.Height + 10);

                        // Only generator icons are highlighted when they match the selected
                        // component; every other type uses the site icon without highlight.
                        if (tableComponent.PhysicalName == compPhysicalName)
                            pictureBox.BackColor = Color.Yellow;

                        break;
                    default:
                        pictureBox.Image = FENROBEX.Client.Winform.Properties.Resources.Site_32x321;
                        pictureBox.Size = new Size(pictureBox.Image.Width + 10, pictureBox.Image.Height + 10);
                        break;
                }

                //Set initial location based on relations:
                double xLocation = 0;
                double yLocation = 0;

                //Make sure we know the dimentions of the image on the map
                if (!_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue)
                    CalculateMapImageSizeAndLocation();

                // A stored point wins over the relations, so an icon dropped or auto-placed
                // earlier keeps that point. Otherwise, with the image drawn at (200,0) in 400x400,
                // X1 0.5 and Y1 0.25 give (400,100).
                if (!IsItemExistsInItemLocationMap(tableComponent.PhysicalName, out xLocation, out yLocation))
                {
                    xLocation = _MapTopLeftCoordinatesCache.Value.X +
                                    (_MapImageSizeCache.Value.Width * tableComponent.X1);
                    yLocation = _MapTopLeftCoordinatesCache.Value.Y +
                                    (_MapImageSizeCache.Value.Height * tableComponent.Y1);

                    // A negative or NaN result falls back to the image's corner on that axis.
                    if (xLocation < 0 || double.IsNaN(xLocation))
                        xLocation = _MapTopLeftCoordinatesCache.Value.X;

                    if (yLocation < 0 || double.IsNaN(yLocation))
                        yLocation = _MapTopLeftCoordinatesCache.Value.Y;

                    // An icon sitting exactly on the image corner, which is where relations of 0
                    // put it, is treated as unplaced and gets the next free slot; that slot is
                    // recorded so the next unplaced icon steps past it.
                    if (xLocation == _MapTopLeftCoordinatesCache.Value.X &&
                        yLocation == _MapTopLeftCoordinatesCache.Value.Y)
                    {
                        //Calculate the next available location, so items won't overlap
                        Point newLocation = GetItemNextAvailableLocation(pictureBox);
                        xLocation = newLocation.X;
                        yLocation = newLocation.Y;
                        //Update initial location
                        Dictionary<string, Size> newMapEntry = new Dictionary<string, Size>();
                        newMapEntry.Add(tableComponent.PhysicalName, pictureBox.Size);
                        // The indexer is used, so an existing entry at the same point under
                        // PointComparer is overwritten instead of throwing as Add would.
                        _ComponentsMapLocation[newLocation] = newMapEntry;
                    }
                }

                // The doubles are truncated to whole pixels here.
                pictureBox.Location = new Point((int)xLocation, (int)yLocation);

                //Set initial item's anchoring based on its relative location 

                pictureBox.Anchor = CheckItemLocation(Map, pictureBox);

                // These handlers start drags and, when dragging is off, turn a click into a tree
                // selection.
                pictureBox.MouseDown += new MouseEventHandler(item_MouseDown);
                pictureBox.MouseMove += new MouseEventHandler(item_MouseMove);
                pictureBox.GiveFeedback += new GiveFeedbackEventHandler(item_GiveFeedback);
                
                AddItemToMap(pictureBox);
            }

            SolsaVelRecord parent_ = null;

            // The parent is looked up again for the event; when it is not found, subscribers
            // receive null as the parent.
            if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, parentCompPhysicalName, out parent_))
                NotifyMapItemSelected(selectedComponent, parent_);
            else
                NotifyMapItemSelected(selectedComponent, null);
        }

        private void ClearMap()
        {
            if (this.InvokeRequired)
                this.Invoke(new ClearMap__delegate(ClearMap__thread));
            else
                ClearMap__thread();
        }

        private void ClearMap__thread()
        {
            Map.Controls.Clear();
        }


        private void AddItemToMap(Control item)
        {
            if (this.InvokeRequired)
                this.Invoke(new AddItemToMap__delegate(AddItemToMap__thread), new object[] { item });
            else
                AddItemToMap__thread(item);
        }

        private void AddItemToMap__thread(Control item)
        {
            Map.Controls.Add(item);
        }

        private void UpdateControlSize(Control control, Size size)
        {
            if (this.InvokeRequired)
                this.Invoke(new UpdateControlSize__delegate(UpdateControlSize__thread), new object[] { control, size });
            else
                UpdateControlSize__thread(control, size);
        }

        /// <summary>
        /// Only TextEdit controls are written and others are ignored; the text looks like "H: 643,
        /// W: 784".
        /// </summary>
        private void UpdateControlSize__thread(Control control, Size size)
        {
            if (control is TextEdit)
                ((TextEdit)control).Text = "H: " + size.Height + ", W: " + size.Width;
        }

        private void UpdateControlLocation(Control control, Point point)
        {
            if (this.InvokeRequired)
                this.Invoke(new UpdateControlLocation__delegate(UpdateControlLocation__thread), new object[] { control, point });
            else
                UpdateControlLocation__thread(control, point);
        }

        /// <summary>
        /// Same pattern for points, giving text such as "X: 120, Y: 45" in the mouse location box.
        /// </summary>
        private void UpdateControlLocation__thread(Control control, Point point)
        {

            if (control is TextEdit)
                ((TextEdit)control).Text = "X: " + point.X + ", Y: " + point.Y;
        }

        /// <summary>
        /// Rebuilds the map context menu on each right-click with a single entry that empties the
        /// icon location map, then shows the menu.
        /// </summary>
        private void OnMapContextMenuClicked()
        {
            ToolStripMenuItem clearCache = null;

            mapContextMenu.Items.Clear();

            clearCache = new ToolStripMenuItem("Clear items location cache", null, new EventHandler(clearItemsLocationMapToolStripMenuItem_Click));
            if (!mapContextMenu.Items.Contains(clearCache))
                mapContextMenu.Items.Add(clearCache);

            mapContextMenu.Visible = true;
        }

        /// <summary>
        /// Brightness is given in tenths: 7 becomes 0.7, which SetImageOpacity turns into 30%
        /// alpha. It starts from the unfaded _SiteImageDisplayed and passes isExternalOperation
        /// true, so the new level replaces any cached one. With no site loaded only the debug text
        /// changes.
        /// </summary>
        public void SetMapBrightness(int brightnessLevel)
        {
            float newLevel = (float)(brightnessLevel / 10d);

            txtMapSize.Text = newLevel.ToString();

            if (!string.IsNullOrEmpty(_SelectedSitePhysicalName))
                Map.Image = SetImageOpacityLevel(_SelectedSitePhysicalName, _SiteImageDisplayed, newLevel, true);
        }

        /// <summary>
        /// Zoom factors are zoomLevel divided by the original image's width and height: 400 on an
        /// 800x600 image gives 0.5 and about 0.667. A zoom level of 0 makes ZoomImage restore icon
        /// positions and return the original image.
        /// </summary>
        public void SetMapZooming(int zoomLevel)
        {
            if (_SiteImageDisplayed == null)
                return;

            txtContainerSize.Text = zoomLevel.ToString();

            if (Map.Image == null)
                return;

            //Make sure we have the correct map size
            if (!_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue)
                CalculateMapImageSizeAndLocation();

            // Determine zoom
            float xFactor = (float)zoomLevel / (float)_SiteImageDisplayed.Width;
            float yFactor = (float)zoomLevel / (float)_SiteImageDisplayed.Height;

            txtMapSize.Text = xFactor.ToString();

            if (xFactor > 0 || yFactor > 0)
                Map.Properties.SizeMode = PictureSizeMode.Zoom;
            else
                Map.Properties.SizeMode = PictureSizeMode.Zoom;

            // Zooms from the stored original image, so each call starts from the same source
            // whatever earlier zoom or brightness calls did.
            Map.Image = ZoomImage(Map, _SiteImageDisplayed, xFactor, yFactor);
        }

        //This method should be used externally to change selection across all views (i.e. from the main image panel)
        public void SetSelectedComponent(string physicalName)
        {
            mainTreeList.SetSelectedComponent(physicalName);
        }

        #region Event Handlers

        /// <summary>
        /// On resize the drawn image rectangle moves, so both caches and all stored placements are
        /// dropped and every icon is repositioned from its X1/Y1 relations; icons whose relations
        /// put them on the image corner get fresh automatic slots.
        /// </summary>
        private void Map_SizeChanged(object sender, EventArgs e)
        {
            double newY = 0;
            double newX = 0;

            if (Map.Image == null)
                return;

            _MapTopLeftCoordinatesCache = null;
            _MapImageSizeCache = null;

            // Points recorded by drops are discarded here, and icons follow their relations from
            // now on, which drops also update.
            _ComponentsMapLocation.Clear();

            //Calculate map image size again
            CalculateMapImageSizeAndLocation();

            //Update all items on the map
            foreach (Control item in Map.Controls)
            {
                // Every child is an icon added by LoadMapItems__thread with an ItemComponents Tag;
                // any other child would make itemComponent null here.
                ItemComponents itemComponent = item.Tag as ItemComponents;

                //Calculates new location based on new map image + size:
                double xLocation = _MapTopLeftCoordinatesCache.Value.X +
                                    (_MapImageSizeCache.Value.Width * itemComponent.ComponentInfo.X1);
                double yLocation = _MapTopLeftCoordinatesCache.Value.Y +
                                    (_MapImageSizeCache.Value.Height * itemComponent.ComponentInfo.Y1);

                if (xLocation == _MapTopLeftCoordinatesCache.Value.X &&
                        yLocation == _MapTopLeftCoordinatesCache.Value.Y)
                {
                    // Same automatic placement as in LoadMapItems__thread, with slots counted from
                    // empty because the map was cleared above.
                    Point newLocation = GetItemNextAvailableLocation((PictureEdit)item);
                    xLocation = newLocation.X;
                    yLocation = newLocation.Y;

                    Dictionary<string, Size> newMapEntry = new Dictionary<string, Size>();
                    newMapEntry.Add(itemComponent.ItemPhysicalName, item.Size);

                    _ComponentsMapLocation[newLocation] = newMapEntry;
                }

                item.Location = new Point((int)xLocation, (int)yLocation);

                //Update item position based on new map size:
                item.Anchor = CheckItemLocation(Map, item);
            }

            //Debug messages:
            UpdateControlSize(txtContainerSize, Map.Size);

            Size mapImageSize = new Size((int)newX, (int)newY);
            UpdateControlSize(txtMapSize, mapImageSize);
            UpdateControlSize(txtImageSize, Map.Image.Size);
        }

        /// <summary>
        /// Re-raised to this control's subscribers; NotifyContextMenuItemActivated passes this
        /// container as the sender.
        /// </summary>
        void mainTreeList_eContextMenuItemActivated(object Sender, ucMainTreeList.ColumnOperations Op, List<object> SelectedComponents)
        {
            NotifyContextMenuItemActivated(Sender, Op, SelectedComponents);
        }

        void mainTreeList_eTreeChanged()
        {
            NotifyTreeChanged();
        }

        /// <summary>
        /// When the tree finishes loading, icons are rebuilt for the node LoadMap last recorded.
        /// </summary>
        void mainTreeList_eTreeLoadFinished()
        {
            LoadMapItems();
        }

        /// <summary>
        /// LoadMap has to run before LoadMapItems: it sets _SelectedNode and Map.Image, which
        /// LoadMapItems__thread reads. LoadMap__thread only null-checks the list itself.
        /// </summary>
        private void mainTreeList_eComponentSelectionChanged(List<object> SelectedComponents)
        {
            if (SelectedComponents == null || SelectedComponents.Count == 0)
                return;

            LoadMap(SelectedComponents);
            LoadMapItems();
        }

        void mainTreeList_eComponentFocusChanged(object FocusedComponent)
        {
            // Same order as for selection changes, for a single focused component.
            if (FocusedComponent == null) return;

            LoadMap(FocusedComponent);
            LoadMapItems();
        }

        /// <summary>
        /// Map is the sender and the dragged icon arrives as drag data. New coordinates are saved
        /// only when the icon's parent is a site record: X1/Y1 from the clamped relations and X2/Y2
        /// as 0. A failed save shows a message box and leaves the location map unchanged.
        /// </summary>
        private void Map_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data == null || e.Effect == DragDropEffects.None)
                return;

            PictureEdit itemSource = sender as PictureEdit;

            if (itemSource == null)
                return;

            PictureEdit imageToMove = (PictureEdit)e.Data.GetData(typeof(PictureEdit));

            // Layout is suspended during the update and resumed in finally, so an exception from
            // the repository call still restores layout.
            SuspendLayout();
            try
            {
                // Get the tag 
                if (imageToMove.Tag is ItemComponents)
                {
                    string itemPhysicalName = ((ItemComponents)imageToMove.Tag).ItemPhysicalName;
                    string parentPhysicalName = ((ItemComponents)imageToMove.Tag).ParentPhysicalName;
                    string serverPhysicalName = ((ItemComponents)imageToMove.Tag).ServerPhysicalName;

                    //Update location:
                    SolsaVelRecord comp;

                    if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, parentPhysicalName, out comp)
                        && comp is SolsaVelSiteRecord)
                    {
                        // Drag coordinates are in screen space; PointToClient converts them to Map
                        // client coordinates, the space the image rectangle caches use.
                        Point newComponentLocation = itemSource.PointToClient(new Point(e.X, e.Y));

                        double xRel;
                        double yRel;

                        // Moves the icon to the clamped point and updates its ComponentInfo; xRel
                        // and yRel come back as the values to save.
                        CalculateControlNewLocationWithAdjustments(imageToMove, newComponentLocation,
                                                                        out xRel, out yRel);

                        //Update Repository
                        Dictionary<string, object> componentToUpdate = new Dictionary<string, object>();
                        componentToUpdate.Add("PhysicalName", itemPhysicalName);
                        componentToUpdate.Add("X1", xRel);
                        componentToUpdate.Add("Y1", yRel);
                        componentToUpdate.Add("X2", 0d);
                        componentToUpdate.Add("Y2", 0d);

                        if (!((SolsaVelSiteRecord)comp).UpdateComponentCoordinates(componentToUpdate))
                            MessageBox.Show("Failed to update coordinates");
                        else
                        {
                            //If saving succeeded, update item location Map
                            UpdateItemLocationMap(newComponentLocation, itemPhysicalName, imageToMove.Size);
                        }
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Runs repeatedly while dragging over Map and moves the icon live to the clamped cursor
        /// position; the Move effect is granted for any data.
        /// </summary>
        private void Map_DragOver(object sender, DragEventArgs e)
        {
            // Allow move
            e.Effect = DragDropEffects.Move;

            // Create a valid destination location
            PictureEdit itemSource = sender as PictureEdit;

            if (itemSource == null)
                return;

            PictureEdit imageToMove = (PictureEdit)e.Data.GetData(typeof(PictureEdit));

            if (imageToMove == null)
                return;

            Point newPoint = itemSource.PointToClient(new Point(e.X, e.Y));

            double xRel;
            double yRel;

            CalculateControlNewLocationWithAdjustments(imageToMove, newPoint, out xRel, out yRel);

            // Writes the cursor's Map client point to the hidden debug panel.
            UpdateControlLocation(txtMouseLocation, newPoint);
        }

        /// <summary>
        /// Cross cursor while a move is allowed, default cursor otherwise.
        /// </summary>
        private void item_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Give the user some visual feedback
            if ((e.Effect & DragDropEffects.Move) == DragDropEffects.Move)
                Cursor.Current = Cursors.Cross;
            else
                Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// A drag starts only with the left button held, dragging enabled, a recorded press point,
        /// and more than 5 pixels of movement on either axis; moving from (10,10) to (13,17) gives
        /// dy 7 and starts it.
        /// </summary>
        private void item_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            if (!_AllowItemsDragNDrop || _MouseSourcePoint == Point.Empty)
                    return;

            // See how much the mouse has moved
            int dx = Math.Abs(e.X - _MouseSourcePoint.X);
            int dy = Math.Abs(e.Y - _MouseSourcePoint.Y);

            // DoDragDrop blocks until the drop completes or is cancelled; the icon itself is the
            // drag data that Map_DragOver and Map_DragDrop read back.
            if (dx > 5 || dy > 5)
            {
                // Get the object being dragged

                PictureEdit imageToDrag = (PictureEdit)sender;

                // Start the drag
                imageToDrag.DoDragDrop(imageToDrag, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Records the press point for the drag threshold. With dragging disabled, a click selects
        /// the icon's component in the tree and raises eMapItemSelected with that component and the
        /// record of its tree parent, both found by the names in the tree nodes.
        /// </summary>
        private void item_MouseDown(object sender, MouseEventArgs e)
        {
            //Save the starting point for future items moving
            _MouseSourcePoint = new Point(e.X, e.Y);

            PictureEdit imageToMove = sender as PictureEdit;

            // Every icon carries the ItemComponents Tag set in LoadMapItems__thread.
            string physicalName = ((ItemComponents)imageToMove.Tag).ItemPhysicalName;

            if (!AllowItemsDragNDrop)
            {
                TreeListNode item = mainTreeList.SetFocusedComponent(physicalName);

                // A name not found in the tree returns without raising the event.
                if (item == null)
                    return;

                var compPhysicalName =
                       (string)item.ParentNode.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());
                var serverPhysicalName =
                       (string)item.RootNode.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

                SolsaVelRecord comp;
                SolsaVelRecord parent;

                FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, physicalName, out comp);
                FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, compPhysicalName, out parent);

                NotifyMapItemSelected(comp, parent);
            }
        }

        /// <summary>
        /// A right-click opens the cache menu only in debug mode; otherwise the menu is kept
        /// hidden.
        /// </summary>
        private void Map_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (Globals.IsDebugMode)
                    OnMapContextMenuClicked();
                else
                    mapContextMenu.Visible = false;
            } 
        }

        /// <summary>
        /// Ctrl+Alt+F12 toggles the debug panel: shown and enabled when hidden, hidden and disabled
        /// when shown; OnLoad also reads the flag.
        /// </summary>
        private void Map_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Alt && e.Control && e.KeyCode.ToString() != "ControlKey" && e.KeyCode == Keys.F12)
            {
                if (!_IsBottomPanelVisible)
                {
                    _IsBottomPanelVisible = true;
                    this.bottomDockPanel.Enabled = true;

                    this.bottomDockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
                }
                else
                {
                    _IsBottomPanelVisible = false;
                    this.bottomDockPanel.Enabled = false;
                    this.bottomDockPanel.Visibility =
                               DevExpress.XtraBars.Docking.DockVisibility.Hidden;
                }
            }
        }

        /// <summary>
        /// After emptying, the next icon load places icons from their X1/Y1 relations and
        /// recomputes automatic slots.
        /// </summary>
        private void clearItemsLocationMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _ComponentsMapLocation.Clear();
        }
        #endregion Event Handlers

        #region ContextMenu raiser
        /// <summary>
        /// Raised after the icons are rebuilt, and on icon clicks when dragging is off; the parent
        /// may be null.
        /// </summary>
        public delegate void NotifyMapItemSelected__delegate(SolsaVelRecord comp, SolsaVelRecord parent);
        public event NotifyMapItemSelected__delegate eMapItemSelected;

        void NotifyMapItemSelected(SolsaVelRecord comp, SolsaVelRecord parent)
        {
            if (eMapItemSelected != null)
                eMapItemSelected(comp, parent);
        }
        #endregion ContextMenu raiser

        #region TreeChanged raiser
        public delegate void NotifyTreeChanged__delegate();
        public event NotifyTreeChanged__delegate eTreeChanged;

        void NotifyTreeChanged()
        {
            if (eTreeChanged != null)
                eTreeChanged();
        }
        #endregion TreeChanged raiser

        #region ContextMenuItemActivated
        public delegate void ContextMenuItemActivatedHandler(Object Sender, ucMainTreeList.ColumnOperations Op, List<object> SelectedComponents);
        public event ContextMenuItemActivatedHandler eContextMenuItemActivated;
        /// <summary>
        /// The incoming Sender is replaced by this container when the event is raised.
        /// </summary>
        protected void NotifyContextMenuItemActivated(Object Sender, ucMainTreeList.ColumnOperations Op, List<object> SelectedComponents)
        {
            if (eContextMenuItemActivated != null)
                eContextMenuItemActivated(this, Op, SelectedComponents);
        }
        #endregion ContextMenuItemActivated

        #region OpacityLevelChanged raiser
        /// <summary>
        /// Raised with the cached level in tenths when a stored opacity is reapplied to a loaded
        /// image.
        /// </summary>
        public delegate void NotifyOpacityLevelChanged__delegate(string physicalName, int opacityLevel);
        public event NotifyOpacityLevelChanged__delegate eOpacityLevelChanged;

        private void NotifyOpacityLevelChanged(string physicalName, int opacityLevel)
        {
            if (eOpacityLevelChanged != null)
                eOpacityLevelChanged(physicalName, opacityLevel);
        }
        #endregion OpacityLevelChanged raiser
    }
}
