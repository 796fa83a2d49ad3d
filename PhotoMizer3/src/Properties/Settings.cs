using System.Configuration;

namespace PhotoMizer3.Properties
{
    /// <summary>
    /// The user's settings, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Checks for an update at start.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SettingsAutomaticUpdate
        {
            get { return (bool)this["SettingsAutomaticUpdate"]; }
            set { this["SettingsAutomaticUpdate"] = value; }
        }

        /// <summary>
        /// Shows original and preview side by side.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SettingsShowSplitView
        {
            get { return (bool)this["SettingsShowSplitView"]; }
            set { this["SettingsShowSplitView"] = value; }
        }

        /// <summary>
        /// Expanded state of the twelve module panels, ";"-separated.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False;False;False;False;False;False;False;False;False;False;False;False")]
        public string SettingsModulesExpanded
        {
            get { return (string)this["SettingsModulesExpanded"]; }
            set { this["SettingsModulesExpanded"] = value; }
        }

        /// <summary>
        /// Enabled state of the eleven modules, ";"-separated.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False;False;False;False;False;False;False;False;False;False;False")]
        public string SettingsModulesEnabled
        {
            get { return (string)this["SettingsModulesEnabled"]; }
            set { this["SettingsModulesEnabled"] = value; }
        }

        /// <summary>
        /// How often the program was started.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int CountProgramRuns
        {
            get { return (int)this["CountProgramRuns"]; }
            set { this["CountProgramRuns"] = value; }
        }

        /// <summary>
        /// Name of the profile applied at start; empty for none.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SettingsDefaultPreset
        {
            get { return (string)this["SettingsDefaultPreset"]; }
            set { this["SettingsDefaultPreset"] = value; }
        }

        /// <summary>
        /// JPEG quality in percent.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("90")]
        public int SettingsQualityJPG
        {
            get { return (int)this["SettingsQualityJPG"]; }
            set { this["SettingsQualityJPG"] = value; }
        }

        /// <summary>
        /// JPEG XR quality in percent.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("90")]
        public int SettingsQualityJXR
        {
            get { return (int)this["SettingsQualityJXR"]; }
            set { this["SettingsQualityJXR"] = value; }
        }

        /// <summary>
        /// Index of the output format: JPG, PNG, BMP, GIF, TIFF, JXR.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SettingsOutputFormat
        {
            get { return (int)this["SettingsOutputFormat"]; }
            set { this["SettingsOutputFormat"] = value; }
        }

        /// <summary>
        /// Folder the open dialogs start in; empty for My Pictures.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultInputDir
        {
            get { return (string)this["DefaultInputDir"]; }
            set { this["DefaultInputDir"] = value; }
        }

        /// <summary>
        /// Folder converted pictures go to; empty for My Pictures.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultOutputDir
        {
            get { return (string)this["DefaultOutputDir"]; }
            set { this["DefaultOutputDir"] = value; }
        }

        /// <summary>
        /// Starts with the window maximized.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SettingsStartMaximized
        {
            get { return (bool)this["SettingsStartMaximized"]; }
            set { this["SettingsStartMaximized"] = value; }
        }

        /// <summary>
        /// Shows the Profiles button.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SettingsShowProfileEditor
        {
            get { return (bool)this["SettingsShowProfileEditor"]; }
            set { this["SettingsShowProfileEditor"] = value; }
        }

        /// <summary>
        /// Loads thumbnails when pictures are opened.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SettingsLoadThumbnails
        {
            get { return (bool)this["SettingsLoadThumbnails"]; }
            set { this["SettingsLoadThumbnails"] = value; }
        }

        /// <summary>
        /// Shows the statistics panel.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SettingsShowStatistics
        {
            get { return (bool)this["SettingsShowStatistics"]; }
            set { this["SettingsShowStatistics"] = value; }
        }

        /// <summary>
        /// Plays a sound when a conversion ends.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SettingsConvertEndSound
        {
            get { return (bool)this["SettingsConvertEndSound"]; }
            set { this["SettingsConvertEndSound"] = value; }
        }

        /// <summary>
        /// Keeps the subfolders of an opened folder below the output folder.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SettingsKeepOutputSubdirectorys
        {
            get { return (bool)this["SettingsKeepOutputSubdirectorys"]; }
            set { this["SettingsKeepOutputSubdirectorys"] = value; }
        }

        /// <summary>
        /// Gives converted pictures the dates of their originals.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SettingsKeepOriginalCreatedDate
        {
            get { return (bool)this["SettingsKeepOriginalCreatedDate"]; }
            set { this["SettingsKeepOriginalCreatedDate"] = value; }
        }

        /// <summary>
        /// How converted pictures are named: 0 numbered when taken, 1 extended, 2 overwritten.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SettingsExtendFilenames
        {
            get { return (int)this["SettingsExtendFilenames"]; }
            set { this["SettingsExtendFilenames"] = value; }
        }

        /// <summary>
        /// Text appended to the names of converted pictures.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("_new")]
        public string SettingsExtendFilenameString
        {
            get { return (string)this["SettingsExtendFilenameString"]; }
            set { this["SettingsExtendFilenameString"] = value; }
        }

        /// <summary>
        /// Collapses a module's panel when it is switched on or off.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SettingsAutoExpandModules
        {
            get { return (bool)this["SettingsAutoExpandModules"]; }
            set { this["SettingsAutoExpandModules"] = value; }
        }

        /// <summary>
        /// How many pictures were converted.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int CountExecutedPhotoJobs
        {
            get { return (int)this["CountExecutedPhotoJobs"]; }
            set { this["CountExecutedPhotoJobs"] = value; }
        }

        /// <summary>
        /// How long the program has run in all.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("00:00:00")]
        public System.TimeSpan TotalRunTime
        {
            get { return (System.TimeSpan)this["TotalRunTime"]; }
            set { this["TotalRunTime"] = value; }
        }

        /// <summary>
        /// First start; a year before 2000 counts as unset.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1900-01-01")]
        public System.DateTime InstallDate
        {
            get { return (System.DateTime)this["InstallDate"]; }
            set { this["InstallDate"] = value; }
        }
    }
}
