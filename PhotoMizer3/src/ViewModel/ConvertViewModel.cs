/*
 * Feeds the conversion screen. It turns the selected image's file facts and metadata into display
 * strings, runs list commands that check, remove, select and step through the shared image
 * collection, and switches between a single-pane and a split original/preview layout. The image
 * data lives in the images view model, reached through the static main view model; this class
 * reads and reorders that collection and keeps its own formatted copies of the details. A
 * selection reaches SetCurrentSelectedImage through the selection-changed and edit commands, which
 * compare references first so an unchanged selection is not formatted again. A missing thumbnail
 * is requested in the background and picked up by a handler that reads whichever image is selected
 * when extraction finishes. The layout mode is read from the user settings at construction and
 * written back whenever it changes.
 */
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace PhotoMizer3.ViewModel
{
    /// <summary>
    /// Every bindable property raises its change notification with its own name as a string
    /// literal, so renaming a property also means renaming the string in its setter.
    /// </summary>
    class ConvertViewModel : BaseViewModel
    {
        /// <summary>
        /// The mode methods cast Application.Current.MainWindow and call its ConvertView, so this
        /// constructor expects the main window to be a MainWindow already.
        /// </summary>
        public ConvertViewModel()
        {
            IsVisible = true;
            // IsToggleVisible is set to the opposite of the target mode before the call, because
            // each mode method only acts when the flag shows the other mode. For example, with
            // split view saved the flag becomes true, ShowSplitMode sees true, and flips it to
            // false with both panes shown.
            if (Properties.Settings.Default.SettingsShowSplitView)
            {
                IsToggleVisible = true;
                ShowSplitMode();
            }
            else
            {
                IsToggleVisible = false;
                ShowSingleMode();
            }
            IsTeaserVisible = false;

            // Any language change hides the teaser. Nothing in this class sets it back to true.
            TranslationManager.Instance.LanguageChanged += Instance_LanguageChanged;
        }

        private void Instance_LanguageChanged(object sender, EventArgs e)
        {
            IsTeaserVisible = false;
        }

        /// <summary>
        /// This reads the static MainViewModel.MainVM on every access, so it and ImagesViewModel
        /// follow whatever instance that static holds at the time of the read.
        /// </summary>
        public MainViewModel MainVM
        {
            get { return MainViewModel.MainVM; }
        }

        public IP2ViewModel.IP2ImagesViewModel ImagesViewModel
        {
            get { return MainVM.ImagesViewModel; }
        }

        private IP2ViewModel.IP2ImageViewModel _selectedIP2ImageViewModel;

        public IP2ViewModel.IP2ImageViewModel SelectedIP2ImageViewModel
        {
            get { return _selectedIP2ImageViewModel; }
            set
            {
                _selectedIP2ImageViewModel = value;
                OnPropertyChanged("SelectedIP2ImageViewModel");
            }
        }

        private string _currentFileName;

        public string CurrentFileName
        {
            get { return _currentFileName; }
            set
            {
                _currentFileName = value;
                OnPropertyChanged("CurrentFileName");
            }
        }

        private bool _isVisible;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private string _currentSize;

        public string CurrentSize
        {
            get { return _currentSize; }
            set
            {
                _currentSize = value;
                OnPropertyChanged("CurrentSize");
            }
        }

        private string _currentFormat;

        public string CurrentFormat
        {
            get { return _currentFormat; }
            set
            {
                _currentFormat = value;
                OnPropertyChanged("CurrentFormat");
            }
        }

        private string _currentResolution;

        public string CurrentResolution
        {
            get { return _currentResolution; }
            set
            {
                _currentResolution = value;
                OnPropertyChanged("CurrentResolution");
            }
        }

        private string _currentCaptured;

        public string CurrentCaptured
        {
            get { return _currentCaptured; }
            set
            {
                _currentCaptured = value;
                OnPropertyChanged("CurrentCaptured");
            }
        }

        private string _currentCamera;

        public string CurrentCamera
        {
            get { return _currentCamera; }
            set
            {
                _currentCamera = value;
                OnPropertyChanged("CurrentCamera");
            }
        }

        /// <summary>
        /// The raw coordinates are kept beside the formatted CurrentGeo so OpenGeoCommand can build
        /// a map query. Both are set to zero whenever there is no usable location, and OpenGeo
        /// treats zero/zero as no location.
        /// </summary>
        private double _currentGeoLatitude;
        private double _currentGeoLongitude;

        private string _currentGeo;

        public string CurrentGeo
        {
            get { return _currentGeo; }
            set
            {
                _currentGeo = value;
                OnPropertyChanged("CurrentGeo");
            }
        }

        private System.Windows.Media.Imaging.WriteableBitmap _currentThumbnail;

        public System.Windows.Media.Imaging.WriteableBitmap CurrentThumbnail
        {
            get { return _currentThumbnail; }
            set
            {
                _currentThumbnail = value;
                OnPropertyChanged("CurrentThumbnail");
            }
        }

        private double _scaleX;

        public double ScaleX
        {
            get { return _scaleX; }
            set
            {
                _scaleX = value;
                OnPropertyChanged("ScaleX");
            }
        }

        private double _scaleY;

        public double ScaleY
        {
            get { return _scaleY; }
            set
            {
                _scaleY = value;
                OnPropertyChanged("ScaleY");
            }
        }

        private double _scrollActualHeight;

        public double ScrollActualHeight
        {
            get { return _scrollActualHeight; }
            set
            {
                _scrollActualHeight = value;
                OnPropertyChanged("ScrollActualHeight");
            }
        }

        private bool _isTeaserVisible;

        public bool IsTeaserVisible
        {
            get { return _isTeaserVisible; }
            set
            {
                _isTeaserVisible = value;
                OnPropertyChanged("IsTeaserVisible");
            }
        }

        private string _teaserText;

        public string TeaserText
        {
            get { return _teaserText; }
            set
            {
                _teaserText = value;
                OnPropertyChanged("TeaserText");
            }
        }

        private string _teaserUrl;

        public string TeaserUrl
        {
            get { return _teaserUrl; }
            set
            {
                _teaserUrl = value;
                OnPropertyChanged("TeaserUrl");
            }
        }

        private double _scrollActualWidth;

        public double ScrollActualWidth
        {
            get { return _scrollActualWidth; }
            set
            {
                _scrollActualWidth = value;
                OnPropertyChanged("ScrollActualWidth");
            }
        }

        /// <summary>
        /// In single mode exactly one of the two scroll panes is visible; in split mode both are.
        /// TogglePreviewCommand swaps the pair.
        /// </summary>
        private bool _isPreviewScrollVisible;

        public bool IsPreviewScrollVisible
        {
            get { return _isPreviewScrollVisible; }
            set
            {
                _isPreviewScrollVisible = value;
                OnPropertyChanged("IsPreviewScrollVisible");
            }
        }

        private bool _isOriginalScrollVisible;

        public bool IsOriginalScrollVisible
        {
            get { return _isOriginalScrollVisible; }
            set
            {
                _isOriginalScrollVisible = value;
                OnPropertyChanged("IsOriginalScrollVisible");
            }
        }

        /// <summary>
        /// This flag also serves as the layout mode. True means single-pane mode with the toggle
        /// shown; false means split mode. ShowSingleMode and ShowSplitMode use it as their guard.
        /// </summary>
        private bool _isToggleVisible;

        public bool IsToggleVisible
        {
            get { return _isToggleVisible; }
            set
            {
                _isToggleVisible = value;
                OnPropertyChanged("IsToggleVisible");
            }
        }

        private double _sliderValue;

        public double SliderValue
        {
            get { return _sliderValue; }
            set
            {
                // Values outside 0 to 10 are dropped without a notification, so the field and any
                // binding keep the last accepted value. For example, setting 12 after 7 leaves 7.
                if (value < 0)
                    return;
                if (value > 10)
                    return;
                _sliderValue = value;
                OnPropertyChanged("SliderValue");
            }
        }

        private bool _cutIsActive;

        public bool CutIsActive
        {
            get { return _cutIsActive; }
            set
            {
                _cutIsActive = value;
                OnPropertyChanged("CutIsActive");
            }
        }

        /// <summary>
        /// The getter reads through to the images view model. The setter ignores the assigned value
        /// and only raises the notification, so assigning anything makes bindings re-read
        /// IsSingleProcessing.
        /// </summary>
        public bool IsProcessing
        {
            get
            { return ImagesViewModel.IsSingleProcessing; }
            set
            { OnPropertyChanged("IsProcessing"); }
        }

        /// <summary>
        /// This is a minimal bindable wrapper that holds one text line for the effects list.
        /// </summary>
        public class UsedEffectsContainer : BaseViewModel
        {
            private string _text;
            public string Text
            {
                get { return _text; }
                set
                {
                    _text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Each read builds a new collection with the same two fixed entries, so changes made to a
        /// returned collection are not seen on the next read. The setter only raises the
        /// notification.
        /// </summary>
        public ObservableCollection<UsedEffectsContainer> UsedEffects
        {
            get
            {
                var list = new ObservableCollection<UsedEffectsContainer>();
                var negativ = new UsedEffectsContainer();
                negativ.Text = "Negativ";
                var rotieren = new UsedEffectsContainer();
                rotieren.Text = "Drehen";

                list.Add(negativ);
                list.Add(rotieren);

                return list;
            }
            set
            {
                OnPropertyChanged("UsedEffects");
            }
        }

        /// <summary>
        /// Copies one image's details into the display properties, or resets them all to "-" when
        /// given null. Each metadata field has its own guard, so a missing or unparsable value
        /// affects only its own line. The selection property is assigned first so the thumbnail
        /// handler, which reads it, already sees the new image.
        /// </summary>
        private void SetCurrentSelectedImage(IP2ViewModel.IP2ImageViewModel imageViewModel)
        {
            SelectedIP2ImageViewModel = imageViewModel;
            if (imageViewModel != null)
            {
                #region CurrentThumbnail

                // Check if thumbnail available and initiate Background Thumbnail extraction
                if (imageViewModel.Thumbnail == null)
                {
                    // The previous image's thumbnail is cleared until extraction succeeds. The
                    // handler is subscribed once; it reads the selection when extraction
                    // finishes, not the image passed here.
                    CurrentThumbnail = null;
                    MainVM.ImagesViewModel.OnThumbnailInBackgroundExtractionSucceeded -= ImagesViewModel_OnThumbnailInBackgroundExtractionSucceeded;
                    MainVM.ImagesViewModel.OnThumbnailInBackgroundExtractionSucceeded += ImagesViewModel_OnThumbnailInBackgroundExtractionSucceeded;
                    MainVM.ImagesViewModel.LoadThumbnailsInBackground(new List<IP2ViewModel.IP2ImageViewModel>() { imageViewModel });
                }
                else
                    CurrentThumbnail = imageViewModel.Thumbnail;

                #endregion

                CurrentFormat = imageViewModel.FileFormat.ToString();
                CurrentFileName = imageViewModel.FileName;
                // Any exception while formatting width and height shows "-" for the whole
                // resolution.
                try { CurrentResolution = imageViewModel.MetaWidth.ToString() + " x " + imageViewModel.MetaHeight.ToString(); }
                catch { CurrentResolution = "-"; }

                #region CurrentSize

                if (imageViewModel.MetaSize != null)
                {
                    try
                    {
                        // The size is parsed from its string form, so any numeric type works, and
                        // then divided by 1024 with integer division. For example, 1536000 becomes
                        // "1500 KB" and anything under 1024 shows "0 KB". A negative or
                        // non-numeric value fails the parse and shows "-".
                        ulong s = ulong.Parse(imageViewModel.MetaSize.ToString()) / 1024;
                        CurrentSize = s.ToString() + " KB";
                    }
                    catch { CurrentSize = "-"; }
                }
                else
                    CurrentSize = "-";

                #endregion

                #region CurrentCaptured

                if (imageViewModel.MetaCaptured != null)
                {
                    try
                    {
                        // The cast throws for a value that is not a DateTime, and the outer catch
                        // turns that into "-".
                        var date = (DateTime)imageViewModel.MetaCaptured;

                        try
                        {
                            // This formats with the culture of the current UI language, using its
                            // general date-and-time pattern. If that culture cannot be built, the
                            // inner catch logs a warning and falls back to a fixed day.month.year
                            // pattern with no time.
                            CurrentCaptured = date.ToString(new CultureInfo(TranslationManager.Instance.CurrentLanguage.IetfLanguageTag));
                        }
                        catch (Exception e1)
                        {
                            AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Warning, 0, e1.Message);
                            CurrentCaptured = date.ToString("dd.MM.yyyy");
                        }
                    }
                    catch { CurrentCaptured = "-"; }
                }
                else
                    CurrentCaptured = "-";

                #endregion

                #region CurrentCamera

                // ToString lets any camera value type be displayed.
                if (imageViewModel.MetaCamera != null)
                    CurrentCamera = imageViewModel.MetaCamera.ToString();
                else
                    CurrentCamera = "-";

                #endregion

                #region CurrentGeo

                // Both coordinates must be present; with only one of them the location counts as
                // missing.
                if (imageViewModel.MetaGeoLongitude != null && imageViewModel.MetaGeoLatitude != null)
                {
                    try
                    {
                        // If the values cannot be converted to double, the catch resets both
                        // coordinates to zero along with "-", so OpenGeo cannot open a location
                        // left over from the previous image.
                        _currentGeoLatitude = (Double)imageViewModel.MetaGeoLatitude;
                        _currentGeoLongitude = (Double)imageViewModel.MetaGeoLongitude;

                        // The calculator is built from the two decimal coordinates and supplies
                        // the strings shown after the LAT and LON labels.
                        var gpsCalc = new IP2ViewModel.GPSCalculator(_currentGeoLatitude, _currentGeoLongitude);
                        string lat = gpsCalc.sGPSLatitudeString();
                        string lon = gpsCalc.sGPSLongitudeString();
                        CurrentGeo = "LAT: " + lat + " LON: " + lon;
                    }
                    catch
                    {
                        _currentGeoLatitude = 0;
                        _currentGeoLongitude = 0;
                        CurrentGeo = "-";
                    }
                }
                else
                {
                    _currentGeoLatitude = 0;
                    _currentGeoLongitude = 0;
                    CurrentGeo = "-";
                }

                #endregion
            }
            #region NotSelected

            else
            {
                // Deselecting also clears the images view model's current image, so whatever shows
                // CurrentImage is emptied along with the detail fields.
                ImagesViewModel.CurrentImage = null;
                CurrentThumbnail = null;
                SelectedIP2ImageViewModel = null;
                CurrentFormat = "-";
                CurrentFileName = "-";
                CurrentResolution = "-";
                CurrentSize = "-";
                CurrentCaptured = "-";
                CurrentCamera = "-";
                _currentGeoLatitude = 0;
                _currentGeoLongitude = 0;
                CurrentGeo = "-";
            }

            #endregion
        }

        /// <summary>
        /// Each command here is created on first read and cached in its field, so bindings always
        /// receive the same RelayCommand instance.
        /// </summary>
        private ICommand _deleteSelectionCommand;
        public virtual ICommand DeleteSelectionCommand
        {
            get
            {
                if (_deleteSelectionCommand == null)
                    _deleteSelectionCommand = new Utils.RelayCommand(ExecuteDeleteSelectionCommand);
                return _deleteSelectionCommand;
            }
        }
        /// <summary>
        /// Removes the ListView's selected item or an image passed directly. Any other parameter,
        /// or a ListView with no selection, does nothing. Removing an image that is not in the
        /// collection changes nothing, because Collection.Remove just returns false.
        /// </summary>
        private void ExecuteDeleteSelectionCommand(object parameter)
        {
            // The type checks use GetType() equality, so only an exact ListView or
            // IP2ImageViewModel matches; a subclass of either falls through and nothing is
            // removed.
            IP2ViewModel.IP2ImageViewModel imageViewModel = null;
            // LISTVIEW
            if (parameter != null && parameter.GetType() == typeof(System.Windows.Controls.ListView))
            {
                System.Windows.Controls.ListView listView = (System.Windows.Controls.ListView)parameter;
                if (listView.SelectedItem != null)
                {
                    ImagesViewModel.Images.Remove((IP2ViewModel.IP2ImageViewModel)listView.SelectedItem);
                }
            }
            // IMAGE 
            else if (parameter != null && parameter.GetType() == typeof(IP2ViewModel.IP2ImageViewModel))
            {
                imageViewModel = (IP2ViewModel.IP2ImageViewModel)parameter;
                if (imageViewModel != null)
                {
                    ImagesViewModel.Images.Remove(imageViewModel);
                }
            }
        }

        private ICommand _selectionChangedCommand;
        public virtual ICommand SelectionChangedCommand
        {
            get
            {
                if (_selectionChangedCommand == null)
                    _selectionChangedCommand = new Utils.RelayCommand(ExecuteSelectionChangedCommand);
                return _selectionChangedCommand;
            }
        }
        /// <summary>
        /// Resolves the new selection from a ListView's SelectedItem or from a directly passed
        /// image. Any other parameter, including null, resolves to null and so clears the details
        /// if something was selected.
        /// </summary>
        private void ExecuteSelectionChangedCommand(object parameter)
        {
            IP2ViewModel.IP2ImageViewModel imageViewModel = null;
            // LISTVIEW
            if (parameter != null && parameter.GetType() == typeof(System.Windows.Controls.ListView))
            {
                // The ListView is expected to hold IP2ImageViewModel items; when nothing is
                // selected the cast yields null.
                imageViewModel = (IP2ViewModel.IP2ImageViewModel)((System.Windows.Controls.ListView)parameter).SelectedItem;
            }
            // IMAGE 
            else if (parameter != null && parameter.GetType() == typeof(IP2ViewModel.IP2ImageViewModel))
            {
                imageViewModel = (IP2ViewModel.IP2ImageViewModel)parameter;
            }

            // The reference comparison skips all the formatting when the same image is selected
            // again.
            if (SelectedIP2ImageViewModel != imageViewModel)
                SetCurrentSelectedImage(imageViewModel);
        }

        /// <summary>
        /// The passed list is ignored and the thumbnail comes from the current selection. If that
        /// image still has no thumbnail, CurrentThumbnail keeps its value, which is null after
        /// SetCurrentSelectedImage cleared it.
        /// </summary>
        private void ImagesViewModel_OnThumbnailInBackgroundExtractionSucceeded(object sender, IList<IP2ViewModel.IP2ImageViewModel> imagesViewModel)
        {
            if (SelectedIP2ImageViewModel != null && SelectedIP2ImageViewModel.Thumbnail != null)
            {
                CurrentThumbnail = SelectedIP2ImageViewModel.Thumbnail;
            }
        }

        private ICommand _openContainingFolderCommand;
        public virtual ICommand OpenContainingFolderCommand
        {
            get
            {
                if (_openContainingFolderCommand == null)
                    _openContainingFolderCommand = new Utils.RelayCommand(ExecuteOpenContainingFolderCommand);
                return _openContainingFolderCommand;
            }
        }
        /// <summary>
        /// Builds Explorer arguments. With no parameter, the current image's file is selected in
        /// its folder; a string opens that path; an image selects its own file. For any other type
        /// the arguments stay empty and Explorer starts with no target.
        /// </summary>
        private void ExecuteOpenContainingFolderCommand(object parameter)
        {
            string args = "";
            // PARTICULAR FILE
            if (parameter == null)
            {
                // With no parameter, ImagesViewModel.CurrentImage is expected to be set.
                args = "/select," + MainVM.ImagesViewModel.CurrentImage.File.LocalPath;
            }
            // PATH (TXT)
            else if (parameter.GetType() == typeof(string))
            {
                args = "/e," + (string)parameter;
            }
            // IMAGE (VIEWMODEL)
            else if (parameter.GetType() == typeof(IP2ViewModel.IP2ImageViewModel))
            {
                IP2ViewModel.IP2ImageViewModel imageViewModel = (IP2ViewModel.IP2ImageViewModel)parameter;
                if (imageViewModel != null)
                {
                    args = "/select," + imageViewModel.File.LocalPath;
                }
            }

            // The using block only releases the Process handle at once, while Explorer keeps
            // running. A null return from Process.Start is fine, because using skips disposal of
            // null.
            using (Process folderProcess = Process.Start("explorer.exe", args)) { }
        }

        private ICommand _editCommand;
        public virtual ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                    _editCommand = new Utils.RelayCommand(ExecuteEditCommand);
                return _editCommand;
            }
        }
        /// <summary>
        /// The parameter's type decides the outcome. A ListView or ListBox only updates the detail
        /// panel from its selected item. An image updates the details, runs the select logic and
        /// enters edit mode. A MainViewModel only enters edit mode. Anything else, including null,
        /// resolves to no image and clears the details if one was selected.
        /// </summary>
        private void ExecuteEditCommand(object parameter)
        {
            IP2ViewModel.IP2ImageViewModel imageViewModel = null;
            // LISTVIEW
            if (parameter != null && parameter.GetType() == typeof(System.Windows.Controls.ListView))
            {
                imageViewModel = (IP2ViewModel.IP2ImageViewModel)((System.Windows.Controls.ListView)parameter).SelectedItem;
            }
            else if (parameter != null && parameter.GetType() == typeof(System.Windows.Controls.ListBox))
            {
                imageViewModel = (IP2ViewModel.IP2ImageViewModel)((System.Windows.Controls.ListBox)parameter).SelectedItem;
            }
            // IMAGE 
            else if (parameter != null && parameter.GetType() == typeof(IP2ViewModel.IP2ImageViewModel))
            {
                imageViewModel = (IP2ViewModel.IP2ImageViewModel)parameter;
                if (imageViewModel != null)
                {
                    // The details are filled first; ExecuteSelectCommand then makes the image
                    // current only if its file still exists, and otherwise shows a dialog that may
                    // remove the image from the list.
                    SetCurrentSelectedImage(imageViewModel);

                    ExecuteSelectCommand(parameter);
                }

                MainVM.EditMode = true;

                // Zum korrekten ComboBox-Eintrag springen WARUM AUCH IMMER....
                MainWindow _mainWindow = (MainWindow)Application.Current.MainWindow;

                if (_mainWindow != null)
                {
                    _mainWindow.comboBoxSelectionMode.SelectedIndex = 1;
                }

                // Returning here skips the comparison at the end, because this branch has already
                // set the details itself.
                return;
            }
            // MVM_CONVERT
            else if (parameter != null && parameter.GetType() == typeof(MainViewModel))
            {
                ((MainViewModel)parameter).EditMode = true;

                // Zum korrekten ComboBox-Eintrag springen WARUM AUCH IMMER....
                MainWindow _mainWindow = (MainWindow)Application.Current.MainWindow;
                if (_mainWindow != null)
                {
                    _mainWindow.comboBoxSelectionMode.SelectedIndex = 1;
                }

                // This branch leaves the detail panel untouched.
                return;
            }


            // This is reached only from the two list branches or from an unmatched parameter.
            if (SelectedIP2ImageViewModel != imageViewModel)
                SetCurrentSelectedImage(imageViewModel);
        }

        private ICommand _checkCommand;
        public virtual ICommand CheckCommand
        {
            get
            {
                if (_checkCommand == null)
                    _checkCommand = new Utils.RelayCommand(ExecuteCheckCommand);
                return _checkCommand;
            }
        }
        /// <summary>
        /// Expects an image view model or null. Null does nothing, and a parameter of any other
        /// type fails the cast.
        /// </summary>
        private void ExecuteCheckCommand(object parameter)
        {
            var item = (IP2ViewModel.IP2ImageViewModel)parameter;
            if (item != null)
            {
                item.IsChecked = true;
            }
        }

        private ICommand _uncheckCommand;
        public virtual ICommand UncheckCommand
        {
            get
            {
                if (_uncheckCommand == null)
                    _uncheckCommand = new Utils.RelayCommand(ExecuteUncheckCommand);
                return _uncheckCommand;
            }
        }
        /// <summary>
        /// Uses the same parameter rule as CheckCommand.
        /// </summary>
        private void ExecuteUncheckCommand(object parameter)
        {
            var item = (IP2ViewModel.IP2ImageViewModel)parameter;
            if (item != null)
            {
                item.IsChecked = false;
            }
        }

        private ICommand _checkAllCommand;
        public virtual ICommand CheckAllCommand
        {
            get
            {
                if (_checkAllCommand == null)
                    _checkAllCommand = new Utils.RelayCommand(ExecuteCheckAllCommand);
                return _checkAllCommand;
            }
        }
        /// <summary>
        /// Ignores its parameter and sets the flag on every image in the shared collection; on an
        /// empty collection nothing happens.
        /// </summary>
        private void ExecuteCheckAllCommand(object parameter)
        {
            foreach (var item in MainVM.ImagesViewModel.Images)
            {
                item.IsChecked = true;
            }
        }

        private ICommand _uncheckAllCommand;
        public virtual ICommand UncheckAllCommand
        {
            get
            {
                if (_uncheckAllCommand == null)
                    _uncheckAllCommand = new Utils.RelayCommand(ExecuteUncheckAllCommand);
                return _uncheckAllCommand;
            }
        }
        /// <summary>
        /// Mirrors CheckAll and clears the flag on every image.
        /// </summary>
        private void ExecuteUncheckAllCommand(object parameter)
        {
            foreach (var item in MainVM.ImagesViewModel.Images)
            {
                item.IsChecked = false;
            }
        }

        private ICommand _removeItemCommand;
        public virtual ICommand RemoveItemCommand
        {
            get
            {
                if (_removeItemCommand == null)
                    _removeItemCommand = new Utils.RelayCommand(ExecuteRemoveItemCommand);
                return _removeItemCommand;
            }
        }
        /// <summary>
        /// Uses the same parameter rule as CheckCommand. An item that is not in the collection is
        /// left alone by Remove.
        /// </summary>
        private void ExecuteRemoveItemCommand(object parameter)
        {
            var item = (IP2ViewModel.IP2ImageViewModel)parameter;
            if (item != null)
            {
                ImagesViewModel.Images.Remove(item);
            }
        }

        private ICommand _removeAllItemsCommand;
        public virtual ICommand RemoveAllItemsCommand
        {
            get
            {
                if (_removeAllItemsCommand == null)
                    _removeAllItemsCommand = new Utils.RelayCommand(ExecuteRemoveAllItemsCommand);
                return _removeAllItemsCommand;
            }
        }
        /// <summary>
        /// Empties the whole shared collection. The detail panel is not reset here, so it keeps its
        /// last values until the selection changes.
        /// </summary>
        private void ExecuteRemoveAllItemsCommand(object parameter)
        {
            ImagesViewModel.Images.Clear();
        }

        private ICommand _selectCommand;
        public virtual ICommand SelectCommand
        {
            get
            {
                if (_selectCommand == null)
                    _selectCommand = new Utils.RelayCommand(ExecuteSelectCommand);
                return _selectCommand;
            }
        }
        /// <summary>
        /// Accepts a ListBox or ListView, using its SelectedItem, or an image; any other type
        /// leaves no image and nothing happens. Types are compared exactly, so a ListView does not
        /// match the ListBox branch even though it derives from it. GetType is called on the
        /// parameter, so callers must pass a non-null value.
        /// </summary>
        private void ExecuteSelectCommand(object parameter)
        {
            IP2ViewModel.IP2ImageViewModel viewModel = null;
            if (parameter.GetType() == typeof(System.Windows.Controls.ListBox))
                viewModel = (IP2ViewModel.IP2ImageViewModel)((System.Windows.Controls.ListBox)parameter).SelectedItem;
            else if (parameter.GetType() == typeof(System.Windows.Controls.ListView))
                viewModel = (IP2ViewModel.IP2ImageViewModel)((System.Windows.Controls.ListView)parameter).SelectedItem;
            else if (parameter.GetType() == typeof(IP2ViewModel.IP2ImageViewModel))
                viewModel = (IP2ViewModel.IP2ImageViewModel)parameter;

            if (viewModel != null)
            {
                // Wenn File existiert, einfach Preview laden
                if (File.Exists(viewModel.File.LocalPath))
                {
                    ImagesViewModel.CurrentImage = viewModel;
                }
                // Wenn es das File nicht mehr gibt, dann User fragen ob File aus Liste geloescht werden soll
                // Originale Photo-Datei wurde umbenannt oder verschoben
                else
                {
                    // The message is the localized template with the missing path filled into its
                    // first placeholder. The dialog is owned by the main window, so it stays in
                    // front of it.
                    var messageWindow = new View.MessageWindow(String.Format(TranslationManager.Instance.GetString("IDS_MSG_W1_SELECTED_FILE_DOESNT_EXIST_ANYMORE"), viewModel.File.LocalPath), MessageBoxButton.OK, MessageBoxImage.None);
                    messageWindow.Owner = Application.Current.MainWindow;
                    var result = messageWindow.ShowDialog();

                    // ShowDialog returns a nullable bool. Only an explicit true removes the image;
                    // false or null leads to reloading thumbnails for the whole collection.
                    if (result.HasValue && result.Value)
                    {
                        var index = ImagesViewModel.Images.IndexOf(viewModel);
                        // IndexOf gives -1 if the image has left the collection in the meantime,
                        // and the range check then skips the removal.
                        if (index >= 0 && index < ImagesViewModel.Images.Count)
                        {
                            ImagesViewModel.Images.RemoveAt(index);
                        }
                    }
                    else
                    {
                        // Reload thumbnails
                        ImagesViewModel.LoadThumbnailsInBackground(ImagesViewModel.Images);
                    }
                }
            }
        }

        private ICommand _selectNextCommand;
        public virtual ICommand SelectNextCommand
        {
            get
            {
                if (_selectNextCommand == null)
                    _selectNextCommand = new Utils.RelayCommand(ExecuteSelectNextCommand);
                return _selectNextCommand;
            }
        }
        /// <summary>
        /// Steps forward with wrap-around and changes only ImagesViewModel.CurrentImage, not the
        /// detail panel. For example, with three images and the current one at index 2, 3 is not
        /// below 3 and the count exceeds 1, so index 0 becomes current. With a single image nothing
        /// changes. If the current image is no longer in the list, IndexOf gives -1 and index 0 is
        /// chosen.
        /// </summary>
        private void ExecuteSelectNextCommand(object parameter)
        {
            if (ImagesViewModel.CurrentImage != null)
            {
                int currentIndex = ImagesViewModel.Images.IndexOf(ImagesViewModel.CurrentImage);
                if (currentIndex + 1 < ImagesViewModel.Images.Count)
                {
                    ImagesViewModel.CurrentImage = ImagesViewModel.Images[currentIndex + 1];
                }
                else if (ImagesViewModel.Images.Count > 1)
                {
                    ImagesViewModel.CurrentImage = ImagesViewModel.Images[0];
                }
            }
        }

        private ICommand _selectPreviousCommand;
        public virtual ICommand SelectPreviousCommand
        {
            get
            {
                if (_selectPreviousCommand == null)
                    _selectPreviousCommand = new Utils.RelayCommand(ExecuteSelectPreviousCommand);
                return _selectPreviousCommand;
            }
        }
        /// <summary>
        /// Mirrors SelectNext: at index 0 it wraps to Count - 1 when there is more than one image.
        /// If the current image is missing from the list, -1 - 1 is negative, so the last image is
        /// chosen whenever the count exceeds 1.
        /// </summary>
        private void ExecuteSelectPreviousCommand(object parameter)
        {
            if (ImagesViewModel.CurrentImage != null)
            {
                int currentIndex = ImagesViewModel.Images.IndexOf(ImagesViewModel.CurrentImage);
                if (currentIndex - 1 >= 0)
                {
                    ImagesViewModel.CurrentImage = ImagesViewModel.Images[currentIndex - 1];
                }
                else if (ImagesViewModel.Images.Count > 1)
                {
                    ImagesViewModel.CurrentImage = ImagesViewModel.Images[ImagesViewModel.Images.Count - 1];
                }
            }
        }

        private ICommand _togglePreviewCommand;
        public virtual ICommand TogglePreviewCommand
        {
            get
            {
                if (_togglePreviewCommand == null)
                    _togglePreviewCommand = new Utils.RelayCommand(ExecuteTogglePreviewCommand);
                return _togglePreviewCommand;
            }
        }
        /// <summary>
        /// Swaps which single pane is shown. Starting from split mode with both panes visible, the
        /// first call leaves only the preview, because the original flag is true.
        /// </summary>
        private void ExecuteTogglePreviewCommand(object parameter)
        {
            if (IsOriginalScrollVisible)
            {
                IsOriginalScrollVisible = false;
                IsPreviewScrollVisible = true;
            }
            else
            {
                IsOriginalScrollVisible = true;
                IsPreviewScrollVisible = false;
            }
        }

        private ICommand _previewSizeChangedCommand;
        public virtual ICommand PreviewSizeChangedCommand
        {
            get
            {
                if (_previewSizeChangedCommand == null)
                    _previewSizeChangedCommand = new Utils.RelayCommand(ExecutePreviewSizeChangedCommand);
                return _previewSizeChangedCommand;
            }
        }
        private void ExecutePreviewSizeChangedCommand(object parameter)
        {
            UpdatePreviewSize();
        }

        private ICommand _originalScrollInitializedCommand;
        public virtual ICommand OriginalScrollInitializedCommand
        {
            get
            {
                if (_originalScrollInitializedCommand == null)
                    _originalScrollInitializedCommand = new Utils.RelayCommand(ExecuteOriginalScrollInitializedCommand);
                return _originalScrollInitializedCommand;
            }
        }
        private void ExecuteOriginalScrollInitializedCommand(object parameter)
        {
        }

        private ICommand _originalScrollSizeChangedCommand;
        public virtual ICommand OriginalScrollSizeChangedCommand
        {
            get
            {
                if (_originalScrollSizeChangedCommand == null)
                    _originalScrollSizeChangedCommand = new Utils.RelayCommand(ExecuteOriginalScrollSizeChangedCommand);
                return _originalScrollSizeChangedCommand;
            }
        }
        private void ExecuteOriginalScrollSizeChangedCommand(object parameter)
        {
        }

        private ICommand _previewScrollInitializedCommand;
        public virtual ICommand PreviewScrollInitializedCommand
        {
            get
            {
                if (_previewScrollInitializedCommand == null)
                    _previewScrollInitializedCommand = new Utils.RelayCommand(ExecutePreviewScrollInitializedCommand);
                return _previewScrollInitializedCommand;
            }
        }
        private void ExecutePreviewScrollInitializedCommand(object parameter)
        {
        }

        private ICommand _previewlScrollSizeChangedCommand;
        public virtual ICommand PreviewScrollSizeChangedCommand
        {
            get
            {
                if (_previewlScrollSizeChangedCommand == null)
                    _previewlScrollSizeChangedCommand = new Utils.RelayCommand(ExecutePreviewScrollSizeChangedCommand);
                return _previewlScrollSizeChangedCommand;
            }
        }
        private void ExecutePreviewScrollSizeChangedCommand(object parameter)
        {
        }

        private ICommand _openGeoCommand;
        public virtual ICommand OpenGeoCommand
        {
            get
            {
                if (_openGeoCommand == null)
                    _openGeoCommand = new Utils.RelayCommand(ExecuteOpenGeoCommand);
                return _openGeoCommand;
            }
        }
        /// <summary>
        /// The map opens unless both coordinates are zero, the "no location" marker set when
        /// details are filled. South and west are negative.
        /// </summary>
        private void ExecuteOpenGeoCommand(object parameter)
        {
            try
            {
                if (_currentGeoLatitude != 0 || _currentGeoLongitude != 0)
                {
                    // double.ToString uses the current culture, so a decimal comma is replaced to
                    // keep the query readable: 48,137 becomes 48.137. Default double formatting
                    // adds no group separators, so no other commas are affected.
                    string currentGeoLatitude = _currentGeoLatitude.ToString();
                    currentGeoLatitude = currentGeoLatitude.Replace(",", ".");

                    string currentGeoLongitude = _currentGeoLongitude.ToString();
                    currentGeoLongitude = currentGeoLongitude.Replace(",", ".");

                    string geoURL = "http://maps.google.de/maps?q=";
                    geoURL = geoURL + currentGeoLatitude + "," + currentGeoLongitude;

                    // The address is passed as the process file name, so the launch depends on the
                    // shell opening it with the registered handler. Any launch failure is
                    // swallowed and the command does nothing visible.
                    Process process = new Process();
                    process.StartInfo.FileName = geoURL;
                    try
                    {
                        process.Start();
                    }
                    catch { }
                }
            }
            catch { }
        }

        public void UpdatePreviewSize()
        {
        }

        /// <summary>
        /// Acts only from split mode, where IsToggleVisible is false. It shows the toggle and only
        /// the preview pane, has the convert view reset its layout for single mode, and stores
        /// false in the setting the constructor reads. Calling it while already in single mode does
        /// nothing.
        /// </summary>
        public void ShowSingleMode()
        {
            if (!IsToggleVisible)
            {
                // The cast and the later ConvertView call need the application's main window to be
                // a MainWindow already.
                var _mainWindow = (MainWindow)Application.Current.MainWindow;
                IsToggleVisible = true;
                IsOriginalScrollVisible = false;
                IsPreviewScrollVisible = true;

                _mainWindow.ConvertView.ResetModeSettings(false);
                Properties.Settings.Default.SettingsShowSplitView = false;
            }
        }

        /// <summary>
        /// The inverse of ShowSingleMode: it acts only from single mode, hides the toggle, shows
        /// both panes, resets the convert view for split mode and stores true in the same setting.
        /// </summary>
        public void ShowSplitMode()
        {
            if (IsToggleVisible)
            {
                var _mainWindow = (MainWindow)Application.Current.MainWindow;
                IsToggleVisible = false;
                IsOriginalScrollVisible = true;
                IsPreviewScrollVisible = true;

                _mainWindow.ConvertView.ResetModeSettings(true);
                Properties.Settings.Default.SettingsShowSplitView = true;
            }
        }
    }
}
