/*
 * Runs a modal component editor that lives in a separately loaded wizard assembly, and writes its
 * result back into the design-time component. PreviewController collects the component, its
 * platform segment, its serialized data and its data source from the IChartDesignerService adapter
 * and pushes them into a DesignerProxy. It then shows the dialog, imports any returned stream and
 * raises change notifications. DesignerProxy reaches the wizard only by reflection, so missing
 * wizard members become no-ops or default results. The proxy is created on first use and kept; a
 * 20-second Windows Forms timer, restarted after each run, disposes it when idle.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Drawing;

namespace DravoTec.Designer
{
    /// <summary>
    /// Check whether a component's property window is visible, and 
    /// supplies base methods for invoking.
    /// </summary>
    internal class PreviewController
    {
        /// <summary>
        /// Created lazily by CreateDravoTecPreviewObject and reused across runs until the timer
        /// tick disposes it and sets it back to null.
        /// </summary>
        DesignerProxy m_eldevexDesignerStub;
        /// <summary>
        /// Stopped while a dialog is open and restarted afterwards; each tick disposes the proxy.
        /// </summary>
        Timer m_timer;
        IChartDesignerService m_designerAdapter;
        /// <summary>
        /// Cached owner window; StartDesigner clears it so each run captures the window handle
        /// again.
        /// </summary>
        IWin32Window m_parentWindow;
        /// <summary>
        /// Static, so the answer of IsDravoTecPropertyPageVisible is decided on the first call and
        /// reused by every PreviewController instance.
        /// </summary>
        static bool m_isPageVisible;
        static bool m_hasCheckPage;

        /// <summary>
        /// Guards proxy creation, disposal and the whole StartDesigner run; the same thread
        /// re-enters it when StartDesigner calls CreateDravoTecPreviewObject, which Monitor locks
        /// allow.
        /// </summary>
        readonly object m_locker = new object();

        public PreviewController( IChartDesignerService designerAdapter )
        {
            m_designerAdapter = designerAdapter;
        }

        /// <summary>
        /// Change notifications and the wizard's DesignTimeComponent use this object, while export,
        /// import and layout use m_designerAdapter.Component.
        /// </summary>
        IComponent CurrentComponent
        {
            get
            {
                return m_designerAdapter.SonarChartDispatch;
            }
        }

        /// <summary>
        /// Must run before StartDesigner, which stops and restarts m_timer. The 20000 ms interval
        /// means the proxy is disposed 20 seconds after the last run ends, unless another run
        /// starts first.
        /// </summary>
        internal void InitializeTimer()
        {
            m_timer = new Timer();
            m_timer.Interval = 20000;
            m_timer.Tick += new EventHandler( m_timer_Tick );
        }

        /// <summary>
        /// Runs only when a new proxy is made, so the wizard config is loaded once per proxy, from
        /// the host's BasePath.
        /// </summary>
        private void OnInitELDEVEXDesignerHost( ISFXDesignerHostService designerHost )
        {
            // The config file name derives from the register, e.g. register "DravoTec" gives
            // "DravoTec.Wizard.Config.xml".
            m_eldevexDesignerStub.LoadConfigFile( m_designerAdapter.ProductName + ".Wizard.Config.xml", designerHost.BasePath );
        }

        /// <summary>
        /// Opens the editor at the given node with a computed position and discards the wizard's
        /// final state.
        /// </summary>
        internal bool ShowPreview( string initStartNode )
        {
            object value;

            return ShowPreviewCore( initStartNode, Rectangle.Empty, false, out value );
        }

        /// <summary>
        /// Like the other overload, but places the editor at rect; a non-empty rect bypasses
        /// GetDesignerLocation.
        /// </summary>
        internal bool ShowPreview( string initStartNode, Rectangle rect )
        {
            object value;

            return ShowPreviewCore( initStartNode, rect, false, out value );
        }

        /// <summary>
        /// Returns true only when the adapter allows the change, the wizard reports one, and the
        /// notification, theme and action-list calls all complete. finalState stays null unless
        /// temporary is true and the wizard returned data.
        /// </summary>
        internal bool ShowPreviewCore( string initStartNode, Rectangle rect, bool temporary, out object finalState )
        {
            IComponentChangeService changeService;
            bool changed = false;
            finalState = null;

            // A null or empty start node returns false at once, before the adapter is asked
            // anything.
            if( string.IsNullOrEmpty( initStartNode ) )
                return changed;

            try
            {
                // The && keeps StartDesigner from running when OnComponentChanging refuses;
                // changeService is used only after both calls succeed.
                if( m_designerAdapter.OnComponentChanging( null, out changeService ) && StartDesigner( initStartNode, rect, temporary, out finalState ) )
                {
                    // All member and value arguments are null, so listeners only learn that
                    // CurrentComponent changed as a whole.
                    changeService.OnComponentChanged( this.CurrentComponent, null, null, null );
                    m_designerAdapter.ExtensionApplyTheme();
                    m_designerAdapter.RefreshActionList();

                    changed = true;
                }
            }
            catch( Exception ex )
            {
                // The proxy is still null if the failure came before it was created; otherwise any
                // open preview is closed before the error is shown and false is returned.
                if( m_eldevexDesignerStub != null )
                    m_eldevexDesignerStub.CloseComponentPreview();
                m_designerAdapter.ShowError( ex );
                return false;
            }

            return changed;
        }

        /// <summary>
        /// Runs one modal editing session under m_locker and returns the wizard's
        /// RaiseComponentChanged verdict, which is false when that method is absent. A null adapter
        /// Component returns false without touching the timer or the proxy.
        /// </summary>
        bool StartDesigner( string initStartNode, Rectangle rect, bool temporary, out object finalNode )
        {
            finalNode = null;

            IComponent component = m_designerAdapter.Component;
            if( null == component )
                return false;

            lock( m_locker )
            {
                // Clearing the cached window makes GetParentWindow capture the handle again for
                // this run.
                m_parentWindow = null;
                // Stopping the timer keeps the idle disposal from removing the proxy while the
                // dialog is open.
                m_timer.Stop();

                // create designer host.
                Type type = component.GetType();
                // The platform name is the namespace segment right after the register, e.g.
                // "DravoTec.WinForms.Chart" with register "DravoTec" gives "WinForms".
                string shortType = FindComponentName( m_designerAdapter.ProductName, type );

                // Any other segment, including null from FindComponentName, takes the web layout
                // in GetDesignerLocation and is passed as false to the data calls.
                bool isWinForms = ( shortType == "WinForms" );

                // create 
                CreateDravoTecPreviewObject();
                // Must follow CreateDravoTecPreviewObject, since every property set does nothing
                // while the wizard instance is missing.
                m_eldevexDesignerStub.ComponentPlatform = shortType;
                // These setters reach the wizard only when it has a public property of that exact
                // name; otherwise they are ignored.
                m_eldevexDesignerStub.DesignTimeComponent = m_designerAdapter.SonarChartDispatch;
                m_eldevexDesignerStub.ComponentDesigner = m_designerAdapter.Designer;

                // allow use set the file extensions.
                m_eldevexDesignerStub.SetExtensions( m_designerAdapter.GetExtensionList() );
                m_eldevexDesignerStub.StartNodeName = initStartNode;

                // Also writes Location and ComponentRectangle on the proxy, so it must follow
                // CreateDravoTecPreviewObject. Without a parent handle, both stay unset and
                // ShowDialog gets a null owner.
                IWin32Window iWindow = GetParentWindow( rect, isWinForms );

                // Component data and then the data source are loaded before ShowDialog, so the
                // wizard opens on the component's current state.
                LoadDataValue( component, type );

                LoadDataSource( isWinForms );

                // show this designer.
                DialogResult result = m_eldevexDesignerStub.ShowDialog( iWindow );

                // return the result state of current component,
                MemoryStream changedData = m_eldevexDesignerStub.UnLoadPreview( result );

                // Read once and used both for the data-table override and for the
                // close-after-change check below.
                ISFXDesignerHostService out4ELDEVEXDesignerHost = m_designerAdapter.ELDEVEXDesignerHost;
                // A null or zero-length stream skips Import, ReportFile and DesignerData, but the
                // close-style check, the timer restart and RaiseComponentChanged still run.
                if( changedData != null && changedData.Length > 0 )
                {
                    // and save to FinalState
                    if( temporary )
                        finalNode = m_eldevexDesignerStub.FinalState;

                    // Rewinds because the stream's position after UnLoadPreview may be at its end,
                    // and Import must read from the start.
                    changedData.Seek( 0, SeekOrigin.Begin );

                    // use new data to modify component object,
                    m_designerAdapter.Import( component, type, changedData );
                    m_designerAdapter.ReportFile( component, m_eldevexDesignerStub.InitDataString );

                    // The wizard's data source is the default; a non-null table from the host's
                    // BuildDesignHostDataTable replaces it.
                    object dataSource = m_eldevexDesignerStub.DataSource;
                    if( out4ELDEVEXDesignerHost != null )
                    {
                        object hostTable = out4ELDEVEXDesignerHost.BuildDesignHostDataTable( null );
                        if( hostTable != null )
                            dataSource = hostTable;
                    }

                    // update the data binding state.
                    m_designerAdapter.DesignerData( component, isWinForms, shortType, dataSource, m_eldevexDesignerStub.UsingCrossTab );
                }

                // Style is tested as a flag set; only hosts with CloseWindowAfterChange get the
                // null-control callback and have the preview closed here.
                if( out4ELDEVEXDesignerHost != null && ( out4ELDEVEXDesignerHost.Style & DesignerHostStyles.CloseWindowAfterChange ) != 0 )
                {
                    out4ELDEVEXDesignerHost.OnCreatedPreviewControl( null );
                    m_eldevexDesignerStub.CloseComponentPreview();
                }

                // Restarting begins the 20-second countdown after which an idle proxy is disposed.
                m_timer.Start();

                // The dialog result alone decides the return value, whether or not data was
                // imported above.
                return m_eldevexDesignerStub.RaiseComponentChanged( result );
            }
        }

        /// <summary>
        /// Forwards to the wizard's ReloadCurrentPage, using the proxy from an earlier run that the
        /// timer has not yet disposed.
        /// </summary>
        internal void ReloadPage()
        {
            m_eldevexDesignerStub.ReloadCurrentPage();
        }

        /// <summary>
        /// Only positions the proxy, with an empty rect and the non-WinForms layout; it shows
        /// nothing and uses the existing proxy.
        /// </summary>
        internal void ShowDefaultPreview()
        {
            GetParentWindow( Rectangle.Empty, false );
        }

        /// <summary>
        /// Resolves the owner window and writes Location and ComponentRectangle on the proxy; when
        /// no parent handle exists it returns null and leaves both unset.
        /// </summary>
        private IWin32Window GetParentWindow( Rectangle rect, bool isWinForms )
        {
            Point point;
            IWin32Window iWindow = GetParentWindow( out point );

            if( iWindow == null )
                return iWindow;

            // host can modify the location of designer, and the default value of host is use the parameters
            // in this method.
            ISFXDesignerHostService host = m_designerAdapter.ELDEVEXDesignerHost;

            // A null host keeps the window's top-left corner; otherwise the host may move it, and
            // the empty host returns it unchanged.
            point = ( null == host ) ? point : host.ModifyLocation( point, true );

            m_eldevexDesignerStub.Location = point;

            // use rect in the case of starting up designer by code.
            if( rect.IsEmpty )
            {
                // An empty rect asks GetDesignerLocation to derive the bounds from the component;
                // a caller's rect is used as given.
                m_eldevexDesignerStub.ComponentRectangle = GetDesignerLocation( isWinForms, point );
            }
            else
            {
                m_eldevexDesignerStub.ComponentRectangle = rect;
            }

            return iWindow;
        }

        /// <summary>
        /// Exports the component to a stream and passes it to the wizard, together with a title
        /// from ReportFile and the adapter's AddExtensionsClick as the handler.
        /// </summary>
        private void LoadDataValue(IComponent component, Type type)
        {
            string curWinFormRegister = m_designerAdapter.ReportFile( component, type );

            // get the Stream.
            MemoryStream ms = m_designerAdapter.Export( component, type );

            // load data string of component,
            m_eldevexDesignerStub.LoadPreview( ms, curWinFormRegister, new EventHandler( m_designerAdapter.AddExtensionsClick ) );

            // The stream is closed as soon as LoadPreview returns, so it serves only during that
            // call.
            ms.Close();
        }

        /// <summary>
        /// The wizard's current UsingCrossTab goes to the adapter by ref; the adapter may change
        /// it, and the result is written back with the data source.
        /// </summary>
        private void LoadDataSource( bool isWinForms )
        {
            object dataSource;
            bool isCrossTab = m_eldevexDesignerStub.UsingCrossTab;

            // load data source property,
            dataSource = m_designerAdapter.DesignerData( isWinForms, ref isCrossTab );

            m_eldevexDesignerStub.UsingCrossTab = isCrossTab;
            m_eldevexDesignerStub.DataSource = dataSource;
        }

        /// <summary>
        /// Checks type itself first, then walks its base types until a full name yields a segment
        /// after prefix, returning null if none does. Example: MyApp.MyChart derived from
        /// DravoTec.WinForms.Chart gives null on the first pass and WinForms on the second.
        /// </summary>
        internal static string FindComponentName( string prefix, Type type )
        {
            string name;

            do
            {
                name = ExtractSegment( prefix, type.FullName );
                type = type.BaseType;
            }
            while( name == null && type != null );

            return name;
        }

        /// <summary>
        /// Returns the text between prefix plus one character and the next dot, or null when
        /// fullName lacks the prefix or a further dot. Example: prefix DravoTec (8 characters) with
        /// DravoTec.WinForms.Chart gives start 9, next dot at 17, Substring(9, 8) = WinForms;
        /// DravoTec.Chart gives null.
        /// </summary>
        internal static string ExtractSegment( string prefix, string fullName )
        {
            if( !fullName.StartsWith( prefix ) )
                return null;

            // The +1 skips the dot after the prefix, e.g. prefix "DravoTec" gives start 8.
            int start = prefix.Length + 1;
            int end = fullName.IndexOf( '.', start );
            if( end < 0 )
                return null;

            return fullName.Substring( start, end - start );
        }

        /// <summary>
        /// Builds the proxy only once, loading the wizard and its config, but calls Initialize with
        /// the adapter's HostForm on every run, including reuse.
        /// </summary>
        private void CreateDravoTecPreviewObject()
        {
            lock( m_locker )
            {
                if( m_eldevexDesignerStub == null )
                {
                    ISFXDesignerHostService hostService = m_designerAdapter.ELDEVEXDesignerHost;
                    m_eldevexDesignerStub = new DesignerProxy( hostService, m_designerAdapter.ProductName );
                    OnInitELDEVEXDesignerHost( hostService );
                }

                m_eldevexDesignerStub.Initialize( m_designerAdapter.HostForm );
            }
        }

        internal void EmptyHook()
        {
        }

        #region destroy object

        /// <summary>
        /// Disposes and clears the proxy, or does nothing if it is already null;
        /// CreateDravoTecPreviewObject builds a new one at the next run.
        /// </summary>
        private void ReloadDravoTecPreviewObject()
        {
            lock( m_locker )
            {
                if( m_eldevexDesignerStub != null )
                {
                    // No further ticks follow until StartDesigner starts the timer again.
                    m_eldevexDesignerStub.Dispose();
                    m_eldevexDesignerStub = null;

                    // stop timer also.
                    m_timer.Stop();
                }
            }
        }

        #endregion

        /// <summary>
        /// The timer is stopped during runs and shares m_locker with StartDesigner, so disposal
        /// happens only between runs.
        /// </summary>
        void m_timer_Tick( object sender, EventArgs e )
        {
            ReloadDravoTecPreviewObject();
        }

        /// <summary>
        /// Returns the bounds of this designer.
        /// </summary>
        /// <param name="isWinForms">Whether the component is a Windows Forms control.</param>
        /// <param name="point">The location of the parent window.</param>
        /// <returns>The bounds of the designer.</returns>
        private Rectangle GetDesignerLocation( bool isWinForms, Point point )
        {
            // WinForms bounds come from the control itself in screen coordinates and ignore point;
            // web bounds come from SampleCenterRectangle or from the control size placed relative
            // to point.
            Size designerSize;
            Point newPoint = Point.Empty;

            if( isWinForms )
            {
                // Requires the component to be a Control with a Parent when isWinForms is true;
                // the control's location is translated from parent client coordinates to the
                // screen.
                System.Windows.Forms.Control windowsControl = m_designerAdapter.Component as System.Windows.Forms.Control;

                // set the size
                designerSize = windowsControl.Size;

                // set the position of designer,
                newPoint = windowsControl.Parent.PointToScreen( windowsControl.Location );
            }
            else
            {
                // get the control.
                System.Web.UI.WebControls.WebControl webControl = m_designerAdapter.Component as System.Web.UI.WebControls.WebControl;

                // A non-empty rectangle from the adapter takes priority over both size-based
                // placements below.
                Rectangle curComponentRectangle = m_designerAdapter.SampleCenterRectangle;
                if( !curComponentRectangle.IsEmpty )
                {
                    designerSize = curComponentRectangle.Size;
                    newPoint = curComponentRectangle.Location;
                }
                else if( IsDravoTecPropertyPageVisible )
                {
                    // set the size
                    designerSize = new Size( (int)webControl.Width.Value, ( int )webControl.Height.Value );

                    // set the position of designer,
                    newPoint = new Point( point.X - designerSize.Width - 15, point.Y );
                }
                else
                {
                    // Both size-based cases truncate the Unit values to int and differ only in
                    // offset. Example: point (500, 200) and width 300 give (185, 200) when the
                    // page check is true and (204, 209) otherwise.
                    designerSize = new Size( (int)webControl.Width.Value, ( int )webControl.Height.Value );

                    newPoint = new Point( point.X - designerSize.Width + 4, point.Y + 9 );
                }
            }

            return new Rectangle( newPoint, designerSize );
        }

        /// <summary>
        /// Checks whether the design host reports extender control features; the result is cached.
        /// </summary>
        private bool IsDravoTecPropertyPageVisible
        {
            // m_hasCheckPage is set before any lookup, so each missing link in the chain leaves a
            // false that is cached for all later calls.
            get
            {
                if( m_hasCheckPage )
                    return m_isPageVisible;

                m_hasCheckPage = true;
                m_isPageVisible = false;

                IComponent component = m_designerAdapter.Designer.Component;
                if( component == null )
                    return false;

                ISite site = component.Site;
                if( site == null )
                    return false;

                // The chain runs from the designer's component to its site, then to IDesignerHost,
                // then to the root component's site, and finally to its IDictionaryService.
                IDesignerHost designerHost = (IDesignerHost)site.GetService( typeof( IDesignerHost ) );
                if( designerHost == null )
                    return false;

                IComponent rootComponent = designerHost.RootComponent;
                if( rootComponent == null )
                    return false;

                ISite rootSite = rootComponent.Site;
                if( rootSite == null )
                    return false;

                IDictionaryService dictionary = (IDictionaryService)rootSite.GetService( typeof( IDictionaryService ) );
                if( dictionary == null )
                    return false;

                // Only a boxed bool under this key counts; any other value, or none, gives false.
                object state = dictionary.GetValue( "ExtenderControlFeaturesPresent" );
                if( !( state is bool ) )
                    return false;

                m_isPageVisible = (bool)state;
                return m_isPageVisible;
            }
        }

        /// <summary>
        /// Gets the window for the parameters of settings.
        /// </summary>
        /// <returns>Window.</returns>
        private IWin32Window GetParentWindow(out Point screenPoint)
        {
            // Filled by DateTimeEncoder.GetWindowRect below; only its Left and Top are used.
            EdgeRect rect = new EdgeRect();
            IntPtr ptrParentWindow = IntPtr.Zero;
            // The window is captured once per run, because StartDesigner resets m_parentWindow;
            // later calls in the same run reuse it.
            if (m_parentWindow == null)
            {
                ptrParentWindow = DateTimeEncoder.GetActiveWindow();
                m_parentWindow = new NativeWindow(ptrParentWindow);
            }

            ptrParentWindow = m_parentWindow.Handle;

            // no parent window.
            if( ptrParentWindow == IntPtr.Zero )
            {
                // A zero handle yields null and Point.Empty, which the other GetParentWindow
                // overload takes to mean no owner.
                screenPoint = Point.Empty;
                return null;
            }

            DateTimeEncoder.GetWindowRect( ptrParentWindow, ref rect );
            screenPoint = new Point( rect.Left, rect.Top );

            return m_parentWindow;
        }

        #region class NativeWindow

        /// <summary>
        /// Wraps a raw handle as an IWin32Window; inside PreviewController this nested name is used
        /// instead of System.Windows.Forms.NativeWindow.
        /// </summary>
        private class NativeWindow : IWin32Window
        {
            IntPtr m_handle;

            public NativeWindow( IntPtr handle )
            {
                m_handle = handle;
            }

            #region Implemented IWin32Window

            IntPtr IWin32Window.Handle
            {
                get { return m_handle; }
            }

            #endregion
        }

        #endregion

        #region class DesignerProxy

        /// <summary>
        /// Provides a method to load a specifically Assembly.
        /// </summary>
        private class DesignerProxy : IDisposable
        {
            /// <summary>
            /// Saves the created form.
            /// </summary>
            readonly object m_instance;

            /// <summary>
            /// Creates a new form for loading a specifically Assembly.
            /// </summary>
            public DesignerProxy( object componentDesinger, string register )
            {
                // An empty register falls back to "DravoTec", giving assembly "DravoTec.Wizard" and
                // class "DravoTec.Wizard.Wizard".
                if( string.IsNullOrEmpty( register ) )
                    register = "DravoTec";

                // Names are built from register and this constant: register R gives assembly
                // R.Wizard and class R.Wizard.Wizard.
                const string baseDesigner = "Wizard";

                string assemblyName = string.Format( "{0}.{1}", register, baseDesigner );
                string className = string.Format( "{0}.{1}.{2}", register, baseDesigner, baseDesigner );

                try
                {
                    System.Reflection.AssemblyName searchName = new System.Reflection.AssemblyName( assemblyName );
                    // The first attempt binds by name with the executing assembly's version; if it
                    // throws, the DLL at ProductInfo.GetInstallFilePath is loaded by path.
                    searchName.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.Load( searchName );
                    m_instance = assembly.CreateInstance( className );
                }
                catch
                {
                    try
                    {
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom( ProductInfo.GetInstallFilePath( assemblyName + ".dll" ) );
                        m_instance = assembly.CreateInstance( className );
                        // Throwing here sends a missing class to the same catch as a load failure.
                        if( m_instance == null )
                            throw new Exception();
                    }
                    catch
                    {
                        // When both attempts fail, the user sees a message and the instance stays
                        // null, which makes every later member a no-op or a default result.
                        m_instance = null;
                        MessageBox.Show( string.Format( "Can not load {0} {1} assembly.", register, baseDesigner ) );
                    }
                }

                // The register goes to the wizard as its prefix; after that, only hosts other than
                // ELDEVEXDesignerHostEmpty are assigned to the wizard's ELDEVEXDesignerHost
                // property.
                if( m_instance != null )
                    SetPrefix( register );

                // internal designer host
                if( componentDesinger is ELDEVEXDesignerHostEmpty )
                    return;

                // external designer host
                SetValueForLoadedAssembly( "ELDEVEXDesignerHost", componentDesinger );
            }

            /// <summary>
            /// The raw wizard instance, null when loading failed.
            /// </summary>
            public object Designer
            {
                get
                {
                    return m_instance;
                }
            }

            #region Implemented functions and properties

            /// <summary>
            /// Fast dispose.
            /// </summary>
            public void Dispose()
            {
                // Only the wizard instance is disposed; m_instance stays set, and
                // PreviewController drops the proxy right after this call.
                IDisposable disposable = m_instance as IDisposable;
                if( disposable != null )
                    disposable.Dispose();
            }

            /// <summary>
            /// Gets or sets the component designer though the asembly.
            /// </summary>
            public object ComponentDesigner
            {
                get
                {
                    return GetValueForLoadedAssembly( "ComponentDesigner" );
                }

                set
                {
                    SetValueForLoadedAssembly( "ComponentDesigner", value );
                }
            }

            /// <summary>
            /// Gets the final start node though the asembly.
            /// </summary>
            public object FinalState
            {
                get
                {
                    return GetValueForLoadedAssembly( "FinalState" );
                }
            }

            /// <summary>
            /// Gets or sets the state for showing line numbers though the asembly.
            /// </summary>
            public bool ShowNumbers
            {
                get
                {
                    // Bool properties map a missing property or a null value to false.
                    object showNumbers = this.GetValueForLoadedAssembly( "ShowNumbers" );

                    if( showNumbers == null )
                        return false;
                    else
                        return (bool)showNumbers;
                }
                set
                {
                    this.SetValueForLoadedAssembly( "ShowNumbers", value );
                }
            }

            /// <summary>
            /// Gets the init data string though the asembly.
            /// </summary>
            public string InitDataString
            {
                get
                {
                    object curData = this.GetValueForLoadedAssembly( "InitDataString" );

                    return (string)curData;
                }

                set
                {
                    this.SetValueForLoadedAssembly( "InitDataString", value );
                }
            }

            public bool MinimizeBox
            {

                get
                {
                    object state = GetValueForLoadedAssembly( "MinimizeBox" );
                    if( state == null )
                        return false;
                    else
                    {
                        return (bool)state;
                    }
                }

                set
                {
                    SetValueForLoadedAssembly( "MinimizeBox", value );
                }
            }

            /// <summary>
            /// Gets or sets the state for data binding though the asembly.
            /// </summary>
            public bool UsingCrossTab
            {
                get
                {
                    object isUsingCrossTab = GetValueForLoadedAssembly( "UsingCrossTab" );
                    if ( isUsingCrossTab == null )
                        return false;
                    else
                        return (bool)isUsingCrossTab;
                }
                set
                {
                    this.SetValueForLoadedAssembly( "UsingCrossTab", value );
                }
            }

            /// <summary>
            /// Gets or sets the data source though the asembly.
            /// </summary>
            public object DataSource
            {
                get
                {
                    return this.GetValueForLoadedAssembly( "DataSource" );
                }
                set
                {
                    this.SetValueForLoadedAssembly( "DataSource", value );
                }
            }

            /// <summary>
            /// Gets the current component though the asembly.
            /// </summary>
            public IComponent DesignTimeComponent
            {
                get
                {
                    return (IComponent)this.GetValueForLoadedAssembly( "DesignTimeComponent" );
                }
                set
                {
                    this.SetValueForLoadedAssembly( "DesignTimeComponent", value );
                }
            }

            public String ComponentPlatform
            {
                get
                {
                    return (String)this.GetValueForLoadedAssembly( "ComponentPlatform" );
                }
                set
                {
                    this.SetValueForLoadedAssembly( "ComponentPlatform", value );
                }
            }

            /// <summary>
            /// Write-only; GetParentWindow sets it from either the caller's rect or
            /// GetDesignerLocation.
            /// </summary>
            public Rectangle ComponentRectangle
            {
                set
                {
                    SetValueForLoadedAssembly( "ComponentRectangle", value );
                }
            }

            public Point Location
            {
                set
                {
                    this.SetValueForLoadedAssembly( "Location", value );
                }
            }

            public string StartNodeName
            {
                get
                {
                    return (string)this.GetValueForLoadedAssembly( "StartNodeName" );
                }
                set
                {
                    SetValueForLoadedAssembly( "StartNodeName", value );
                }
            }

            /// <summary>
            /// Each method wrapper follows one pattern: look up a public method by name and exact
            /// parameter types, return quietly or with a default if it is absent, otherwise invoke
            /// it on the instance.
            /// </summary>
            public void Initialize( System.Windows.Forms.Form renderForm )
            {
                const string funcName = "Initialize";
                MethodInfo mi = GetAssemblyMethod( funcName, new Type[] { typeof( System.Windows.Forms.Form ) } );
                if( mi == null )
                    return;

                mi.Invoke( m_instance, new object[] { renderForm } );
            }

            public bool RaiseComponentChanged( System.Windows.Forms.DialogResult dialogResult )
            {
                const string funcName = "RaiseComponentChanged";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, new Type[] { typeof( System.Windows.Forms.DialogResult ) } );
                if( funcInvoke == null )
                    return false;

                // The unboxing cast expects the wizard method to return bool.
                return (bool)funcInvoke.Invoke( m_instance, new object[] { dialogResult } );
            }

            public void SetPrefix( string prefix )
            {
                const string funcName = "SetPrefix";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, new Type[] { typeof( string ) } );
                if( funcInvoke == null )
                    return;

                funcInvoke.Invoke( m_instance, new object[] { prefix } );
            }

            public void SetExtensions( string[] extensions )
            {
                const string funcName = "SetExtensions";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, new Type[] { typeof( string[] ) } );
                if( funcInvoke == null )
                    return;

                funcInvoke.Invoke( m_instance, new object[] { extensions } );
            }

            public void LoadConfigFile( string fileName, string path )
            {
                const string funcName = "LoadConfigFile";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, new Type[] { typeof( string ), typeof( string ) } );
                if( funcInvoke == null )
                    return;

                funcInvoke.Invoke( m_instance, new object[] { fileName, path } );
            }

            public void LoadPreview( MemoryStream componentData, string title, EventHandler loadGallery )
            {
                const string funcName = "LoadPreview";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, new Type[] { typeof( MemoryStream ), typeof( string ), typeof( EventHandler ) } );
                if( funcInvoke == null )
                    return;

                funcInvoke.Invoke( m_instance, new object[] { componentData, title, loadGallery } );
            }

            public DialogResult ShowDialog( IWin32Window parentWindow )
            {
                const string funcName = "ShowDialog";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, new Type[] { typeof( IWin32Window ) } );
                // Abort stands in when the wizard lacks ShowDialog(IWin32Window), and it is then
                // passed to UnLoadPreview and RaiseComponentChanged like any other result.
                if( funcInvoke == null )
                    return DialogResult.Abort;

                return (DialogResult)funcInvoke.Invoke( m_instance, new object[] { parentWindow } );
            }

            public MemoryStream UnLoadPreview( DialogResult dialogResult )
            {
                const string funcName = "UnLoadPreview";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, new Type[] { typeof( DialogResult ) } );
                // A missing method yields null, which StartDesigner treats as no data to import.
                if( funcInvoke == null )
                    return null;

                return (MemoryStream)funcInvoke.Invoke( m_instance, new object[] { dialogResult } );
            }

            public void ReloadCurrentPage()
            {
                const string funcName = "ReloadCurrentPage";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, Type.EmptyTypes );
                if( funcInvoke == null )
                    return;

                funcInvoke.Invoke( m_instance, null );
            }

            /// <summary>
            /// Gets the MethodInfo object of the funtion in the asembly. 
            /// </summary>
            /// <param name="funcName">Function name.</param>
            /// <param name="paramType">The param list of the function.</param>
            /// <returns>Method info.</returns>
            MethodInfo GetAssemblyMethod( string funcName, Type[] paramType )
            {
                // A null instance short-circuits every lookup, which is what leaves all wrappers
                // inert after a failed load.
                if( m_instance == null )
                    return null;

                return m_instance.GetType().GetMethod( funcName, paramType );
            }

            /// <summary>
            /// Gets the value of a specific attribute though asembly.
            /// </summary>
            /// <param name="fieldName">The name of property.</param>
            /// <returns>The value of property.</returns>
            object GetValueForLoadedAssembly( string fieldName )
            {
                if( m_instance == null )
                    return null;

                // GetProperty matches only public properties by exact name; a missing one reads as
                // null.
                PropertyInfo assemblyProperty = m_instance.GetType().GetProperty( fieldName );
                if( assemblyProperty != null )
                    return assemblyProperty.GetValue( m_instance, null );

                return null;
            }

            /// <summary>
            /// Sets the value of a specific attribute though asembly.
            /// </summary>
            /// <param name="fieldName">The name of property.</param>
            /// <param name="fildValue">The value that will be setted to this proerty.</param>
            void SetValueForLoadedAssembly( string fieldName, object fildValue )
            {
                if( m_instance == null )
                    return;

                // A missing property makes the set a silent no-op.
                PropertyInfo assemblyProperty = m_instance.GetType().GetProperty( fieldName );
                if( assemblyProperty != null )
                    assemblyProperty.SetValue( m_instance, fildValue, null );
            }

            /// <summary>
            /// Close the preview form though invoking asembly.
            /// </summary>
            public void CloseComponentPreview()
            {
                // Called on failure in ShowPreviewCore and after changes for hosts whose style
                // includes CloseWindowAfterChange.
                const string funcName = "CloseComponentPreview";
                MethodInfo funcInvoke = GetAssemblyMethod( funcName, Type.EmptyTypes );
                if( funcInvoke == null )
                    return;

                funcInvoke.Invoke( m_instance, null );
            }

            #endregion
        }

        #endregion
    }
}
