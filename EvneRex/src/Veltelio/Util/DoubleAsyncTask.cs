/*
 * Runs one async job in the background on request, coalescing repeated requests and never running
 * two jobs at once, with optional spacing between runs. Poke marks a run as pending in _stage1 and
 * schedules background work. That work takes the _stage2 semaphore, waits out any delay counted
 * from the last completion, takes a snapshot of the waiters, runs the job and completes those
 * waiters. PokeAndWait registers a waiter, cancels the pending delay and pokes. Queue decides
 * whether a poke during a run schedules another run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Veltelio.Util.OperationContext;

namespace Veltelio.Util
{
    public class DoubleAsyncTask
    {
        /// <summary>
        /// Shared by every instance. It receives failures of the job and of cancelled delays,
        /// because the background work catches them instead of rethrowing.
        /// </summary>
        public static Action<Exception> ExceptionHandler = null;
        private object _lock = new object();
        private Func<Task> _task;
        private TimeSpan? _delayTime;
        private TaskDelay _delay;
        private DateTime? _lastCompletionTime;
        private readonly uint _randomDelayPercent;
        private volatile string _stage1 = null;
        /// <summary>
        /// When true, the pending mark is cleared as a run starts, so a poke during the run queues
        /// one more run and later pokes join it. When false, the mark stays until the run ends, so
        /// pokes made during the run are dropped.
        /// </summary>
        public bool Queue { get; set; } = true;
        private readonly SemaphoreSlim _stage2 = new SemaphoreSlim(1, 1);
        private readonly List<TaskCompletionSource<bool>> _waiters = new List<TaskCompletionSource<bool>>();

        public DoubleAsyncTask()
        {
        }

        public DoubleAsyncTask(Func<Task> task)
        {
            _task = task;
        }

        public DoubleAsyncTask(Func<Task> task, TimeSpan delay, uint randomDelayPercent=0) : this(task)
        {
            if (randomDelayPercent > 100)
            {
                throw new ArgumentException($"Random Delay Percent must be 0<=randomDelayPercent<=100 ({randomDelayPercent})");
            }
            _delayTime = delay;
            _randomDelayPercent = randomDelayPercent;
        }

        public async Task PokeAndWait()
        {
            TaskCompletionSource<bool> wait = new TaskCompletionSource<bool>();
            lock (_waiters)
            {
                _waiters.Add(wait);
            }
            CancelDelay(); //Don't delay wait operation
            Poke();
            await wait.Task;
        }

        public void CancelDelay()
        {
            lock (_lock)
            {
                _delay?.Cancel();
            }
        }

        public void Poke()
        {
            if (_task == null)
                throw new NullReferenceException("DoubleAsyncTask not initialized");

            //Sets Idemptotent stage 1 for public feedback
            lock (_lock)
            {
                if (_stage1 != null) return;
                _stage1 = OperationContext.OperationContext.OperationId;
            }

            //Since we are showing to UI that we are running the idempotent stage, need to queue
            AsyncHelper.RunBackgroundTask(async () =>
            {
                await _stage2.WaitAsync(); //Make sure only one delayed run at a time

                var clearStage1BeforeRun = Queue;
                //Keep idempotent stage1, if we're supposted to queue the second run until first is done
                lock (_lock)
                {
                    // The first run has no delay. After a cancelled delay the next run also goes
                    // without one, and the run after that delays again.
                    _delay = (_delayTime != null) && (_lastCompletionTime != null) &&
                             !(_delay?.IsCanceled ?? false)
                        ? new TaskDelay(_lastCompletionTime.Value, _delayTime.Value, _randomDelayPercent)
                        : null;
                    if (clearStage1BeforeRun)
                        _stage1 = null;
                }


                List<TaskCompletionSource<bool>> waiters = null;
                try
                {
                    // If CancelDelay fires during this wait, Task.Delay throws and the run ends in
                    // the catch block without running the job. The waiters are still queued for
                    // the next run.
                    if (_delay != null)
                    {
                        await _delay.Run();
                    }

                    lock (_waiters) //Call in order
                    {
                        // The snapshot is taken after the delay, so waiters added while the job
                        // runs are left for the next run.
                        waiters = _waiters.ToList();
                        _waiters.Clear();
                    }

                    await _task();

                    foreach (var w in waiters)
                    {
                        w.TrySetResult(true);
                    }
                }
                catch (Exception ex)
                {
                    // On failure the waiters taken by this run receive the exception.
                    if (waiters != null)
                    {
                        foreach (var w in waiters)
                        {
                            w.TrySetException(ex);
                        }
                    }
                    ExceptionHandler?.Invoke(ex);
                }
                finally
                {
                    lock (_lock)
                    {
                        // This is set even when the job failed, so the next delay counts from the
                        // end of this attempt.
                        _lastCompletionTime = DateTime.UtcNow;
                        if (!clearStage1BeforeRun)
                            _stage1 = null;
                    }
                    _stage2.Release();
                    bool pending;
                    lock (_waiters)
                    {
                        pending = _waiters.Count > 0;
                    }
                    // With Queue off, pokes from PokeAndWait made during the run were dropped, so
                    // any pending waiters start a fresh run here.
                    if (!clearStage1BeforeRun && pending)
                        Poke();
                }
            });
        }

        public void SetTask(Func<Task> task, TimeSpan? delay = null)
        {
            _task = task;
            if (delay != null)
            {
                _delayTime = delay.Value;
            }
        }

        public bool HasTask => _task != null;

        /// <summary>
        /// Takes the same semaphore as the background runs. The caller blocks while a run is
        /// active, and new runs wait until ReleaseSyncLock.
        /// </summary>
        public void GetSyncLock()
        {
            _stage2.Wait();
        }
        public void ReleaseSyncLock()
        {
            _stage2.Release();
        }



        private class TaskDelay
        {
            private readonly DateTime _lastTime;
            private readonly TimeSpan _delayTime;
            private readonly uint _randomPercent;
            private readonly CancellationTokenSource _cancel;
            private static readonly Random RandomGenerator = new Random();
            public TaskDelay(DateTime lastTime, TimeSpan delayTime, uint randomPercent)
            {
                _lastTime = lastTime;
                _delayTime = delayTime;
                _randomPercent = randomPercent;
                _cancel = new CancellationTokenSource();
            }

            /// <summary>
            /// Waits only the rest of the interval since the last completion. With a 10 s delay and
            /// 4 s elapsed it waits 6 s. With 20 percent randomness the interval is drawn from 8 s
            /// up to just under 12 s.
            /// </summary>
            public async Task Run()
            {
                var diff = DateTime.UtcNow - _lastTime; //Time since last
                var time = _randomPercent <= 0? //randomize delay
                    _delayTime
                    : TimeSpan.FromMilliseconds(RandomGenerator.NextPercent((int)_delayTime.TotalMilliseconds, _randomPercent));
                if (diff < time)
                {
                    var toWait = time - diff;
                    await Task.Delay(toWait, _cancel.Token);
                }
            }

            public void Cancel()
            {
                _cancel.Cancel();
            }
            public bool IsCanceled => _cancel.IsCancellationRequested;
        }
    }
}
