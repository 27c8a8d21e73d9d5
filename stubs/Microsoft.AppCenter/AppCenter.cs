// Stand-in for the Visual Studio App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes),
// which no registry here serves. App Center is an outside analytics and crash-report service,
// so this plain stand-in only takes the calls and sends nothing anywhere.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }

        public static void SetCountryCode(string countryCode)
        {
        }
    }
}
