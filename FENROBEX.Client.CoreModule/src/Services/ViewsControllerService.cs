/*
 * Tracks the view tokens that modules register and uses Prism regions to bring the matching view
 * to the front. Adding a token stores it, or each of its submodules, in a set and publishes
 * ViewTokenAddedEvent. Views are switched in two ways. SwitchViewCommand activates a token's view
 * on the calling thread. The string-based SwitchView finds tokens by view code, then activates
 * each one through the dispatcher captured at construction and passes an optional navigation
 * object to the view's data context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Events.ViewTokenEvents;

namespace FENROBEX.Client.CoreModule.Services
{
    [Export(typeof(IViewsControllerService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ViewsControllerService : IViewsControllerService
    {
        #region Private members
        readonly IRegionManager _RegionManager;

        readonly IEventAggregator _eventAggregator;

        #endregion
        #region Private Fields
        /// <summary>
        /// A set, so adding a token equal to one already held leaves the collection unchanged.
        /// </summary>
        private HashSet<ViewToken> _Tokens;
        #endregion

        #region Constructor
        [ImportingConstructor]
        public ViewsControllerService(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _RegionManager = regionManager;
            _eventAggregator = eventAggregator;
            _Tokens = new HashSet<ViewToken>();

            // Captures the dispatcher of the thread that creates this service; the navigating
            // SwitchView runs its region work through it.
            _mainDispatcher = Dispatcher.CurrentDispatcher;

            // Binds to the single-argument SwitchView, because a method with an optional parameter
            // cannot convert to Action<ViewToken>; this path does not go through the dispatcher.
            SwitchViewCommand = new DelegateCommand<ViewToken>(this.SwitchView);
        }

        #endregion

        #region IViewsSwitch members

        public DelegateCommand<ViewToken> SwitchViewCommand
        {
            get;
            private set;
        }

        #endregion

        #region IViewsController members
        private IDialogController _dController;
        private readonly Dispatcher _mainDispatcher;

        public IEnumerable<ViewToken> GetViewTokens(string regionName)
        {
            // The query is deferred, so it reflects the set when enumerated, and enumerating it
            // while tokens are added throws InvalidOperationException.
            return _Tokens.Where(p => p.RegionName == regionName);
        }

        public void AddViewToken(ViewToken token)
        {
            // For a multi-submodule token only its submodules are stored, yet the event is still
            // published with the container token.
            if (token is MultiSubmodulesViewToken)
            {
                foreach (ViewToken child in (token as MultiSubmodulesViewToken).Submodules)
                {
                    _Tokens.Add(child);
                }
            }
            else
            {
                _Tokens.Add(token);
            }

            _eventAggregator.GetEvent<ViewTokenAddedEvent>().Publish(token);
        }

        public void RemoveViewToken(ViewToken viewCode)
        {
            // Removes the equal entry only and publishes no event.
            _Tokens.Remove(viewCode);
        }

        void SwitchView(ViewToken token)
        {
            try
            {
                // An unregistered region name makes the indexer throw, which the catch below logs.
                IRegion currentRegion = _RegionManager.Regions[token.RegionName];
                object view = currentRegion.GetView(token.ViewCode);

                if (view == null)
                {
                    UILoggerUtils.LogError("Failed to obtain module" + token.ViewCode);
                    return;
                }

                currentRegion.Activate(view);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }


        void SwitchView(ViewToken token, object navigationConfiguration = null)
        {
            // The lookup sits outside both the try and the dispatcher call, so an unknown region
            // name throws to the caller instead of being logged.
            IRegion region = _RegionManager.Regions[token.RegionName];
            // Invoke is synchronous, so the caller blocks until the view is activated and
            // navigated.
            _mainDispatcher.Invoke(new Action(() =>
            {
                try
                {
                    object view = region.GetView(token.ViewCode);

                    if (view == null)
                    {
                        UILoggerUtils.LogError("Failed to obtain module" + token.ViewCode);
                        return;
                    }

                    region.Activate(view);

                    UserControl userControl = view as UserControl;
                    // Navigation happens only when the view is a UserControl whose DataContext
                    // implements IModuleNavigate; otherwise the view is just activated.
                    if (userControl != null && navigationConfiguration != null)
                    {
                        if (userControl.DataContext is IModuleNavigate)
                        {
                            (userControl.DataContext as IModuleNavigate).Navigate(navigationConfiguration);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }));
        }

        public void SwitchView(string moduleCode, object navigateModuleConfiguration)
        {
            // Every token with a matching view code is switched: tokens coded "X" in regions A and
            // B both activate, in set order, and no match does nothing.
            foreach (var item in _Tokens)
            {
                if (item.ViewCode == moduleCode)
                {
                    SwitchView(item, navigateModuleConfiguration);
                }
            }
        }

        #endregion
    }
}
