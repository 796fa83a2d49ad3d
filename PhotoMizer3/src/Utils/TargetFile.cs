using System.IO;
using PhotoMizer3.ViewModel;

namespace PhotoMizer3.Utils
{
    /// <summary>
    /// Names the files converted pictures are written to.
    /// </summary>
    static class TargetFile
    {
        /// <summary>
        /// AUTO_NUMERIC takes the name, or the first free name_1, name_2, … when it is taken;
        /// EXTEND_WITH appends the text to the name; KEEP_FILENAMES_OVERWRITE keeps the name and
        /// overwrites the file.
        /// </summary>
        public static string Create(string folder, string name, string extension, SettingsViewModel.TYPE_EXTEND_FILENAMES naming, string extendWith)
        {
            if (naming == SettingsViewModel.TYPE_EXTEND_FILENAMES.EXTEND_WITH)
                name += extendWith;
            string file = Path.Combine(folder, name + extension);
            for (int number = 1; naming == SettingsViewModel.TYPE_EXTEND_FILENAMES.AUTO_NUMERIC && File.Exists(file); number++)
                file = Path.Combine(folder, name + "_" + number + extension);
            return file;
        }
    }
}
