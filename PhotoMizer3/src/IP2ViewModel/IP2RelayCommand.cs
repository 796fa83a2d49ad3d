using System;
using PhotoMizer3.Utils;

namespace IP2ViewModel
{
    /// <summary>
    /// The image layer's command: a RelayCommand.
    /// </summary>
    class IP2RelayCommand : RelayCommand
    {
        public IP2RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : base(execute, canExecute)
        {
        }
    }
}
