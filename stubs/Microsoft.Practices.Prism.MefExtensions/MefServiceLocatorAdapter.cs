// Stand-in for Prism 4's MefServiceLocatorAdapter (Microsoft.Practices.Prism.MefExtensions), which no registry
// serves here: the service locator answers from the MEF container.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer compositionContainer;

        public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
        {
            this.compositionContainer = compositionContainer;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var exports = this.compositionContainer.GetExports(serviceType, null, null);
            return exports.Select(export => export.Value).ToList();
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            var exports = this.compositionContainer.GetExports(serviceType, null, key);
            if (exports != null && exports.Any())
            {
                // Several exports of one contract: the last one wins, as in Prism.
                return exports.Last().Value;
            }

            throw new ActivationException(
                string.Format("Activation error occurred while trying to get instance of type {0}, key \"{1}\"", serviceType.Name, key));
        }
    }
}
