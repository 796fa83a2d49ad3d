/*
 * Serves as the view model behind an image batch tool: it holds the loaded image list, the current
 * image, input and output folders, and the transform profile, and exposes WPF commands that start
 * asynchronous load, thumbnail, save and transform operations. Each command builds a list of image
 * view models and hands it to one of the async operation classes. Storing that operation in
 * current_operation marks the model busy and disables the other commands until it is cleared
 * again. The operations report back through the Execute* methods, which add finished images to
 * Images and forward the outcome to the host through events. Initialize must have created the
 * image processor before any command that builds a frame job runs.
 */
using Ralbevel.ToolboxAddOn.Core;
using Ralbevel.WorkflowAddOn.WPF.Data;
using HDX4.ImageProcessor2;
using HDX4.ImageProcessor2.Interop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace IP2ViewModel
{
    /// <summary>
    /// View model for the whole image collection. It also acts as the callback target for the async
    /// operations, which receive this instance in their constructors.
    /// </summary>
    class IP2ImagesViewModel : IP2BaseViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainWindow">Owner window of the Hdx4ImageProcessor2 (for modal windows)</param>
        /// <param name="initialize">Initializes the Hdx4ImageProcessor2, StorageManager and ImageSerializer on default</param>
        public IP2ImagesViewModel(Window mainWindow, bool initialize = true)
        {
            //### Paramters check up
            if (mainWindow == null)
            {
                // A null owner is rejected at once because the save, open and folder dialogs below
                // are shown modally against this window.
                throw new Exception("Owner window of HDX4ImageProcessor2 not given.");
            }
            // Stored before any property is set, so every later step can rely on the owner window.
            this.mainWindow = mainWindow;

            #region //### Properties initialization

            // Neither backing field has an initializer, so at construction both folders read as
            // null and fall back to the user's Pictures folder. Setting them raises the change
            // events, but no handler can be attached yet.
            try
            {
                if (String.IsNullOrWhiteSpace(InputDir) || !Directory.Exists(InputDir))
                { InputDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures); }
            }
            catch (Exception e)
            {
                // Any failure while checking the folder is only traced as a warning, and the same
                // Pictures fallback is applied, so construction continues.
                Ralbevel.ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 3, e.Message);
                InputDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            try
            {
                if (String.IsNullOrWhiteSpace(SaveDir) || !Directory.Exists(SaveDir))
                { SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures); }
            }
            catch (Exception e)
            {
                Ralbevel.ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 3, e.Message);
                SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            // Default output settings: a 0.9 compression ratio and a 256 pixel thumbnail edge.
            CompressionRatio = 0.9f;
            ThumbnailSize = 256;

            // Fallback open-dialog filter in description|pattern pairs, used only when the
            // localized filter string cannot be fetched. The first pair lists every supported
            // extension together.
            OpenFileFilter = "All Picture Files|*.bmp;*.dib;*.ico;*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.gif;*.tiff;*.tif;*.jxr;*.hdp;*.wdp;*.raw;*.orf;*.3fr;*.raf;*.nrw;*.dng;*.arw;*.nef;*.x3f;*.srw;*.pef;*.rw2;*.mrw;*.mdc;*.mef;*.cr2;*.dcr;*.erf;*.crw;*.mos;*.sr2|Bitmaps|*.bmp;*.dib|GIF|*.gif|ICO|*.ico|JPEG|*.jpg;*.jpeg;*.jpe;*.jfif|JPEG XR|*.jxr;*.hdp;*.wdp|PNG|*.png|RAW|*.raw;*.orf;*.3fr;*.raf;*.nrw;*.dng;*.arw;*.nef;*.x3f;*.srw;*.pef;*.rw2;*.mrw;*.mdc;*.mef;*.cr2;*.dcr;*.erf;*.crw;*.mos;*.sr2|TIFF|*.tiff;*.tif|All files|*.*";
            OpenFileFilterIndex = 0;
            // Regex alternation group of the same extensions, used by the folder loader to build a
            // full-path pattern. It is matched once as written and once upper-cased, so "a.jpg"
            // and "a.JPG" are picked up but a mixed-case name such as "a.Jpg" is not.
            OpenFileFilterDirectory = @"(bmp|dib|ico|jpg|jpeg|jpe|jfif|png|gif|tiff|tif|jxr|hdp|wdp|raw|orf|3fr|raf|nrw|dng|arw|nef|x3f|srw|pef|rw2|mrw|mdc|mef|cr2|dcr|erf|crw|mos|sr2)";
            // Fallback save-dialog filter with six format pairs. Index 1 selects the first pair of
            // whatever filter string the save dialog receives, because dialog filter indexes count
            // from one.
            SaveFileFilter = "Bitmap|*.bmp|JPEG|*.jpg|PNG|*.png|GIF|*.gif|TIFF|*.tiff|JPEG XR|*.jxr";
            SaveFileFilterIndex = 1;

            // The setter wraps any value in the XML declaration and a FrameTransformList root, so
            // assigning "" stores a valid profile with an empty transform list rather than an
            // empty string.
            CurrentXmlProfile = "";
            // JPEG is the default output format, which makes TargetFileFormatString return "jpg".
            TargetFileFormat = ImageFileFormat.Jpeg;
            LoadThumbnails = true;
            #endregion //### Properties initialization


            // Initialize IP2
            if (initialize)
            { Initialize(); }
        }

        #region //### GUI (Binding) Properties

        /// <summary>
        /// Owner window for the modal dialogs, set only by the constructor.
        /// </summary>
        public Window mainWindow;
        /// <summary>
        /// Stays null until Initialize succeeds. Every command and method that calls
        /// CreateFrameJobFromXml dereferences it.
        /// </summary>
        public HDX4ImageProcessor hdx4ImageProcessor;
        public IStorageManager storageManager;
        public IImageSerializer imageSerializer;

        private IP2JobViewModel _jobViewModel;
        /// <summary>
        /// Setting this raises PropertyChanged. ExecuteCurrentImageChanged reads it without a null
        /// check, so it must be assigned before that method runs.
        /// </summary>
        public IP2JobViewModel JobViewModel
        {
            get { return _jobViewModel; }
            set
            {
                _jobViewModel = value;
                OnPropertyChanged("JobViewModel");
            }
        }

        /// <summary>
        /// Images collected from load, extraction and batch callbacks. Entries are added only after
        /// checking both reference equality and file path, so each local path appears once.
        /// </summary>
        private ObservableCollection<IP2ImageViewModel> _images = new ObservableCollection<IP2ImageViewModel>();
        public ObservableCollection<IP2ImageViewModel> Images
        {
            get { return _images; }
            set
            {
                _images = value;
                OnPropertyChanged("Images");
            }
        }

        private double _progress;
        /// <summary>
        /// Progress value shown in the UI. Transformation progress writes it, and every change of
        /// IsSingleProcessing resets it to zero.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private bool _isProcessing;
        public bool IsProcessing
        {
            get { return _isProcessing; }
            // Changing the busy flag asks WPF to re-run every CanExecute, so the abort command,
            // which reads this flag, updates its enabled state right away.
            set
            {
                _isProcessing = value;
                OnPropertyChanged("IsProcessing");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool _isMultiProcessing;
        public bool IsMultiProcessing
        {
            get { return _isMultiProcessing; }
            set
            {
                // Also copied into IsProcessing. IsProcessing therefore always holds whichever of
                // the multi or single flags was written last, not the two combined: setting single
                // to true and then multi to false leaves IsProcessing false.
                _isMultiProcessing = value;
                OnPropertyChanged("IsMultiProcessing");
                CommandManager.InvalidateRequerySuggested();
                // legacy synchronisation
                IsProcessing = value;
            }
        }

        private bool _isSingleProcessing;
        public bool IsSingleProcessing
        {
            get { return _isSingleProcessing; }
            set
            {
                // Progress is reset on both start and stop, so a new single operation never shows
                // the previous operation's final value.
                _isSingleProcessing = value;
                Progress = 0;
                OnPropertyChanged("IsSingleProcessing");
                CommandManager.InvalidateRequerySuggested();
                // legacy synchronisation
                IsProcessing = value;
            }
        }

        private string _saveDir;
        public string SaveDir
        {
            get { return _saveDir; }
            set
            {
                _saveDir = value;
                // The change event is raised before PropertyChanged and carries the new value,
                // because ExecuteSaveDirChanged reads SaveDir after the field is already assigned.
                ExecuteSaveDirChanged(_saveDir);
                OnPropertyChanged("SaveDir");
            }
        }

        private string _inputDir;
        public string InputDir
        {
            get { return _inputDir; }
            set
            {
                _inputDir = value;
                // Same order as SaveDir: the field is written first, so OnInputDirChanged receives
                // the new folder.
                ExecuteInputDirChanged(_inputDir);
                OnPropertyChanged("InputDir");
            }
        }

        private float _compressionRatio;
        public float CompressionRatio
        {
            get { return _compressionRatio; }
            set
            {
                _compressionRatio = value;
                OnPropertyChanged("CompressionRatio");
            }
        }

        private int _saveFileFilterIndex;
        public int SaveFileFilterIndex
        {
            get { return _saveFileFilterIndex; }
            set
            {
                _saveFileFilterIndex = value;
                OnPropertyChanged("SaveFileFilterIndex");
            }
        }

        private string _saveFileFilter;
        public string SaveFileFilter
        {
            get { return _saveFileFilter; }
            set
            {
                _saveFileFilter = value;
                OnPropertyChanged("SaveFileFilter");
            }
        }

        private int _openFileFilterIndex;
        public int OpenFileFilterIndex
        {
            get { return _openFileFilterIndex; }
            set
            {
                _openFileFilterIndex = value;
                OnPropertyChanged("OpenFileFilterIndex");
            }
        }

        private string _openFileFilter;
        public string OpenFileFilter
        {
            get { return _openFileFilter; }
            set
            {
                _openFileFilter = value;
                OnPropertyChanged("OpenFileFilter");
            }
        }

        private string _openFileFilterDirectory;
        public string OpenFileFilterDirectory
        {
            get { return _openFileFilterDirectory; }
            set
            {
                _openFileFilterDirectory = value;
                OnPropertyChanged("OpenFileFilterDirectory");
            }
        }

        /// <summary>
        /// Unsigned thumbnail edge length in pixels, 256 by default.
        /// </summary>
        private uint _thumbnailSize;
        public uint ThumbnailSize
        {
            get { return _thumbnailSize; }
            set
            {
                _thumbnailSize = value;
                OnPropertyChanged("ThumbnailSize");
            }
        }

        private string _currentXmlProfile;
        public string CurrentXmlProfile
        {
            get { return _currentXmlProfile; }
            set
            {
                // Callers pass only the inner transform elements. The getter returns the wrapped
                // document, so writing the getter's value back would nest a second root element
                // inside the first.
                string returnValue = "<?xml version=\"1.0\" encoding=\"utf-8\"?><FrameTransformList version=\"1\">";
                returnValue += value;
                returnValue += "</FrameTransformList>";

                _currentXmlProfile = returnValue;
                OnPropertyChanged("CurrentXmlProfile");
            }
        }

        private ImageFileFormat _targetFileFormat;
        public ImageFileFormat TargetFileFormat
        {
            get { return _targetFileFormat; }
            set
            {
                _targetFileFormat = value;
                OnPropertyChanged("TargetFileFormat");
                // TargetFileFormatString is computed from this value, so its change is announced
                // too, which refreshes bindings to the extension string.
                OnPropertyChanged("TargetFileFormatString");
            }
        }

        /// <summary>
        /// Starts as true. Nothing in this class reads it, so its effect depends on whatever binds
        /// to it.
        /// </summary>
        private bool _preventEnteringFromSleep = true;
        public bool PreventEnteringFromSleep
        {
            get { return _preventEnteringFromSleep; }
            set
            {
                _preventEnteringFromSleep = value;
                OnPropertyChanged("PreventEnteringFromSleep");
            }
        }

        public String TargetFileFormatString
        {
            get
            {
                // Maps the output format to a file extension without a leading dot, for example
                // Tiff to "tiff" and Jpeg_xr to "jxr".
                switch (TargetFileFormat)
                {
                    case ImageFileFormat.Png:
                        return "png";
                    case ImageFileFormat.Jpeg:
                        return "jpg";
                    case ImageFileFormat.Bmp:
                        return "bmp";
                    case ImageFileFormat.Gif:
                        return "gif";
                    case ImageFileFormat.Tiff:
                        return "tiff";
                    case ImageFileFormat.Jpeg_xr:
                        return "jxr";
                    // Any format not listed above yields null, so callers must handle a missing
                    // extension.
                    default:
                        return null;
                }
            }
        }

        internal CancelableOperation _current_operation;
        internal CancelableOperation current_operation
        {
            get { return _current_operation; }
            set
            {
                // A stored operation is the lock for the command system. While it is non-null,
                // IsSingleProcessing is true and each command whose CanExecute requires
                // current_operation == null stays disabled until it is set back to null.
                _current_operation = value;
                if (_current_operation != null)
                    IsSingleProcessing = true;
                else
                    IsSingleProcessing = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Set by the abort command so the running operations can tell a user cancel apart from
        /// other endings.
        /// </summary>
        public bool user_aborted_operation = false;

        private IP2ImageViewModel _currentImage;
        public IP2ImageViewModel CurrentImage
        {
            get { return _currentImage; }
            set
            {
                // When the selection moves to a different instance, the previous image's full and
                // preview bitmaps, frames and preview metadata are cleared so only the current
                // image keeps decoded data. Reassigning the same instance keeps everything.
                if (_currentImage != null )
                {
                    if (!ReferenceEquals(_currentImage, value))
                    {
                        _currentImage.Bitmap = null;
                        _currentImage.Frame = null;
                        _currentImage.PreviewBitmap = null;
                        _currentImage.PreviewFrame = null;
                        _currentImage.PreviewMetaData = null;
                    }
                }

                // The field is replaced only after the old image has been released, so a bound
                // view never shows a half-cleared current image.
                _currentImage = value;
                OnPropertyChanged("CurrentImage");
                CommandManager.InvalidateRequerySuggested();

                if (_currentImage != null)
                {
                    // The event is invoked directly, not through ExecuteCurrentImageChanged, so a
                    // handler must be attached and the image's File must be set before any
                    // non-null image is assigned.
                    CurrentImageChanged(this, _currentImage, _currentImage.File.LocalPath);
                }
            }
        }

        private bool _loadThumbnails = true;
        public bool LoadThumbnails
        {
            get { return _loadThumbnails; }
            set
            {
                _loadThumbnails = value;
                OnPropertyChanged("LoadThumbnails");
            }
        }

        #region Commands

        #region File
        private ICommand _saveFileCommand;
        public virtual ICommand SaveFileCommand
        {
            get
            {
                // Created lazily and cached, so every binding shares one command instance and its
                // CanExecute.
                if (_saveFileCommand == null)
                { _saveFileCommand = new IP2RelayCommand(p => ExecuteSaveFileCommand(p), p => CanExecuteSaveFileCommand(p)); }
                return _saveFileCommand;
            }
        }
        void ExecuteSaveFileCommand(object parameter)
        {
            // A missing output folder is created only after the user confirms. With no
            // OnShowMessageBox handler the result stays None, which cancels the save without
            // creating anything.
            if (!Directory.Exists(SaveDir))
            {
                String path_message = String.Format(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_Q1_CREATE_OUTPUT_DIR"), SaveDir);
                MessageBoxResult msg = MessageBoxResult.None;

                if (OnShowMessageBox != null)
                    msg = ExecuteShowMessageBox(path_message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);

                if (msg == MessageBoxResult.OK)
                    Directory.CreateDirectory(SaveDir);
                else
                    return;
            }
            // The saved image gets the current transform profile. A malformed profile throws here,
            // before any operation is stored.
            IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);

            IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();
            // The single current image is wrapped in a one-item list, so the batch processor used
            // for multi-image saves also serves this single save.
            iml.Add(CurrentImage);

            // Assigning the operation sets IsSingleProcessing, which disables this and the other
            // guarded commands until the operation is cleared.
            current_operation = new IP2AsyncBatchProcessor(this, IP2BatchType.SAVING, iml, suggestedJob, new Uri(SaveDir), TargetFileFormat);
        }

        /// <summary>
        /// Enabled only when no operation is stored and an image is selected. This stops a second
        /// save from starting over the running one.
        /// </summary>
        bool CanExecuteSaveFileCommand(object parameter)
        {
            if (current_operation == null && CurrentImage != null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region SaveAsFile
        private ICommand _saveAsFileCommand;
        public virtual ICommand SaveAsFileCommand
        {
            get
            {
                if (_saveAsFileCommand == null)
                { _saveAsFileCommand = new IP2RelayCommand(p => ExecuteSaveAsFileCommand(p), p => CanExecuteSaveAsFileCommand(p)); }
                return _saveAsFileCommand;
            }
        }

        void ExecuteSaveAsFileCommand(object parameter)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // The parameter serves only as a flag. Null opens the dialog in SaveDir, resetting
            // that folder to Pictures if it no longer exists and raising OnSaveDirChanged. Any
            // other value opens the dialog in the current image's own folder.
            if (parameter == null)
            {
                try
                {
                    if (!Directory.Exists(SaveDir))
                    { SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures); }
                }
                catch
                {
                    SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }

                if (Directory.Exists(SaveDir))
                { dlg.InitialDirectory = SaveDir; }
            }
            else
            {
                var dir = Path.GetDirectoryName(CurrentImage.File.LocalPath);
                if (Directory.Exists(dir))
                { dlg.InitialDirectory = dir; }
            }

            // The default extension comes from the source file, with its dot, for example ".png"
            // for "C:\x\a.png". The name typed by the user keeps the source format unless they
            // pick another.
            dlg.DefaultExt = Path.GetExtension(CurrentImage.File.LocalPath);

            dlg.FilterIndex = SaveFileFilterIndex;
            // The localized filter takes priority. If fetching it throws, the warning is traced
            // and the built-in SaveFileDialog filter string is used.
            try
            {
                dlg.Filter = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_SAVE_PICTURE_FILTER");
            }
            catch (Exception e)
            {
                Ralbevel.ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, e.Message);
                dlg.Filter = SaveFileFilter;
            }

            // Pre-fills the name without its extension, so "a.png" is offered as "a" and the
            // chosen filter decides the extension.
            dlg.FileName = CurrentImage.FileNameWithoutExtension;

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog(mainWindow);

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string fileName = dlg.FileName;

                // Only a confirmed dialog (result true) starts the save. Cancel or closing the
                // dialog returns null or false and leaves everything unchanged.
                current_operation = new IP2AsyncImageSaver(this, CurrentImage, fileName);
            }
        }

        bool CanExecuteSaveAsFileCommand(object parameter)
        {
            if (current_operation == null && CurrentImage != null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region SaveFiles
        private ICommand _saveFilesCommand;
        public ICommand SaveFilesCommand
        {
            get
            {
                if (_saveFilesCommand == null)
                { _saveFilesCommand = new IP2RelayCommand(p => ExecuteSaveFilesCommand(p), p => CanExecuteSaveFilesCommand(p)); }
                return _saveFilesCommand;
            }
        }

        private void ExecuteSaveFilesCommand(object parameter)
        {
            // Same confirm-and-create step as the single save. Declining leaves no folder and
            // starts no batch.
            if (!Directory.Exists(SaveDir))
            {
                String path_message = String.Format(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_Q1_CREATE_OUTPUT_DIR"), SaveDir);
                MessageBoxResult msg = MessageBoxResult.None;

                if (OnShowMessageBox != null)
                    msg = ExecuteShowMessageBox(path_message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);

                if (msg == MessageBoxResult.OK)
                    Directory.CreateDirectory(SaveDir);
                else
                    return;
            }

            IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);

            IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();
            // Only checked images enter the batch, in their order in Images. The suggested job
            // built above is applied to each of them.
            foreach (var img in Images)
            {
                if (img.IsChecked)
                { iml.Add(img); }
            }
            current_operation = new IP2AsyncBatchProcessor(this, IP2BatchType.SAVING, iml, suggestedJob, new Uri(SaveDir), TargetFileFormat);
        }

        bool CanExecuteSaveFilesCommand(object parameter)
        {
            if (current_operation == null && Images.Count > 0)
            {
                // Enabled only when nothing is running and at least one image is checked. For
                // example, five images with two checked gives a count of 2, so the command is
                // enabled.
                int count = Images.Where(img => img.IsChecked == true).Count();
                if (count > 0)
                    return true;
            }
            return false;
        }
        #endregion

        #region SaveAllFiles
        private ICommand _saveAllFilesCommand;
        public ICommand SaveAllFilesCommand
        {
            get
            {
                if (_saveAllFilesCommand == null)
                { _saveAllFilesCommand = new IP2RelayCommand(p => ExecuteSaveAllFilesCommand(p), p => CanExecuteSaveAllFilesCommand(p)); }
                return _saveAllFilesCommand;
            }
        }

        private void ExecuteSaveAllFilesCommand(object parameter)
        {
            if (!Directory.Exists(SaveDir))
            {
                String path_message = String.Format(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_Q1_CREATE_OUTPUT_DIR"), SaveDir);
                MessageBoxResult msg = MessageBoxResult.None;

                if (OnShowMessageBox != null)
                    msg = ExecuteShowMessageBox(path_message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);

                if (msg == MessageBoxResult.OK)
                    Directory.CreateDirectory(SaveDir);
                else
                    return;
            }

            IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);

            IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();
            foreach (var img in Images)
            {
                // Before the batch starts, every image is stamped with the current
                // keep-subdirectories setting, so the batch sees the setting as it stands when the
                // user clicks.
                img.KeepOutputSubdirectorys = PhotoMizer3.Properties.Settings.Default.SettingsKeepOutputSubdirectorys;
                iml.Add(img);
            }
            current_operation = new IP2AsyncBatchProcessor(this, IP2BatchType.SAVING, iml, suggestedJob, new Uri(SaveDir), TargetFileFormat);
        }

        /// <summary>
        /// Needs only a non-empty list. Check marks are ignored because every image is saved.
        /// </summary>
        bool CanExecuteSaveAllFilesCommand(object parameter)
        {
            if (current_operation == null && Images.Count > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
        #endregion Commands

        #region OpenFile

        #region LoadDirectory
        private ICommand _loadDirectoryCommand;
        public virtual ICommand LoadDirectoryCommand
        {
            get
            {
                if (_loadDirectoryCommand == null)
                { _loadDirectoryCommand = new IP2RelayCommand(p => ExecuteLoadDirectoryCommand(p), p => CanExecuteLoadDirectoryCommand(p)); }
                return _loadDirectoryCommand;
            }
        }

        void ExecuteLoadDirectoryCommand(object parameter)
        {
            // A missing input folder is replaced by Pictures first, so the folder browser always
            // opens on an existing path.
            if (!Directory.Exists(InputDir))
            {
                InputDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            // The browser hides the new-folder button and the edit box and starts at the current
            // input folder.
            Ralbevel.Util.EMFolderBrowserDialog dlg = new Ralbevel.Util.EMFolderBrowserDialog()
            {
                Title = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_CO_SELECT_IMAGE_FOLDER"),
                Description = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_TO_SELECT_IMAGE_FOLDER"),
                ShowNewFolderButton = false,
                ShowEditBox = false,
                SelectedPath = InputDir,
                ShowFullPathInEditBox = true
            };

            // Rooting at My Computer lets the user navigate to any drive.
            dlg.RootFolder = Environment.SpecialFolder.MyComputer;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Passing the selected path through a Uri and back through LocalPath normalizes it
                // before it becomes InputDir and the prefix used below.
                Uri folder_uri = new Uri(dlg.SelectedPath);

                InputDir = folder_uri.LocalPath;

                IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();

                var files_with_relative_path = new List<Tuple<string, string>>();
                // Scans every subfolder and keeps files whose full path ends in a dot plus one of
                // the listed extensions, written in all lower or all upper case. Files with other
                // endings are skipped silently.
                foreach (var filepath in Directory.GetFiles(InputDir, "*", SearchOption.AllDirectories).AsEnumerable().Where(filepath => System.Text.RegularExpressions.Regex.IsMatch(filepath, @"^.+\." + OpenFileFilterDirectory + @"$|^.+\." + OpenFileFilterDirectory.ToUpper() + "$")))
                {
                    IP2ImageViewModel imvm = new IP2ImageViewModel();
                    Uri file_uri = new Uri(filepath);
                    // Directory.GetFiles returns paths that start with InputDir, so removing that
                    // prefix gives the subfolder. For example, "C:\Pics\Trip\Day1\a.jpg" under
                    // "C:\Pics" gives "\Trip\Day1", trimmed to "Trip\Day1". A file directly in
                    // InputDir gives "".
                    string relativ_path = Path.GetDirectoryName(filepath).Remove(0, InputDir.Length).TrimStart(new Char[] { '\\' });

                    imvm.File = file_uri;
                    imvm.FileName = Path.GetFileName(filepath);
                    imvm.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(filepath);
                    imvm.FileFormat = GetFileFormat(file_uri);
                    imvm.RelativeFolderPath = relativ_path;

                    iml.Add(imvm);
                }
                IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);

                // Thumbnail extraction is stored as the current operation, so commands stay
                // disabled while the folder is read. An empty folder still starts an extractor,
                // with an empty list.
                current_operation = new IP2AsyncThumbnailExtractor(this, iml, true);
            }
        }

        bool CanExecuteLoadDirectoryCommand(object parameter)
        {
            if (current_operation == null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region LoadFiles
        private ICommand _loadFilesCommand;
        public virtual ICommand LoadFilesCommand
        {
            get
            {
                if (_loadFilesCommand == null)
                { _loadFilesCommand = new IP2RelayCommand(p => ExecuteLoadFilesCommand(p), p => CanExecuteLoadFilesCommand(p)); }
                return _loadFilesCommand;
            }
        }
        void ExecuteLoadFilesCommand(object parameter)
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Falls back to Pictures when the remembered input folder has vanished. The second
            // check only sets the dialog's start folder when that path exists.
            if (!Directory.Exists(InputDir))
            {
                InputDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }
            if (Directory.Exists(InputDir))
            { dlg.InitialDirectory = InputDir; }

            dlg.FilterIndex = OpenFileFilterIndex;
            try
            {
                dlg.Filter = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_OPEN_PICTURE_FILTER");
            }
            catch (Exception e)
            {
                Ralbevel.ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, e.Message);
                dlg.Filter = OpenFileFilter;
            }
            dlg.CheckFileExists = true;
            // Allows several files at once. The dialog refuses names that do not exist.
            dlg.Multiselect = true;

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog(mainWindow);

            // Process open file dialog box results
            if (result == true && dlg.FileNames != null && dlg.FileNames.Length > 0)
            {
                IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();

                foreach (string filename in dlg.FileNames)
                {
                    IP2ImageViewModel imvm = new IP2ImageViewModel();
                    var uri = new Uri(filename);
                    imvm.File = uri;
                    imvm.FileName = Path.GetFileName(filename);
                    imvm.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
                    imvm.FileFormat = GetFileFormat(uri);

                    iml.Add(imvm);
                }
                if (iml.Count > 0)
                {
                    // The folder of the first selected file becomes the new input folder, so the
                    // next dialog opens there. Selected files get no relative subfolder path.
                    InputDir = Path.GetDirectoryName(iml.First().File.LocalPath);
                }

                IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);

                // Same stored extractor as the folder load, so thumbnails for all selected files
                // load under one operation.
                current_operation = new IP2AsyncThumbnailExtractor(this, iml, true);
            }
        }

        bool CanExecuteLoadFilesCommand(object parameter)
        {
            if (current_operation == null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region LoadFile
        private ICommand _loadFileCommand;
        public ICommand LoadFileCommand
        {
            get
            {
                if (_loadFileCommand == null)
                { _loadFileCommand = new IP2RelayCommand(p => ExecuteLoadFileCommand(p), p => CanExecuteLoadFileCommand(p)); }
                return _loadFileCommand;
            }
        }

        void ExecuteLoadFileCommand(object parameter)
        {
            // With no parameter, a single file is chosen through a dialog. Otherwise the
            // parameter's string form is used directly as the file path, for example when a path
            // is passed in from outside.
            if (parameter == null)
            {
                // Configure open file dialog box
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                try
                {
                    if (!Directory.Exists(InputDir))
                    { InputDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures); }
                }
                catch
                {
                    InputDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }

                if (Directory.Exists(InputDir))
                { dlg.InitialDirectory = InputDir; }

                dlg.FilterIndex = OpenFileFilterIndex;
                try
                {
                    dlg.Filter = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_OPEN_PICTURE_FILTER");
                }
                catch (Exception e)
                {
                    Ralbevel.ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, e.Message);
                    dlg.Filter = OpenFileFilter;
                }
                dlg.CheckFileExists = true;
                dlg.Multiselect = false;

                // Show open file dialog box
                Nullable<bool> result = dlg.ShowDialog(mainWindow);

                // Process open file dialog box results
                if (result == true && dlg.FileName != null && dlg.FileName.Length > 0)
                {
                    // The filter picked by the user is remembered for the next open dialog, but
                    // only when it differs, to avoid needless change notifications.
                    if (dlg.FilterIndex != OpenFileFilterIndex)
                    {
                        OpenFileFilterIndex = dlg.FilterIndex;
                    }

                    IP2ImageViewModel imvm = new IP2ImageViewModel();

                    Uri uri = new Uri(dlg.FileName);
                    imvm.File = uri;
                    imvm.FileName = Path.GetFileName(dlg.FileName);
                    imvm.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(dlg.FileName);
                    imvm.FileFormat = GetFileFormat(uri);

                    current_operation = new IP2AsyncImageLoader(this, imvm);
                }
            }
            else
            {
                IP2ImageViewModel imvm = new IP2ImageViewModel();
                // The parameter must be an absolute path, because the Uri constructor throws for
                // relative strings.
                Uri uri = new Uri(parameter.ToString());
                imvm.File = uri;
                imvm.FileName = Path.GetFileName(parameter.ToString());
                imvm.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(parameter.ToString());
                imvm.FileFormat = GetFileFormat(uri);

                current_operation = new IP2AsyncImageLoader(this, imvm);
            }
        }
        bool CanExecuteLoadFileCommand(object parameter)
        {
            if (current_operation == null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #endregion


        #region AbortOperation
        private ICommand _abortCommand;
        public ICommand AbortCommand
        {
            get
            {
                if (_abortCommand == null)
                { _abortCommand = new IP2RelayCommand(p => ExecuteAbortCommand(p), p => CanExecuteAbortCommand(p)); }
                return _abortCommand;
            }
        }
        void ExecuteAbortCommand(object parameter)
        {
            // Cancellation is only signalled. The operation itself decides when to stop, and
            // current_operation stays set until that happens.
            if(current_operation != null)
            { current_operation.SignalCancelation(); }
            // Recorded even when no operation is stored, which covers processing flagged only
            // through IsProcessing.
            if(!user_aborted_operation)
            { user_aborted_operation = true; }
        }

        bool CanExecuteAbortCommand(object parameter)
        {
            // Enabled when an operation is stored or when IsProcessing is set, so the user can
            // also abort processing that was flagged through IsMultiProcessing.
            if (current_operation == null && !IsProcessing)
                return false;
            else
                return true;
        }
        #endregion


        #endregion //### GUI (Binding) Properties

        #region //### Initialization

        /// <summary>
        /// Initializes the Hdx4ImageProcessor2, StorageManager and ImageSerializer for usage
        /// </summary>
        public void Initialize()
        {
            // Creates the processor first, then the storage manager and serializer from it. If a
            // later step fails, the fields set before it stay assigned.
            try
            {
                hdx4ImageProcessor = new HDX4ImageProcessor();
                storageManager = hdx4ImageProcessor.CreateStorageManager();
                imageSerializer = hdx4ImageProcessor.CreateImageSerializer();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure is turned into a missing-component exception naming the library
                // DLL, which tells the host it needs registering. This exception propagates to the
                // caller.
                throw new Ralbevel.Exceptions.MissingComponentException(@"HDX4ImageProcessor2.dll", Ralbevel.Exceptions.ActionType.REGISTER);
            }
            catch (Exception ex)
            {
                // Any other failure is not thrown. It is reported as an unclassified
                // initialization error, which passes the filter in ExecuteOnError. When this runs
                // from the constructor no OnError handler can be attached yet, so nothing receives
                // the report.
                IP2ErrorInformation errorInformation = new IP2ErrorInformation();
                errorInformation.error = IP2Error.INITIALIZE_HDX4IMAGEPROCESSOR2;
                errorInformation.imageProcessorResultCode = HDX4.ImageProcessor2.Interop.ResultCode.ErrorUnclassified;
                errorInformation.ex = ex;
                // Errors are processed via event
                ExecuteOnError(errorInformation, null);
            }
        }
        #endregion //### Initialization

        #region //### Image Manipulation

        /// <summary>
        /// Loads the thumbnails of the given <see cref="IP2ImageViewModel"/>s. The Operations are executed non-blocking (asynchronous).
        /// </summary>
        /// <param name="images">List of <see cref="IP2ImageViewModel"/> for which the thumbnails should be loaded from the file system/paths.</param>
        public void LoadThumbnailsInBackground(IList<IP2ImageViewModel> images)
        {
            // A null or empty list does nothing, and no extractor is created.
            if (images != null && images.Count > 0)
            {
                // The extractor is not stored in current_operation, so it runs alongside other
                // work: it does not disable commands and cannot be reached by the abort command.
                new IP2AsyncThumbnailExtractor(this, images, false);
            }
        }

        /// <summary>
        /// Opens the given files asynchronously, but does not transform them. It just loads the original files.
        /// </summary>
        /// <param name="files">The files to be opened given as list of pairs whereas the first item is the path to the file and the second the relative path part of the path.</param>
        public void LoadFiles(IList<Tuple<string, string>> files)
        {
            // Only a null list is ignored. An empty list still starts an extraction over zero
            // items and takes the operation slot.
            if (files == null)
                return;

            IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();
            foreach (var f in files)
            {
                IP2ImageViewModel imvm = new IP2ImageViewModel();
                Uri uri = new Uri(f.Item1);
                imvm.File = uri;
                imvm.FileName = Path.GetFileName(f.Item1);
                imvm.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(f.Item1);
                imvm.FileFormat = GetFileFormat(uri);
                // Item2 is kept as the relative subfolder only when it is non-blank and the
                // keep-subdirectories setting is on. Otherwise the image keeps no relative path.
                if(String.IsNullOrWhiteSpace(f.Item2) == false && PhotoMizer3.Properties.Settings.Default.SettingsKeepOutputSubdirectorys == true)
                { imvm.RelativeFolderPath = f.Item2; }

                iml.Add(imvm);
            }
            // Stored as the current operation, unlike the background thumbnail load, so it locks
            // the commands while it runs.
            current_operation = new IP2AsyncThumbnailExtractor(this, iml, true);
        }

        public void LoadImage(String file)
        {
            // Loads through the batch processor with the LOADING type. When the batch succeeds,
            // ExecuteOnBatchSucceeded adds the image to Images.
            IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();

            IP2ImageViewModel imvm = new IP2ImageViewModel();
            Uri uri = new Uri(file);
            imvm.File = uri;
            imvm.FileName = Path.GetFileName(file);
            imvm.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(file);
            imvm.FileFormat = GetFileFormat(uri);
            iml.Add(imvm);

            IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);

            // SaveDir and TargetFileFormat are passed only because the batch processor's
            // constructor takes them. A SaveDir that is not an absolute path makes the Uri
            // constructor throw before anything starts.
            current_operation = new IP2AsyncBatchProcessor(this, IP2BatchType.LOADING, iml, suggestedJob, new Uri(SaveDir), TargetFileFormat);

        }

        public ImageFileFormat GetFileFormat(Uri resource)
        {
            // The format is derived from the local path through the library's helper, so the file
            // content is not read.
            return HDX4.ImageProcessor2.WPFInterop.GetFormatFromPath(resource.LocalPath);
        }


        /// <summary>
        /// Loads the bitmap and image frame of the given image
        /// </summary>
        public void LoadBitmap(IP2ImageViewModel viewModel)
        {
            // Overwrites any stored operation, so callers must check current_operation themselves
            // if they need exclusive loading.
            current_operation = new IP2AsyncImageLoader(this, viewModel);
        }

        /// <summary>
        /// Saves the current image to the given path
        /// </summary>
        public void SaveCurrentImage(string path)
        {
            try
            {
                // The job is built only to check that the current profile parses. Its result is
                // discarded, and a failure is reported as a SAVING_IMAGE error for the current
                // image.
                IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);
            }
            catch (Exception ex)
            {
                IP2ErrorInformation errorInformation = new IP2ErrorInformation();
                errorInformation.error = IP2Error.SAVING_IMAGE;
                errorInformation.imageProcessorResultCode = HDX4.ImageProcessor2.Interop.ResultCode.ErrorUnclassified;
                errorInformation.ex = ex;
                errorInformation.imageViewModel = CurrentImage;
                // Errors are processed via event
                ExecuteOnError(errorInformation, null);

                return;
            }
            // The saver is not stored in current_operation, so this save neither locks the
            // commands nor responds to the abort command.
            new IP2AsyncImageSaver(this, CurrentImage, path);
        }

        public void SaveImages(IList<IP2ImageViewModel> images, string path)
        {
            // A null path means the configured output folder. Any other path is confirmed and
            // created the same way.
            if (path == null)
            { path = SaveDir; }

            if (!Directory.Exists(path))
            {
                String path_message = String.Format(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_Q1_CREATE_OUTPUT_DIR"), path);
                MessageBoxResult msg = MessageBoxResult.None;

                if (OnShowMessageBox != null)
                    msg = ExecuteShowMessageBox(path_message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);

                if (msg == MessageBoxResult.OK)
                    Directory.CreateDirectory(path);
                else
                    return;
            }
           
            IFrameJob suggestedJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);

            IList<IP2ImageViewModel> iml = new List<IP2ImageViewModel>();
            // The images are copied into a new list, so the batch keeps its own list even if the
            // caller's list changes later.
            foreach (var img in images)
            {
                iml.Add(img);
            }
            current_operation = new IP2AsyncBatchProcessor(this, IP2BatchType.SAVING, iml, suggestedJob, new Uri(path), TargetFileFormat);
        }

        /// <summary>
        /// Starts transforming the given image by the given job.
        /// </summary>
        public void StartTransformation(IP2ImageViewModel viewModel, string xmlJob)
        {
            // The guard checks that the current image has a frame, not the passed viewModel. A
            // transform therefore starts only while some image is loaded as current, and passing
            // any other view model without a frame hands a null original to the executor.
            if (CurrentImage != null && CurrentImage.Frame != null)
            {
                string returnValue = "<?xml version=\"1.0\" encoding=\"utf-8\"?><FrameTransformList version=\"1\">";
                returnValue += xmlJob;
                returnValue += "</FrameTransformList>";

                IFrameJob jobTransform = null;
                IImageFrame original = null;
                try
                {
                    // Both the parse of the wrapped job and the read of the frame sit in the try
                    // block, so any exception from either is reported as an EXECUTING error for
                    // this view model and nothing is started.
                    jobTransform = hdx4ImageProcessor.CreateFrameJobFromXml(returnValue, null);
                    original = viewModel.Frame;
                }
                catch (Exception ex)
                {
                    IP2ErrorInformation errorInformation = new IP2ErrorInformation();
                    errorInformation.error = IP2Error.EXECUTING;
                    errorInformation.imageProcessorResultCode = HDX4.ImageProcessor2.Interop.ResultCode.ErrorUnclassified;
                    errorInformation.ex = ex;
                    errorInformation.imageViewModel = viewModel;
                    // Errors are processed via event
                    ExecuteOnError(errorInformation, null);

                    return;
                }

                // The false flag is the only difference from StartTransformationOriginal, which
                // passes true with the same job and frame.
                current_operation = new IP2AsyncJobExecutor(this, viewModel, original, jobTransform, false);
            }
        }
        public void StartTransformationOriginal(IP2ImageViewModel viewModel, string xmlJob)
        {
            if (CurrentImage != null && CurrentImage.Frame != null)
            {
                string returnValue = "<?xml version=\"1.0\" encoding=\"utf-8\"?><FrameTransformList version=\"1\">";
                returnValue += xmlJob;
                returnValue += "</FrameTransformList>";

                IFrameJob jobTransform = null;
                IImageFrame original = null;
                try
                {
                    jobTransform = hdx4ImageProcessor.CreateFrameJobFromXml(returnValue, null);
                    original = viewModel.Frame;
                }
                catch (Exception ex)
                {
                    IP2ErrorInformation errorInformation = new IP2ErrorInformation();
                    errorInformation.error = IP2Error.EXECUTING;
                    errorInformation.imageProcessorResultCode = HDX4.ImageProcessor2.Interop.ResultCode.ErrorUnclassified;
                    errorInformation.ex = ex;
                    errorInformation.imageViewModel = viewModel;
                    // Errors are processed via event
                    ExecuteOnError(errorInformation, null);

                    return;
                }

                // Same steps as StartTransformation, with the executor's last argument set to
                // true.
                current_operation = new IP2AsyncJobExecutor(this, viewModel, original, jobTransform, true);
            }

        }


        #endregion //### Load, ... (Image Manipulations)

        #region //### Event Handling / Calling

        /// <summary>
        /// Request for opening a Messagebox
        /// </summary>
        public event MessageBoxEventHandler OnShowMessageBox;
        public delegate MessageBoxResult MessageBoxEventHandler(object sender, string messageBoxText, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options);
        public MessageBoxResult ExecuteShowMessageBox(string messageBoxText, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            // Without a subscriber the result is None, which every folder-creation prompt above
            // treats as a refusal.
            if (OnShowMessageBox != null)
            { return OnShowMessageBox(this, messageBoxText, button, icon, defaultResult, options); }

            return MessageBoxResult.None;
        }

        public event PathChangedEventHandler OnInputDirChanged;
        public delegate void PathChangedEventHandler(object sender, string path);
        public void ExecuteInputDirChanged(string path)
        {
            // The path argument is ignored and the current InputDir is sent. The two match because
            // the setter assigns the field before calling this.
            if (OnInputDirChanged != null)
            { OnInputDirChanged(this, InputDir); }
        }

        public event PathChangedEventHandler OnSaveDirChanged;

        public void ExecuteSaveDirChanged(string path)
        {
            if (OnSaveDirChanged != null)
            { OnSaveDirChanged(this, SaveDir); }
        }


        #region // DELEGATES / EVENT

        public event LoadingEventHandler CurrentImageChanged;

        public delegate void LoadingEventHandler(object sender, IP2ImageViewModel imageViewModel, string path);

        public void ExecuteCurrentImageChanged(IP2ImageViewModel imageViewModel, string path)
        {
            // Switching images turns the technical resize option off first. This needs
            // JobViewModel to be set, or the call throws before any handler runs.
            if (JobViewModel.ResizeTechnicalIsEnabled)
            {
                JobViewModel.ResizeTechnicalIsEnabled = false;
            }
            if (CurrentImageChanged != null)
            CurrentImageChanged(this, imageViewModel, path);
        }

        #region // Batch
        public event BatchItemSucceededEventHandler OnBatchItemSucceeded;

        public delegate void BatchItemSucceededEventHandler(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, Uri targetPath);

        public void ExecuteOnBatchItemSucceeded(IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, Uri targetPath)
        {
            if (OnBatchItemSucceeded != null)
                OnBatchItemSucceeded(this, batchType, imagesViewModel, imageViewModel, targetPath);
        }

        public event BatchApproveEventHandler OnBatchApprove;

        /// <summary>
        /// The handler can replace the job, destination folder and output format for a single image
        /// through the ref parameters.
        /// </summary>
        public delegate bool BatchApproveEventHandler(object sender, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, ref HDX4.ImageProcessor2.Interop.IFrameJob SuggestedJob, ref Uri DestinationPath, ref HDX4.ImageProcessor2.Interop.ImageFileFormat DestinationImageFormat);

        public bool ExecuteOnBatchApprove(IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, ref HDX4.ImageProcessor2.Interop.IFrameJob SuggestedJob, ref Uri DestinationPath, ref HDX4.ImageProcessor2.Interop.ImageFileFormat DestinationImageFormat)
        {
            if (OnBatchApprove != null)
                return OnBatchApprove(this, imagesViewModel, imageViewModel, ref SuggestedJob, ref DestinationPath, ref DestinationImageFormat);

            // Without a subscriber, approval returns false and the ref values stay untouched.
            return false;
        }

        public event ApproveSavingEventHandler OnApproveSaving;

        public delegate bool ApproveSavingEventHandler(object sender, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, ref Uri DestinationPath, ref ImageFileFormat DestinationImageFormat);

        public bool ExecuteOnApproveSaving(IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, ref Uri DestinationPath, ref ImageFileFormat DestinationImageFormat)
        {
            if (OnApproveSaving != null)
                return OnApproveSaving(this, imagesViewModel, imageViewModel, ref DestinationPath, ref DestinationImageFormat);

            // Same default as batch approval: no handler means false, and the destination and
            // format keep their incoming values.
            return false;
        }


        public event BatchProgressedEventHandler OnBatchProgressed;

        public delegate void BatchProgressedEventHandler(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, float progress);

        public void ExecuteOnBatchProgressed(IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, float progress)
        {
            if (OnBatchProgressed != null)
                OnBatchProgressed(this, batchType, imagesViewModel, imageViewModel, progress);
        }

        public event BatchOverallProgressedEventHandler OnBatchOverallProgressed;

        public delegate void BatchOverallProgressedEventHandler(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, float progress);

        public void ExecuteOnBatchOverallProgressed(IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, float progress)
        {
            if (OnBatchOverallProgressed != null)
                OnBatchOverallProgressed(this, batchType, imagesViewModel, progress);
        }

        public event BatchStartEventHandler OnBatchSucceeded;

        public delegate void BatchStartEventHandler(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel);

        public void ExecuteOnBatchSucceeded(IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel)
        {
            // Only LOADING batches add their results to Images. SAVING batches report success
            // without changing the list.
            if(batchType == IP2BatchType.LOADING)
            {
                for(int i = 0; i < imagesViewModel.Count; i++)
                {
                    if(!Images.Contains(imagesViewModel[i]))
                    {
                        // Skips an image that is already in Images as the same object or under an
                        // identical local path. The path comparison is case-sensitive, so two
                        // different view models for "C:\a.jpg" add only the first, while
                        // "C:\A.jpg" counts as a different file.
                        if (Images.Where(img => img.File.LocalPath == imagesViewModel[i].File.LocalPath).Count() == 0)
                        {
                            Images.Add(imagesViewModel[i]);
                            OnPropertyChanged("Images");
                        }
                    }
                }
            }

            if (OnBatchSucceeded != null)
            {
                OnBatchSucceeded(this, batchType, imagesViewModel);
            }
        }

        public event BatchStartEventHandler OnBatchCanceled;

        public void ExecuteOnBatchCanceled(IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel)
        {
            if (OnBatchCanceled != null)
            {
                OnBatchCanceled(this, batchType, imagesViewModel);
            }
        }

        public event BatchErrorEventHandler OnBatchError;

        public delegate bool BatchErrorEventHandler(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, IP2ErrorInformation error, SafeDispatcher dispatcher = null);

        public bool ExecuteOnBatchError(IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, IP2ErrorInformation error, SafeDispatcher dispatcher = null)
        {
            // The handler's return value tells the batch how to proceed after the error. With no
            // handler, the default is used.
            if (OnBatchError != null)
                return (OnBatchError(this, batchType, imagesViewModel, imageViewModel, error, dispatcher));
            else
                return true; // Abort behavior on default.
        }


        public event LoadingEventHandler OnLoadingSucceeded;

        public void ExecuteOnLoadingSucceeded(IP2ImageViewModel imageViewModel, string path)
        {
            // Uses the same reference and path check as batch loading, so reloading a file that is
            // already listed does not duplicate it.
            if (!Images.Contains(imageViewModel))
            {
                if (Images.Where(img => img.File.LocalPath == imageViewModel.File.LocalPath).Count() == 0)
                {
                    Images.Add(imageViewModel);
                    OnPropertyChanged("Images");
                }
            }
            // These single-operation raisers invoke their events with no null check, so the host
            // must subscribe to each one before the matching operation reports.
            OnLoadingSucceeded(this, imageViewModel, path);
        }

        public event LoadingEventHandler OnLoadingCanceled;

        public void ExecuteOnLoadingCanceled(IP2ImageViewModel imageViewModel, string path)
        {
            // Requires a handler, like the success event. No image is added on cancel.
            OnLoadingCanceled(this, imageViewModel, path);
        }

        public event LoadingProgressedEventHandler OnLoadingProgressed;

        public delegate void LoadingProgressedEventHandler(object sender, IP2ImageViewModel imageViewModel, float progress);

        public void ExecuteOnLoadingProgressed(IP2ImageViewModel imageViewModel, float progress)
        {
            OnLoadingProgressed(this, imageViewModel, progress);
        }


        #endregion // Batch

        #region // Saving
        public event LoadingEventHandler OnSaveSucceeded;

        public void ExecuteOnSaveSucceeded(IP2ImageViewModel imageViewModel, string path)
        {
            OnSaveSucceeded(this, imageViewModel, path);
        }

        public event LoadingEventHandler OnSaveCanceled;

        public void ExecuteOnSaveCanceled(IP2ImageViewModel imageViewModel, string path)
        {
            OnSaveCanceled(this, imageViewModel, path);
        }

        public event LoadingProgressedEventHandler OnSaveProgressed;

        public void ExecuteOnSaveProgressed(IP2ImageViewModel imageViewModel, float progress)
        {
            OnSaveProgressed(this, imageViewModel, progress);
        }

        #endregion //Saving

        #region // Transformation
        public event LoadingEventHandler OnTransformationSucceeded;

        public void ExecuteOnTransformationSucceeded(IP2ImageViewModel imageViewModel, string path)
        {
            OnTransformationSucceeded(this, imageViewModel, path);
        }

        public event LoadingEventHandler OnTransformationCanceled;

        public void ExecuteOnTransformationCanceled(IP2ImageViewModel imageViewModel, string path)
        {
            OnTransformationCanceled(this, imageViewModel, path);
        }

        public event LoadingProgressedEventHandler OnTransformationProgressed;

        public void ExecuteOnTransformationProgressed(IP2ImageViewModel imageViewModel, float progress)
        {
            // Progress is written before the event so the bound progress value already shows the
            // new fraction when handlers run.
            Progress = progress;
            OnTransformationProgressed(this, imageViewModel, progress);
        }
        #endregion // Transformation

        #region // Extraction

        public event ExtractionEventHandler OnExtractionCanceled;

        public delegate void ExtractionEventHandler(object sender, IList<IP2ImageViewModel> imagesViewModel);

        public void ExecuteOnExtractionCanceled(IList<IP2ImageViewModel> imagesViewModel)
        {
            if (OnExtractionCanceled != null)
            {
                OnExtractionCanceled(this, imagesViewModel);
            }
        }

        public event ExtractionStartEventHandler OnExtractionStart;

        public delegate void ExtractionStartEventHandler(object sender, IList<IP2ImageViewModel> imagesViewModel);

        public void ExecuteOnExtractionStart(IList<IP2ImageViewModel> imagesViewModel)
        {
            if (OnExtractionStart != null)
            {
                OnExtractionStart(this, imagesViewModel);
            }
        }

        public event ExtractionEventHandler OnExtractionSucceeded;

        public void ExecuteOnExtractionSucceeded(IList<IP2ImageViewModel> imagesViewModel)
        {
            if (OnExtractionSucceeded != null)
            {
                OnExtractionSucceeded(this, imagesViewModel);
            }
        }

        public event ExtractionEventHandler OnThumbnailInBackgroundExtractionSucceeded;

        public void ExecuteOnThumbnailInBackgroundExtractionSucceeded(IList<IP2ImageViewModel> imagesViewModel)
        {
            if (OnThumbnailInBackgroundExtractionSucceeded != null)
            {
                OnThumbnailInBackgroundExtractionSucceeded(this, imagesViewModel);
            }
        }

        public event ExtractionProgressedEventHandler OnExtractionProgressed;

        public delegate void ExtractionProgressedEventHandler(object sender, IP2ImageViewModel imageViewModel, float progress);

        /// <summary>
        /// Adds the image to the list if it is not contained yet and reports the progress.
        /// </summary>
        /// <param name="imageViewModel"></param>
        /// <param name="progress"></param>
        public void ExecuteOnExtractionProgressed(IP2ImageViewModel imageViewModel, float progress)
        {
            // Images are added as each thumbnail arrives, so the list fills gradually during an
            // extraction instead of all at once at the end.
            if(!Images.Contains(imageViewModel))
            {
                if (Images.Where(img => img.File.LocalPath == imageViewModel.File.LocalPath).Count() == 0)
                {
                    Images.Add(imageViewModel);
                    OnPropertyChanged("Images");
                }
            }

            if (OnExtractionProgressed != null)
            {
                OnExtractionProgressed(this, imageViewModel, progress);
            }
        }

        #endregion //Extraction

        #region // Error
        public event ErrorEventHandler OnError;

        public delegate void ErrorEventHandler(object sender, IP2ErrorInformation error, SafeDispatcher dispatcher = null);

        public void ExecuteOnError(IP2ErrorInformation error, SafeDispatcher dispatcher = null)
        {
            // Only real errors are forwarded. OK and the three warning codes are dropped here,
            // while any other code, such as the ErrorUnclassified used by the catch blocks above,
            // reaches OnError when it has a subscriber.
            if (error.imageProcessorResultCode != ResultCode.OK && error.imageProcessorResultCode != ResultCode.WarningIpp && error.imageProcessorResultCode != ResultCode.WarningLibRaw && error.imageProcessorResultCode != ResultCode.WarningMetadata)
            {
                if (OnError != null)
                {
                    OnError(this, error, dispatcher);
                }
            }
        }
        #endregion // Error

        #endregion // DELEGATES / EVENT
        #endregion //### Event Handling / Calling
    }
}
