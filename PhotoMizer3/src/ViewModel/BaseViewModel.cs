using Ralbevel.Mvvm;

namespace PhotoMizer3.ViewModel
{
    /// <summary>
    /// Base of PhotoMizer3's view models: the framework's ViewModelBase.
    /// </summary>
    public abstract class BaseViewModel : ViewModelBase
    {
    }
}
