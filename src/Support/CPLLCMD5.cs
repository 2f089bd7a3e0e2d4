/*
 * The MD5 digest of a byte array as 32 hex digits.
 */
using System;
using System.Security.Cryptography;

namespace SOLNOTEC.Support
{
    public static class CPLLCMD5
    {
        public static string computeHex(byte[] data, bool upper)
        {
            var hex = Convert.ToHexString(MD5.HashData(data));

            return upper ? hex : hex.ToLowerInvariant();
        }
    }
}
