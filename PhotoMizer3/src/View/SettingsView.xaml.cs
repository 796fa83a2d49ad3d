using System.Windows.Controls;

namespace PhotoMizer3.View
{
    /// <summary>
    /// The settings page, over the SettingsViewModel.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
