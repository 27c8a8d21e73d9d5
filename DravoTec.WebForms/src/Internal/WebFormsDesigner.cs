/*
 * Provides design-surface support for a Chart web control through a DataBoundControlDesigner that
 * paints a cached bitmap preview, exposes a Gallery property, and forwards verbs and action lists
 * to an optional external designer when the helper creates one. Component change notifications
 * clear the cached preview, and changes to DataSourceID or Gallery trigger a data reset or a
 * refresh of the chart's extensions. SpecialObjectsCollection holds objects parsed from markup,
 * building typed instances from generic HTML tags by reflection, and ApplyToChart later routes
 * each one to the chart as a border, background, gallery type or data provider. The remaining
 * types supply an off-screen bitmap buffer and a converter with per-item property descriptors that
 * show collection elements in a property grid.
 */
namespace DravoTec.WebForms.Internal {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.Design.WebControls;
    using System.Web.UI.WebControls;
    using System.Drawing;
    using System.ComponentModel.Design.Serialization;

    [System.Runtime.InteropServices.ComVisible(false)]
    public class WebFormsDesigner : DataBoundControlDesigner {
        /// <summary>
        /// Cached rendering of the chart used by OnPaint; it is built on the first paint, and
        /// OnComponentChanged disposes and clears it so the next paint redraws it.
        /// </summary>
        Bitmap previewBitmap;
        /// <summary>
        /// Optional collaborator created by DesignerHelpers; when it is null, each delegating
        /// member falls back to the base designer behaviour.
        /// </summary>
        IExternalDesigner externalDesigner;

        public WebFormsDesigner() : base() {
            // The external designer gets its back-reference here, but its Component is only set
            // later in Initialize, once the designer has a component.
            externalDesigner = DesignerHelpers.CreateExternalDesigner();
            if (externalDesigner != null)
                externalDesigner.Designer = this;
        }

        /// <summary>
        /// Casts the designer's ViewControl and is used for painting and HTML rendering, while
        /// CurrentChart casts Component and is used for property edits and persistence.
        /// </summary>
        Chart ViewChart {
            get { return (Chart) ViewControl; }
        }

        Chart CurrentChart {
            get { return (Chart) Component; }
        }

        /// <summary>
        /// Forwards to the chart's own suspend and resume of DataSourceId handling, so callers that
        /// hold only the designer can bracket changes with SuspendDataSourceIDUpdate and then
        /// ResumeDataSourceIDUpdate.
        /// </summary>
        public void SuspendDataSourceIDUpdate() {
            CurrentChart.SuspendDataSourceId();
        }

        public void ResumeDataSourceIDUpdate() {
            CurrentChart.ResumeDataSourceId();
        }

        public void CreateNewDataSource() {
            CreateDataSource();
        }

        public override DesignerVerbCollection Verbs {
            get {
                return externalDesigner != null ? externalDesigner.Verbs : base.Verbs;
            }
        }

        public override DesignerActionListCollection ActionLists {
            get {
                // The external designer receives the base lists and returns the collection to
                // show, so it can extend or replace them.
                return externalDesigner != null ? externalDesigner.GetActionLists(base.ActionLists) : base.ActionLists;
            }
        }

        // Adds Gallery to Properties collection
        protected override void PreFilterProperties(IDictionary properties) {
            base.PreFilterProperties(properties);
            // The base filter runs first so the dictionary already holds the component's
            // properties when the helper adjusts the GalleryAttributes entry toward this
            // designer's Gallery property.
            DesignerHelpers.RegisterPropertyOverrideWithMode("GalleryAttributes", this, properties, "Gallery", ClipFlags.Right | ClipFlags.Both);
        }

        public override void Initialize(IComponent component) {
            base.Initialize(component);
            Chart c = (Chart) component;
            if (externalDesigner != null)
                externalDesigner.Component = component;
            // AdornmentDirty events from the chart are turned into a SpecialObjects change
            // notification so the host sees the chart as modified.
            c.AdornmentDirty += new EventHandler(OnAdornmentDirty);
            // CustomPaint makes the designer call OnPaint, which draws the cached preview bitmap.
            SetViewFlags(ViewFlags.CustomPaint, true);
            // Tag prefixes for the adornment and gallery namespaces are registered only when the
            // root designer has a component, that is, when there is a page document to register
            // them in.
            if (RootDesigner.Component != null) {
                RootDesigner.ReferenceManager.RegisterTagPrefix(typeof(DravoTec.WebForms.Adornments.PrefixControl));
                RootDesigner.ReferenceManager.RegisterTagPrefix(typeof(DravoTec.WebForms.Galleries.PrefixControl));
            }
        }

