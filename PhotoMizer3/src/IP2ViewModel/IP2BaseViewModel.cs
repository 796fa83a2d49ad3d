using Ralbevel.Mvvm;

namespace IP2ViewModel
{
    /// <summary>
    /// Base of the image layer's view models: the framework's ViewModelBase.
    /// </summary>
    public abstract class IP2BaseViewModel : ViewModelBase
    {
    }
}
