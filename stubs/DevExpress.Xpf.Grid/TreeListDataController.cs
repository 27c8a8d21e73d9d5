// Stand-in for DevExpress.Xpf.Grid's TreeListDataController (DevExpress WPF, not served by any registry here): the
// process-wide switch of the tree list's check for data changed from another thread. The stand-in's tree list makes
// no such check, so the switch is only kept.
namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListDataController
    {
        public static bool DisableThreadingProblemsDetection { get; set; }
    }
}
