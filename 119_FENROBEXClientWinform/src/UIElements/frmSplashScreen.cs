// Written from its callers (Program.Main shows it while the client starts and closes it when the main window
// is shown; the original form is not in the sources): a borderless window with the application's caption,
// run on a thread of its own so that it paints while the main thread loads.
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements
{
    public class frmSplashScreen : Form
    {
        private static frmSplashScreen _Instance;
        private static Thread _Thread;

        public frmSplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(420, 220);
            BackColor = Color.White;

            Label lblCaption = new Label();
            lblCaption.Dock = DockStyle.Fill;
            lblCaption.TextAlign = ContentAlignment.MiddleCenter;
            lblCaption.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            lblCaption.Text = Globals.ApplicationCaption;
            Controls.Add(lblCaption);
        }

        public static void ShowSplashScreen()
        {
            if (_Instance != null) return;

            _Thread = new Thread(() =>
            {
                _Instance = new frmSplashScreen();
                Application.Run(_Instance);
            });
            _Thread.IsBackground = true;
            _Thread.SetApartmentState(ApartmentState.STA);
            _Thread.Start();
        }

        public static void CloseForm()
        {
            frmSplashScreen frm = _Instance;
            if (frm == null) return;

            if (frm.IsHandleCreated)
                frm.BeginInvoke(new MethodInvoker(frm.Close));
            else
                frm.HandleCreated += (s, e) => frm.BeginInvoke(new MethodInvoker(frm.Close));
            _Instance = null;
        }
    }
}
