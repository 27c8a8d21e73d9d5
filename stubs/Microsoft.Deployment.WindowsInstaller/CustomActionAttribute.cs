// Stand-in for WiX DTF's CustomActionAttribute (Windows only): marks a method that the installer calls
// as a custom action.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }
}
