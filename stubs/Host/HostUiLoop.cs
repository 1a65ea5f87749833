// Part of the stand-in for the MAUI platform on Linux: the UI thread, MAUI's dispatcher over it,
// and the platform's sync registry (TALSALIA.PlatformDepended.ISync).
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Host
{
    /// <summary>
    /// The UI thread: one queue of actions, run in order by the thread that calls Run. What prints a
    /// screen runs only when that queue is empty, and a line of input only when no screen is left to print.
    /// </summary>
    class HostUiLoop : TALSALIA.PlatformDepended.ISync
    {
        readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>(), _Prints = new BlockingCollection<Action>(), _Input = new BlockingCollection<Action>();
        int _ThreadID = Environment.CurrentManagedThreadId;
        public int ExitCode;

        public bool IsUiThread => Environment.CurrentManagedThreadId == _ThreadID;

        public void Post(Action a) => Add(_Queue, a);
        public void PostPrint(Action a) => Add(_Prints, a);
        public void PostInput(Action a) => Add(_Input, a);

        static void Add(BlockingCollection<Action> queue, Action a)
        {
            if (!queue.IsAddingCompleted)
                queue.Add(a);
        }

        public void Stop()
        {
            _Queue.CompleteAdding();
            _Prints.CompleteAdding();
            _Input.CompleteAdding();
        }

        public void Run()
        {
            _ThreadID = Environment.CurrentManagedThreadId;
            // each action from the first of these queues that holds one
            var queues = new[] { _Queue, _Prints, _Input };
            while (BlockingCollection<Action>.TryTakeFromAny(queues, out var a, Timeout.Infinite) >= 0)
            {
                try
                {
                    a();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("UI thread: " + ex);
                }
            }
        }

        public void UIRunAsync(Action action) => Post(action);

        public void UIRunSyncAndWait(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(() =>
            {
                try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); }
            });
            while (!done.Wait(100))
            {
                if (_Queue.IsAddingCompleted)
                    return;
            }
            if (error != null)
                throw error;
        }
    }

    class HostDispatcher : IDispatcher, IDispatcherProvider
    {
        readonly HostUiLoop _Loop;
        public HostDispatcher(HostUiLoop loop) { _Loop = loop; }

        public bool IsDispatchRequired => !_Loop.IsUiThread;
        public bool Dispatch(Action action) { _Loop.Post(action); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            System.Threading.Tasks.Task.Delay(delay).ContinueWith(_ => _Loop.Post(action));
            return true;
        }
        public IDispatcherTimer CreateTimer() => new HostTimer(_Loop);
        public IDispatcher GetForCurrentThread() => this;
    }

    /// <summary>
    /// A timer whose ticks run on the UI thread.
    /// </summary>
    class HostTimer : IDispatcherTimer
    {
        readonly HostUiLoop _Loop;
        System.Threading.Timer _Timer;
        public HostTimer(HostUiLoop loop) { _Loop = loop; }

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _Timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var period = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            _Timer = new System.Threading.Timer(_ => _Loop.Post(OnTick), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }

        void OnTick()
        {
            if (_Timer == null)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            _Timer?.Dispose();
            _Timer = null;
        }
    }
}
