using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations.Enums;

// FENROBEXClientGlobals.ApplicationType reads the application type from this attribute (as FENROBEX.Server carries its
// own); the bootstrapper starts the client's modules for Client.
[assembly: ServerType(FENROBEXApplicationType.Client)]
