using System.Reflection;
using FENROBEX.Data.Common.Attributes;

// The update this program installs: MainViewModel compares it with the update number of the installed client and
// service (FENROBEX.Server.dll, FENROBEX.config / FENROBEXLocal.config) and writes it there after updating; `version` prints it.
[assembly: AssemblyTitle("UpdateApplicationModified")]
[assembly: UpdateNumber(1)]
