/*
 * Derives a hardware-bound license key by joining a driver name with the processor's MAC address,
 * hashing the text to hex and regrouping it into dashed blocks. Failures are reported through
 * onException and yield an empty string.
 */
using System;
using Crestron.SimplSharp;
using System.Text;

namespace SOLNOTEC.License
{
    public static class SOLNOTECLicenseKey
    {
        public static Action<string> onConsole;
        public static Action<string, Exception> onException;

        public static string MAC()
        {
            onConsole?.Invoke("MAC");
            try
            {
                // Reads adapter 0's MAC address, then trims and uppercases it; the result is empty
                // when the address is unavailable.
                var mac = (CrestronEthernetHelper.GetEthernetParameter(CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_MAC_ADDRESS, 0) ?? string.Empty).Trim().ToUpperInvariant();

                if (mac == string.Empty)
                    onConsole?.Invoke("Empty MAC!!");

                return mac;
            }
            catch (Exception ex)
            {
                onException?.Invoke("MAC", ex);
                return string.Empty;
            }
        }

        public static string getKey(string dll, string mac)
        {
            onConsole?.Invoke("SOLNOTECLicenseKey.getKey [" + dll);

            try
            {
                return addDashes(seed(dll, mac));
            }
            catch (Exception ex)
            {
                onException?.Invoke("getKey", ex);
            }

            return string.Empty;
        }

        #region implementation

        /// <summary>
        /// Both inputs are uppercased and joined with ~, so inputs that differ only in letter case
        /// give the same key. The text is encoded as UTF-16 little-endian, two bytes per char,
        /// before hashing.
        /// </summary>
        static string seed(string dll, string mac)
        {
            onConsole?.Invoke("seed [" + dll);

            var text = dll.ToUpperInvariant() + SOLNOTECLicensePaths.cSep + mac.ToUpperInvariant();

            var encoder = Encoding.Unicode.GetEncoder();
            var bytes = new byte[text.Length * 2];

            encoder.GetBytes(text.ToCharArray(), 0, text.Length, bytes, 0, true);

            return SOLNOTEC.Support.CPLLCMD5.computeHex(bytes, true);
        }

        /// <summary>
        /// Takes the first 28 characters as seven groups of four joined by six dashes, 34
        /// characters in all, so the characters of a longer hex string after the 28th are dropped.
        /// A key shorter than 28 characters throws, and getKey reports that and returns an empty
        /// string.
        /// </summary>
        static string addDashes(string key)
        {
            onConsole?.Invoke("addDashes");

            var sb = new StringBuilder();

            for (int i = 0; i < 28; i += 4)
            {
                int ii = i;
                for (; ii < 4 + i; ii++)
                {
                    sb.Append(key[ii]);
                }

                if (ii == 28)
                    break;

                sb.Append('-');
            }

            return sb.ToString();
        }
        #endregion
    }
}
