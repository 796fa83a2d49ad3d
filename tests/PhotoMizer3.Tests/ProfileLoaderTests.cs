/*
 * Checks a full round trip through ProfileLoader in a fresh temporary folder. A profile holding
 * three different element types is saved alongside an empty one, then both are listed and the
 * first is loaded back with its element order and values intact. Finally it is deleted, and the
 * folder is removed whatever the outcome.
 */
using System.IO;
using System.Linq;
using PhotoMizer3.Utils;
using Xunit;

namespace PhotoMizer3.Tests
{
    public class ProfileLoaderTests
    {
        [Fact]
        public void Profiles_AreSavedListedLoadedAndDeleted()
        {
            // The random name under the temp path means each run starts with no profiles, and the
            // Directory.Delete below relies on the loader having created this folder.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var loader = new ProfileLoader(folder);
            var profile = new ProfileLoader.PROFILE_ELEMENT_CONTAINER();
            profile.Elements.Add(new ProfileLoader.ROTATE { Enabled = true, Angle = 90 });
            profile.Elements.Add(new ProfileLoader.EFFECT_ANALOG { Enabled = false, Effect = "LOMO" });
            profile.Elements.Add(new ProfileLoader.OUTPUT_FORMAT { Format = 5, Quality = 70 });
            try
            {
                Assert.Empty(loader.GetProfileNames());
                loader.SaveProfile("Holiday", profile);
                // An empty container is saved as a second profile so the listing checks have two
                // names to compare.
                loader.SaveProfile("Archive", new ProfileLoader.PROFILE_ELEMENT_CONTAINER());

                Assert.True(loader.ProfileExists("Holiday"));
                // Names are expected in ascending order, so Archive comes before Holiday even
                // though it was saved second.
                Assert.Equal(new[] { "Archive", "Holiday" }, loader.GetProfileNames());
                var loaded = loader.LoadProfile("Holiday").Elements;
                // Elements come back as their concrete types at the positions they were added.
                var rotate = Assert.IsType<ProfileLoader.ROTATE>(loaded[0]);
                Assert.Equal(new object[] { true, 90 }, new object[] { rotate.Enabled, rotate.Angle });
                Assert.Equal("LOMO", Assert.IsType<ProfileLoader.EFFECT_ANALOG>(loaded[1]).Effect);
                Assert.Equal(70, Assert.IsType<ProfileLoader.OUTPUT_FORMAT>(loaded[2]).Quality);

                loader.DeleteProfile("Holiday");
                Assert.False(loader.ProfileExists("Holiday"));
                Assert.Equal(new[] { "Archive" }, loader.GetProfileNames());
            }
            finally
            {
                // The recursive delete also removes any profile files the loader wrote.
                Directory.Delete(folder, true);
            }
        }
    }
}
