using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using HDX4.ImageProcessor2.Interop;
using Ralbevel.ApplicationUtils;
using System.Windows.Media;
using IP2ViewModel;
using PhotoMizer3.ViewModel;
using PhotoMizer3.Utils;
using System.Drawing;
using PhotoMizer3.Cmds;
using Size = System.Windows.Size;
using Rectangle = System.Windows.Shapes.Rectangle;
using Point = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Interaction logic for ImageContextView.xaml
    /// </summary>
    public partial class ImageContextView : UserControl
    {
     

        /// <summary>
        /// Expects the element's RenderTransform to be a TransformGroup. The cast throws if it is
        /// not, and First throws InvalidOperationException if the group holds no
        /// TranslateTransform.
        /// </summary>
        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            return (TranslateTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is TranslateTransform);
        }


        /// <summary>
        /// Same lookup as GetTranslateTransform, but for the ScaleTransform child, and it throws in
        /// the same cases.
        /// </summary>
        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return (ScaleTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is ScaleTransform);
        }

        //############################################################################################
        //###################################       PRIVATE        ###################################
        //############################################################################################

        private double m_dblSplitViewSplitRatio = 0.5;  //middle

        /// <summary>
        /// Viewport centre in scrollGridOriginal coordinates, recorded after each plain scroll and
        /// each slider change. When no wheel position is pending, ScrollChanged uses it as the
        /// anchor that must stay put when the extent changes.
        /// </summary>
        private Point? lastCenterPositionOnTarget;
        /// <summary>
        /// Cursor position on the grid, set by the wheel handler just before it zooms. The next
        /// extent change in ScrollChanged reads it once and then clears it, so it takes priority
        /// over the centre anchor for exactly one zoom.
        /// </summary>
        private Point? lastMousePositionOnTarget;
        /// <summary>
        /// Not null while a pan drag is in progress. It holds the last mouse position in
        /// scrollSplitOriginal coordinates, so each MouseMove scrolls by the distance moved since
        /// the previous event.
        /// </summary>
        private Point? lastDragPoint;
        /// <summary>
        /// The selection overlay for cut, tilt-shift or red-eye. While it is not null, panning on
        /// the preview viewer is detached, and a second Enable call does nothing.
        /// </summary>
        private SelectionCanvas cutSelection;

        private bool redEyeIsActive;
        /// <summary>
        /// Start point of a red-eye drag in originalImage coordinates. It is set on the first mouse
        /// down while red-eye is active.
        /// </summary>
        private Point? redEyeDrawFirstPoint;

        /// <summary>
        /// True between the start of a rubber-band drag in RenderCutting and the release that turns
        /// it into a Cut call.
        /// </summary>
        private bool cuttingState;
        /// <summary>
        /// Anchor corner of the rubber-band rectangle in gridImagePreviewWindow coordinates. It is
        /// clamped to 0 when the press was outside the grid.
        /// </summary>
        private double cuttingPosX;
        private double cuttingPosY;

        /// <summary>
        /// Ratio of the current bitmap's Width to its PixelWidth, computed in ResetZoomScale. It
        /// starts at 1.0 so the zoom buttons step by 0.01 before any image has been fitted.
        /// </summary>
        private double _dblScaleCorrection = 1.0;

        /// <summary>
        /// A failure in InitializeComponent is only traced. Construction goes on, so the rest of
        /// the control may run without its named elements.
        /// </summary>
        public ImageContextView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                AppHelper.Instance.Tracer
                   .TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.Message);

                
            }

            // Listening on the main window, not on this control, lets Escape cancel a selection
            // whichever element has keyboard focus.
            Application.Current.MainWindow.KeyDown += MainWindow_KeyDown;
        }

        /// <summary>
        /// Rotates a point about the origin by a counter-clockwise angle given in degrees, using
        /// the standard 2D rotation. Example: angle 90 and point (10, 0) give cos ≈ 0 and sin = 1,
        /// so the result is about (0, 10). Float precision leaves tiny residues instead of exact
        /// zeros.
        /// </summary>
        public static System.Drawing.PointF RotatePoint(float angle, System.Drawing.Point pt)
        {
            double theta = angle * Math.PI / 180.0;
            float cosTheta = (float)Math.Cos(theta);
            float sinTheta = (float)Math.Sin(theta);

            return new System.Drawing.PointF
            (
                 pt.X * cosTheta - pt.Y * sinTheta,
                 pt.X * sinTheta + pt.Y * cosTheta
            );
        }


        /// <summary>
        /// Zooms about the cursor: it records the content position under the mouse at the old
        /// scale, changes the scale by one step, and then scrolls so that the same content position
        /// is again under the mouse.
        /// </summary>
        private void scrollSplitOriginal_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;

            // With no view model or no current image there is nothing to zoom. The event is not
            // marked handled, so the viewer scrolls natively.
            if (convertVM == null || convertVM.ImagesViewModel.CurrentImage == null)
            {
                return;
            }

            // Stored so that the ScrollChanged raised after layout anchors on the mouse and not on
            // the viewport centre.
            lastMousePositionOnTarget = Mouse.GetPosition(scrollGridOriginal);

            double centerOfViewportX;
            double centerOfViewportY;
            // The horizontal and vertical scales both come from the single slider value, because
            // zoom is always uniform.
            double xInPlainScroll = sliderScroll.Value;
            double yInPlainScroll = sliderScroll.Value;
            Point currentOriginalOffset = new Point(scrollSplitOriginal.HorizontalOffset, scrollSplitOriginal.VerticalOffset); //<== Midpoint image to scroll
            Point cursor = e.GetPosition(originalImage);                                                                     // coordinate where the mouse was

            // Content offset of the cursor at the old scale. Example: cursor at (100, 50) on the
            // image, scale 2 and offset (300, 100) give (500, 200).
            centerOfViewportX = cursor.X * xInPlainScroll + (currentOriginalOffset.X);
            centerOfViewportY = cursor.Y * yInPlainScroll + (currentOriginalOffset.Y);

            if (e.Delta > 0)
            {

                // Each wheel notch moves the scale by the slider's Minimum, which is the fit scale
                // or 1.0, whichever is smaller. The slider clamps the value to its Minimum and
                // Maximum range.
                sliderScroll.Value += sliderScroll.Minimum;
            }
            if (e.Delta < 0)
            {
                sliderScroll.Value -= sliderScroll.Minimum;
            }

            // Update cutarea
            if ((e.Delta != 0) && (cutSelection != null))
            {
                cutSelection.UpdateParent(scrollGridPreview);
            }

            // Keeps the anchor fixed under the cursor. Continuing the example with Minimum 0.5,
            // the scale goes from 2 to 2.5, and the offset becomes 500 - 100*2.5 = 250 and 200 -
            // 50*2.5 = 75.
            currentOriginalOffset.X = centerOfViewportX - cursor.X * sliderScroll.Value;
            currentOriginalOffset.Y = centerOfViewportY - cursor.Y * sliderScroll.Value;

            scrollSplitOriginal.ScrollToHorizontalOffset(currentOriginalOffset.X);
            scrollSplitOriginal.ScrollToVerticalOffset(currentOriginalOffset.Y);
            // The preview viewer gets the same offsets, so both panes always show the same region.
            scrollSplitPreview.ScrollToHorizontalOffset(currentOriginalOffset.X);
            scrollSplitPreview.ScrollToVerticalOffset(currentOriginalOffset.Y);
         
            // Workaround: If you use the native scroll with "AnyDirection = true" the scrollcursor will be lost and you have to click after using wheelscroll to zoom.
            // The problem is solved by using  the precise zoom implementation above(e.Handled = true)  
            e.Handled = true;
        }

     
       
        /// <summary>
        /// Shared by both viewers. When the extent changes (after a zoom), it moves the offsets to
        /// keep an anchor point still. After a plain scroll, it records the centre anchor and
        /// copies the offsets to the other viewer. Either way, the split line is refreshed when
        /// horizontal geometry changes.
        /// </summary>
        private void scrollSplitOriginal_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if ((e.ExtentHeightChange != 0) || (e.ExtentWidthChange != 0))
            {
                Point? targetBefore = null;
                Point? targetNow = null;

                // The wheel position takes priority. Without one, the centre recorded before the
                // zoom is compared with the centre now. With neither, the offsets are left as they
                // are.
                if (!lastMousePositionOnTarget.HasValue)
                {
                    if (lastCenterPositionOnTarget.HasValue)
                    {
                        var centerOfViewport = new Point(scrollSplitOriginal.ViewportWidth / 2,
                                                         scrollSplitOriginal.ViewportHeight / 2);
                        Point centerOfTargetNow =
                              scrollSplitOriginal.TranslatePoint(centerOfViewport, scrollGridOriginal);

                        targetBefore = lastCenterPositionOnTarget;
                        targetNow = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore = lastMousePositionOnTarget;
                    targetNow = Mouse.GetPosition(scrollGridOriginal);

                    // Cleared so that only the zoom that set it anchors on the mouse. Later extent
                    // changes fall back to the centre.
                    lastMousePositionOnTarget = null;
                }

                if (targetBefore.HasValue)
                {
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    // Converts grid-coordinate movement into scroll pixels, because the extent is
                    // the grid size times the current scale. Example: grid 1000 wide and extent
                    // 2500 give a factor of 2.5, so a 10-unit drift of the anchor moves the offset
                    // by 25.
                    double multiplicatorX = e.ExtentWidth / scrollGridOriginal.ActualWidth;
                    double multiplicatorY = e.ExtentHeight / scrollGridOriginal.ActualHeight;

                    double newOffsetX = scrollSplitOriginal.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                    double newOffsetY = scrollSplitOriginal.VerticalOffset - dYInTargetPixels * multiplicatorY;

                    // When the grid has no size yet, the division gives infinity or NaN. A NaN
                    // offset is skipped, and the offsets stay unchanged.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    scrollSplitOriginal.ScrollToHorizontalOffset(newOffsetX);
                    scrollSplitOriginal.ScrollToVerticalOffset(newOffsetY);
                    scrollSplitPreview.ScrollToHorizontalOffset(newOffsetX);
                    scrollSplitPreview.ScrollToVerticalOffset(newOffsetY);
                }
            }
            else if ((e.HorizontalChange != 0) || (e.VerticalChange != 0))
            {
                var centerOfViewport = new Point(scrollSplitOriginal.ViewportWidth / 2,
                                                 scrollSplitOriginal.ViewportHeight / 2);
                lastCenterPositionOnTarget = scrollSplitOriginal.TranslatePoint(centerOfViewport, scrollGridOriginal);

                // Whichever viewer scrolled, the other one is set to the same offsets. The preview
                // viewer's handler forwards here with its own sender, which is how the direction
                // is chosen.
                if (sender == scrollSplitPreview)
                {
                    this.scrollSplitOriginal.ScrollToVerticalOffset(e.VerticalOffset);
                    this.scrollSplitOriginal.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
                else
                {
                    this.scrollSplitPreview.ScrollToVerticalOffset(e.VerticalOffset);
                    this.scrollSplitPreview.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
            }

            // The splitter position depends on the horizontal offset and on the content width, so
            // only those changes trigger a refresh.
            if ((e.HorizontalChange != 0) || (e.ExtentWidthChange != 0))
            {
                UpdateSplitViewSplitter();
            }
        }

        /// <summary>
        /// Places the split button and sets a hard-edged opacity mask on the preview grid. A ratio
        /// of 0 or more is stored first; the default of -1 keeps the stored ratio. When the view
        /// model's toggle is visible, or there is no view model, the mask is removed instead.
        /// </summary>
        private void UpdateSplitViewSplitter(double dblSplitRatio = -1)
        {
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;
            if (convertVM != null && (convertVM.MainVM.ConvertViewModel.IsToggleVisible == false))
            {
                if (dblSplitRatio >= 0)
                {
                    m_dblSplitViewSplitRatio = dblSplitRatio;
                }

                // The visible image width is the smaller of extent and viewport. When the image is
                // narrower than the viewport, it is centred. Example: viewport 800 and extent 600
                // give an axis of 600 and a side gap of 100, so ratio 0.5 puts the button centre
                // at 100 + 300 = 400.
                double dblXaxis = Math.Min(scrollSplitPreview.ExtentWidth, scrollSplitPreview.ViewportWidth);
                double dblXaxisOffset = (scrollSplitPreview.ViewportWidth - dblXaxis) / 2;

                var vt = button_SplitViewSlider.Margin;
                vt.Left = dblXaxisOffset + (m_dblSplitViewSplitRatio) * dblXaxis - (button_SplitViewSlider.ActualWidth / 2);

                button_SplitViewSlider.Margin = vt;

                var dblColorstops = new GradientStopCollection();

                // Split position as a fraction of the whole preview content width, which is the
                // unit the gradient uses. Example: extent 2000, viewport 800, content offset 600
                // and ratio 0.5 give an axis of 800 and (600 + 400) / 2000 = 0.5.
                double dblMargin = (scrollSplitPreview.ContentHorizontalOffset + m_dblSplitViewSplitRatio * dblXaxis) / scrollSplitPreview.ExtentWidth;

                // Two stops share the split offset, so the mask jumps from transparent to white
                // there with no blend. Content left of the split is hidden from the preview grid,
                // and content right of it stays opaque. The end stops just fix the colours at both
                // ends of the horizontal gradient (angle 0).
                dblColorstops.Add(new GradientStop(Colors.Transparent, 0.0));
                dblColorstops.Add(new GradientStop(Colors.White, 1.0001));
                dblColorstops.Add(new GradientStop(Colors.Transparent, dblMargin));
                dblColorstops.Add(new GradientStop(Colors.White, dblMargin));

                var dblBrushMask = new LinearGradientBrush(dblColorstops, 0);
                scrollGridPreview.OpacityMask = dblBrushMask;
            }
            else
            {
                scrollGridPreview.OpacityMask = null;
            }
        }

        /// <summary>
        /// Dragging the split button: the cursor is clamped to the visible image span, then turned
        /// into a ratio between 0 and 1. Example: gap 100, axis 600 and cursor at 250 give (250 -
        /// 100) / 600 = 0.25.
        /// </summary>
        private void button_SplitViewSlider_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            double dblXaxis = Math.Min(scrollSplitPreview.ExtentWidth, scrollSplitPreview.ViewportWidth);
            double dblXaxisOffset = (scrollSplitPreview.ViewportWidth - dblXaxis) / 2;

            double MousePosX = e.GetPosition(scrollSplitPreview).X;
            if (MousePosX < dblXaxisOffset) MousePosX = dblXaxisOffset;
            if (MousePosX > scrollSplitPreview.ViewportWidth - dblXaxisOffset) MousePosX = scrollSplitPreview.ViewportWidth - dblXaxisOffset;

            // The ratio is applied only while the left button is down, so hovering over the button
            // does not move the split.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                UpdateSplitViewSplitter(((MousePosX - dblXaxisOffset) / dblXaxis));
            }
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the split in the middle once the layout has loaded.
            UpdateSplitViewSplitter(0.5);
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }


        /// <summary>
        /// Runs on every layout pass, so the button and mask keep up with resizes and scale changes
        /// that raise no scroll event.
        /// </summary>
        private void Grid_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateSplitViewSplitter();
        }

        /// <summary>
        /// Ends a pan: the arrow cursor comes back only when an image is loaded, capture is
        /// released on whichever viewer holds it, and clearing lastDragPoint stops MouseMove from
        /// scrolling.
        /// </summary>
        private void scrollSplitOriginal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (originalImage.Source != null)
            {
                scrollSplitOriginal.Cursor = Cursors.Arrow;

                scrollSplitPreview.Cursor = Cursors.Arrow;
            }

            if (scrollSplitOriginal.IsMouseCaptured)
            {
                scrollSplitOriginal.ReleaseMouseCapture();
            }

            if (scrollSplitPreview.IsMouseCaptured)
            {
                scrollSplitPreview.ReleaseMouseCapture();
            }


            lastDragPoint = null;

            // With red-eye drawing active, a mouse up leaves the stored start point in place and
            // draws nothing.
            RenderRedEye(false, true, false);
        }
 

        /// <summary>
        /// Starts a pan when the press is inside a viewer's viewport. Points beyond ViewportWidth
        /// or ViewportHeight, such as on the scroll bars, are left to the scroll viewer.
        /// </summary>
        private void scrollSplitOriginal_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          
            var posOriginal = e.GetPosition(scrollSplitOriginal);
            var posPreview = e.GetPosition(scrollSplitPreview);

            if ((posOriginal.X <= scrollSplitOriginal.ViewportWidth) && (posOriginal.Y < scrollSplitOriginal.ViewportHeight))
            {
                if (originalImage.Source != null)
                {
                    scrollSplitOriginal.Cursor = Cursors.SizeAll;
                    scrollSplitPreview.Cursor = Cursors.SizeAll;
                }

                // Drag deltas are always measured in scrollSplitOriginal coordinates, even when
                // the press starts on the preview viewer, because MouseMove reads its positions
                // from the same element.
                this.lastDragPoint = posOriginal;

                Mouse.Capture(scrollSplitOriginal);
                // WPF gives mouse capture to only one element at a time, so after these two calls
                // scrollSplitPreview holds it. Moves outside the control still reach the handlers
                // until button up.
                Mouse.Capture(scrollSplitPreview);
            }
            else if ((posPreview.X <= scrollSplitPreview.ViewportWidth) && (posPreview.Y < scrollSplitPreview.ViewportHeight))
            {
                scrollSplitOriginal.Cursor = Cursors.SizeAll;
                scrollSplitPreview.Cursor = Cursors.SizeAll;

                this.lastDragPoint = posOriginal;

                Mouse.Capture(scrollSplitOriginal);
                Mouse.Capture(scrollSplitPreview);
            }

            RenderRedEye(true, false, false);
        }

        /// <summary>
        /// Pans by the movement since the last event. Subtracting the delta makes the content
        /// follow the mouse: moving right by 20 lowers the horizontal offset by 20.
        /// </summary>
        private void scrollSplitOriginal_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(scrollSplitOriginal);

                double dX = posNow.X - lastDragPoint.Value.X;
                double dY = posNow.Y - lastDragPoint.Value.Y;

                // Updated before scrolling so the next event measures only its own movement.
                lastDragPoint = posNow;

                scrollSplitOriginal.ScrollToHorizontalOffset(scrollSplitOriginal.HorizontalOffset - dX);
                scrollSplitOriginal.ScrollToVerticalOffset(scrollSplitOriginal.VerticalOffset - dY);

                // Reads the original viewer's offset again after it has been scrolled, so the
                // preview is positioned from that updated value.
                scrollSplitPreview.ScrollToHorizontalOffset(scrollSplitOriginal.HorizontalOffset - dX);
                scrollSplitPreview.ScrollToVerticalOffset(scrollSplitOriginal.VerticalOffset - dY);
            }

            RenderRedEye(false, false, true);
        }

        /// <summary>
        /// Both viewers refit through ResetZoomScale on resize. That method only changes the zoom
        /// when it is still at the fit level, or when a flag forces it.
        /// </summary>
        private void scrollSplitOriginal_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResetZoomScale();
        }

        /// <summary>
        /// Each preview-viewer handler below forwards to its original-viewer counterpart, so both
        /// panes behave the same. The sender is passed on unchanged.
        /// </summary>
        private void scrollSplitPreview_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.scrollSplitOriginal_PreviewMouseWheel(sender, e);
        }

        private void scrollSplitPreview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.scrollSplitOriginal_ScrollChanged(sender, e);
        }


        private void scrollSplitPreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.scrollSplitOriginal_MouseLeftButtonUp(sender, e);
        }

        private void scrollSplitPreview_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.scrollSplitOriginal_PreviewMouseLeftButtonDown(sender, e);
        }

        private void scrollSplitPreview_MouseMove(object sender, MouseEventArgs e)
        {
            this.scrollSplitOriginal_MouseMove(sender, e);
        }

        private void scrollSplitPreview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.scrollSplitOriginal_SizeChanged(sender, e);
        }



        /// <summary>
        /// Applies the slider value as a uniform scale to both images. It then stores the current
        /// viewport centre, so a zoom that did not come from the wheel anchors on the centre in
        /// ScrollChanged.
        /// </summary>
        private void sliderScroll_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            scaleTransformOriginal.ScaleX = e.NewValue;
            scaleTransformOriginal.ScaleY = e.NewValue;

            scaleTransformPreview.ScaleX = e.NewValue;
            scaleTransformPreview.ScaleY = e.NewValue;

            var centerOfViewport = new Point(scrollSplitOriginal.ViewportWidth / 2,
                                                         scrollSplitOriginal.ViewportHeight / 2);
            lastCenterPositionOnTarget = scrollSplitOriginal.TranslatePoint(centerOfViewport, scrollGridOriginal);

        }

        /// <summary>
        /// Red-eye drawing state, driven by the three mouse handlers; each call sets exactly one
        /// flag. The first mouse down stores the start point. After that, each pure move draws an
        /// ellipse from the start point toward the cursor on a drawing surface made from
        /// originalImage. Nothing happens unless redEyeIsActive is true.
        /// </summary>
        private void RenderRedEye(bool mouseDown = false, bool mouseUp = false, bool mouseMove = false)
        {
            if (redEyeIsActive)
            {
                if (redEyeDrawFirstPoint.HasValue)
                {
                    if ((mouseMove == true) && (mouseDown == false) && (mouseUp == false))
                    {
                        using (Graphics g = Graphics.FromImage(MainWindow.
                            ConvertWpfImageToImage(originalImage)))
                        {
                            using (System.Drawing.SolidBrush myBrush =
                                new System.Drawing.SolidBrush(System.Drawing.ColorTranslator.FromHtml("#FF00FF")))
                            {

                                Point MousePos = Mouse.GetPosition(originalImage);

                                g.FillEllipse(myBrush, (int)redEyeDrawFirstPoint.Value.X, (int)redEyeDrawFirstPoint.Value.Y,
                                    (int)(redEyeDrawFirstPoint.Value.X - MousePos.X), (int)(redEyeDrawFirstPoint.Value.Y - MousePos.Y));

                            }
                        }
                    }
                }
                else
                {
                    if (mouseDown)
                    {
                        redEyeDrawFirstPoint = Mouse.GetPosition(originalImage);
                    }
                }
            }
        }

        /// <summary>
        /// Only refreshes the splitter, which reads the toggle state from the view model itself.
        /// </summary>
        public void ResetModeSettings(bool split)
        {
            UpdateSplitViewSplitter();
        }

        /// <summary>
        /// Read by the zoom buttons to size their step.
        /// </summary>
        public double ScaleCorrection
        {
            get { return _dblScaleCorrection; }
        }

        /// <summary>
        /// Recomputes the zoom range from the space available and the expected output size. It
        /// refits to the full image when the zoom is still at its minimum, when the slider has no
        /// range yet (Minimum 0), or when a new or resized image is flagged. Otherwise it keeps the
        /// current zoom and updates only the range. Nothing happens without a current bitmap.
        /// </summary>
        public void ResetZoomScale(bool bNewImage = false, bool bImageResized = false)
        {
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;
            if (convertVM != null  && convertVM.ImagesViewModel.CurrentImage != null && convertVM.ImagesViewModel.CurrentImage.Bitmap != null)
            {
                // The non-short-circuit | binds tighter than ||, so the flags are ORed together
                // first. The result is the same as a plain logical OR of all four conditions.
                if ((sliderScroll.Minimum == sliderScroll.Value) || (sliderScroll.Minimum == 0) | bNewImage | bImageResized)
                {
                    double dImgWidth = convertVM.ImagesViewModel.CurrentImage
                        .Bitmap.Width;
                    double dImgHeight = convertVM.ImagesViewModel.CurrentImage
                        .Bitmap.Height;

                    // The fit is computed on the size the output will have. Percent mode scales
                    // the bitmap size; for example, 1000 wide at 50% gives 500. Pixel mode scales
                    // by target width divided by the meta width: 1000 * 2000 / 4000 = 500. Any
                    // other mode uses the meta size directly. double.Parse throws if the meta
                    // values are not numeric.
                    if (bImageResized && convertVM.MainVM.ConvertJobViewModel.IsResizeEnabled)
                    {
                        if (convertVM.MainVM.ConvertJobViewModel.ResizeParams == IP2RESIZEPARAMS.PERCENT)
                        {
                            dImgWidth = dImgWidth * (convertVM.MainVM.ConvertJobViewModel.ResizeScaleWidth / 100.0);
                            dImgHeight = dImgHeight * (convertVM.MainVM.ConvertJobViewModel.ResizeScaleHeight / 100.0);
                        }
                        else if (convertVM.MainVM.ConvertJobViewModel.ResizeParams == IP2RESIZEPARAMS.PIXEL)
                        {
                            dImgWidth = dImgWidth * ((double)convertVM.MainVM.ConvertJobViewModel.ResizeScaleWidth / double.Parse(convertVM.ImagesViewModel.CurrentImage.MetaWidth.ToString()));
                            dImgHeight = dImgHeight * ((double)convertVM.MainVM.ConvertJobViewModel.ResizeScaleHeight / double.Parse(convertVM.ImagesViewModel.CurrentImage.MetaHeight.ToString()));
                        }
                        else
                        {
                            dImgWidth = double.Parse(convertVM.ImagesViewModel.CurrentImage.MetaWidth.ToString());
                            dImgHeight = double.Parse(convertVM.ImagesViewModel.CurrentImage.MetaHeight.ToString());
                        }
                    }

                    // Fit scale is the smaller of the two ratios, so the whole image fits.
                    // Example: a 1000x800 viewer and a 4000x2000 image give 0.25 and 0.4, so 0.25
                    // is used.
                    double dScaleX = scrollSplitOriginal.ActualWidth / dImgWidth;
                    double dScaleY = scrollSplitOriginal.ActualHeight / dImgHeight;

                    double dScale = (Math.Min(dScaleX, dScaleY));

                    double iCurrentPreviewWidth = 0;

                    // The correction is only updated when the meta width parses as a number. It is
                    // the bitmap's Width over its PixelWidth, so it is 1 when the two match.
                    if (double.TryParse(convertVM.ImagesViewModel.CurrentImage.MetaWidth.ToString(), out iCurrentPreviewWidth))
                    {
                            double dScaleCorrection = convertVM.ImagesViewModel.CurrentImage.Bitmap.Width / convertVM.ImagesViewModel.CurrentImage.Bitmap.PixelWidth;
                            _dblScaleCorrection = dScaleCorrection;
                    }

                    // Zoom-out stops at the fit scale, or at 1.0 if the image already fits at full
                    // size. Zoom-in allows 18 times the fit scale. With fit 0.25, the range is
                    // 0.25 to 4.5.
                    sliderScroll.Minimum = Math.Min(dScale, 1.0);
                    sliderScroll.Maximum = dScale * 18;
                    sliderScroll.Value = dScale;

                    scaleTransformOriginal.ScaleX = dScale;
                    scaleTransformOriginal.ScaleY = dScale;

                    scaleTransformPreview.ScaleX = dScale;
                    scaleTransformPreview.ScaleY = dScale;
                    // Keep zoom when section was newly selected
                }
                else if (sliderScroll.Value > sliderScroll.Minimum)
                {
                    double dImgWidth = convertVM.ImagesViewModel.CurrentImage
                        .Bitmap.Width;
                    double dImgHeight = convertVM.ImagesViewModel.CurrentImage
                        .Bitmap.Height;
                    double dCurrentZoom = sliderScroll.Value;

                    // This branch runs whether or not the resized flag was passed. Any non-percent
                    // mode uses the meta size directly here; there is no separate pixel-mode
                    // formula.
                    if (convertVM.MainVM.ConvertJobViewModel.IsResizeEnabled)
                    {
                        if (convertVM.MainVM.ConvertJobViewModel.ResizeParams == IP2RESIZEPARAMS.PERCENT)
                        {
                            dImgWidth = dImgWidth * (convertVM.MainVM.ConvertJobViewModel.ResizeScaleWidth / 100.0);
                            dImgHeight = dImgHeight * (convertVM.MainVM.ConvertJobViewModel.ResizeScaleHeight / 100.0);
                        }
                        else
                        {
                            dImgWidth = double.Parse(convertVM.ImagesViewModel.CurrentImage.MetaWidth.ToString());
                            dImgHeight = double.Parse(convertVM.ImagesViewModel.CurrentImage.MetaHeight.ToString());
                        }
                    }

                    double dScaleX = scrollSplitOriginal.ActualWidth / dImgWidth;
                    double dScaleY = scrollSplitOriginal.ActualHeight / dImgHeight;

                    double dScale = (Math.Min(dScaleX, dScaleY));

                    // If the new Minimum is above the saved zoom, the slider clamps the value to
                    // it, while the transforms below still receive the saved zoom.
                    sliderScroll.Minimum = Math.Min(dScale, 1.0);
                    sliderScroll.Maximum = dScale * 18;
                    sliderScroll.Value = dCurrentZoom;

                    scaleTransformOriginal.ScaleX = dCurrentZoom;
                    scaleTransformOriginal.ScaleY = dCurrentZoom;

                    scaleTransformPreview.ScaleX = dCurrentZoom;
                    scaleTransformPreview.ScaleY = dCurrentZoom;
                }

                // Update cutarea
                if (cutSelection != null)
                {
                    cutSelection.UpdateParent(scrollGridPreview);
                }
            }
        }


        private void GridSearching_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// While the left button is down, the rubber band starts or grows. Once the button is up,
        /// the drag is finished. Positions are in gridImagePreviewWindow coordinates.
        /// </summary>
        private void MainWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            double xPos = e.GetPosition(gridImagePreviewWindow).X;
            double yPos = e.GetPosition(gridImagePreviewWindow).Y;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                RenderCutting(xPos, yPos);
            }
            else if (e.LeftButton == MouseButtonState.Released)
            {
                RenderCutting(xPos, yPos, true);
            }
        }

        /// <summary>
        /// Also ends a drag when the button comes up, even without a following move.
        /// </summary>
        private void MainWindow_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            double xPos = e.GetPosition(gridImagePreviewWindow).X;
            double yPos = e.GetPosition(gridImagePreviewWindow).Y;

            if (e.LeftButton == MouseButtonState.Released)
            {
                RenderCutting(xPos, yPos, true);
            }
        }


        /// <summary>
        /// Rubber-band cut: the first call with the button pressed starts a zero-size rectangle at
        /// the cursor. A call with released set turns the rectangle into image pixels and calls
        /// Cut. While a drag is active, each call resizes the rectangle toward the cursor. Only has
        /// an effect while CutIsActive is set.
        /// </summary>
        private void RenderCutting(double xPos = 0, double yPos = 0, bool released = false)
        {
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;
            if (convertVM.CutIsActive)
            {
                if (!cuttingState && !released)
                {
                    cuttingState = true;
                    cutRectangle.HorizontalAlignment = HorizontalAlignment.Left;
                    cutRectangle.VerticalAlignment = VerticalAlignment.Top;
                    cuttingPosX = xPos;
                    cuttingPosY = yPos;
                    Thickness currMarg = cutRectangle.Margin;
                    // A start point outside the grid is moved to 0 on that axis, so the rectangle
                    // always starts inside.
                    if (cuttingPosX < 0 || cuttingPosX > gridImagePreviewWindow.ActualWidth)
                        cuttingPosX = 0;
                    if (cuttingPosY < 0 || cuttingPosY > gridImagePreviewWindow.ActualHeight)
                        cuttingPosY = 0;
                    currMarg.Left = cuttingPosX;
                    currMarg.Top = cuttingPosY;
                    cutRectangle.Width = 0;
                    cutRectangle.Height = 0;
                    cutRectangle.Margin = currMarg;
                    cutRectangle.Visibility = System.Windows.Visibility.Visible;
                }
                if (cuttingState && released)
                {
                    cuttingState = false;
                    cutRectangle.HorizontalAlignment = HorizontalAlignment.Left;
                    cutRectangle.VerticalAlignment = VerticalAlignment.Top;
                    cutRectangle.Width = 0;
                    cutRectangle.Height = 0;
                    cutRectangle.Visibility = System.Windows.Visibility.Hidden;


                    // Converts both corners to percentages of the preview image's on-screen
                    // rectangle. This makes the result independent of zoom, scroll and DPI.
                    Point realScreenPixel = cutRectangle.PointToScreen(new Point(0, 0));
                    Point realScreenPixelRightBottom = cutRectangle.PointToScreen(new Point(cutRectangle.ActualWidth, cutRectangle.ActualHeight));
                    Point renderPixel = previewImage.PointToScreen(new Point(0, 0));
                    Point renderPixelRightBottom = previewImage.PointToScreen
                        (new Point(previewImage.ActualWidth, previewImage.ActualHeight));
                    Point renderPixelSize = new Point(renderPixelRightBottom.X - renderPixel.X, renderPixelRightBottom.Y - renderPixel.Y);

                    // Example: the preview image spans screen x from 100 to 600 and the
                    // rectangle's left edge is at 200, so (200 - 100) / 500 gives 20%.
                    double realScreenPixelX = 100.0 * (realScreenPixel.X - renderPixel.X) / renderPixelSize.X;
                    double realScreenPixelY = 100.0 * (realScreenPixel.Y - renderPixel.Y) / renderPixelSize.Y;
                    double realScreenPixelRightBottomX = 100.0 * (realScreenPixelRightBottom.X - renderPixel.X) / renderPixelSize.X;
                    double realScreenPixelRightBottomY = 100.0 * (realScreenPixelRightBottom.Y - renderPixel.Y) / renderPixelSize.Y;

                    uint imgWidth;
                    uint imgHeight;


                    // The percentages are applied to the current image's meta size. Continuing the
                    // example, 20% of 4000 is 800. uint.Parse throws if the meta size is not a
                    // non-negative integer.
                    imgWidth = uint.Parse(MainViewModel.MainVM.ConvertViewModel.ImagesViewModel.CurrentImage.MetaWidth.ToString());
                    imgHeight = uint.Parse(MainViewModel.MainVM.ConvertViewModel.ImagesViewModel.CurrentImage.MetaHeight.ToString());

                    double realImagePixelX = realScreenPixelX * imgWidth / 100;
                    double realImagePixelY = realScreenPixelY * imgHeight / 100;
                    double realImagePixelRightX = realScreenPixelRightBottomX * imgWidth / 100;
                    double realImagePixelRightY = realScreenPixelRightBottomY * imgHeight / 100;

                    // Passes the left, top, right and bottom corners, not a width and height. The
                    // casts to int truncate toward zero.
                    MainViewModel.MainVM.ConvertJobViewModel.Cut((int)realImagePixelX, (int)realImagePixelY, (int)realImagePixelRightX, (int)realImagePixelRightY);

                }
                // Also runs straight after the start branch, which then only re-applies the anchor
                // with a zero size.
                if (cuttingState)
                {
                    Thickness currMarg = cutRectangle.Margin;
                    // Right of or below the anchor, the anchor stays the top-left corner and the
                    // size runs from the current edge to the cursor. A cursor beyond the grid
                    // leaves that side unchanged.
                    if (xPos >= cuttingPosX && xPos <= gridImagePreviewWindow.ActualWidth)
                    {
                        currMarg.Left = cuttingPosX;
                        cutRectangle.Width = xPos - cutRectangle.Margin.Left;
                    }
                    if (yPos >= cuttingPosY && yPos <= gridImagePreviewWindow.ActualHeight)
                    {
                        currMarg.Top = cuttingPosY;
                        cutRectangle.Height = yPos - cutRectangle.Margin.Top;
                    }
                    // Left of or above the anchor, the edge moves to the cursor and the size is
                    // measured back to the anchor. Example: anchor 100 and cursor 60 give a left
                    // edge of 60 and a width of 40. Negative positions are ignored.
                    if (xPos < cuttingPosX && xPos >= 0)
                    {
                        currMarg.Left = xPos;
                        cutRectangle.Width = cuttingPosX - xPos;
                    }
                    if (yPos < cuttingPosY && yPos >= 0)
                    {
                        currMarg.Top = yPos;
                        cutRectangle.Height = cuttingPosY - yPos;
                    }
                    cutRectangle.Margin = currMarg;

                }
            }
        }
        /// <summary>
        /// Starts a rectangle selection for tilt-shift, but only if no other selection is active.
        /// Panning handlers are removed from the preview viewer so drags reach the overlay.
        /// ResetSelection attaches them again.
        /// </summary>
        public void EnableTiltShift()
        {
            if (cutSelection == null)
            {
                scrollSplitOriginal.Cursor = Cursors.Cross;
                scrollSplitPreview.Cursor = Cursors.Cross;

                scrollSplitPreview.MouseMove -= scrollSplitPreview_MouseMove;
                scrollSplitPreview.PreviewMouseLeftButtonDown -= scrollSplitPreview_PreviewMouseLeftButtonDown;
                scrollSplitPreview.MouseLeftButtonUp -= scrollSplitPreview_MouseLeftButtonUp;

                cutSelection = new SelectionCanvas(SelectionCanvas.SELECTION_TYPE.RECT, scrollGridPreview);
                cutSelection.Background = Brushes.Transparent;
                cutSelection.Visibility = Visibility.Visible;
                cutSelection.CropImage += cutSelection_SetTiltShift;
                cutSelection.Width = scrollGridPreview.ActualWidth;
                cutSelection.Height = scrollGridPreview.ActualHeight;
                scrollGridPreview.Children.Add(cutSelection);
            }
        }

        /// <summary>
        /// Same as EnableTiltShift, but with a circle overlay whose result goes to the red-eye
        /// list.
        /// </summary>
        public void EnableRedEyes()
        {
            if (cutSelection == null)
            {
                scrollSplitOriginal.Cursor = Cursors.Cross;
                scrollSplitPreview.Cursor = Cursors.Cross;

                scrollSplitPreview.MouseMove -= scrollSplitPreview_MouseMove;
                scrollSplitPreview.PreviewMouseLeftButtonDown -= scrollSplitPreview_PreviewMouseLeftButtonDown;
                scrollSplitPreview.MouseLeftButtonUp -= scrollSplitPreview_MouseLeftButtonUp;

                cutSelection = new SelectionCanvas(SelectionCanvas.SELECTION_TYPE.CIRCLE, scrollGridPreview);
                cutSelection.Background = Brushes.Transparent;
                cutSelection.Visibility = Visibility.Visible;
                cutSelection.SetRedEyesImage += cutSelection_SetRedEye;
                cutSelection.Width = scrollGridPreview.ActualWidth;
                cutSelection.Height = scrollGridPreview.ActualHeight;
                scrollGridPreview.Children.Add(cutSelection);
            }
        }



        /// <summary>
        /// Maps a selection made on the displayed preview back to original-image pixels. It scales
        /// from the displayed width to the result size, undoes the rotation of 90, 180 or 270,
        /// swaps width and height for quarter turns, and then adds any existing cut offset. The
        /// outputs start as the inputs, so each unmatched case leaves them as they are.
        /// </summary>
        private void TransposeSelectionValuesToOriginalImageDimensions(double x, double y, double width, double height,
            double totalWidth, double totalHeight, out double orgX, out double orgY, out double orgWidth, out double orgHeight)
        {
            orgX = x;
            orgY = y;
            orgWidth = width;
            orgHeight = height;

            //  --> find the resulting image dimensions
            // Image widt = -1 when a new file is loaded because the ZoomScale is only updated after the current image is processed
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;
            uint imageWidth;
            uint imageHeight;
            uint imageStride;
            HDX4.ImageProcessor2.Interop.PixelFormat imagePixelFormat;

            // Reads the preview frame's current pixel size before the current image is checked for
            // null.
            convertVM.MainVM.ImagesViewModel.CurrentImage.PreviewFrame.
                        GetMetrics(out imageWidth, out imageHeight, out imageStride, out imagePixelFormat);

            int resulingImageWidth;
            int resulingImageHeight;

            // Uses the non-short-circuit | operator, so both sides are always evaluated. With
            // rotation on at 90 or 270 the result is the original with width and height swapped,
            // so the cut or meta sizes are swapped to match.
            if (convertVM.MainVM.ConvertJobViewModel.RotateValue == 0 |
                (!convertVM.MainVM.ConvertJobViewModel.RotateIsEnabled || convertVM.MainVM.ConvertJobViewModel.RotateValue == 180))
            {
                // With a cut enabled, the displayed result is the cut region, so its size is used
                // in place of the meta size.
                if (convertVM.MainVM.ConvertJobViewModel.CutIsEnabled)
                {
                    resulingImageWidth = convertVM.MainVM.ConvertJobViewModel.CutWidth;
                    resulingImageHeight = convertVM.MainVM.ConvertJobViewModel.CutHeight;
                }
                else
                {
                    resulingImageWidth = int.Parse(convertVM.MainVM.ImagesViewModel.CurrentImage.MetaWidth.ToString());
                    resulingImageHeight = int.Parse(convertVM.MainVM.ImagesViewModel.CurrentImage.MetaHeight.ToString());
                }
            }
            else
            {
                if (convertVM.MainVM.ConvertJobViewModel.CutIsEnabled)
                {
                    resulingImageWidth = convertVM.MainVM.ConvertJobViewModel.CutHeight;
                    resulingImageHeight = convertVM.MainVM.ConvertJobViewModel.CutWidth;
                }
                else
                {
                    resulingImageWidth = int.Parse(convertVM.MainVM.ImagesViewModel.CurrentImage.MetaHeight.ToString());
                    resulingImageHeight = int.Parse(convertVM.MainVM.ImagesViewModel.CurrentImage.MetaWidth.ToString());
                }
            }



            // Calculate the current position of the selection in the original image
            if (convertVM.MainVM.ImagesViewModel.CurrentImage != null)
            {
                // Scales only when the preview frame width (or the meta width, if the frame
                // reports 0) differs from the width the selection was measured against. One ratio
                // taken from the width is used on both axes. Example: totalWidth 1000 and a
                // 4000-wide result give 4, so x = 100 becomes 400.
                if ((imageWidth > 0 ? (int)imageWidth : int.Parse(convertVM.MainVM.ImagesViewModel.CurrentImage.MetaWidth.ToString())) != (int)totalWidth)
                {
                    double scaleRatio = resulingImageWidth / totalWidth;
                    orgX *= scaleRatio;
                    orgY *= scaleRatio;
                    orgWidth *= scaleRatio;
                    orgHeight *= scaleRatio;

                }
            }

            if (convertVM.MainVM.ConvertJobViewModel.RotateIsEnabled && convertVM.MainVM.ConvertJobViewModel.RotateValue != 0)
            {
                // Maps a point from the rotated result back to the unrotated image. For 90 degrees
                // with a result height of 3000, (100, 200) becomes (3000 - 200, 100) = (2800,
                // 100).
                if (convertVM.MainVM.ConvertJobViewModel.RotateValue == 90)
                {
                    double tmp = orgX;
                    orgX = resulingImageHeight - orgY;
                    orgY = tmp;
                }
                else if (convertVM.MainVM.ConvertJobViewModel.RotateValue == 180)
                {
                    orgX = resulingImageWidth - orgX;
                    orgY = resulingImageHeight - orgY;
                }
                else if (convertVM.MainVM.ConvertJobViewModel.RotateValue == 270)
                {
                    double tmp = orgX;
                    orgX = orgY;
                    orgY = resulingImageWidth - tmp;
                }
                // A quarter turn swaps the axes, so the selection's width and height swap too.
                if ((convertVM.MainVM.ConvertJobViewModel.RotateValue == 270) ||
                    (convertVM.MainVM.ConvertJobViewModel.RotateValue == 90))
                {
                    double tmp = orgWidth;
                    orgWidth = orgHeight;
                    orgHeight = tmp;
                }
            }

            //Add Cut offset
            if (convertVM.MainVM.ConvertJobViewModel.CutIsEnabled)
            {
                orgX += convertVM.MainVM.ConvertJobViewModel.CutX;
                orgY += convertVM.MainVM.ConvertJobViewModel.CutY;
            }
        }

        /// <summary>
        /// Red-eye callback: the overlay is removed first, then the circle is mapped to original
        /// pixels. X and Y are kept as the centre and half of each side becomes a radius. Each call
        /// appends one entry and turns red-eye and its undo on.
        /// </summary>
        private void cutSelection_SetRedEye(object sender, double x, double y, double width, double height, double totalWidth, double totalHeight)
        {
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;

            ResetSelection();

            double
                orgX, orgY, orgWidth, orgHeight;


            TransposeSelectionValuesToOriginalImageDimensions(x, y, width, height, totalWidth, totalHeight,
                out orgX, out orgY, out orgWidth, out orgHeight);


            IP2JobViewModel.RedEyeValueContainer redEyeData = new IP2JobViewModel.RedEyeValueContainer();
            redEyeData.X = orgX;
            redEyeData.Y = orgY;
            redEyeData.RadiusX = orgWidth / 2.0;
            redEyeData.RadiusY = orgHeight / 2.0;

            convertVM.MainVM.ConvertJobViewModel.RedEyesValues.Add(redEyeData);
            convertVM.MainVM.ConvertJobViewModel.RedEyesIsEnabled = true;


            convertVM.MainVM.ConvertJobViewModel.RedEyesUndoIsEnabled = true;

        }

        /// <summary>
        /// Tilt-shift callback. The mapped centre is turned into a top-left corner, for example
        /// centre 800 and width 400 give 600. The truncated values are stored on the job view
        /// model, and tilt-shift and its undo are enabled.
        /// </summary>
        private void cutSelection_SetTiltShift(object sender, double x, double y, double width, double height, double totalWidth, double totalHeight)
        {
            ResetSelection();

            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;

            double
                orgX, orgY, orgWidth, orgHeight;


            TransposeSelectionValuesToOriginalImageDimensions(x, y, width, height, totalWidth, totalHeight,
                out orgX, out orgY, out orgWidth, out orgHeight);

            convertVM.MainVM.ConvertJobViewModel.TiltShiftX =
                (int)((orgX - orgWidth / 2));

            convertVM.MainVM.ConvertJobViewModel.TiltShiftY =
                (int)((orgY - orgHeight / 2));

            convertVM.MainVM.ConvertJobViewModel.TiltShiftWidth = (int)orgWidth;
            convertVM.MainVM.ConvertJobViewModel.TiltShiftHeight = (int)orgHeight;


            convertVM.MainVM.ConvertJobViewModel.TiltShiftIsTechnicalEnabled = true;
            convertVM.MainVM.ConvertJobViewModel.TiltShiftUndoIsEnabled = true;
        }


        /// <summary>
        /// Undoes what an Enable method did: it restores the default cursor, attaches the panning
        /// handlers again, removes and disposes the overlay, and clears the field so a new
        /// selection can start. With no overlay it does nothing, so repeated calls add no extra
        /// handlers.
        /// </summary>
        public void ResetSelection()
        {

            if (cutSelection != null)
            {
                scrollSplitOriginal.Cursor = null;
                scrollSplitPreview.Cursor = null;

                scrollSplitPreview.MouseMove += scrollSplitPreview_MouseMove;
                scrollSplitPreview.PreviewMouseLeftButtonDown += scrollSplitPreview_PreviewMouseLeftButtonDown;
                scrollSplitPreview.MouseLeftButtonUp += scrollSplitPreview_MouseLeftButtonUp;

                if (scrollGridPreview.Children.Count > 0)
                {
                    scrollGridPreview.Children.Remove(cutSelection);
                }
                cutSelection.Dispose();
                cutSelection = null;
            }
        }

        /// <summary>
        /// Same as EnableTiltShift, but the overlay's result goes to cutSelection_CropImage.
        /// </summary>
        public void EnableCut()
        {
            if (cutSelection == null)
            {
                scrollSplitOriginal.Cursor = Cursors.Cross;
                scrollSplitPreview.Cursor = Cursors.Cross;

                scrollSplitPreview.MouseMove -= scrollSplitPreview_MouseMove;
                scrollSplitPreview.PreviewMouseLeftButtonDown -= scrollSplitPreview_PreviewMouseLeftButtonDown;
                scrollSplitPreview.MouseLeftButtonUp -= scrollSplitPreview_MouseLeftButtonUp;

                cutSelection = new SelectionCanvas(SelectionCanvas.SELECTION_TYPE.RECT, scrollGridPreview);
                cutSelection.Background = Brushes.Transparent;
                cutSelection.Visibility = Visibility.Visible;
                cutSelection.CropImage += cutSelection_CropImage;
                cutSelection.Width = scrollGridPreview.ActualWidth;
                cutSelection.Height = scrollGridPreview.ActualHeight;
                scrollGridPreview.Children.Add(cutSelection);
            }
        }

        /// <summary>
        /// The center is converted to a top-left corner. The selection, already in original
        /// pixels with the previous cut's offset added, replaces the previous cut.
        /// </summary>
        private void cutSelection_CropImage(object sender, double x, double y, double width, double height, double totalWidth, double totalHeight)
        {
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;
            // The overlay is gone before the job view model is updated.
            ResetSelection();

            double orgX, orgY, orgWidth, orgHeight;


            TransposeSelectionValuesToOriginalImageDimensions(x, y, width, height, totalWidth, totalHeight,
               out orgX, out orgY, out orgWidth, out orgHeight);
            // Set cut properties

            convertVM.MainVM.ConvertJobViewModel.CutX = (int)((orgX - orgWidth / 2));

            convertVM.MainVM.ConvertJobViewModel.CutY = (int)((orgY - orgHeight / 2));

            // Width and height are truncated to int, so fractional pixels are dropped.
            convertVM.MainVM.ConvertJobViewModel.CutWidth = (int)orgWidth;
            convertVM.MainVM.ConvertJobViewModel.CutHeight = (int)orgHeight;
            convertVM.MainVM.ConvertJobViewModel.CutIsEnabled = true;



        }

        /// <summary>
        /// Escape cancels any active selection without applying it.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (cutSelection != null)
                {
                    ResetSelection();
                }
            }
        }

        /// <summary>
        /// Sets the view model's scale to the fit scale plus a tenth of the slider value. Example:
        /// fit 0.25 and slider 5 give 0.75. Then both viewers scroll to offsets equal to the mouse
        /// position. It needs a current bitmap and a non-null view model.
        /// </summary>
        private void sliderPreviewSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ConvertViewModel convertVM = (ConvertViewModel)this.DataContext;

            if (convertVM.ImagesViewModel != null)
            {
                if (convertVM.ImagesViewModel.CurrentImage != null)
                {
                    if (convertVM.ImagesViewModel.CurrentImage.Bitmap != null)
                    {
                        double dblShare = convertVM.SliderValue / 10;
                        double dScaleX = convertVM.ScrollActualWidth / convertVM.ImagesViewModel.CurrentImage.Bitmap.Width;
                        double dScaleY = convertVM.ScrollActualHeight / convertVM.ImagesViewModel.CurrentImage.Bitmap.Height;

                        double dScale = (Math.Min(dScaleX, dScaleY));

                        convertVM.ScaleX = dScale + dblShare;
                        convertVM.ScaleY = dScale + dblShare;

                        Point MousePos = Mouse.GetPosition(scrollSplitOriginal);

                        scrollSplitOriginal.ScrollToHorizontalOffset(MousePos.X);
                        scrollSplitOriginal.ScrollToVerticalOffset(MousePos.Y);

                        scrollSplitPreview.ScrollToHorizontalOffset(MousePos.X);
                        scrollSplitPreview.ScrollToVerticalOffset(MousePos.Y);

                    }
                }
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// One zoom-button step is 1/ScaleCorrection percent. With a correction of 1 the step is
        /// 0.01, and with 0.5 it is 0.02. The slider clamps the result, and the overlay is
        /// refreshed to match the new scale.
        /// </summary>
        private void btnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            sliderScroll.Value += (1.0 / ScaleCorrection) / 100.0;

            if (cutSelection != null)
            {
                cutSelection.UpdateParent(scrollGridPreview);
            }
        }

        /// <summary>
        /// Mirror of btnZoomIn_Click, stepping down by the same amount.
        /// </summary>
        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            sliderScroll.Value -= (1.0 / ScaleCorrection) / 100.0;

            if (cutSelection != null)
            {
                cutSelection.UpdateParent(scrollGridPreview);
            }
        }

        private void button_SplitViewSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }
    }
}
