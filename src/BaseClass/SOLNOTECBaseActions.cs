/*
 * Base of a driver: its link state, polling interval and the callbacks through which it reports
 * console lines, the start and end of a link, the devices it adds and its exceptions.
 */
using System;

namespace SOLNOTEC.BaseClass
{
    public abstract class SOLNOTECBaseActions : IDisposable
    {
        public int pollingSeconds { get; set; }
        public bool isLinked { get; set; }

        public Action<string> onConsole;
        public Action onBegin;
        public Action onEnd;
        public Action<SOLNOTECMountDevice> onAdd;
        public Action<string, Exception> onException;

        /// <summary>
        /// The base holds nothing to release; a driver overrides this to stop its own work.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
