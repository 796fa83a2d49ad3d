/*
 * Fullscreen window opened from the conversion view. It closes on Escape, F11 or a left click on
 * its text block, and shows the main window again once closed. Holding Space toggles the preview
 * through the main view model's ConvertViewModel, and releasing Space toggles it back. bToggled
 * records whether such a toggle is outstanding. Key repeat while Space is held does not toggle
 * again, and closing mid-hold still toggles back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PhotoMizer3.ViewModel;

namespace PhotoMizer3.View
{
	/// <summary>
	/// Interaktionslogik für FullscreenWindow.xaml
	/// </summary>
	public partial class FullscreenWindow : Window
	{
        /// <summary>
        /// This is true between a Space press that toggled the preview and the matching key-up or
        /// close, which keeps toggles paired.
        /// </summary>
        private bool bToggled = false;

        public FullscreenWindow()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// Undoes the hiding of the main window done when fullscreen was opened, and a preview
        /// toggle still held with space.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).Visibility = Visibility.Visible;
            if (bToggled)
            {
                bToggled = false;
                ((MainViewModel)Application.Current.MainWindow.DataContext).ConvertViewModel.TogglePreviewCommand.Execute(null);
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.F11)
            {
                this.Close();
            }
            else if (e.Key == Key.Space)
            {
                var vm = (MainViewModel)Application.Current.MainWindow.DataContext;
                // Repeated key-downs while Space stays held arrive with bToggled already true and
                // are ignored. A press then toggles once, repeats do nothing, and the release
                // toggles back.
                if(vm != null && bToggled == false)
                {
                    bToggled = true;
                    vm.ConvertViewModel.TogglePreviewCommand.Execute(null);
                }
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                var vm = (MainViewModel)Application.Current.MainWindow.DataContext;
                // This only undoes a toggle made by this window's key-down. A key-up for a Space
                // pressed before this window opened does nothing.
                if (vm != null && bToggled == true)
                {
                    bToggled = false;
                    vm.ConvertViewModel.TogglePreviewCommand.Execute(null);
                }
            }
        }

        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button closes the window; other buttons are ignored.
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                this.Close();
            }
        }
    }
}
