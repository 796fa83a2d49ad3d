/*
 * A modal dialog that asks for a profile name. While it is loaded the main window is blurred and
 * disabled, and closing restores it. Apply reads the name from the ProfileEditorViewModel data
 * context: an empty name keeps the dialog open, and a name that already exists needs confirmation
 * in a message window. The outcome reaches the caller through DialogResult, and Esc and Cancel
 * give false.
 */
using System.Windows;
using System.Windows.Input;
using PhotoMizer3.ViewModel;
using System.Windows.Controls;
using PhotoMizer3.Utils;
using Ralbevel.Localization;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Input a text with keyboard.
    /// </summary>
    public partial class InputStringView : Window
    {
        public InputStringView()
        {
            InitializeComponent();

            // Once the window is loaded, focus moves to its first focusable control, so typing can
            // start without a click.
            this.Loaded += (sender, e) =>
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            };

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Effect = new System.Windows.Media.Effects.BlurEffect();
            // The main window stays disabled until Window_Closed enables it again, so only this
            // dialog takes input.
            Application.Current.MainWindow.IsEnabled = false;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Application.Current.MainWindow.Effect = null;
            Application.Current.MainWindow.IsEnabled = true;
        }

        /// <summary>
        /// Esc -> Cancel input
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Press Esc, the window will be closed.
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
            }
        }

        //User clicked the apply button
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if the data context is not a ProfileEditorViewModel.
            ProfileEditorViewModel profilemodel = (ProfileEditorViewModel)DataContext;

            if (profilemodel.InputStringName == null || profilemodel.InputStringName.Length == 0)
            {
                //String is empty --> no value entered.
                e.Handled = true;
                return;
            }

            // For an existing name, OK in the message window gives true and Cancel gives false, so
            // this dialog closes in both cases.
            if (ProfileLoader.Instance.ProfileExists(profilemodel.InputStringName))
            {
                var result = new MessageWindow(TranslationManager.Instance.Translate("IDS_MSG_T0_PROFILE_EXISTS").ToString(), MessageBoxButton.OKCancel
                                  , MessageBoxImage.None) { Owner = this }.ShowDialog();

                // ShowDialog returns bool?, and a null result (message closed without a choice)
                // counts as false here.
                if (result == true)
                {
                    DialogResult = true;
                }
                else
                {
                    DialogResult = false;
                }
            }
            else
            {
                // Setting DialogResult on a window shown with ShowDialog closes it and passes the
                // value back to the caller.
                DialogResult = true;
            }
        }

        //User clicked the cancel button
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
