/*
 * Code-behind for the main window that turns menu clicks, buttons, function keys, Ctrl shortcuts
 * and file drops into calls on the MainViewModel held in DataContext, or reached through
 * MainViewModel.MainVM. The constructor fills the language menu and hooks the function keys.
 * Window_Loaded then creates the wrapper, runs the trial check and initializes the view model
 * defaults; ShowLimitationScreen needs that wrapper, so it relies on the window having loaded. On
 * closing, the window saves settings, empties its temp folder and stops the image processor's
 * background threads.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using Ralbevel.ApplicationAssembly;
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using HDX4.ImageProcessor2.Interop;
using PhotoMizer3.ViewModel;
using PhotoMizer3.View;
using EMWrapper;
using DragEventArgs = System.Windows.DragEventArgs;
using Application = System.Windows.Application;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

#endregion

namespace PhotoMizer3
{
    /// <summary>
    ///     Main Window View.
    /// </summary>
    public partial class MainWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Created in the constructor and used by the registration and update menu items.
        /// </summary>
        private SyreFenAssembly appAssembly;
        /// <summary>
        /// Set while a fullscreen view is open and reset to null by that window's Closed handler.
        /// </summary>
        public FullscreenWindow fullscreenWindow;
        /// <summary>
        /// Assigned only in Window_Loaded, so members that use it must not run before the window
        /// has loaded.
        /// </summary>
        private Wrapper wrapper;

        /// <summary>
        /// Filled in Window_Loaded and copied onto the settings view model's message and automatic
        /// update visibilities.
        /// </summary>
        public Visibility UpdateVisibility;

        public MainWindow()
        {
            AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Verbose, 0, "Start constructing MainWindow.");

            InitializeComponent();
            // Each language becomes a menu item whose Uid holds its LCID as text;
            // menuItemShowLanguage_Click matches on that Uid to pick the language back.
            foreach (var language in TranslationManager.Instance.Languages)
                menuItemShowLanguage.Items.Add(new MenuItem { Header = language.NativeName, Uid = language.LCID.ToString() });
            // Routes the function keys to the same handlers that the menu items use.
            AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyDownEvent));

            appAssembly = new SyreFenAssembly(this, 0, 0);

            AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Verbose, 0, "Finished constructing MainWindow.");
        }

        /// <summary>
        /// Each key is tested on its own, but a single key event matches at most one of them, so at
        /// most one action runs per press.
        /// </summary>
        void HandleKeyDownEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1) menuItemShowHelp_Click(sender, e);
            if (e.Key == Key.F6) MenuItem_Click_BatchMode(sender, e);
            if (e.Key == Key.F7) MenuItem_Click_EditMode(sender, e);
            if (e.Key == Key.F8) MenuItem_Click_ShowToggleView(sender, e);
            if (e.Key == Key.F9) MenuItem_Click_ShowSplitView(sender, e);
            if (e.Key == Key.F11) MenuItem_Click_Fullscreen(sender, e);
        }

        /// <summary>
        /// The request is refused once the files about to be saved plus the photo jobs already
        /// executed go over 50; for example, 10 new files with 45 executed jobs gives 55 and
        /// returns false, while 5 with 45 gives exactly 50 and is allowed.
        /// </summary>
        public bool IsSavingAllowed(int nNumberOfFilesToSave, bool bShowMessage = false)
        {
            var vm = (MainViewModel) DataContext;

            if (nNumberOfFilesToSave + vm.SettingsViewModel.CountExecutedPhotoJobs > 50) return false;

            return true;
        }

        public void ShowLimitationScreen()
        {
            wrapper.ShowLimitationScreen(this);
        }

        public System.Windows.Controls.Image GetPreviewImage()
        {
            return ConvertView.ImageContextView.previewImage;
        }

        /// <summary>
        /// Encodes the control's source as a BMP into memory and loads it back as a System.Drawing
        /// image, bridging WPF and GDI+. The source must be a BitmapSource, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public static System.Drawing.Image ConvertWpfImageToImage(System.Windows.Controls.Image image)
        {
            if (image == null) throw new ArgumentNullException("image", "Image darf nicht null sein.");
            var encoder = new BmpBitmapEncoder();
            var memoryStream = new MemoryStream();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource) image.Source));
            encoder.Save(memoryStream);
            return System.Drawing.Image.FromStream(memoryStream);
        }

        /// <summary>
        ///     Window loaded event.
        /// </summary>
        /// <remarks>
        ///     Show trial screen (if app is not registered) and open initial files
        /// </remarks>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // create new EMWrapper for showing license screen and important updates
            wrapper = new Wrapper();

            // Fallback version, used when the entry assembly has no file version attribute.
            var programVersion = 1.0;

            var attr =
                (AssemblyFileVersionAttribute) Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(),
                    typeof(AssemblyFileVersionAttribute));
            if (attr != null) programVersion = App.ConvertVersionNumber(attr.Version);

            var usePublicVersion = true;
            // With usePublicVersion set to true, the update-related UI is visible.
            UpdateVisibility = usePublicVersion ? Visibility.Visible : Visibility.Collapsed;

            wrapper.Initialize(Program.Photastic, programVersion,
                TranslationManager.Instance.CurrentLanguage.Name, Application.Current, usePublicVersion);

            // show trial screen (if app is not registered), otherwise close app
            if (!wrapper.ShowTrialScreen(this))
            {
                // If the trial screen returns false, the application shuts down and the rest of
                // loading is skipped, so no view model defaults are set.
                Application.Current.Shutdown();
                return;
            }

            if (Properties.Settings.Default.SettingsAutomaticUpdate)
                wrapper.CheckForUpdate();

            // open initial files

            var viewModel = (MainViewModel) DataContext;
            // The settings view model gets the same visibility for messages and automatic updates.
            viewModel.SettingsViewModel.MessagesVisibility = viewModel.SettingsViewModel.AutomaticUpdateVisibility = UpdateVisibility;
            // SkipLicenseDialog is true only while the defaults are initialized, and it is cleared
            // again after the maximized check.
            viewModel.ModulesViewModel.SkipLicenseDialog = true;
            viewModel.InitDefaultValues();

            if (viewModel.SettingsViewModel.StartMaximized)
                WindowState = WindowState.Maximized;

            viewModel.ModulesViewModel.SkipLicenseDialog = false;
        }

        /// <summary>
        ///     Button Red Eyes Click event.
        /// </summary>
        private void btnRedEyes_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        ///     Button Print Click event.
        /// </summary>
        /// <remarks>
        ///     Shows the print dialog
        /// </remarks>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // The command is reached through the static MainVM, not through this window's
            // DataContext.
            MainViewModel.MainVM.PrintCommand.Execute(null);
        }

        private void btnPlayerNorm_Click(object sender, RoutedEventArgs e)
        {
            // Same action as MenuItem_Click_ShowToggleView and the F8 key.
            MainViewModel.MainVM.ConvertViewModel.ShowSingleMode();
        }

        private void btnPlayerSplit_Click(object sender, RoutedEventArgs e)
        {
            // Same action as MenuItem_Click_ShowSplitView and the F9 key.
            MainViewModel.MainVM.ConvertViewModel.ShowSplitMode();
        }

        /// <summary>
        /// go to the webcam page
        /// </summary>
        private void btnWebcam_Click(object sender, RoutedEventArgs e)
        {
            var cameraDialog = new CameraView
            {
                Owner = this
            };
            // Modal: control returns here only after the camera dialog closes. It is also opened
            // by Ctrl+E in MainView_KeyDown.
            cameraDialog.ShowDialog();
        }

        /// <summary>
        /// close the program
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The loader is closed only if the view model exists and its loader is showing, so
            // closing during startup does not dereference null.
            if (MainViewModel.MainVM != null && MainViewModel.MainVM.LoaderViewModel != null &&
                MainViewModel.MainVM.LoaderViewModel.IsVisible)
                MainViewModel.MainVM.LoaderViewModel.Close();

            // User settings are persisted before the cleanup below, so a failure in cleanup does
            // not lose them.
            Properties.Settings.Default.Save();

            // The temp folder is named after the product title and lives under the user's temp
            // path. A missing folder is created; an existing one has its top-level files deleted,
            // and subfolders are left alone.
            var tempPath = Path.Combine(Path.GetTempPath(), AppHelper.Instance.ProductTitle);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            else
            {
                var files = Directory.GetFiles(tempPath);
                if (files != null && files.Any())
                {
                    // One try block wraps the whole loop, so the first file that cannot be
                    // deleted, for example one still in use, silently stops the deletion of the
                    // files after it.
                    try
                    {
                        foreach (var tempFile in files)
                        {
                            File.Delete(tempFile);
                        }
                    }
                    catch (Exception) { }
                }
            }

            ((IBackgroundThreadManager) MainViewModel.MainVM.ImagesViewModel.hdx4ImageProcessor).StopAllBackgroundThreads();
        }

        private void menuItemShowRegistration_Click(object sender, RoutedEventArgs e)
        {
            appAssembly.ShowRegistrationDialog();
        }

        private void menuItemShowLanguage_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item comes from OriginalSource, which for these generated items is the
            // language entry itself. FirstOrDefault yields null when no language's LCID matches
            // the Uid.
            var item = (MenuItem) e.OriginalSource;
            if (item != null)
                TranslationManager.Instance.CurrentLanguage = TranslationManager.Instance.Languages
                    .Where(delegate(CultureInfo lang) { return lang.LCID.ToString() == item.Uid; })
                    .FirstOrDefault();
        }

        private void menuItemShowSettings_Click(object sender, RoutedEventArgs e)
        {
            ((MainViewModel) DataContext).SettingsViewModel.IsVisible = true;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ((MainViewModel) DataContext).SettingsViewModel.IsVisible = false;
        }

        private void menuItemShowUpdate_Click(object sender, RoutedEventArgs e)
        {
            appAssembly.ShowUpdateDialog();
        }

        private void menuItemInfo_Click(object sender, RoutedEventArgs e)
        {
            new AboutDialog { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        private void menuItemShowHelp_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.Instance.CallHelp(null, "Help");
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;

            // Opens the profile editor modally, bound to the main view model's profile editor view
            // model.
            var ppe = new ProfileEditorWindow();
            ppe.DataContext = vm.ProfileEditorViewModel;
            ppe.Owner = this;
            ppe.ShowDialog();
        }

        private void btnCut_Click(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            // Cutting is enabled only when an image is current; otherwise the click does nothing.
            if (vm.ImagesViewModel.CurrentImage != null) ConvertView.ImageContextView.EnableCut();
        }

        private void comboBoxSelectionMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            if (vm != null)
            {
                // Index 1 of the combo box means edit mode, and every other index means batch
                // mode. The menu handlers below set the same index, so the view model and the
                // combo box stay in step.
                if (comboBoxSelectionMode.SelectedIndex == 1) vm.EditMode = true;
                else vm.EditMode = false;
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            comboBoxSelectionMode.IsDropDownOpen = true;
        }

        private void MainView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The drop yields full paths for both files and folders, so the loop below tells
                // them apart.
                var files = (string[]) e.Data.GetData(DataFormats.FileDrop);

                // Each tuple pairs a file path with its subfolder path relative to the dropped
                // folder, or an empty string for a single dropped file.
                var loadedFiles = new List<Tuple<string, string>>();

                // check if we really have files
                if (files != null && files.Count() > 0)
                {
                    var vm = (MainViewModel) this.DataContext;

                    foreach (var file in files)
                    {
                        // check if we have a directory or a file
                        if (Directory.Exists(file))
                        {
                            // it's a directory - load all files from this directory
                            loadedFiles.AddRange(Directory.GetFiles(file, "*", SearchOption.AllDirectories)
                                .Where(filepath => Regex.IsMatch(filepath, "^.+\\." + vm.ImagesViewModel.OpenFileFilterDirectory + "$" +
                                    "|^.+\\." + vm.ImagesViewModel.OpenFileFilterDirectory.ToUpper() + "$"))
                                .AsEnumerable().Select(filepath => Tuple.Create(filepath, Path.GetDirectoryName(filepath).Remove(0, file.Length).TrimStart('\\'))));
                        }
                        else
                        {
                            // check if the file is supported
                            if (Regex.IsMatch(file, "^.+\\." + vm.ImagesViewModel.OpenFileFilterDirectory + "$" +
                                "|^.+\\." + vm.ImagesViewModel.OpenFileFilterDirectory.ToUpper() + "$"))
                            {
                                // it's a file - load this single file
                                loadedFiles.Add(Tuple.Create(file, string.Empty));
                            }
                        }
                    }

                    // All matches, from any mix of folders and files, go to the images view model
                    // in one call, even when the list is empty.
                    vm.ImagesViewModel.LoadFiles(loadedFiles);
                }
            }
        }

        /// <summary>
        ///     Converts the checked pictures or all of them, as the combo box says.
        /// </summary>
        private void buttonConvert_Click(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            // Index 0 picks SaveFilesCommand and any other index picks SaveAllFilesCommand. The
            // command runs only if CanExecute allows it.
            var command = comboBoxConvertType.SelectedIndex == 0 ? vm.ImagesViewModel.SaveFilesCommand : vm.ImagesViewModel.SaveAllFilesCommand;
            if (command.CanExecute(null)) command.Execute(null);
        }

        private void btnCutReset_Click(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            // Turns off the cut that btnCut_Click enabled.
            vm.ConvertJobViewModel.CutIsEnabled = false;
        }

        private void MenuItem_Click_ShowToggleView(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            vm.ConvertViewModel.ShowSingleMode();
        }

        private void MenuItem_Click_ShowSplitView(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            vm.ConvertViewModel.ShowSplitMode();
        }

        private void MenuItem_Click_Fullscreen(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            // The main window is looked up through the application, not through this instance.
            var wnd = (MainWindow) Application.Current.MainWindow;
            // Requires a current image. The main window must still be visible, which keeps a
            // second fullscreen window from opening while the main window is hidden.
            if (vm.ImagesViewModel.CurrentImage != null && wnd.Visibility == Visibility.Visible)
            {
                wnd.fullscreenWindow = new FullscreenWindow();
                wnd.fullscreenWindow.DataContext = vm.ConvertViewModel;
                // Clears the field when the fullscreen window closes, so a later press can open a
                // new one.
                wnd.fullscreenWindow.Closed += (senderNew, args) => { wnd.fullscreenWindow = null; };
                // The main window is hidden before the fullscreen window is shown.
                wnd.Visibility = Visibility.Hidden;
                wnd.fullscreenWindow.Show();
            }
        }

        private void MenuItem_Click_BatchMode(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            // Setting the combo box index also raises SelectionChanged, which sets EditMode to the
            // same value again.
            vm.EditMode = false;
            comboBoxSelectionMode.SelectedIndex = 0;
        }

        private void MenuItem_Click_EditMode(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            vm.EditMode = true;
            comboBoxSelectionMode.SelectedIndex = 1;
        }

        private void MenuItem_Click_SelectAll(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            vm.ConvertViewModel.CheckAllCommand.Execute(null);
        }

        private void MenuItem_Click_UnselectAll(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            vm.ConvertViewModel.UncheckAllCommand.Execute(null);
        }

        private void MenuItem_Click_ClearList(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            vm.ConvertViewModel.RemoveAllItemsCommand.Execute(null);
        }

        private void MenuItem_Click_ShowInExplorer(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            vm.ConvertViewModel.OpenContainingFolderCommand.Execute(null);
        }

        /// <summary>
        ///     Handles the key related commands on key down and key up
        /// </summary>
        private void MainView_KeyDown(object sender, KeyEventArgs e)
        {
            var vm = (MainViewModel) DataContext;
            if (vm != null)
            {
                // Shortcuts are read from the keyboard's current state rather than from e.Key, and
                // only the left Ctrl key counts. The branches are checked in order, so only the
                // first that matches runs.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.O))
                    vm.LoadFilesCommand.Execute(null);
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.D))
                    vm.ImagesViewModel.LoadDirectoryCommand.Execute(null);
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.E))
                    btnWebcam_Click(this, e);
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.S))
                {
                    // Ctrl+S saves only when the command allows it.
                    if (vm.ImagesViewModel.SaveFileCommand.CanExecute(null))
                        vm.ImagesViewModel.SaveFileCommand.Execute(null);
                }
                else if (Keyboard.IsKeyDown(Key.Space))
                {
                    // While Space is held, the view switches to the original only if the original
                    // is not already shown.
                    if (!vm.ConvertViewModel.IsOriginalScrollVisible)
                        vm.ConvertViewModel.TogglePreviewCommand.Execute(null);
                }
                else if (Keyboard.IsKeyUp(Key.Space))
                {
                    // This branch is reached on any other key press while Space is up, and it
                    // switches back only when the preview is hidden, so a stale toggle left by
                    // Space is undone.
                    if (!vm.ConvertViewModel.IsPreviewScrollVisible)
                        vm.ConvertViewModel.TogglePreviewCommand.Execute(null);
                }
            }
        }
    }
}
