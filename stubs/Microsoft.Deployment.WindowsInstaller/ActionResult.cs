// Stand-in for WiX DTF's ActionResult (msi.dll's custom action return codes; Windows only): the two
// results the custom actions return.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        Failure
    }
}
