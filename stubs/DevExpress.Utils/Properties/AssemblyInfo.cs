// Stand-in for DevExpress.Utils (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// The editors, grid, tree list, bars and layout stand-ins apply appearances and show tool tips and menus.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DevExpress.XtraEditors")]
[assembly: InternalsVisibleTo("DevExpress.XtraGrid")]
[assembly: InternalsVisibleTo("DevExpress.XtraTreeList")]
[assembly: InternalsVisibleTo("DevExpress.XtraBars")]
[assembly: InternalsVisibleTo("DevExpress.XtraLayout")]
