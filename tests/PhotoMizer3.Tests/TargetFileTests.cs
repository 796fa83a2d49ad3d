/*
 * Checks which output path TargetFile.Create builds for each naming setting. The temporary folder
 * already holds beach.jpg and beach_1.jpg, so collisions with existing files can be observed.
 */
using System.IO;
using PhotoMizer3.Utils;
using Xunit;
using Naming = PhotoMizer3.ViewModel.SettingsViewModel.TYPE_EXTEND_FILENAMES;

namespace PhotoMizer3.Tests
{
    public class TargetFileTests
    {
        [Fact]
        public void ConvertedPictures_AreNamedAsTheSettingSays()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // Empty files are enough, because only the names and their existence are tested.
                File.WriteAllText(Path.Combine(folder, "beach.jpg"), "");
                File.WriteAllText(Path.Combine(folder, "beach_1.jpg"), "");

                // With beach and beach_1 both taken, AUTO_NUMERIC moves on to the next free
                // number, 2, and ignores the "_new" text.
                Assert.Equal(Path.Combine(folder, "beach_2.jpg"), TargetFile.Create(folder, "beach", ".jpg", Naming.AUTO_NUMERIC, "_new"));
                // A name that is not yet taken is returned unchanged.
                Assert.Equal(Path.Combine(folder, "dune.jpg"), TargetFile.Create(folder, "dune", ".jpg", Naming.AUTO_NUMERIC, "_new"));
                // EXTEND_WITH appends the given text before the extension, even though beach.jpg
                // already exists.
                Assert.Equal(Path.Combine(folder, "beach_new.jpg"), TargetFile.Create(folder, "beach", ".jpg", Naming.EXTEND_WITH, "_new"));
                // The overwrite setting returns the existing path as it is.
                Assert.Equal(Path.Combine(folder, "beach.jpg"), TargetFile.Create(folder, "beach", ".jpg", Naming.KEEP_FILENAMES_OVERWRITE, "_new"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
