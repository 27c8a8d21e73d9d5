// Stand-in for devDept Eyeshot's Model (a commercial CAD viewer control, not served by any registry here): the
// control that shows a drawing. It draws nothing here.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devdept.com/winfx/2008/xaml/control", "devDept.Eyeshot")]

namespace devDept.Eyeshot
{
    public class Model : System.Windows.Controls.Control
    {
        public event System.EventHandler<WorkCompletedEventArgs> WorkCompleted;

        /// <summary>
        /// Runs a work unit (reading or writing a drawing) and tells when it is done.
        /// </summary>
        public void DoWork(WorkUnit workUnit)
        {
            workUnit.DoWork();
            WorkCompleted?.Invoke(this, new WorkCompletedEventArgs(workUnit));
        }

        /// <summary>
        /// Starts a work unit without waiting for it: it runs on the control's dispatcher, then WorkCompleted is raised.
        /// </summary>
        public void StartWork(WorkUnit workUnit)
        {
            Dispatcher.BeginInvoke(new System.Action(() => DoWork(workUnit)));
        }

        public EntityList Entities { get; } = new EntityList();

        public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();

        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection();

        public Viewport ActiveViewport { get; } = new Viewport();

        public actionType ActionMode { get; set; }

        /// <summary>
        /// The licence key of the viewer; the stand-in needs none and keeps it as given.
        /// </summary>
        public void Unlock(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; private set; }

        public void Clear()
        {
            Entities.Clear();
            Blocks.Clear();
            Layers.Clear();
        }

        public void SetView(viewType view, bool zoomFit = false)
        {
            View = view;
        }

        public viewType View { get; private set; }

        /// <summary>
        /// Fits the view to the entities; nothing is drawn here.
        /// </summary>
        public void ZoomFit()
        {
        }

        public void Invalidate()
        {
            InvalidateVisual();
        }

        public System.Windows.Point GetMousePosition(System.Windows.Input.MouseEventArgs e)
        {
            return e.GetPosition(this);
        }

        /// <summary>
        /// Index in Entities of the entity drawn under the screen point, -1 for none (nothing is drawn here).
        /// </summary>
        public int GetEntityUnderMouseCursor(System.Drawing.Point mousePosition)
        {
            return -1;
        }

        /// <summary>
        /// The point of the plane under the screen point; screen pixels are drawing units here (no view transform).
        /// </summary>
        public bool ScreenToPlane(System.Drawing.Point mousePosition, devDept.Geometry.Plane plane, out devDept.Geometry.Point3D point)
        {
            point = new devDept.Geometry.Point3D(mousePosition.X, mousePosition.Y, plane.Origin.Z);
            return true;
        }
    }
}
