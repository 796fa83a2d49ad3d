// Stand-in for the webcam control, which shows and captures the picture of a camera. No camera
// can be reached here, so its device list is empty and it shows no picture.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WebCamCapture
{
    /// <summary>
    /// The names of the cameras found.
    /// </summary>
    public class DeviceList : ReadOnlyCollection<string>
    {
        public DeviceList(IList<string> names)
            : base(names)
        {
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }
    }

    /// <summary>
    /// Shows the camera's picture.
    /// </summary>
    public class CapPlayer : Image, IDisposable
    {
        public DeviceList Devices { get; } = new DeviceList(new List<string>());

        /// <summary>
        /// Saves the picture shown as a JPEG file.
        /// </summary>
        public void SaveImage(string path)
        {
            BitmapSource picture = Source as BitmapSource;
            if (picture == null)
                throw new InvalidOperationException("No camera picture to save.");
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(picture));
            using (FileStream stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Lets the camera go; calling it again does nothing more.
        /// </summary>
        public void Dispose()
        {
            Source = null;
        }
    }
}
