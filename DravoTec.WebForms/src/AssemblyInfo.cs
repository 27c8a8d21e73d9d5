using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: CLSCompliant(true)]
[assembly: ComVisible(false)]
[assembly: AssemblyCompany("Northwind Labs")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright © Northwind Labs 2003")]
[assembly: AssemblyDescription("Northwind Labs® DravoTec™ web site: http://www.northwind-labs.example/")]
[assembly: AssemblyFileVersion("7.0.3754.18555")]
[assembly: AssemblyKeyName("")]
[assembly: AssemblyProduct("Northwind Labs® DravoTec™")]
[assembly: AssemblyTitle("Northwind Labs® DravoTec™")]
[assembly: AssemblyTrademark("Northwind Labs® and DravoTec™ are trademarks of Northwind Labs. All other trademarks are property of their respective owners.")]
[assembly: AssemblyVersion("7.0.3754.0")]
