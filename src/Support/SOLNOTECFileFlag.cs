/*
 * Watches whether a flag file exists in a folder. Start checks at once and then every second;
 * each change of state, starting from unset, raises onChanged with the new state, and a failed
 * check is reported through onException.
 */
using System;

namespace SOLNOTEC.Support
{
    public class SOLNOTECFileFlag : IDisposable
    {
        public Action<bool> onChanged;
        public Action<string, Exception> onException;

        #region implementation
        readonly string _folder;
        readonly string _name;
        readonly SOLNOTECPolling _polling = new SOLNOTECPolling();
        volatile bool _isSet;
        volatile bool _disposed;
        #endregion

        public SOLNOTECFileFlag(string folder, string name)
        {
            _folder = folder;
            _name = name;
        }

        public bool isSet { get { return _isSet; } }

        public void Start()
        {
            check();

            _polling.lowPriority = true;
            _polling.onException = onException;
            _polling.onTimedout = check;
            _polling.Start(1);
        }

        public void Dispose()
        {
            _disposed = true;
            _polling.Dispose();
        }

        #region implementation

        void check()
        {
            if (_disposed)
                return;

            try
            {
                var exists = SOLNOTECFile.Exists(_folder, _name);
                if (exists == _isSet)
                    return;

                _isSet = exists;
                onChanged?.Invoke(exists);
            }
            catch (Exception ex)
            {
                onException?.Invoke("SOLNOTECFileFlag " + _name, ex);
            }
        }

        #endregion
    }
}
