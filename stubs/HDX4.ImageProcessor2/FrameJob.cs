// Stand-in for the engine's job parser and runner; see HDX4ImageProcessor.cs.
//
// A job is a FrameTransformList whose child elements are run on the frame in document order:
//
//   <FrameTransformList version="1">
//     <Optimize auto="true" value="50" autoColor="false" color="50" hdr="false"/>
//     <RedEyes intensity="80" borderWidth="2"><Eye x="120" y="80" radiusX="6" radiusY="6"/></RedEyes>
//     <Repair artefacts="50" blending="50"/>
//     <TiltShift x="0" y="100" width="400" height="80" blur="50" border="20"/>
//     <Cut x="10" y="20" width="300" height="200"/>
//     <Rotate angle="90"/>
//     <Resize width="50" height="50" unit="percent" keepProportions="true" interpolation="0"/>
//     <Negative/>
//     <Effect name="Sepia"/>
//     <Distortion name="Fisheye" strength="50"/>
//     <Border name="Rounded"/>
//   </FrameTransformList>
//
// Cut: the rectangle to keep, in pixels of the frame as it reaches the cut; the part outside the
//   frame is dropped.
// Rotate: angle 0, 90, 180 or 270 degrees, counterclockwise.
// Resize: the new width and height, in percent of the frame or, with unit="pixel", in pixels;
//   keepProportions scales both sides by the smaller factor. interpolation (0 to 6) names the
//   engine's filter, which is not rebuilt: WPF's scaling is used.
// Negative: inverts the colours.
// Optimize, RedEyes, Repair, TiltShift, Effect, Distortion, Border: the engine's own filters, not
//   rebuilt; they leave the frame as it is.
// Any other element, a missing or malformed attribute of Cut, Rotate or Resize, or an angle that
// is no quarter turn throws.

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using HDX4.ImageProcessor2.Interop;

namespace HDX4.ImageProcessor2
{
    internal class FrameJob : IFrameJob
    {
        private readonly List<Func<BitmapSource, BitmapSource>> transforms = new List<Func<BitmapSource, BitmapSource>>();

        private readonly Func<bool> stopped;

        public FrameJob(XElement list, Func<bool> stopped)
        {
            this.stopped = stopped;
            if (list.Name.LocalName != "FrameTransformList")
                throw new FormatException("A job is a FrameTransformList, not " + list.Name.LocalName + ".");
            foreach (XElement element in list.Elements())
                transforms.Add(Parse(element));
        }

        public IImageFrame Execute(IImageFrame frame)
        {
            BitmapSource bitmap = ((ImageFrame)frame).Bitmap;
            foreach (Func<BitmapSource, BitmapSource> transform in transforms)
            {
                if (stopped())
                    throw new OperationCanceledException("The image engine has been stopped.");
                bitmap = transform(bitmap);
            }
            return new ImageFrame(bitmap);
        }

        private static Func<BitmapSource, BitmapSource> Parse(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Cut":
                    Int32Rect cut = new Int32Rect((int)element.Attribute("x"), (int)element.Attribute("y"),
                        (int)element.Attribute("width"), (int)element.Attribute("height"));
                    return bitmap => Cut(bitmap, cut);
                case "Rotate":
                    int angle = (int)element.Attribute("angle");
                    if (angle % 90 != 0)
                        throw new FormatException("The engine rotates by quarter turns, not by " + angle + " degrees.");
                    return bitmap => new TransformedBitmap(bitmap, new RotateTransform(-angle));
                case "Resize":
                    double width = (double)element.Attribute("width");
                    double height = (double)element.Attribute("height");
                    bool pixel = (string)element.Attribute("unit") == "pixel";
                    bool keepProportions = (bool?)element.Attribute("keepProportions") ?? false;
                    return bitmap => Resize(bitmap, pixel ? width / bitmap.PixelWidth : width / 100, pixel ? height / bitmap.PixelHeight : height / 100, keepProportions);
                case "Negative":
                    return Negative;
                case "Optimize":
                case "RedEyes":
                case "Repair":
                case "TiltShift":
                case "Effect":
                case "Distortion":
                case "Border":
                    return bitmap => bitmap;
                default:
                    throw new FormatException("Unknown transform " + element.Name.LocalName + ".");
            }
        }

        private static BitmapSource Cut(BitmapSource bitmap, Int32Rect cut)
        {
            int left = Math.Max(0, cut.X);
            int top = Math.Max(0, cut.Y);
            int right = Math.Min(bitmap.PixelWidth, cut.X + cut.Width);
            int bottom = Math.Min(bitmap.PixelHeight, cut.Y + cut.Height);
            if (right <= left || bottom <= top)
                throw new ArgumentException("The cut lies outside the frame.");
            return new CroppedBitmap(bitmap, new Int32Rect(left, top, right - left, bottom - top));
        }

        private static BitmapSource Resize(BitmapSource bitmap, double scaleX, double scaleY, bool keepProportions)
        {
            if (keepProportions)
                scaleX = scaleY = Math.Min(scaleX, scaleY);
            if (scaleX <= 0 || scaleY <= 0)
                throw new ArgumentException("The new size must be greater than zero.");
            return new TransformedBitmap(bitmap, new ScaleTransform(scaleX, scaleY));
        }

        private static BitmapSource Negative(BitmapSource bitmap)
        {
            BitmapSource pixels = new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0);
            int stride = pixels.PixelWidth * 4;
            byte[] data = new byte[stride * pixels.PixelHeight];
            pixels.CopyPixels(data, stride, 0);
            for (int i = 0; i < data.Length; i += 4)
            {
                data[i] = (byte)(255 - data[i]);
                data[i + 1] = (byte)(255 - data[i + 1]);
                data[i + 2] = (byte)(255 - data[i + 2]);
            }
            return BitmapSource.Create(pixels.PixelWidth, pixels.PixelHeight, bitmap.DpiX, bitmap.DpiY, PixelFormats.Bgra32, null, data, stride);
        }
    }
}
