/*
 * Hands each logged message to displayMessage while the logger is started; before Start and after
 * Stop, messages are dropped.
 */
using System;

namespace SOLNOTEC.Support
{
    public class SOLNOTECLogger
    {
        public Action<string> displayMessage;

        #region implementation
        volatile bool _started;
        #endregion

        public void Start()
        {
            _started = true;
        }

        public void Stop()
        {
            _started = false;
        }

        public void Log(string message)
        {
            if (_started)
                displayMessage?.Invoke(message);
        }
    }
}