        public void AddExtensions(IComponent[] extensions, System.Web.UI.Control chart) {
            // Each extension that is a web control is inserted into the markup right after the
            // chart; components that are not controls skip insertion but are still passed to
            // RefreshComponents.
            foreach (IComponent component in extensions)	{
                System.Web.UI.Control control = component as System.Web.UI.Control;

                if (control != null)			
                    AddControl(control, chart);
            }

            DesignerHelpers.RefreshComponents(extensions, chart);
        }

        public void AddControl(System.Web.UI.Control control, System.Web.UI.Control referenceControl) {
            // The control type's tag prefix is registered before insertion so the page can emit a
            // matching register directive for the new tag.
            RootDesigner.ReferenceManager.RegisterTagPrefix(control.GetType());
            RootDesigner.AddControlToDocument(control, referenceControl, ControlLocation.After);
        }

        void OnAdornmentDirty(object sender, EventArgs e) {
            // Reports a change on the chart's SpecialObjects property with null old and new
            // values, which is enough for the change service to treat the chart as modified.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(CurrentChart);
            PropertyDescriptor prop = props["SpecialObjects"];
            RaiseComponentChanged(prop, null, null);
        }

        public void OnExternalDataSourceSet(object dataSource) {
            // Only data sources whose assembly has the name checked below get their provider
            // namespace's tag prefix registered; a null or any other data source registers
            // nothing.
            if (dataSource != null) {
                Assembly assembly = dataSource.GetType().Assembly;
                if (assembly.GetName().Name == "DravoTec.WebForms.Data")
                    RootDesigner.ReferenceManager.RegisterTagPrefix(assembly.GetType("DravoTec.WebForms.DataProviders.PrefixControl"));
            }
        }

        [Category("Attributes"), EldevexDescription("Chart.Gallery")]
        public object Gallery	{
            get {
                // When the stored GalleryAttributes implements IGalleryType, it is first passed
                // the current gallery name through GetAttr with DesignString and then returned;
                // otherwise the raw attributes object is returned.
                Chart c = CurrentChart;
                IGalleryType t = c.GalleryAttributes as IGalleryType;
                if (t != null) {
                    t.GetAttr(0, GalleryAttribute.DesignString, c.Gallery.ToString(), null);
                    return t;
                } 
                return c.GalleryAttributes;
            }
            set {
                // A null assignment is ignored; otherwise the gallery is set, reported as a
                // SpecialObjects change, the action lists are rebuilt, and the type descriptor
                // cache is cleared so the grid queries the chart's properties again.
                if (value == null)
                    return;
                CurrentChart.Gallery = (DravoTec.WebForms.Gallery) value;
                OnAdornmentDirty(null, EventArgs.Empty);
                RefreshActionList();
                TypeDescriptor.Refresh(CurrentChart);
            }
        }

        public bool ShouldSerializeGallery()	{
            // Delegates to the component's public ShouldSerializeGallery found by reflection, so
            // persistence of Gallery follows the chart's own rule.
            object c = Component;
            System.Reflection.MethodInfo mi = c.GetType().GetMethod("ShouldSerializeGallery");
            return (bool) mi.Invoke(c, new object[0]);
        }

        public void RefreshActionList() {
            if (externalDesigner != null)
                externalDesigner.RefreshActionList();
        }

        public override string GetPersistenceContent()	{
            Chart c = CurrentChart;
            // SavingToWebForm is true only while the base designer serializes the chart to markup,
            // so the chart can tell that case apart, and it is reset afterwards.
            c.SavingToWebForm = true;
            string ret = base.GetPersistenceContent();
            c.SavingToWebForm = false;	
            return ret;
        }

