using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("FENROBEX task UI add-in view")]
[assembly: AssemblyDescription("Add-in view of the FENROBEX task UI add-ins")]
[assembly: AssemblyProduct("FENROBEX")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
