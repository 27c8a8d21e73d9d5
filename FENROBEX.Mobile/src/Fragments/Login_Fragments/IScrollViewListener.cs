/*
 * Callback that receives a ScrollViewExt's new and old scroll offsets.
 */
namespace FENROBEX.Mobile.Fragments.Login_Fragments
{
    public interface IScrollViewListener
    {
        void OnScrollChanged(ScrollViewExt scrollView, int x, int y, int oldx, int oldy);
    }
}
