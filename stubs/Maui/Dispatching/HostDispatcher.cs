// Stands in for MAUI's Android dispatcher (over the main Looper): the dispatcher of the main thread, running what it
// is given on the host's main loop (Stubs.ActivityHost), after what that thread is doing now. As on Android, only
// the main thread has one: GetForCurrentThread answers null on other threads. Delays and timers wait on a timer
// thread and then post to the main loop.
using System;
using System.Threading;
using Microsoft.Maui.Dispatching;

namespace Stubs.Maui {
    public sealed class HostDispatcherProvider : IDispatcherProvider {
        private readonly HostDispatcher _main;

        /// <summary>
        /// Made on the main thread, which it takes as the one with a dispatcher.
        /// </summary>
        public HostDispatcherProvider() {
            _main = new HostDispatcher(Environment.CurrentManagedThreadId);
        }

        public IDispatcher GetForCurrentThread() {
            return _main.IsDispatchRequired ? null : _main;
        }
    }

    internal sealed class HostDispatcher : IDispatcher {
        private readonly int _threadId;

        internal HostDispatcher(int threadId) {
            _threadId = threadId;
        }

        public bool IsDispatchRequired => Environment.CurrentManagedThreadId != _threadId;

        public bool Dispatch(Action action) {
            ActivityHost.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action) {
            Timer timer = null;
            timer = new Timer(_ => {
                timer.Dispose();
                ActivityHost.Post(action);
            });
            timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
            return true;
        }

        public IDispatcherTimer CreateTimer() {
            return new HostDispatcherTimer(this);
        }
    }

    internal sealed class HostDispatcherTimer : IDispatcherTimer {
        private readonly HostDispatcher _dispatcher;
        private readonly object _lock = new object();
        private Timer _timer;
        private int _generation;

        internal HostDispatcherTimer(HostDispatcher dispatcher) {
            _dispatcher = dispatcher;
        }

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning {
            get {
                lock (_lock) {
                    return _timer != null;
                }
            }
        }

        public event EventHandler Tick;

        public void Start() {
            lock (_lock) {
                Stop();
                var generation = ++_generation;
                var interval = Interval < TimeSpan.Zero ? TimeSpan.Zero : Interval;
                _timer = new Timer(_ => _dispatcher.Dispatch(() => OnTick(generation)), null, interval, IsRepeating ? interval : Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop() {
            lock (_lock) {
                _generation++;
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void OnTick(int generation) {
            lock (_lock) {
                // A tick posted before Stop (or a restart) is dropped.
                if (generation != _generation) {
                    return;
                }
                if (!IsRepeating) {
                    _timer?.Dispose();
                    _timer = null;
                }
            }
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
