using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("FENROBEX add-on add-in-side adapters")]
[assembly: AssemblyDescription("Add-in-side adapters of the FENROBEX add-on pipeline")]
[assembly: AssemblyProduct("FENROBEX")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
