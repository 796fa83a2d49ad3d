using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralbevel.Controls
{
    /// <summary>
    /// A text box that takes no character that is invalid in a file name, typed or pasted.
    /// </summary>
    public class FilenameTextBox : TextBox
    {
        public FilenameTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsValid(e.Text);
            base.OnPreviewTextInput(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!IsValid(e.DataObject.GetData(DataFormats.UnicodeText) as string))
                e.CancelCommand();
        }

        private static bool IsValid(string text)
        {
            return text != null && text.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
