/*
 * Exposes the photo-processing modules to WPF bindings: for each module it holds whether its panel
 * is expanded, whether it is visible and whether it is enabled, and it builds a localized one-line
 * summary of the active modules. Most enabled flags are not stored here but passed through to the
 * job view model or the main view model, and the getters read them back from there. Expanded and
 * enabled states are read from application settings as semicolon-separated booleans at
 * construction and written back in the same order when the main window closes. Any property change
 * on this object, the job view model or the settings view model raises a change for EffectsString,
 * so bound controls re-read the summary built by ToString.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Ralbevel.ApplicationAssembly;
using Ralbevel.Localization;
using IP2ViewModel;
using PhotoMizer3.Properties;

namespace PhotoMizer3.ViewModel
{
    /// <summary>
    /// Each module has the same trio of members (an expanded flag, a visibility and an enabled
    /// flag); adding a module means touching Init, MainWindow_Closing, the visibility and expand
    /// methods and ToString, and keeping one index order across them.
    /// </summary>
    internal class ModulesViewModel : BaseViewModel
    {
        /// <summary>
        /// Captured once from the singleton in the constructor; SetModuleVisibility and
        /// ShowLicenseOverview query licensing through it.
        /// </summary>
        private SyreFenAssembly appAssembly;

        private bool _optimizeExpanded;
        public Visibility _optimizeVisibility;

        private bool _redEyesExpanded;
        public Visibility _redEyesVisibility;

        private bool _repairExpanded;
        public Visibility _repairVisibility;

        private bool _resizeExpanded;
        public Visibility _resizeVisibility;

        private bool _rotateExpanded;
        public Visibility _rotateVisibility;

        private bool _negativeExpanded;
        public Visibility _negativeVisibility;
        
        private bool _tiltShiftExpanded;
        public Visibility _tiltShiftVisibility;

        private bool _blackWhiteEffectsExpanded;
        public Visibility _blackWhiteEffectsVisibility;

        private bool _analogEffectsExpanded;
        public Visibility _analogEffectsVisibility;

        private bool _distortionExpanded;
        public Visibility _distortionVisibility;

        private bool _bordersExpanded;
        public Visibility _bordersVisibility;

		private bool _outputFormatExpanded;

        private bool _isRedEyesEnabled;
        private bool _isBatchModulsEnabled;

		/// <summary>
		/// Reads true only while the constructor runs, because the field starts true and the
		/// constructor clears it after Init; once construction has finished it stays false unless
		/// set again.
		/// </summary>
		public bool SkipLicenseDialog
		{
			get { return _bSkipLicenseDialog; }
			set { _bSkipLicenseDialog = value; }
		}

		private bool _bSkipLicenseDialog = true;


		#region Constructor

		/// <summary>
		/// Requires MainViewModel.MainVM with its SettingsViewModel and ConvertJobViewModel, and
		/// Application.Current.MainWindow, to exist already, since all of them are dereferenced
		/// here. The handlers are attached before Init, so every setter Init calls already raises
		/// the EffectsString refresh.
		/// </summary>
		public ModulesViewModel()
        {
            appAssembly = SyreFenAssembly.Instance;

            PropertyChanged += ModulesViewModel_PropertyChanged;
            JobViewModel.PropertyChanged += JobViewModel_PropertyChanged;
            MainVM.SettingsViewModel.PropertyChanged += SettingsViewModel_PropertyChanged;
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            Init();

			_bSkipLicenseDialog = false;
		}

		#endregion




		#region Vorbelegen der Module

		private void Init()
        {
            // RemoveEmptyEntries drops empty pieces, so "True;;False" yields two entries rather
            // than three. Fewer than eleven entries throws an IndexOutOfRangeException, and a
            // piece that is not "True" or "False" (case-insensitive, surrounding whitespace
            // allowed) throws a FormatException from bool.Parse.
            var expandedStr = Settings.Default.SettingsModulesExpanded.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            var outputExpanded = false;

            OptimizeExpanded = bool.Parse(expandedStr[0].ToString());
            RedEyesExpanded = bool.Parse(expandedStr[1].ToString());
            RepairExpanded = bool.Parse(expandedStr[2].ToString());
            ResizeExpanded = bool.Parse(expandedStr[3].ToString());
            RotateExpanded = bool.Parse(expandedStr[4].ToString());
            NegativeExpanded = bool.Parse(expandedStr[5].ToString());
            TiltShiftExpanded = bool.Parse(expandedStr[6].ToString());
            BlackWhiteEffectsExpanded = bool.Parse(expandedStr[7].ToString());
            AnalogEffectsExpanded = bool.Parse(expandedStr[8].ToString());
            DistortionExpanded = bool.Parse(expandedStr[9].ToString());
            BordersExpanded = bool.Parse(expandedStr[10].ToString());
            // The twelfth entry, for the output format panel, is optional: an eleven-entry string
            // leaves it false, and an unparsable value also leaves it false because TryParse sets
            // its out argument to false on failure.
            if (expandedStr.Count() > 11)
                bool.TryParse(expandedStr[11].ToString(), out outputExpanded);
            OutputFormatExpanded = outputExpanded;

			// Enabled states are restored only once the program has run before; on a first run the
			// defaults held by the job and main view models stay in place. Each enabled setter
			// also applies the auto-expand rule, so with AutoExpandModules on, all eleven expanded
			// flags just restored are reset to false here (the output format flag is untouched).
			if (Settings.Default.CountProgramRuns > 0)
            {
                var enabledStr = Settings.Default.SettingsModulesEnabled.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                IsOptimizeEnabled = bool.Parse(enabledStr[0].ToString());
                IsRedEyesEnabled = bool.Parse(enabledStr[1].ToString());
                IsRepairEnabled = bool.Parse(enabledStr[2].ToString());
                IsResizeEnabled = bool.Parse(enabledStr[3].ToString());
                IsRotateEnabled = bool.Parse(enabledStr[4].ToString());
                IsNegativeEnabled = bool.Parse(enabledStr[5].ToString());
                IsTiltShiftEnabled = bool.Parse(enabledStr[6].ToString());
                IsBlackWhiteEffectsEnabled = bool.Parse(enabledStr[7].ToString());
                IsAnalogEffectsEnabled = bool.Parse(enabledStr[8].ToString());
                IsDistortionEnabled = bool.Parse(enabledStr[9].ToString());
                IsBordersEnabled = bool.Parse(enabledStr[10].ToString());
            }
		}
        #endregion

        #region Sichtbarkeiten setzen
        /// <summary>
        /// The Conditional attribute makes the compiler drop every call to this method unless
        /// SHOW_ONLY_LICENSED_MODULES is defined where the call is compiled. Each block shows a
        /// group of modules when its package feature is available or at least one SavePhoto run
        /// remains; otherwise it collapses the group and disables its modules, so a hidden module
        /// cannot stay active in the job.
        /// </summary>
        [Conditional("SHOW_ONLY_LICENSED_MODULES")]
        public void SetModuleVisibility()
        {
            var app = appAssembly;
            if (app.IsFeatureAvailable("OptimizePackage") || app.GetFeatureRunsAvailable("SavePhoto") > 0)
            {
                OptimizeVisibility = Visibility.Visible;
                NegativeVisibility = Visibility.Visible;
            }
            else
            {
                OptimizeVisibility = Visibility.Collapsed;
                NegativeVisibility = Visibility.Collapsed;

                IsOptimizeEnabled = false;
                IsNegativeEnabled = false;
            }

            if (app.IsFeatureAvailable("BasicPackage") || app.GetFeatureRunsAvailable("SavePhoto") > 0)
            {
                RedEyesVisibility = Visibility.Visible;
                RotateVisibility = Visibility.Visible;
            }
            else
            {
                RedEyesVisibility = Visibility.Collapsed;
                RotateVisibility = Visibility.Collapsed;

                IsRedEyesEnabled = false;
                IsRotateEnabled = false;
            }

            if (app.IsFeatureAvailable("RepairPackage") || app.GetFeatureRunsAvailable("SavePhoto") > 0)
            {
                RepairVisibility = Visibility.Visible;
            }
            else
            {
                RepairVisibility = Visibility.Collapsed;
                IsRepairEnabled = false;
            }

            if (app.IsFeatureAvailable("ResizePackage") || app.GetFeatureRunsAvailable("SavePhoto") > 0)
            {
                ResizeVisibility = Visibility.Visible;
            }
            else
            {
                ResizeVisibility = Visibility.Collapsed;
                IsResizeEnabled = false;
            }            
			
			if (app.IsFeatureAvailable("TiltShiftPackage") || app.GetFeatureRunsAvailable("SavePhoto") > 0)
			{
				TiltShiftVisibility = Visibility.Visible;
			}
			else
			{
				TiltShiftVisibility = Visibility.Collapsed;
				IsTiltShiftEnabled = false;
			}

			if (app.IsFeatureAvailable("RetroPackage") || app.GetFeatureRunsAvailable("SavePhoto") > 0)
			{
				BlackWhiteEffectsVisibility = Visibility.Visible;
				AnalogEffectsVisibility = Visibility.Visible;
				DistortionVisibility = Visibility.Visible;
				BordersVisibility = Visibility.Visible;
			}
			else
			{
				BlackWhiteEffectsVisibility = Visibility.Collapsed;
				AnalogEffectsVisibility = Visibility.Collapsed;
				DistortionVisibility = Visibility.Collapsed;
				BordersVisibility = Visibility.Collapsed;

				IsBlackWhiteEffectsEnabled = false;
				IsAnalogEffectsEnabled = false;
				IsDistortionEnabled = false;
				IsBordersEnabled = false;
			}
		}
        #endregion


        #region Einstellungen beim Schließen speichern

		/// <summary>
		/// Writes both lists in the exact index order Init reads them (optimize, red eyes, repair,
		/// resize, rotate, negative, tilt-shift, black-white, analog, distortion, borders, then
		/// output format for the expanded list only). bool.ToString yields "True" or "False", which
		/// bool.Parse accepts on the next start, for example
		/// "True;False;False;True;False;False;False;False;False;False;False;True".
		/// </summary>
		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			var expandedStr = OptimizeExpanded.ToString() + ";" + RedEyesExpanded + ";" + RepairExpanded +
							  ";" + ResizeExpanded + ";" + RotateExpanded + ";" + NegativeExpanded + ";" + TiltShiftExpanded +
							  ";" + BlackWhiteEffectsExpanded + ";" + AnalogEffectsExpanded + ";" + DistortionExpanded + ";" +
							  BordersExpanded + ";" + OutputFormatExpanded;

			var enabledStr = IsOptimizeEnabled.ToString() + ";" + IsRedEyesEnabled + ";" + IsRepairEnabled +
							 ";" + IsResizeEnabled + ";" + IsRotateEnabled + ";" + IsNegativeEnabled + ";" + IsTiltShiftEnabled +
							 ";" + IsBlackWhiteEffectsEnabled + ";" + IsAnalogEffectsEnabled + ";" + IsDistortionEnabled + ";" +
							 IsBordersEnabled ;

			Settings.Default.SettingsModulesExpanded = expandedStr;
			Settings.Default.SettingsModulesEnabled = enabledStr;
			Settings.Default.Save();

		}

		#endregion
       

        #region Ereignisbehandlung
		/// <summary>
		/// Detaches itself while refreshing and reattaches afterwards, so any change on the
		/// settings view model ends in exactly one EffectsString notification from this object.
		/// </summary>
		private void SettingsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			MainVM.SettingsViewModel.PropertyChanged -= SettingsViewModel_PropertyChanged;
			ExecutePropertyChanged();
			MainVM.SettingsViewModel.PropertyChanged += SettingsViewModel_PropertyChanged;
		}

		/// <summary>
		/// Same detach, refresh and reattach pattern for the job view model, whose parameter values
		/// (strengths, angles, radii) appear in the summary text.
		/// </summary>
		private void JobViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            JobViewModel.PropertyChanged -= JobViewModel_PropertyChanged;
            ExecutePropertyChanged();
            JobViewModel.PropertyChanged += JobViewModel_PropertyChanged;
        }


        /// <summary>
        /// ExecutePropertyChanged raises PropertyChanged on this very object, which would call this
        /// handler again without end; detaching first stops that recursion while still sending one
        /// EffectsString notification per change.
        /// </summary>
        private void ModulesViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged -= ModulesViewModel_PropertyChanged;
            ExecutePropertyChanged();
            PropertyChanged += ModulesViewModel_PropertyChanged;
        }
        #endregion

        #region Zeichnen des ModuleviewModel neu anstossen
        /// <summary>
        /// Raising a change for EffectsString makes bindings call its getter, which rebuilds the
        /// text through ToString.
        /// </summary>
        public void ExecutePropertyChanged()
        {
            OnPropertyChanged("EffectsString");
        }
        #endregion

        #region benötigte Properties
        /// <summary>
        /// Shortcuts into the shared main view model; each access goes through MainViewModel.MainVM
        /// and is not cached here.
        /// </summary>
        public MainViewModel MainVM { get { return MainViewModel.MainVM; } }
		public IP2ImagesViewModel ImagesViewModel { get { return MainVM.ImagesViewModel; } }

		/// <summary>
		/// Plain alias of JobViewModel, so both names always refer to the main view model's convert
		/// job.
		/// </summary>
		public IP2JobViewModel ConvertJobViewModel { get { return JobViewModel;} }
		public IP2JobViewModel JobViewModel { get { return MainVM.ConvertJobViewModel; } }

        public bool OptimizeExpanded
        {
			get { return _optimizeExpanded; }
            set { _optimizeExpanded = value; OnPropertyChanged("OptimizeExpanded"); }
        }
        public Visibility OptimizeVisibility
        {
            get { return _optimizeVisibility; }
            set { _optimizeVisibility = value; OnPropertyChanged("OptimizeVisibility"); }
        }

        public bool RedEyesExpanded
        {
			get { return _redEyesExpanded; }
            set { _redEyesExpanded = value; OnPropertyChanged("RedEyesExpanded"); }
        }
        public Visibility RedEyesVisibility
        {
            get { return _redEyesVisibility; }
            set { _redEyesVisibility = value; OnPropertyChanged("RedEyesVisibility"); }
        }

        public bool RepairExpanded
        {
			get { return _repairExpanded; }
            set { _repairExpanded = value; OnPropertyChanged("RepairExpanded"); }
        }
        public Visibility RepairVisibility
        {
            get { return _repairVisibility; }
            set { _repairVisibility = value; OnPropertyChanged("RepairVisibility"); }
        }

        public bool ResizeExpanded
        {
			get { return _resizeExpanded; }
            set { _resizeExpanded = value; OnPropertyChanged("ResizeExpanded"); }
        }
        public Visibility ResizeVisibility
        {
            get { return _resizeVisibility; }
            set { _resizeVisibility = value; OnPropertyChanged("ResizeVisibility"); }
        }

        public bool RotateExpanded
        {
			get { return _rotateExpanded; }
            set { _rotateExpanded = value; OnPropertyChanged("RotateExpanded"); }
        }
        public Visibility RotateVisibility
        {
            get { return _rotateVisibility; }
            set { _rotateVisibility = value; OnPropertyChanged("RotateVisibility"); }
        }

        public bool NegativeExpanded
        {
			get { return _negativeExpanded; }
            set { _negativeExpanded = value; OnPropertyChanged("NegativeExpanded"); }
        }
        public Visibility NegativeVisibility
        {
            get { return _negativeVisibility; }
            set { _negativeVisibility = value; OnPropertyChanged("NegativeVisibility"); }
        }

        public bool TiltShiftExpanded
        {
            get { return _tiltShiftExpanded; }
            set { _tiltShiftExpanded = value; OnPropertyChanged("TiltShiftExpanded"); }
        }
        public Visibility TiltShiftVisibility
        {
            get { return _tiltShiftVisibility; }
            set { _tiltShiftVisibility = value; OnPropertyChanged("TiltShiftVisibility"); }
        }

        public bool BlackWhiteEffectsExpanded
        {
            get { return _blackWhiteEffectsExpanded; }
            set { _blackWhiteEffectsExpanded = value; OnPropertyChanged("BlackWhiteEffectsExpanded"); }
        }
        public Visibility BlackWhiteEffectsVisibility
        {
            get { return _blackWhiteEffectsVisibility; }
            set { _blackWhiteEffectsVisibility = value; OnPropertyChanged("BlackWhiteEffectsVisibility"); }
        }

        public bool AnalogEffectsExpanded
        {
            get { return _analogEffectsExpanded; }
            set { _analogEffectsExpanded = value; OnPropertyChanged("AnalogEffectsExpanded"); }
        }
        public Visibility AnalogEffectsVisibility
        {
            get { return _analogEffectsVisibility; }
            set { _analogEffectsVisibility = value; OnPropertyChanged("AnalogEffectsVisibility"); }
        }

        public bool DistortionExpanded
        {
            get { return _distortionExpanded; }
            set { _distortionExpanded = value; OnPropertyChanged("DistortionExpanded"); }
        }
        public Visibility DistortionVisibility
        {
            get { return _distortionVisibility; }
            set { _distortionVisibility = value; OnPropertyChanged("DistortionVisibility"); }
        }

        public bool BordersExpanded
        {
            get { return _bordersExpanded; }
            set { _bordersExpanded = value; OnPropertyChanged("BordersExpanded"); }
        }
        public Visibility BordersVisibility
        {
            get { return _bordersVisibility; }
            set { _bordersVisibility = value; OnPropertyChanged("BordersVisibility"); }
		}

		public bool OutputFormatExpanded
		{
			get { return _outputFormatExpanded; }
			set { _outputFormatExpanded = value; OnPropertyChanged("OutputFormatExpanded"); }
		}

		#endregion



		#region Modulewechsel

		/// <summary>
		/// The enabled state lives in the job view model. After setting it, the expanded flag
		/// becomes false when AutoExpandModules is on and is left as it was when it is off; for
		/// example, on with an expanded panel gives !true &amp;&amp; true = false. The same rule
		/// follows in every enabled setter below.
		/// </summary>
		public bool IsOptimizeEnabled
        {
			get { return JobViewModel.OptimizeIsEnabled; }
            set
            {
                JobViewModel.OptimizeIsEnabled = value;
                OnPropertyChanged("IsOptimizeEnabled");
                OptimizeExpanded = !MainVM.SettingsViewModel.AutoExpandModules && OptimizeExpanded;
            }
        }

        /// <summary>
        /// Unlike the other modules, the getter returns this object's own field, while the setter
        /// also writes the value through to the job view model; a change made directly on the job
        /// view model is therefore not seen here.
        /// </summary>
        public bool IsRedEyesEnabled
        {
            get { return _isRedEyesEnabled; }
            set
            {
                _isRedEyesEnabled = value;
				JobViewModel.RedEyesIsEnabled = value;
                OnPropertyChanged("IsRedEyesEnabled");
                RedEyesExpanded = !MainVM.SettingsViewModel.AutoExpandModules && RedEyesExpanded;
            }
        }

        /// <summary>
        /// One switch drives two job flags, repair and artefact removal; the getter reports only
        /// the repair flag.
        /// </summary>
        public bool IsRepairEnabled
        {
			get { return JobViewModel.RepairIsEnabled; }
            set
            {
                JobViewModel.RepairIsEnabled = value;
				JobViewModel.ArtefactsIsEnabled = value;
                OnPropertyChanged("IsRepairEnabled");
                RepairExpanded = !MainVM.SettingsViewModel.AutoExpandModules && RepairExpanded;
            }
        }

        public bool IsResizeEnabled
        {
			get { return JobViewModel.IsResizeEnabled; }
            set
            {
                JobViewModel.IsResizeEnabled = value;
                OnPropertyChanged("IsResizeEnabled");
                ResizeExpanded = !MainVM.SettingsViewModel.AutoExpandModules && ResizeExpanded;
            }
        }

        public bool IsRotateEnabled
        {
			get { return JobViewModel.RotateIsEnabled; }
            set
            {
				JobViewModel.RotateIsEnabled = value;
                OnPropertyChanged("IsRotateEnabled");
                RotateExpanded = !MainVM.SettingsViewModel.AutoExpandModules && RotateExpanded;
            }
        }

        /// <summary>
        /// Sets both the invert-negative and the negative flag of the job; the getter reads the
        /// negative flag.
        /// </summary>
        public bool IsNegativeEnabled
        {
			get { return JobViewModel.NegativeIsEnabled; }
            set
            {
                JobViewModel.InvertNegativeIsEnabled = value;
				JobViewModel.NegativeIsEnabled = value;
				
                OnPropertyChanged("IsNegativeEnabled");
                NegativeExpanded = !MainVM.SettingsViewModel.AutoExpandModules && NegativeExpanded;
            }
        }

        public bool IsTiltShiftEnabled
        {
            get { return JobViewModel.TiltShiftIsEnabled; }
            set
            {
                JobViewModel.TiltShiftIsEnabled = value;
                JobViewModel.TiltShiftIsTechnicalEnabled = (value == false) ? value : !value;
                OnPropertyChanged("IsTiltShiftEnabled");
                TiltShiftExpanded = !MainVM.SettingsViewModel.AutoExpandModules && TiltShiftExpanded;
            }
        }

        /// <summary>
        /// The four effect modules (black-white, analog, distortion, borders) keep their enabled
        /// state on the main view model, not on the job view model.
        /// </summary>
        public bool IsBlackWhiteEffectsEnabled
        {
			get { return MainVM.IsBlackWhiteEffectsEnabled; }

			set
			{
                MainVM.IsBlackWhiteEffectsEnabled = value;
				
                OnPropertyChanged("IsBlackWhiteEffectsEnabled");
                BlackWhiteEffectsExpanded = !MainVM.SettingsViewModel.AutoExpandModules && BlackWhiteEffectsExpanded;
            }
        }

        public bool IsAnalogEffectsEnabled
        {
			get { return MainVM.IsAnalogEffectsEnabled; }
			
			set
			{
                MainVM.IsAnalogEffectsEnabled = value;
				
				OnPropertyChanged("IsAnalogEffectsEnabled");
                AnalogEffectsExpanded = !MainVM.SettingsViewModel.AutoExpandModules && AnalogEffectsExpanded;
            }
        }

        public bool IsDistortionEnabled
        {
			get { return MainVM.IsDistortionEffectsEnabled; }
			
			set
			{
                MainVM.IsDistortionEffectsEnabled = value;
				
                OnPropertyChanged("IsDistortionEnabled");
                DistortionExpanded = !MainVM.SettingsViewModel.AutoExpandModules && DistortionExpanded;
            }
        }

        public bool IsBordersEnabled
        {
			get { return MainVM.IsBorderEffectsEnabled; }

			set
			{
                MainVM.IsBorderEffectsEnabled = value;
				
                OnPropertyChanged("IsBordersEnabled");
                BordersExpanded = !MainVM.SettingsViewModel.AutoExpandModules && BordersExpanded;
            }
        }

		/// <summary>
		/// Plain flag with change notification; it is not saved to settings and does not feed into
		/// the summary.
		/// </summary>
		public bool IsBatchModusEnabled
		{
			get { return _isBatchModulsEnabled; }
			set
			{
                _isBatchModulsEnabled = value;
				OnPropertyChanged("IsBatchModusEnabled");
			}
		}
        #endregion

        #region EffectString
        /// <summary>
        /// The getter rebuilds the summary on every read. The setter ignores the value it is given
        /// and only raises the change notification.
        /// </summary>
        public string EffectsString
        {
            get { return ToString(); }
            set { OnPropertyChanged("EffectsString"); }
        }

        /// <summary>
        /// Looks up a localization key through the shared TranslationManager and turns the result
        /// into text for the summary.
        /// </summary>
        private string Translate(string xmlTag)
        {
            return TranslationManager.Instance.Translate(xmlTag).ToString();
        }

		/// <summary>
		/// Also collapses the output format panel, which has no enabled flag of its own.
		/// </summary>
		public void CollapseInAll()
		{
			AnalogEffectsExpanded = false;
			BlackWhiteEffectsExpanded = false;
			BordersExpanded = false;
			RedEyesExpanded = false;
			OptimizeExpanded = false;
			RepairExpanded = false;
			ResizeExpanded = false;
			RotateExpanded = false;
			NegativeExpanded = false;
			TiltShiftExpanded = false;
			DistortionExpanded = false;
			OutputFormatExpanded = false;
		}

		public void ExpandAll()
		{
			AnalogEffectsExpanded = true;
			BlackWhiteEffectsExpanded = true;
			BordersExpanded = true;
			RedEyesExpanded = true;
			OptimizeExpanded = true;
			RepairExpanded = true;
			ResizeExpanded = true;
			RotateExpanded = true;
			NegativeExpanded = true;
			TiltShiftExpanded = true;
			DistortionExpanded = true;
			OutputFormatExpanded = true;
		}

		/// <summary>
		/// Copies each module's enabled state into its expanded flag, so exactly the active modules
		/// end up open; the output format panel keeps its current state.
		/// </summary>
		public void ExpandSelected()
		{
			AnalogEffectsExpanded = IsAnalogEffectsEnabled ? true : false;
			BlackWhiteEffectsExpanded = IsBlackWhiteEffectsEnabled ? true : false;
			BordersExpanded = IsBordersEnabled ? true : false;
			RedEyesExpanded = IsRedEyesEnabled ? true : false;
			OptimizeExpanded =IsOptimizeEnabled ? true : false;
			RepairExpanded = IsRepairEnabled ? true : false;
			ResizeExpanded = IsResizeEnabled ? true : false;
			RotateExpanded = IsRotateEnabled ? true : false;
			NegativeExpanded = IsNegativeEnabled ? true : false;
			TiltShiftExpanded = IsTiltShiftEnabled ? true : false;
			DistortionExpanded = IsDistortionEnabled ? true : false;
		}

		/// <summary>
		/// Goes through the public setters, so each job or main view model flag is cleared too and
		/// the auto-expand rule may collapse each panel as a side effect.
		/// </summary>
		public void DeactivateAll()
		{
			IsAnalogEffectsEnabled = false;
			IsBlackWhiteEffectsEnabled = false;
			IsBordersEnabled = false;
			IsDistortionEnabled = false;
			IsNegativeEnabled = false;
			IsOptimizeEnabled = false;
			IsRedEyesEnabled = false;
			IsRepairEnabled = false;
			IsResizeEnabled = false;
			IsRotateEnabled = false;
			IsTiltShiftEnabled = false;	
		}

		/// <summary>
		/// Every segment is built first, then only the enabled ones are joined with ", " in a fixed
		/// order, and the output format is always appended last. For example, with only optimize
		/// and rotate enabled, the result is "&lt;optimize segment&gt;, &lt;rotate segment&gt;,
		/// &lt;output format&gt;"; with no module enabled, it is the output format alone.
		/// </summary>
		public override string ToString()
        {
            // Each of strength and color shows a percentage, or the translated automatic label
            // when its auto option is on; the HDR note is added only when HDR is enabled.
            var optimize = Translate("IDS_DLG_T0_OPTIMIZE") + " (" + Translate("IDS_DLG_T0_STRENGTH") + ": " + 
						   (!JobViewModel.AutoOptimizeIsEnabled ? JobViewModel.OptimizeValue + " %" : 
															  Translate("IDS_DLG_T0_AUTO_CORRECTION")) + ", "+ 
						   Translate("IDS_DLG_T0_COLOR") + ": " + 
						   (!JobViewModel.AutoColorIsEnabled ? JobViewModel.ColorValue + " %" :
														   Translate("IDS_DLG_T0_AUTO_COLOR")) + 
						   (JobViewModel.HDRIsEnabled ? ", " + Translate("IDS_DLG_T0_HDR_EFFECT") : "") + ")";
            var redEyes = Translate("IDS_DLG_T0_RED_EYES") + " (" + Translate("IDS_DLG_T0_STRENGTH") +
                          ": " + JobViewModel.RedEyesIntensity + " %, " + Translate("IDS_DLG_T0_RED_EYES_BORDERWIDTH") + ": " +
                          JobViewModel.RedEyesBorderWidth + " Pixel)";
            var repair = Translate("IDS_DLG_T0_REPAIR") + " (" + Translate("IDS_DLG_T0_REMOVE_BLOCKS") + ": " +
                         JobViewModel.ArtefactsValue + " %, " + Translate("IDS_DLG_T0_BLEND_INTENSITY") + ": " +
                         JobViewModel.ArtefactsBlendingIntensity + ")";

            // With interpolation enabled, selection indices 0 to 6 map to translated method names
            // and any other index leaves an empty name; with it disabled the translated "none"
            // text is used.
            var ip2Interpolation = "";
            if (MainVM.InterpolationIsEnabled)
                switch (MainVM.SelectedInterpolation)
                {
                    case 0:
                        ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_LINEAR");
                        break;

                    case 1:
                        ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_CUBIC2P_BSPLINE");
                        break;

                    case 2:
                        ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_CUBIC2P_CATMULLROM");
                        break;

                    case 3:
                        ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_CUBIC2P_B05C03");
                        break;

                    case 4:
                        ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_LANCZOS");
                        break;

                    case 5:
                        ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_LANCZOS_SMOOTH");
                        break;

                    case 6:
                        ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_LANCZOS_ANTIALIAS");
                        break;

                    default:
                        break;
                }
            else
                ip2Interpolation = Translate("IDS_TXT_P0_INTERPOLATIONS_NONE");

            // SelectedResizeType 0 marks both dimensions as percent and any other value as pixels;
            // for example, type 0 with height and width strings "50" gives "50 %" for each.
            var resize = Translate("IDS_DLG_T0_RESIZE") + " (" + Translate("IDS_DLG_T0_HEIGHT") + ": " +
                         MainVM.ResizeHeightString + (MainVM.SelectedResizeType == 0 ? " %" : " px") + ", " +
                         Translate("IDS_DLG_T0_WIDTH") + ": " + MainVM.ResizeWidthString + (MainVM.SelectedResizeType == 0 ? " %" : " px") + ", " +
                         Translate("IDS_DLG_T0_INTERPOLATION") + ": " + ip2Interpolation + ")";
            var rotate = Translate("IDS_DLG_T0_ROTATE") + " (" + Translate("IDS_DLG_L0_ANGLE") + " " +
                         JobViewModel.RotateValue + "°)";
            var negative = Translate("IDS_DLG_T0_NEGATIVE");
            var tiltShift = Translate("IDS_DLG_T0_TILT_SHIFT") + " (" + Translate("IDS_DLG_L0_TILTSHIFT_BLUR_RADIUS") + ": " + JobViewModel.TiltShiftBlurRadius + " %, " + 
                Translate("IDS_DLG_L0_TILTSHIFT_BORDER_SIZE") + ": " + JobViewModel.TiltShiftBorderSize + " Pixel)";
            // Each effect module shows the name of the chosen effect, or the translated "none"
            // text when nothing is selected; distortion also shows its intensity in percent.
            var blackWhite = Translate("IDS_DLG_T0_BLACKWHITE_EFFECT") + ": " + 
						   (MainVM.SelectedBlackWhiteEffect != null ? MainVM.SelectedBlackWhiteEffect.Effect.EffectName : 
                             													Translate("IDS_TXT_P0_EFFECTS_NONE"));
            var analogEffect = Translate("IDS_DLG_T0_ANALOG_EFFECT") + ": " + 
							 (MainVM.SelectedAnalogEffect != null ? MainVM.SelectedAnalogEffect.Effect.EffectName : 
                                                            Translate("IDS_TXT_P0_EFFECTS_NONE"));
            var distortion = Translate("IDS_DLG_T0_DISTORTION") + ": " + 
						   (MainVM.SelectedDistortionEffect != null ? MainVM.SelectedDistortionEffect.Effect.EffectName + " (" + 
                                                       MainVM.ConvertJobViewModel.DistortionEffectIntensity + " %)" : 
                         												Translate("IDS_TXT_P0_EFFECTS_NONE"));
            var borders = Translate("IDS_DLG_T0_BORDERS") + ": " + (MainVM.SelectedBorderEffect != null ? MainVM.SelectedBorderEffect.Effect.EffectName : Translate("IDS_TXT_P0_EFFECTS_NONE"));

            // SelectedOutputFormatIndex must be a valid index into OutputFormats, since it is used
            // to index that list without a check.
            var outputFormat = Translate("IDS_DLG_L0_OUTPUT_FORMAT") + ": " + MainVM.SettingsViewModel.OutputFormats[MainVM.SettingsViewModel.SelectedOutputFormatIndex];
			 
            // Formats whose name starts with an upper-case "J" also get the selected quality
            // appended in percent.
            if (MainVM.SettingsViewModel.OutputFormats[MainVM.SettingsViewModel.SelectedOutputFormatIndex].StartsWith("J"))
                outputFormat = outputFormat + " (" + MainVM.SettingsViewModel.SelectedQuality + "% )";


            var thisString = "";
            if (IsOptimizeEnabled)
                thisString = thisString + optimize;
            // Red eyes are listed only when the module is enabled and the job holds at least one
            // entry in RedEyesValues.
            if (IsRedEyesEnabled && JobViewModel.RedEyesValues.Count > 0)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + redEyes;
            if (IsRepairEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + repair;
            if (IsResizeEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + resize;
            if (IsRotateEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + rotate;
            if (IsNegativeEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + negative;
            // Tilt-shift is listed only when both the module flag and the technical tilt-shift
            // flag of the job are true.
            if (IsTiltShiftEnabled && JobViewModel.TiltShiftIsTechnicalEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + tiltShift;
            if (IsBlackWhiteEffectsEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + blackWhite;
            if (IsAnalogEffectsEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + analogEffect;
            if (IsDistortionEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + distortion;
            if (IsBordersEnabled)
                thisString = thisString + (thisString.Length > 0 ? ", " : "") + borders;

			// The separator is added only when something precedes the output format, so the text
			// never starts with a comma.
			thisString = thisString + (thisString.Length > 0 ? ", " : "") + outputFormat;
			return thisString;
        }

		/// <summary>
		/// Opens the license overview only when the main window exists and is visible and the
		/// assembly reference is set; otherwise the call does nothing.
		/// </summary>
		public void ShowLicenseOverview()
		{
			if (Application.Current.MainWindow != null)
			{
				if (Application.Current.MainWindow.IsVisible)
				{
					if (appAssembly != null)
						appAssembly.ShowLicenseOverview(null);
				}
			}
		}
		#endregion
	}
}
