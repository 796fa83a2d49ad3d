/*
 * Backs the profile editor, which removes the selected profile, stores a name as the default
 * preset and saves the current processing settings as a new named profile. Each action is a
 * RelayCommand created on first read, and the remove and set-default checks enable their commands
 * only for a non-empty SelectedProfile. Saving opens a modal name dialog bound to this object, so
 * the typed name arrives in InputStringName, then gathers every module's state from the shared
 * main view model into a profile container and passes it to ProfileLoader. After a delete or a
 * save, MainVM.Profiles is set to null.
 */
using PhotoMizer3.Utils;
using PhotoMizer3.View;
using System;
using System.Windows;
using System.Windows.Input;

namespace PhotoMizer3.ViewModel
{
    class ProfileEditorViewModel : BaseViewModel
    {
        /// <summary>
        /// Receives the profile name typed into the InputStringView dialog, whose DataContext is
        /// this view model.
        /// </summary>
        private string _inputStringName = null;

        /// <summary>
        /// Profile chosen in the editor; a null or empty value disables the remove and set-default
        /// commands.
        /// </summary>
        private string _selectedProfile = null;

        private ICommand _removeCommand = null;
        private ICommand _setDefaultCommand = null;
        private ICommand _saveCurrentCommand = null;

        public ProfileEditorViewModel()
            : base()
        {
        }

        /// <summary>
        /// Reads the static MainViewModel.MainVM on every access instead of keeping a copy, so each
        /// use depends on that static being set at that moment.
        /// </summary>
        public MainViewModel MainVM
        {
            get { return MainViewModel.MainVM; }
        }

        public IP2ViewModel.IP2ImagesViewModel ImagesViewModel
        {
            get { return this.MainVM.ImagesViewModel; }
        }

        public string InputStringName
        {
            get { return _inputStringName; }
            set
            {
                _inputStringName = value;
                OnPropertyChanged("InputStringName");
            }
        }

        public string SelectedProfile
        {
            get { return _selectedProfile; }
            set
            {
                _selectedProfile = value;
                OnPropertyChanged("SelectedProfile");
            }
        }

