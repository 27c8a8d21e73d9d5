using System;
using System.Reflection;
using System.Runtime.InteropServices;


// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("PQZ exporting CSV report")]
[assembly: AssemblyDescription("PQZ  exporting CSV reports")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Garranix")]
[assembly: AssemblyProduct("PQZ manager")]
[assembly: AssemblyCopyright("Copyright © Garranix Consulting 2008")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("ef666768-0f60-4670-9818-c3abb9274e3b")]
