/*
 * Supplies design-time behaviour for a chart component. The host hands it the component and its
 * ComponentDesigner through Component and Designer, and it then serves verbs, a smart-tag action
 * list and the IChartDesignerService calls that wizards use. Nearly every read or write of the
 * component goes by reflection through Get and Set, which accept dotted paths such as
 * "ToolBar.Visible" and raise component-change notifications so the host records the edit. The
 * nested ChartDesignerActionList builds its items once, caches them, and calls back into the
 * designer for wizards, extensions, help and data-source changes. RefreshActionList drops the
 * cached list and raises a change so the host can rebuild it; Component must be set before most
 * members are used, since they read designed and its Site.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Permissions;
using Microsoft.Win32;
using System.ComponentModel.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.Design;
using System.Collections.Generic;
using System.Globalization;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer
{
    // 提供 DravoTec 的设计时支持。
    public sealed class ChartDesigner : IExternalDesigner, IChartDesignerService
    {
        // 产品名称。
        internal const string ProductName = "DravoTec";

        /// <summary>
        /// Handle of the last resource-center process started, kept so a second request can bring
        /// that window forward instead of starting another copy.
        /// </summary>
        Process rcProcess;
        ITypeResolutionService typeResolution;
        IComponent designed;
        DesignerVerbCollection verbs;
        ComponentDesigner designer;
        DesignerActionService designActionService;
        ChartDesignerActionList actionList;
        ISFXDesignerHostService eldevexDesignerHostService;
        /// <summary>
        /// Filled by the ELDEVEXDesignerHost setter from the host's BasePath; OnShowResourceCenter
        /// builds its executable path from it.
        /// </summary>
        string productPath;

        // 实例化 <see cref="DravoTec.Designer.ChartDesigner"/> 类。
        public ChartDesigner()
        {
            // Assigned through the property so productPath is also set; the Component setter later
            // replaces this placeholder when the site offers a real host service.
            ELDEVEXDesignerHost = new ELDEVEXDesignerHostEmpty();
            // The controller is given this designer, and its timer is started at construction,
            // before any component is assigned.
            this.wizardHandler = new PreviewController(this);
            WizardHandler.InitializeTimer();
        }

        readonly PreviewController wizardHandler;
        internal PreviewController WizardHandler
        {
            get { return wizardHandler; }
        }


        #region IChartDesignerService - Entries

        Form IChartDesignerService.HostForm
        {
            get { return null; }
        }

        string IChartDesignerService.ProductName
        {
            get { return ProductName; }
        }

        void IChartDesignerService.ExtensionApplyTheme()
        {
            // Extensions is read from the component through Get, so this throws if the component
            // has no such property.
            foreach (object extension in (IEnumerable)this.Get("Extensions"))
            {
                object current = extension;
                Type t = current.GetType();
                // Only extensions that implement IExtensionX and are components take part; any
                // other kind is skipped silently.
                if (t.GetInterface("IExtensionX") == null || !(current is IComponent))
                    continue;
                IComponent component = current as IComponent;
                IComponentChangeService s = component.Site == null ? null : component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (s == null)
                    continue;
                // A change with no member or values tells the host the whole extension changed.
                // Extensions without a site or change service are left untouched.
                s.OnComponentChanged(component, null, null, null);
            }
        }

        /// <summary>
        /// Looks up the interface named after the object's own namespace, for example a type in
        /// DravoTec.WinForms gives DravoTec.WinForms.Internal.IContainerX. It reads License through
        /// it and returns the license object with its matching Internal.ILicense interface, through
        /// which callers invoke license members. If the interface is absent, itf is null and the
        /// call throws; GetPromotionToken wraps its use in a catch.
        /// </summary>
        internal static void ResolveLicense(object c, out Type licType, out object license)
        {
            Type t = c.GetType();
            Type itf = t.GetInterface(t.Namespace + ".Internal.IContainerX");
            license = itf.InvokeMember("License", BindingFlags.GetProperty, null, c, null);
            licType = license.GetType().GetInterface(t.Namespace + ".Internal.ILicense");
        }

        /// <summary>
        /// Collects the Name of each extension's ExtensionInfo through reflection. Extensions
        /// lacking IExtensionX, an info object or a non-empty name are skipped. The result is
        /// sorted with the default string comparer, and null, not an empty array, comes back when
        /// no name was found or Extensions is not enumerable.
        /// </summary>
        string[] IChartDesignerService.GetExtensionList()
        {
            IEnumerable e = designed.GetType().InvokeMember("Extensions", BindingFlags.GetProperty, null, designed, null) as IEnumerable;
            if (e == null)
                return null;
            List<string> extensionList = new List<string>();
            foreach (object e_extension in e)
            {
                string extensionName = string.Empty;
                Type intdf = e_extension.GetType().GetInterface("IExtensionX");
                if (intdf == null)
                    continue;
                object extensionInfo = intdf.InvokeMember("ExtensionInfo", BindingFlags.GetProperty, null, e_extension, new object[] { });
                if (extensionInfo == null)
                    continue;
                extensionName = (string)extensionInfo.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, extensionInfo, new object[] { });
                if (string.IsNullOrEmpty(extensionName))
                    continue;
                extensionList.Add(extensionName);
            }
            if (extensionList.Count > 0)
            {
                extensionList.Sort();
                return extensionList.ToArray();
            }
            return null;
        }

        void IChartDesignerService.RefreshActionList()
        {
            RefreshActionList();
        }

        /// <summary>
        /// The flag is set only when DataSource is an object whose simple type name is
        /// CrosstabDataProvider. It is cleared only when the host style carries ResetCrosstab;
        /// otherwise it keeps the caller's value. With getData false the DataSource read serves
        /// only to set the flag, and the return value is DataSourceID.
        /// </summary>
        object IChartDesignerService.DesignerData(bool getData, ref bool isDataProvider)
        {
            object o = Get("DataSource");
            if (o != null && o.GetType().Name.Equals("CrosstabDataProvider"))
            {
                isDataProvider = true;
                if (getData)
                {
                    Type dp = o.GetType().GetInterface("IDataProviderEx");
                    if (dp != null)
                        o = dp.InvokeMember("GetDataSource", BindingFlags.InvokeMethod, null, o, new object[1]);
                }
            }
            else if ((ELDEVEXDesignerHost.Style & DesignerHostStyles.ResetCrosstab) != 0)
            {
                isDataProvider = false;
            }
            if (!getData)
                o = Get("DataSourceID");
            return o;
        }

        /// <summary>
        /// Stores a data source chosen in a wizard. With useCrosstab the value is wrapped in a
        /// crosstab provider; otherwise web pages bind only through DataSourceID and their
        /// DataSource is cleared. Either way the host sees a change for each property written, and
        /// the action list is refreshed afterwards.
        /// </summary>
        void IChartDesignerService.DesignerData(IComponent c, bool isWinForms, string platformName, object dataSource, bool useCrosstab)
        {
            // The caller's value is kept here because dataSource is overwritten below; on web
            // platforms this original goes to DataSourceID.
            object dataSourceId = dataSource;
            if (useCrosstab)
            {
                try
                {
                    object provider = null;
                    Type providerType = null;
                    // For a web platform the namespace part is swapped. For example, platformName
                    // "WebForms" gives DravoTec.WebForms.DataProviders.CrosstabDataProvider.
                    string typeName = "DravoTec.WinForms.DataProviders.CrosstabDataProvider";
                    if (!isWinForms)
                        typeName = typeName.Replace("WinForms", platformName);
                    // The host's type resolution is preferred; without it the type is looked up in
                    // the component's own assembly.
                    if (typeResolution != null)
                        providerType = typeResolution.GetType(typeName, false);
                    else
                        providerType = designed.GetType().Assembly.GetType(typeName);
                    if (providerType != null)
                    {
                        ConstructorInfo ci = providerType.GetConstructor(Type.EmptyTypes);
                        provider = ci.Invoke(null);
                    }
                    if (isWinForms)
                    {
                        // Only WinForms hands the original source to the provider; web pages keep
                        // pointing at it through DataSourceID.
                        PropertyInfo dataMember = provider.GetType().GetProperty("DataSource");
                        if (dataMember != null)
                        {
                            dataMember.SetValue(provider, dataSource, null);
                        }
                    }
                    dataSource = provider;
                    // The designer is told about the new provider if it exposes a public
                    // OnExternalDataSourceSet method; designers without one are skipped.
                    MethodInfo setExternal = designer.GetType().GetMethod("OnExternalDataSourceSet");
                    if (setExternal != null)
                    {
                        setExternal.Invoke(designer, new object[] { dataSource });
                    }
                }
                catch { }
            }
            else if (!isWinForms)
            {
                dataSource = null;
            }
            if (!isWinForms)
            {
                this.Set("DataSourceID", dataSourceId);
            }
            this.Set("DataSource", dataSource);
            RefreshActionList();
        }

        void IChartDesignerService.ReportFile(IComponent c, string fileName)
        {
            // Dotted path: the File property of the component's RandomData object receives the
            // name.
            this.Set("RandomData.File", fileName);
        }

        void IChartDesignerService.AddExtensionsClick(object sender, EventArgs e)
        {
            this.OnCreateObject(sender, e);
        }

        string IChartDesignerService.ReportFile(IComponent c, Type type)
        {
            // Returns the path stored by the other overload, read through the same dotted path.
            return (string)this.Get("RandomData.File");
        }

        MemoryStream IChartDesignerService.Export(IComponent c, Type type)
        {
            // The type argument is the interface on which Export is invoked, not the component's
            // own type.
            return ExportComponent(c, type);
        }

        void IChartDesignerService.Import(IComponent c, Type type, MemoryStream memoryStream)
        {
            // A null stream means nothing to import, and the component is left as it was.
            if (memoryStream == null)
                return;
            ImportComponent(c, type, memoryStream);
        }

        ISFXDesignerHostService IChartDesignerService.ELDEVEXDesignerHost
        {
            get
            {
                return this.eldevexDesignerHostService;
            }
        }

        ComponentDesigner IChartDesignerService.Designer
        {
            get
            {
                return designer;
            }
        }

        IComponent IChartDesignerService.Component
        {
            get
            {
                return designed;
            }
        }

        IComponent IChartDesignerService.SonarChartDispatch
        {
            get
            {
                return designed;
            }
        }

        /// <summary>
        /// No sample area exists here, so an empty rectangle is returned.
        /// </summary>
        Rectangle IChartDesignerService.SampleCenterRectangle
        {
            get { return Rectangle.Empty; }
        }

        #endregion

        #region IChartDesignerService - Helpers

        /// <summary>
        /// Announces a pending change of designed. It returns false with a null service when there
        /// is no component or site. Any exception from the host is shown through ShowError and also
        /// yields false, so callers skip both the edit and the paired OnComponentChanged. On true,
        /// callers must finish with OnComponentChanged on the returned service.
        /// </summary>
        public bool OnComponentChanging(PropertyDescriptor propertyDescriptor, out IComponentChangeService service)
        {
            service = null;
            if (designed == null || designed.Site == null)
            {
                return false;
            }
            service = designed.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            try
            {
                service.OnComponentChanging(designed, propertyDescriptor);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
                return false;
            }
            return true;
        }

        bool IChartDesignerService.OnComponentChanging(PropertyDescriptor propertyDescriptor, out IComponentChangeService service)
        {
            return OnComponentChanging(propertyDescriptor, out service);
        }

        /// <summary>
        /// The host's IUIService is preferred so errors appear in the environment's own dialog.
        /// Without a site or that service, only the message text is shown in a plain message box.
        /// </summary>
        public void ShowError(Exception e)
        {
            System.Windows.Forms.Design.IUIService uiservice = null;
            if (designed != null && designed.Site != null)
            {
                uiservice = (System.Windows.Forms.Design.IUIService)designed.Site.GetService(typeof(System.Windows.Forms.Design.IUIService));
                if (uiservice != null)
                {
                    uiservice.ShowError(e);
                    return;
                }
            }
            MessageBox.Show(e.Message);
        }

        void IChartDesignerService.ShowError(Exception e)
        {
            ShowError(e);
        }

        /// <summary>
        /// Serves as the object factory during import, wired at ImportComponent, and also as the
        /// add-extensions callback. It reads Type and MainAssembly from the event args by
        /// reflection and re-resolves the type by full name through the designer's type resolution.
        /// It then stores a new instance in the args' Object property. If resolution fails or no
        /// parameterless constructor exists, Object is left unset.
        /// </summary>
        void OnCreateObject(object sender, EventArgs e)
        {
            PropertyInfo pi = e.GetType().GetProperty("Type");
            Type type = (Type)pi.GetValue(e, null);
            PropertyInfo pj = e.GetType().GetProperty("MainAssembly");
            Assembly assembly = (Assembly)pj.GetValue(e, null);
            type = DateConverter.ResolveType(type.FullName, type.Assembly.FullName, typeResolution, assembly);
            if (type != null)
            {
                ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                if (ci != null)
                {
                    object o = ci.Invoke(null);
                    PropertyInfo po = e.GetType().GetProperty("Object");
                    po.SetValue(e, o, null);
                }
            }
        }
        #endregion

        #region properties

        ISFXDesignerHostService ELDEVEXDesignerHost
        {
            get
            {
                return eldevexDesignerHostService;
            }
            set
            {
                eldevexDesignerHostService = value;
                // Keeping productPath in step here means each host swap also moves where the
                // resource center is looked for.
                productPath = eldevexDesignerHostService.BasePath;
            }
        }

        #endregion

        #region IExternalDesigner


        public DesignerVerbCollection Verbs
        {
            get
            {
                // The verb collection is built on first use and reused afterwards, so each verb
                // keeps the handler bound to this instance.
                if (verbs == null)
                {
                    verbs = new DesignerVerbCollection();
                    verbs.Add(new DesignerVerb("About DravoTec...", new EventHandler(OnHelpAbout)));
                    verbs.Add(new DesignerVerb("Launch Resource Center", new EventHandler(OnShowResourceCenter)));
                    verbs.Add(new DesignerVerb("Check for Updates", new EventHandler(this.OnCheckForUpdates)));
                }

                return this.verbs;
            }
        }


        /// <summary>
        /// The setter needs a sited component, because every service is read from designed.Site.
        /// The custom host service is optional. When present it replaces the placeholder host and
        /// sets ProductInfo.InstallPath to its assembly folder.
        /// </summary>
        public IComponent Component
        {
            get
            {
                return designed;
            }
            set
            {
                designed = value;
                designActionService = (DesignerActionService)designed.Site.GetService(typeof(DesignerActionService));
                typeResolution = (ITypeResolutionService)designed.Site.GetService(typeof(ITypeResolutionService));
                ISFXDesignerHostService designerHost = (ISFXDesignerHostService)designed.Site.GetService(typeof(ISFXDesignerHostService));
                if (designerHost != null)
                {
                    ELDEVEXDesignerHost = designerHost;
                    ProductInfo.InstallPath = designerHost.AssemblyFolder;
                }
            }
        }

        public ComponentDesigner Designer
        {
            get
            {
                return designer;
            }
            set
            {
                this.designer = value;
            }
        }

        /// <summary>
        /// Any lists offered by the base designer are cleared, so only this list is shown. The same
        /// list object is handed out until RefreshActionList discards it.
        /// </summary>
        public DesignerActionListCollection GetActionLists(IList baseList)
        {
            if (baseList != null)
                baseList.Clear();
            DesignerActionListCollection ret = new DesignerActionListCollection();
            if (actionList == null)
                actionList = new ChartDesignerActionList(this);
            ret.Add(actionList);
            return ret;
        }

        /// <summary>
        /// The cached list is dropped first. A change on the Dock property, with no old or new
        /// values, is then raised so the host sees the component as modified and can ask for fresh
        /// action lists. Components without a Dock property only lose the cache.
        /// </summary>
        public void RefreshActionList()
        {
            IComponentChangeService ccs;
            actionList = null;
            PropertyDescriptor pdDock = TypeDescriptor.GetProperties(designed)["Dock"];
            if (pdDock == null)
                return;
            if (OnComponentChanging(null, out ccs))
            {
                ccs.OnComponentChanged(designed, pdDock, null, null);
            }
        }

        /// <summary>
        /// Opens the extension manager and hands the chosen extensions to the component. A WinForms
        /// control passes its site container and has the new components announced by DesignHelpers.
        /// For other platforms the designer's own AddExtensions method is invoked with the results
        /// and the chart. A null result from the launcher stops here.
        /// </summary>
        void OnAddExtensions(object sender, EventArgs e)
        {
            IComponentChangeService ccs;
            IComponent[] results;

            if (!OnComponentChanging(null, out ccs))
                return;
            bool win = (designed as Control) != null;
            ITypeResolutionService resolution = typeResolution;
            IContainer container = win ? designed.Site.Container : null;
            results = ExtensionManager.Launch(resolution, container, designed.GetType(), false);
            if (results == null)
                return;
            if (win)
            {
                DesignHelpers.NotifyComponentsChanged(results, sender);
            }
            else
            {
                Type ExtensionManagerType = designer.GetType();
                ExtensionManagerType.InvokeMember("AddExtensions", BindingFlags.InvokeMethod, null, designer, new object[] { results, designed });
            }
            ccs.OnComponentChanged(designed, null, null, null);
            RefreshActionList();
        }

        /// <summary>
        /// Reuses a running resource center when possible. It restores the window if minimised, or
        /// brings it to the front otherwise. Any error while querying the old process counts as
        /// exited.
        /// </summary>
        void OnShowResourceCenter(object sender, EventArgs e)
        {
            bool done = false;
            IntPtr windowHandle = IntPtr.Zero;
            if (this.rcProcess != null)
            {
                try
                {
                    done = this.rcProcess.HasExited;
                    if (done == false)
                    {
                        windowHandle = this.rcProcess.MainWindowHandle;
                    }
                }
                catch
                {
                    done = true;
                }
            }
            if (this.rcProcess != null && !done && windowHandle != IntPtr.Zero)
            {
                if (DateConverter.IsIconic(windowHandle))
                {
                    DateConverter.OpenIcon(windowHandle);
                    return;
                }

                DateConverter.SetForegroundWindow(windowHandle);
                return;
            }
            // The old process object is closed before being replaced, so its handle is released.
            if (this.rcProcess != null)
                this.rcProcess.Close();
            this.rcProcess = new Process();
            this.rcProcess.StartInfo.CreateNoWindow = false;
            // With shell execution off, FileName must be the executable itself; the working
            // directory is set first because FileName is built from it.
            this.rcProcess.StartInfo.UseShellExecute = false;

            this.rcProcess.StartInfo.WorkingDirectory = System.IO.Path.Combine(productPath, "Help And Samples");
            this.rcProcess.StartInfo.FileName = System.IO.Path.Combine(rcProcess.StartInfo.WorkingDirectory, "DravoTec.ResourceCenter.exe");
            try
            {
                this.rcProcess.Start();
            }
            catch (Win32Exception exc)
            {
                MessageBox.Show(this.rcProcess.StartInfo.FileName, exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        void OnCheckForUpdates(Object sender, EventArgs e)
        {
            // The query string is built from the component by DesignHelpers and appended to the
            // update address opened in the browser.
            string upadateData = DesignHelpers.BuildAssemblyQueryString(designed);
            DesignHelpers.OpenInBrowser("http://support.vendor.example/CheckForUpdates/?" + upadateData);
        }

        void OnHelpAbout(object sender, EventArgs e)
        {
            // The dialog receives the current host service and the component before it is shown
            // modally.
            AboutDialog about = new AboutDialog(ELDEVEXDesignerHost);
            about.SetContext(designed);
            about.ShowDialog();
        }
        #endregion

        #region import/export

        /// <summary>
        /// Export is invoked through the interface given as licType and writes into a new stream.
        /// The position is reset to zero so the caller reads from the start; the caller owns the
        /// returned stream.
        /// </summary>
        MemoryStream ExportComponent(object container, Type licType)
        {
            MemoryStream memoryStream = new MemoryStream();
            licType.InvokeMember("Export", BindingFlags.InvokeMethod, null, container, new object[1] { memoryStream });
            memoryStream.Position = 0L;
            return memoryStream;
        }

        void ImportComponent(object container, Type itf, Stream stream)
        {
            // Environment.Version is the running CLR version. Below 4, for example 2.0, the import
            // goes through a binary reader whose object factory is OnCreateObject, so types
            // resolve through the designer's type resolution.
            Version version = Environment.Version;
            if (version.Major < 4)
            {
                // CreateBinaryReader is reached through the IContainerX interface that itf
                // inherits.
                object reader = itf.GetInterface("IContainerX").InvokeMember("CreateBinaryReader", BindingFlags.InvokeMethod, null, container, new object[1] { stream });
                if (reader != null && typeResolution != null)
                {
                    PropertyInfo creator = reader.GetType().GetInterface("IPersistBase").GetProperty("CreateObjectDelegate");
                    creator.SetValue(reader, new EventHandler(OnCreateObject), null);
                    itf.InvokeMember("Import", BindingFlags.InvokeMethod, null, container, new object[1] { reader });
                    return;
                }
            }
            // Used on newer runtimes, and as the fallback when no reader is created or no type
            // resolution service is available.
            itf.InvokeMember("Import", BindingFlags.InvokeMethod, null, container, new object[1] { stream });
        }
        #endregion

        #region property/bind helpers


        /// <summary>
        /// Starting at designed, a dotted path is walked to its last object before the final
        /// property is read. For example, "ToolBar.Visible" reads designed.ToolBar and then its
        /// Visible. A missing segment throws from InvokeMember.
        /// </summary>
        object Get(string propName)
        {
            object o = designed;
            GetPropertyContainer(ref propName, ref o);
            return o.GetType().InvokeMember(propName, BindingFlags.GetProperty, null, o, null);
        }

        /// <summary>
        /// Only plain names get a property descriptor. For a dotted name such as "RandomData.File"
        /// the File property of the RandomData object is set, and the change is reported for
        /// designed with no member. The value is written only if OnComponentChanging succeeded.
        /// </summary>
        void Set(string propName, object value)
        {
            IComponentChangeService ccs;
            object o = designed;
            PropertyDescriptor pd = null;
            if (!GetPropertyContainer(ref propName, ref o))
            {
                pd = TypeDescriptor.GetProperties(o)[propName];
            }
            if (OnComponentChanging(pd, out ccs))
            {
                o.GetType().InvokeMember(propName, BindingFlags.SetProperty, null, o, new object[1] { value });
                ccs.OnComponentChanged(designed, pd, null, null);
            }
        }

        /// <summary>
        /// For "A.B.C", o ends as o.A.B and propName as "C", and true is returned. A name without a
        /// dot leaves both untouched and returns false, which lets Set look up a descriptor.
        /// </summary>
        static bool GetPropertyContainer(ref string propName, ref object o)
        {
            if (propName.Contains("."))
            {
                string[] props = propName.Split('.');
                for (int i = 0; i < props.Length - 1; i++)
                {
                    o = o.GetType().InvokeMember(props[i], BindingFlags.GetProperty, null, o, null);
                }
                propName = props[props.Length - 1];
                return true;
            }
            return false;
        }

        #endregion

        #region action list

        /// <summary>
        /// Represents an action list.
        /// </summary>
        public class ChartDesignerActionList : DesignerActionList
        {
            /// <summary>
            /// Matches the five Extension0 to Extension4 methods below, which are the only entry
            /// points for extension wizards.
            /// </summary>
            const int extensions_max_count = 5;
            ChartDesigner designer;
            IComponent m;
            bool isWinControl;
            /// <summary>
            /// One entry per IExtensionX extension, in order, holding its WizardPages string,
            /// possibly null; index n is what Extension&lt;n&gt; opens.
            /// </summary>
            ArrayList ei_wizardPages;
            DesignerActionItemCollection items;
            /// <summary>
            /// Maps action method names to display titles, merged from the extensions' ActionMap,
            /// and consulted for every item added.
            /// </summary>
            StringDictionary methods;
            /// <summary>
            /// Set by AddPromotion and used by ShowPromotion when building the promotion link.
            /// </summary>
            string id;
            string url;

            /// <summary>
            /// Initializes a new instance of the <see cref="ChartDesigner.ChartDesignerActionList"/> class.
            /// </summary>
            /// <param name="designer"><see cref="DravoTec.Designer.ChartDesigner"/> which created the action list.</param>
            public ChartDesignerActionList(ChartDesigner designer)
                : base(designer.designed)
            {
                // With AutoShow set, the smart-tag panel opens on its own when the component is
                // added.
                this.AutoShow = true;
                this.designer = designer;
                this.m = designer.designed;
                this.isWinControl = this.m as Control != null;
            }

            /// <summary>
            /// An extension's ActionMap entry replaces the built-in title. A name mapped to null
            /// makes the add methods skip that item.
            /// </summary>
            string GetMappedMethod(string methodName, string methodTitle)
            {
                if (this.methods != null && this.methods.ContainsKey(methodName))
                {
                    methodTitle = this.methods[methodName];
                }
                return methodTitle;
            }

            void AddActionItem(string methodName, string methodTitle, string category, IComponent component)
            {
                methodTitle = GetMappedMethod(methodName, methodTitle);
                if (methodTitle == null)
                    return;
                // A property item binds by name to a public property of this list, so names such
                // as DataGrid or RenderFormat must match one below.
                DesignerActionPropertyItem DAPtoAdd = new DesignerActionPropertyItem(methodName, methodTitle, category);
                if (component != null)
                    DAPtoAdd.RelatedComponent = component;
                this.items.Add(DAPtoAdd);
            }

            void AddActionItem(string methodName, string methodTitle, string category)
            {
                this.AddActionItem(methodName, methodTitle, category, null);
            }

            void AddActionMethod(string methodName, string methodTitle, string category)
            {
                methodTitle = GetMappedMethod(methodName, methodTitle);
                if (methodTitle == null)
                    return;
                // A method item binds by name to a public method of this list, so every name
                // passed here must exist as such a method.
                DesignerActionMethodItem DAMthodToAdd = new DesignerActionMethodItem(this, methodName, methodTitle, category);
                this.items.Add(DAMthodToAdd);
            }

            /// <summary>
            /// Returns the collection of <see cref="System.ComponentModel.Design.DesignerActionItem"/> objects contained in the list. This method is required by the infrastructure; do not call it directly.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // Items are built once per list instance; RefreshActionList creates a new
                // instance, and that rebuilds them.
                if (this.items != null)
                {
                    return this.items;
                }
                string galleryMenuItemText;
                this.designer.WizardHandler.EmptyHook();
                // GetWizardPages must run before any item is added, because it fills the methods
                // map that renames or hides the items below and supplies the gallery caption.
                DesignerActionItemCollection extensionItems = this.GetWizardPages(out galleryMenuItemText);

                this.items = new DesignerActionItemCollection();
                this.AddActionMethod("SelectGallery", string.IsNullOrEmpty(galleryMenuItemText) ? "Select Chart Gallery" : galleryMenuItemText, "Gallery");
                // WinForms binds the DataSource object, while web pages bind the DataSourceID
                // string.
                this.AddActionItem(isWinControl ? "DataSource" : "DataSourceID", "Choose Data Source:", "Data", m);
                this.AddActionMethod("DataWizard", "Adjust Data to Chart", "Data");
                if (this.GetGalleryDataSource() && this.GetIsChartProvider())
                {
                    this.AddActionMethod("PreviewData", "Preview Chart with Data...", "Data");
                }
                this.AddActionMethod("AutoFormat", "Auto Format", "Wizard");
                // The axes item appears only when the current gallery reports the flag tested in
                // GetGalleryType.
                if (this.GetGalleryType())
                {
                    this.AddActionMethod("AxisPanes", "Configure Axes and Panes", "Wizard");
                }
                this.AddActionMethod("LegendTitlesLabels", "Configure Legend, Titles and Point Labels", "Wizard");
                this.AddActionMethod("EditChart", "Edit Chart In-Place", "Wizard");
                this.AddActionItem("DataGrid", "Enable Data Grid", "Tools");
                this.AddActionItem("ToolBar", "Enable ToolBar", "Tools");

                if (!this.isWinControl)
                {
                    this.AddActionItem("RenderFormat", "Choose Renderer:", "Internet");
                }
                this.AddActionMethod("ExtensionManager", "Add Extensions...", "Extensions");

                // feature extensions
                foreach (DesignerActionMethodItem daAction in extensionItems)
                {
                    this.items.Add(daAction);
                }
                this.AddActionMethod("SampleCenter", "Launch Resource Center...", "Support");
                this.AddActionMethod("CheckForUpdates", "Check for Updates...", "Support");
                this.AddActionMethod("AboutDravoTec", "About DravoTec...", "Support");
                this.AddPromotion();
                if (this.isWinControl)
                {
                    Control control = this.m as Control;
                    // The caption reflects the current state; Dock toggles it, and the refresh
                    // that follows rebuilds the list with the other caption.
                    this.AddActionMethod("Dock", control.Dock == DockStyle.Fill ? "Undock from parent container" : "Dock in parent container", "Layout");
                }
                return this.items;
            }

            /// <summary>
            /// Reads each IExtensionX extension's ExtensionInfo: caption, wizard pages and action
            /// map. selectGalleryText is overwritten by every extension, so the last one wins, even
            /// with null. An Extension&lt;n&gt; item is added only when pages exist, but the index
            /// advances regardless. For example, extension 0 without pages and extension 1 with
            /// pages give one item, "Extension1", which opens ei_wizardPages[1]. Work stops after
            /// five IExtensionX extensions.
            /// </summary>
            DesignerActionItemCollection GetWizardPages(out string selectGalleryText)
            {
                DesignerActionItemCollection ret = new DesignerActionItemCollection();
                selectGalleryText = null;

                // Reset on every call so indices always match the items built in the same pass.
                ei_wizardPages = new ArrayList();
                IEnumerable e = (IEnumerable)this.Get("Extensions");
                int eInx = 0;
                foreach (object e_extension in e)
                {
                    object obExt = e_extension;
                    string extensionCaption;
                    string extensionWizardPages;
                    StringDictionary extensionMethodMap;
                    Type itf = obExt.GetType().GetInterface("IExtensionX");
                    if (itf != null)
                    {
                        object extensionInfo = itf.InvokeMember("ExtensionInfo", BindingFlags.GetProperty, null, obExt, null);
                        extensionInfo.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, extensionInfo, null);
                        extensionCaption = (string)extensionInfo.GetType().InvokeMember("ActionText", BindingFlags.GetProperty, null, extensionInfo, null);
                        extensionWizardPages = (string)extensionInfo.GetType().InvokeMember("WizardPages", BindingFlags.GetProperty, null, extensionInfo, null);
                        extensionMethodMap = (StringDictionary)extensionInfo.GetType().InvokeMember("ActionMap", BindingFlags.GetProperty, null, extensionInfo, null);

                        if (extensionMethodMap != null)
                        {
                            if (this.methods != null)
                            {
                                foreach (string entryName in extensionMethodMap.Keys)
                                    this.methods.Add(entryName, extensionMethodMap[entryName]);
                            }
                            else
                                this.methods = extensionMethodMap;
                        }

                        selectGalleryText = (string)extensionInfo.GetType().InvokeMember("SelectChartGallery", BindingFlags.GetProperty, null, extensionInfo, null);
                        if (extensionWizardPages != null)
                            ret.Add(new DesignerActionMethodItem(this, "Extension" + eInx, extensionCaption, "Extensions"));
                        ei_wizardPages.Add(extensionWizardPages);
                        eInx++;
                        if (eInx >= extensions_max_count)
                            break;
                    }
                }
                return ret;
            }

            /// <summary>
            /// Delegates to the outer designer, so dotted paths and change notifications behave the
            /// same as there.
            /// </summary>
            object Get(string propName)
            {
                return this.designer.Get(propName);
            }

            void Set(string propName, object value)
            {
                this.designer.Set(propName, value);
            }

            /// <summary>
            /// Passes the current Gallery to IGalleryType.GetProperties on the GalleryAttributes
            /// object and tests bit 0x1000 of the returned long.
            /// </summary>
            bool GetGalleryType()
            {
                object gallery = this.Get("Gallery");
                object galleryType = this.Get("GalleryAttributes");
                Type type = galleryType.GetType().GetInterface("IGalleryType");

                long flags = (long)type.InvokeMember("GetProperties", BindingFlags.InvokeMethod, null, galleryType, new object[] { gallery });
                return ((flags & 0x1000L) != 0);
            }

            /// <summary>
            /// WinForms counts any non-null DataSource. Web pages use the DataSourceID of a
            /// DataBoundControlDesigner, where "(None)" counts as no source; any other designer
            /// yields false.
            /// </summary>
            bool GetGalleryDataSource()
            {
                object oDataSourceId = null;
                if (this.isWinControl)
                    oDataSourceId = this.Get("DataSource");
                else
                {
                    System.Web.UI.Design.WebControls.DataBoundControlDesigner dataBoundControlDesigner = designer.designer as System.Web.UI.Design.WebControls.DataBoundControlDesigner;
                    if (dataBoundControlDesigner != null)
                    {
                        oDataSourceId = dataBoundControlDesigner.DataSourceID;
                        if ((string)oDataSourceId == "(None)")
                            oDataSourceId = null;
                    }
                }
                return oDataSourceId != null;
            }

            bool GetIsChartProvider()
            {
                return false;
            }

            /// <summary>
            /// Gets or sets the data source.
            /// </summary>
            [AttributeProvider(typeof(IListSource))]
            public object DataSource
            {
                get
                {
                    // Provider objects exposing IDataProviderEx are unwrapped so the panel shows
                    // the underlying source; if unwrapping gives null, the provider itself is
                    // returned.
                    object o = this.Get("DataSource");
                    if (o != null)
                    {
                        Type dp = o.GetType().GetInterface("IDataProviderEx");
                        if (dp != null)
                        {
                            object source = dp.InvokeMember("GetDataSource", BindingFlags.InvokeMethod, null, o, new object[1]);
                            if (source != null)
                                o = source;
                        }
                    }
                    return o;
                }

                set
                {
                    // The chosen value is stored as given, without wrapping it in a provider.
                    this.Set("DataSource", value);
                }
            }

            /// <summary>
            /// Gets or sets the ID of a data source.
            /// </summary>
            [TypeConverter(typeof(DataSourceIDConverter))]
            public string DataSourceID
            {
                // Returns "(None)" when there is no DataBoundControlDesigner or its id is empty;
                // GetGalleryDataSource treats that text as no source.
                get
                {
                    string id;
                    System.Web.UI.Design.WebControls.DataBoundControlDesigner dataBoundControlDesigner = designer.designer as System.Web.UI.Design.WebControls.DataBoundControlDesigner;
                    if (dataBoundControlDesigner != null)
                        id = dataBoundControlDesigner.DataSourceID;
                    else
                        id = null;
                    if (!string.IsNullOrEmpty(id))
                        return id;
                    return "(None)";
                }

                // Shows a wait cursor on the active form while the change runs inside a host
                // transaction named "Setting DataSource". InvokeTransactedChange calls
                // SetDataSource with the value.
                set
                {
                    Form form = null;
                    if (Form.ActiveForm != null)
                    {
                        form = Form.ActiveForm;
                        form.Cursor = Cursors.WaitCursor;
                    }
                    ControlDesigner.InvokeTransactedChange(this.m, new TransactedChangeCallback(SetDataSource), value, "Setting DataSource");
                    if (form != null)
                        form.Cursor = Cursors.Default;
                }
            }

            /// <summary>
            /// Writes through the property descriptor so the host records the change; returning
            /// true lets the transaction commit.
            /// </summary>
            bool SetDataSource(object o)
            {
                string s = (string)o;
                PropertyDescriptor pd = TypeDescriptor.GetProperties(this.m)["DataSourceID"];
                pd.SetValue(this.m, s);
                return true;
            }

            /// <summary>
            /// Performs the specified wizard page.
            /// </summary>
            /// <param name="pageName">Name of the page.</param>
            /// <returns>True, if the page was accepted by user, false otherwise.</returns>
            public bool ShowWizard(string pageName)
            {
                // Returns whatever the preview controller reports for the named page.
                return this.designer.WizardHandler.ShowPreview(pageName);
            }

            /// <summary>
            /// Performs the specified wizard page and gets the final state of the wizard.
            /// </summary>
            /// <param name="pageName">Name of the page.</param>
            /// <param name="finalState">The final state of the wizard.</param>
            /// <returns>True, if the page was accepted by user, false otherwise.</returns>
            public bool ShowWizard(string pageName, out object finalState)
            {
                // Same as the overload above, but goes straight to the core call with an empty
                // rectangle and hands back the wizard's final state.
                return this.designer.WizardHandler.ShowPreviewCore(pageName, Rectangle.Empty, true, out finalState);
            }

            /// <summary>
            /// Starts the "gallery selection" wizard.
            /// </summary>
            public void SelectGallery()
            {
                ShowWizard("DravoTec.SelectGallery");
            }

            /// <summary>
            /// Starts the "data adjustment" wizard.
            /// </summary>
            public void DataWizard()
            {
                ShowWizard("DravoTec.DataWizard");
            }

            /// <summary>
            /// This is a preview.
            /// </summary>
            public void PreviewData()
            {
                // Shows only a message box; no wizard is opened.
                MessageBox.Show("Preview Chart with Data");
            }

            /// <summary>
            /// Starts the "auto formatting" wizard.
            /// </summary>
            public void AutoFormat()
            {
                ShowWizard("DravoTec.AutoFormat");
            }

            /// <summary>
            /// Starts the "axes/pane setup" wizard.
            /// </summary>
            public void AxisPanes()
            {
                ShowWizard("DravoTec.AxisPanes");
            }

            /// <summary>
            /// Starts the "titles setup" wizard.
            /// </summary>
            public void LegendTitlesLabels()
            {
                ShowWizard("DravoTec.LegendTitlesLabels");
            }

            /// <summary>
            /// Starts in-place editing of the chart.
            /// </summary>
            public void EditChart()
            {
                ShowWizard("DravoTec.EditChart");
            }

            /// <summary>
            /// Starts the "chart extensions" wizard.
            /// </summary>
            public void ExtensionManager()
            {
                // The component itself is passed as the sender.
                designer.OnAddExtensions(m, EventArgs.Empty);
            }

            void CallExtension(int eInx)
            {
                // eInx matches the index used when Extension<n> items were built, so it selects
                // that extension's page string.
                designer.WizardHandler.ShowPreview(ei_wizardPages[eInx] as string);
            }
            /// <summary>
            /// This method may be called;
            /// the method name is relevant to the method list of the extension. See ExtensionInfo.ActionMap.
            /// </summary>
            public void Extension0()
            {
                CallExtension(0);
            }
            /// <summary>
            /// This method may be called.
            /// See Extension0 for details.
            /// </summary>
            public void Extension1()
            {
                CallExtension(1);
            }
            /// <summary>
            /// This method may be called.
            /// See Extension0 for details.
            /// </summary>
            public void Extension2()
            {
                CallExtension(2);
            }
            /// <summary>
            /// This method may be called.
            /// See Extension0 for details.
            /// </summary>
            public void Extension3()
            {
                CallExtension(3);
            }
            /// <summary>
            /// This method may be called.
            /// See Extension0 for details.
            /// </summary>
            public void Extension4()
            {
                CallExtension(4);
            }

            /// <summary>
            /// This method is called when the user selects the "Help/About" command.
            /// </summary>
            public void AboutDravoTec()
            {
                this.designer.OnHelpAbout(m, EventArgs.Empty);
            }

            /// <summary>
            /// This method is called when the user selects the "Help/Sample Center" command.
            /// </summary>
            public void SampleCenter()
            {
                this.designer.OnShowResourceCenter(m, EventArgs.Empty);
            }

            /// <summary>
            /// This method is called when the user selects the "Help/Check for Updates" command.
            /// </summary>
            public void CheckForUpdates()
            {
                this.designer.OnCheckForUpdates(m, EventArgs.Empty);
            }


            #region Properties

            /// <summary>
            /// Gets or sets the ToolBar.
            /// </summary>
            public bool ToolBar
            {
                get
                {
                    // Dotted path, so Visible is read from the component's ToolBar object and
                    // unboxed to bool.
                    return (bool)this.Get("ToolBar.Visible");
                }
                set
                {
                    this.Set("ToolBar.Visible", value);
                }
            }

            /// <summary>
            /// Gets or sets the DataGrid.
            /// </summary>
            public bool DataGrid
            {
                get
                {
                    // Same pattern as ToolBar, reading Visible on the component's DataGrid object.
                    return (bool)this.Get("DataGrid.Visible");
                }
                set
                {
                    this.Set("DataGrid.Visible", value);
                }
            }

            /// <summary>
            /// Gets or sets the renderer title name.
            /// </summary>
            [DefaultValue("Image")]
            [Editor(typeof(ExternalEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public string RenderFormat
            {
                get
                {
                    return (string)this.Get("RenderFormat");
                }
                set
                {
                    this.Set("RenderFormat", value);
                }
            }

            /// <summary>
            /// Dock the control to the parent control.
            /// </summary>
            public void Dock()
            {
                // Fill becomes None and any other style becomes Fill; for example, Top turns into
                // Fill. The refresh then rebuilds the caption.
                Control c = this.m as Control;
                this.Set("Dock", c.Dock == DockStyle.Fill ? DockStyle.None : DockStyle.Fill);
                this.designer.RefreshActionList();
            }
            #endregion

            #region Promotions
            /// <summary>
            /// Adds a promotion item only when the Promotion key exists under the product's machine
            /// registry path and both From and To parse. From and To are read with the invariant
            /// culture as local times, and the current time must lie within them inclusively. A
            /// missing key adds nothing and returns before any close is needed.
            /// </summary>
            void AddPromotion()
            {
                string date_From;
                string date_To;
                DateTime d_Now;
                DateTime d_From;
                DateTime d_To;
                string p_Name;
                bool p_Visited;
                string st_ShowPromotion;
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(ProductInfo.RegistryPath + "\\Promotion");
                if (regKey == null)
                    return;
                date_From = (string)regKey.GetValue("From");
                date_To = (string)regKey.GetValue("To");
                if (DateTime.TryParse(date_From, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out d_From)
                    && DateTime.TryParse(date_To, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out d_To))
                {
                    d_Now = DateTime.Now;
                    if (d_Now >= d_From && d_Now <= d_To)
                    {
                        // Name defaults to "Promotion". Until Visited is true the title is shown
                        // upper case, for example "Spring Offer" becomes "SPRING OFFER".
                        p_Name = (string)regKey.GetValue("Name", "Promotion");
                        this.id = (string)regKey.GetValue("ID", string.Empty);
                        this.url = (string)regKey.GetValue("Url", "http://www.vendor.example/promotion/");
                        p_Visited = false;
                        // Visited is read as a string; a missing or unparsable value leaves it
                        // false. ShowPromotion writes the bool true, which the registry stores as
                        // the text "True", and that parses back to true here.
                        Boolean.TryParse((string)regKey.GetValue("Visited"), out p_Visited);
                        if (p_Visited)
                            st_ShowPromotion = p_Name;
                        else
                            st_ShowPromotion = p_Name.ToUpper();
                        this.AddActionMethod("ShowPromotion", st_ShowPromotion, "Promotion");
                    }
                }
                regKey.Close();
            }

            /// <summary>
            /// Opens the current promotion page.
            /// </summary>
            public void ShowPromotion()
            {
                // The token is appended as a query parameter to the url stored by AddPromotion.
                string token = GetPromotionToken();
                DesignHelpers.OpenInBrowser(string.Format("{0}?token={1}", this.url, token));
                try
                {
                    // Marks the promotion as seen so the next build shows the plain-case title.
                    // Any failure, such as no write access to the machine key or a missing key, is
                    // swallowed, so the title stays upper case.
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(ProductInfo.RegistryPath + "\\Promotion", true);
                    regKey.SetValue("Visited", true);
                    regKey.Close();
                }
                catch { }
            }

            /// <summary>
            /// Writes the promotion id, the license serial and the current UTC time in invariant
            /// text into one stream. It uses the StreamWriter default of UTF-8 without a byte order
            /// mark and returns the bytes as Base64. Any failure, including a missing license
            /// interface, gives an empty token.
            /// </summary>
            string GetPromotionToken()
            {
                string ret;
                try
                {
                    object container;
                    Type licType;
                    // The license object lands in the variable named container, and Serial is read
                    // from it through its ILicense interface type.
                    ResolveLicense(m, out licType, out container);
                    string serial = (string)licType.InvokeMember("Serial", BindingFlags.GetProperty, null, container, null);
                    MemoryStream memoryStream = new MemoryStream();
                    StreamWriter sw = new StreamWriter(memoryStream);
                    sw.Write(this.id);
                    sw.Write(serial);
                    string date = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
                    sw.Write(date);
                    sw.Flush();
                    sw.Dispose();
                    byte[] block = memoryStream.ToArray();
                    memoryStream.Dispose();
                    ret = Convert.ToBase64String(block);
                }
                catch
                {
                    ret = string.Empty;
                }

                return ret;
            }
            #endregion
        }
        #endregion
    }
}
