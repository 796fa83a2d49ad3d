using System.Reflection;
using System.Windows;
using Ralbevel.ApplicationUtils;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Shows the program's title, version and copyright.
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            // Must run first: it creates txtTitle, txtVersion and txtCopyright, which the next
            // lines fill.
            InitializeComponent();
            Title = txtTitle.Text = AppHelper.Instance.ProductTitle;
            txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
            txtCopyright.Text = App.Copyright;
        }
    }
}
