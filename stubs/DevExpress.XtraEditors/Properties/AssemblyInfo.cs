// Stand-in for DevExpress.XtraEditors (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// The grid, tree list and bars stand-ins show editor settings in their cells and items.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DevExpress.XtraGrid")]
[assembly: InternalsVisibleTo("DevExpress.XtraTreeList")]
[assembly: InternalsVisibleTo("DevExpress.XtraBars")]
[assembly: InternalsVisibleTo("DevExpress.XtraLayout")]
