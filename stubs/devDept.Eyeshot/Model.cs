// Stand-in for devDept Eyeshot's Model (a commercial CAD viewer control, not served by any registry here): the
// control that shows a drawing. It draws nothing here.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devdept.com/winfx/2008/xaml/control", "devDept.Eyeshot")]

namespace devDept.Eyeshot
{
    public class Model : System.Windows.Controls.Control
    {
    }
}
