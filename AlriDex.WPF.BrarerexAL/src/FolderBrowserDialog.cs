/*
 * Lets a WPF window show the Windows Forms folder picker as a modal child. The settings are copied
 * into a new WinForms dialog, and the owner window's handle is wrapped for it. The chosen path is
 * copied back only when the user confirms.
 */
using System.Windows;
using System.Windows.Interop;

namespace AlriDex.WPF
{
    /// <summary>
    /// フォルダ選択ダイアログ (WPF の Window を親にして開く)
    /// </summary>
    public class FolderBrowserDialog
    {
        public string Description { get; set; } = "";

        public string SelectedPath { get; set; } = "";

        public bool ShowNewFolderButton { get; set; } = true;

        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.SelectedPath = SelectedPath;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                // With no owner the picker opens unowned; otherwise the WPF window's HWND is
                // handed over, so the picker stays in front of that window.
                var result = owner == null
                    ? dialog.ShowDialog()
                    : dialog.ShowDialog(new Win32Window(new WindowInteropHelper(owner).Handle));
                // Any result other than OK returns false and leaves SelectedPath as it was, so the
                // method returns only true or false, never null.
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(System.IntPtr handle)
            {
                Handle = handle;
            }

            public System.IntPtr Handle { get; }
        }
    }
}
