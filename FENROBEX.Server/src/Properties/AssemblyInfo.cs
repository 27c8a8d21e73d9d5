using System.Reflection;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations.Enums;

// FENROBEXGlobalConfigurations reads the server version, the update number and the server type from
// these attributes. The server is version 5 (its URLs are .../FENROBEX5 and its built-in licences are
// issued for 5.0); ServerType QscadaServer is the product the licence manager checks licences for.
[assembly: AssemblyTitle("FENROBEX.Server")]
[assembly: AssemblyVersion("5.0.0.0")]
[assembly: UpdateNumber(0)]
[assembly: ServerType(FENROBEXApplicationType.QscadaServer)]
