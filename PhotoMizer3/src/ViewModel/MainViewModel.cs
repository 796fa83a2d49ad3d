/*
 * Builds and connects the main window's view models and carries the choices kept outside the job:
 * resize input, effect selections and profiles. The constructor creates the images and job view
 * models first and hands each one to the other, then the effect lists and the remaining view
 * models, and finally subscribes to the images view model's events. Choosing a profile pushes its
 * values into the modules, the job and the settings, while UpdateJobEffects turns effect switches
 * and selections into job properties. The event handlers open and close the loading and progress
 * windows, approve and name saved files under the trial limit, and show errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HDX4.ImageProcessor2.Interop;
using IP2ViewModel;
using PhotoMizer3.Properties;
using PhotoMizer3.Utils;
using PhotoMizer3.View;
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using Ralbevel.WorkflowAddOn.WPF.Data;
using Image = System.Windows.Controls.Image;

namespace PhotoMizer3.ViewModel
{
    /// <summary>
    /// The main window's view model. It builds the other view models, holds the module choices
    /// that are not part of the job (effects, resize input, profiles) and joins the image layer's
    /// events to the windows that show them.
    /// </summary>
    class MainViewModel : BaseViewModel
    {
        private readonly MainWindow mainWindow;

        /// <summary>
        /// The view models find each other through MainVM, so it is set first, and the settings
        /// and the job exist before the modules that read them.
        /// </summary>
        public MainViewModel()
        {
            MainVM = this;
            // Application.Current.MainWindow must already be a MainWindow when this runs, or the
            // cast throws.
            mainWindow = (MainWindow)Application.Current.MainWindow;
            ImagesViewModel = new IP2ImagesViewModel(mainWindow);
            SettingsViewModel = new SettingsViewModel();
            // The job gets the images view model to render into, and the images view model gets
            // the job back, so both links exist before any event can fire.
            ConvertJobViewModel = new IP2JobViewModel(ImagesViewModel);
            ImagesViewModel.JobViewModel = ConvertJobViewModel;
            BlackWhiteEffects = CreateEffects(IP2EffectsViewModel.IP2EFFECTGROUP.BLACKWHITE);
            AnalogEffects = CreateEffects(IP2EffectsViewModel.IP2EFFECTGROUP.ANALOG);
            DistortionEffects = CreateEffects(IP2EffectsViewModel.IP2EFFECTGROUP.DISTORTION);
            BorderEffects = CreateEffects(IP2EffectsViewModel.IP2EFFECTGROUP.BORDER);
            ConvertViewModel = new ConvertViewModel();
            ModulesViewModel = new ModulesViewModel();
            ProfileEditorViewModel = new ProfileEditorViewModel();
            LoaderProgressViewModel = new LoaderProgressViewModel();
            // Set only after ModulesViewModel exists, because the setter writes
            // IsBatchModusEnabled on it; false switches batch mode on there.
            EditMode = false;

            // Loading, transformation and saving share one progress handler and one cancel
            // handler, and extraction uses one end handler for both success and cancel.
            ImagesViewModel.CurrentImageChanged += ImagesViewModel_CurrentImageChanged;
            ImagesViewModel.OnLoadingSucceeded += ImagesViewModel_OnLoadingSucceeded;
            ImagesViewModel.OnLoadingCanceled += ImagesViewModel_OnOperationEnded;
            ImagesViewModel.OnLoadingProgressed += ImagesViewModel_OnOperationProgressed;
            ImagesViewModel.OnTransformationSucceeded += ImagesViewModel_OnTransformationSucceeded;
            ImagesViewModel.OnTransformationCanceled += ImagesViewModel_OnOperationEnded;
            ImagesViewModel.OnTransformationProgressed += ImagesViewModel_OnOperationProgressed;
            ImagesViewModel.OnApproveSaving += ImagesViewModel_OnApproveSaving;
            ImagesViewModel.OnSaveSucceeded += ImagesViewModel_OnSaveSucceeded;
            ImagesViewModel.OnSaveCanceled += ImagesViewModel_OnOperationEnded;
            ImagesViewModel.OnSaveProgressed += ImagesViewModel_OnOperationProgressed;
            ImagesViewModel.OnExtractionStart += ImagesViewModel_OnExtractionStart;
            ImagesViewModel.OnExtractionProgressed += ImagesViewModel_OnExtractionProgressed;
            ImagesViewModel.OnExtractionSucceeded += ImagesViewModel_OnExtractionEnded;
            ImagesViewModel.OnExtractionCanceled += ImagesViewModel_OnExtractionEnded;
            ImagesViewModel.OnBatchApprove += ImagesViewModel_OnBatchApprove;
            ImagesViewModel.OnBatchProgressed += ImagesViewModel_OnBatchProgressed;
            ImagesViewModel.OnBatchOverallProgressed += ImagesViewModel_OnBatchOverallProgressed;
            ImagesViewModel.OnBatchItemSucceeded += ImagesViewModel_OnBatchItemSucceeded;
            ImagesViewModel.OnBatchSucceeded += ImagesViewModel_OnBatchSucceeded;
            ImagesViewModel.OnBatchCanceled += ImagesViewModel_OnBatchCanceled;
            ImagesViewModel.OnBatchError += ImagesViewModel_OnBatchError;
            ImagesViewModel.OnError += ImagesViewModel_OnError;
            ImagesViewModel.OnShowMessageBox += ImagesViewModel_OnShowMessageBox;
        }

        #region View models

        /// <summary>
        /// Replaced by each MainViewModel that is constructed, so it points at the latest one.
        /// </summary>
        public static MainViewModel MainVM { get; private set; }

        public IP2ImagesViewModel ImagesViewModel { get; }

        public IP2JobViewModel ConvertJobViewModel { get; }

        public SettingsViewModel SettingsViewModel { get; }

        public ConvertViewModel ConvertViewModel { get; }

        public ModulesViewModel ModulesViewModel { get; }

        public ProfileEditorViewModel ProfileEditorViewModel { get; }

        public LoaderProgressViewModel LoaderProgressViewModel { get; }

        private LoaderViewModel _loaderViewModel;
        /// <summary>
        /// The loading window's view model while pictures are opened; null before.
        /// </summary>
        public LoaderViewModel LoaderViewModel
        {
            get { return _loaderViewModel; }
            set
            {
                _loaderViewModel = value;
                OnPropertyChanged("LoaderViewModel");
            }
        }

        #endregion

        #region Views

        private bool _isVisible = true;
        /// <summary>
        /// Whether the conversion view shows; the settings page and a running conversion hide it.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private bool _editMode;
        /// <summary>
        /// Edit mode works on one picture and hides the list; batch mode shows it.
        /// </summary>
        public bool EditMode
        {
            get { return _editMode; }
            set
            {
                _editMode = value;
                OnPropertyChanged("EditMode");
                // Batch mode is kept the opposite of edit mode on every change.
                ModulesViewModel.IsBatchModusEnabled = !value;
            }
        }

        #endregion

        #region Commands

        public ICommand LoadFilesCommand
        {
            get { return ImagesViewModel.LoadFilesCommand; }
        }

        public ICommand AbortCommand
        {
            get { return ImagesViewModel.AbortCommand; }
        }

        private ICommand _resizeApplyCommand;
        public ICommand ResizeApplyCommand
        {
            get
            {
                // Created on first read and then kept, so every binding gets the same command.
                if (_resizeApplyCommand == null)
                    _resizeApplyCommand = new RelayCommand(param => ApplyResize());
                return _resizeApplyCommand;
            }
        }

        private ICommand _printCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                    _printCommand = new RelayCommand(param => Print());
                return _printCommand;
            }
        }

        /// <summary>
        /// Puts the size, its unit, the keep-proportions choice and the interpolation into the job.
        /// </summary>
        private void ApplyResize()
        {
            // 0 means percent and every other value means pixels.
            ConvertJobViewModel.ResizeParams = SelectedResizeType == 0 ? IP2RESIZEPARAMS.PERCENT : IP2RESIZEPARAMS.PIXEL;
            // Both strings passed CheckSize with the same culture's parsing, so Parse accepts
            // them; under a comma culture "12,5" becomes 12.5.
            ConvertJobViewModel.ResizeScaleWidth = double.Parse(ResizeWidthString);
            ConvertJobViewModel.ResizeScaleHeight = double.Parse(ResizeHeightString);
            ConvertJobViewModel.ResizeKeepProportions = IsResizeWithEnabled;
            ConvertJobViewModel.ResizeInterpolation = SelectedInterpolation;
            // Set last, so when the module is on the Resize element appears with all values
            // already in place; each earlier setter may still render on its own.
            ConvertJobViewModel.ResizeTechnicalIsEnabled = true;
            mainWindow.ConvertView.ResetZoomScale(false, true);
        }

        /// <summary>
        /// Prints the preview, fitted to the page; without a current picture there is nothing to
        /// print.
        /// </summary>
        private void Print()
        {
            Image preview = mainWindow.GetPreviewImage();
            // A picture without a rendered preview is not printed either.
            if (ImagesViewModel.CurrentImage == null || preview.Source == null)
                return;
            PrintDialog dialog = new PrintDialog();
            // Cancelling or closing the dialog prints nothing.
            if (dialog.ShowDialog() != true)
                return;
            Size page = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            // A new Image with the same source is laid out and printed, which leaves the on-screen
            // control untouched. Measure and Arrange give it the page's size, as a visual outside
            // a window has no layout of its own.
            Image picture = new Image { Source = preview.Source };
            picture.Measure(page);
            picture.Arrange(new Rect(page));
            // The file name becomes the job's description in the print queue.
            dialog.PrintVisual(picture, ImagesViewModel.CurrentImage.FileName);
        }

        #endregion

        #region Start

        /// <summary>
        /// Counts the run, takes the settings, applies the default profile and opens the pictures
        /// named on the command line.
        /// </summary>
        public void InitDefaultValues()
        {
            // The settings come first, since DefaultInputDir is read from them right after.
            SettingsViewModel.InitProgramSettings();
            ImagesViewModel.InputDir = SettingsViewModel.DefaultInputDir;
            string preset = Settings.Default.SettingsDefaultPreset;
            // A preset whose profile file is gone is ignored; setting SelectedProfile applies the
            // profile at once.
            if (!string.IsNullOrEmpty(preset) && ProfileLoader.Instance.ProfileExists(preset))
                SelectedProfile = preset;
            // Arguments that are not existing files are dropped and the rest made absolute; the
            // second item of each pair is left empty.
            List<Tuple<string, string>> files = AppHelper.Instance.CommandLineArguments.Where(File.Exists)
                .Select(file => Tuple.Create(Path.GetFullPath(file), string.Empty)).ToList();
            if (files.Count > 0)
                ImagesViewModel.LoadFiles(files);
        }

        #endregion

        #region Profiles

        private IList<string> _profiles;
        /// <summary>
        /// The profiles' names. Setting it to null makes the next read list them anew.
        /// </summary>
        public IList<string> Profiles
        {
            get
            {
                // Listed once and then cached; the list stays as it is when files change, until it
                // is set to null.
                if (_profiles == null)
                    _profiles = ProfileLoader.Instance.GetProfileNames();
                return _profiles;
            }
            set
            {
                _profiles = value;
                OnPropertyChanged("Profiles");
            }
        }

        private string _selectedProfile;
        /// <summary>
        /// Choosing a profile applies it to the modules, the job, the effects, the resize and the
        /// output format.
        /// </summary>
        public string SelectedProfile
        {
            get { return _selectedProfile; }
            set
            {
                _selectedProfile = value;
                OnPropertyChanged("SelectedProfile");
                // An empty name, or one without a file, only changes the selection. Choosing the
                // same name again reloads the file and applies it again.
                if (!string.IsNullOrEmpty(value) && ProfileLoader.Instance.ProfileExists(value))
                    ApplyProfile(ProfileLoader.Instance.LoadProfile(value));
            }
        }

        private void ApplyProfile(ProfileLoader.PROFILE_ELEMENT_CONTAINER profile)
        {
            // Elements are applied in stored order; a kind missing from the profile leaves its
            // current values.
            foreach (ProfileLoader.PROFILE_ELEMENT element in profile.Elements)
            {
                switch (element)
                {
                    case ProfileLoader.OPTIMIZE optimize:
                        ModulesViewModel.IsOptimizeEnabled = optimize.Enabled;
                        ConvertJobViewModel.AutoOptimizeIsEnabled = optimize.AutoOptimize;
                        ConvertJobViewModel.OptimizeValue = optimize.OptimizeValue;
                        ConvertJobViewModel.AutoColorIsEnabled = optimize.AutoColor;
                        ConvertJobViewModel.ColorValue = optimize.ColorValue;
                        ConvertJobViewModel.HDRIsEnabled = optimize.HDR;
                        break;
                    case ProfileLoader.RED_EYES redEyes:
                        ModulesViewModel.IsRedEyesEnabled = redEyes.Enabled;
                        break;
                    case ProfileLoader.REPAIR repair:
                        ModulesViewModel.IsRepairEnabled = repair.Enabled;
                        ConvertJobViewModel.ArtefactsValue = repair.ArtefactsValue;
                        ConvertJobViewModel.ArtefactsBlendingIntensity = repair.ArtefactsBlendingIntensity;
                        break;
                    case ProfileLoader.RESIZE resize:
                        ModulesViewModel.IsResizeEnabled = resize.Enabled;
                        // The stored sizes pass through the string properties, where CheckSize
                        // checks them. A Width or Height of 0 or less throws ArgumentException out
                        // of ApplyProfile, and the elements after it are not applied.
                        SelectedResizeType = resize.Type;
                        InterpolationIsEnabled = resize.Interpolation;
                        SelectedInterpolation = resize.InterpolationType;
                        IsResizeWithEnabled = resize.KeepProportions;
                        ResizeHeightString = resize.Height.ToString();
                        ResizeWidthString = resize.Width.ToString();
                        // Pushes the values into the job and marks a size as applied, whether or
                        // not the stored module is on.
                        ApplyResize();
                        break;
                    case ProfileLoader.ROTATE rotate:
                        ModulesViewModel.IsRotateEnabled = rotate.Enabled;
                        ConvertJobViewModel.RotateValue = rotate.Angle;
                        break;
                    case ProfileLoader.NEGATIVE negative:
                        ModulesViewModel.IsNegativeEnabled = negative.Enabled;
                        break;
                    case ProfileLoader.TILT_SHIFT tiltShift:
                        ModulesViewModel.IsTiltShiftEnabled = tiltShift.Enabled;
                        // Whole numbers from the profile become the job's doubles.
                        ConvertJobViewModel.TiltShiftBlurRadius = tiltShift.Blur;
                        ConvertJobViewModel.TiltShiftBorderSize = tiltShift.Decline;
                        break;
                    case ProfileLoader.EFFECT_BLACKWHITE blackWhite:
                        ModulesViewModel.IsBlackWhiteEffectsEnabled = blackWhite.Enabled;
                        // A name that matches no listed effect yields null, which leaves that
                        // module without an effect in the job.
                        SelectedBlackWhiteEffect = FindEffect(BlackWhiteEffects, blackWhite.Effect);
                        break;
                    case ProfileLoader.EFFECT_ANALOG analog:
                        ModulesViewModel.IsAnalogEffectsEnabled = analog.Enabled;
                        SelectedAnalogEffect = FindEffect(AnalogEffects, analog.Effect);
                        break;
                    case ProfileLoader.DISTORTION distortion:
                        ModulesViewModel.IsDistortionEnabled = distortion.Enabled;
                        SelectedDistortionEffect = FindEffect(DistortionEffects, distortion.Distortion);
                        ConvertJobViewModel.DistortionEffectIntensity = distortion.Strength;
                        break;
                    case ProfileLoader.BORDER border:
                        ModulesViewModel.IsBordersEnabled = border.Enabled;
                        SelectedBorderEffect = FindEffect(BorderEffects, border.Border);
                        break;
                    case ProfileLoader.OUTPUT_FORMAT outputFormat:
                        SettingsViewModel.SelectedOutputFormatIndex = outputFormat.Format;
                        // Checked after the index is set; for other formats the stored quality is
                        // not used.
                        if (SettingsViewModel.IsJpegFormatSelected)
                            SettingsViewModel.SelectedQuality = outputFormat.Quality;
                        break;
                }
            }
        }

        #endregion

        #region Resize

        private bool _interpolationIsEnabled = true;
        public bool InterpolationIsEnabled
        {
            get { return _interpolationIsEnabled; }
            set
            {
                _interpolationIsEnabled = value;
                OnPropertyChanged("InterpolationIsEnabled");
            }
        }

        private int _selectedInterpolation;
        /// <summary>
        /// The engine's interpolation, 0 to 6: linear, cubic B-spline, cubic Catmull-Rom, cubic
        /// B=0.5 C=0.3, Lanczos, Lanczos smooth, Lanczos antialias.
        /// </summary>
        public int SelectedInterpolation
        {
            get { return _selectedInterpolation; }
            set
            {
                _selectedInterpolation = value;
                OnPropertyChanged("SelectedInterpolation");
            }
        }

        private int _selectedResizeType;
        /// <summary>
        /// 0 percent, 1 pixels.
        /// </summary>
        public int SelectedResizeType
        {
            get { return _selectedResizeType; }
            set
            {
                _selectedResizeType = value;
                OnPropertyChanged("SelectedResizeType");
            }
        }

        private bool _isResizeWithEnabled = true;
        /// <summary>
        /// Whether a resize keeps the picture's proportions.
        /// </summary>
        public bool IsResizeWithEnabled
        {
            get { return _isResizeWithEnabled; }
            set
            {
                _isResizeWithEnabled = value;
                OnPropertyChanged("IsResizeWithEnabled");
            }
        }

        private string _resizeHeightString = "100";
        /// <summary>
        /// A text that is no number greater than 0 is refused with ArgumentException, which the
        /// binding shows as a validation error.
        /// </summary>
        public string ResizeHeightString
        {
            get { return _resizeHeightString; }
            set
            {
                // CheckSize throws before the field changes, so the stored text is always one that
                // passed.
                _resizeHeightString = CheckSize(value);
                OnPropertyChanged("ResizeHeightString");
            }
        }

        private string _resizeWidthString = "100";
        public string ResizeWidthString
        {
            get { return _resizeWidthString; }
            set
            {
                _resizeWidthString = CheckSize(value);
                OnPropertyChanged("ResizeWidthString");
            }
        }

        /// <summary>
        /// Parses with the current culture. "0", "-5" and "abc" throw; "150" passes and is kept
        /// exactly as typed.
        /// </summary>
        private static string CheckSize(string size)
        {
            double value;
            if (!double.TryParse(size, out value) || value <= 0)
                throw new ArgumentException("The size must be a number greater than 0.");
            return size;
        }

        #endregion

        #region Effects

        public ObservableCollection<NamedImageViewModel> BlackWhiteEffects { get; }

        public ObservableCollection<NamedImageViewModel> AnalogEffects { get; }

        public ObservableCollection<NamedImageViewModel> DistortionEffects { get; }

        public ObservableCollection<NamedImageViewModel> BorderEffects { get; }

        private bool _isBlackWhiteEffectsEnabled;
        public bool IsBlackWhiteEffectsEnabled
        {
            get { return _isBlackWhiteEffectsEnabled; }
            set
            {
                _isBlackWhiteEffectsEnabled = value;
                OnPropertyChanged("IsBlackWhiteEffectsEnabled");
                // Every effect switch and selection setter rewrites all four job effects from the
                // current state.
                UpdateJobEffects();
            }
        }

        private bool _isAnalogEffectsEnabled;
        public bool IsAnalogEffectsEnabled
        {
            get { return _isAnalogEffectsEnabled; }
            set
            {
                _isAnalogEffectsEnabled = value;
                OnPropertyChanged("IsAnalogEffectsEnabled");
                UpdateJobEffects();
            }
        }

        private bool _isDistortionEffectsEnabled;
        public bool IsDistortionEffectsEnabled
        {
            get { return _isDistortionEffectsEnabled; }
            set
            {
                _isDistortionEffectsEnabled = value;
                OnPropertyChanged("IsDistortionEffectsEnabled");
                UpdateJobEffects();
            }
        }

        private bool _isBorderEffectsEnabled;
        public bool IsBorderEffectsEnabled
        {
            get { return _isBorderEffectsEnabled; }
            set
            {
                _isBorderEffectsEnabled = value;
                OnPropertyChanged("IsBorderEffectsEnabled");
                UpdateJobEffects();
            }
        }

        private NamedImageViewModel _selectedBlackWhiteEffect;
        public NamedImageViewModel SelectedBlackWhiteEffect
        {
            get { return _selectedBlackWhiteEffect; }
            set
            {
                _selectedBlackWhiteEffect = value;
                OnPropertyChanged("SelectedBlackWhiteEffect");
                UpdateJobEffects();
            }
        }

        private NamedImageViewModel _selectedAnalogEffect;
        public NamedImageViewModel SelectedAnalogEffect
        {
            get { return _selectedAnalogEffect; }
            set
            {
                _selectedAnalogEffect = value;
                OnPropertyChanged("SelectedAnalogEffect");
                UpdateJobEffects();
            }
        }

        private NamedImageViewModel _selectedDistortionEffect;
        public NamedImageViewModel SelectedDistortionEffect
        {
            get { return _selectedDistortionEffect; }
            set
            {
                _selectedDistortionEffect = value;
                OnPropertyChanged("SelectedDistortionEffect");
                UpdateJobEffects();
            }
        }

        private NamedImageViewModel _selectedBorderEffect;
        public NamedImageViewModel SelectedBorderEffect
        {
            get { return _selectedBorderEffect; }
            set
            {
                _selectedBorderEffect = value;
                OnPropertyChanged("SelectedBorderEffect");
                UpdateJobEffects();
            }
        }

        private static ObservableCollection<NamedImageViewModel> CreateEffects(IP2EffectsViewModel.IP2EFFECTGROUP group)
        {
            // One entry per effect of the group, in the order GetEffects returns them.
            return new ObservableCollection<NamedImageViewModel>(
                IP2EffectsViewModel.GetEffects(group).Select(effect => new NamedImageViewModel { Effect = effect }));
        }

        private static NamedImageViewModel FindEffect(IEnumerable<NamedImageViewModel> effects, string effect)
        {
            // Compares each effect's text form with the stored name. The first match wins, and a
            // null or unknown name gives null.
            return effects.FirstOrDefault(named => named.Effect.Effect.ToString() == effect);
        }

        /// <summary>
        /// The job gets the chosen effect of each effect module that is on.
        /// </summary>
        private void UpdateJobEffects()
        {
            // Guards calls that come before the constructor has set ConvertJobViewModel.
            if (ConvertJobViewModel == null)
                return;
            // A module that is off, or on with nothing chosen, gives null and so no element. Only
            // a module that is on with a selection adds its effect.
            ConvertJobViewModel.BlackWhiteEffect = IsBlackWhiteEffectsEnabled ? SelectedBlackWhiteEffect?.Effect : null;
            ConvertJobViewModel.AnalogEffect = IsAnalogEffectsEnabled ? SelectedAnalogEffect?.Effect : null;
            ConvertJobViewModel.DistortionEffect = IsDistortionEffectsEnabled ? SelectedDistortionEffect?.Effect : null;
            ConvertJobViewModel.BorderEffect = IsBorderEffectsEnabled ? SelectedBorderEffect?.Effect : null;
        }

        #endregion

        #region Current picture

        /// <summary>
        /// A newly selected picture is decoded; the preview follows once it is loaded.
        /// </summary>
        private void ImagesViewModel_CurrentImageChanged(object sender, IP2ImageViewModel imageViewModel, string path)
        {
            // Only the loading starts here; the render waits for OnLoadingSucceeded.
            ImagesViewModel.LoadBitmap(imageViewModel);
        }

        private void ImagesViewModel_OnLoadingSucceeded(object sender, IP2ImageViewModel imageViewModel, string path)
        {
            // A load that finishes for a picture no longer current is ignored. RefreshCurrent
            // forces the render, since the fragment is often the same while the picture is new.
            if (imageViewModel == ImagesViewModel.CurrentImage)
            {
                ConvertJobViewModel.RefreshCurrent();
                mainWindow.ConvertView.ResetZoomScale(true);
            }
        }

        private void ImagesViewModel_OnTransformationSucceeded(object sender, IP2ImageViewModel imageViewModel, string path)
        {
            // The zoom reset is told whether resizing is switched on.
            mainWindow.ConvertView.ResetZoomScale(false, ConvertJobViewModel.IsResizeEnabled);
        }

        /// <summary>
        /// The progress and cancel events are raised without a null check, so they need a
        /// handler; nothing follows them here.
        /// </summary>
        private void ImagesViewModel_OnOperationProgressed(object sender, IP2ImageViewModel imageViewModel, float progress)
        {
        }

        private void ImagesViewModel_OnOperationEnded(object sender, IP2ImageViewModel imageViewModel, string path)
        {
        }

        #endregion

        #region Opening

        /// <summary>
        /// The loading window shows while pictures are opened.
        /// </summary>
        private void ImagesViewModel_OnExtractionStart(object sender, IList<IP2ImageViewModel> imagesViewModel)
        {
            // Each opening gets a new loader view model; its window is modeless and owned by the
            // main window.
            LoaderViewModel = new LoaderViewModel(imagesViewModel);
            new LoaderWindow { Owner = mainWindow, DataContext = LoaderViewModel }.Show();
        }

        private void ImagesViewModel_OnExtractionProgressed(object sender, IP2ImageViewModel imageViewModel, float progress)
        {
            // Relies on OnExtractionStart having run first, as LoaderViewModel is null before
            // that.
            LoaderViewModel.Current = imageViewModel;
        }

        private void ImagesViewModel_OnExtractionEnded(object sender, IList<IP2ImageViewModel> imagesViewModel)
        {
            // Both success and cancel end here.
            LoaderViewModel.Close();
            LoaderViewModel.IsVisible = false;
        }

        #endregion

        #region Saving

        /// <summary>
        /// The trial allows a limited number of saved pictures; past it the limitation screen
        /// shows and nothing is saved.
        /// </summary>
        private bool IsSavingAllowed()
        {
            if (mainWindow.IsSavingAllowed(1))
                return true;
            mainWindow.ShowLimitationScreen();
            return false;
        }

        private bool ImagesViewModel_OnApproveSaving(object sender, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, ref Uri DestinationPath, ref ImageFileFormat DestinationImageFormat)
        {
            // Only approves or refuses; the destination and format passed by reference stay as
            // given.
            return IsSavingAllowed();
        }

        private void ImagesViewModel_OnSaveSucceeded(object sender, IP2ImageViewModel imageViewModel, string path)
        {
            // Adds to CountExecutedPhotoJobs, as each converted picture of a batch does.
            SettingsViewModel.CountExecutedPhotoJobs += 1;
        }

        /// <summary>
        /// A picture to convert needs the trial's approval, which ends the whole conversion when
        /// it is refused, and is given its target file in the destination folder.
        /// </summary>
        private bool ImagesViewModel_OnBatchApprove(object sender, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, ref IFrameJob SuggestedJob, ref Uri DestinationPath, ref ImageFileFormat DestinationImageFormat)
        {
            if (!IsSavingAllowed())
            {
                // A refusal aborts the whole running operation, not only this picture.
                AbortCommand.Execute(null);
                return false;
            }
            // The destination comes in as the folder and goes out as the full target file. For
            // example, folder C:\Out and relative path Trips give C:\Out\Trips. That folder, the
            // file name, the extension from TargetFileFormatString and the filename extension
            // settings then go to TargetFile.Create.
            string folder = DestinationPath.LocalPath;
            if (imageViewModel.KeepOutputSubdirectorys && !string.IsNullOrEmpty(imageViewModel.RelativeFolderPath))
                folder = Path.Combine(folder, imageViewModel.RelativeFolderPath);
            DestinationPath = new Uri(TargetFile.Create(folder, imageViewModel.FileNameWithoutExtension, "." + ImagesViewModel.TargetFileFormatString,
                SettingsViewModel.ExtendFilenames, SettingsViewModel.ExtendFilenameString));
            return true;
        }

        /// <summary>
        /// The progress window opens with the conversion's first picture.
        /// </summary>
        private void ImagesViewModel_OnBatchProgressed(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, float progress)
        {
            // Only saving batches are shown; progress of other batch kinds returns here.
            if (batchType != IP2BatchType.SAVING)
                return;
            // The first progress of a batch opens the window. After that, IsVisible keeps later
            // events from opening another until CloseProgress clears it.
            if (!LoaderProgressViewModel.IsVisible)
            {
                LoaderProgressViewModel.ImageViewModels = new ObservableCollection<IP2ImageViewModel>(imagesViewModel);
                LoaderProgressViewModel.Path = ImagesViewModel.SaveDir;
                LoaderProgressViewModel.IsVisible = true;
                new LoaderProgressWindow { Owner = mainWindow, DataContext = LoaderProgressViewModel }.Show();
            }
            LoaderProgressViewModel.Current = imageViewModel;
            LoaderProgressViewModel.CurrentFileName = imageViewModel.FileName;
            LoaderProgressViewModel.Progress = progress;
        }

        private void ImagesViewModel_OnBatchOverallProgressed(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, float progress)
        {
            // Only a saving batch updates the overall progress.
            if (batchType == IP2BatchType.SAVING)
                LoaderProgressViewModel.TotalProgress = progress;
        }

        /// <summary>
        /// A converted picture counts for the trial and, when wanted, gets its original's dates.
        /// </summary>
        private void ImagesViewModel_OnBatchItemSucceeded(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, Uri targetPath)
        {
            if (batchType != IP2BatchType.SAVING)
                return;
            SettingsViewModel.CountExecutedPhotoJobs += 1;
            LoaderProgressViewModel.Output = targetPath.LocalPath;
            // The creation and last-write times are copied from the original to the new file,
            // which already exists at this point.
            if (SettingsViewModel.KeepOriginalCreatedDate)
            {
                File.SetCreationTime(targetPath.LocalPath, File.GetCreationTime(imageViewModel.File.LocalPath));
                File.SetLastWriteTime(targetPath.LocalPath, File.GetLastWriteTime(imageViewModel.File.LocalPath));
            }
        }

        /// <summary>
        /// At the end of a conversion the progress window closes, the end sound plays and, when
        /// asked for, the computer shuts down.
        /// </summary>
        private void ImagesViewModel_OnBatchSucceeded(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel)
        {
            if (batchType != IP2BatchType.SAVING)
                return;
            CloseProgress();
            if (SettingsViewModel.ConvertEndSound)
                SystemSounds.Asterisk.Play();
            if (LoaderProgressViewModel.ShutdownAfterConvert)
                Process.Start("shutdown", "/s /t 60");
        }

        private void ImagesViewModel_OnBatchCanceled(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel)
        {
            // A cancelled conversion closes the window with no sound and no shutdown.
            if (batchType == IP2BatchType.SAVING)
                CloseProgress();
        }

        private void CloseProgress()
        {
            // Clearing IsVisible lets the next batch open a new window, and the emptied list drops
            // the old pictures.
            LoaderProgressViewModel.Close();
            LoaderProgressViewModel.IsVisible = false;
            LoaderProgressViewModel.ImageViewModels = new ObservableCollection<IP2ImageViewModel>();
        }

        #endregion

        #region Errors and messages

        /// <summary>
        /// Asks whether to go on with the next picture; true stops the batch.
        /// </summary>
        private bool ImagesViewModel_OnBatchError(object sender, IP2BatchType batchType, IList<IP2ImageViewModel> imagesViewModel, IP2ImageViewModel imageViewModel, IP2ErrorInformation error, SafeDispatcher dispatcher)
        {
            // The translated text takes the file name and the exception's message as its two
            // arguments.
            string message = string.Format(TranslationManager.Instance.GetString("IDS_MSG_Q2_PICTURE_FAILED_CONTINUE"), imageViewModel.FileName, error.ex.Message);
            // Any answer but Yes, including closing the window, stops the batch.
            return ShowMessage(message, MessageBoxButton.YesNo, MessageBoxImage.Warning) != true;
        }

        private void ImagesViewModel_OnError(object sender, IP2ErrorInformation error, SafeDispatcher dispatcher)
        {
            // Without a picture the general text is used; otherwise the picture's name goes into
            // the text as well.
            string message = error.imageViewModel == null
                ? string.Format(TranslationManager.Instance.GetString("IDS_MSG_E1_ERROR"), error.ex.Message)
                : string.Format(TranslationManager.Instance.GetString("IDS_MSG_E2_PICTURE_FAILED"), error.imageViewModel.FileName, error.ex.Message);
            // Traced with the error's code as the event id before the message shows.
            AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Error, (int)error.error, message);
            ShowMessage(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private MessageBoxResult ImagesViewModel_OnShowMessageBox(object sender, string messageBoxText, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            bool? answer = ShowMessage(messageBoxText, button, icon);
            // For OK and OKCancel the answer maps to OK or Cancel, and for other buttons to Yes or
            // No, so a Cancel of YesNoCancel comes back as No. defaultResult and options are not
            // used.
            if (button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel)
                return answer == true ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            return answer == true ? MessageBoxResult.Yes : MessageBoxResult.No;
        }

        private bool? ShowMessage(string message, MessageBoxButton button, MessageBoxImage icon)
        {
            // Modal and owned by the main window; the result is the window's dialog result.
            return new MessageWindow(message, button, icon) { Owner = mainWindow }.ShowDialog();
        }

        #endregion
    }
}
