using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using HDX4.ImageProcessor2;
using HDX4.ImageProcessor2.Interop;
using Ralbevel.ToolboxAddOn.Core;
using Ralbevel.WorkflowAddOn.WPF.Data;

namespace IP2ViewModel
{
    /// <summary>
    /// An operation of the images view model. It starts when it is built and works on a
    /// background thread through the image engine; its results are raised through the owner's
    /// Execute… methods on the UI thread.
    /// </summary>
    abstract class IP2AsyncOperation : CancelableOperation
    {
        protected readonly IP2ImagesViewModel owner;

        protected readonly SafeDispatcher dispatcher = new SafeDispatcher();

        protected IP2AsyncOperation(IP2ImagesViewModel owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        protected void Report(Action action)
        {
            dispatcher.Invoke(action);
        }

        /// <summary>
        /// Ends the operation: when it is the owner's tracked operation the owner is free again,
        /// before the final result is raised.
        /// </summary>
        protected void Finish(Action result)
        {
            Report(() =>
            {
                if (ReferenceEquals(owner.current_operation, this))
                    owner.current_operation = null;
                result();
            });
        }

        protected IP2ErrorInformation Error(IP2Error error, Exception ex, IP2ImageViewModel image)
        {
            return new IP2ErrorInformation { error = error, imageProcessorResultCode = ResultCode.ErrorUnclassified, ex = ex, imageViewModel = image };
        }

        /// <summary>
        /// Reads what the file tells about itself and, when wanted, its thumbnail.
        /// </summary>
        protected void ReadFile(IP2ImageViewModel image, bool thumbnail)
        {
            string path = image.File.LocalPath;
            ImageFileMetadata metadata = owner.storageManager.ReadMetadata(path);
            WriteableBitmap picture = null;
            if (thumbnail)
            {
                picture = new WriteableBitmap(owner.storageManager.LoadThumbnail(path, owner.ThumbnailSize));
                picture.Freeze();
            }
            Report(() =>
            {
                image.MetaData = metadata;
                if (picture != null)
                    image.Thumbnail = picture;
            });
        }

        /// <summary>
        /// Decodes the file into the picture's frame and bitmap, unless they are there already.
        /// </summary>
        protected IImageFrame LoadFrame(IP2ImageViewModel image)
        {
            IImageFrame frame = image.Frame ?? owner.storageManager.LoadFrame(image.File.LocalPath);
            Report(() =>
            {
                image.Frame = frame;
                image.Bitmap = WPFInterop.CreateBitmapSource(frame);
            });
            return frame;
        }
    }

    /// <summary>
    /// Reads the metadata and, when the owner loads thumbnails, the thumbnails of pictures. Tracked,
    /// it adds each picture to the list as it is read and reports start, progress and end; in the
    /// background it reads the thumbnails alone and reports only the end.
    /// </summary>
    class IP2AsyncThumbnailExtractor : IP2AsyncOperation
    {
        private readonly IList<IP2ImageViewModel> images;

        private readonly bool tracked;

        public IP2AsyncThumbnailExtractor(IP2ImagesViewModel owner, IList<IP2ImageViewModel> images, bool tracked)
            : base(owner)
        {
            this.images = images.ToList();
            this.tracked = tracked;
            Start();
        }

        protected override void Execute()
        {
            if (tracked)
                Report(() => owner.ExecuteOnExtractionStart(images));
            for (int i = 0; i < images.Count && !IsCancelationSignaled; i++)
            {
                IP2ImageViewModel image = images[i];
                try
                {
                    ReadFile(image, !tracked || owner.LoadThumbnails);
                    if (tracked)
                        Report(() => owner.ExecuteOnExtractionProgressed(image, 100f * (i + 1) / images.Count));
                }
                catch (Exception ex)
                {
                    if (tracked)
                        Report(() => owner.ExecuteOnError(Error(IP2Error.LOADING_IMAGE, ex, image), dispatcher));
                }
            }
            if (!tracked)
                Report(() => owner.ExecuteOnThumbnailInBackgroundExtractionSucceeded(images));
            else if (IsCancelationSignaled)
                Finish(() => owner.ExecuteOnExtractionCanceled(images));
            else
                Finish(() => owner.ExecuteOnExtractionSucceeded(images));
        }
    }

