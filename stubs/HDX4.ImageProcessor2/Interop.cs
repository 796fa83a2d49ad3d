// Stand-in for the interop types of the native image engine; see HDX4ImageProcessor.cs.

using System;
using System.Windows.Media.Imaging;

namespace HDX4.ImageProcessor2.Interop
{
    /// <summary>
    /// The file formats the engine writes; Unknown for any other file.
    /// </summary>
    public enum ImageFileFormat
    {
        Unknown,
        Jpeg,
        Png,
        Bmp,
        Gif,
        Tiff,
        Jpeg_xr
    }

    /// <summary>
    /// Outcome of an engine call: OK, a warning, or an error.
    /// </summary>
    public enum ResultCode
    {
        OK,
        WarningIpp,
        WarningLibRaw,
        WarningMetadata,
        ErrorUnclassified
    }

    /// <summary>
    /// Pixel layout of a frame: the engine keeps 8-bit blue, green, red and alpha.
    /// </summary>
    public enum PixelFormat
    {
        Bgra32
    }

    /// <summary>
    /// A decoded image.
    /// </summary>
    public interface IImageFrame
    {
        void GetMetrics(out uint width, out uint height, out uint stride, out PixelFormat format);
    }

    /// <summary>
    /// A list of transforms to run on a frame.
    /// </summary>
    public interface IFrameJob
    {
        /// <summary>
        /// Runs the transforms in their order on the frame and returns the result; the frame
        /// itself is left as it is.
        /// </summary>
        IImageFrame Execute(IImageFrame frame);
    }

    /// <summary>
    /// Reads image files.
    /// </summary>
    public interface IStorageManager
    {
        ImageFileMetadata ReadMetadata(string path);

        /// <summary>
        /// The image, scaled down to fit a square of the given size.
        /// </summary>
        BitmapSource LoadThumbnail(string path, uint size);

        IImageFrame LoadFrame(string path);
    }

    /// <summary>
    /// Writes image files.
    /// </summary>
    public interface IImageSerializer
    {
        /// <summary>
        /// Writes the frame in the format; the compression ratio (0 to 1) is the quality of the
        /// formats that have one, JPEG and JPEG XR.
        /// </summary>
        void SaveFrame(IImageFrame frame, string path, ImageFileFormat format, float compressionRatio);
    }

    public interface IBackgroundThreadManager
    {
        void StopAllBackgroundThreads();
    }

    /// <summary>
    /// What an image file tells about itself. Values the file does not hold are null.
    /// </summary>
    public class ImageFileMetadata
    {
        public uint Width { get; set; }

        public uint Height { get; set; }

        /// <summary>
        /// The file's size in bytes.
        /// </summary>
        public ulong FileSize { get; set; }

        public DateTime? DateTaken { get; set; }

        public string Camera { get; set; }

        /// <summary>
        /// Degrees, north positive.
        /// </summary>
        public double? Latitude { get; set; }

        /// <summary>
        /// Degrees, east positive.
        /// </summary>
        public double? Longitude { get; set; }
    }
}
