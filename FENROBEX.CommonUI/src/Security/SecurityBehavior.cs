/*
 * Attaches to a WPF element and enables or shows it only when the provider held by
 * UISecurityManager reports the configured action as Valid. It re-checks when attached, when
 * ServerID or Components change, and whenever UISecurityManager raises SecurityChanged, which
 * arrives through a weak event manager so the subscription does not keep the behavior alive.
 * Server mode, action and behavior type are copied into fields by their change callbacks and read
 * from there by Validate; the server mode picks which provider overload is asked. Results are
 * applied on the element's dispatcher thread, and a failed check falls back to disabling or hiding
 * the element.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Permissions.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace FENROBEX.CommonUI.Security
{
    public class SecurityBehavior : Behavior<FrameworkElement>, IWeakEventListener
    {
        /// <summary>
        /// Holds the last result of Validate so bindings can read it; it stays Uknown until a check
        /// completes.
        /// </summary>
        public static readonly DependencyProperty SecurityStateProperty = DependencyProperty.Register("SecurityState", typeof(SecurityState), typeof(SecurityBehavior), new PropertyMetadata(SecurityState.Uknown));
        public static readonly DependencyProperty ServerModeProperty = DependencyProperty.Register("ServerMode", typeof(SecurityServerMode), typeof(SecurityBehavior), new PropertyMetadata(SecurityServerMode.MultiServer, ServerModeChangedCallback));
        public static readonly DependencyProperty SecurityActionProperty = DependencyProperty.Register("SecurityAction", typeof(SecurityActions), typeof(SecurityBehavior), new PropertyMetadata(SecurityActions.None, SecurityActionChangedCallback));
        public static readonly DependencyProperty ServerIDProperty = DependencyProperty.Register("ServerID", typeof(Guid), typeof(SecurityBehavior), new PropertyMetadata(Guid.Empty, ServerIDChangedCallback));
        /// <summary>
        /// ServerURL has no change callback, so changing only the URL does not trigger a new check;
        /// it is read at the next validation.
        /// </summary>
        public static readonly DependencyProperty ServerURLProperty = DependencyProperty.Register("ServerURL", typeof(string), typeof(SecurityBehavior), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ComponentsProperty = DependencyProperty.Register("Components", typeof(IEnumerable<Guid>), typeof(SecurityBehavior), new PropertyMetadata(null,ComponentsChangedCallback));
        public static readonly DependencyProperty BehaviorTypeProperty = DependencyProperty.Register("BehaviorType", typeof(SecurityBehaviorType), typeof(SecurityBehavior), new PropertyMetadata(SecurityBehaviorType.Enable, BehaviorTypePropertyChangedCallback));

        private BooleanToVisibilityConverter _visibilityConverter;
        private SecurityActions _securityActions;
        /// <summary>
        /// This field and the next start at the same values as their property defaults, so Validate
        /// behaves as configured even if those properties were never set.
        /// </summary>
        private SecurityServerMode _securityServerMode = SecurityServerMode.MultiServer;
        private SecurityBehaviorType _securityBehaviorType = SecurityBehaviorType.Enable;

        public SecurityBehavior()
        {
            this._visibilityConverter = new BooleanToVisibilityConverter();
        }

        public SecurityState SecurityState
        {
            get { return (SecurityState)GetValue(SecurityStateProperty); }
            set { SetValue(SecurityStateProperty, value); }
        }

        public SecurityServerMode ServerMode
        {
            get { return (SecurityServerMode)GetValue(ServerModeProperty); }
            set { SetValue(ServerModeProperty, value); }
        }

        private static void ServerModeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SecurityBehavior;
            if (behavior != null)
            {
                behavior._securityServerMode = (SecurityServerMode)e.NewValue;
            }
        }

        public SecurityActions SecurityAction
        {
            get { return (SecurityActions)GetValue(SecurityActionProperty); }
            set { SetValue(SecurityActionProperty, value); }
        }

        /// <summary>
        /// Only stores the new action; unlike ServerID and Components, a new action takes effect at
        /// the next Validate, not immediately.
        /// </summary>
        private static void SecurityActionChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SecurityBehavior;
            if (behavior != null)
            {
                behavior._securityActions = (SecurityActions)e.NewValue;
            }
        }

        public Guid ServerID
        {
            get { return (Guid)GetValue(ServerIDProperty); }
            set { SetValue(ServerIDProperty, value); }
        }

        /// <summary>
        /// Can fire before the behavior is attached; Validate then finds no element, the failure is
        /// logged and DenyOnFailure returns early because AssociatedObject is null.
        /// </summary>
        private static void ServerIDChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SecurityBehavior;
            if (behavior != null)
            {
                behavior.Validate();
            }
        }

        public string ServerURL
        {
            get { return (string)GetValue(ServerURLProperty); }
            set { SetValue(ServerURLProperty, value); }
        }

        public IEnumerable<Guid> Components
        {
            get { return (IEnumerable<Guid>)GetValue(ComponentsProperty); }
            set { SetValue(ComponentsProperty, value); }
        }

        private static void ComponentsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SecurityBehavior;
            if (behavior != null)
            {
                behavior.Validate();
            }
        }

        public SecurityBehaviorType BehaviorType
        {
            get { return (SecurityBehaviorType)GetValue(BehaviorTypeProperty); }
            set { SetValue(BehaviorTypeProperty, value); }
        }

        private static void BehaviorTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SecurityBehavior;
            if (behavior != null)
            {
                behavior._securityBehaviorType = (SecurityBehaviorType)e.NewValue;
            }
        }

        /// <summary>
        /// Registers with the weak event manager, then checks once so the element reflects the
        /// current state at once rather than waiting for the first SecurityChanged.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            UISecurityChangeEventManager.AddListener(UISecurityManager.Instance, this);
            Validate();
        }

        /// <summary>
        /// The weak event manager holds the listener only weakly, so the behavior can be collected
        /// and this finalizer removes its registration; it runs on the finalizer thread.
        /// </summary>
        ~SecurityBehavior()
        {
            UISecurityChangeEventManager.RemoveListener(UISecurityManager.Instance, this);
        }

        /// <summary>
        /// Any failure, including a provider not yet set or no attached element, is logged and
        /// swallowed, and the attached element, if any, is disabled or hidden.
        /// </summary>
        void Validate()
        {
            SecurityState state = SecurityState.Uknown;
            try
            {
                bool allowed = false;

                // SingleServer asks about one server, Component also passes the component IDs, and
                // MultiServer or any other mode asks without a server scope.
                switch (_securityServerMode)
                {
                    case SecurityServerMode.SingleServer:
                        state = UISecurityManager.Instance.SecurityProvider.Validate(_securityActions, ServerID, ServerURL);
                        break;
                    case SecurityServerMode.Component:
                        state = UISecurityManager.Instance.SecurityProvider.Validate(_securityActions, ServerID, ServerURL, Components);
                        break;
                    default:
                        state = UISecurityManager.Instance.SecurityProvider.Validate(_securityActions);
                        break;
                }

                // Only Valid grants access; Uknown and every other state deny it.
                allowed = state == SecurityState.Valid;

                // A behavior type other than Visibility or Enable leaves the element and
                // SecurityState unchanged.
                switch (_securityBehaviorType)
                {
                    case SecurityBehaviorType.Visibility:
                        // CheckAccess is true on the dispatcher's own thread, where the element
                        // can be touched directly; from another thread the work goes through a
                        // synchronous Invoke, so Validate returns only after the element has been
                        // updated.
                        if (this.Dispatcher.CheckAccess())
                        {
                            this.SecurityState = state;
                            this.AssociatedObject.Visibility = (Visibility)this._visibilityConverter.Convert(allowed, null, null, (CultureInfo)null);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action<bool, SecurityState>((bool r, SecurityState s) =>
                            {
                                // Exceptions here are logged inside the dispatcher callback, so
                                // they never reach the outer catch and DenyOnFailure is not called
                                // for them.
                                try
                                {
                                    this.AssociatedObject.Visibility = (Visibility)this._visibilityConverter.Convert(r, null, null, (CultureInfo)null);
                                    this.SecurityState = state;
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex, false);
                                }
                            }), new object[] { allowed, state });
                            
                        }
                        break;
                    case SecurityBehaviorType.Enable:
                        if (this.Dispatcher.CheckAccess())
                        {
                            this.AssociatedObject.IsEnabled = allowed;
                            this.SecurityState = state;
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action<bool, SecurityState>((bool r, SecurityState s) =>
                            {
                                try
                                {
                                    this.AssociatedObject.IsEnabled = r;
                                    this.SecurityState = state;
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex, false);
                                }
                            }), new object[] { allowed, state });
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
                DenyOnFailure();
            }
        }

        /// <summary>
        /// Disables or hides the attached element, according to the behavior type, when the check
        /// could not be completed.
        /// </summary>
        private void DenyOnFailure()
        {
            try
            {
                Action deny = () =>
                {
                    if (this.AssociatedObject == null)
                    {
                        return;
                    }
                    // Visibility collapses the element and Enable disables it; any other type
                    // leaves it as is.
                    if (_securityBehaviorType == SecurityBehaviorType.Visibility)
                    {
                        this.AssociatedObject.Visibility = Visibility.Collapsed;
                    }
                    else if (_securityBehaviorType == SecurityBehaviorType.Enable)
                    {
                        this.AssociatedObject.IsEnabled = false;
                    }
                };
                // Uses the same thread check as Validate so the element is changed only on its
                // dispatcher thread.
                if (this.Dispatcher.CheckAccess())
                {
                    deny();
                }
                else
                {
                    this.Dispatcher.Invoke(deny, new object[] { });
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Events from any other manager type return false so they are reported as not handled.
            if (managerType == typeof(UISecurityChangeEventManager))
            {
                OnSecurityChanged(sender, e);
                return true;
            }
            return false;
        }

        private void OnSecurityChanged(object sender, EventArgs e)
        {
            this.Validate();
        }
    }
}