    /// <summary>
    /// Decodes a picture's file into its frame and bitmap, with its metadata when they are not
    /// read yet.
    /// </summary>
    class IP2AsyncImageLoader : IP2AsyncOperation
    {
        private readonly IP2ImageViewModel image;

        public IP2AsyncImageLoader(IP2ImagesViewModel owner, IP2ImageViewModel image)
            : base(owner)
        {
            this.image = image;
            Start();
        }

        protected override void Execute()
        {
            string path = image.File.LocalPath;
            try
            {
                Report(() => owner.ExecuteOnLoadingProgressed(image, 0));
                if (image.MetaData == null)
                    ReadFile(image, false);
                if (IsCancelationSignaled)
                {
                    Finish(() => owner.ExecuteOnLoadingCanceled(image, path));
                    return;
                }
                LoadFrame(image);
                Report(() => owner.ExecuteOnLoadingProgressed(image, 100));
                Finish(() => owner.ExecuteOnLoadingSucceeded(image, path));
            }
            catch (Exception ex)
            {
                Finish(() => owner.ExecuteOnError(Error(IP2Error.LOADING_IMAGE, ex, image), dispatcher));
            }
        }
    }

    /// <summary>
    /// Runs a job on a picture's frame. The result becomes the picture's preview or, for the
    /// original, its frame and bitmap.
    /// </summary>
    class IP2AsyncJobExecutor : IP2AsyncOperation
    {
        private readonly IP2ImageViewModel image;

        private readonly IImageFrame original;

        private readonly IFrameJob job;

        private readonly bool toOriginal;

        public IP2AsyncJobExecutor(IP2ImagesViewModel owner, IP2ImageViewModel image, IImageFrame original, IFrameJob job, bool toOriginal)
            : base(owner)
        {
            this.image = image;
            this.original = original;
            this.job = job;
            this.toOriginal = toOriginal;
            Start();
        }

        protected override void Execute()
        {
            string path = image.File.LocalPath;
            try
            {
                Report(() => owner.ExecuteOnTransformationProgressed(image, 0));
                IImageFrame result = job.Execute(original);
                BitmapSource bitmap = WPFInterop.CreateBitmapSource(result);
                if (IsCancelationSignaled)
                {
                    Finish(() => owner.ExecuteOnTransformationCanceled(image, path));
                    return;
                }
                uint width, height, stride;
                PixelFormat format;
                result.GetMetrics(out width, out height, out stride, out format);
                Finish(() =>
                {
                    if (toOriginal)
                    {
                        image.Frame = result;
                        image.Bitmap = bitmap;
                    }
                    else
                    {
                        image.PreviewFrame = result;
                        image.PreviewMetaData = new ImageFileMetadata { Width = width, Height = height };
                        image.PreviewBitmap = bitmap;
                    }
                    owner.ExecuteOnTransformationProgressed(image, 100);
                    owner.ExecuteOnTransformationSucceeded(image, path);
                });
            }
            catch (Exception ex)
            {
                Finish(() => owner.ExecuteOnError(Error(IP2Error.EXECUTING, ex, image), dispatcher));
            }
        }
    }

    /// <summary>
    /// Saves a picture with the owner's job to a file, in the format its extension names, once
    /// the owner approves.
    /// </summary>
    class IP2AsyncImageSaver : IP2AsyncOperation
    {
        private readonly IP2ImageViewModel image;

        private readonly string path;

        public IP2AsyncImageSaver(IP2ImagesViewModel owner, IP2ImageViewModel image, string path)
            : base(owner)
        {
            this.image = image;
            this.path = path;
            Start();
        }

