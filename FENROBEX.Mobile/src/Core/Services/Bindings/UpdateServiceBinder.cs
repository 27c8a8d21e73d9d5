/*
 * The binder handed to clients of the service carries the service instance and a bound flag that
 * the connection sets.
 */
using Android.OS;

namespace FENROBEX.Mobile.Core.Services.Bindings
{
    public class UpdateServiceBinder : Binder
    {
        public UpdateServiceBinder(FENROBEXOldMobileService service)
        {
            this.Service = service;
        }

        public FENROBEXOldMobileService Service { get; private set; }

        public bool IsBound { get; set; }
    }
}
