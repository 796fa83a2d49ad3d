/*
 * Stores and reads the named profiles through one shared instance, whose folder is fixed when the
 * type is first used. Each profile is a PROFILE_ELEMENT_CONTAINER that XmlSerializer writes to the
 * file name plus .xml, so a profile's name is its file name without the extension. Listing,
 * checking, saving, loading and deleting all resolve that same path through GetPath. Each nested
 * element type carries one module, and the XmlInclude list on their base lets a single serializer
 * write and read every kind in one Elements list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ralbevel.ApplicationUtils;

namespace PhotoMizer3.Utils
{
    /// <summary>
    /// Keeps the named profiles, each the module settings of one edit, as one XML file per profile
    /// under %APPDATA%\&lt;ProductTitle&gt;\Profiles.
    /// </summary>
    public class ProfileLoader
    {
        /// <summary>
        /// Built by the static initializer, so AppHelper must have its product title by the time
        /// ProfileLoader is first touched.
        /// </summary>
        private static readonly ProfileLoader instance = new ProfileLoader(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppHelper.Instance.ProductTitle, "Profiles"));

        /// <summary>
        /// One serializer for the container type, built once and shared by every call.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(PROFILE_ELEMENT_CONTAINER));

        private readonly string folder;

        /// <summary>
        /// Internal, so another folder can be given; Instance uses the per-user one.
        /// </summary>
        internal ProfileLoader(string folder)
        {
            this.folder = folder;
        }

        public static ProfileLoader Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The names of the profiles, sorted.
        /// </summary>
        public IList<string> GetProfileNames()
        {
            // A missing folder means there are no profiles; the folder is not created here.
            if (!Directory.Exists(folder))
                return new List<string>();
            // Lists only the .xml files directly in the folder, drops the extension and sorts the
            // names with the default string comparison.
            return Directory.GetFiles(folder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name).ToList();
        }

        public bool ProfileExists(string name)
        {
            return File.Exists(GetPath(name));
        }

        /// <summary>
        /// Writes the profile, replacing one of the same name.
        /// </summary>
        public void SaveProfile(string name, PROFILE_ELEMENT_CONTAINER settings)
        {
            // Creates the folder on the first save and does nothing when it already exists;
            // File.Create then empties any file of that name before writing.
            Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(GetPath(name)))
            {
                serializer.Serialize(stream, settings);
            }
        }

        public PROFILE_ELEMENT_CONTAINER LoadProfile(string name)
        {
            // Throws when the file is missing or its XML does not fit the types; MainViewModel
            // checks ProfileExists before calling this.
            using (FileStream stream = File.OpenRead(GetPath(name)))
            {
                return (PROFILE_ELEMENT_CONTAINER)serializer.Deserialize(stream);
            }
        }

        public void DeleteProfile(string name)
        {
            File.Delete(GetPath(name));
        }

        private string GetPath(string name)
        {
            // The name is used as given, with .xml added: "My Profile" gives "My Profile.xml" in
            // the folder.
            return Path.Combine(folder, name + ".xml");
        }

        /// <summary>
        /// The settings of the modules, one element per module.
        /// </summary>
        public class PROFILE_ELEMENT_CONTAINER
        {
            /// <summary>
            /// Get-only: XmlSerializer adds the elements it reads to this list instead of replacing
            /// it.
            /// </summary>
            public List<PROFILE_ELEMENT> Elements { get; } = new List<PROFILE_ELEMENT>();
        }

        /// <summary>
        /// Each concrete element type must be listed here, or the serializer can neither write nor
        /// read it as an Elements entry.
        /// </summary>
        [XmlInclude(typeof(OPTIMIZE)), XmlInclude(typeof(RED_EYES)), XmlInclude(typeof(REPAIR)), XmlInclude(typeof(RESIZE)),
         XmlInclude(typeof(ROTATE)), XmlInclude(typeof(NEGATIVE)), XmlInclude(typeof(TILT_SHIFT)), XmlInclude(typeof(EFFECT_BLACKWHITE)),
         XmlInclude(typeof(EFFECT_ANALOG)), XmlInclude(typeof(DISTORTION)), XmlInclude(typeof(BORDER)), XmlInclude(typeof(OUTPUT_FORMAT))]
        public abstract class PROFILE_ELEMENT
        {
            /// <summary>
            /// Whether the module is switched on.
            /// </summary>
            public bool Enabled { get; set; }
        }

        public class OPTIMIZE : PROFILE_ELEMENT
        {
            public bool AutoOptimize { get; set; }

            public double OptimizeValue { get; set; }

            public bool AutoColor { get; set; }

            public double ColorValue { get; set; }

            public bool HDR { get; set; }
        }

        public class RED_EYES : PROFILE_ELEMENT
        {
        }

        public class REPAIR : PROFILE_ELEMENT
        {
            public double ArtefactsValue { get; set; }

            public double ArtefactsBlendingIntensity { get; set; }
        }

        public class RESIZE : PROFILE_ELEMENT
        {
            /// <summary>
            /// 0 percent, 1 pixels.
            /// </summary>
            public int Type { get; set; }

            public bool Interpolation { get; set; }

            public int InterpolationType { get; set; }

            public bool KeepProportions { get; set; }

            public double Height { get; set; }

            public double Width { get; set; }
        }

        public class ROTATE : PROFILE_ELEMENT
        {
            public int Angle { get; set; }
        }

        public class NEGATIVE : PROFILE_ELEMENT
        {
        }

        public class TILT_SHIFT : PROFILE_ELEMENT
        {
            /// <summary>
            /// Whole numbers, while the job's TiltShiftBlurRadius and TiltShiftBorderSize are
            /// doubles; MainViewModel copies Blur and Decline into them.
            /// </summary>
            public int Blur { get; set; }

            public int Decline { get; set; }
        }

        public class EFFECT_BLACKWHITE : PROFILE_ELEMENT
        {
            public string Effect { get; set; }
        }

        public class EFFECT_ANALOG : PROFILE_ELEMENT
        {
            public string Effect { get; set; }
        }

        public class DISTORTION : PROFILE_ELEMENT
        {
            public string Distortion { get; set; }

            public double Strength { get; set; }
        }

        public class BORDER : PROFILE_ELEMENT
        {
            public string Border { get; set; }
        }

        /// <summary>
        /// The output format's index (JPG, PNG, BMP, GIF, TIFF, JXR) and the quality of JPG and
        /// JXR in percent.
        /// </summary>
        public class OUTPUT_FORMAT : PROFILE_ELEMENT
        {
            public int Format { get; set; }

            /// <summary>
            /// Stays 90 when a stored element has no Quality, since the serializer sets only what
            /// it reads. MainViewModel applies it only while JPEG is chosen.
            /// </summary>
            public int Quality { get; set; } = 90;
        }
    }
}
