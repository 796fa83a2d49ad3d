using System;
using System.Windows.Media.Imaging;
using HDX4.ImageProcessor2.Interop;

namespace IP2ViewModel
{
    /// <summary>
    /// One picture of the list: its file, metadata and thumbnail and, while it is the current
    /// picture, its decoded frame and bitmap and the preview the job makes of them.
    /// </summary>
    class IP2ImageViewModel : IP2BaseViewModel
    {
        public Uri File { get; set; }

        public string FileName { get; set; }

        public string FileNameWithoutExtension { get; set; }

        public ImageFileFormat FileFormat { get; set; }

        /// <summary>
        /// The file's folder below the opened folder; empty or null for a file opened alone.
        /// </summary>
        public string RelativeFolderPath { get; set; }

        /// <summary>
        /// Whether the picture keeps RelativeFolderPath below the output folder when it is saved.
        /// </summary>
        public bool KeepOutputSubdirectorys { get; set; }

        public IImageFrame Frame { get; set; }

        public IImageFrame PreviewFrame { get; set; }

        /// <summary>
        /// The size of the preview.
        /// </summary>
        public ImageFileMetadata PreviewMetaData { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private BitmapSource _bitmap;
        public BitmapSource Bitmap
        {
            get { return _bitmap; }
            set
            {
                _bitmap = value;
                OnPropertyChanged("Bitmap");
            }
        }

        private BitmapSource _previewBitmap;
        public BitmapSource PreviewBitmap
        {
            get { return _previewBitmap; }
            set
            {
                _previewBitmap = value;
                OnPropertyChanged("PreviewBitmap");
            }
        }

        private WriteableBitmap _thumbnail;
        public WriteableBitmap Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        private ImageFileMetadata _metaData;
        /// <summary>
        /// What the file tells about itself; null until it is read.
        /// </summary>
        public ImageFileMetadata MetaData
        {
            get { return _metaData; }
            set
            {
                _metaData = value;
                OnPropertyChanged("MetaData");
            }
        }

        public object MetaWidth
        {
            get { return MetaData?.Width; }
        }

        public object MetaHeight
        {
            get { return MetaData?.Height; }
        }

        /// <summary>
        /// The file's size in bytes.
        /// </summary>
        public object MetaSize
        {
            get { return MetaData?.FileSize; }
        }

        public object MetaCaptured
        {
            get { return MetaData?.DateTaken; }
        }

        public object MetaCamera
        {
            get { return MetaData?.Camera; }
        }

        public object MetaGeoLongitude
        {
            get { return MetaData?.Longitude; }
        }

        public object MetaGeoLatitude
        {
            get { return MetaData?.Latitude; }
        }
    }
}
