using System.Windows.Controls;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Interaction logic for NamedImageView.xaml
    /// </summary>
    public partial class NamedImageView : UserControl
    {
        /// <summary>
        /// Shows cbImage with cbText beneath it; all layout is in XAML.
        /// </summary>
        public NamedImageView()
        {
            InitializeComponent();
        }
    }
}
