// Stands in for Mono.Android's Android.OS.Looper: the app's main thread. One dedicated
// thread runs the queued work in time order, with a SynchronizationContext installed so awaits
// come back to it, as they do on Android's main thread.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        /// <summary>
        /// This main thread is a background thread started on first use of MainLooper, so it does
        /// not keep the process alive, while Android's main looper runs on the process's first
        /// thread from the start.
        /// </summary>
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper("main"));

        /// <summary>How long nothing may be due for the queue to count as idle.</summary>
        const int IdleGraceMillis = 50;

        readonly object gate = new object();
        readonly SortedList<(long due, long seq), Action> queue = new SortedList<(long, long), Action>();
        readonly Thread thread;
        long sequence;
        long done;
        bool running;

        Looper(string name)
        {
            thread = new Thread(Loop) { Name = name, IsBackground = true };
            thread.Start();
        }

        public static Looper MainLooper => main.Value;

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == thread;

        /// <summary>
        /// Android's Looper has no Post, PostDelayed or Send, because work is queued through a
        /// Handler bound to it; here the queue lives in the looper itself.
        /// </summary>
        public void Post(Action action)
        {
            PostDelayed(action, 0);
        }

        public void PostDelayed(Action action, long delayMillis)
        {
            lock (gate)
            {
                queue.Add((Environment.TickCount64 + Math.Max(0, delayMillis), sequence++), action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on this looper's thread and waits for it; its exception is rethrown.</summary>
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var finished = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        finished.Set();
                    }
                });
                finished.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Blocks until nothing runs, nothing is due within a short grace period and nothing new
        /// ran during it; false when the timeout passed first.
        /// </summary>
        public bool WaitForIdle(int timeoutMillis = 10000)
        {
            long end = Environment.TickCount64 + timeoutMillis;
            lock (gate)
            {
                while (true)
                {
                    if (!running && !DueSoon())
                    {
                        long before = done;
                        Monitor.Wait(gate, IdleGraceMillis);
                        if (before == done && !running && !DueSoon())
                        {
                            return true;
                        }
                    }
                    else
                    {
                        long remaining = end - Environment.TickCount64;
                        if (remaining <= 0)
                        {
                            return false;
                        }
                        Monitor.Wait(gate, (int)Math.Min(remaining, IdleGraceMillis));
                    }
                    if (Environment.TickCount64 >= end)
                    {
                        return false;
                    }
                }
            }
        }

        bool DueSoon()
        {
            return queue.Count > 0 && queue.Keys[0].due <= Environment.TickCount64 + IdleGraceMillis;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (true)
                    {
                        if (queue.Count > 0)
                        {
                            long wait = queue.Keys[0].due - Environment.TickCount64;
                            if (wait <= 0)
                            {
                                break;
                            }
                            Monitor.Wait(gate, (int)Math.Min(wait, int.MaxValue));
                        }
                        else
                        {
                            Monitor.Wait(gate);
                        }
                    }
                    next = queue.Values[0];
                    queue.RemoveAt(0);
                    running = true;
                }
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    // Android would end the app here; the device reports it and goes on.
                    Console.Error.WriteLine("FATAL EXCEPTION: " + thread.Name + Environment.NewLine + ex);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        done++;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                looper.Send(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
