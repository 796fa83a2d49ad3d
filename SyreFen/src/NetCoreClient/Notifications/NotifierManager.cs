/*
 * Fetches service, upgrade and plugin notifier text through a registration system on a
 * BackgroundWorker and shows it in a SplashWindow. The Check methods pick the enum type that
 * matches RegSysModel and pass it to RequestNotifier. RequestNotifier either starts the worker at
 * once or queues the request. OnDoWork fetches the text off the calling thread.
 * OnRunWorkerCompleted shows or traces the result, then starts the next queued request. So at most
 * one fetch runs at a time, and Initialize must set RegSysModel before any Check call, or the
 * enum's default value decides the branch.
 */
using Ralbevel.ApplicationUtils;
using Ralbevel.Registration.RegSys;
using Ralbevel.Registration.RegSys4;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using NetCoreClient.Web;
using SyreFen.Views;

namespace NetCoreClient.Notifications
{
    internal partial class NotifierManager
    {
        /// <summary>
        /// Chooses between the version 4 API and the older API in every Check method and in
        /// OnDoWork. Read on the worker thread too, so it should not change while a request is
        /// running.
        /// </summary>
        public EMREGSYSMODEL RegSysModel;

        private int heightPixels;

        private int widthPixels;

        /// <summary>
        /// Holds a BackgroundWorker, typed as object and cast back in each helper. Only one fetch
        /// can run on it at a time.
        /// </summary>
        private object worker;

        /// <summary>
        /// Queue of boxed notifier enum values waiting for the worker to become free. Entries are
        /// deduplicated on insert and drained one per completion.
        /// </summary>
        private object pendingNotifiers;

