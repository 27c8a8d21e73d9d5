// Stand-in for DevExpress.XtraEditors (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// Builds the editor control that a repository item stands for, so that bars and ribbons can host it.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>An editor control whose value can be read, set and watched.</summary>
    internal interface IEditValueHost
    {
        object EditValue { get; set; }
        event EventHandler EditValueChanged;
    }

    internal static class EditorFactory
    {
        /// <summary>A new editor with the item's settings; its EditValueChanged also raises the item's, with the editor as sender.</summary>
        public static Control CreateEditor(RepositoryItem item)
        {
            Control editor;
            RepositoryItem properties;
            if (item is RepositoryItemZoomTrackBar) { ZoomTrackBarControl c = new ZoomTrackBarControl(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemTrackBar) { TrackBarControl c = new TrackBarControl(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemProgressBar) { ProgressBarControl c = new ProgressBarControl(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemPictureEdit) { PictureEdit c = new PictureEdit(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemCheckEdit) { CheckEdit c = new CheckEdit(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemRadioGroup) { RadioGroup c = new RadioGroup(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemLookUpEdit) { LookUpEdit c = new LookUpEdit(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemDateEdit) { DateEdit c = new DateEdit(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemTimeEdit) { TimeEdit c = new TimeEdit(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemSpinEdit) { SpinEdit c = new SpinEdit(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemMemoEdit) { MemoEdit c = new MemoEdit(); properties = c.Properties; editor = c; }
            else if (item is RepositoryItemButtonEdit) { ButtonEdit c = new ButtonEdit(); properties = c.Properties; editor = c; }
            else { TextEdit c = new TextEdit(); properties = c.Properties; editor = c; }
            if (item != null) properties.Assign(item);
            IEditValueHost host = (IEditValueHost)editor;
            if (item != null) host.EditValueChanged += (s, e) => item.RaiseEditValueChanged(editor);
            RepositoryItemTrackBar track = item as RepositoryItemTrackBar;
            if (track != null) host.EditValueChanged += (s, e) => track.RaiseValueChanged(editor);
            return editor;
        }

        public static object GetEditValue(Control editor) { return ((IEditValueHost)editor).EditValue; }
        public static void SetEditValue(Control editor, object value) { ((IEditValueHost)editor).EditValue = value; }
        public static void WatchEditValue(Control editor, EventHandler handler) { ((IEditValueHost)editor).EditValueChanged += handler; }
    }
}
