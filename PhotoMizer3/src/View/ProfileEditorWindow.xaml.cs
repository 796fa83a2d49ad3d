/*
 * Edits profiles in a window that blurs and disables the application's main window while open, and
 * undoes both when it closes. Apply copies the chosen profile into the main view model before
 * closing, while Cancel and Escape close without copying. The restore sits in the Closed handler,
 * so every way of closing re-enables the main window.
 */
using PhotoMizer3.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Interaction logic for ProfileEditorWindow.xaml
    /// </summary>
    public partial class ProfileEditorWindow : Window
    {
        public ProfileEditorWindow()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            Application.Current.MainWindow.Effect = new BlurEffect();
            Application.Current.MainWindow.IsEnabled = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.MainWindow.Effect = null;
            Application.Current.MainWindow.IsEnabled = true;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            ProfileEditorViewModel vm = DataContext as ProfileEditorViewModel;
            if (vm != null)
            {
                // With a DataContext of another type nothing is copied, but the window still
                // closes.
                vm.MainVM.SelectedProfile = vm.SelectedProfile;
            }
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
