// Stand-in for DevExpress.XtraPrinting (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// The reports stand-in lays out its pages into this assembly's page model and has them written here.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DevExpress.XtraReports")]
