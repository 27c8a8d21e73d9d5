/*
 * Design-time support for a component that must be bound to a Chart on the same form. Initialize
 * stores the extension and listens for component removal. The ChartId property, placed in the
 * property grid under the name "Chart", reads and writes the extension's ChartId and Chart,
 * raising changing and changed notifications around each write. PreFilterProperties hides most
 * properties until a chart is bound, and TypeDescriptor.Refresh after each write makes the grid
 * filter them again. CreateComponentsCore is the static entry point that builds a chart and an
 * extension together and wires the extension to it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Reflection;
using System.Windows.Forms;



namespace DravoTec.WebForms.Internal
{
    /// <summary>
    /// Provides design-time functionality and services for <see cref="Chart"/> extensions.
    /// </summary>
    public class LinkedExtensionDesigner : System.Web.UI.Design.ControlDesigner
    {
        /// <summary>
        /// The designer's own property that PreFilterProperties lists under the "Chart" key.
        /// </summary>
        private const string ChartIdPropertyName = "ChartId";
        /// <summary>
        /// Stands for "no chart bound": the ChartId getter returns it for a null or empty id, and
        /// assigning it through the setter unbinds the extension.
        /// </summary>
        private const string DefaultChartIdPropertyValue = "Select a Chart";
        private IComponent _attachedExtension;
        internal bool FilterToCoreProperties = true;
        /// <summary>
        /// Filters the properties for the current <see cref="LinkedExtensionDesigner"/>.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            // Runs before any filtering, so the filtering below works on the full property set.
            base.PreFilterAttributes(properties);
            if (FilterToCoreProperties)
            {
                // These four are kept before the dictionary may be cleared, so they can be put
                // back afterwards.
                PropertyDescriptor[] names = new PropertyDescriptor[4];
                names[0] = (PropertyDescriptor)properties["Name"];
                names[1] = (PropertyDescriptor)properties["DynamicProperties"];
                names[2] = (PropertyDescriptor)properties["ID"];
                names[3] = (PropertyDescriptor)properties["EnableViewState"];
                ILinkedExtension extension = _attachedExtension as ILinkedExtension;
                // With no extension or no bound chart, every property is dropped; only Chart and
                // any of the four kept entries that existed stay visible.
                if (extension == null || extension.Chart == null)
                {
                    properties.Clear();
                }
                properties.Remove("Visible");
                // The descriptor is looked up on the designer, not the component, so the grid
                // edits the designer's ChartId.
                properties["Chart"] = TypeDescriptor.GetProperties(this).Find(ChartIdPropertyName, false);
                foreach (PropertyDescriptor name in names)
                {
                    if (name != null)
                    {
                        properties[name.Name] = name;
                    }
                }
            }
            else
            {
                properties["Chart"] = TypeDescriptor.GetProperties(this).Find(ChartIdPropertyName, false);
            }
        }
        /// <summary>
        /// Invoked after the <see cref="Component"/> has been created and all properties have been set to allow the designer to perform final initialization of the <see cref="Component"/>.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            IComponentChangeService service = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (service != null)
            {
                service.ComponentRemoving += new ComponentEventHandler(service_ComponentRemoving);
            }
            // Stored after the subscription; every later binding step casts this to
            // ILinkedExtension.
            _attachedExtension = component;
        }
        /// <summary>
        /// Occurs when the component change service is about to remove its component.
        /// </summary>
        void service_ComponentRemoving(object sender, ComponentEventArgs e)
        {
            // Reacts both when the extension itself and when the chart it points to is deleted.
            if (e.Component == _attachedExtension || e.Component == this.Chart)
            {
                // Null is not the placeholder, so the setter's second branch runs: the extension's
                // id becomes null, and Chart is then resolved from the placeholder text the getter
                // now returns.
                ChartId = null;
                IComponentChangeService service = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
                if (service != null)
                {
                    // A new delegate with the same target and method compares equal, so this
                    // removes the handler added in Initialize.
                    service.ComponentRemoving -= new ComponentEventHandler(service_ComponentRemoving);
                }
            }
        }
        // properties
        /// <summary>
        /// Holds the identifier of the <see cref="Chart"/> to which this extension is bound.
        /// </summary>
        [Editor(typeof(DropDownEditor), typeof(UITypeEditor))]
        [DefaultValue(DefaultChartIdPropertyValue)]
        public string ChartId
        {
            get
            {
                string id;
                ILinkedExtension extension = _attachedExtension as ILinkedExtension;
                // A component that does not implement ILinkedExtension always shows as unbound.
                if (extension == null)
                {
                    id = null;
                }
                else
                {
                    id = extension.ChartId;
                }
                if (String.IsNullOrEmpty(id))
                {
                    return DefaultChartIdPropertyValue;
                }
                else
                {
                    return id;
                }
            }
            set
            {
                ILinkedExtension extension = _attachedExtension as ILinkedExtension;
                if (extension == null)
                {
                    // Nothing is changed and no change notifications are raised for a component
                    // that cannot be bound.
                    ShowChartWarning(true);
                    return;
                }
                // The changing and changed calls bracket the writes so the designer host records
                // them as one change to the extension.
                this.OnComponentChanging(this, new ComponentChangingEventArgs(_attachedExtension, null));
                if (value == DefaultChartIdPropertyValue)
                {
                    // Refreshing before clearing reaches the designer of the chart being unbound,
                    // since ForceReload reads extension.Chart.
                    ForceReload();
                    extension.ChartId = null;
                    extension.Chart = null;
                }
                else
                {
                    extension.ChartId = value;
                    // Chart resolves the name just stored; if the container has no component by
                    // that name, Chart is set to null.
                    extension.Chart = this.Chart as DravoTec.WebForms.Chart;
                    // Refreshing after the assignment reaches the newly bound chart's designer.
                    ForceReload();
                }
                OnComponentChanged(this, new ComponentChangedEventArgs(_attachedExtension, null, null, null));
                // Makes the property grid rebuild the list, so PreFilterProperties can show the
                // full set once a chart is bound.
                TypeDescriptor.Refresh(_attachedExtension);
            }
        }
        private object Chart
        {
            get
            {
                string id = this.ChartId;
                // ChartId never returns null, so only a missing component or site returns null
                // here.
                if (id == null || this.Component == null || this.Component.Site == null)
                {
                    return null;
                }
                // Looks up a sibling component by name; the placeholder name normally matches
                // nothing.
                return this.Component.Site.Container.Components[id];
            }
        }
        private void ForceReload()
        {
            ILinkedExtension extension = _attachedExtension as ILinkedExtension;
            if (extension != null)
            {
                IComponent target = extension.Chart;
                if (target != null)
                {
                    // Goes through the chart's own site to find its designer, then calls
                    // RefreshActionList on that designer by reflection.
                    IDesignerHost host = target.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null)
                    {
                        IDesigner designer = host.GetDesigner(target);
                        if (designer != null)
                        {
                            designer.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, designer, new object[0]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// chartFound picks the message: true when a chart exists but binding failed, false when
        /// the form has no chart.
        /// </summary>
        internal static void ShowChartWarning(bool chartFound)
        {
            if (chartFound)
            {
                MessageBox.Show("A chart was found in your form but the extension can not attach to it.\n" +
                        "Please close the project, re-open it and set the Chart property for this extension using the Property Editor.",
                        "Warning ...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                MessageBox.Show("No chart was found in your form.\n" +
                        "Please drop a Chart from the Toolbox in order to use this extension at design-time.",
                        "Warning ...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        // static functions to be called in the CreateComponentsCore method of the designer class
        /// <summary>
        /// Provides support for designers components specific to an extension type.
        /// </summary>
        /// <param name="host">An <see cref="IDesignerHost"/> that enables a designer to create its child components.</param>
        /// <param name="extensionType">The <see cref="Type"/> to create an appropriate child component for.</param>
        /// <returns>An array of two components representing the <see cref="Chart"/> and the <paramref name="extensionType"/>.</returns>
        public static IComponent[] CreateComponentsCore(IDesignerHost host, Type extensionType)
        {
            // The references make the project load the Chart assembly, the assembly named after it
            // with ".Adornments" appended, and the extension's assembly.
            ITypeResolutionService ts = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
            if (ts != null)
            {
                // Any failure here is swallowed; references after the failing step are then
                // skipped.
                try
                {
                    ts.ReferenceAssembly(typeof(DravoTec.WebForms.Chart).Assembly.GetName());
                    string chartAssemblyName = typeof(DravoTec.WebForms.Chart).Assembly.GetName().Name;
                    Assembly adornments = Assembly.Load(chartAssemblyName + ".Adornments");
                    ts.ReferenceAssembly(adornments.GetName());
                    ts.ReferenceAssembly(extensionType.Assembly.GetName());
                }
                catch
                {
                }
            }
            // Both types are resolved through the service so the instances come from the
            // assemblies the project references.
            Type chartType = ts.GetType(typeof(DravoTec.WebForms.Chart).FullName);
            IComponent chart = (IComponent)chartType.GetConstructor(Type.EmptyTypes).Invoke(null);
            extensionType = ts.GetType(extensionType.FullName);
            IComponent extension = (IComponent)extensionType.GetConstructor(Type.EmptyTypes).Invoke(null);
            try
            {
                // Binds the new extension to the new chart; a failure only shows the "chart found"
                // warning and the components are still created.
                extensionType.InvokeMember("Chart", BindingFlags.SetProperty, null, extension, new object[] { chart });
            }
            catch
            {
                ShowChartWarning(true);
            }
            if (host.Container != null)
            {
                // The chart is added before the extension, matching the order of the returned
                // array: chart first, extension second.
                host.Container.Add(chart);
                host.Container.Add(extension);
            }
            return new IComponent[] { chart, extension };
        }
        /// <summary>
        /// Gets the HTML markup used to represent the component at design time.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            // Shows the bound chart's id, or the placeholder text when none is bound.
            return CreatePlaceHolderDesignTimeHtml(this.ChartId);
        }
        /// <summary>
        /// Raises the <see cref="ComponentChanged"/> event for the specified target component.
        /// </summary>
        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // This override also runs for the ChartId setter's own change notification.
            base.OnComponentChanged(sender, ce);
            IComponent chart = this.Chart as IComponent;
            if (chart != null)
            {
                IComponentChangeService service = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
                if (service != null)
                {
                    // Also reports the bound chart as changed, so changes made through the
                    // extension reach the chart's designer as well.
                    service.OnComponentChanged(chart, null, null, null);
                }
            }
        }
    }
}
