/*
 * Steps through a fixed list of images while loading. Progress is the one-based position of the
 * current image, and ProgressMax is the image count. Setting Current raises notifications for
 * CurrentFile and CurrentFileName, which are computed from it, and moves Progress to CurrentFile.
 * Its IsVisible only raises a notification and leaves MainVM alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IP2ViewModel;
using PhotoMizer3.Utils;

namespace PhotoMizer3.ViewModel
{
    class LoaderViewModel : BaseViewModel, ICloseable
    {
        private ObservableCollection<IP2ImageViewModel> _imageViewModels = new ObservableCollection<IP2ImageViewModel>();


        /// <summary>
        /// Copies the given list into a new collection, so later changes to the caller's list are
        /// not seen here. With 5 images, ProgressMax becomes 5 and Progress starts at 0.
        /// </summary>
        public LoaderViewModel(IList<IP2ImageViewModel> imageViewModels)
        {
            ImageViewModels = new ObservableCollection<IP2ImageViewModel>(imageViewModels);
            IsVisible = true;
            ProgressMin = 0;
            ProgressMax = ImageViewModels.Count;
            Progress = 0;
        }
        #region Properties
        public MainViewModel MainVM => MainViewModel.MainVM;
        public IP2ImagesViewModel ImagesViewModel => MainVM.ImagesViewModel;

        public ObservableCollection<IP2ImageViewModel> ImageViewModels
        {
            get => _imageViewModels;
            set
            {
                // The range becomes 0 to the new count, so reaching the last item fills the bar.
                _imageViewModels = value;
                OnPropertyChanged("ImageViewModels");
                OnPropertyChanged("Count");
                ProgressMin = 0;
                ProgressMax = ImageViewModels.Count;
                Progress = 0;
            }
        }

        private IP2ImageViewModel _current;
        public IP2ImageViewModel Current
        {
            get => _current;
            set
            {
                // There is no equality check, so every assignment raises all notifications. For
                // the 2nd of 5 items, Progress becomes 2, which is 40% of the range. Setting null
                // brings Progress back to 0.
                _current = value;
                OnPropertyChanged("Current");
                OnPropertyChanged("CurrentFile");
                OnPropertyChanged("CurrentFileName");
                Progress = CurrentFile;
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
            }
        }

        /// <summary>
        /// LocalPath of the current item's File, or null when there is no current item or it has no
        /// File.
        /// </summary>
        public string CurrentFileName => (Current == null || Current.File == null) ? null : Current.File.LocalPath;
        public int CurrentFile => (Current == null) ? 0 : ImageViewModels.IndexOf(Current) + 1;
        public int Count => (ImageViewModels == null) ? 0 : ImageViewModels.Count;

        private double _progress;
        public double Progress
        {
            get => _progress;
            set
            {
                _progress = value;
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

        #endregion

        public event CloseEventHandler OnCloseEvent;
        /// <summary>
        /// Raises OnCloseEvent with this instance, and does nothing without a handler.
        /// </summary>
        public void Close()
        {
            OnCloseEvent?.Invoke(this);
        }

    }
}
