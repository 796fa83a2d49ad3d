/*
 * Dialog window that collects a licence key, which the caller reads, trimmed, after the dialog
 * closes.
 */
using System.Windows;

namespace SyreFen.Views
{
    /// <summary>
    /// Asks for a licence key.
    /// </summary>
    internal partial class RegistrationWindow : Window
    {
        public RegistrationWindow()
        {
            InitializeComponent();
        }

        public string LicenseKey
        {
            get { return textLicenseKey.Text.Trim(); }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
