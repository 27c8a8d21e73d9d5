/*
 * Gives view models a SetProperty helper that writes a backing field and raises PropertyChanged
 * only when the value differs. By default the notification uses the calling property's name.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Runtime.CompilerServices;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps
{
    public class FENROBEXBindableObject : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        protected virtual bool SetProperty<T>(ref T source, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref source, value, null, propertyName);
        }

        /// <summary>
        /// Equality uses EqualityComparer&lt;T&gt;.Default. For an equal value the method returns
        /// false with no side effects; otherwise the optional callback runs after the field is
        /// written and before the notification.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T source, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(source, value))
            {
                return false;
            }

            source = value;

            if (onChanged != null)
            {
                onChanged();
            }
            RaisePropertyChanged(propertyName);
            return true;
        }

    }
}