        protected override void Execute()
        {
            Uri target = new Uri(path);
            ImageFileFormat format = WPFInterop.GetFormatFromPath(path);
            bool approved = false;
            Report(() => approved = owner.ExecuteOnApproveSaving(new List<IP2ImageViewModel> { image }, image, ref target, ref format));
            if (!approved || IsCancelationSignaled)
            {
                Finish(() => owner.ExecuteOnSaveCanceled(image, path));
                return;
            }
            try
            {
                Report(() => owner.ExecuteOnSaveProgressed(image, 0));
                IFrameJob job = owner.hdx4ImageProcessor.CreateFrameJobFromXml(owner.CurrentXmlProfile, null);
                owner.imageSerializer.SaveFrame(job.Execute(LoadFrame(image)), target.LocalPath, format, owner.CompressionRatio);
                Report(() => owner.ExecuteOnSaveProgressed(image, 100));
                Finish(() => owner.ExecuteOnSaveSucceeded(image, target.LocalPath));
            }
            catch (Exception ex)
            {
                Finish(() => owner.ExecuteOnError(Error(IP2Error.SAVING_IMAGE, ex, image), dispatcher));
            }
        }
    }

    /// <summary>
    /// Loads or saves pictures one after the other. Each picture to save needs the owner's
    /// approval, which may change its job, destination and format: it goes to the destination
    /// file the approval names, in its format. An error asks the owner whether to stop.
    /// </summary>
    class IP2AsyncBatchProcessor : IP2AsyncOperation
    {
        private readonly IP2BatchType type;

        private readonly IList<IP2ImageViewModel> images;

        private readonly IFrameJob job;

        private readonly Uri destination;

        private readonly ImageFileFormat format;

        public IP2AsyncBatchProcessor(IP2ImagesViewModel owner, IP2BatchType type, IList<IP2ImageViewModel> images, IFrameJob job, Uri destination, ImageFileFormat format)
            : base(owner)
        {
            this.type = type;
            this.images = images;
            this.job = job;
            this.destination = destination;
            this.format = format;
            Start();
        }

        protected override void Execute()
        {
            for (int i = 0; i < images.Count && !IsCancelationSignaled; i++)
            {
                IP2ImageViewModel image = images[i];
                IFrameJob imageJob = job;
                Uri target = destination;
                ImageFileFormat imageFormat = format;
                bool approved = type == IP2BatchType.LOADING;
                Report(() =>
                {
                    owner.ExecuteOnBatchProgressed(type, images, image, 0);
                    if (!approved)
                        approved = owner.ExecuteOnBatchApprove(images, image, ref imageJob, ref target, ref imageFormat);
                });
                if (!approved)
                    continue;
                try
                {
                    if (type == IP2BatchType.LOADING)
                    {
                        ReadFile(image, owner.LoadThumbnails);
                        LoadFrame(image);
                        target = image.File;
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target.LocalPath));
                        owner.imageSerializer.SaveFrame(imageJob.Execute(owner.storageManager.LoadFrame(image.File.LocalPath)), target.LocalPath, imageFormat, owner.CompressionRatio);
                    }
                    Report(() =>
                    {
                        owner.ExecuteOnBatchProgressed(type, images, image, 100);
                        owner.ExecuteOnBatchItemSucceeded(type, images, image, target);
                    });
                }
                catch (Exception ex)
                {
                    bool stop = true;
                    Report(() => stop = owner.ExecuteOnBatchError(type, images, image, Error(type == IP2BatchType.SAVING ? IP2Error.SAVING_IMAGE : IP2Error.LOADING_IMAGE, ex, image), dispatcher));
                    if (stop)
                        SignalCancelation();
                }
                Report(() => owner.ExecuteOnBatchOverallProgressed(type, images, 100f * (i + 1) / images.Count));
            }
            if (IsCancelationSignaled)
                Finish(() => owner.ExecuteOnBatchCanceled(type, images));
            else
                Finish(() => owner.ExecuteOnBatchSucceeded(type, images));
        }
    }
}