        /// <summary>
        /// Single shared instance. It is created in the static constructor after InitializeRuntime,
        /// so the constructor's own call to InitializeRuntime runs after that step.
        /// </summary>
        public static readonly object Instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static NotifierManager()
        {
            InitializeRuntime();
            Instance = new NotifierManager();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private NotifierManager()
        {
            InitializeRuntime();
            // The handlers must be attached before any RequestNotifier call; otherwise
            // RunWorkerAsync would run with no DoWork handler and complete with a null result.
            worker = new BackgroundWorker();
            pendingNotifiers = new Queue();
            AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(this);
            AddDoWorkHandler(worker, new DoWorkEventHandler(OnDoWork));
            AddRunWorkerCompletedHandler(worker, new RunWorkerCompletedEventHandler(OnRunWorkerCompleted));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Initialize(int heightPix, int widthPix, EMREGSYSMODEL model)
        {
            // Always returns true. The model set here decides, on each later request, which enum
            // type is used and which API is queried.
            RegSysModel = model;
            heightPixels = heightPix;
            widthPixels = widthPix;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckServiceNotifier()
        {
            if (RegSysModel == EMREGSYSMODEL.EMRegSysModelVersion4)
            {
                RequestNotifier(RegSys4.NotifierType.SERVICE);
            }
            else
            {
                RequestNotifier(Ralbevel.Registration.RegSys.RegSys.NotifierType.SERVICE);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckUpgradeNotifier()
        {
            if (RegSysModel == EMREGSYSMODEL.EMRegSysModelVersion4)
            {
                RequestNotifier(RegSys4.NotifierType.UPGRADE);
            }
            else
            {
                RequestNotifier(Ralbevel.Registration.RegSys.RegSys.NotifierType.UPGRADE);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckPluginNotifier()
        {
            if (RegSysModel == EMREGSYSMODEL.EMRegSysModelVersion4)
            {
                RequestNotifier(RegSys4.NotifierType.PLUGIN);
            }
            else
            {
                RequestNotifier(Ralbevel.Registration.RegSys.RegSys.NotifierType.PLUGIN);
            }
        }

        /// <summary>
        /// If the worker is idle the request starts at once. Otherwise it is queued only if an
        /// equal value is not already there. For example, SERVICE requested twice while UPGRADE
        /// runs leaves one SERVICE entry. Queue.Contains compares boxed enums with Equals, so a
        /// value of the other enum type never counts as a duplicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestNotifier(Ralbevel.Registration.RegSys.RegSys.NotifierType notifierType)
        {
            if (!IsBusy(worker))
            {
                RunWorkerAsync(worker, notifierType);
            }
            else if (!QueueContains(pendingNotifiers, notifierType))
            {
                Enqueue(pendingNotifiers, notifierType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestNotifier(RegSys4.NotifierType notifierType)
        {
            if (!IsBusy(worker))
            {
                RunWorkerAsync(worker, notifierType);
            }
            else if (!QueueContains(pendingNotifiers, notifierType))
            {
                Enqueue(pendingNotifiers, notifierType);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It casts the argument to the enum type that matches
        /// RegSysModel, so a request queued under the other model's type may not match any case. An
        /// unmatched value leaves Result null, and the completion handler then ignores it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            if (RegSysModel == EMREGSYSMODEL.EMRegSysModelVersion4)
            {
                try
                {
                    switch ((RegSys4.NotifierType)GetArgument(e))
                    {
                        case RegSys4.NotifierType.SERVICE:
                            SetResult(e, GetServiceNotifier(GetRegSys4()));
                            break;
                        case RegSys4.NotifierType.UPGRADE:
                            SetResult(e, GetUpgradeNotifier(GetRegSys4()));
                            break;
                        case RegSys4.NotifierType.PLUGIN:
                            SetResult(e, GetPluginNotifier(GetRegSys4()));
                            break;
                    }
                }
                catch (RegSys4Exception ex)
                {
                    WriteTrace(GetMessage(ex));
                    // An empty string marks the failure, and IsNullOrEmpty in the completion
                    // handler skips display for it.
                    SetResult(e, "");
                }
                return;
            }
            try
            {
                switch ((Ralbevel.Registration.RegSys.RegSys.NotifierType)GetArgument(e))
                {
                    case Ralbevel.Registration.RegSys.RegSys.NotifierType.SERVICE:
                        SetResult(e, GetServiceNotifierUrl(GetRegSys()));
                        break;
                    case Ralbevel.Registration.RegSys.RegSys.NotifierType.UPGRADE:
                        SetResult(e, GetUpgradeNotifierUrl(GetRegSys()));
                        break;
                    case Ralbevel.Registration.RegSys.RegSys.NotifierType.PLUGIN:
                        SetResult(e, GetPluginNotifierUrl(GetRegSys()));
                        break;
                }
            }
            catch (Exception ex2)
            {
                WriteTrace(GetMessage(ex2));
                SetResult(e, "");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string text = null;
            // A null argument returns before the queue is checked, so no pending request is
            // started from this call.
            if (e == null)
            {
                return;
            }
            // Result is only read when Error is null, because RunWorkerCompletedEventArgs.Result
            // throws when the work ended in an error.
            if (GetError(e) != null)
            {
                WriteTrace(GetMessage(GetError(e)));
            }
            else
            {
                text = GetResult(e) as string;
            }
            if (!IsNullOrEmpty(text))
            {
                // Only text starting with one of the two prefixes from the string table is shown.
                // Any other non-empty text is traced under a category and dropped. StartsWith here
                // uses the current culture's comparison.
                if (StartsWith(text, GetString(672)) || StartsWith(text, GetString(11264)))
                {
                    SplashWindow notification = new SplashWindow();
                    notification.ShowSplash(text);
                }
                else
                {
                    WriteTraceCategory(Format(GetString(18258), new object[0]), GetString(18298));
                }
            }
            // BackgroundWorker clears IsBusy before raising this event, so the worker can be
            // restarted from here. Each completion drains exactly one queued request, which keeps
            // requests running one after another.
            if (GetCount(pendingNotifiers) > 0)
            {
                RunWorkerAsync(worker, (Ralbevel.Registration.RegSys.RegSys.NotifierType)Dequeue(pendingNotifiers));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            JGHHLPOEPGKIEHFGGBENOCLKFFPKDCCLNLGO.DGKPAOFAHGPANBKCELJHMGDBPFIKHLIACGPJ.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
        }

        /// <summary>
        /// The static helpers take object arguments and cast them back, so passing the wrong type
        /// throws InvalidCastException at the cast, not at the call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDoWorkHandler(object backgroundWorker, object handler)
        {
            ((BackgroundWorker)backgroundWorker).DoWork += (DoWorkEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddRunWorkerCompletedHandler(object backgroundWorker, object handler)
        {
            ((BackgroundWorker)backgroundWorker).RunWorkerCompleted += (RunWorkerCompletedEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsBusy(object backgroundWorker)
        {
            return ((BackgroundWorker)backgroundWorker).IsBusy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool QueueContains(object queue, object item)
        {
            return ((Queue)queue).Contains(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Enqueue(object queue, object item)
        {
            ((Queue)queue).Enqueue(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunWorkerAsync(object backgroundWorker, object argument)
        {
            ((BackgroundWorker)backgroundWorker).RunWorkerAsync(argument);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetArgument(object args)
        {
            return ((DoWorkEventArgs)args).Argument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegSys4()
        {
            return RegSys4.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetServiceNotifier(object regSys)
        {
            return ((RegSys4)regSys).GetServiceNotifier();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetResult(object args, object result)
        {
            ((DoWorkEventArgs)args).Result = result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUpgradeNotifier(object regSys)
        {
            return ((RegSys4)regSys).GetUpgradeNotifier();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPluginNotifier(object regSys)
        {
            return ((RegSys4)regSys).GetPluginNotifier();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTrace(object message)
        {
            Trace.WriteLine((string)message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegSys()
        {
            return Ralbevel.Registration.RegSys.RegSys.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetServiceNotifierUrl(object regSys)
        {
            return ((Ralbevel.Registration.RegSys.RegSys)regSys).ServiceNotifierUrl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUpgradeNotifierUrl(object regSys)
        {
            return ((Ralbevel.Registration.RegSys.RegSys)regSys).UpgradeNotifierUrl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPluginNotifierUrl(object regSys)
        {
            return ((Ralbevel.Registration.RegSys.RegSys)regSys).PluginNotifierUrl;
        }

        /// <summary>
        /// Casts to AsyncCompletedEventArgs, the base class that declares Error, so any completed
        /// event args derived from it work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetError(object args)
        {
            return ((AsyncCompletedEventArgs)args).Error;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResult(object args)
        {
            return ((RunWorkerCompletedEventArgs)args).Result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object value)
        {
            return string.IsNullOrEmpty((string)value);
        }

        /// <summary>
        /// Looks up a string by numeric id. The completion handler uses it for the display prefixes
        /// and for the trace message and category.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int id)
        {
            return GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWith(object value, object prefix)
        {
            return ((string)value).StartsWith((string)prefix);
        }

        /// <summary>
        /// Formats with the given array. The completion handler passes an empty array, so any {n}
        /// placeholder in the format string would throw FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Format(object format, object args)
        {
            return string.Format((string)format, (object[])args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTraceCategory(object message, object category)
        {
            Trace.WriteLine((string)message, (string)category);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetCount(object queue)
        {
            return ((Queue)queue).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Dequeue(object queue)
        {
            return ((Queue)queue).Dequeue();
        }
    }
}
