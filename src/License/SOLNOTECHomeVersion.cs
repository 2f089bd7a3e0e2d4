/*
 * Reads the control system's firmware version by sending the console command ver -v and matching a
 * CP3 or DMPS3 version line, then caches the result for comparisons. Both public calls hold one
 * lock while checking, so callers share a single lookup. Failed lookups are retried, with a limit
 * on how often.
 */
using System;
using Crestron.SimplSharp;
using System.Text.RegularExpressions;

namespace SOLNOTEC.License
{
    public static class SOLNOTECHomeVersion
    {
        public static Action<string> onConsole;
        public static Action<string, Exception> onException;

        /// <summary>
        /// Guards the cached fields and the attempt counters across callers.
        /// </summary>
        static readonly object _lock = new object();
        static string _version = string.Empty;
        static int _major = 0, _minor = 0, _attempts = 0, _lastAttempt = 0;

        public static string version()
        {
            onConsole?.Invoke("SOLNOTECHomeVersion.version");

            lock (_lock)
            {
                check();
                return _version;
            }
        }

        /// <summary>
        /// Compares the cached major and minor against the requested pair; when no version could be
        /// read it returns unknown, which defaults to false.
        /// </summary>
        public static bool atLeast(int major, int minor, bool unknown = false)
        {
            onConsole?.Invoke($"SOLNOTECHomeVersion.atLeast [{major}.{minor}]");

            lock (_lock)
            {
                check();

                if (_version == string.Empty)
                    return unknown;

                return _major > major || (_major == major && _minor >= minor);
            }
        }

        static void check()
        {
            if (_version != string.Empty)
                return;

            // The first three failed lookups run on every call; after that, a new lookup runs at
            // most once per 60000 ms of TickCount.
            if (_attempts >= 3 && Environment.TickCount - _lastAttempt < 60000)
                return;

            ++_attempts;
            _lastAttempt = Environment.TickCount;

            onConsole?.Invoke($"Checking version from System attempt [{_attempts}]");

            try
            {
                var response = string.Empty;
                var sent = CrestronConsole.SendControlSystemCommand("ver -v", ref response);

                var match = matchVersionPattern(response);

                onConsole?.Invoke($"CrestronConsole.SendControlSystemCommand response [{sent}] match [{match.Success}]");
                if (!match.Success)
                return;

                _major = int.Parse(match.Groups[2].Value);
                _minor = int.Parse(match.Groups[3].Value);

                _version = match.Groups[1].Value;
            }
            catch (Exception ex)
            {
                onException?.Invoke("SOLNOTECVersionString.version", ex);
            }
        }

        static Match matchVersionPattern (string text)
        {
            onConsole?.Invoke("matchVersionPattern");

            // Tries the CP3 pattern, then DMPS3; when neither matches, or the text is null, the
            // returned match has Success false.
            var match = Match.Empty;

            foreach (string prefix in new[] { "CP3", "DMPS3" })
            {
                match = Regex.Match(text ?? string.Empty, Regex.Escape(prefix) + @" ((\d+)\.(\d+)\.\d+\.\d+)");
                if (match.Success)
                    break;
            }

            return match;
        }
    }
}
