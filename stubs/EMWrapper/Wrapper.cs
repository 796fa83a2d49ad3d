// Stand-in for the maker's licence and trial wrapper. The real wrapper shows the maker's trial,
// limitation and update screens and knows registered copies. This one knows no registration:
// every copy is an unregistered trial, and no key, date or setting registers it.

using System.Globalization;
using System.Windows;
using Ralbevel.ApplicationAssembly;
using Ralbevel.ApplicationUtils;

namespace EMWrapper
{
    /// <summary>
    /// The maker's products the wrapper serves.
    /// </summary>
    public enum Program
    {
        Photastic
    }

    public class Wrapper
    {
        private string caption = AppHelper.Instance.ProductTitle;

        /// <summary>
        /// Names the running program and its version in the wrapper's screens.
        /// </summary>
        public void Initialize(Program product, double version, string languageName, Application application, bool usePublicVersion)
        {
            caption = AppHelper.Instance.ProductTitle + " " + version.ToString("0.0###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tells that the copy is not registered and asks whether to continue the trial: true to
        /// continue.
        /// </summary>
        public bool ShowTrialScreen(Window owner)
        {
            return MessageBox.Show(owner, "This copy is not registered. Continue the trial?", caption,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Tells that the trial's limit is reached.
        /// </summary>
        public void ShowLimitationScreen(Window owner)
        {
            MessageBox.Show(owner, "The trial limit is reached. Register the program to go on.", caption,
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Looks for an update through the framework's upgrade notice.
        /// </summary>
        public void CheckForUpdate()
        {
            SyreFenAssembly.Instance.ShowUpdateDialog();
        }
    }
}
