/*
 * Holds one image entry for data binding: an effect view model, a WPF bitmap and a file path, and
 * each setter raises a change notification under its property's name so bound views refresh. Clone
 * fills a new entry through those same setters.
 */
using HDX4.ImageProcessor2.Interop;
using System;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PhotoMizer3.ViewModel
{
    class NamedImageViewModel : BaseViewModel, System.ICloneable
    {
        private IP2ViewModel.IP2EffectsViewModel _effect = null;
        private BitmapImage _image = null;
        private string _imageFilePath = null;

        public IP2ViewModel.IP2EffectsViewModel Effect
        {
            get { return _effect; }
            set
            {
                _effect = value;
                OnPropertyChanged("Effect");
            }
        }

        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        public string ImageFilePath
        {
            get { return _imageFilePath; }
            set
            {
                _imageFilePath = value;
                OnPropertyChanged("ImageFilePath");
            }
        }

        public object Clone()
        {
            // The copy refers to the same effect and bitmap objects as this entry, so a change
            // made to either object shows through both entries.
            NamedImageViewModel nivm = new NamedImageViewModel() { Effect = this.Effect, Image = this.Image };
            return nivm;
        }
    }
}