        /// <summary>
        /// Created once on first read and then reused, so every binding sees the same command
        /// instance; the save and set-default commands follow the same pattern.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                    _removeCommand = new RelayCommand(param => this.ExecuteRemoveCommand(param), param => this.CanExecuteRemoveCommand(param));
                return _removeCommand;
            }
        }

        /// <summary>
        /// Deletes by SelectedProfile rather than by the command parameter; CanExecuteRemoveCommand
        /// returns false while that name is null or empty.
        /// </summary>
        private void ExecuteRemoveCommand(object parameter)
        {
            ProfileLoader.Instance.DeleteProfile(this.SelectedProfile);
            this.MainVM.Profiles = null;
        }

        private bool CanExecuteRemoveCommand(object parameter)
        {
            if (this.SelectedProfile != null && this.SelectedProfile.Length > 0)
                return true;
            return false;
        }


        public ICommand SetDefaultCommand
        {
            get
            {
                if (_setDefaultCommand == null)
                    _setDefaultCommand = new RelayCommand(param => this.ExecuteSetDefaultCommand(param), param => this.CanExecuteSetDefaultCommand(param));
                return _setDefaultCommand;
            }
        }

        /// <summary>
        /// Unlike removal, this takes the name from the command parameter, not from
        /// SelectedProfile, and ignores any parameter that is not a string, including null, even
        /// though its can-execute check looks only at SelectedProfile.
        /// </summary>
        private void ExecuteSetDefaultCommand(object parameter)
        {
            if (parameter is String)
                PhotoMizer3.Properties.Settings.Default.SettingsDefaultPreset = (String)parameter;
        }

        private bool CanExecuteSetDefaultCommand(object parameter)
        {
            if (this.SelectedProfile != null && this.SelectedProfile.Length > 0)
                return true;
            return false;
        }


        public ICommand SaveCurrentCommand
        {
            get
            {
                if (_saveCurrentCommand == null)
                    _saveCurrentCommand = new RelayCommand(param => this.ExecuteSaveCurrentCommand(param), param => this.CanExecuteSaveCurrentCommand(param));
                return _saveCurrentCommand;
            }
        }

        /// <summary>
        /// Nothing is saved when the dialog is cancelled, when the typed name is empty, or when
        /// ProfileLoader already has a profile with that name.
        /// </summary>
        private void ExecuteSaveCurrentCommand(object parameter)
        {
            Window inputStringView = new InputStringView();
            inputStringView.Owner = Application.Current.MainWindow;
            inputStringView.DataContext = this;
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (inputStringView.ShowDialog() == true)
            {
                if (InputStringName != null && InputStringName.Length > 0 &&
                    !ProfileLoader.Instance.ProfileExists(InputStringName))
                {
                    // The settings snapshot is taken only after the name has passed every check,
                    // so a rejected name reads nothing from the main view model.
                    ProfileLoader.PROFILE_ELEMENT_CONTAINER settings = this.CreateProfileElementContainerOnExistingSettings();
                    ProfileLoader.Instance.SaveProfile(InputStringName, settings);
                    this.MainVM.Profiles = null;
                }
            }
        }

        private bool CanExecuteSaveCurrentCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Builds a snapshot of the current UI state: one element per module, each with its Enabled
        /// flag from ModulesViewModel and its parameters from ConvertJobViewModel, MainVM or
        /// SettingsViewModel, plus the output format. Each call returns a new container, and
        /// nothing is written back to the view models.
        /// </summary>
        public ProfileLoader.PROFILE_ELEMENT_CONTAINER CreateProfileElementContainerOnExistingSettings()
        {
            ProfileLoader.PROFILE_ELEMENT_CONTAINER settings = new ProfileLoader.PROFILE_ELEMENT_CONTAINER();

            ProfileLoader.OPTIMIZE optimize = new ProfileLoader.OPTIMIZE();
            optimize.Enabled = this.MainVM.ModulesViewModel.IsOptimizeEnabled;
            optimize.AutoOptimize = this.MainVM.ConvertJobViewModel.AutoOptimizeIsEnabled;
            optimize.OptimizeValue = this.MainVM.ConvertJobViewModel.OptimizeValue;
            optimize.AutoColor = this.MainVM.ConvertJobViewModel.AutoColorIsEnabled;
            optimize.ColorValue = this.MainVM.ConvertJobViewModel.ColorValue;
            optimize.HDR = this.MainVM.ConvertJobViewModel.HDRIsEnabled;

            ProfileLoader.RED_EYES red_eyes = new ProfileLoader.RED_EYES();
            red_eyes.Enabled = this.MainVM.ModulesViewModel.IsRedEyesEnabled;

            ProfileLoader.REPAIR repair = new ProfileLoader.REPAIR();
            repair.Enabled = this.MainVM.ModulesViewModel.IsRepairEnabled;
            repair.ArtefactsValue = this.MainVM.ConvertJobViewModel.ArtefactsValue;
            repair.ArtefactsBlendingIntensity = this.MainVM.ConvertJobViewModel.ArtefactsBlendingIntensity;

            ProfileLoader.RESIZE resize = new ProfileLoader.RESIZE();
            resize.Enabled = this.MainVM.ModulesViewModel.IsResizeEnabled;
            resize.Type = this.MainVM.SelectedResizeType;
            resize.Interpolation = this.MainVM.InterpolationIsEnabled;
            resize.InterpolationType = this.MainVM.ConvertJobViewModel.ResizeInterpolation;
            resize.KeepProportions = this.MainVM.IsResizeWithEnabled;
            // double.Parse uses the current culture and throws on text that is not a number, such
            // as an empty string; nothing in this method catches it, so the exception leaves the
            // save command.
            resize.Height = double.Parse(MainVM.ResizeHeightString);
            resize.Width = double.Parse(MainVM.ResizeWidthString);

            ProfileLoader.ROTATE rotate = new ProfileLoader.ROTATE();
            rotate.Enabled = this.MainVM.ModulesViewModel.IsRotateEnabled;
            rotate.Angle = this.MainVM.ConvertJobViewModel.RotateValue;

            ProfileLoader.NEGATIVE negative = new ProfileLoader.NEGATIVE();
            negative.Enabled = this.MainVM.ModulesViewModel.IsNegativeEnabled;

            ProfileLoader.TILT_SHIFT tilt_shift = new ProfileLoader.TILT_SHIFT();
            tilt_shift.Enabled = this.MainVM.ModulesViewModel.IsTiltShiftEnabled;
            // The explicit int casts drop any fractional part of the blur radius and border size,
            // so for example 12.7 is stored as 12.
            tilt_shift.Blur = (int)this.MainVM.ConvertJobViewModel.TiltShiftBlurRadius;
            tilt_shift.Decline = (int)this.MainVM.ConvertJobViewModel.TiltShiftBorderSize;

            ProfileLoader.EFFECT_BLACKWHITE blackwhite = new ProfileLoader.EFFECT_BLACKWHITE();
            blackwhite.Enabled = this.MainVM.ModulesViewModel.IsBlackWhiteEffectsEnabled;
            // Each effect choice is stored as the string form of the selected item's Effect.Effect
            // value, or as null when nothing is selected; Enabled is saved separately, so a module
            // can be stored as enabled with a null effect.
            blackwhite.Effect = this.MainVM.SelectedBlackWhiteEffect != null ? this.MainVM.SelectedBlackWhiteEffect.Effect.Effect.ToString() : null;

            ProfileLoader.EFFECT_ANALOG analog = new ProfileLoader.EFFECT_ANALOG();
            analog.Enabled = this.MainVM.ModulesViewModel.IsAnalogEffectsEnabled;
            analog.Effect = this.MainVM.SelectedAnalogEffect != null ? this.MainVM.SelectedAnalogEffect.Effect.Effect.ToString() : null;

            ProfileLoader.DISTORTION distortion = new ProfileLoader.DISTORTION();
            distortion.Enabled = this.MainVM.ModulesViewModel.IsDistortionEnabled;
            distortion.Distortion = this.MainVM.SelectedDistortionEffect != null ? this.MainVM.SelectedDistortionEffect.Effect.Effect.ToString() : null;
            distortion.Strength = this.MainVM.ConvertJobViewModel.DistortionEffectIntensity;

            ProfileLoader.BORDER border = new ProfileLoader.BORDER();
            border.Enabled = this.MainVM.ModulesViewModel.IsBordersEnabled;
            border.Border = this.MainVM.SelectedBorderEffect != null ? this.MainVM.SelectedBorderEffect.Effect.Effect.ToString() : null;

            ProfileLoader.OUTPUT_FORMAT format = new ProfileLoader.OUTPUT_FORMAT();
            format.Format = this.MainVM.SettingsViewModel.SelectedOutputFormatIndex;
            // Indices 0 and 5 are JPG and JXR in SettingsViewModel's OutputFormats list; for any
            // other format Quality keeps the value the new OUTPUT_FORMAT object already had.
            format.Quality = format.Format == 0 || format.Format == 5 ? this.MainVM.SettingsViewModel.SelectedQuality : format.Quality;

            // The elements are appended in this fixed order, output format last.
            settings.Elements.Add(optimize);
            settings.Elements.Add(red_eyes);
            settings.Elements.Add(repair);
            settings.Elements.Add(resize);
            settings.Elements.Add(rotate);
            settings.Elements.Add(negative);
            settings.Elements.Add(tilt_shift);
            settings.Elements.Add(blackwhite);
            settings.Elements.Add(analog);
            settings.Elements.Add(distortion);
            settings.Elements.Add(border);
            settings.Elements.Add(format);

            return settings;
        }

    }
}
