/*
 * Keeps a debug switch for one assembly. Start reads the driver version, watches a flag file named
 * after the assembly and a shared ToolkitALL file, and polls alsoOn when it is set. Every flag
 * change and every change in alsoOn's result goes through insure, which recomputes the state under
 * a lock, prints each transition, starts the logger when switching on and then raises onChanged.
 * Dispose sets a flag that makes all later callbacks do nothing.
 */
using System;
using Crestron.SimplSharp;
using SOLNOTEC.Support;
using System.Reflection;

namespace SOLNOTEC.License
{
    /// <summary>
    /// DebugSwitch turns debug logging on when a debug flag file for the assembly
    /// (or for all toolkit modules) exists, when it was created with atStart set,
    /// or when alsoOn reports true.
    /// </summary>

    public class SOLNOTECDebugSwitch : IDisposable
    {
        #region implementation
        SOLNOTECLogger _logger = new SOLNOTECLogger();
        #endregion

        public Action<bool> onChanged;
        public Action<string, System.Exception> onException;
        public Action<string> onConsole;
        /// <summary>
        /// Must be assigned before Start, because Start creates the polling only when this is
        /// non-null; an exception thrown by it is reported and counts as false.
        /// </summary>
        public Func<bool> alsoOn;

        #region implementation
        bool _isOn = false;
        Assembly _assembly;
        string _module;
        bool _atStart;
        string _driverVersion = "<unknown>";
        #endregion

        public SOLNOTECDebugSwitch (Assembly assembly, string module, bool atStart)
        {
            _assembly = assembly;
            _module = module;
            _atStart = atStart;

            // With atStart the switch is on from construction, and logging begins before Start is
            // called; otherwise it stays off until a flag or alsoOn turns it on.
            setIsOn ( atStart);
            if ( isOn)
                startLogging ();
        }

        public SOLNOTECLogger Logger { get { return _logger; } }
        private void setLogger (SOLNOTECLogger value) { _logger = value; }

        public bool isOn { get { return _isOn; } }
        private void setIsOn (bool value) { _isOn = value; }

        public string driverVersion { get { return _driverVersion; } }
        private void setDriverVersion (string value) { _driverVersion = value; }

        // IDisposable

        public void Dispose()
        {
            onConsole?.Invoke("Dispose");
            // Set first, so flag, polling or insure callbacks that arrive during or after teardown
            // return without acting.
            _disposed = true;

            _polling?.Dispose();

            _driverFlag?.Dispose();
            _allFlag?.Dispose();

            Logger?.Stop ();
        }

        public void Start ()
        {
            var name = _assembly.GetName().Name;
            setDriverVersion(SOLNOTECLicenseFiles.driverVersion(_assembly));
            // An assembly without a readable version resource yields an empty string, which is
            // shown as <unknown> in console messages.
            if (driverVersion == string.Empty)
                setDriverVersion("<unknown>");

            onConsole?.Invoke("DebugSwitch.Start for " + name);

            if ( _atStart)
                CrestronConsole.PrintLine ( _module + " v" + driverVersion + " debug output is enabled.");
		    		
            // Two watched flags, a file named after the assembly and the shared ToolkitALL file,
            // so either one enables debug output.
            _driverFlag = new SOLNOTEC.Support.SOLNOTECFileFlag(SOLNOTECLicensePaths.cDebug, name);
            _allFlag = new SOLNOTEC.Support.SOLNOTECFileFlag(SOLNOTECLicensePaths.cDebug, SOLNOTECLicensePaths.cToolkit+SOLNOTECLicensePaths.cAll);

            foreach (var flag in new[] { _driverFlag, _allFlag })
            {
                flag.onException = flagException;
                flag.onChanged = flagChanged;
                flag.Start();
            }

            if (alsoOn == null)
                return;

            _polling = new SOLNOTECPolling();
            _polling.lowPriority = false;
            _polling.onException = pollingException;
            _polling.onTimedout = checkAlsoOn;
            // checkAlsoOn runs once immediately, so the first state does not wait for the first
            // poll timeout.
            _polling.Start(30);
            checkAlsoOn();
        }

        void checkAlsoOn()
        {
            if (_disposed)
                return;

            bool state = false;
            try
            {
                state = alsoOn?.Invoke() ?? false;
            }
            catch (Exception ex)
            {
                onException?.Invoke("timeout", ex);
            }

            // Only a change in alsoOn's result calls insure, so a steady value costs one callback
            // per poll and nothing more.
            if (state == _alsoOnState)
                return;

            _alsoOnState = state;
            insure();
        }

        public void Log (string message)
        {
            Logger.Log (message);
        }

        #region implementation

        void insure()
        {
            onConsole?.Invoke("insure");

            if (_disposed)
                return;

            var changedTo = false;
            lock (_lock)
            {
                // atStart or a true alsoOn result forces the switch on; otherwise it is on when
                // either flag file is set. Example: atStart false, alsoOn false and only the
                // ToolkitALL file present gives on.
                var on = !_atStart && !_alsoOnState ? (_driverFlag?.isSet ?? false) || (_allFlag?.isSet ?? false) : true;
                // With no transition there is no console line and no onChanged.
                if (on == isOn)
                    return;

                CrestronConsole.PrintLine(_module + " v" + driverVersion + " debug output is " + (on ? "enabled." : "disabled."));

                changedTo = on;
                setIsOn(on);
                // Switching off only clears isOn; the logger keeps running until Dispose stops it.
                if (on)
                    startLogging();
            }

            // Raised after the lock is released, carrying the new state.
            onChanged?.Invoke (changedTo);
        }

        void startLogging()
        {
            Logger.Start();
            // An existing displayMessage handler is kept; only an unset one is pointed at the
            // console printer.
            if (Logger.displayMessage == null)
                Logger.displayMessage = displayMessage;
        }

        SOLNOTECFileFlag _driverFlag, _allFlag;
        SOLNOTECPolling _polling;
        bool _alsoOnState;
        readonly object _lock = new object();
        bool _disposed;

        void flagException(string name, Exception ex) { onException?.Invoke(name, ex); }
        void flagChanged(bool isSet) { insure(); }
        void pollingException(string name, Exception ex) { onException?.Invoke(name, ex); }
        void displayMessage(string message) { CrestronConsole.PrintLine(_module + " " + message); }

        #endregion
    }
}
