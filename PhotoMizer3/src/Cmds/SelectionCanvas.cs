using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PhotoMizer3.Cmds
{
    /// <summary>
    /// Reports a selection: its centre and size, and the size of the canvas it was drawn on.
    /// </summary>
    public delegate void SelectionEventHandler(object sender, double x, double y, double width, double height, double totalWidth, double totalHeight);

    /// <summary>
    /// A canvas laid over the preview on which the mouse draws a rectangle or an ellipse. When the
    /// button is released, a rectangle raises CropImage and an ellipse SetRedEyesImage.
    /// </summary>
    class SelectionCanvas : Canvas, IDisposable
    {
        public enum SELECTION_TYPE
        {
            RECT,
            CIRCLE
        }

        private readonly SELECTION_TYPE type;

        private readonly Shape shape;

        private Point? start;

        public SelectionCanvas(SELECTION_TYPE type, Grid parent)
        {
            this.type = type;
            shape = type == SELECTION_TYPE.RECT ? new Rectangle() : new Ellipse();
            shape.Stroke = Brushes.Red;
            shape.StrokeThickness = 1;
            shape.Visibility = Visibility.Collapsed;
            Children.Add(shape);
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            MouseMove += OnMouseMove;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
            UpdateParent(parent);
        }

        public event SelectionEventHandler CropImage;

        public event SelectionEventHandler SetRedEyesImage;

        /// <summary>
        /// Takes the grid's unscaled size, which its layout transform zooms along with the image.
        /// </summary>
        public void UpdateParent(Grid parent)
        {
            Width = parent.ActualWidth;
            Height = parent.ActualHeight;
        }

        public void Dispose()
        {
            MouseLeftButtonDown -= OnMouseLeftButtonDown;
            MouseMove -= OnMouseMove;
            MouseLeftButtonUp -= OnMouseLeftButtonUp;
            ReleaseMouseCapture();
            Children.Clear();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            start = e.GetPosition(this);
            CaptureMouse();
            e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (start.HasValue)
            {
                Rect selection = new Rect(start.Value, e.GetPosition(this));
                SetLeft(shape, selection.X);
                SetTop(shape, selection.Y);
                shape.Width = selection.Width;
                shape.Height = selection.Height;
                shape.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A click without a drag selects nothing and the canvas waits for the next drag.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!start.HasValue)
                return;
            Rect selection = new Rect(start.Value, e.GetPosition(this));
            start = null;
            ReleaseMouseCapture();
            shape.Visibility = Visibility.Collapsed;
            e.Handled = true;
            if (selection.Width < 1 || selection.Height < 1)
                return;
            SelectionEventHandler handler = type == SELECTION_TYPE.RECT ? CropImage : SetRedEyesImage;
            handler?.Invoke(this, selection.X + selection.Width / 2, selection.Y + selection.Height / 2,
                selection.Width, selection.Height, ActualWidth, ActualHeight);
        }
    }
}