        public override String GetDesignTimeHtml()	{
            Chart c = ViewChart;
            // The design-time HTML is only an empty img placeholder carrying the chart's Width and
            // Height formatted with the invariant culture; the visible preview comes from OnPaint.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                "<img width=\"{0}\" height=\"{1}\"/>", c.Width, c.Height);
      
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce) {
            // Every change discards the cached preview so the next OnPaint re-renders it, and the
            // work specific to DataSourceID or Gallery runs only when a preview had been cached.
            if (previewBitmap != null) {
                previewBitmap.Dispose();
                previewBitmap = null;

                // A null Member, meaning a change to the whole component, maps to null and matches
                // no case.
                switch (ce.Member == null ? null : ce.Member.Name) {
                    case "DataSourceID":
                        OnDataSourceIdChanged();
                        break;

                    case "Gallery":
                        doGallery();
                        break;
                }
            }

            base.OnComponentChanged(sender, ce);
        }

        void OnDataSourceIdChanged() {
            // A new DataSourceID is reported to the chart through IDataAmbient, any directly
            // assigned DataSource is cleared, and the design-time random data is regenerated.
            Chart c = CurrentChart;
            IDataAmbient a = c;
            a.ChangeDataSourceAtDesignTime();
            if (c.DataSource != null)
                c.DataSource = null;
            c.RandomData.Update();
        }

        void doGallery(){
            if (ViewChart == null)
                return;
            // Each extension of the view chart that is an IComponent is reported as changed and
            // has its descriptor cache refreshed, so extensions pick up the new gallery.
            foreach (object extension in ViewChart.Extensions) {
                IComponent component = extension as IComponent;
                if (component != null)
                    NotifyComponentChanged(component);
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            Chart c = ViewChart;
            // The preview is painted once into a bitmap the size of the designer bounds and reused
            // on later paints until OnComponentChanged clears it; it is drawn unscaled at the
            // origin.
            if (previewBitmap == null) {
                Rectangle bounds = GetBounds();
                previewBitmap = new Bitmap(bounds.Width, bounds.Height);
                Graphics graphics = Graphics.FromImage(previewBitmap);
                GraphicsEx g = new GraphicsEx(graphics);
                c.PaintChart(g, bounds, false);
                g.Dispose();
            }
            e.Graphics.DrawImageUnscaled(previewBitmap, 0, 0);
        }

        protected override void OnSchemaRefreshed() {
            base.OnSchemaRefreshed();
            // After the schema refresh, random sample data is regenerated and the chart is
            // reported as changed so the surface picks up the new data shape.
            ViewChart.RandomData.Update();
            NotifyComponentChanged((IComponent) ViewChart);
        }

        static void NotifyComponentChanged(IComponent c) {
            IComponentChangeService s = null;
            // The change service is reached through the component's site; components without a
            // site skip the notification but still get TypeDescriptor.Refresh.
            if (c.Site != null)
                s = (IComponentChangeService) c.Site.GetService(typeof(IComponentChangeService));
            if (s != null)
                s.OnComponentChanged(c, null, null, null);
            TypeDescriptor.Refresh(c);
        }

        internal IEnumerable GetDataSource(bool designtime) {
            // Passing true returns the base designer's design-time data source, and passing false
            // returns its sample data.
            return designtime ? GetDesignTimeDataSource() : GetSampleDataSource();
        }

        protected override bool UseDataSourcePickerActionList {
            get {
                // don't show datasource picker dialog on the PropertiesDesigner side
                return false;
            }
        }

        /// <summary>
        /// Each value is a distinct power of two so they combine by bitwise OR; for example,
        /// Primary | Tertiary is 5.
        /// </summary>
        [Flags]
        internal enum DesignerFlags {
            Primary = 1,
            Secondary = 2,
            Tertiary = 4,
            Quaternary = 8
        }
    }

    public sealed class SpecialObjectsCollection : ICollection {
        /// <summary>
        /// Items are kept in insertion order and are applied to a chart by ApplyToChart.
        /// </summary>
        ArrayList items;

        public SpecialObjectsCollection() {
            items = new ArrayList();
        }

