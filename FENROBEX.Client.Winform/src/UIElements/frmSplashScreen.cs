// Written from its callers (Program.Main shows it while the client starts and closes it when the main window
// is shown; the original form is not in the sources): a borderless window with the application's caption,
// painted once when shown.
using System.Drawing;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements
{
    public class frmSplashScreen : Form
    {
        private static frmSplashScreen _Instance;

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

            _Instance = new frmSplashScreen();
            _Instance.Show();
            _Instance.Refresh();
        }

        public static void CloseForm()
        {
            if (_Instance == null) return;

            _Instance.Close();
            _Instance = null;
        }
    }
}
