/*
 * Tracks a conversion run for display: the images being processed, the one currently being worked
 * on, a per-image progress range, a total progress range and an output folder. Setting IsVisible
 * also sets the static MainViewModel.MainVM's IsVisible to the opposite value. Replacing
 * ImageViewModels resets both ranges to 0–100 and both progress values to zero. Changing Current
 * resets per-image progress. CurrentFile and Count are computed on read, so their change
 * notifications are raised from the setters they depend on.
 */
using PhotoMizer3.Utils;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using System.Diagnostics;
using IP2ViewModel;

namespace PhotoMizer3.ViewModel
{
    class LoaderProgressViewModel : BaseViewModel, ICloseable
    {
        private ObservableCollection<IP2ImageViewModel> _imageViewModels = new ObservableCollection<IP2ImageViewModel>();

        /// <summary>
        /// Starts hidden, with both ranges at 0–100 and both progress values at zero; because
        /// IsVisible is set to false, MainVM's IsVisible is set to true here when MainVM exists.
        /// </summary>
        public LoaderProgressViewModel()
        {
            IsVisible = false;
            ProgressMin = 0;
            ProgressMax = 100;
            Progress = 0;
            TotalMin = 0;
            TotalMax = 100;
            TotalProgress = 0;
        }
        #region Properties
        private bool _shutdownAfterConvert;
        public bool ShutdownAfterConvert
        {
            get => _shutdownAfterConvert;
            set
            {
                _shutdownAfterConvert = value;
                OnPropertyChanged("ShutdownAfterConvert");
            }
        }

        /// <summary>
        /// Reads the static MainViewModel.MainVM on every access, and ImagesViewModel goes through
        /// it on each read.
        /// </summary>
        public MainViewModel MainVM => MainViewModel.MainVM;
        public IP2ImagesViewModel ImagesViewModel => MainVM.ImagesViewModel;

        public ObservableCollection<IP2ImageViewModel> ImageViewModels
        {
            get => _imageViewModels;
            // Count is raised along with the collection because it is computed from it; both bars
            // then return to an empty 0–100 range.
            set
            {
                _imageViewModels = value;
                OnPropertyChanged("ImageViewModels");
                OnPropertyChanged("Count");
                ProgressMin = 0;
                ProgressMax = 100;
                Progress = 0;
                TotalMin = 0;
                TotalProgress = 0;
                TotalMax = 100;
            }
        }

        private IP2ImageViewModel _current;
        public IP2ImageViewModel Current
        {
            get => _current;
            set
            {
                // Only a different item resets progress, so reassigning the same item keeps the
                // current value. CurrentFile is raised because it is derived from Current. The
                // field is written directly and Progress raised once.
                if (_current != value)
                {
                    _current = value;
                    OnPropertyChanged("Current");
                    OnPropertyChanged("CurrentFile");
                    _progress = 0;
                    OnPropertyChanged("Progress");
                }
            }
        }
        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
                // Showing this view model hides the main one and hiding it shows the main one
                // again; this step is skipped while MainVM is not set.
                if (MainVM != null)
                    MainVM.IsVisible = !value;
            }
        }

        private string _output;
        public string Output
        {
            get => _output;
            set
            {
                _output = value;
                OnPropertyChanged("Output");
            }
        }
        private string _path;
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged("Path");
            }
        }

        private string _currentFileName;
        public string CurrentFileName
        {
            get => _currentFileName;
            set
            {
                _currentFileName = value;
                OnPropertyChanged("CurrentFileName");
            }
        }
        /// <summary>
        /// One-based position of Current in ImageViewModels: the third item gives 3. The result is
        /// 0 when nothing is current, and also 0 when Current is not in the list, because IndexOf
        /// then returns -1.
        /// </summary>
        public int CurrentFile => (Current == null) ? 0 : ImageViewModels.IndexOf(Current) + 1;
        public int Count => (ImageViewModels == null) ? 0 : ImageViewModels.Count;
        private double _progress;
        public double Progress
        {
            get => _progress;
            set
            {
                // Truncates toward zero before storing, so 42.9 is kept as 42.0.
                _progress = (int)value;
                OnPropertyChanged("Progress");
            }
        }

        private double _progressMin;
        public double ProgressMin
        {
            get => _progressMin;
            set
            {
                _progressMin = value;
                OnPropertyChanged("ProgressMin");
            }
        }

        private double _progressMax;
        public double ProgressMax
        {
            get => _progressMax;
            set
            {
                _progressMax = value;
                OnPropertyChanged("ProgressMax");
            }
        }

        private double _totalProgress;
        public double TotalProgress
        {
            get => _totalProgress;
            set
            {
                _totalProgress = value;
                OnPropertyChanged("TotalProgress");
            }
        }

        private double _totalMin;
        public double TotalMin
        {
            get => _totalMin;
            set
            {
                _totalMin = value;
                OnPropertyChanged("TotalMin");
            }
        }

        private double _totalMax;
        public double TotalMax
        {
            get => _totalMax;
            set
            {
                _totalMax = value;
                OnPropertyChanged("TotalMax");
            }
        }

        
        private ICommand _openPathCommand;
        /// <summary>
        /// Return the Open Path Folder Command
        /// </summary>
        public virtual ICommand OpenPathCommand
        {
            get
            {
                // Created on first read and the same instance returned afterwards.
                if (_openPathCommand == null)
                    _openPathCommand = new RelayCommand(ExecuteOpenPathCommand);
                return _openPathCommand;
            }
        }

        #endregion
        #region Command
        private void ExecuteOpenPathCommand(object parameter)
        {
            // Passes Path to Process.Start only when it names an existing directory; otherwise the
            // command does nothing.
            if (Directory.Exists(Path))
                Process.Start(Path);
        }
        #endregion

        public event CloseEventHandler OnCloseEvent;
        /// <summary>
        /// Raises OnCloseEvent with this instance as the argument, and does nothing when no handler
        /// is attached.
        /// </summary>
        public void Close()
        {
            OnCloseEvent?.Invoke(this);
        }

    }
}
