/*
 * Tests the licence helpers: the names that entryName, freeName, siteName and bundleName build and
 * parse reads back, the keys fileKey refuses, flag files in the extensions and root folders, the
 * machine key, and the firmware version read from ver -v.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Crestron.SimplSharp;
using SOLNOTEC.License;

public class LicenseTests
{
    const string bundle = "FutureAutomation";
    /// <summary>
    /// A bundle's sku is cBundlePrefix followed by the bundle name.
    /// </summary>
    const string bundleSku = SOLNOTECLicensePaths.cBundlePrefix + bundle;

    [Fact]
    public void EntryNames_RoundTripThroughParse()
    {
        // After the round trip the key is trimmed and upper-cased to AB-12, the id loses its dash
        // to id1, and the version keeps only 1.2.
        var entry = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("S", " ab-12 ", "id-1", "v1.2-beta", bundle));
        Assert.True(entry.isEntry);
        Assert.Equal(new[] { "AB-12", "S", "id1", "1.2", bundle }, new[] { entry.key, entry.sku, entry.id, entry.version, entry.bundle });

        Assert.True(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.freeName("S"))));
        // Only the freeName form counts as free; an entry whose key is FREE does not.
        Assert.False(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("S", "FREE"))));
        Assert.Equal(SOLNOTECLicensePaths.cSiteSku, SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.siteName("AB")).sku);

        var bundled = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.bundleName(bundle, ""));
        Assert.Equal(bundleSku, bundled.sku);
        Assert.Equal(string.Empty, bundled.key);
        Assert.Equal(bundle, SOLNOTECLicenseFiles.bundleOfSku(bundled.sku));
        // Other is not a recognised bundle, so it has no bundle sku.
        Assert.Equal(string.Empty, SOLNOTECLicenseFiles.bundleSku("Other"));
    }

    [Fact]
    public void BuildName_KeepsFieldPositions()
    {
        // Fields go key~sku~id~version~bundle. An empty field before a filled one stays as an
        // empty slot so the positions hold, trailing empty fields are dropped, and an unrecognised
        // bundle such as Other is left out.
        Assert.Equal("AB12~S~~1.2", SOLNOTECLicenseFiles.entryName("S", "AB12", "", "1.2"));
        Assert.Equal("AB12~S~X", SOLNOTECLicenseFiles.entryName("S", "AB12", "X"));
        Assert.Equal("AB12~S", SOLNOTECLicenseFiles.entryName("S", "AB12", "", "", "Other"));
        Assert.Equal("AB12~S~~~" + bundle, SOLNOTECLicenseFiles.entryName("S", "AB12", "", "", bundle));
    }

    [Fact]
    public void FileKey_RefusesBlankOrNonHexKeys()
    {
        // A blank key gives cNoKey; FREE, which is not hex, and a run of 65 hex digits both give
        // cBadKey.
        Assert.Equal(SOLNOTECLicensePaths.cNoKey, SOLNOTECLicenseFiles.fileKey("  "));
        Assert.Equal(SOLNOTECLicensePaths.cBadKey, SOLNOTECLicenseFiles.fileKey("FREE"));
        Assert.Equal(SOLNOTECLicensePaths.cBadKey, SOLNOTECLicenseFiles.fileKey(new string('A', 65)));
    }

    [Fact]
    public void Parse_MalformedName_IsNoEntry()
    {
        // plain has no separator, and a~b~c~d~e~f has six fields, one more than key, sku, id,
        // version and bundle. Either way the whole name becomes the sku, with an empty key.
        foreach (var name in new[] { "plain", "a~b~c~d~e~f" })
        {
            var entry = SOLNOTECLicenseFiles.parse(name);
            Assert.False(entry.isEntry);
            Assert.Equal(name, entry.sku);
            Assert.Equal(string.Empty, entry.key);
        }
    }

    [Fact]
    public void Flags_AreWrittenListedAndCleared()
    {
        var folder = SOLNOTECLicensePaths.cExtensions;
        SOLNOTECLicenseFiles.ensureDirs();
        try
        {
            SOLNOTECLicenseFiles.writeFlag(folder, SOLNOTECLicenseFiles.entryName("S", "AB12", "X"));
            SOLNOTECLicenseFiles.writeFlag(folder, "T");
            Assert.True(SOLNOTECLicenseFiles.flagExists(folder, "T"));
            Assert.False(SOLNOTECLicenseFiles.flagExists(folder, "U"));

            var entries = SOLNOTECLicenseFiles.list(folder).OrderBy(e => e.sku).ToList();
            Assert.Equal(new[] { "S", "T" }, entries.Select(e => e.sku));
            Assert.Equal(new[] { true, false }, entries.Select(e => e.isEntry));

            SOLNOTECLicenseFiles.delete(folder, "T");
            Assert.False(SOLNOTECLicenseFiles.flagExists(folder, "T"));

            // The toolkit-wide flag makes flagExists true even for U, which was never written.
            SOLNOTECLicenseFiles.writeFlag(folder, SOLNOTECLicensePaths.cToolkit + SOLNOTECLicensePaths.cAll);
            Assert.True(SOLNOTECLicenseFiles.flagExists(folder, "U"));

            Assert.False(SOLNOTECLicenseFiles.isDevelopment());
            SOLNOTECLicenseFiles.writeFlag(SOLNOTECLicensePaths.cRoot, SOLNOTECLicensePaths.cDevelopment);
            Assert.True(SOLNOTECLicenseFiles.isDevelopment());
        }
        finally
        {
            // Clearing the folder and the development flag in finally keeps them from later tests,
            // which share these folders.
            SOLNOTECLicenseFiles.clearFolder(folder);
            SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cRoot, SOLNOTECLicensePaths.cDevelopment);
        }
        Assert.Empty(SOLNOTECLicenseFiles.list(folder));
    }

    [Fact]
    public void Key_IsDashedMD5OfDllAndMac()
    {
        Assert.Matches("^([0-9A-F]{2}(:[0-9A-F]{2})*)?$", SOLNOTECLicenseKey.MAC());

        // The expected key is the name and the MAC, upper-cased and joined by ~, taken as UTF-16LE
        // bytes and hashed with MD5 to 32 hex digits; the first 28 digits then form seven groups
        // of four joined by dashes.
        var hex = Convert.ToHexString(MD5.HashData(Encoding.Unicode.GetBytes("DRIVER~02:FC:00:00:00:01")));
        var expected = string.Join("-", Enumerable.Range(0, 7).Select(i => hex.Substring(4 * i, 4)));

        Assert.Equal(expected, SOLNOTECLicenseKey.getKey("Driver", "02:fc:00:00:00:01"));
    }

    [Fact]
    public void FirmwareVersion_IsReadFromVerV()
    {
        // The version is cached once read, so the line that does not match comes first.
        Environment.SetEnvironmentVariable(CrestronConsole.cVersionSetting, "CP2 1.2.3.4");
        // With no version read, atLeast(9, 9, true) still gives true. The empty result is not
        // cached, so the next setting is read.
        Assert.Equal(string.Empty, SOLNOTECHomeVersion.version());
        Assert.True(SOLNOTECHomeVersion.atLeast(9, 9, true));

        Environment.SetEnvironmentVariable(CrestronConsole.cVersionSetting, "Console\r\nCP3 2.8001.43.1234 (Oct 1 2026)");
        Assert.Equal("2.8001.43.1234", SOLNOTECHomeVersion.version());
        // Version 2.8001 meets 2.8001 but not 2.9000.
        Assert.True(SOLNOTECHomeVersion.atLeast(2, 8001));
        Assert.False(SOLNOTECHomeVersion.atLeast(2, 9000));
        Environment.SetEnvironmentVariable(CrestronConsole.cVersionSetting, null);
    }
}
