// Part of the plain stand-in of the Android host: the phone's main (UI) thread. Work, timers and
// the continuations of awaited tasks run on it one at a time, as on Android's main looper. Its
// clock can be moved forward, which runs the timers that fall due on the way.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Emulator
{
    internal sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly List<Timer> timers = new List<Timer>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly Thread thread;
        private readonly Action afterEach;
        private readonly Action<Exception> crashed;
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();
        private TimeSpan skipped;

        /// <param name="afterEach">Runs on the thread after each piece of work.</param>
        /// <param name="crashed">Takes what a piece of work threw.</param>
        public MainThread(Action afterEach, Action<Exception> crashed)
        {
            this.afterEach = afterEach;
            this.crashed = crashed;
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        private TimeSpan Now => clock.Elapsed + skipped;

        public override void Post(SendOrPostCallback callback, object state)
        {
            work.Add(() => callback(state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            Invoke(() => callback(state));
        }

        /// <summary>
        /// Runs the action on the thread and waits for it.
        /// </summary>
        public void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource<bool>();
            Post(_ =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.SetResult(true);
                }
            }, null);
            try
            {
                done.Task.Wait(stopping.Token);
            }
            catch (OperationCanceledException)
            {
                // The phone was switched off.
            }
        }

        /// <summary>
        /// Calls back every interval, on the thread, until the callback answers false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Post(_ => timers.Add(new Timer { Due = Now + interval, Interval = interval, Callback = callback }), null);
        }

        /// <summary>
        /// Moves the clock forward, as if that time had passed.
        /// </summary>
        public void Skip(TimeSpan span)
        {
            Invoke(() => skipped += span);
        }

        public void Stop()
        {
            stopping.Cancel();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (!stopping.IsCancellationRequested)
            {
                Timer next = timers.OrderBy(timer => timer.Due).FirstOrDefault();
                if (next != null && next.Due <= Now)
                {
                    Run(() =>
                    {
                        next.Due += next.Interval;
                        if (!next.Callback())
                        {
                            timers.Remove(next);
                        }
                    });
                    continue;
                }
                TimeSpan wait = next == null ? Timeout.InfiniteTimeSpan : next.Due - Now;
                if (wait < TimeSpan.Zero && wait != Timeout.InfiniteTimeSpan)
                {
                    wait = TimeSpan.Zero;
                }
                try
                {
                    if (work.TryTake(out Action action, (int)wait.TotalMilliseconds, stopping.Token))
                    {
                        Run(action);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Switched off while waiting.
                }
            }
        }

        private void Run(Action action)
        {
            try
            {
                action();
                afterEach();
            }
            catch (Exception ex)
            {
                crashed(ex);
            }
        }

        private class Timer
        {
            public TimeSpan Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }
    }
}
