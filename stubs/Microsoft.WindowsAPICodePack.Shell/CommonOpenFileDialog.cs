// Stand-in for the Windows API Code Pack's CommonOpenFileDialog (Microsoft.WindowsAPICodePack.Dialogs), which no
// registry serves here: picks files with the framework's OpenFileDialog and a folder with its FolderBrowserDialog.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        private readonly List<string> _fileNames = new List<string>();

        /// <summary>Picks folders instead of files.</summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>Kept for the callers; the framework dialogs show file-system items only.</summary>
        public bool AllowNonFileSystemItems { get; set; }

        public bool Multiselect { get; set; }

        public bool EnsureValidNames { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>The paths picked by the last ShowDialog that returned Ok.</summary>
        public IEnumerable<string> FileNames
        {
            get { return _fileNames; }
        }

        public CommonFileDialogResult ShowDialog()
        {
            return this.Show(null);
        }

        public CommonFileDialogResult ShowDialog(Window ownerWindow)
        {
            Forms.NativeWindow owner = null;
            if (ownerWindow != null)
            {
                owner = new Forms.NativeWindow();
                owner.AssignHandle(new WindowInteropHelper(ownerWindow).Handle);
            }

            try
            {
                return this.Show(owner);
            }
            finally
            {
                if (owner != null) owner.ReleaseHandle();
            }
        }

        private CommonFileDialogResult Show(Forms.IWin32Window owner)
        {
            _fileNames.Clear();
            if (this.IsFolderPicker)
            {
                using (var dialog = new Forms.FolderBrowserDialog())
                {
                    dialog.SelectedPath = this.InitialDirectory ?? string.Empty;
                    if (dialog.ShowDialog(owner) != Forms.DialogResult.OK) return CommonFileDialogResult.Cancel;
                    _fileNames.Add(dialog.SelectedPath);
                    return CommonFileDialogResult.Ok;
                }
            }

            using (var dialog = new Forms.OpenFileDialog())
            {
                dialog.Multiselect = this.Multiselect;
                dialog.CheckPathExists = this.EnsureValidNames;
                dialog.InitialDirectory = this.InitialDirectory ?? string.Empty;
                if (dialog.ShowDialog(owner) != Forms.DialogResult.OK) return CommonFileDialogResult.Cancel;
                _fileNames.AddRange(dialog.FileNames);
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
