using System.Windows;

namespace FENROBEX.Client.Splash
{
    public partial class App : Application
    {
    }
}
