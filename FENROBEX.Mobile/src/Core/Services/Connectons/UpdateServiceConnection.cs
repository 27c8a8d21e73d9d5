/*
 * Tracks binding to the old mobile service. The binder comes either from the constructor or from
 * OnServiceConnected. Service and the IsBound flag are then read through that binder.
 */
using System;
using Android.Content;
using Android.OS;
using FENROBEX.Mobile.Core.Services.Bindings;
using Android.Runtime;

namespace FENROBEX.Mobile.Core.Services.Connectons
{
    /// <summary>Service connection to the old update service.
    /// </summary>
    public class UpdateServiceConnection : Java.Lang.Object, IServiceConnection
    {
        UpdateServiceBinder binder;

        public UpdateServiceConnection() { 
        }
        public UpdateServiceConnection(UpdateServiceBinder binder)
        {
            if (binder != null)
                this.binder = binder;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // Any IBinder that is not an UpdateServiceBinder leaves the stored binder and its flag
            // unchanged.
            UpdateServiceBinder oldBinder = service as UpdateServiceBinder;
            if (oldBinder != null)
            {
                this.binder = oldBinder;
                binder.IsBound = true;
            }
        }

        public event EventHandler<ServiceConnectedArgs> ServiceConnected;

        public void OnServiceDisconnected(ComponentName name)
        {
            //set the bind to false 
            binder.IsBound = false;
        }

        public FENROBEXOldMobileService Service
        {
            // This works only after a binder has been stored, either by the constructor or by a
            // successful OnServiceConnected.
            get { return binder.Service; }
        }

        public string URL { get; set; }
        public Guid? Session { get; set; }
    }
}
