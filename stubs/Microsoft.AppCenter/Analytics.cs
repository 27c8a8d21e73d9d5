// Stand-in for Microsoft.AppCenter.Analytics (see AppCenter.cs): the switch is taken, nothing is sent.
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.FromResult(enabled);
        }
    }
}
