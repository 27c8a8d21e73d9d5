// Stand-in for Microsoft.AppCenter.Crashes (see AppCenter.cs): the switch is taken, nothing is sent.
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.FromResult(enabled);
        }
    }
}
