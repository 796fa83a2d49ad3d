using System;
using HDX4.ImageProcessor2.Interop;

namespace IP2ViewModel
{
    /// <summary>
    /// How a resize is given: in percent of the picture or in pixels.
    /// </summary>
    public enum IP2RESIZEPARAMS
    {
        PERCENT,
        PIXEL
    }

    public enum IP2BatchType
    {
        SAVING,
        LOADING
    }

    /// <summary>
    /// The step of the image layer that failed.
    /// </summary>
    public enum IP2Error
    {
        INITIALIZE_HDX4IMAGEPROCESSOR2,
        LOADING_IMAGE,
        SAVING_IMAGE,
        EXECUTING
    }

    /// <summary>
    /// What failed, with the engine's result, the exception and the picture concerned.
    /// </summary>
    class IP2ErrorInformation
    {
        public IP2Error error;

        public ResultCode imageProcessorResultCode;

        public Exception ex;

        public IP2ImageViewModel imageViewModel;
    }
}
