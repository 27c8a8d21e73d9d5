/*
 * Fills a Prism region with every MEF-exported view whose metadata names that region, adding each
 * view under its metadata view name. It runs when the behavior attaches and again each time
 * imports are satisfied, including recomposition.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Regions;

namespace FENROBEX.Client.Infrastructure.Behaviors
{
    [Export(typeof(AutoPopulateExportedViewsBehavior))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AutoPopulateExportedViewsBehavior : RegionBehavior, IPartImportsSatisfiedNotification
    {
        protected override void OnAttach()
        {
            AddRegisteredViews();
        }

        [ImportMany(AllowRecomposition = true)]
        public System.Lazy<object, IViewRegionRegistration>[] RegisteredViews { get; set; }

        public void OnImportsSatisfied()
        {
            AddRegisteredViews();
        }

        private void AddRegisteredViews()
        {
            // Imports can be satisfied before the behavior is attached, when Region is still null;
            // OnAttach then adds the views later.
            if (this.Region != null)
            {
                foreach (var viewToRegister in this.RegisteredViews)
                {
                    if (viewToRegister.Metadata.RegionName == this.Region.Name)
                    {
                        var view = viewToRegister.Value;
                        // This check keeps a view from being added twice, because this method runs
                        // on attach and again on every recomposition.
                        if(!this.Region.Views.Contains(view))
                            this.Region.Add(view, viewToRegister.Metadata.ViewName);
                    }
                }
            }
        }
    }
}
