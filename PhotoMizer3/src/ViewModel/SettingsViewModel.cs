/*
 * Exposes the application's persisted preferences to the settings view, with most properties
 * reading and writing Properties.Settings.Default directly and raising change notifications.
 * Several setters also push their value into the main view model's ImagesViewModel (save
 * directory, thumbnail loading, target format, save filter index and compression ratio), so
 * MainViewModel.MainVM must exist when they run. The output format index drives the target file
 * format and the quality setting, which is kept separately for JPG and JXR. The class also keeps
 * usage statistics: run count, install date, total run time added when the main window closes, and
 * an executed-job count mirrored in an encrypted registry value. InitProgramSettings starts the
 * run clock and copies stored settings into the images view model.
 */
using Ralbevel.ApplicationUtils;
using Ralbevel.Cryptography;
using Ralbevel.Localization;
using HDX4.ImageProcessor2.Interop;
using PhotoMizer3.Utils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace PhotoMizer3.ViewModel
{
    class SettingsViewModel: BaseViewModel
    {
        /// <summary>
        /// Stored as an int in SettingsExtendFilenames, so each member's position is its saved
        /// value: AUTO_NUMERIC 0, EXTEND_WITH 1, KEEP_FILENAMES_OVERWRITE 2; reordering the members
        /// changes what saved settings mean.
        /// </summary>
        public enum TYPE_EXTEND_FILENAMES
        {
            AUTO_NUMERIC,
            EXTEND_WITH,
            KEEP_FILENAMES_OVERWRITE
        }

        /// <summary>
        /// The IsVisible setter mirrors this flag inversely onto MainVM.IsVisible.
        /// </summary>
        private bool _isVisible = false;

        private ObservableCollection<string> _outputFormats = null;
        /// <summary>
        /// Both defaults are the user's My Pictures folder, read once when the class is first used,
        /// and they apply only when the stored directory is an empty string.
        /// </summary>
        private static string DEFAULT_INPUT_DIR = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        private static string DEFAULT_OUTPUT_DIR = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        private Visibility _automaticUpdateVisibility = Visibility.Collapsed;
        private Visibility _messagesVisibility = Visibility.Collapsed;

        /// <summary>
        /// Set by InitProgramSettings; while it is still null, closing the main window adds no run
        /// time.
        /// </summary>
        private DateTime? appStartDate = null;

        /// <summary>
        /// Application.Current.MainWindow must already exist when this runs, because the
        /// constructor subscribes to its Closing event. IsVisible is set before that subscription
        /// and, when MainVM exists, makes the main view visible.
        /// </summary>
        public SettingsViewModel() : base()
        {
            IsVisible = false;
            System.Windows.Application.Current.MainWindow.Closing += new CancelEventHandler(MainWindow_Closing);

            // The order of this list defines the stored format index: 0 JPG, 1 PNG, 2 BMP, 3 GIF,
            // 4 TIFF, 5 JXR; SelectedQuality, IsJpegFormatSelected and ProfileEditorViewModel all
            // test the numbers 0 and 5 against it.
            OutputFormats = new ObservableCollection<string>();
            OutputFormats.Add("JPG");
            OutputFormats.Add("PNG");
            OutputFormats.Add("BMP");
            OutputFormats.Add("GIF");
            OutputFormats.Add("TIFF");
            OutputFormats.Add("JXR");

            TranslationManager.Instance.LanguageChanged += Instance_LanguageChanged;
        }

        /// <summary>
        /// Both strings are formatted for the current language, so bindings are told to read them
        /// again after a language change.
        /// </summary>
        private void Instance_LanguageChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("TotalRunTimeString");
            OnPropertyChanged("InstallDateAsString");
        }

        /// <summary>
        /// Adds this run's length to the stored total: a stored 10:00:00 plus a run of 1:30:00
        /// becomes 11:30:00, written through the TotalRunTime setter.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (appStartDate.HasValue)
            {
                TimeSpan diff = DateTime.Now - appStartDate.Value;
                this.TotalRunTime = TotalRunTime.Add(diff);
            }
        }

        public MainViewModel MainVM
        {
            get { return MainViewModel.MainVM; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
                // The main view gets the opposite of this flag, but only when MainVM already
                // exists.
                if (MainVM != null)
                    MainVM.IsVisible = !value;
            }
        }

        /// <summary>
        /// The getter returns 0 for any format other than JPG and JXR. For those other formats the
        /// setter stores nothing, yet it still updates the compression ratio.
        /// </summary>
        public int SelectedQuality
        {
            get
            {
                if (SelectedOutputFormatIndex == 0)
                    return PhotoMizer3.Properties.Settings.Default.SettingsQualityJPG;
                else if (SelectedOutputFormatIndex == 5)
                    return PhotoMizer3.Properties.Settings.Default.SettingsQualityJXR;
                return 0;
            }
            set
            {
                if (SelectedOutputFormatIndex == 0)
                    PhotoMizer3.Properties.Settings.Default.SettingsQualityJPG = value;
                else if (SelectedOutputFormatIndex == 5)
                    PhotoMizer3.Properties.Settings.Default.SettingsQualityJXR = value;
                // Dividing by 100.0 keeps the result fractional: a quality of 85 gives a ratio of
                // 0.85, whereas the integer division 85 / 100 would give 0.
                MainVM.ImagesViewModel.CompressionRatio = (float)(value / 100.0);
                OnPropertyChanged("SelectedQuality");
            }
        }
        /// <summary>
        /// True for both JPG (0) and JXR (5), the two formats whose quality is stored.
        /// </summary>
        public Boolean IsJpegFormatSelected
        {
            get { return SelectedOutputFormatIndex == 0 || SelectedOutputFormatIndex == 5; }
        }
        /// <summary>
        /// The value must be a valid index into OutputFormats, or the lookup throws
        /// ArgumentOutOfRangeException before anything changes. The format is chosen by comparing
        /// strings, and the save filter indices follow their own order (BMP 1, JPG 2, PNG 3, GIF 4,
        /// TIFF 5, JXR 6) rather than the list order.
        /// </summary>
        public int SelectedOutputFormatIndex
        {
            get { return PhotoMizer3.Properties.Settings.Default.SettingsOutputFormat; }
            set
            {
                String str = OutputFormats[value];
                if (str == "JPG")
                {
                    MainVM.ImagesViewModel.SaveFileFilterIndex = 2;
                    MainVM.ImagesViewModel.TargetFileFormat = HDX4.ImageProcessor2.Interop.ImageFileFormat.Jpeg;
                }
                else if (str == "PNG")
                {
                    MainVM.ImagesViewModel.SaveFileFilterIndex = 3;
                    MainVM.ImagesViewModel.TargetFileFormat = HDX4.ImageProcessor2.Interop.ImageFileFormat.Png;
                }
                else if (str == "BMP")
                {
                    MainVM.ImagesViewModel.SaveFileFilterIndex = 1;
                    MainVM.ImagesViewModel.TargetFileFormat = HDX4.ImageProcessor2.Interop.ImageFileFormat.Bmp;
                }
                else if (str == "GIF")
                {
                    MainVM.ImagesViewModel.SaveFileFilterIndex = 4;
                    MainVM.ImagesViewModel.TargetFileFormat = HDX4.ImageProcessor2.Interop.ImageFileFormat.Gif;
                }
                else if (str == "TIFF")
                {
                    MainVM.ImagesViewModel.SaveFileFilterIndex = 5;
                    MainVM.ImagesViewModel.TargetFileFormat = HDX4.ImageProcessor2.Interop.ImageFileFormat.Tiff;
                }
                else if (str == "JXR")
                {
                    MainVM.ImagesViewModel.SaveFileFilterIndex = 6;
                    MainVM.ImagesViewModel.TargetFileFormat = HDX4.ImageProcessor2.Interop.ImageFileFormat.Jpeg_xr;
                }

                // The index is saved after the images view model is updated, and the compression
                // ratio follows the new format's quality; IsJpegFormatSelected and SelectedQuality
                // are raised because both depend on it.
                Properties.Settings.Default.SettingsOutputFormat = value;
                // SelectedQuality already reads the newly stored index here: switching to PNG
                // gives a quality of 0 and so a ratio of 0, while switching to JPG gives the
                // stored JPG quality divided by 100.
                MainVM.ImagesViewModel.CompressionRatio = (float)(SelectedQuality / 100.0);
                OnPropertyChanged("SelectedOutputFormatIndex");
                OnPropertyChanged("IsJpegFormatSelected");
                OnPropertyChanged("SelectedQuality");
            }
        }

        public ObservableCollection<string> OutputFormats
        {
            get { return _outputFormats; }
            set
            {
                _outputFormats = value;
                OnPropertyChanged("OutputFormats");
            }
        }

        /// <summary>
        /// An empty stored path is replaced by the default and written back to the settings inside
        /// the getter, so the first read persists My Pictures.
        /// </summary>
        public string DefaultInputDir
        {
            get
            {
                if (Properties.Settings.Default.DefaultInputDir.Length == 0)
                    Properties.Settings.Default.DefaultInputDir = SettingsViewModel.DEFAULT_INPUT_DIR;
                return Properties.Settings.Default.DefaultInputDir;
            }
            set
            {
                Properties.Settings.Default.DefaultInputDir = value;
                OnPropertyChanged("DefaultInputDir");
            }
        }

        /// <summary>
        /// As with the input directory, the getter fills in and stores My Pictures when the stored
        /// path is empty; only the setter also updates the images view model's SaveDir.
        /// </summary>
        public string DefaultOutputDir
        {
            get
            {
                if (Properties.Settings.Default.DefaultOutputDir.Length == 0)
                    Properties.Settings.Default.DefaultOutputDir = SettingsViewModel.DEFAULT_OUTPUT_DIR;
                return Properties.Settings.Default.DefaultOutputDir;
            }
            set
            {
                Properties.Settings.Default.DefaultOutputDir = value;
                MainVM.ImagesViewModel.SaveDir = value;
                OnPropertyChanged("DefaultOutputDir");
            }
        }

        public Boolean StartMaximized
        {
            get { return Properties.Settings.Default.SettingsStartMaximized; }
            set
            {
                Properties.Settings.Default.SettingsStartMaximized = value;
                OnPropertyChanged("StartMaximized");
            }
        }

        public Boolean ShowProfileEditor
        {
            get { return Properties.Settings.Default.SettingsShowProfileEditor; }
            set
            {
                Properties.Settings.Default.SettingsShowProfileEditor = value;
                OnPropertyChanged("ShowProfileEditor");
            }
        }

        public Visibility AutomaticUpdateVisibility
        {
            get { return _automaticUpdateVisibility; }
            set
            {
                _automaticUpdateVisibility = value; 
                OnPropertyChanged("AutomaticUpdateVisibility");
            }
        }

        public Visibility MessagesVisibility
        {
            get { return _messagesVisibility; }
            set
            {
                _messagesVisibility = value;
                OnPropertyChanged("MessagesVisibility");
            }
        }

        public Boolean AutomaticUpdate
        {
            get { return Properties.Settings.Default.SettingsAutomaticUpdate; }
            set
            {
                Properties.Settings.Default.SettingsAutomaticUpdate = value;
                OnPropertyChanged("AutomaticUpdate");
            }
        }

        public Boolean LoadThumbnails
        {
            get { return Properties.Settings.Default.SettingsLoadThumbnails; }
            set
            {
                Properties.Settings.Default.SettingsLoadThumbnails = value;
                // The images view model is updated at once, so the change takes effect without a
                // restart.
                MainVM.ImagesViewModel.LoadThumbnails = value;
                OnPropertyChanged("LoadThumbnails");
            }
        }

        public Boolean ShowStatistics
        {
            get { return Properties.Settings.Default.SettingsShowStatistics; }
            set
            {
                Properties.Settings.Default.SettingsShowStatistics = value;
                OnPropertyChanged("ShowStatistics");
            }
        }

        public Boolean ConvertEndSound
        {
            get { return Properties.Settings.Default.SettingsConvertEndSound; }
            set
            {
                Properties.Settings.Default.SettingsConvertEndSound = value;
                OnPropertyChanged("ConvertEndSound");
            }
        }

        public Boolean KeepOutputSubdirectorys
        {
            get { return Properties.Settings.Default.SettingsKeepOutputSubdirectorys; }
            set
            {
                Properties.Settings.Default.SettingsKeepOutputSubdirectorys = value;
                OnPropertyChanged("KeepOutputSubdirectorys");
            }
        }

        public Boolean KeepOriginalCreatedDate
        {
            get { return Properties.Settings.Default.SettingsKeepOriginalCreatedDate; }
            set
            {
                Properties.Settings.Default.SettingsKeepOriginalCreatedDate = value;
                OnPropertyChanged("KeepOriginalCreatedDate");
            }
        }

        public TYPE_EXTEND_FILENAMES ExtendFilenames
        {
            // The stored int is cast without any check, so an out-of-range number yields an enum
            // value that has no name.
            get { return (TYPE_EXTEND_FILENAMES)Properties.Settings.Default.SettingsExtendFilenames; }
            set
            {
                Properties.Settings.Default.SettingsExtendFilenames = (int)value;
                OnPropertyChanged("ExtendFilenames");
            }
        }

        public string ExtendFilenameString
        {
            get { return Properties.Settings.Default.SettingsExtendFilenameString; }
            set
            {
                Properties.Settings.Default.SettingsExtendFilenameString = value;
                OnPropertyChanged("ExtendFilenameString");
            }
        }

        public Int32 CountProgramRuns
        {
            get { return Properties.Settings.Default.CountProgramRuns; }
            set 
            {
                Properties.Settings.Default.CountProgramRuns = value;
                OnPropertyChanged("CountProgramRuns");
            }
        }

        public Boolean AutoExpandModules
        {
            get { return Properties.Settings.Default.SettingsAutoExpandModules; }
            set
            {
                Properties.Settings.Default.SettingsAutoExpandModules = value;
                OnPropertyChanged("AutoExpandModules");
            }
        }

        /// <summary>
        /// The count is kept both in the settings and in an encrypted registry value named
        /// WindowOffset, and the getter returns the larger of the two. For example, settings at 5
        /// and a registry value that decrypts to 12 make the settings 12; a registry value of 3
        /// leaves them at 5.
        /// </summary>
        public Int32 CountExecutedPhotoJobs
        {
            get 
            {
                int savedValue = 0;
                string value = AppHelper.Instance.GetRegistryString("", "WindowOffset", "");
                // An empty registry string skips decryption, so only the settings value counts.
                if (value != "")
                {
                    try
                    {
                        // If the decrypted text is not a number, TryParse leaves savedValue at 0
                        // and the settings value wins.
                        int.TryParse(Cipher.Decrypt(value, AppHelper.Instance.ProductTitle + "yri#fh"), out savedValue);
                    }
                    catch (Exception)
                    {
                        // If decryption throws, savedValue takes the settings value itself, so the
                        // comparison below leaves the stored count unchanged.
                        if (Properties.Settings.Default.CountExecutedPhotoJobs > 0)
                            savedValue = Properties.Settings.Default.CountExecutedPhotoJobs;
                    }
                }

                if (Properties.Settings.Default.CountExecutedPhotoJobs < savedValue)
                    Properties.Settings.Default.CountExecutedPhotoJobs = savedValue;

                return Properties.Settings.Default.CountExecutedPhotoJobs; 
            }
            set
            {
                try
                {
                    // Uses the same key as the getter, so the getter can decrypt the value written
                    // here.
                    String encryptedValue = Cipher.Encrypt(String.Format("{0}", value), AppHelper.Instance.ProductTitle + "yri#fh");
                    AppHelper.Instance.SetRegistryString("", "WindowOffset", encryptedValue);
                }
                catch (Exception)
                {
                    // If encryption or the write throws, the registry value is set to empty, and
                    // the getter then relies on the settings alone.
                    AppHelper.Instance.SetRegistryString("", "WindowOffset", "");
                }

                Properties.Settings.Default.CountExecutedPhotoJobs = value;
                OnPropertyChanged("CountExecutedPhotoJobs");
            }
        }

        public String TotalRunTimeString
        {
            get
            {
                // The hour argument is TotalHours truncated to an int, so it can exceed 23: 1 day
                // 2 hours 5 minutes is passed as 26 and 5.
                return String.Format(TranslationManager.Instance.Translate("IDS_DLG_T2_APP_RUNTIME_HOURS_MINUTES").ToString(), (int)TotalRunTime.TotalHours, TotalRunTime.Minutes);
            }
        }

        public TimeSpan TotalRunTime
        {
            get { return Properties.Settings.Default.TotalRunTime; }
            set
            {
                Properties.Settings.Default.TotalRunTime = value;
                OnPropertyChanged("TotalRunTime");
                OnPropertyChanged("TotalRunTimeString");
            }
        }

        /// <summary>
        /// A year before 2000, such as that of the default DateTime.MinValue, counts as unset: the
        /// getter replaces it with the current time and stores that, so the first read fixes the
        /// install date.
        /// </summary>
        public DateTime InstallDate
        {
            get 
            {
                if (Properties.Settings.Default.InstallDate.Year < 2000)
                    Properties.Settings.Default.InstallDate = DateTime.Now;
                return Properties.Settings.Default.InstallDate; 
            }
            set
            {
                Properties.Settings.Default.InstallDate = value;
                OnPropertyChanged("InstallDate");
                OnPropertyChanged("InstallDateAsString");
            }
        }

        public String InstallDateAsString
        {
            get
            {
                // Format "d" is the short date pattern, taken from the current translation
                // language passed as the format provider.
                return InstallDate.ToString("d", Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage);
            }
            // The empty setter discards every value written to it.
            set
            {
            }
        }

        private ICommand _changeTargetDirectoryCommand = null;
        private ICommand _resetSettingsCommand = null;

        public virtual ICommand ChangeTargetDirectoryCommand
        {
            get
            {
                if (_changeTargetDirectoryCommand == null)
                    _changeTargetDirectoryCommand = new RelayCommand(param => this.ExecuteChangeTargetDirectoryCommand(param));
                return _changeTargetDirectoryCommand;
            }
        }

        /// <summary>
        /// The dialog opens at the current output directory only if that folder exists; on cancel
        /// nothing changes, and an accepted folder goes through DefaultOutputDir, which also
        /// updates SaveDir.
        /// </summary>
        private void ExecuteChangeTargetDirectoryCommand(object parameter)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (Directory.Exists(DefaultOutputDir))
                dialog.SelectedPath = DefaultOutputDir;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                DefaultOutputDir = dialog.SelectedPath;
        }

        public virtual ICommand ResetSettingsCommand
        {
            get
            {
                if (_resetSettingsCommand == null)
                    _resetSettingsCommand = new RelayCommand(param => this.ExecuteResetSettingsCommand(param), param => this.CanExecuteResetSettingsCommand(param));
                return _resetSettingsCommand;
            }
        }

        /// <summary>
        /// Restores the declared defaults of these eleven settings by parsing each setting's
        /// DefaultValue text. Assigning through the properties raises notifications and runs side
        /// effects such as passing LoadThumbnails to the images view model. Directories, output
        /// format, quality and the statistics are not reset.
        /// </summary>
        private void ExecuteResetSettingsCommand(object parameter)
        {
            StartMaximized = Boolean.Parse(Properties.Settings.Default.Properties["SettingsStartMaximized"].DefaultValue.ToString());
            AutomaticUpdate = Boolean.Parse(Properties.Settings.Default.Properties["SettingsAutomaticUpdate"].DefaultValue.ToString());
            LoadThumbnails = Boolean.Parse(Properties.Settings.Default.Properties["SettingsLoadThumbnails"].DefaultValue.ToString());
            ShowStatistics = Boolean.Parse(Properties.Settings.Default.Properties["SettingsShowStatistics"].DefaultValue.ToString());
            ConvertEndSound = Boolean.Parse(Properties.Settings.Default.Properties["SettingsConvertEndSound"].DefaultValue.ToString());
            KeepOutputSubdirectorys = Boolean.Parse(Properties.Settings.Default.Properties["SettingsKeepOutputSubdirectorys"].DefaultValue.ToString());
            KeepOriginalCreatedDate = Boolean.Parse(Properties.Settings.Default.Properties["SettingsKeepOriginalCreatedDate"].DefaultValue.ToString());
            ExtendFilenames = (TYPE_EXTEND_FILENAMES)int.Parse(Properties.Settings.Default.Properties["SettingsExtendFilenames"].DefaultValue.ToString());
            ExtendFilenameString = Properties.Settings.Default.Properties["SettingsExtendFilenameString"].DefaultValue.ToString();
            ShowProfileEditor = Boolean.Parse(Properties.Settings.Default.Properties["SettingsShowProfileEditor"].DefaultValue.ToString());
            AutoExpandModules = Boolean.Parse(Properties.Settings.Default.Properties["SettingsAutoExpandModules"].DefaultValue.ToString());
        }

        private bool CanExecuteResetSettingsCommand(object parameter)
        {
            return true;
        }

        public void InitProgramSettings()
        {
            if (InstallDate.Year < 2000)
                InstallDate = DateTime.Now;
            // Each call counts one more program run, so calling this twice in a session counts two
            // runs.
            CountProgramRuns += 1;
            // Starts the clock that MainWindow_Closing uses to add this session to TotalRunTime.
            appStartDate = DateTime.Now;

            MainVM.ImagesViewModel.LoadThumbnails = LoadThumbnails;
            MainVM.ImagesViewModel.CompressionRatio = (float)(SelectedQuality / 100.0);
            // Assigning the index to itself reruns its setter, which sets the images view model's
            // target format and filter index and recomputes the compression ratio from the stored
            // quality.
            SelectedOutputFormatIndex = SelectedOutputFormatIndex;
            // The getter supplies My Pictures when no output directory is stored, so SaveDir
            // receives that folder rather than an empty path.
            MainVM.ImagesViewModel.SaveDir = DefaultOutputDir;
        }
    } 
}
