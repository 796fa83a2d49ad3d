/*
 * A loading window that closes when its ICloseable data context raises OnCloseEvent and blurs and
 * disables the main window while it is open. Every close goes through Window_Closing, which runs
 * the images view model's abort command and then restores the main window. Esc instead runs the
 * abort command of the main view model.
 */
using System.Windows;
using System.Windows.Input;
using PhotoMizer3.ViewModel;
using PhotoMizer3.Utils;
using System.ComponentModel;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Show a loading window with a Cancel Button.
    /// </summary>
    public partial class LoaderWindow : Window
    {
        public LoaderWindow()
        {
            InitializeComponent();            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {            
            // Close raises Closing, so the abort runs in Window_Closing rather than here.
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            LoaderViewModel loaderViewModel = (LoaderViewModel)DataContext;

            // This runs on every close, including one the view model requests through
            // OnCloseEvent.
            loaderViewModel.ImagesViewModel.AbortCommand.Execute(null);

            Application.Current.MainWindow.Effect = null;
            Application.Current.MainWindow.IsEnabled = true;
        }

        //Closing Event causes Close of the Window.
        void closeAble_OnCloseEvent(object sender)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((ICloseable)DataContext).OnCloseEvent += new CloseEventHandler(closeAble_OnCloseEvent);


            Application.Current.MainWindow.Effect = new System.Windows.Media.Effects.BlurEffect();
            Application.Current.MainWindow.IsEnabled = false;
        }

        /// <summary>
        /// Esc -> Cancel Loading
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {            
            LoaderViewModel imagesViewModel = (LoaderViewModel)DataContext;
            // Esc uses MainVM's abort command, while closing uses ImagesViewModel's, and the key
            // press alone does not close the window.
            if (e.Key == Key.Escape && imagesViewModel != null)
            {
                imagesViewModel.MainVM.AbortCommand.Execute(null);
            }
        }
    }
}
