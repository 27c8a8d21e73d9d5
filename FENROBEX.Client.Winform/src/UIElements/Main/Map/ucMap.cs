/*
 * Shows a site's map image with one icon per site component laid over it, and lets the user select
 * icons or drag them to new spots. LoadData calls LoadMap, which decodes the site's map bytes (or
 * the parent site's, for a node) into peMap and fades it with any cached opacity. It then calls
 * LoadMapItems, which builds an icon for each site component and places it from the component's
 * relative X1/Y1 inside the letterboxed image rectangle that CalculateMapImageSizeAndLocation
 * caches. Drops store new relative coordinates on the site record, and resizes recompute the
 * rectangle and re-place every icon. Brightness and zoom are always rebuilt from the untouched
 * _SiteImageDisplayed, and each __thread method is reached through a wrapper that marshals onto
 * the UI thread with Invoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using System.IO;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Drawing;
using System.Drawing.Imaging;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Utils;
using System.Collections;

namespace FENROBEX.Client.Winform.UIElements.Main.Map
{
#region struct, enum
	public partial class ucMap : UserControl
	{
		#region class ItemComponents
		/// <summary>
		/// Stored in the Tag of each map icon, so drag, drop, click and resize handlers can get
		/// from the control back to its component and to the site that owns the map.
		/// </summary>
		private class ItemComponents
		{
			/// <summary>
			/// Its X1/Y1 hold the icon's position as fractions of the displayed image's width and
			/// height, and CalculateControlNewLocationWithAdjustments overwrites them while
			/// dragging.
			/// </summary>
			public RequestComponentInfo componentInfo;
			public string				itemPhysicalName;
			public string				parentPhysicalName;
		}
		#endregion

		#region class PointComparer
		/// <summary>
		/// Orders the keys of _ComponentsMapLocation so that Last() returns the most recently
		/// filled auto-layout slot.
		/// </summary>
		private class PointComparer : IComparer<Point>
		{
			#region IComparer<Point> Members

			/// <summary>
			/// Checked case by case, every branch gives the same result as comparing Y first and
			/// then X, so points sort row by row from top to bottom and left to right within a row.
			/// For example, (50,10) sorts before (5,20), and (5,20) sorts before (50,20).
			/// </summary>
			int IComparer<Point>.Compare( Point Point1, Point Point2 )
			{
				//both coordinates are equal
				if ( Point1.X == Point2.X && Point1.Y == Point2.Y )
					return 0;

				//handle the case that both x and y are lower
				if ( Point1.X < Point2.X && Point1.Y < Point2.Y )
					return -1;

				//handle the case that x is lower and y is higher
				if ( Point1.X < Point2.X && Point1.Y > Point2.Y )
					return 1;

				//handle the case that x is higher and y is lower
				if ( Point1.X > Point2.X && Point1.Y < Point2.Y )
					return -1;

				//otherwise order by y, then by x
				else return Point1.Y != Point2.Y ? Point1.Y.CompareTo( Point2.Y ) : Point1.X.CompareTo( Point2.X );
			}	
			#endregion
		}

		#endregion
	}
#endregion

#region delegates
  public partial class ucMap : UserControl
  {
    /// <summary>
    /// These public delegates are the signatures of the events this control raises to its host.
    /// </summary>
    public delegate void ContextMenuItemActivatedHandler( object Sender, ucMainTreeList.ColumnOperations Op, List<object> SelectedComponents );
    public delegate void NotifyMapItemSelected__delegate( SolsaVelRecord comp, SolsaVelRecord parent );
    public delegate void NotifyMapUnlockedHandler( bool locked );
    public delegate void NotifyOpacityLevelChanged__delegate( string physicalName, int opacityLevel );
    /// <summary>
    /// These private delegates wrap the __thread methods, so Invoke can run them on the thread that
    /// owns the control.
    /// </summary>
    private delegate void LoadMap__delegate( object SelectedComponent );
    private delegate void LoadMapItems__delegate();
    private delegate void ClearMap__delegate();
    private delegate void AddItemToMap__delegate( Control item );
    private delegate void UpdateControlSize__delegate( Control control, Size size );
    private delegate void UpdateControlLocation__delegate( Control control, Point point );
  }
#endregion

#region ctor, members
  public partial class ucMap : UserControl
  {
	  /// <summary>
	  /// Holds Point.Empty until the first mouse down on an icon, and item_MouseMove starts no drag
	  /// while it is empty. A press at exactly (0,0) therefore looks the same as no press.
	  /// </summary>
	  private Point										_MouseSourcePoint;
	  private TreeListNode								_SelectedNode;

    /// <summary>
    /// When false, a click on an icon selects it. When true, a left-button move starts a drag
    /// instead.
    /// </summary>
    private bool                                        _AllowItemsDragNDrop;
	  private bool										_IsBottomPanelVisible;
	  /// <summary>
	  /// Decides whether the context menu offers Unlock or Lock. It changes only through the menu
	  /// clicks and the public property.
	  /// </summary>
	  private bool										_IsMapLocked;
	  /// <summary>
	  /// The decoded map before any fading or scaling, with its Tag set to a physical name.
	  /// SetMapBrightness and SetMapZooming always start from this image, so their effects never
	  /// stack.
	  /// </summary>
	  private Image										_SiteImageDisplayed;
    /// <summary>
    /// Set only when a site, not a node, is loaded. SetMapBrightness does nothing while it is
    /// empty.
    /// </summary>
    private string                                      _SelectedSitePhysicalName;
    private List<string> _TreeSelectedComponents;
    /// <summary>
    /// Maps a pixel point to the icon names and sizes placed there, either by auto-layout or by a
    /// drop. It is cleared on every LoadData that reaches the map branch and on every resize.
    /// </summary>
    private SortedDictionary<Point, Dictionary<string, Size>> _ComponentsMapLocation;

	  /// <summary>
	  /// Keyed by physical name, holding opacity times ten, so 0.3 is stored as 3.
	  /// </summary>
	  private Dictionary<string, int>					_MapOpacityCache;
	  /// <summary>
	  /// Null means stale. Both caches are refilled together by CalculateMapImageSizeAndLocation,
	  /// and every reader recalculates when either one is null.
	  /// </summary>
	  private Point?										_MapTopLeftCoordinatesCache;
	  private Size?										_MapImageSizeCache;

	  public ucMap()
		{
		  InitializeComponent();

		  _TreeSelectedComponents = new List<string>();
			// The PointComparer is needed because Point has no ordering of its own, and a
			// SortedDictionary throws without one.
			_ComponentsMapLocation = new SortedDictionary<Point, Dictionary<string, Size>>( new PointComparer() );
		  _MapOpacityCache = new Dictionary<string, int>();

		  _SelectedSitePhysicalName = string.Empty;
      _MapTopLeftCoordinatesCache = null;
      _MapImageSizeCache = null;
		  _SelectedNode = null;
		  _IsBottomPanelVisible = false;
		  // The map starts locked, so the first context menu offers Unlock.
		  _IsMapLocked = true;

		  // Only peMap accepts drops. Icons start drags but get no drop handlers, so the drop
		  // target is always the map itself.
		  peMap.AllowDrop = true;

		  peMap.DragOver += new DragEventHandler( Map_DragOver );
		  peMap.DragDrop += new DragEventHandler( Map_DragDrop );
		}
	#endregion

  #region Events
	  public event NotifyMapItemSelected__delegate eMapItemSelected;
    protected override void OnLoad( EventArgs e )
    {
      base.OnLoad( e );

      // _IsBottomPanelVisible is false after construction, so the size and mouse panel is hidden
      // at load until Ctrl+Alt+F12 toggles it.
      if ( !_IsBottomPanelVisible )
      {
	      bottomDockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
	      bottomDockPanel.Enabled = false;
      }
    }

	  #region Notifications
	  /// <summary>
	  /// Raised with the selected component and its parent, either the tree parent after a load or
	  /// the owning site (or server) after an icon click.
	  /// </summary>
	  private void NotifyMapItemSelected( SolsaVelRecord comp, SolsaVelRecord parent )
	  {
		  if ( eMapItemSelected != null )
			  eMapItemSelected( comp, parent );
	  }

	  public event NotifyOpacityLevelChanged__delegate eOpacityLevelChanged;
	  private void NotifyOpacityLevelChanged( string physicalName, int opacityLevel )
	  {
		  if ( eOpacityLevelChanged != null )
			  eOpacityLevelChanged( physicalName, opacityLevel );
	  }

	  public event ContextMenuItemActivatedHandler eContextMenuItemActivated;
	  /// <summary>
	  /// Listeners receive this control as the sender, whatever was passed in Sender.
	  /// </summary>
	  protected void NotifyContextMenuItemActivated( object Sender, ucMainTreeList.ColumnOperations Op, List<object> SelectedComponents )
	  {
	    if ( eContextMenuItemActivated != null )
		    eContextMenuItemActivated( this, Op, SelectedComponents );
	  }

	  public event NotifyMapUnlockedHandler eMapUnlocked;
	  /// <summary>
	  /// The argument is true for Lock and false for Unlock. It is raised before _IsMapLocked
	  /// changes, so listeners still read the old value.
	  /// </summary>
	  protected void NotifyMapUnlocked( bool locked )
	  {
      if ( eMapUnlocked != null )
        eMapUnlocked( locked );
    }
	  #endregion
	#endregion

  #region Public members
    public bool AllowItemsDragNDrop
    {
      get { return _AllowItemsDragNDrop; }
      set { _AllowItemsDragNDrop = value; }
    }
    /// <summary>
    /// Column 1 of the selected node holds its physical name, and column 1 of its root node holds
    /// the server's name. The pair is looked up in the repository.
    /// </summary>
    public SolsaVelRecord SelectedComponent
    {
      get
      {
        if ( _SelectedNode == null )
          return null;

        string name = (string)_SelectedNode.GetValue( 1 );
        string serverName = (string)_SelectedNode.RootNode.GetValue( 1 );

        return FENROBEXRepository.Instance.GetComponent( serverName, name );
      }
    }
    public bool IsMapLocked
    {
      get { return _IsMapLocked; }
      set { _IsMapLocked = value; }
    }
  #endregion

  #region Methods
	  /// <summary>
	  /// Only an FENROBEX node or site selection shows a map. Any other selection clears the icons
	  /// and shows the no-map message. A null or empty list only resets the icons' highlight.
	  /// </summary>
	  public void LoadData( List<object> SelectedComponents )
    {
      // An empty selection keeps the current map and only clears the yellow highlight from every
      // icon.
      if ( SelectedComponents == null || SelectedComponents.Count == 0 )
      {
        foreach ( PictureEdit item in peMap.Controls.OfType<PictureEdit>() )
          item.BackColor = Color.Transparent;

        return;
      }

      // Only the first entry is used, and it must be a TreeListNode.
      TreeListNode node = SelectedComponents[ 0 ] as TreeListNode;
      if ( node.Tag == null || ( ( (TreeNodeType)node.Tag != TreeNodeType.FENROBEXNode &&
                                   (TreeNodeType)node.Tag != TreeNodeType.FENROBEXSite ) ||
                                   (TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer ) )
      {
        lblAddSiteMsg.BringToFront();
        peMap.Image = null;
        peMap.Properties.SizeMode = PictureSizeMode.Squeeze;
        peMap.Controls.Clear();
        return;
      }

      // Saved auto-layout slots are pixel positions for the old map, so they are dropped before a
      // new one loads.
      _ComponentsMapLocation.Clear();

      if ( SelectedComponents.Count == 0 )
        return;

      if ( SelectedComponents[ 0 ] is TreeListNode )
      {
        // The order matters, because LoadMap sets _SelectedNode and peMap.Image, and LoadMapItems
        // reads both.
        LoadMap( SelectedComponents[ 0 ] );
        LoadMapItems();
      }
    }
    public void LoadLanguage()
    {
      // Each '$' in the translation starts a new line, so "A$B" becomes two lines, each ended by
      // Environment.NewLine.
      string[] pieces = LanguagePack.Instance.Translate( "SiteBasic_Config_AddSiteMsg" ).Split( '$' );

      StringBuilder sb = new StringBuilder();
      for ( int i = 0; i < pieces.Length; i++ )
        sb.AppendLine( pieces[ i ] );

      lblAddSiteMsg.Text = sb.ToString();
    }
  #endregion

  #region Private methods
    #region Coordinates handling
    /// <summary>
    /// Whatever the layout, the result is AnchorStyles.None, so icons never follow the map by
    /// anchoring. Map_SizeChanged moves them explicitly instead.
    /// </summary>
    private AnchorStyles CheckItemLocation( Control parent, Control child )
    {
      Rectangle topLeft = new Rectangle( 0, 0, parent.Width / 3, parent.Height / 3 );
      Rectangle topRight = new Rectangle( ( parent.Width / 3 ) * 2, 0, parent.Width / 3, parent.Height / 3 );
      Rectangle bottomLeft = new Rectangle( 0, ( parent.Height / 3 ) * 2, parent.Width / 3, parent.Height / 3 );
      Rectangle bottomRight = new Rectangle( ( parent.Width / 3 ) * 2, ( parent.Height / 3 ) * 2, parent.Width / 3, parent.Height / 3 );
      Rectangle topMiddle = new Rectangle( 0, parent.Width / 3, parent.Width / 3, parent.Height / 3 );
      Rectangle bottomMiddle = new Rectangle( parent.Width / 3, ( parent.Height / 3 ) * 2, parent.Width / 3, parent.Height / 3 );
      Rectangle leftMiddle = new Rectangle( 0, parent.Height / 3, parent.Width / 3, parent.Height / 3 );
      Rectangle rightMiddle = new Rectangle( ( parent.Width / 3 ) * 2, parent.Height / 3, parent.Width / 3, parent.Height / 3 );
      Rectangle currentPoint = new Rectangle( child.Location, child.Size );

      return AnchorStyles.None;
    }
    /// <summary>
    /// Finds where Zoom mode draws the image inside peMap, letterboxed on the axis with spare room.
    /// For an 800x400 control and a 1000x1000 image, the control's ratio of 2 is above the image's
    /// ratio of 1, so the image is 400x400 at (200,0).
    /// </summary>
    private void CalculateMapImageSizeAndLocation()
    {
      double newWidth = 0;
      double newHeight = 0;
      double x = 0;
      double y = 0;

      if ( peMap.Image == null )
        return;

      Rectangle clientRect = peMap.ClientRectangle;
      // The ratio uses the client rectangle, but the sizes computed below use the full Width and
      // Height.
      double controlAspectRatio = ( (double)clientRect.Width / (double)peMap.ClientRectangle.Height );
      double imageAspectRatio = ( (double)peMap.Image.Width / (double)peMap.Image.Height );
      // The control is wider in proportion than the image, so the image fills the width and is
      // centred vertically.
      if ( controlAspectRatio < imageAspectRatio )
      {
        double imgWidth = peMap.Width;
        double imgHeight = imgWidth / imageAspectRatio;

        newWidth = (int)imgWidth;
        newHeight = (int)imgHeight;
        x = 0;
        y = ( peMap.Height - imgHeight ) / 2;
      }
      else if ( controlAspectRatio > imageAspectRatio )
      {
        double imgHeight = (double)peMap.Height;
        double imgWidth = imgHeight * imageAspectRatio;

        newWidth = (int)imgWidth;
        newHeight = (int)imgHeight;
        x = ( peMap.Width - imgWidth ) / 2;
        y = 0;
      }
      else
      {
        // When the ratios match exactly, the image's own pixel size is cached with a zero offset.
        newWidth = peMap.Image.Width;
        newHeight = peMap.Image.Height;
        x = 0;
        y = 0;
      }

      // Both caches are written together. Readers test both, so clearing either one forces a
      // recalculation.
      _MapTopLeftCoordinatesCache = new Point( (int)x, (int)y );
      _MapImageSizeCache = new Size( (int)newWidth, (int)newHeight );
    }
    #endregion

    #region Image Handling
    /// <summary>
    /// Asks the site for its SoundCard_MapScreen parameter and waits up to 30 seconds. It returns
    /// the raw bytes, or null when the response lacks that key. Comp must be a site record, or the
    /// cast throws.
    /// </summary>
    private byte[] GetComponentImage( SolsaVelRecord Comp )
    {
      List<SiteParameter> ParamList = new List<SiteParameter>();
      ParamList.Add( SiteParameter.SoundCard_MapScreen );

      // Only SoundCard_MapScreen is requested, so the response has at most that one entry.
      Dictionary<SiteParameter, object> Response =
        ( (SolsaVelSiteRecord)Comp ).GetSiteConfig( ParamList, TimeSpan.FromSeconds( 30 ) );

      object v = null;
      if ( Response.TryGetValue( SiteParameter.SoundCard_MapScreen, out v ) )
        return (byte[])v;

      return null;

    }
    /// <summary>
    /// Gives the icon's current top-left as fractions of the image rectangle. With the image at
    /// (200,0) and 400 wide, an icon at X 300 gets xRel 0.25.
    /// </summary>
    private void CalculateCurrentXYRelations( Control control, out double xRel, out double yRel )
    {
      xRel = 0;
      yRel = 0;

      PictureEdit item = control as PictureEdit;
      if ( item == null )
        return;

      if ( peMap.Image == null )
        return;

      if ( !_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue )
        CalculateMapImageSizeAndLocation();

      // A zero-sized image rectangle leaves both results at 0, so there is no division by zero.
      if ( _MapImageSizeCache.Value.Height == 0 || _MapImageSizeCache.Value.Width == 0 )
        return;

      xRel = (double)( item.Location.X - _MapTopLeftCoordinatesCache.Value.X ) / (double)_MapImageSizeCache.Value.Width;
      yRel = (double)( item.Location.Y - _MapTopLeftCoordinatesCache.Value.Y ) / (double)_MapImageSizeCache.Value.Height;
    }
    /// <summary>
    /// Returns the largest xRel that still keeps the whole icon inside the image. For a
    /// 400-pixel-wide image and a 42-pixel icon, that is (400-42)/400 = 0.895.
    /// </summary>
    private double CalculateItemXRelation( Control control, double mapCurrentWidth )
    {
      double XRelation = 0;
      
      PictureEdit item = control as PictureEdit;
      if ( item == null )
        return XRelation;

      if ( peMap.Image == null )
        return XRelation;

      XRelation = ( mapCurrentWidth - item.Width ) / mapCurrentWidth;
      return XRelation;
    }
    private double CalculateItemYRelation( Control control, double mapCurrentHeight )
    {
      double YRelation = 0;

      PictureEdit item = control as PictureEdit;
      if ( item == null )
        return YRelation;

      if ( peMap.Image == null )
        return YRelation;

      // Same as CalculateItemXRelation, but for height. It is the upper limit that
      // CalculateControlNewLocationWithAdjustments clamps yRel to.
      YRelation = ( mapCurrentHeight - item.Height ) / mapCurrentHeight;
      return YRelation;
    }
    /// <summary>
    /// Used on every DragOver and on the drop. The relations are read from the icon's location on
    /// entry, which is where the previous drag event left it, then clamped and saved into the
    /// icon's componentInfo. Only after that is the icon moved to the clamped pointer position.
    /// </summary>
    private void CalculateControlNewLocationWithAdjustments( Control control, Point newRawLocation, out double xRel, out double yRel )
    {
      xRel = 0;
      yRel = 0;

      PictureEdit item = control as PictureEdit;
      if ( item == null )
        return;

      if ( !_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue )
        CalculateMapImageSizeAndLocation();

      // The limits are computed against the cached image size, so the caches must be filled first.
      CalculateCurrentXYRelations( item, out xRel, out yRel );
      double XRelation = CalculateItemXRelation( item, _MapImageSizeCache.Value.Width );
      double YRelation = CalculateItemYRelation( item, _MapImageSizeCache.Value.Height );

      // Clamping keeps the stored fractions inside [0, max], so a reload never puts the icon
      // outside the image.
      if ( xRel < 0 )
        xRel = 0;
      if ( yRel < 0 )
        yRel = 0;
      if ( xRel > XRelation )
        xRel = XRelation;
      if ( yRel > YRelation )
        yRel = YRelation;

      ( (ItemComponents)item.Tag ).componentInfo.X1 = xRel;
      ( (ItemComponents)item.Tag ).componentInfo.Y1 = yRel;

      // The pixel clamp keeps the whole icon inside the image rectangle. With the image at
      // (200,0), 400 wide, and a 42-pixel icon, a drop at X 590 is pulled back to 558.
      if ( newRawLocation.X < _MapTopLeftCoordinatesCache.Value.X )
        newRawLocation.X = _MapTopLeftCoordinatesCache.Value.X;
      if ( newRawLocation.Y < _MapTopLeftCoordinatesCache.Value.Y )
        newRawLocation.Y = _MapTopLeftCoordinatesCache.Value.Y;
      if ( newRawLocation.X + item.Width > _MapTopLeftCoordinatesCache.Value.X + _MapImageSizeCache.Value.Width )
        newRawLocation.X = (int)( _MapTopLeftCoordinatesCache.Value.X + _MapImageSizeCache.Value.Width - item.Width );
      if ( newRawLocation.Y + item.Height > _MapTopLeftCoordinatesCache.Value.Y + _MapImageSizeCache.Value.Height )
        newRawLocation.Y = (int)( _MapTopLeftCoordinatesCache.Value.Y + _MapImageSizeCache.Value.Height - item.Height );

      item.Location = newRawLocation;
    }
    /// <summary>
    /// Matrix33 scales alpha by 1 - opacity, so the value acts as a fade amount: 0 leaves the image
    /// opaque and 1 makes it invisible. img.Tag must hold the physical name set by
    /// SetImageDisplayed, because it keys the opacity cache.
    /// </summary>
    private Image SetImageOpacity( Image img, float opacity )
    {
      if ( img == null )
        return null;

      // Stored rounded to tenths, so 0.3 is saved as 3.
      _MapOpacityCache[ (string)img.Tag ] = (int)Math.Round( opacity * 10d );

      Bitmap bmp = new Bitmap( img.Width, img.Height );
      Graphics gr = Graphics.FromImage( bmp );

      ColorMatrix matrix = new ColorMatrix();
      matrix.Matrix33 = 1.0f;
      // This second assignment is the one that takes effect, replacing the 1.0 set just above.
      matrix.Matrix33 = 1.0f - opacity;

      ImageAttributes imgAttributs = new ImageAttributes();
      imgAttributs.SetColorMatrix( matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );

      gr.DrawImage( img, new Rectangle( 0, 0, bmp.Width, bmp.Height ), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttributs );
      gr.Dispose();

      return bmp;
    }
    /// <summary>
    /// Unless the caller is an outside brightness change, a cached level for the name replaces the
    /// given opacity and is announced to listeners. For example, a cached 7 is applied as 0.7.
    /// </summary>
    private Image SetImageOpacityLevel( string physicalName, Image img, float opacity, bool isExternalOperation )
    {
      int prevOpacity;
      if ( _MapOpacityCache.TryGetValue( physicalName, out prevOpacity ) && !isExternalOperation )
      {
        NotifyOpacityLevelChanged( physicalName, prevOpacity );
        opacity = (float)( prevOpacity / 10.0d );
        return SetImageOpacity( img, opacity );
      }

      return SetImageOpacity( img, opacity );
    }
    /// <summary>
    /// Draws img into a bitmap of the same pixel size under a scale transform, so factors of 0.5
    /// fill only the top-left quarter. The icon locations on the container are scaled by the same
    /// factors.
    /// </summary>
    private Image ZoomImage( Control container, Image img, float xFactor, float yFactor )
    {
      if ( img == null )
        return null;
     
      Bitmap bmp = new Bitmap( img.Width, img.Height );
      Graphics gr = Graphics.FromImage( bmp );
     
      // A zoom level of 0, or a container with no client area, makes these zero.
      float newWidth = container.ClientSize.Width * xFactor;
      float newHeight = container.ClientSize.Height * yFactor;
      //this is a bit of a hack, but if we set the scale at 0
      //we get an exception on creating the image. Try taking
      //this if statement out to see!
      if ( newWidth == 0 || newHeight == 0 )
      {
        // In the zero case the icons are put back at their stored relative positions, and the
        // original image is returned unscaled.
        if ( container is PictureEdit )
        {
          foreach ( Control item in ( (PictureEdit)container ).Controls )
          {
            if ( !_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue )
              CalculateMapImageSizeAndLocation();

            double XCoord = _MapTopLeftCoordinatesCache.Value.X + _MapImageSizeCache.Value.Width * ( (ItemComponents)item.Tag ).componentInfo.X1;
            double YCoord = _MapTopLeftCoordinatesCache.Value.Y + _MapImageSizeCache.Value.Height * ( (ItemComponents)item.Tag ).componentInfo.Y1;

            if ( XCoord < 0 )
              XCoord = _MapTopLeftCoordinatesCache.Value.X;
            if ( YCoord < 0 )
              YCoord = _MapTopLeftCoordinatesCache.Value.Y;

            item.Location = new Point( (int)XCoord, (int)YCoord );
          }
        }
        return img;
      }
      // The transform scales the destination rectangle too. With factors of 0.5 the image occupies
      // half of each dimension.
      gr.ScaleTransform( xFactor, yFactor );
      gr.DrawImage( img, new Rectangle( 0, 0, bmp.Width, bmp.Height ), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel );
      gr.Dispose();

      // Each icon's pixel position is multiplied by the factors, so one at (300,200) moves to
      // (150,100) at 0.5. Their stored X1/Y1 do not change.
      if ( container is PictureEdit )
      {
        foreach ( Control item in ( (PictureEdit)container ).Controls )
        {
          Point newPoint = new Point();
          newPoint.X = (int)( item.Location.X * xFactor );
          newPoint.Y = (int)( item.Location.Y * yFactor );
          item.Location = newPoint;
        }
      }
      return bmp;
    }

    /// <summary>
    /// Tagging the image with the physical name lets SetImageOpacity key its cache from the image
    /// alone.
    /// </summary>
    private void SetImageDisplayed( string physicalName, Image image )
    {
      _SiteImageDisplayed = image;
      if ( image != null )
        image.Tag = physicalName;
    }
    #endregion
    #region Map Items
    /// <summary>
    /// A linear search of the map. On a hit it returns the pixel point the name was saved under,
    /// and that point is then used directly as a pixel location.
    /// </summary>
    private bool IsItemExistsInItemLocationMap( string physicalName, out double xLoc, out double yLoc )
    {
      xLoc = 0;
      yLoc = 0;

      if ( string.IsNullOrEmpty( physicalName ) )
        return false;

      if ( _ComponentsMapLocation.Count == 0 )
        return false;

      bool bRes = false;
      foreach ( KeyValuePair<Point, Dictionary<string, Size>> item in _ComponentsMapLocation )
      {
        if ( item.Value.ContainsKey( physicalName ) )
        {
          xLoc = item.Key.X;
          yLoc = item.Key.Y;
          bRes = true;
          break;
        }
      }

      return bRes;
    }
    /// <summary>
    /// A name not yet recorded is added under newPoint. Add throws ArgumentException if another
    /// entry already uses that exact point.
    /// </summary>
    private void UpdateItemLocationMap( Point newPoint, string physicalName, Size size )
    {
      double xLoc = 0;
      double yLoc = 0;
      Dictionary<string, Size> dict = new Dictionary<string, Size>();

      if ( !IsItemExistsInItemLocationMap( physicalName, out xLoc, out yLoc ) )
      {
        dict.Add( physicalName, size );
        _ComponentsMapLocation.Add( newPoint, dict );
        return;
      }

      // For a name already recorded, the entry under its old point is replaced by dict, which is
      // still empty here, and newPoint is not added.
      Point oldPoint = new Point( (int)xLoc, (int)yLoc );
      _ComponentsMapLocation[ oldPoint ] = dict;
    }
    /// <summary>
    /// Auto-layout for icons that have no stored position. Each new icon is placed right of the
    /// last sorted slot and wraps to the next row when it would cross the right edge. The top-left
    /// cache must already be filled.
    /// </summary>
    private Point GetItemNextAvailableLocation( PictureEdit item )
    {
      // The first slot is the image's top-left corner.
      if ( _ComponentsMapLocation.Count == 0 )
        return new Point( _MapTopLeftCoordinatesCache.Value.X, _MapTopLeftCoordinatesCache.Value.Y );

      // Because PointComparer sorts by Y and then X, Last() is the lowest row's rightmost slot.
      KeyValuePair<Point, Dictionary<string, Size>> lastPoint = _ComponentsMapLocation.Last();

      int x = _MapTopLeftCoordinatesCache.Value.X;
      int y = _MapTopLeftCoordinatesCache.Value.Y;

      // If the icon overflows both the right and the bottom edge, layout restarts at the top-left
      // corner.
      if ( peMap.Width - lastPoint.Key.X - item.Size.Width < 0 )
      {
        if ( peMap.Height - lastPoint.Key.Y - item.Size.Height < 0 )
          return new Point( _MapTopLeftCoordinatesCache.Value.X, _MapTopLeftCoordinatesCache.Value.Y );
      }

      // With peMap 800 wide, the last slot at (700,50) and a 42-pixel icon, 800-700-42 = 58 is not
      // negative, so the next slot is (742,50). From (770,50) the width overflows, so the icon
      // wraps to (left, 92).
      bool widthReset = peMap.Width - lastPoint.Key.X - item.Size.Width < 0;
      bool heightReset = peMap.Height - lastPoint.Key.Y - item.Size.Height < 0;

      if ( widthReset )
        x = _MapTopLeftCoordinatesCache.Value.X;
      else x = lastPoint.Key.X + item.Size.Width;

      // A row wrap moves down by one icon height. Otherwise the icon stays on the last slot's row.
      if ( heightReset )
        y = _MapTopLeftCoordinatesCache.Value.Y;
      else if ( widthReset )
        y = lastPoint.Key.Y + item.Size.Height;
      else y = lastPoint.Key.Y;

      return new Point( x, y );
    }
    #endregion
  #endregion

  #region Callbacks
	  #region Invoke methods
    /// <summary>
    /// Invoke is synchronous, so the map is loaded by the time this returns on any thread.
    /// </summary>
    private void LoadMap( object SelectedComponent )
    {
      if ( this.InvokeRequired )
      {
        Invoke( new LoadMap__delegate( LoadMap__thread ), new object[] { SelectedComponent } );
        return;
      }

      LoadMap__thread( SelectedComponent );
    }
	  /// <summary>
	  /// Sets _SelectedNode and loads the image for a site, or for a node's parent site. It also
	  /// resets the offset cache so the next calculation uses the new image, and it applies any
	  /// cached fade. Any exception is swallowed, so a failure leaves the map as it was at that
	  /// point.
	  /// </summary>
	  private void LoadMap__thread( object SelectedComponent )
	  {
      // A null selection forgets the node but leaves the current image showing.
      if ( SelectedComponent == null )
	    {
        _SelectedNode = null;
		    return;
		  }

      string parentPhysicalName = string.Empty;
      _SelectedNode = SelectedComponent as TreeListNode;

      if ( _SelectedNode == null || _SelectedNode.Tag == null )
        return;

      try
      {
        // Column 1 holds the physical name. A non-string value stops loading here, after
        // _SelectedNode has already changed.
        object physicalName = _SelectedNode.GetValue( 1 );

		    if ( !( physicalName is string ) )
			    return;

		    string serverName = (string)_SelectedNode.RootNode.GetValue( 1 );

        TreeListNode parentNode = _SelectedNode.ParentNode;
        if ( parentNode != null )
				  parentPhysicalName = (string)parentNode.GetValue( ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString() );

		    SolsaVelRecord comp;
		    SolsaVelRecord pComp;
        if ( FENROBEXRepository.Instance.TryGetComponent( serverName, (string)physicalName, out comp ) )
		    {
			    #region Clear controls from map
			    // Icons from the previous selection are removed before the new image arrives.
			    // LoadMapItems then rebuilds them.
			    peMap.Controls.Clear();
			    #endregion

			    #region Server
			    if ( comp is SolsaVelServerRecord )
			    {
				    peMap.Image = null;
				    SetImageDisplayed( comp.PhysicalName, null );
			    }
			    #endregion
			    #region Site
			    else if ( comp is SolsaVelSiteRecord )
			    {
				    try
				    {
					    // The site record holds the map bytes, and a null value means no map is
					    // configured, so the no-map message is shown.
					    byte[] buff = ( (SolsaVelSiteRecord)comp ).Map;

					    if ( buff != null )
					    {
                lblAddSiteMsg.SendToBack();

                MemoryStream ms = new MemoryStream( buff );
                peMap.Image = Image.FromStream( ms );
                SetImageDisplayed( comp.PhysicalName, peMap.Image );
                // Clearing one cache is enough, because readers recalculate when either cache is
                // null.
                _MapTopLeftCoordinatesCache = null;
					      // An opacity of 0 means no fade. A level cached earlier for this site
					      // wins over it and is reported through eOpacityLevelChanged.
					      peMap.Image = SetImageOpacityLevel( comp.PhysicalName, peMap.Image, 0, false );
					      peMap.BackgroundImage = null;
              }
              else
              {
                peMap.Image = null;
                lblAddSiteMsg.BringToFront();
                peMap.Properties.SizeMode = PictureSizeMode.Squeeze;
                SetImageDisplayed( comp.PhysicalName, null );
              }
              _SelectedSitePhysicalName = comp.PhysicalName;
				    }
				    catch ( Exception )
				    {
				      // If decoding fails, the failure is logged and ClearMap is called on the
				      // site record.
				      Globals.Log.Report( FENROBEX.Logger.LogType.Error, "Failed to load map for site " + comp.PhysicalName, "system" );
					    ( (SolsaVelSiteRecord)comp ).ClearMap();
				    }

            // This runs after the whole try block, so Zoom is set even on the no-map path.
            peMap.Properties.SizeMode = PictureSizeMode.Zoom;
			    }
			    #endregion
			    #region Node
			    else if ( comp is SolsaVelNodeRecord )
			    {
            // A node shows its parent's map only when the parent is a site. Other parents leave
            // the cleared map as it is.
            if ( FENROBEXRepository.Instance.TryGetComponent( serverName, parentPhysicalName, out pComp ) )
				    {
              if ( pComp is SolsaVelSiteRecord)
					    {
						    try
						    {
							    byte[] buff = ( (SolsaVelSiteRecord)pComp ).Map;

							    if ( buff != null )
							    {
                    lblAddSiteMsg.SendToBack();

                    MemoryStream ms = new MemoryStream( buff );
                    peMap.Image = Image.FromStream( ms );
                    SetImageDisplayed( comp.PhysicalName, peMap.Image );
                    _MapTopLeftCoordinatesCache = null;

                    peMap.Image = SetImageOpacityLevel( pComp.PhysicalName, peMap.Image, 0, false );
								    peMap.BackgroundImage = null;
							    }
							    else
							    {
                    lblAddSiteMsg.BringToFront();
								    peMap.Image = null;
                    peMap.Properties.SizeMode = PictureSizeMode.Squeeze;
                    SetImageDisplayed( comp.PhysicalName, null );
							    }
						    }
                catch ( Exception )
						    {
                  Globals.Log.Report( FENROBEX.Logger.LogType.Error, "Failed to load map for site " + pComp.PhysicalName, "system" );
							    ( (SolsaVelSiteRecord)pComp ).ClearMap();
						    }

                peMap.Properties.SizeMode = PictureSizeMode.Zoom;
              }
            }
          }
          #endregion
		    }
      }
      catch
      {
      }
	  }
	  /// <summary>
	  /// Invoke is synchronous, so the icons are on the map by the time this returns.
	  /// </summary>
	  public void LoadMapItems()
	  {
      if ( this.InvokeRequired )
      {
        Invoke( new LoadMapItems__delegate( LoadMapItems__thread ) );
	      return;
	    }

      LoadMapItems__thread();
	  }
	  /// <summary>
	  /// Builds one icon per component of the site that owns the selection and positions each icon.
	  /// It then raises eMapItemSelected. It needs peMap.Image and _SelectedNode from LoadMap, and
	  /// any exception aborts the rest silently.
	  /// </summary>
	  private void LoadMapItems__thread()
	  {
      try
      {
        // Old icons go first, so an early return leaves the map empty.
        ClearMap();

        if ( peMap.Image == null )
          return;

        TreeListNode selectedNode = _SelectedNode;
        if ( selectedNode == null )
          return;

        object physicalName = null;
        physicalName = selectedNode.GetValue( ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString() );
        string serverName = (string)selectedNode.RootNode.GetValue( ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString() );

        if ( !( physicalName is string ) )
        {
          return;
        }

        string parentPhysicalName = string.Empty;
        if ( selectedNode.ParentNode != null )
          parentPhysicalName = (string)selectedNode.ParentNode.GetValue( ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString() );

        SolsaVelRecord comp = null;
        SolsaVelRecord parentComp = null;

        FENROBEXRepository.Instance.TryGetComponent( serverName, (string)physicalName, out comp );
        FENROBEXRepository.Instance.TryGetComponent( serverName, parentPhysicalName, out parentComp );

        #region Load items
        IEnumerable<RequestComponentInfo> list = null;

        SolsaVelSiteRecord parentSite = null;
        // A site supplies its own components. A node uses its parent site, or, under another node,
        // the site the repository links it to. Anything else stops here.
        if ( comp is SolsaVelSiteRecord )
        {
          parentSite = comp as SolsaVelSiteRecord;
          list = parentSite.GetSiteComponents();
        }
        else if ( comp is SolsaVelNodeRecord )
        {
          if ( parentComp is SolsaVelSiteRecord )
          {
            parentSite = (SolsaVelSiteRecord)parentComp;
            list = parentSite.GetSiteComponents();
          }
          else if ( parentComp is SolsaVelNodeRecord )
          {
            parentSite = FENROBEXRepository.Instance.GetComponentSiteRelation( comp.RelatedServer.PhysicalName, (string)physicalName ) as SolsaVelSiteRecord;
            if ( parentSite == null )
              return;

            list = parentSite.GetSiteComponents();
          }
          else return;
        }
        else return;

        // Each icon is a PictureEdit whose Tag carries the component's info and the site's name.
        foreach ( RequestComponentInfo item in list )
        {
          PictureEdit p = new PictureEdit();
          ItemComponents iComp = new ItemComponents();

          iComp.componentInfo = item;
          iComp.itemPhysicalName = item.PhysicalName;
          iComp.parentPhysicalName = parentSite.PhysicalName;
          p.Tag = iComp;
          
          p.BackColor = Color.Transparent;
          p.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
          p.Properties.ShowMenu = false;
          p.Properties.SizeMode = PictureSizeMode.Stretch;
          p.ToolTip = item.VirtualName;

          // Computers get the computer icon and are highlighted yellow when they are the selected
          // node. Every other type gets the site icon.
          if ( item.ComponentType == FENROBEX.Server.Common.SolsaVel.SolsaVelType.Computer )
          {
            p.Image = Properties.Resources.G4k_32x321;
            // Icons are 10 pixels larger than their image in each direction.
            p.Size = new Size( p.Image.Width + 10, p.Image.Height + 10 );

            if ( item.PhysicalName == (string)physicalName )
              p.BackColor = Color.Yellow;
          }
          else
          {
            p.Image = Properties.Resources.Site_32x321;
            p.Size = new Size( p.Image.Width + 10, p.Image.Height + 10 );
          }

          // Default item location
          double xLoc = 0;
          double yLoc = 0;
          // Positions depend on the image rectangle, so the caches are filled before the first
          // icon is placed.
          if ( !_MapTopLeftCoordinatesCache.HasValue || !_MapImageSizeCache.HasValue )
            CalculateMapImageSizeAndLocation();

          // Check if item is exists in the items location map
          if ( !IsItemExistsInItemLocationMap( item.PhysicalName, out xLoc, out yLoc ) )
          {
              // Item's initial point
              xLoc = _MapTopLeftCoordinatesCache.Value.X + ( (double)_MapImageSizeCache.Value.Width * (double)item.X1 );
              yLoc = _MapTopLeftCoordinatesCache.Value.Y + ( (double)_MapImageSizeCache.Value.Height * (double)item.Y1 );

              // A missing or negative X1 or Y1 falls back to the image corner. With the image at
              // (200,0), 400x400, X1 0.25 and Y1 0.5 give (300,200).
              if ( xLoc < 0 || double.IsNaN( xLoc ) )
                xLoc = _MapTopLeftCoordinatesCache.Value.X;
              if ( yLoc < 0 || double.IsNaN( yLoc ) )
                yLoc = _MapTopLeftCoordinatesCache.Value.Y;

              // An icon that ends up exactly on the corner is treated as unplaced. It gets the
              // next free slot, which is recorded so the next unplaced icon goes beside it.
              if ( xLoc == _MapTopLeftCoordinatesCache.Value.X && yLoc == _MapTopLeftCoordinatesCache.Value.Y )
              {
                // Get next available point
                Point p1 = GetItemNextAvailableLocation( p );
                xLoc = p1.X;
                yLoc = p1.Y;

                Dictionary<string, Size> temp = new Dictionary<string, Size>();
                temp.Add( item.PhysicalName, p.Size );
                _ComponentsMapLocation[ p1 ] = temp;
              }
          }

          Point newPoint = new Point( (int)xLoc, (int)yLoc );
          p.Location = newPoint;
          // CheckItemLocation always returns AnchorStyles.None, so the icon is moved only by
          // Map_SizeChanged.
          p.Anchor = CheckItemLocation( peMap, p );

          // These handlers give each icon click selection and drag start.
          p.MouseDown += new MouseEventHandler( item_MouseDown );
          p.MouseMove += new MouseEventHandler( item_MouseMove );
          p.GiveFeedback += new GiveFeedbackEventHandler( item_GiveFeedback );

          AddItemToMap( p );
        }

        // The parent is looked up again so listeners get the current record, or null when there is
        // no parent.
        if ( FENROBEXRepository.Instance.TryGetComponent( serverName, parentPhysicalName, out parentComp ) )
          NotifyMapItemSelected( comp, parentComp );
        else NotifyMapItemSelected( comp, null );

        #endregion
      }
      catch
      {
      }
	  }

    /// <summary>
    /// Only removes the icons from peMap. The image and the location map stay as they are.
    /// </summary>
    public void ClearMap()
    {
      if ( this.InvokeRequired )
      {
        Invoke( new ClearMap__delegate( ClearMap__thread ) );
	      return;
	    }

      ClearMap__thread();
	  }
	  private void ClearMap__thread()
	  {
      peMap.Controls.Clear();
	  }

    /// <summary>
    /// This marshalled wrapper lets icons built off the UI thread be parented on it.
    /// </summary>
    private void AddItemToMap( Control item )
    {
      if ( this.InvokeRequired )
      {
        Invoke( new AddItemToMap__delegate( AddItemToMap__thread ), new object[] { item } );
        return;
      }

      AddItemToMap__thread( item );
	  }
	  private void AddItemToMap__thread( Control item )
	  {
	    peMap.Controls.Add( item );
	  }

    private void UpdateControlSize( Control control, Size size )
    {
      if ( this.InvokeRequired )
      {
        Invoke( new UpdateControlSize__delegate( UpdateControlSize__thread ), new object[] { control, size } );
        return;
      }

      UpdateControlSize__thread( control, size );
	  }
	  /// <summary>
	  /// Only TextEdit targets are written, for example Size(762,512) as "H: 512, W: 762".
	  /// </summary>
	  private void UpdateControlSize__thread( Control control, Size size )
	  {
      if ( control is TextEdit )
      {
        ( (TextEdit)control ).Text = "H: " + size.Height.ToString() + ", W: " + size.Width.ToString();
      }
	  }

    private void UpdateControlLocation( Control control, Point point )
    {
      if ( this.InvokeRequired )
      {
        Invoke( new UpdateControlLocation__delegate( UpdateControlLocation__thread ), new object[] { control, point } );
        return;
      }

      UpdateControlLocation__thread( control, point );
	  }
	  /// <summary>
	  /// Writes a point into the mouse-location box as "X: 10, Y: 20", and ignores controls that
	  /// are not TextEdit.
	  /// </summary>
	  private void UpdateControlLocation__thread( Control control, Point point )
	  {
      if ( control is TextEdit )
      {
        ( (TextEdit)control ).Text = "X: " + point.X.ToString() + ", Y: " + point.Y.ToString();
      }
	  }
	  #endregion

		#region Context Menu
	  /// <summary>
	  /// Rebuilds the map's context menu on each right-click, so its entries match the current
	  /// image and lock state.
	  /// </summary>
	  private void OnMapContextMenuClicked()
	  {
		  ToolStripMenuItem menu = null;

		  mapContextMenu.Items.Clear();

		  #region Map Lock/Unlock
	    // Without a map image there is no lock item.
	    if ( peMap.Image != null )
		  {
          if ( _IsMapLocked )
          {
            menu = new ToolStripMenuItem( LanguagePack.Instance.Translate( "MAINForm_Map_ContextMenu_Unlock" ), null, UnlockMapToolStripMenuItem_Click );
            if ( !mapContextMenu.Items.Contains( menu ) )
              mapContextMenu.Items.Add( menu );
          }
          else
          {
            menu = new ToolStripMenuItem( LanguagePack.Instance.Translate( "MAINForm_Map_ContextMenu_Lock" ), null, LockMapToolStripMenuItem_Click );
            if ( !mapContextMenu.Items.Contains( menu ) )
              mapContextMenu.Items.Add( menu );
          }
        }

		  #endregion

        #region Debug operations
        // The cache-clearing entry is added only in debug mode.
        if ( Globals.IsDebugMode )
        {
          menu = new ToolStripMenuItem( "Clear items location cache", null, new EventHandler(clearItemsLocationMapToolStripMenuItem_Click) );
          if ( !mapContextMenu.Items.Contains( menu ) )
            mapContextMenu.Items.Add( menu );
        }
        #endregion

		  mapContextMenu.Visible = true;
	  }
	  /// <summary>
	  /// Listeners are told first, then the flag changes.
	  /// </summary>
	  private void UnlockMapToolStripMenuItem_Click( object Sender, EventArgs e )
	  {
		  NotifyMapUnlocked( false );
		  _IsMapLocked = false;
	  }
	  private void LockMapToolStripMenuItem_Click( object Sender, EventArgs e )
	  {
		  NotifyMapUnlocked( true );
		  _IsMapLocked = true;
	  }


	  #endregion

		#region Redirected calls
  	/// <summary>
  	/// Maps a 0–10 level to a fade amount for SetImageOpacity. Level 3 becomes 0.3, which keeps 70%
  	/// of alpha and caches 3. It always fades the original image, so repeated calls do not stack.
  	/// </summary>
  	public void SetMapBrightness( int brightnessLevel )
    {
      float newOpacity = (float)(brightnessLevel / 10.0d);

      // The txtMapSize debug box shows the fade amount here.
      txtMapSize.Text = newOpacity.ToString();

      // isExternalOperation is true, so the new value replaces the cached level instead of being
      // overridden by it.
      if ( !string.IsNullOrEmpty( _SelectedSitePhysicalName ) )
        peMap.Image = SetImageOpacityLevel( _SelectedSitePhysicalName, _SiteImageDisplayed, newOpacity, true );
    }
    /// <summary>
    /// Zooms to a target size of zoomLevel pixels per dimension, starting from the original image.
    /// For example, 600 on a 1200x800 image gives factors of 0.5 and 0.75.
    /// </summary>
    public void SetMapZooming( int zoomLevel )
    {
      if ( _SiteImageDisplayed == null )
        return;

      txtContainerSize.Text = zoomLevel.ToString();
      if ( peMap.Image == null )
        return;

      if ( !_MapTopLeftCoordinatesCache.HasValue ||
           !_MapImageSizeCache.HasValue )
        CalculateMapImageSizeAndLocation();

      // Both factors divide by the original image, so zoom never compounds with a previous zoom.
      float newXFactor = (float)zoomLevel / (float)_SiteImageDisplayed.Width;
      float newYFactor = (float)zoomLevel / (float)_SiteImageDisplayed.Height;

      txtMapSize.Text = newXFactor.ToString();

      if ( newXFactor > 0 || newYFactor > 0 )
        peMap.Properties.SizeMode = PictureSizeMode.Zoom;
      else peMap.Properties.SizeMode = PictureSizeMode.Zoom;
      // Icons are moved by the same factors inside ZoomImage.
      peMap.Image = ZoomImage( peMap, _SiteImageDisplayed, newXFactor, newYFactor );
    }

		public void SetSelectedComponent( string physicalName )
		{
		}

		public int GetMapWidth()
		{
		  return peMap.Width;
		}
		#endregion
  #endregion

  #region Events Callbacks
    #region Map events
    /// <summary>
    /// After any resize the image rectangle is recomputed and every icon is re-placed from its
    /// relative X1/Y1. Icons sitting on the corner are auto-laid out again from an empty slot map.
    /// </summary>
    private void Map_SizeChanged( object sender, EventArgs e )
    {
      double newWidth = 0;
      double newHeight = 0;

      if ( peMap.Image == null )
        return;

      // Both caches are cleared so CalculateMapImageSizeAndLocation runs for the new size.
      _MapTopLeftCoordinatesCache = null;
      _MapImageSizeCache = null;

      // Old slots are pixel positions for the old size, so auto-layout restarts.
      _ComponentsMapLocation.Clear();
      CalculateMapImageSizeAndLocation();

      // Every child is expected to be an icon from LoadMapItems, with an ItemComponents Tag.
      foreach ( Control item in peMap.Controls )
      {
        ItemComponents iComp = item.Tag as ItemComponents;

        double XCoord = _MapTopLeftCoordinatesCache.Value.X + _MapImageSizeCache.Value.Width * iComp.componentInfo.X1;
        double YCoord = _MapTopLeftCoordinatesCache.Value.Y + _MapImageSizeCache.Value.Height * iComp.componentInfo.Y1;

        // For a 400x400 image at (200,0), X1 0 and Y1 0 land on (200,0), the corner, so the icon
        // takes the next free slot instead.
        if ( XCoord == _MapTopLeftCoordinatesCache.Value.X && YCoord == _MapTopLeftCoordinatesCache.Value.Y )
        {
          // Get next available point
          Point p = GetItemNextAvailableLocation( (PictureEdit)item );
          XCoord = p.X;
          YCoord = p.Y;

          Dictionary<string, Size> temp = new Dictionary<string, Size>();
          temp.Add( iComp.itemPhysicalName, item.Size );
          _ComponentsMapLocation[ p ] = temp;
        }


        item.Location = new Point( (int)XCoord, (int)YCoord );
        item.Anchor = CheckItemLocation(peMap, item);
      }

      // The debug boxes show the control's size and the image's own size.
      UpdateControlSize( txtContainerSize, peMap.Size );

      Size size = new Size( (int)newWidth, (int)newHeight );
      UpdateControlSize( txtMapSize, size );
      UpdateControlSize( txtImageSize, peMap.Image.Size );
    }
    /// <summary>
    /// Persists the dragged icon's position on the owning site record. The icon was already moved
    /// during DragOver, and the drop applies the clamped pointer position once more before saving.
    /// </summary>
    private void Map_DragDrop( object sender, DragEventArgs e )
    {
      // Ensure there is something to drop.
      if ( e.Data == null || e.Effect == DragDropEffects.None )
        return;

      PictureEdit pSource = sender as PictureEdit;
      if ( pSource == null )
        return;

      // Get the picture from the dragEvent
      PictureEdit pItem = (PictureEdit)e.Data.GetData( typeof( PictureEdit ) );
      if ( pItem == null )
        return;

      // Layout is suspended while the icon moves, and the finally block resumes it even if the
      // update throws.
      this.SuspendLayout();
      try
      {
        // Only icons built by LoadMapItems carry ItemComponents, so other dropped controls are
        // ignored.
        if ( pItem.Tag is ItemComponents )
        {
          string physicalName = ( (ItemComponents)pItem.Tag ).itemPhysicalName;
          string parentPhysicalName = ( (ItemComponents)pItem.Tag ).parentPhysicalName;

          SolsaVelRecord comp;
          // The site is looked up on the server of the current tree selection.
          if ( FENROBEXRepository.Instance.TryGetComponent( SelectedComponent.RelatedServer.PhysicalName, parentPhysicalName, out comp ) && comp is SolsaVelSiteRecord )
          {
            // DragEventArgs gives screen coordinates, so they are converted to peMap's client
            // area.
            Point newPoint = pSource.PointToClient( new Point( e.X, e.Y ) );
            double xRel;
            double yRel;

            // This writes the clamped fractions to the icon's componentInfo and moves the icon.
            CalculateControlNewLocationWithAdjustments( pItem, newPoint, out xRel, out yRel );

            // Set new item location in the database
            Dictionary<string, object> param = new Dictionary<string, object>();
            // Only the top-left fractions are sent. X2 and Y2 are always 0.
            param.Add( "PhysicalName", physicalName );
            param.Add( "X1", xRel );
            param.Add( "Y1", yRel );
            param.Add( "X2", 0d );
            param.Add( "Y2", 0d );

            // The location map is updated only when the site accepts the new coordinates.
            if ( !( (SolsaVelSiteRecord)comp ).UpdateComponentCoordinates( param ) )
              MessageBox.Show( "Failed to update coordinates" );
            else
              UpdateItemLocationMap( newPoint, physicalName, pItem.Size );
          }
        }
      }
      finally
      {
        this.ResumeLayout();
      }
    }
    /// <summary>
    /// Moves the icon live under the pointer while dragging and shows the pointer's position in the
    /// debug box.
    /// </summary>
    private void Map_DragOver( object sender, DragEventArgs e )
    {
      // Move is set before any check, so the drop is accepted anywhere on the map.
      e.Effect = DragDropEffects.Move;

      // Check we are dealing with a picture control.
      PictureEdit pSource = sender as PictureEdit;
      if ( pSource == null )
        return;

      PictureEdit pItem = (PictureEdit)e.Data.GetData( typeof( PictureEdit ) );
      if ( pItem == null )
        return;

      // Calculates new location with mouse pointer
      Point newPoint = pSource.PointToClient( new Point( e.X, e.Y ) );

      double xRel;
      double yRel;
      // The fractions are saved to componentInfo but not persisted here. Only the drop persists
      // them.
      CalculateControlNewLocationWithAdjustments( pItem, newPoint, out xRel, out yRel );

      // mouse location
      UpdateControlLocation( txtMouseLocation, newPoint );
	  }
    #endregion

    #region Item events
    /// <summary>
    /// A cross cursor shows while a move is allowed, and the default cursor shows otherwise.
    /// </summary>
    private void item_GiveFeedback( object sender, GiveFeedbackEventArgs e )
    {
      if ( ( e.Effect & DragDropEffects.Move ) == DragDropEffects.Move )
      {
        Cursor.Current = Cursors.Cross;
        return;
      }

      Cursor.Current = Cursors.Default;
	  }
    private void item_MouseMove( object sender, MouseEventArgs e )
    {
      // A drag starts only when dragging is allowed, the left button is held and a press was
      // recorded. The pointer must then move more than 5 pixels on either axis. A press at (10,10)
      // followed by a move to (16,11) starts one, since 6 > 5.
      if ( e.Button == MouseButtons.Left && _AllowItemsDragNDrop && _MouseSourcePoint != Point.Empty )
      {
        // If the mouse moves outside the rectangle, start the drag.
        if ( Math.Abs( e.X - _MouseSourcePoint.X ) > 5 || Math.Abs( e.Y - _MouseSourcePoint.Y ) > 5 )
        {
          // Proceed with the drag and drop, passing in the item.
          PictureEdit item = (PictureEdit)sender;
          item.DoDragDrop( item, DragDropEffects.Move );
        }
      }
	  }
    /// <summary>
    /// Records where the press happened for item_MouseMove. When dragging is off, it also selects
    /// the clicked icon and reports it.
    /// </summary>
    private void item_MouseDown( object sender, MouseEventArgs e )
    {
      _MouseSourcePoint = new Point( e.X, e.Y );

      PictureEdit item = sender as PictureEdit;
      string itemPhysicalName = ( (ItemComponents)item.Tag ).itemPhysicalName;

      // The item's owning site is used when the repository knows one, and the selection's server
      // otherwise.
      SolsaVelRecord comp = FENROBEXRepository.Instance.GetComponentSiteRelation( SelectedComponent.RelatedServer.PhysicalName, itemPhysicalName );
      if ( comp == null )
        comp = SelectedComponent.RelatedServer;

      SolsaVelRecord newComp = null;
      
      // The item's record is looked up with the owning record's physical name as the first key.
      FENROBEXRepository.Instance.TryGetComponent( comp.PhysicalName, itemPhysicalName, out newComp );

      if ( comp == null )
        comp = SelectedComponent.RelatedServer;

	    #region Switch computer nums
      // In drag mode a click only records the press. Selection happens only when dragging is off.
      if ( !AllowItemsDragNDrop )
      {
        // If comp is normal computer - send it in order to gather rest of the needed info and then notify...
        if ( newComp is SolsaVelNodeRecord )
    {
      item.BackColor = Color.Yellow;

      foreach ( Control c in peMap.Controls )
      {
        if ( c is PictureEdit )
        {
          if ( !c.Equals( item ) )
            c.BackColor = Color.Transparent;
        }
      }
    }

        // Listeners receive the clicked component and its owning site or server.
        NotifyMapItemSelected( newComp, comp );
      }
      #endregion
    }
    #endregion
    #region Key-board/Mouse events
    /// <summary>
    /// Only the right button opens the map's menu.
    /// </summary>
    private void Map_MouseUp( object sender, MouseEventArgs e )
    {
      if ( e.Button == MouseButtons.Right )
        OnMapContextMenuClicked();
    }
    /// <summary>
    /// Ctrl+Alt+F12 toggles the debug panel that shows sizes and the mouse position.
    /// </summary>
    private void Map_KeyUp( object sender, KeyEventArgs e )
    {
      if ( e.Alt && e.Control && e.KeyCode.ToString() != "ControlKey" && e.KeyCode == Keys.F12 )
      {
	      if ( !_IsBottomPanelVisible )
				{
					_IsBottomPanelVisible = true;
					bottomDockPanel.Enabled = true;
					bottomDockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
				}
				else
				{
					_IsBottomPanelVisible = false;
					bottomDockPanel.Enabled = false;
					bottomDockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
        }
      }
    }
    #endregion

    /// <summary>
    /// Forgets all auto-layout slots. They are rebuilt on the next resize or item load.
    /// </summary>
    private void clearItemsLocationMapToolStripMenuItem_Click( object sender, EventArgs e )
    {
      _ComponentsMapLocation.Clear();
    }
  #endregion
  }
}
