/*
 * Builds and parses the file names that record license entries, manages the license folders and
 * flag files, and reads settings embedded in an assembly. A name packs key, sku, id, version and
 * bundle into one string joined by the ~ separator: entryName cleans each field before joining,
 * and parse splits a name back into a SkuKey. File helpers report failures through onException and
 * return an empty or false result instead of throwing. The assembly helpers read an embedded
 * resource named after the assembly and pick settings out of its text with regular expressions.
 */
using System;
using SOLNOTEC.Support;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

namespace SOLNOTEC.License
{
    public static class SOLNOTECLicenseFiles
    {
        public static Action<string> onConsole;
        public static Action<string, Exception> onException;

        #region file system

        public static void ensureDirs()
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.ensureDirs");
            try
            {
                SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cRoot);
                SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cExtensions);
                SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cDebug);
            }
            catch (Exception ex)
            {
                onException?.Invoke("SOLNOTECLicenseFiles.ensureDirs", ex);
            }
        }

        /// <summary>
        /// Deletes the files one at a time; delete catches its own failures, so one file that
        /// cannot be deleted does not stop the rest.
        /// </summary>
        public static void clearFolder(string folder)
        {
            onConsole?.Invoke("clearFolder [" + folder);
            try
            {
                foreach (var name in SOLNOTECFile.List(folder, "*"))
                    delete(folder, name);
            }
            catch (Exception ex)
            {
                onException?.Invoke("clearFolder", ex);
            }
        }

        /// <summary>
        /// The key is normalized by fileKey first, so a blank key becomes NO-KEY and a key with
        /// non-hex characters becomes INVALID-KEY.
        /// </summary>
        public static string entryName(string sku, string key, string id = "", string version = "", string bundle = "")
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.entryName [" + sku + "][" + id + "][" + version + "][" + bundle);

            return buildName(fileKey(key), sku, id, version, bundle);
        }

        /// <summary>
        /// Joins key~sku, then only as many later fields as needed: a bundle adds id, version and
        /// bundle; otherwise a version adds id and version; otherwise an id adds just the id.
        /// Earlier fields stay in place even when empty, so parse can find each field by position.
        /// Example: key AB12, sku S, empty id and version 1.2 give AB12~S~~1.2.
        /// </summary>
        static string buildName(string key, string sku, string id, string version, string bundle)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.entryName1 [" + sku + "][" + id + "][" + version + "][" + bundle);

            var head = string.Format("{0}{1}{2}", key, SOLNOTECLicensePaths.cSep, sku);
            var fid = fileId(id);
            var fversion = fileVersion(version);
            // A bundle not listed in cBundles is left out of the name.
            var fbundle = isBundle(bundle) ? bundle : string.Empty;

            if (fbundle != string.Empty)
                return string.Format("{0}{1}{2}{3}{4}{5}{6}", head, SOLNOTECLicensePaths.cSep, fid, SOLNOTECLicensePaths.cSep, fversion, SOLNOTECLicensePaths.cSep, fbundle);

            if (fversion != string.Empty)
                return string.Format("{0}{1}{2}{3}{4}", head, SOLNOTECLicensePaths.cSep, fid, SOLNOTECLicensePaths.cSep, fversion);

            if (fid != string.Empty)
                return string.Format("{0}{1}{2}", head, SOLNOTECLicensePaths.cSep, fid);

            return head;
        }

        /// <summary>
        /// Keeps only digits and dots, at most 16 of them; for example, v1.2.3-beta gives 1.2.3,
        /// and null gives an empty string.
        /// </summary>
        public static string fileVersion(string version)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.fileVersion");

            var result = string.Empty;
            var text = (version ?? string.Empty).Trim();
            for (var i = 0; i < text.Length; ++i)
            {
                var ch = text[i];

                if (result.Length == 16)
                    break;

                if ((ch == '.') || (ch >= '0' && ch <= '9'))
                {
                    result += ch.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, at most 32; for example, AB-12 c gives AB12c.
        /// </summary>
        public static string fileId(string id)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.fileId");

            var result = string.Empty;
            var text = (id ?? string.Empty).Trim();
            for (var i = 0; i < text.Length; ++i)
            {
                var ch = text[i];

                if (result.Length == 32)
                    break;

                if ((ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z'))
                    result += ch.ToString();
            }

            return result;
        }

        /// <summary>
        /// Trims and uppercases the key. An empty key gives cNoKey, and a key longer than 64
        /// characters or containing anything but hex digits and dashes gives cBadKey. Example:
        /// ab-12 with surrounding spaces becomes AB-12, while FREE becomes INVALID-KEY because R is
        /// not a hex digit.
        /// </summary>
        public static string fileKey(string key)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.fileKey");

            var result = (key ?? string.Empty).Trim().ToUpper();
            if (result == string.Empty)
                return SOLNOTECLicensePaths.cNoKey;

            if (result.Length > 64)
                return SOLNOTECLicensePaths.cBadKey;

            foreach (char ch in result)
            {
                if ((ch == '-') || (ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'F'))
                    continue;

                return SOLNOTECLicensePaths.cBadKey;
            }

            return result;
        }

        /// <summary>
        /// Calls buildName directly with cFreeKey, because passing FREE through fileKey would turn
        /// it into INVALID-KEY.
        /// </summary>
        public static string freeName(string sku, string id = "", string version = "")
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.freeName [" + sku + "][" + id + "][" + version);

            return buildName(SOLNOTECLicensePaths.cFreeKey, sku, id, version, string.Empty);
        }

        /// <summary>
        /// True only for a well-formed name whose first field is exactly FREE, as freeName writes
        /// it.
        /// </summary>
        public static bool isFree(SkuKey sk)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.isFree sku [" + sk.sku);

            return sk.isEntry && string.Equals(sk.key, SOLNOTECLicensePaths.cFreeKey, StringComparison.Ordinal);
        }

        public static string siteName(string key)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.siteName");

            return entryName(SOLNOTECLicensePaths.cSiteSku, key, string.Empty, string.Empty, string.Empty);
        }

        public static bool isBundle(string bundle)
        {
            onConsole?.Invoke("isBundle [" + bundle);

            // Exact, case-sensitive match against the cBundles list.
            return !string.IsNullOrEmpty(bundle) && Array.IndexOf(SOLNOTECLicensePaths.cBundles, bundle) >= 0;
        }

        /// <summary>
        /// Example: FutureAutomation gives SOLNOTEC.SOLNOTEC.FutureAutomation; a bundle not in
        /// cBundles gives an empty string.
        /// </summary>
        public static string bundleSku(string bundle)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.bundleSku [" + bundle);

            if (!isBundle(bundle))
                return string.Empty;

            return (SOLNOTECLicensePaths.cBundlePrefix) + bundle;
        }

        /// <summary>
        /// Inverse of bundleSku: returns the bundle whose prefixed sku equals the argument exactly,
        /// or an empty string.
        /// </summary>
        public static string bundleOfSku(string sku)
        {
            onConsole?.Invoke("bundleOf [" + sku);

            foreach (var candidate in SOLNOTECLicensePaths.cBundles)
            {
                if (string.Equals(sku, SOLNOTECLicensePaths.cBundlePrefix + candidate, StringComparison.Ordinal))
                    return candidate;
            }

            return string.Empty;
        }

        public static string bundleName(string bundle, string key)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.bundleName [" + bundle);

            return entryName(bundleSku(bundle), key, string.Empty, string.Empty, string.Empty);
        }

        public static void writeFlag(string folder, string name)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.writeFlag [" + folder + "][" + name);
            writeFlagFile(folder, name);
        }

        /// <summary>
        /// An existing flag is left untouched; a new one is written with empty content, since the
        /// checks in this class only test whether the file exists.
        /// </summary>
        static void writeFlagFile(string folder, string name)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.writeFlag1 [" + folder + "][" + name);

            try
            {
                if (SOLNOTECFile.Exists(folder, name))
                    return;

                SOLNOTECFile.WriteAtomic(folder, name, string.Empty);
            }
            catch (Exception ex)
            {
                onException?.Invoke("SOLNOTECLicenseFiles.writeFlag", ex);
            }
        }

        public static void delete(string folder, string name)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.delete [" + folder + "][" + name);
            try
            {
                SOLNOTECFile.Delete(folder, name);
            }
            catch (Exception ex)
            {
                onException?.Invoke("SOLNOTECLicenseFiles.delete", ex);
            }
        }

        /// <summary>
        /// Splits on ~ and accepts 2 to 5 fields; any other count gives isEntry false, with the
        /// whole name as sku and every other field empty. A first field of NO-KEY maps back to an
        /// empty key. Example: AB12~S~~1.2 gives key AB12, sku S, empty id, version 1.2 and empty
        /// bundle, while a null name gives an empty sku and isEntry false.
        /// </summary>
        public static SkuKey parse(string name)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.parse [" + name);

            var parts = (name ?? string.Empty).Split(SOLNOTECLicensePaths.cSep);
            var valid = parts.Length >= 2 && parts.Length <= 5;

            var entry = new SkuKey();
            entry.sku = !valid ? name ?? string.Empty : parts[1];

            entry.key = valid && parts[0] != SOLNOTECLicensePaths.cNoKey ? parts[0] : string.Empty;

            entry.id = valid && parts.Length >= 3 ? parts[2] : string.Empty;

            entry.version = valid && parts.Length >= 4 ? parts[3] : string.Empty;

            entry.bundle = valid && parts.Length == 5 ? parts[4] : string.Empty;

            entry.isEntry = valid;

            return entry;
        }

        /// <summary>
        /// Parses every file in the folder, including names that are not entries, which come back
        /// with isEntry false; if listing fails, whatever was gathered so far is returned.
        /// </summary>
        public static List<SkuKey> list(string folder)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles.list [" + folder);
            var entries = new List<SkuKey>();

            try
            {
                foreach (var name in SOLNOTECFile.List(folder, "*"))
                    entries.Add(parse(name));
            }
            catch (Exception ex)
            {
                onException?.Invoke("SOLNOTECLicenseFiles.list", ex);
            }

            return entries;
        }

        #endregion
        #region assemblies

        /// <summary>
        /// Matches a quoted key ending in .versionString followed by a quoted major.minor value;
        /// for example, .versionString", "1.4" gives 1.4. A three-part value such as 1.4.2 does not
        /// match and gives an empty string.
        /// </summary>
        public static string driverVersion(Assembly assembly)
        {
            onConsole?.Invoke("driverVersion");

            var match = Regex.Match(assemblyText(assembly), @"\.versionString""\s*,\s*""(\d+\.\d+)""");
            if (!match.Success)
                return string.Empty;

            return match.Groups[1].Value;
        }

        /// <summary>
        /// Returns null when the setting is absent, so callers can tell a missing setting from a
        /// no; the result is true only for yes in any letter case. The captured value runs to the
        /// last quote on its line.
        /// </summary>
        public static bool? licenseRequired(Assembly assembly)
        {
            onConsole?.Invoke("licenseRequried");

            var match = Regex.Match(assemblyText(assembly), @"\.licenseRequired""\s*,\s*""(.*)""", RegexOptions.IgnoreCase);
            if (!match.Success)
                return null;

            return string.Equals(match.Groups[1].Value, "yes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the first embedded resource whose name ends with the assembly name plus Info.cs,
        /// ignoring case; if there is no such resource or the read fails, the result is an empty
        /// string.
        /// </summary>
        static string assemblyText(Assembly assembly)
        {
            onConsole?.Invoke("assemblyText");

            try
            {
                var suffix = assembly.GetName().Name + "Info.cs";

                foreach (var resource in assembly.GetManifestResourceNames())
                {
                    if (!resource.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                        continue;

                    using (var stream = assembly.GetManifestResourceStream(resource))
                    using (var reader = new StreamReader(stream))
                        return reader.ReadToEnd();
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                onException?.Invoke("assemblyText", ex);
            }

            return string.Empty;
        }

        #endregion

        /// <summary>
        /// True when the development flag file exists in the root folder; errors count as false.
        /// </summary>
        public static bool isDevelopment()
        {
            onConsole?.Invoke("dev");
            try
            {
                return SOLNOTECFile.Exists(SOLNOTECLicensePaths.cRoot, SOLNOTECLicensePaths.cDevelopment);
            }
            catch (Exception ex)
            {
                onException?.Invoke("dev", ex);
            }

            return false;
        }

        /// <summary>
        /// The shared ToolkitALL file satisfies the check for any sku.
        /// </summary>
        public static bool flagExists(string folder, string sku)
        {
            onConsole?.Invoke("flagExists [" + folder + "][" + sku);
            try
            {
                if (SOLNOTECFile.Exists(folder, sku))
                    return true;

                if (SOLNOTECFile.Exists(folder, SOLNOTECLicensePaths.cToolkit + SOLNOTECLicensePaths.cAll))
                    return true;
            }
            catch (Exception ex)
            {
                onException?.Invoke("flagExists", ex);
            }

            return false;
        }
    }
}
