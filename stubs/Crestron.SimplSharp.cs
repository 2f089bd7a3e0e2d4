/*
 * Stand-in for the Crestron control processor's SDK (Crestron.SimplSharp), which no registry
 * serves: only the members this library calls, doing their work on the machine it runs on.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        /// <summary>
        /// The environment variable that holds the processor's answer to ver -v.
        /// </summary>
        public const string cVersionSetting = "CRESTRON_VER_V";

        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Answers ver -v with the setting's text; any other command, or an unset setting, gives
        /// false and an empty response.
        /// </summary>
        public static bool SendControlSystemCommand(string command, ref string response)
        {
            var answer = command == "ver -v" ? Environment.GetEnvironmentVariable(cVersionSetting) : null;
            response = answer ?? string.Empty;
            return answer != null;
        }
    }

    public static class CrestronEthernetHelper
    {
        public enum ETHERNET_PARAMETER_TO_GET
        {
            GET_MAC_ADDRESS,
        }

        /// <summary>
        /// The MAC address of the first non-loopback adapter that is up, as colon-separated hex
        /// pairs; empty where there is none.
        /// </summary>
        public static string GetEthernetParameter(ETHERNET_PARAMETER_TO_GET parameter, short adapter)
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

            if (nic == null)
                return string.Empty;

            return string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2")));
        }
    }
}
