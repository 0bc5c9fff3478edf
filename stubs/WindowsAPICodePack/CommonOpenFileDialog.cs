// Stand-in for the Windows API Code Pack's CommonOpenFileDialog: the folder is picked with
// Windows Forms' FolderBrowserDialog, which also runs under Mono.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public string InitialDirectory { get; set; }

        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            dialog.SelectedPath = InitialDirectory ?? string.Empty;
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return CommonFileDialogResult.Cancel;
            }

            FileName = dialog.SelectedPath;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }
}
