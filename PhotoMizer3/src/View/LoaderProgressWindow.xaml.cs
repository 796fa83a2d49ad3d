/*
 * A progress window that closes itself when its ICloseable data context raises OnCloseEvent. While
 * it is open the main window is blurred and disabled, and closing restores both. Esc reaches the
 * abort command of the main view model through the LoaderProgressViewModel data context.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PhotoMizer3.ViewModel;
using PhotoMizer3.Utils;
using System.ComponentModel;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Show a load progress window with an Abort Button.
    /// </summary>
    public partial class LoaderProgressWindow : Window
    {
        public LoaderProgressWindow()
        {
            InitializeComponent();            
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Application.Current.MainWindow.Effect = null;
            Application.Current.MainWindow.IsEnabled = true;
        }

        //Closing Event causes Close of the Window.
        void closeAble_OnCloseEvent(Object sender)
        {
            // The view model raises this event through ICloseable, so it can end the window
            // without holding a reference to it.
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
            LoaderProgressViewModel imagesViewModel = (LoaderProgressViewModel)DataContext;
            // A null data context passes the cast and skips the abort, but a data context of
            // another type makes the cast throw.
            if (e.Key == Key.Escape && imagesViewModel != null)
            {
                imagesViewModel.MainVM.AbortCommand.Execute(null);
            }
        }
    }
}
