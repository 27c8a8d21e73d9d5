// Written from its callers (Program.Main, frmMain.SelectedSkin; the original file is not in the sources): the
// skins the client knows by name; the ribbon's application icon follows the selected one.
namespace FENROBEX.Client.Winform
{
    public enum DefaultSkin
    {
        FENROBEXSkin,
        DorratorSkin,
        NeptuneSkin,
        MELVEVOSkin
    }
}
