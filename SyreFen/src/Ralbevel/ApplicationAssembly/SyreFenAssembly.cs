using System.Collections.ObjectModel;
using System.Windows;
using NetCoreClient.Notifications;
using Ralbevel.ApplicationUtils;
using Ralbevel.Registration.RegSys4;
using SyreFen.ViewModels;
using SyreFen.Views;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// The framework's services for the running application: its notices, its licence overview,
    /// its registration and its licensed features. The application creates one with its main
    /// window.
    /// </summary>
    public class SyreFenAssembly
    {
        private readonly Window owner;

        /// <summary>
        /// Sets Instance and asks for the service notice.
        /// </summary>
        public SyreFenAssembly(Window owner, int heightPixels, int widthPixels)
        {
            this.owner = owner;
            Instance = this;
            Notifier.Initialize(heightPixels, widthPixels, EMREGSYSMODEL.EMRegSysModelVersion4);
            Notifier.CheckServiceNotifier();
        }

        public static SyreFenAssembly Instance { get; private set; }

        private static NotifierManager Notifier
        {
            get { return (NotifierManager)NotifierManager.Instance; }
        }

        /// <summary>
        /// Asks for the upgrade notice.
        /// </summary>
        public void ShowUpdateDialog()
        {
            Notifier.CheckUpgradeNotifier();
        }

        /// <summary>
        /// Asks for the plugin notice and shows the customer's licences and what he can buy.
        /// Without an owner, the application's window owns the overview.
        /// </summary>
        public void ShowLicenseOverview(Window overviewOwner)
        {
            Notifier.CheckPluginNotifier();
            LicenseOverviewViewModel viewModel = new LicenseOverviewViewModel
            {
                Licenses = new ObservableCollection<LicenseViewModel>(),
                Teasers = new ObservableCollection<LicenseViewModel>()
            };
            viewModel.LoadLicenses(EMREGSYSMODEL.EMRegSysModelVersion4);
            new LicenseOverviewWindow { Owner = overviewOwner ?? owner, DataContext = viewModel }.ShowDialog();
        }

        /// <summary>
        /// Asks for a licence key and hands it to the registration system.
        /// </summary>
        public void ShowRegistrationDialog()
        {
            RegistrationWindow dialog = new RegistrationWindow { Owner = owner };
            if (dialog.ShowDialog() == true)
            {
                bool accepted = RegSys4.Instance.RegisterLicenseKey(dialog.LicenseKey);
                MessageBox.Show(owner, accepted ? "The licence key was accepted." : "The licence key was refused.",
                    dialog.Title, MessageBoxButton.OK, accepted ? MessageBoxImage.Information : MessageBoxImage.Warning);
            }
        }

        public bool IsFeatureAvailable(string feature)
        {
            return RegSys4.Instance.IsNamedLicenseAvailable(feature);
        }

        /// <summary>
        /// How many more runs of the feature the licence allows.
        /// </summary>
        public int GetFeatureRunsAvailable(string feature)
        {
            return RegSys4.Instance.GetFeatureRunsAvailable(feature);
        }
    }
}
