using System;
using System.Windows.Forms;

namespace Ralbevel.Util
{
    /// <summary>
    /// Lets the user choose a folder, through WinForms' FolderBrowserDialog. That dialog has a
    /// fixed caption and no edit box, so the title is shown above the description, and the edit
    /// box settings have nothing to act on.
    /// </summary>
    public class EMFolderBrowserDialog
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public bool ShowNewFolderButton { get; set; } = true;

        public bool ShowEditBox { get; set; }

        public bool ShowFullPathInEditBox { get; set; }

        public string SelectedPath { get; set; }

        public Environment.SpecialFolder RootFolder { get; set; } = Environment.SpecialFolder.Desktop;

        /// <summary>
        /// Shows the dialog; with OK, SelectedPath is the chosen folder.
        /// </summary>
        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = string.IsNullOrEmpty(Title) ? Description : Title + Environment.NewLine + Description;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                dialog.RootFolder = RootFolder;
                dialog.SelectedPath = SelectedPath;
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
