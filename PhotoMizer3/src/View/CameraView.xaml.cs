/*
 * Camera capture window: on load it blurs and disables the main window, and if the player control
 * reports no devices it shows a message and closes at once. Apply saves the player's image as a
 * timestamped JPEG in a temp folder named after the product, then hands that path to the image
 * list of the main view model. Cancel and Escape just close. Every close runs Window_Closing,
 * which disposes the player and restores the main window, undoing what loading set.
 */
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using PhotoMizer3.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Interaktionslogik für CameraView.xaml
    /// </summary>
    public partial class CameraView : Window
    {
        public CameraView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The file name is Camera_ plus a 17-digit local timestamp from year down to milliseconds.
        /// Two captures in the same second still get separate files. The saved path is loaded into
        /// the image list before the window closes.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Captures go below the user's temp directory, in a folder named after the product
            // title, not into a location the user picks.
            var sApplicationFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), AppHelper.Instance.ProductTitle);

            // create folder if necessary
            if (!System.IO.Directory.Exists(sApplicationFolder))
            {
                // Creating the folder here lets the first capture be saved straight into it.
                System.IO.Directory.CreateDirectory(sApplicationFolder);
            }

            // generate new file name
            var sFilename = "Camera_" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";

            // get path to storage
            var sStorage = System.IO.Path.Combine(sApplicationFolder, sFilename);

            // store image
            player.SaveImage(sStorage);

            // load image into image list
            MainViewModel.MainVM.ImagesViewModel.LoadImage(sStorage);

            // close window
            player.Dispose();
            // Close raises Window_Closing, which also re-enables the main window.
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            player.Dispose();
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            player.Dispose();

            // enable main window
            Application.Current.MainWindow.Effect = null;
            // This reverses both settings from Window_Loaded, whichever way the window closes:
            // Apply, Cancel, Escape, the no-device case or the title bar.
            Application.Current.MainWindow.IsEnabled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // disable main window
            Application.Current.MainWindow.Effect = new BlurEffect();
            // While this window is open, the main window is blurred and takes no input.
            Application.Current.MainWindow.IsEnabled = false;

            // show message if no devices are found
            if (player.Devices == null || player.Devices.IsEmpty)
            {
                // A null or empty device list gets a message, and the window closes once the
                // dialog is dismissed. That close re-enables the main window.
                var msg = new MessageWindow(TranslationManager.Instance.Translate("IDS_DLG_T0_MSG_NO_DEVICES").ToString(), MessageBoxButton.OK, MessageBoxImage.None);
                msg.Owner = Application.Current.MainWindow;
                msg.ShowDialog();

                // close window
                this.Close();
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape goes through Close, so it gets the same cleanup as Cancel.
            if (e.Key == Key.Escape)
                Close();
        }
    }
}
