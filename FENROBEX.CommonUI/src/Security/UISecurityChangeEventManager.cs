/*
 * Weak event manager that lets listeners such as SecurityBehavior receive
 * UISecurityManager.SecurityChanged without that event holding strong references to them.
 * Listeners are added and removed through the static methods, which go through the single
 * registered manager instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.Security
{
    public class UISecurityChangeEventManager : WeakEventManager
    {
        #region Interface
        public static void AddListener(UISecurityManager source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(UISecurityManager source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }
        #endregion

        #region Override
        /// <summary>
        /// WeakEventManager calls this when the first listener for a source is added, and
        /// StopListening when it stops listening to that source, so each source is subscribed once.
        /// </summary>
        protected override void StartListening(Object source)
        {
            ((UISecurityManager)source).SecurityChanged += SecurityProvider_SecurityChanged;
        }

        protected override void StopListening(Object source)
        {
            ((UISecurityManager)source).SecurityChanged -= SecurityProvider_SecurityChanged;
        }
        #endregion

        #region Callback
        private void SecurityProvider_SecurityChanged(object sender, EventArgs e)
        {
            // DeliverEvent hands the event to each still-alive listener's ReceiveWeakEvent along
            // with this manager's type.
            DeliverEvent(sender, e);
        }
        #endregion

        #region Property
        private static UISecurityChangeEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(UISecurityChangeEventManager);
                UISecurityChangeEventManager manager = (UISecurityChangeEventManager)GetCurrentManager(managerType);

                // at first use, create and register a new manager
                if (manager == null)
                {
                    manager = new UISecurityChangeEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }
        #endregion
    }
}
