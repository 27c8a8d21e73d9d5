// The client's image resources. The original Resources.resx and its images are not in the sources: each image
// is a blank placeholder of the size its name gives (16x16 where the name gives none).
using System.Drawing;

namespace FENROBEX.Client.Winform.Properties
{
    internal static class Resources
    {
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        internal static Bitmap Active_Power { get { return Blank(16, 16); } }

        internal static Bitmap AddServer_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap AddSiteMsg { get { return Blank(16, 16); } }

        internal static Bitmap AddTask_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap Alert_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap Apparant_Power { get { return Blank(16, 16); } }

        internal static Bitmap Arrow_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap Back_vista_like_button_24x24 { get { return Blank(24, 24); } }

        internal static Bitmap Check2_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap CleanServers_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap Crest_Factor { get { return Blank(16, 16); } }

        internal static Bitmap DorratorLogo_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap DragNDropLock_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap DragNDropUnlocked_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap EmptyIcon { get { return Blank(16, 16); } }

        internal static Bitmap Energy { get { return Blank(16, 16); } }

        internal static Bitmap Event { get { return Blank(16, 16); } }

        internal static Bitmap Flickering { get { return Blank(16, 16); } }

        internal static Bitmap G4k_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap G4k_32x321 { get { return Blank(32, 321); } }

        internal static Bitmap Harmonics { get { return Blank(16, 16); } }

        internal static Bitmap Help_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap JobsFolder_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap K_Factor { get { return Blank(16, 16); } }

        internal static Bitmap MELVEVO_Logo_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap MaximizeMap_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap Neptune_Logo { get { return Blank(16, 16); } }

        internal static Bitmap NoDragDrop_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap NoEntrance { get { return Blank(16, 16); } }

        internal static Bitmap NoServer_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap NodeError_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap NodeWarning_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap NormalMap_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap PF { get { return Blank(16, 16); } }

        internal static Bitmap Pause { get { return Blank(16, 16); } }

        internal static Bitmap RMS16x16 { get { return Blank(16, 16); } }

        internal static Bitmap Reactive_Power { get { return Blank(16, 16); } }

        internal static Bitmap RemoveServer_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap Sequence { get { return Blank(16, 16); } }

        internal static Bitmap ServerError_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap ServerWarning_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap SiteError_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap SiteWarning_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap Site_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap Site_32x321 { get { return Blank(32, 321); } }

        internal static Bitmap Start { get { return Blank(16, 16); } }

        internal static Bitmap Stop { get { return Blank(16, 16); } }

        internal static Bitmap Temperature { get { return Blank(16, 16); } }

        internal static Bitmap TemplatesAdd_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap Thd16x16 { get { return Blank(16, 16); } }

        internal static Bitmap User_Add_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap V_shape2 { get { return Blank(16, 16); } }

        internal static Bitmap Waveforms { get { return Blank(16, 16); } }

        internal static Bitmap Wizard_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap attachment_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap black_server { get { return Blank(16, 16); } }

        internal static Bitmap check { get { return Blank(16, 16); } }

        internal static Bitmap check2 { get { return Blank(16, 16); } }

        internal static Bitmap clear_popups_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap compliance { get { return Blank(16, 16); } }

        internal static Bitmap error { get { return Blank(16, 16); } }

        internal static Bitmap error1 { get { return Blank(16, 16); } }

        internal static Bitmap exclamation_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap folder_templates { get { return Blank(16, 16); } }

        internal static Bitmap frequency { get { return Blank(16, 16); } }

        internal static Bitmap io { get { return Blank(16, 16); } }

        internal static Bitmap job_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap lock_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap message { get { return Blank(16, 16); } }

        internal static Bitmap pencil_32x32 { get { return Blank(32, 32); } }

        internal static Bitmap server_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap snooze_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap template { get { return Blank(16, 16); } }

        internal static Bitmap unlock_16x16 { get { return Blank(16, 16); } }

        internal static Bitmap warning { get { return Blank(16, 16); } }
    }
}
