using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("FENROBEX task UI add-on contracts")]
[assembly: AssemblyDescription("Contracts of the FENROBEX task UI add-on pipeline")]
[assembly: AssemblyProduct("FENROBEX")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
