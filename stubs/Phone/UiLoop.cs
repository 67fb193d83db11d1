// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// the phone's one UI thread. It is the SynchronizationContext of that thread, runs posted work in
// order, prints exceptions that reach it instead of ending, and tells when the app is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Phone
{
    /// <summary>
    /// A single thread with a work queue. Everything Forms or the app posts (BeginInvokeOnMainThread,
    /// await continuations, async void exceptions) runs here. When the queue drains, the
    /// <see cref="Idle"/> hook runs (the "renderer" pass).
    /// </summary>
    public sealed class UiLoop : SynchronizationContext, IDisposable
    {
        private readonly object _gate = new object();
        private readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private bool _stopping;
        private bool _running;
        private bool _idleDue = true;
        private long _lastActivityMs;

        public UiLoop(string name)
        {
            _thread = new Thread(Run) { IsBackground = true, Name = name };
            _thread.Start();
        }

        /// <summary>Called with any exception that reaches the loop; the loop carries on.</summary>
        public Action<Exception> Unhandled { get; set; }

        /// <summary>Runs on the loop each time its queue has drained; returns true if it changed something.</summary>
        public Func<bool> Idle { get; set; }

        public int ThreadId => _thread.ManagedThreadId;

        public bool IsLoopThread => Thread.CurrentThread == _thread;

        public bool IsStopped { get { lock (_gate) return _stopping; } }

        internal long NowMs => _clock.ElapsedMilliseconds;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_gate)
            {
                if (_stopping)
                    return;
                _queue.Enqueue((d, state));
                _lastActivityMs = NowMs;
                Monitor.PulseAll(_gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
            {
                d(state);
                return;
            }
            Invoke(() => { d(state); return true; });
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action) => Post(_ => action(), null);

        /// <summary>Runs the function on the loop and waits for its result (rethrowing its exception).</summary>
        public T Invoke<T>(Func<T> func, int timeoutMs = 60000)
        {
            if (IsLoopThread)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                lock (_gate)
                {
                    if (_stopping)
                        throw new ObjectDisposedException(nameof(UiLoop));
                    _queue.Enqueue((_ =>
                    {
                        try { result = func(); }
                        catch (Exception ex) { error = ex; }
                        finally { done.Set(); }
                    }, null));
                    _lastActivityMs = NowMs;
                    Monitor.PulseAll(_gate);
                }
                if (!done.Wait(timeoutMs))
                    throw new TimeoutException("The phone's UI loop did not run the request within " + timeoutMs + " ms.");
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Waits until the queue has been empty (and nothing ran) for <paramref name="quietMs"/> while
        /// <paramref name="pending"/> said false the whole time, or until <paramref name="capMs"/> passed.
        /// Returns true when settled.
        /// </summary>
        public bool Settle(int quietMs, int capMs, Func<bool> pending)
        {
            if (IsLoopThread)
                throw new InvalidOperationException("Settle must be called from outside the UI loop.");
            var deadline = NowMs + capMs;
            var lastPending = NowMs;
            while (NowMs < deadline)
            {
                bool busy;
                long last;
                lock (_gate)
                {
                    if (_stopping)
                        return true;
                    busy = _queue.Count > 0 || _running || _idleDue;
                    last = _lastActivityMs;
                }
                if (pending != null && pending())
                    lastPending = NowMs;
                var now = NowMs;
                if (!busy && now - Math.Max(last, lastPending) >= quietMs)
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Callback, object State) item = default;
                var runIdle = false;
                lock (_gate)
                {
                    while (!_stopping && _queue.Count == 0 && !_idleDue)
                        Monitor.Wait(_gate);
                    if (_stopping)
                        return;
                    if (_queue.Count > 0)
                    {
                        item = _queue.Dequeue();
                        _running = true;
                    }
                    else
                    {
                        runIdle = true;
                        _running = true;
                    }
                }

                var changed = true;
                try
                {
                    if (runIdle)
                        changed = Idle?.Invoke() ?? false;
                    else
                        item.Callback(item.State);
                }
                catch (Exception ex)
                {
                    Report(ex);
                }

                lock (_gate)
                {
                    _running = false;
                    if (runIdle)
                        _idleDue = false;
                    else
                        _idleDue = true;
                    if (changed)
                        _lastActivityMs = NowMs;
                }
            }
        }

        private void Report(Exception ex)
        {
            try
            {
                Unhandled?.Invoke(ex);
            }
            catch
            {
                // Reporting must never end the loop.
            }
        }

        /// <summary>Stops the loop: queued work is dropped, nothing posted later runs.</summary>
        public void Dispose()
        {
            lock (_gate)
            {
                _stopping = true;
                _queue.Clear();
                Monitor.PulseAll(_gate);
            }
            if (!IsLoopThread)
                _thread.Join(5000);
        }
    }
}
