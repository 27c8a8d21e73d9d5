/*
 * Process-wide singleton that holds the active security provider and re-raises the provider's
 * SecurityChanged as its own event with itself as sender; that event is the source
 * UISecurityChangeEventManager subscribes to.
 */
using System;

namespace FENROBEX.CommonUI.Security
{
    public class UISecurityManager
    {
        static UISecurityManager _instance = new UISecurityManager();

        private UISecurityManager()
        {
        }

        public static UISecurityManager Instance
        {
            get { return _instance; }
        }

        public IUISecurityProvider SecurityProvider
        {
            get
            {
                return _provider;
            }
            // The setter subscribes to the new provider's event, so SetProvider needs a non-null
            // provider; until it is called, SecurityProvider is null.
            private set
            {
                this._provider = value;
                this._provider.SecurityChanged += provider_SecurityChanged;
            }
        }

        private void provider_SecurityChanged(object sender, EventArgs e)
        {
            if (this.SecurityChanged != null)
            {
                this.SecurityChanged(this, e);
            }
        }

        private IUISecurityProvider _provider;

        public void SetProvider(IUISecurityProvider securityServer)
        {
            this.SecurityProvider = securityServer;
        }

        public event EventHandler SecurityChanged;
    }
}
