// Stand-in for DTF's ComponentInstallation and ProductInstallation, which read the Windows Installer
// database of installed products through msi.dll. Without Windows Installer nothing is installed by it,
// so the list of installed components is empty.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class ProductInstallation
    {
        public string ProductCode { get; private set; }
        public string ProductName { get; private set; }
    }

    public class ComponentInstallation
    {
        public static IEnumerable<ComponentInstallation> AllComponents
        {
            get { return Enumerable.Empty<ComponentInstallation>(); }
        }

        public string Path { get; private set; }

        public IEnumerable<ProductInstallation> ClientProducts
        {
            get { return Enumerable.Empty<ProductInstallation>(); }
        }
    }
}
