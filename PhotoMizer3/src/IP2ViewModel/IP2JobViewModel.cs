/*
 * Turns the switches and values of every editing module into one job fragment and keeps the
 * current picture's preview in step with it. Each property setter raises PropertyChanged. The
 * constructor's handler answers every such change by building the fragment anew in Xml and
 * rendering only when the text differs from the one last rendered, so changing a value of a module
 * that is off renders nothing. RefreshCurrent skips that comparison, which is needed when the
 * fragment stays the same but the picture or the red-eye list has changed. A render stores the
 * fragment as the images view model's current profile, asks a running job executor to stop, and
 * then starts the transformation of the current picture.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace IP2ViewModel
{
    /// <summary>
    /// The edit of the current picture: every module's switch and values. From the modules that
    /// are on it writes the job, a FrameTransformList fragment (see the image engine's FrameJob
    /// for its elements), and whenever the fragment changes, or RefreshCurrent is called, it hands
    /// it to the images view model as the profile to save with and renders the preview anew.
    /// </summary>
    class IP2JobViewModel : IP2BaseViewModel
    {
        /// <summary>
        /// Built by MainViewModel and shared with it; Render reads its running operation and
        /// current picture and writes its profile.
        /// </summary>
        private readonly IP2ImagesViewModel imagesViewModel;

        /// <summary>
        /// The fragment the preview was last rendered with.
        /// </summary>
        private string renderedXml;

        public IP2JobViewModel(IP2ImagesViewModel imagesViewModel)
        {
            this.imagesViewModel = imagesViewModel;
            // Every property change of this object ends here, including flags that Xml never
            // reads; Render(false) returns at once when the fragment text is unchanged. Until the
            // first render renderedXml is null, so even an empty fragment differs from it and
            // renders.
            PropertyChanged += (sender, e) => Render(false);
        }

        /// <summary>
        /// A red-eye spot, in pixels of the original.
        /// </summary>
        public class RedEyeValueContainer
        {
            /// <summary>
            /// Each value is written unchanged into an Eye element: X as x, Y as y, RadiusX as
            /// radiusX and RadiusY as radiusY.
            /// </summary>
            public double X { get; set; }

            public double Y { get; set; }

            public double RadiusX { get; set; }

            public double RadiusY { get; set; }
        }

        /// <summary>
        /// The red-eye spots. Changing the list raises no notification, so whoever changes it
        /// calls RefreshCurrent.
        /// </summary>
        public IList<RedEyeValueContainer> RedEyesValues { get; } = new ObservableCollection<RedEyeValueContainer>();

        /// <summary>
        /// Off at start, so a new job has no Optimize element even though auto optimization and
        /// auto colour start on. All five optimize values reach the job only through this switch.
        /// </summary>
        private bool _optimizeIsEnabled;
        public bool OptimizeIsEnabled
        {
            get { return _optimizeIsEnabled; }
            set
            {
                _optimizeIsEnabled = value;
                OnPropertyChanged("OptimizeIsEnabled");
            }
        }

        /// <summary>
        /// Written as the auto attribute; while it is true, the fragment still carries
        /// OptimizeValue beside it.
        /// </summary>
        private bool _autoOptimizeIsEnabled = true;
        public bool AutoOptimizeIsEnabled
        {
            get { return _autoOptimizeIsEnabled; }
            set
            {
                _autoOptimizeIsEnabled = value;
                OnPropertyChanged("AutoOptimizeIsEnabled");
            }
        }

        private double _optimizeValue = 50;
        /// <summary>
        /// Strength of the manual optimization in percent.
        /// </summary>
        public double OptimizeValue
        {
            get { return _optimizeValue; }
            set
            {
                _optimizeValue = value;
                OnPropertyChanged("OptimizeValue");
            }
        }

        /// <summary>
        /// Written as autoColor in the same element as ColorValue, so both always travel together.
        /// </summary>
        private bool _autoColorIsEnabled = true;
        public bool AutoColorIsEnabled
        {
            get { return _autoColorIsEnabled; }
            set
            {
                _autoColorIsEnabled = value;
                OnPropertyChanged("AutoColorIsEnabled");
            }
        }

        private double _colorValue = 50;
        /// <summary>
        /// Strength of the manual colour correction in percent.
        /// </summary>
        public double ColorValue
        {
            get { return _colorValue; }
            set
            {
                _colorValue = value;
                OnPropertyChanged("ColorValue");
            }
        }

        /// <summary>
        /// Reaches the engine only as the hdr attribute of Optimize, so it has no effect while
        /// OptimizeIsEnabled is false.
        /// </summary>
        private bool _hDRIsEnabled;
        public bool HDRIsEnabled
        {
            get { return _hDRIsEnabled; }
            set
            {
                _hDRIsEnabled = value;
                OnPropertyChanged("HDRIsEnabled");
            }
        }

        /// <summary>
        /// Not enough on its own. Xml writes RedEyes only while RedEyesValues holds at least one
        /// spot, so switching this on with an empty list leaves the fragment, and with it the
        /// preview, unchanged.
        /// </summary>
        private bool _redEyesIsEnabled;
        public bool RedEyesIsEnabled
        {
            get { return _redEyesIsEnabled; }
            set
            {
                _redEyesIsEnabled = value;
                OnPropertyChanged("RedEyesIsEnabled");
            }
        }

        /// <summary>
        /// A change of this flag leaves Xml the same, so the Render it triggers returns without
        /// rendering.
        /// </summary>
        private bool _redEyesUndoIsEnabled;
        /// <summary>
        /// Whether there is a red-eye spot to take back.
        /// </summary>
        public bool RedEyesUndoIsEnabled
        {
            get { return _redEyesUndoIsEnabled; }
            set
            {
                _redEyesUndoIsEnabled = value;
                OnPropertyChanged("RedEyesUndoIsEnabled");
            }
        }

        /// <summary>
        /// Written as intensity inside RedEyes only, so it matters only while that element is
        /// written.
        /// </summary>
        private double _redEyesIntensity = 80;
        /// <summary>
        /// In percent.
        /// </summary>
        public double RedEyesIntensity
        {
            get { return _redEyesIntensity; }
            set
            {
                _redEyesIntensity = value;
                OnPropertyChanged("RedEyesIntensity");
            }
        }

        private double _redEyesBorderWidth = 2;
        /// <summary>
        /// In pixels.
        /// </summary>
        public double RedEyesBorderWidth
        {
            get { return _redEyesBorderWidth; }
            set
            {
                _redEyesBorderWidth = value;
                OnPropertyChanged("RedEyesBorderWidth");
            }
        }

        /// <summary>
        /// Switches the Repair element. Its three values are written whether ArtefactsIsEnabled is
        /// true or false.
        /// </summary>
        private bool _repairIsEnabled;
        public bool RepairIsEnabled
        {
            get { return _repairIsEnabled; }
            set
            {
                _repairIsEnabled = value;
                OnPropertyChanged("RepairIsEnabled");
            }
        }

        /// <summary>
        /// Goes out as the deblock attribute of Repair.
        /// </summary>
        private bool _artefactsIsEnabled;
        /// <summary>
        /// Whether the repair removes compression blocks.
        /// </summary>
        public bool ArtefactsIsEnabled
        {
            get { return _artefactsIsEnabled; }
            set
            {
                _artefactsIsEnabled = value;
                OnPropertyChanged("ArtefactsIsEnabled");
            }
        }

        private double _artefactsValue = 50;
        /// <summary>
        /// In percent.
        /// </summary>
        public double ArtefactsValue
        {
            get { return _artefactsValue; }
            set
            {
                _artefactsValue = value;
                OnPropertyChanged("ArtefactsValue");
            }
        }

        /// <summary>
        /// Written as the blending attribute of Repair.
        /// </summary>
        private double _artefactsBlendingIntensity = 50;
        public double ArtefactsBlendingIntensity
        {
            get { return _artefactsBlendingIntensity; }
            set
            {
                _artefactsBlendingIntensity = value;
                OnPropertyChanged("ArtefactsBlendingIntensity");
            }
        }

        /// <summary>
        /// The user's switch for resizing; MainViewModel also passes it to the zoom reset after
        /// each transformation. The job resizes only when ResizeTechnicalIsEnabled is true as well.
        /// </summary>
        private bool _isResizeEnabled;
        public bool IsResizeEnabled
        {
            get { return _isResizeEnabled; }
            set
            {
                _isResizeEnabled = value;
                OnPropertyChanged("IsResizeEnabled");
            }
        }

        private bool _resizeTechnicalIsEnabled;
        /// <summary>
        /// Whether a size has been applied; only then the job resizes.
        /// </summary>
        public bool ResizeTechnicalIsEnabled
        {
            get { return _resizeTechnicalIsEnabled; }
            set
            {
                _resizeTechnicalIsEnabled = value;
                OnPropertyChanged("ResizeTechnicalIsEnabled");
            }
        }

        /// <summary>
        /// Only PIXEL writes unit="pixel"; every other value, PERCENT among them, writes "percent".
        /// </summary>
        private IP2RESIZEPARAMS _resizeParams = IP2RESIZEPARAMS.PERCENT;
        public IP2RESIZEPARAMS ResizeParams
        {
            get { return _resizeParams; }
            set
            {
                _resizeParams = value;
                OnPropertyChanged("ResizeParams");
            }
        }

        private double _resizeScaleWidth = 100;
        /// <summary>
        /// In percent or pixels, as ResizeParams says.
        /// </summary>
        public double ResizeScaleWidth
        {
            get { return _resizeScaleWidth; }
            set
            {
                _resizeScaleWidth = value;
                OnPropertyChanged("ResizeScaleWidth");
            }
        }

        private double _resizeScaleHeight = 100;
        /// <summary>
        /// In percent or pixels, as ResizeParams says.
        /// </summary>
        public double ResizeScaleHeight
        {
            get { return _resizeScaleHeight; }
            set
            {
                _resizeScaleHeight = value;
                OnPropertyChanged("ResizeScaleHeight");
            }
        }

        /// <summary>
        /// Written as keepProportions. MainViewModel copies it from IsResizeWithEnabled whenever a
        /// size is applied.
        /// </summary>
        private bool _resizeKeepProportions = true;
        public bool ResizeKeepProportions
        {
            get { return _resizeKeepProportions; }
            set
            {
                _resizeKeepProportions = value;
                OnPropertyChanged("ResizeKeepProportions");
            }
        }

        /// <summary>
        /// Written as a plain number, as it is; nothing here checks the range.
        /// </summary>
        private int _resizeInterpolation;
        /// <summary>
        /// The engine's interpolation, 0 to 6.
        /// </summary>
        public int ResizeInterpolation
        {
            get { return _resizeInterpolation; }
            set
            {
                _resizeInterpolation = value;
                OnPropertyChanged("ResizeInterpolation");
            }
        }

        private bool _rotateIsEnabled;
        public bool RotateIsEnabled
        {
            get { return _rotateIsEnabled; }
            set
            {
                _rotateIsEnabled = value;
                OnPropertyChanged("RotateIsEnabled");
            }
        }

        /// <summary>
        /// Goes out unchecked as the angle attribute of Rotate.
        /// </summary>
        private int _rotateValue;
        /// <summary>
        /// 0, 90, 180 or 270 degrees, counterclockwise.
        /// </summary>
        public int RotateValue
        {
            get { return _rotateValue; }
            set
            {
                _rotateValue = value;
                OnPropertyChanged("RotateValue");
            }
        }

        /// <summary>
        /// Writes nothing alone. Negative is added only while InvertNegativeIsEnabled is true too,
        /// and the element carries no attributes.
        /// </summary>
        private bool _negativeIsEnabled;
        public bool NegativeIsEnabled
        {
            get { return _negativeIsEnabled; }
            set
            {
                _negativeIsEnabled = value;
                OnPropertyChanged("NegativeIsEnabled");
            }
        }

        private bool _invertNegativeIsEnabled;
        /// <summary>
        /// Whether the negative inverts the colours.
        /// </summary>
        public bool InvertNegativeIsEnabled
        {
            get { return _invertNegativeIsEnabled; }
            set
            {
                _invertNegativeIsEnabled = value;
                OnPropertyChanged("InvertNegativeIsEnabled");
            }
        }

        private bool _tiltShiftIsEnabled;
        public bool TiltShiftIsEnabled
        {
            get { return _tiltShiftIsEnabled; }
            set
            {
                _tiltShiftIsEnabled = value;
                OnPropertyChanged("TiltShiftIsEnabled");
            }
        }

        /// <summary>
        /// Until this is true, TiltShiftIsEnabled alone adds nothing to the fragment.
        /// </summary>
        private bool _tiltShiftIsTechnicalEnabled;
        /// <summary>
        /// Whether the sharp area has been set; only then the job tilt-shifts.
        /// </summary>
        public bool TiltShiftIsTechnicalEnabled
        {
            get { return _tiltShiftIsTechnicalEnabled; }
            set
            {
                _tiltShiftIsTechnicalEnabled = value;
                OnPropertyChanged("TiltShiftIsTechnicalEnabled");
            }
        }

        private bool _tiltShiftUndoIsEnabled;
        /// <summary>
        /// Whether there is a sharp area to take back.
        /// </summary>
        public bool TiltShiftUndoIsEnabled
        {
            get { return _tiltShiftUndoIsEnabled; }
            set
            {
                _tiltShiftUndoIsEnabled = value;
                OnPropertyChanged("TiltShiftUndoIsEnabled");
            }
        }

        /// <summary>
        /// Each of the four area setters raises its own change. Setting the area one value at a
        /// time therefore can render up to four times while both tilt-shift flags are on; a render
        /// that finds the fragment unchanged returns at once.
        /// </summary>
        private int _tiltShiftX;
        /// <summary>
        /// The sharp area, in pixels of the original.
        /// </summary>
        public int TiltShiftX
        {
            get { return _tiltShiftX; }
            set
            {
                _tiltShiftX = value;
                OnPropertyChanged("TiltShiftX");
            }
        }

        private int _tiltShiftY;
        public int TiltShiftY
        {
            get { return _tiltShiftY; }
            set
            {
                _tiltShiftY = value;
                OnPropertyChanged("TiltShiftY");
            }
        }

        private int _tiltShiftWidth;
        public int TiltShiftWidth
        {
            get { return _tiltShiftWidth; }
            set
            {
                _tiltShiftWidth = value;
                OnPropertyChanged("TiltShiftWidth");
            }
        }

        private int _tiltShiftHeight;
        public int TiltShiftHeight
        {
            get { return _tiltShiftHeight; }
            set
            {
                _tiltShiftHeight = value;
                OnPropertyChanged("TiltShiftHeight");
            }
        }

        /// <summary>
        /// Written as blur. MainViewModel sets it from a profile's whole-number Blur.
        /// </summary>
        private double _tiltShiftBlurRadius = 50;
        /// <summary>
        /// In percent.
        /// </summary>
        public double TiltShiftBlurRadius
        {
            get { return _tiltShiftBlurRadius; }
            set
            {
                _tiltShiftBlurRadius = value;
                OnPropertyChanged("TiltShiftBlurRadius");
            }
        }

        /// <summary>
        /// Written as border; a profile's Decline sets it.
        /// </summary>
        private double _tiltShiftBorderSize = 20;
        /// <summary>
        /// In pixels.
        /// </summary>
        public double TiltShiftBorderSize
        {
            get { return _tiltShiftBorderSize; }
            set
            {
                _tiltShiftBorderSize = value;
                OnPropertyChanged("TiltShiftBorderSize");
            }
        }

        /// <summary>
        /// Turned on by Cut; nothing in this class turns it off again.
        /// </summary>
        private bool _cutIsEnabled;
        public bool CutIsEnabled
        {
            get { return _cutIsEnabled; }
            set
            {
                _cutIsEnabled = value;
                OnPropertyChanged("CutIsEnabled");
            }
        }

        private int _cutX;
        /// <summary>
        /// The part kept, in pixels of the original.
        /// </summary>
        public int CutX
        {
            get { return _cutX; }
            set
            {
                _cutX = value;
                OnPropertyChanged("CutX");
            }
        }

        private int _cutY;
        public int CutY
        {
            get { return _cutY; }
            set
            {
                _cutY = value;
                OnPropertyChanged("CutY");
            }
        }

        private int _cutWidth;
        public int CutWidth
        {
            get { return _cutWidth; }
            set
            {
                _cutWidth = value;
                OnPropertyChanged("CutWidth");
            }
        }

        private int _cutHeight;
        public int CutHeight
        {
            get { return _cutHeight; }
            set
            {
                _cutHeight = value;
                OnPropertyChanged("CutHeight");
            }
        }

        /// <summary>
        /// MainViewModel's UpdateJobEffects sets this and the other three effect properties
        /// together. It sets a property to null when its module is off or has nothing chosen.
        /// </summary>
        private IP2EffectsViewModel _blackWhiteEffect;
        /// <summary>
        /// The black and white effect, or null for none.
        /// </summary>
        public IP2EffectsViewModel BlackWhiteEffect
        {
            get { return _blackWhiteEffect; }
            set
            {
                _blackWhiteEffect = value;
                OnPropertyChanged("BlackWhiteEffect");
            }
        }

        private IP2EffectsViewModel _analogEffect;
        /// <summary>
        /// The analog effect, or null for none.
        /// </summary>
        public IP2EffectsViewModel AnalogEffect
        {
            get { return _analogEffect; }
            set
            {
                _analogEffect = value;
                OnPropertyChanged("AnalogEffect");
            }
        }

        private IP2EffectsViewModel _distortionEffect;
        /// <summary>
        /// The distortion, or null for none.
        /// </summary>
        public IP2EffectsViewModel DistortionEffect
        {
            get { return _distortionEffect; }
            set
            {
                _distortionEffect = value;
                OnPropertyChanged("DistortionEffect");
            }
        }

        /// <summary>
        /// Written as strength, and only while DistortionEffect is set.
        /// </summary>
        private double _distortionEffectIntensity = 50;
        /// <summary>
        /// In percent.
        /// </summary>
        public double DistortionEffectIntensity
        {
            get { return _distortionEffectIntensity; }
            set
            {
                _distortionEffectIntensity = value;
                OnPropertyChanged("DistortionEffectIntensity");
            }
        }

        private IP2EffectsViewModel _borderEffect;
        /// <summary>
        /// The border, or null for none.
        /// </summary>
        public IP2EffectsViewModel BorderEffect
        {
            get { return _borderEffect; }
            set
            {
                _borderEffect = value;
                OnPropertyChanged("BorderEffect");
            }
        }

        /// <summary>
        /// The job of the modules that are on, in the order the engine runs it: the filters that
        /// work on the original's pixels first, then cut, rotate and resize, then the effects.
        /// </summary>
        public string Xml
        {
            get
            {
                // Elements enter the list in the order of the if blocks below, and that is the
                // order the engine runs them, so a new module is placed by where its block stands.
                // XAttribute writes bools as true or false and numbers in the invariant format,
                // for example 12.5, never 12,5.
                List<XElement> job = new List<XElement>();
                // The five optimize values travel together; with auto on, the manual strength is
                // still written.
                if (OptimizeIsEnabled)
                    job.Add(new XElement("Optimize", new XAttribute("auto", AutoOptimizeIsEnabled), new XAttribute("value", OptimizeValue),
                        new XAttribute("autoColor", AutoColorIsEnabled), new XAttribute("color", ColorValue), new XAttribute("hdr", HDRIsEnabled)));
                // An enabled module with an empty spot list adds nothing. With two spots the
                // element holds two Eye children, in list order.
                if (RedEyesIsEnabled && RedEyesValues.Count > 0)
                    job.Add(new XElement("RedEyes", new XAttribute("intensity", RedEyesIntensity), new XAttribute("borderWidth", RedEyesBorderWidth),
                        RedEyesValues.Select(eye => new XElement("Eye", new XAttribute("x", eye.X), new XAttribute("y", eye.Y),
                            new XAttribute("radiusX", eye.RadiusX), new XAttribute("radiusY", eye.RadiusY)))));
                if (RepairIsEnabled)
                    job.Add(new XElement("Repair", new XAttribute("deblock", ArtefactsIsEnabled), new XAttribute("artefacts", ArtefactsValue),
                        new XAttribute("blending", ArtefactsBlendingIntensity)));
                // Needs both the user's switch and a sharp area that has been set.
                if (TiltShiftIsEnabled && TiltShiftIsTechnicalEnabled)
                    job.Add(new XElement("TiltShift", new XAttribute("x", TiltShiftX), new XAttribute("y", TiltShiftY), new XAttribute("width", TiltShiftWidth),
                        new XAttribute("height", TiltShiftHeight), new XAttribute("blur", TiltShiftBlurRadius), new XAttribute("border", TiltShiftBorderSize)));
                if (CutIsEnabled)
                    job.Add(new XElement("Cut", new XAttribute("x", CutX), new XAttribute("y", CutY), new XAttribute("width", CutWidth), new XAttribute("height", CutHeight)));
                if (RotateIsEnabled)
                    job.Add(new XElement("Rotate", new XAttribute("angle", RotateValue)));
                // A resize counts only once a size has been applied. Switching the module on
                // before that leaves the fragment as it was.
                if (IsResizeEnabled && ResizeTechnicalIsEnabled)
                    job.Add(new XElement("Resize", new XAttribute("width", ResizeScaleWidth), new XAttribute("height", ResizeScaleHeight),
                        new XAttribute("unit", ResizeParams == IP2RESIZEPARAMS.PIXEL ? "pixel" : "percent"),
                        new XAttribute("keepProportions", ResizeKeepProportions), new XAttribute("interpolation", ResizeInterpolation)));
                if (NegativeIsEnabled && InvertNegativeIsEnabled)
                    job.Add(new XElement("Negative"));
                // BlackWhite first, then Analog, each as a plain Effect element. Null slots are
                // skipped, so none, one or two elements are written. The name is the text form of
                // the effect view model's Effect value, the same text that MainViewModel's
                // FindEffect matches against a profile.
                foreach (IP2EffectsViewModel effect in new[] { BlackWhiteEffect, AnalogEffect }.Where(effect => effect != null))
                    job.Add(new XElement("Effect", new XAttribute("name", effect.Effect)));
                if (DistortionEffect != null)
                    job.Add(new XElement("Distortion", new XAttribute("name", DistortionEffect.Effect), new XAttribute("strength", DistortionEffectIntensity)));
                if (BorderEffect != null)
                    job.Add(new XElement("Border", new XAttribute("name", BorderEffect.Effect)));
                // Joined with no root element and no line breaks; with every module off the result
                // is the empty string. Example: Rotate alone at 90 gives <Rotate angle="90" />.
                return string.Concat(job.Select(element => element.ToString(SaveOptions.DisableFormatting)));
            }
        }

        /// <summary>
        /// Keeps the given rectangle of the original, in its pixels.
        /// </summary>
        public void Cut(int x, int y, int right, int bottom)
        {
            // right and bottom are edges, so the size is their difference: Cut(10, 20, 110, 70)
            // keeps a 100 by 50 area at (10, 20). Each of the five setters raises its own change.
            // With cutting already on, the preview may render after each value; on a first cut,
            // CutIsEnabled comes last, so it renders once, with all four values in place.
            CutX = x;
            CutY = y;
            CutWidth = right - x;
            CutHeight = bottom - y;
            CutIsEnabled = true;
        }

        /// <summary>
        /// Renders the current picture's preview with the job as it is.
        /// </summary>
        public void RefreshCurrent()
        {
            // Passes true so the render happens even when the fragment equals the last one, as
            // after a new picture has loaded or RedEyesValues has changed.
            Render(true);
        }

        /// <summary>
        /// A rendering still running for an earlier job is asked to stop first.
        /// </summary>
        private void Render(bool always)
        {
            // Builds the fragment once and uses the same text for the comparison, the saved
            // profile and the render.
            string xml = Xml;
            if (!always && xml == renderedXml)
                return;
            // Stored before the render starts, so a later change that yields this same fragment
            // while the render runs does not start it again.
            renderedXml = xml;
            // Set on every render that goes ahead, so saving uses the fragment last rendered.
            imagesViewModel.CurrentXmlProfile = xml;
            // Only a running IP2AsyncJobExecutor is asked to stop. Any other running operation is
            // left as it is, and the new transformation starts either way.
            if (imagesViewModel.current_operation is IP2AsyncJobExecutor)
                imagesViewModel.current_operation.SignalCancelation();
            imagesViewModel.StartTransformation(imagesViewModel.CurrentImage, xml);
        }
    }
}
