using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace SyreFen.Views
{
    /// <summary>
    /// Shows a LicenseOverviewViewModel: the licences bought, those to buy and the teasers.
    /// </summary>
    internal partial class LicenseOverviewWindow : Window
    {
        public LicenseOverviewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A buy link opens in the default browser.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
