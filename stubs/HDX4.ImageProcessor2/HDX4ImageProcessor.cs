// Stand-in for the maker's native image engine (HDX4 ImageProcessor2, a COM component). It works
// on WPF imaging: it decodes files, reads their size, date taken, camera and GPS position and
// thumbnails, encodes the six formats with the compression ratio, and runs a job (FrameJob.cs) on
// a frame. Cut, rotate, resize and negative are done for real; the engine's own filters
// (optimize, red eyes, repair, tilt shift, effects, distortion, borders) are not rebuilt and
// leave the frame as it is.

using System;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using HDX4.ImageProcessor2.Interop;
using PixelFormat = HDX4.ImageProcessor2.Interop.PixelFormat;

namespace HDX4.ImageProcessor2
{
    public class HDX4ImageProcessor : IBackgroundThreadManager
    {
        private volatile bool stopped;

        public IStorageManager CreateStorageManager()
        {
            return new StorageManager();
        }

        public IImageSerializer CreateImageSerializer()
        {
            return new ImageSerializer();
        }

        /// <summary>
        /// Parses a FrameTransformList (see FrameJob); bad XML throws. The second argument is
        /// reserved and must be null.
        /// </summary>
        public IFrameJob CreateFrameJobFromXml(string xml, object reserved)
        {
            return new FrameJob(XElement.Parse(xml), () => stopped);
        }

        /// <summary>
        /// Stops the engine's work: a job running now or later ends with
        /// OperationCanceledException.
        /// </summary>
        public void StopAllBackgroundThreads()
        {
            stopped = true;
        }
    }

    /// <summary>
    /// A frozen Bgra32 bitmap, so any thread can read it.
    /// </summary>
    internal class ImageFrame : IImageFrame
    {
        public ImageFrame(BitmapSource bitmap)
        {
            Bitmap = new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0);
            Bitmap.Freeze();
        }

        public BitmapSource Bitmap { get; }

        public void GetMetrics(out uint width, out uint height, out uint stride, out PixelFormat format)
        {
            width = (uint)Bitmap.PixelWidth;
            height = (uint)Bitmap.PixelHeight;
            stride = width * 4;
            format = PixelFormat.Bgra32;
        }
    }

    internal class StorageManager : IStorageManager
    {
        /// <summary>
        /// Reads the file's header and tags only; its pixels are not decoded.
        /// </summary>
        public ImageFileMetadata ReadMetadata(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
                ImageFileMetadata metadata = new ImageFileMetadata
                {
                    Width = (uint)frame.PixelWidth,
                    Height = (uint)frame.PixelHeight,
                    FileSize = (ulong)stream.Length
                };
                BitmapMetadata tags = frame.Metadata as BitmapMetadata;
                if (tags != null)
                {
                    DateTime taken;
                    if (DateTime.TryParse(tags.DateTaken, CultureInfo.CurrentCulture, DateTimeStyles.None, out taken))
                        metadata.DateTaken = taken;
                    metadata.Camera = tags.CameraModel ?? tags.CameraManufacturer;
                    string gps = tags.Format == "jpg" ? "/app1/ifd/gps/" : "/ifd/gps/";
                    metadata.Latitude = ReadCoordinate(tags, gps + "{ushort=2}", gps + "{ushort=1}", "S");
                    metadata.Longitude = ReadCoordinate(tags, gps + "{ushort=4}", gps + "{ushort=3}", "W");
                }
                return metadata;
            }
        }

        public BitmapSource LoadThumbnail(string path, uint size)
        {
            BitmapSource image = Decode(path);
            double scale = Math.Min(1.0, size / (double)Math.Max(image.PixelWidth, image.PixelHeight));
            BitmapSource thumbnail = scale < 1.0 ? new TransformedBitmap(image, new ScaleTransform(scale, scale)) : image;
            thumbnail.Freeze();
            return thumbnail;
        }

        public IImageFrame LoadFrame(string path)
        {
            return new ImageFrame(Decode(path));
        }

        /// <summary>
        /// The file's first frame, read completely so that the file is closed again.
        /// </summary>
        private static BitmapFrame Decode(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
                frame.Freeze();
                return frame;
            }
        }

        /// <summary>
        /// A GPS coordinate: degrees, minutes and seconds as three rationals (numerator in the low,
        /// denominator in the high half), negative in the southern or western reference.
        /// </summary>
        private static double? ReadCoordinate(BitmapMetadata tags, string valueQuery, string referenceQuery, string negativeReference)
        {
            ulong[] parts = Query(tags, valueQuery) as ulong[];
            if (parts == null || parts.Length != 3)
                return null;
            double degrees = 0;
            for (int i = 0; i < 3; i++)
            {
                uint denominator = (uint)(parts[i] >> 32);
                if (denominator != 0)
                    degrees += (uint)parts[i] / (double)denominator / Math.Pow(60, i);
            }
            return Query(tags, referenceQuery) as string == negativeReference ? -degrees : degrees;
        }

        private static object Query(BitmapMetadata tags, string query)
        {
            try
            {
                return tags.GetQuery(query);
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }
    }

    internal class ImageSerializer : IImageSerializer
    {
        public void SaveFrame(IImageFrame frame, string path, ImageFileFormat format, float compressionRatio)
        {
            BitmapEncoder encoder;
            switch (format)
            {
                case ImageFileFormat.Jpeg:
                    encoder = new JpegBitmapEncoder { QualityLevel = Math.Max(1, Math.Min(100, (int)Math.Round(compressionRatio * 100))) };
                    break;
                case ImageFileFormat.Jpeg_xr:
                    encoder = new WmpBitmapEncoder { ImageQualityLevel = Math.Max(0f, Math.Min(1f, compressionRatio)) };
                    break;
                case ImageFileFormat.Png:
                    encoder = new PngBitmapEncoder();
                    break;
                case ImageFileFormat.Bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                case ImageFileFormat.Gif:
                    encoder = new GifBitmapEncoder();
                    break;
                case ImageFileFormat.Tiff:
                    encoder = new TiffBitmapEncoder();
                    break;
                default:
                    throw new ArgumentException("The engine does not write " + format + ".", nameof(format));
            }
            encoder.Frames.Add(BitmapFrame.Create(((ImageFrame)frame).Bitmap));
            using (FileStream stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }
    }

    /// <summary>
    /// WPF side of the engine.
    /// </summary>
    public static class WPFInterop
    {
        /// <summary>
        /// The format the file's extension names.
        /// </summary>
        public static ImageFileFormat GetFormatFromPath(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                case ".jpe":
                case ".jfif":
                    return ImageFileFormat.Jpeg;
                case ".png":
                    return ImageFileFormat.Png;
                case ".bmp":
                case ".dib":
                    return ImageFileFormat.Bmp;
                case ".gif":
                    return ImageFileFormat.Gif;
                case ".tif":
                case ".tiff":
                    return ImageFileFormat.Tiff;
                case ".jxr":
                case ".hdp":
                case ".wdp":
                    return ImageFileFormat.Jpeg_xr;
                default:
                    return ImageFileFormat.Unknown;
            }
        }

        /// <summary>
        /// The frame as a frozen bitmap that WPF can show.
        /// </summary>
        public static BitmapSource CreateBitmapSource(IImageFrame frame)
        {
            return ((ImageFrame)frame).Bitmap;
        }
    }
}
