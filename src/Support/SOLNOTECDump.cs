/*
 * Formats text for the console log: a prefix followed by each character as two hex digits.
 */
using System.Text;

namespace SOLNOTEC.Support
{
    public static class SOLNOTECDump
    {
        /// <summary>
        /// Example: prefix TX and text OK followed by a carriage return give TX 4F 4B 0D.
        /// </summary>
        public static string Hex(string prefix, string text)
        {
            var sb = new StringBuilder(prefix);

            foreach (var ch in text ?? string.Empty)
                sb.Append(' ').Append(((int)ch).ToString("X2"));

            return sb.ToString();
        }
    }
}
