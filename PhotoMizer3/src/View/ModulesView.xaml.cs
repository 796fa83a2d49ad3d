/*
 * Code-behind for a panel of editing modules bound to a ModulesViewModel, which reaches the main
 * view model through MainVM. Most button and menu handlers read the DataContext and pass the
 * request on, either to that view model or to the image context view of whichever window is
 * visible. A routed resize command is bound on this control. It is enabled only while the resize
 * height box and its children have no validation errors, and running it forwards to the main view
 * model's own command. Slider values are pulled from the convert job on load, and keyboard focus
 * is saved and restored as the control is disabled and re-enabled.
 */
using Microsoft.Win32;
using PhotoMizer3.ViewModel;
using System.Linq;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoMizer3.View
{
    /// <summary>
    /// Interaction logic for ModulesView.xaml
    /// </summary>
    public partial class ModulesView : UserControl
    {
        /// <summary>
        /// The command is created and bound before InitializeComponent, so elements built from XAML
        /// already find a non-null command in the property; the binding on this control handles the
        /// command as it routes up from a child.
        /// </summary>
        public ModulesView()
        {

            ResizeApplyCommand = new RoutedCommand();
            CommandBindings.Add(new CommandBinding(ResizeApplyCommand, ResizeApplyCommand_Executed, ResizeApplyCommand_CanExecute));
            InitializeComponent();
        }

        private void ResizeApplyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With a null sender, CanExecute stays at its default of false. Only the resize height
            // box is checked, so validation errors in other fields do not block the command.
            if (sender != null)
            {
                e.CanExecute = IsValid(textBoxResizeHeight);
            }
        }
    /// <summary>
    /// The recursion walks the whole logical subtree, so one failing descendant at any depth makes
    /// the result false; an error-free leaf returns true because All over an empty sequence is
    /// true.
    /// </summary>
    private bool IsValid(DependencyObject obj)
    {
        // The dependency object is valid if it has no errors and all
        // of its children (that are dependency objects) are error-free.
        return !Validation.GetHasError(obj) && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
    }
        public RoutedCommand ResizeApplyCommand
        {
            get { return (RoutedCommand)GetValue(ResizeApplyCommandProperty); }
            set { SetValue(ResizeApplyCommandProperty, value); }
        }

        /// <summary>
        /// The sender is the element that owns the command binding, and it becomes the parameter of
        /// the main view model's command; any other DataContext type makes this a no-op.
        /// </summary>
        private void ResizeApplyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            if (vm != null)
            {
                vm.MainVM.ResizeApplyCommand.Execute(sender);
                return;
            }
        }

        /// <summary>
        /// The default is null; the constructor replaces it with a new RoutedCommand for each
        /// instance.
        /// </summary>
        public static readonly DependencyProperty ResizeApplyCommandProperty =
           DependencyProperty.Register("ResizeApplyCommand", 
                                       typeof(RoutedCommand), 
                                       typeof(ModulesView), 
                                       new UIPropertyMetadata(null));

        public bool IsTransparent
        {
            get { return (bool)GetValue(IsTransparentProperty); }
            set { SetValue(IsTransparentProperty, value); }
        }

        public static readonly DependencyProperty IsTransparentProperty =
            DependencyProperty.Register("IsTransparent", typeof(bool), typeof(ModulesView), new PropertyMetadata(false));

        public bool IsVerticalScrollbarInvisible
        {
            get { return (bool)GetValue(IsVerticalScrollbarInvisibleProperty); }
            set { SetValue(IsVerticalScrollbarInvisibleProperty, value); }
        }

        public static readonly DependencyProperty IsVerticalScrollbarInvisibleProperty =
            DependencyProperty.Register("IsVerticalScrollbarInvisible", typeof(bool), typeof(ModulesView), new PropertyMetadata(false));

        private void Button_SetTiltShift_Click(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            if (vm.MainVM.ImagesViewModel.CurrentImage != null)
            {
                // A visible main window sends the request to its convert view's image context
                // view; otherwise it goes to the fullscreen window's view.
                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                if (mw.Visibility == Visibility.Visible)
                {
                    mw.ConvertView.ImageContextView.EnableTiltShift();
                }
                else
                {
                    mw.fullscreenWindow.ImageContextView.EnableTiltShift();
                }
            }
        }

        private void ModuleView_Loaded(object sender, RoutedEventArgs e)
        {

            ModulesViewModel vm = DataContext as ModulesViewModel;
            if (vm != null)
            {
                // The sliders are set from the convert job once the control has loaded, so they
                // start from the job's current values.
                tiltShiftBlurRadiusSlider.Value = vm.MainVM.ConvertJobViewModel.TiltShiftBlurRadius;
                tiltShiftBorderSizeSlider.Value = vm.MainVM.ConvertJobViewModel.TiltShiftBorderSize;
                enhanceQualitySlider.Value = vm.MainVM.ConvertJobViewModel.OptimizeValue;
                colorQualitySlider.Value = vm.MainVM.ConvertJobViewModel.ColorValue;
                deblockQualitySlider.Value = vm.MainVM.ConvertJobViewModel.ArtefactsValue;
                deblockBlendIntensitySlider.Value = vm.MainVM.ConvertJobViewModel.ArtefactsBlendingIntensity;
                distortionStrengthSlider.Value = vm.MainVM.ConvertJobViewModel.DistortionEffectIntensity;
            }
        }

        private void btnEditRedEye_Click(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            if (vm.MainVM.ImagesViewModel.CurrentImage != null)
            {
                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                if (mw.Visibility == Visibility.Visible)
                {
                    mw.ConvertView.ImageContextView.EnableRedEyes();
                }
                else
                {
                    mw.fullscreenWindow.ImageContextView.EnableRedEyes();
                }
            }
        }

        private void btnEditRedEyeUndo_Click(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            if (vm.MainVM.ImagesViewModel.CurrentImage != null)
            {
                if (vm.MainVM.ConvertJobViewModel.RedEyesValues.Count > 0)
                {
                    // Red-eye entries are undone last in, first out. With three entries, index 2
                    // is removed and the image is refreshed, and undo stays enabled because two
                    // remain; it turns off only when the list is empty.
                    vm.MainVM.ConvertJobViewModel.RedEyesValues.RemoveAt(vm.MainVM.ConvertJobViewModel.RedEyesValues.Count - 1);
                    vm.MainVM.ConvertJobViewModel.RefreshCurrent();
                    vm.MainVM.ConvertJobViewModel.RedEyesUndoIsEnabled = vm.MainVM.ConvertJobViewModel.RedEyesValues.Count == 0 ? false : true;
                }
            }
        }

        /// <summary>
        /// The job turns counterclockwise by its angle, so left adds a quarter turn and right
        /// takes one away.
        /// </summary>
        private void btnEditRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            Rotate(90);
        }

        private void btnEditRotateRight_Click(object sender, RoutedEventArgs e)
        {
            Rotate(270);
        }

        private void Rotate(int angle)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            // The modulo keeps the angle in 0 to 359 for non-negative values. From 0, right gives
            // 270, then left gives 360 % 360 = 0, so 270 acts as a quarter turn the other way
            // without going negative.
            vm.JobViewModel.RotateValue = (vm.JobViewModel.RotateValue + angle) % 360;
            vm.IsRotateEnabled = true;
        }

        private void hyperlinkLicenses_Click(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            vm.ShowLicenseOverview();
        }

        private void btnTiltShiftUndo_Click(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            if (vm.MainVM.ImagesViewModel.CurrentImage != null)
            {
                // Undo acts only while tilt-shift is on. It clears both flags and then refreshes
                // the current image.
                if (vm.MainVM.ConvertJobViewModel.TiltShiftIsTechnicalEnabled)
                {
                    vm.MainVM.ConvertJobViewModel.TiltShiftUndoIsEnabled = false;
                    vm.MainVM.ConvertJobViewModel.TiltShiftIsTechnicalEnabled = false;
                    vm.MainVM.ConvertJobViewModel.RefreshCurrent();
                }
            }
        }

        private void ModuleView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void MenuItem_Click_UnselectAll(object sender, RoutedEventArgs e)
        {
            // The menu handlers pass straight to the view model, which does the deactivating,
            // collapsing and expanding.
            ModulesViewModel vm = DataContext as ModulesViewModel;
            vm.DeactivateAll();
        }
        private void MenuItem_Click_CollapseAll(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            vm.CollapseInAll();
        }
        private void MenuItem_Click_ExpandAll(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            vm.ExpandAll();
        }
        private void MenuItem_Click_ExpandSelected(object sender, RoutedEventArgs e)
        {
            ModulesViewModel vm = DataContext as ModulesViewModel;
            vm.ExpandSelected();
        }
        /// <summary>
        /// Holds the last element FocusManager reported as focused for this control. It is recorded
        /// when the grid's Focusable changes or when the control is disabled, and used to restore
        /// focus on re-enable.
        /// </summary>
        IInputElement focusedElement;
        private void Grid_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            focusedElement = FocusManager.GetFocusedElement(this);

        }

        private void ModuleView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)

        {
            // On re-enable, keyboard focus first moves into this control, then the saved element
            // becomes the logical focus within it, and finally it gets keyboard focus. If nothing
            // was saved, focus is left alone.
            if ((bool)e.NewValue)
            {
                if (focusedElement != null)
                {
                    Keyboard.Focus(this);
                    FocusManager.SetFocusedElement(this, focusedElement);

                    Keyboard.Focus(focusedElement);
                }
            }

            else
            {
                // Disabling records the current focus so it can be restored when IsEnabled turns
                // true again.
                focusedElement = FocusManager.GetFocusedElement(this);
            }

        }



    }
}
