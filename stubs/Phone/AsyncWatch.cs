// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// knows when the app still has work under way that will come back to the UI loop — HTTP requests in
// flight, and Task.Delay / Task.Run (and its unwrapped async work) started on the UI thread — so the host waits for it before it
// shows the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;

namespace Phone
{
    /// <summary>Process-wide watchers (created once): in-flight HTTP requests and the UI thread's pending delays.</summary>
    internal static class AsyncWatch
    {
        private static readonly object Gate = new object();
        private static TaskEvents _taskEvents;
        private static IDisposable _allListeners;
        private static int _httpInFlight;

        /// <summary>The managed thread id whose Task.Delay / Task.Run operations are counted.</summary>
        public static int WatchedThreadId;

        /// <summary>Operations ids with the time they began (Stopwatch ms).</summary>
        private static readonly ConcurrentDictionary<int, long> PendingOps = new ConcurrentDictionary<int, long>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        /// <summary>Longer pending operations stop holding the screen back after this long.</summary>
        public static int MaxOperationWaitMs = 8000;

        public static void EnsureStarted()
        {
            lock (Gate)
            {
                if (_taskEvents != null)
                    return;
                _taskEvents = new TaskEvents();
                _allListeners = DiagnosticListener.AllListeners.Subscribe(new HttpObserver());
            }
        }

        public static int HttpInFlight => Volatile.Read(ref _httpInFlight);

        public static void ForgetOperations() => PendingOps.Clear();

        /// <summary>True while an HTTP request is in flight or a delay/task begun on the UI thread has not ended.</summary>
        public static bool AnyPending()
        {
            if (HttpInFlight > 0)
                return true;
            var now = Clock.ElapsedMilliseconds;
            foreach (var op in PendingOps)
            {
                if (now - op.Value < MaxOperationWaitMs)
                    return true;
            }
            return false;
        }

        private sealed class TaskEvents : EventListener
        {
            // TplEventSource keyword AsyncCausalityOperation: TraceOperationBegin / TraceOperationEnd.
            private const EventKeywords AsyncCausalityOperation = (EventKeywords)8;

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Threading.Tasks.TplEventSource")
                    EnableEvents(source, EventLevel.Informational, AsyncCausalityOperation);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                try
                {
                    if (e.EventName == "TraceOperationBegin")
                    {
                        if (Environment.CurrentManagedThreadId != WatchedThreadId || e.Payload == null || e.Payload.Count < 2)
                            return;
                        var name = e.Payload[1] as string ?? "";
                        if (name == "Task.Delay" || name == "Task.Unwrap" || name.StartsWith("Task: ", StringComparison.Ordinal))
                            PendingOps[Convert.ToInt32(e.Payload[0])] = Clock.ElapsedMilliseconds;
                    }
                    else if (e.EventName == "TraceOperationEnd")
                    {
                        if (e.Payload != null && e.Payload.Count > 0)
                            PendingOps.TryRemove(Convert.ToInt32(e.Payload[0]), out _);
                    }
                }
                catch
                {
                    // Never disturb the code that raised the event.
                }
            }
        }

        private sealed class HttpObserver : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref _httpInFlight);
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref _httpInFlight);
            }

            public void OnError(Exception error) { }

            public void OnCompleted() { }
        }
    }
}
