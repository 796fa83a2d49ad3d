using System.Threading;

namespace Ralbevel.ToolboxAddOn.Core
{
    /// <summary>
    /// An operation that runs its work on a background thread and can be asked to stop. The work
    /// looks at IsCancelationSignaled between its steps and ends early when it is set.
    /// </summary>
    public abstract class CancelableOperation
    {
        private volatile bool cancelationSignaled;

        public bool IsCancelationSignaled
        {
            get { return cancelationSignaled; }
        }

        public void SignalCancelation()
        {
            cancelationSignaled = true;
        }

        /// <summary>
        /// Runs Execute on a new background thread, which does not keep the program alive. The
        /// thread is single-threaded apartment, as WPF imaging expects.
        /// </summary>
        protected void Start()
        {
            Thread thread = new Thread(Execute) { IsBackground = true, Name = GetType().Name };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        protected abstract void Execute();
    }
}
