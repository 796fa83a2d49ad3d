/*
 * Code-behind for the conversion view; most handlers pass UI events to the ConvertViewModel in its
 * DataContext. A selection change in either list first runs the view model's selection-changed
 * command. It then runs the select command only when the selected item differs from the current
 * image. Fullscreen mode creates a FullscreenWindow with the same view model, stores it on the
 * main window and hides that window. The stored field is cleared again when the fullscreen window
 * closes. Reset calls go to the embedded image context view, and the list column follows the list
 * grid's visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PhotoMizer3.ViewModel;

using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Diagnostics;
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;

namespace PhotoMizer3.View
{
	public partial class ConvertView : UserControl
	{
		public ConvertView()
		{
			InitializeComponent();
		}

		private void btnFullscreen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            // The DataContext is cast without a check, so this handler expects the view to be
            // bound to a ConvertViewModel.
            var vmConvert = (ConvertViewModel)DataContext;

            // Without a current image, no fullscreen window opens.
            if(vmConvert.MainVM.ImagesViewModel.CurrentImage != null)
            {
                var mw = ((MainWindow)Application.Current.MainWindow);

                mw.fullscreenWindow = new FullscreenWindow();
                mw.fullscreenWindow.DataContext = vmConvert;
                mw.fullscreenWindow.Closed += (senderNew, args) =>
                {
                    // Clearing the field on Closed keeps the main window from holding a window
                    // that is already closed.
                    mw.fullscreenWindow = null;
                };

                // The main window is hidden, not closed. FullscreenWindow's Closed handler makes
                // it visible again.
                mw.Visibility = Visibility.Hidden;
                mw.fullscreenWindow.Show();

            }
        }
        /// <summary>
        /// Shows the chosen picture's details and its preview. Both lists' selection follows the
        /// current picture, so a selection that is already the current picture loads nothing.
        /// </summary>
        private void listViewItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (ConvertViewModel)DataContext;
            // This list passes the list control itself to SelectionChangedCommand, whereas the
            // video list passes its selected item.
            vm.SelectionChangedCommand.Execute(listViewItems);
            if (listViewItems.SelectedItem != vm.ImagesViewModel.CurrentImage)
                vm.SelectCommand.Execute(listViewItems);
        }

        private void listBoxVideoFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (ConvertViewModel)DataContext;
            vm.SelectionChangedCommand.Execute(listBoxVideoFiles.SelectedItem);
            // The video file list follows the same pattern, with SelectCommand given the list box.
            if (listBoxVideoFiles.SelectedItem != vm.ImagesViewModel.CurrentImage)
                vm.SelectCommand.Execute(listBoxVideoFiles);
        }

        public void ResetModeSettings(bool split)
        {
            // Both reset methods pass their arguments unchanged to the embedded ImageContextView.
            ImageContextView.ResetModeSettings(split);
        }

        public void ResetZoomScale(bool bNewImage = false, bool bImageResized = false)
        {
            ImageContextView.ResetZoomScale(bNewImage, bImageResized);
        }

        private void btnNewProfile_Click(object sender, RoutedEventArgs e)
        {
            // The profile-name dialog is modal and owned by the main window; its result is not
            // read here.
            var inputString = new InputStringView();
            inputString.Owner = System.Windows.Application.Current.MainWindow;
            inputString.ShowDialog();
        }

        private void gridList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only Collapsed shrinks the column to Auto width, sized to its content. Visible and
            // also Hidden give it a 260* star share, a weight relative to other star columns, not
            // pixels.
            if (gridList.Visibility == Visibility.Collapsed)
            {
                var w = new GridLength(0, GridUnitType.Auto);
                rootColumnListView.Width = w;
            }
            else
            {
                var w = new GridLength(260, GridUnitType.Star);
                rootColumnListView.Width = w;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var navigateUri = TeaserHyperlink.NavigateUri.AbsoluteUri;

            // An empty string is skipped. Otherwise Process.Start with a URL string opens it in
            // the shell's default handler.
            if (navigateUri != null && navigateUri.Length > 0)
                Process.Start(navigateUri);
        }
    }
}
