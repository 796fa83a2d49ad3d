using System;
using System.Windows.Threading;

namespace Ralbevel.WorkflowAddOn.WPF.Data
{
    /// <summary>
    /// Hands work from a background thread to the thread that created the dispatcher, the UI
    /// thread, so results are raised where the views can take them.
    /// </summary>
    public class SafeDispatcher
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Runs the action on the UI thread and waits for it; called on the UI thread, it runs at
        /// once. The UI thread takes it at background priority, after input, layout and the
        /// loading of windows that are being shown.
        /// </summary>
        public void Invoke(Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action, DispatcherPriority.Background);
        }
    }
}