        /// <summary>
        /// A generic HTML element becomes a typed object: its tag name is looked up
        /// case-insensitively as a type in the assembly named by an AssemblyName attribute, or else
        /// in the executing assembly, and built with the parameterless constructor. Tags with no
        /// matching type are dropped, and any other object is stored as it is.
        /// </summary>
        public void Add(object obj) {
            Assembly assembly;
            System.Web.UI.HtmlControls.HtmlGenericControl hgc = obj as System.Web.UI.HtmlControls.HtmlGenericControl;
            if (hgc != null) {
                // emulate new syntax
                string typeName = (string) hgc.Attributes["AssemblyName"];
                if (typeName == null) 
                    assembly = Assembly.GetExecutingAssembly();
                else
                    assembly = Assembly.Load(typeName);
                Type t = assembly.GetType(hgc.TagName, false, true);
                if (t == null)
                    return;
                System.Reflection.ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes);
                obj = ctor.Invoke(null);
                if (obj == null)
                    return;
                foreach (string key in hgc.Attributes.Keys) {
                    // Attributes without a matching public instance property, matched ignoring
                    // case, are skipped.
                    PropertyInfo pi = t.GetProperty(key, BindingFlags.Instance|BindingFlags.Public|BindingFlags.IgnoreCase);
                    if (pi == null)
                        continue;
                    // A TypeConverterAttribute on the property takes precedence, and its converter
                    // type is built through a constructor that takes the property's Type; without
                    // one, the default converter for the property type is used.
                    object[] attrs = pi.GetCustomAttributes(typeof(System.ComponentModel.TypeConverterAttribute), false);
                    TypeConverter converter;
                    if (attrs != null && attrs.Length > 0) {
                        converter = (TypeConverter) 
                            Type.GetType(((System.ComponentModel.TypeConverterAttribute) attrs[0]).ConverterTypeName)
                            .GetConstructor(new Type[] { typeof(Type) }).Invoke(new object[] { pi.PropertyType });
                    }
                    else
                        converter = TypeDescriptor.GetConverter(pi.PropertyType);
                    // A value is assigned only when the converter accepts strings; otherwise that
                    // attribute is ignored.
                    if (converter != null && converter.CanConvertFrom(typeof(string))) {
                        object v = converter.ConvertFrom(hgc.Attributes[key]);
                        pi.SetValue(obj, v, null);
                    }
                }
            }
            items.Add(obj);
        }

        internal void ApplyToChart(Chart chart) {
            // Each item is routed by the first interface it matches, checked in this order:
            // border, background, gallery type, then data provider. Objects that match none are
            // ignored, and later items of one kind are applied after earlier ones.
            foreach (object obj in items) {
                if (obj is Adornments.IBorderAdornment)
                    chart.SetBorder(obj as IAdornment);
                else if (obj is Adornments.IBackgroundAdornment)
                    chart.SetBackground(obj as IAdornment);
                else if (obj is IGalleryType) 
                    chart.AllSeries.StoreGalleryType(chart.AllSeries.Gallery, (IGalleryType) obj, true);
                else if (obj is IDataProviderEx) {
                    // At design time the provider is assigned through the DataSource property; at
                    // run time SetDataSourceValue is used instead.
                    if (chart.IsDesignMode)
                        chart.DataSource = obj;
                    else
                        chart.SetDataSourceValue(obj);
                }
            }
        }

        /// <summary>
        /// Stores an object without the HTML-tag conversion that Add performs.
        /// </summary>
        internal void AddRaw(object obj) {
            items.Add(obj);
        }

        public object this[int index] {
            get { return null; }
        }

        public IEnumerator GetEnumerator() {
            return items.GetEnumerator();
        }

        public void CopyTo(Array array, int index) {
            items.CopyTo(array, index);
        }

        public object SyncRoot {
            get { return items.SyncRoot; }
        }

        public bool IsSynchronized {
            get { return items.IsSynchronized; }
        }

        public int Count {
            get { return items.Count; }
        }
    }

    /// <summary>
    /// Contract for an off-screen drawing target, where RequestBuffer returns a Graphics for a
    /// buffer of the given size and PaintBuffer hands back the bitmap, optionally passing ownership
    /// to the caller.
    /// </summary>
    public abstract class GraphicsBuffer : IDisposable {
        public abstract Graphics RequestBuffer(Graphics dest, int width, int height);
        public abstract Bitmap PaintBuffer(bool bTakeOwnership);
        public abstract void Dispose();
    }

    sealed class BitmapGraphicsBuffer : GraphicsBuffer, IDisposable {
        Bitmap bitmap;
        Graphics graphics;

        public override Graphics RequestBuffer(Graphics dest, int width, int height) {
            // Each call allocates a fresh bitmap of width by height and returns a Graphics that
            // draws into it.
            bitmap = new Bitmap(width, height);
            graphics = Graphics.FromImage(bitmap);
            return graphics;
        }

