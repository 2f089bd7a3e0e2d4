/*
 * Calls onTimedout every given number of seconds on its own thread, reporting a throwing handler
 * through onException, until it is disposed.
 */
using System;
using System.Threading;

namespace SOLNOTEC.Support
{
    public class SOLNOTECPolling : IDisposable
    {
        /// <summary>
        /// Read only when Start creates the thread, so it must be set before Start to get
        /// below-normal priority.
        /// </summary>
        public bool lowPriority;
        public Action<string, Exception> onException;
        public Action onTimedout;

        #region implementation
        readonly ManualResetEvent _stop = new ManualResetEvent(false);
        #endregion

        public void Start(int seconds)
        {
            var worker = new Thread(() => work(seconds))
            {
                Name = "SOLNOTECPolling",
                Priority = lowPriority ? ThreadPriority.BelowNormal : ThreadPriority.Normal,
                IsBackground = true,
            };
            worker.Start();
        }

        public void Dispose()
        {
            _stop.Set();
        }

        #region implementation

        void work(int seconds)
        {
            // WaitOne returns false when the wait times out, so each interval (1000 ms for seconds
            // 1) runs the handler, the first one a full interval after Start. Set makes it return
            // true at once, so Dispose ends the loop even in the middle of a wait, though a
            // handler already running finishes first.
            while (!_stop.WaitOne(seconds * 1000))
            {
                try
                {
                    onTimedout?.Invoke();
                }
                catch (Exception ex)
                {
                    onException?.Invoke("SOLNOTECPolling", ex);
                }
            }
        }

        #endregion
    }
}
