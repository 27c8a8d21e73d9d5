using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("FENROBEX task UI add-on add-in-side adapters")]
[assembly: AssemblyDescription("Add-in-side adapters of the FENROBEX task UI add-on pipeline")]
[assembly: AssemblyProduct("FENROBEX")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