        public override Bitmap PaintBuffer(bool takeOwnership) {
            // With takeOwnership true the field is cleared so Dispose leaves the returned bitmap
            // alone; with false the buffer keeps it and disposes it later.
            Bitmap w = bitmap;
            if (takeOwnership)
                bitmap = null;
            return w;
        }
    
        public override void Dispose() {
            // The Graphics is disposed before the bitmap it draws on, and both fields are nulled
            // so repeated calls do nothing.
            if (graphics != null) {
                graphics.Dispose();
                graphics = null;
            }
            if (bitmap != null) {
                bitmap.Dispose();
                bitmap = null;
            }
        }
    
        void IDisposable.Dispose() {
            Dispose();
        }
    }

    /// <summary>
    /// Property-grid converter that displays a collection as a count string and expands it into one
    /// row per element.
    /// </summary>
    class CollectionItemsConverter : ExpandableObjectConverter {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)	{
            // For example, a collection of three elements displays as "3 Items", with the count
            // formatted in the current culture, and a null value displays as "[NULL]".
            if (destinationType == typeof(String)) {
                if (value == null)
                    return "[NULL]";
                return ((ICollection) value).Count.ToString(System.Globalization.CultureInfo.CurrentCulture) + " Items";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            System.Collections.Generic.List<PropertyDescriptor> x = new System.Collections.Generic.List<PropertyDescriptor>();
            int index = 0;
            // The index follows enumeration order, so descriptor i belongs to the i-th element.
            ICollection col = (ICollection) value;
            foreach (object obj in col) {
                x.Add(new CollectionItemDescriptor(obj, index));
                index++;
            }
            return new PropertyDescriptorCollection(x.ToArray());
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)	{
            // Expansion is offered only when the context can supply the property value and the
            // collection is non-empty; any exception while reading the value, including a failed
            // cast, counts as not supported.
            if (context == null || context.Instance == null || context.PropertyDescriptor == null)
                return false;
            try	{					
                object value = context.PropertyDescriptor.GetValue(context.Instance);
                if (value == null) 
                    return false;
                ICollection col = (ICollection) value;
                return col.Count != 0;
            }
            catch (Exception) {
                return false;
            }
        }
    }

    /// <summary>
    /// Descriptor that exposes one collection element as a pseudo-property named by its ToString
    /// text and displayed by its index.
    /// </summary>
    class CollectionItemDescriptor : PropertyDescriptor {
        int index;
        object item;
        bool changed;
  
        public CollectionItemDescriptor(object obj, int i) : base(obj.ToString(), null) {
            index = i;
            item = obj;
            // Subscribes to value-change notifications for every property of the element, so edits
            // made inside the element mark this descriptor as changed.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(item);
            foreach (PropertyDescriptor pr in props)
                pr.AddValueChanged(item, new EventHandler(OnItemPropertyChanged));
        }

        public override Object GetValue(Object component) {
            return item;
        }

        void OnItemPropertyChanged(Object sender, EventArgs e) {
            // Raises this descriptor's own change event and then records the change, so
            // ShouldSerializeValue returns true from then on.
            OnValueChanged(item, EventArgs.Empty);
            changed = true;    
        }

        public override Boolean ShouldSerializeValue(Object component) {
            return changed;
        }
  
        public override String DisplayName {
            // For example, the element at index 2 displays as "[2]".
            get { return "[" + index.ToString() + "]"; }
        }

        public override Type PropertyType {
            get { return item.GetType(); }
        }

        public override void SetValue(Object component, Object value) {
            // Replaces the held reference, so GetValue, PropertyType and ComponentType reflect the
            // new object afterwards.
            item = value;
        }

         public override Boolean CanResetValue(Object component) {
            return false;
        }

        public override Type ComponentType   {
            get { return item.GetType(); }
        }

        public override Boolean IsReadOnly {
            get { return false; }
        }

        public override TypeConverter Converter {
            get { return TypeDescriptor.GetConverter(PropertyType); }
        }

        public override void ResetValue(Object component) {
        }

        protected override void FillAttributes(IList attributeList) {
            base.FillAttributes(attributeList);
            // NotifyParentProperty makes the grid treat edits of this element as changes to the
            // parent collection property.
            attributeList.Add(new NotifyParentPropertyAttribute(true));
        }
    }
}
