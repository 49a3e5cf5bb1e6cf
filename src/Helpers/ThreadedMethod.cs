using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Runs an action on a thread of its own, so that a coroutine can wait for it frame by frame.
    /// </summary>
    public class ThreadedMethod
    {
        private readonly TimeSpan _timeout;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private volatile bool _done;

        public ThreadedMethod(Action action, TimeSpan timeout)
        {
            _timeout = timeout;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    _done = true;
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public ThreadedMethod(Action action)
            : this(action, Timeout.InfiniteTimeSpan)
        {
        }

        /// <summary>
        /// Yields until the action ended, or until the time out passed (then HasTimedOut is true).
        /// </summary>
        public IEnumerator WaitThreadOver()
        {
            while (!_done)
            {
                if (_timeout != Timeout.InfiniteTimeSpan && _clock.Elapsed >= _timeout)
                {
                    HasTimedOut = true;
                    yield break;
                }
                yield return null;
            }
        }

        public bool HasTimedOut { get; private set; }
    }
}
