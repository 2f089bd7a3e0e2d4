/*
 * Tests the debug switch against real flag files in the debug folder. Each test writes or deletes
 * a flag, records every onChanged value and waits for the expected sequence. Dispose deletes both
 * flags, so a test that fails midway does not leave debug on for the next one. The last test reads
 * the version and licence setting from the library's embedded resource, and from an assembly that
 * has no such resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SOLNOTEC.Devices;
using SOLNOTEC.License;

public class DebugSwitchTests : IDisposable
{
    static readonly System.Reflection.Assembly library = typeof(SOLNOTECFutureAutomation).Assembly;
    const string allFlag = SOLNOTECLicensePaths.cToolkit + SOLNOTECLicensePaths.cAll;

    /// <summary>
    /// Filled from the switch's checking thread, so every access locks it.
    /// </summary>
    readonly List<bool> changes = new List<bool>();

    public DebugSwitchTests() => SOLNOTECLicenseFiles.ensureDirs();

    public void Dispose()
    {
        SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cDebug, "SOLNOTEC");
        SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cDebug, allFlag);
    }

    SOLNOTECDebugSwitch Started(bool atStart = false, Func<bool> alsoOn = null)
    {
        var debug = new SOLNOTECDebugSwitch(library, "SOLNOTEC", atStart) { alsoOn = alsoOn };
        debug.onChanged = on => { lock (changes) changes.Add(on); };
        debug.Start();
        return debug;
    }

    /// <summary>
    /// Waits up to 5 s for at least as many changes as expected, then compares the whole list, so
    /// an extra value already recorded also fails.
    /// </summary>
    void WaitFor(params bool[] expected)
    {
        SpinWait.SpinUntil(() => { lock (changes) return changes.Count >= expected.Length; }, 5000);
        lock (changes) Assert.Equal(expected, changes);
    }

    [Fact]
    public void DriverFlag_TurnsDebugOnAndOff()
    {
        var output = new StringWriter();
        var stdout = Console.Out;
        // Synchronized because the switch writes its enabled and disabled lines from another
        // thread; the v1.0 in the expected text is the version from the embedded settings.
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            using var debug = Started();
            Assert.False(debug.isOn);

            SOLNOTECLicenseFiles.writeFlag(SOLNOTECLicensePaths.cDebug, "SOLNOTEC");
            WaitFor(true);
            Assert.True(debug.isOn);
            debug.Log("hello");

            SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cDebug, "SOLNOTEC");
            WaitFor(true, false);
            Assert.False(debug.isOn);
        }
        finally
        {
            Console.SetOut(stdout);
        }

        var text = output.ToString();
        Assert.Contains("SOLNOTEC v1.0 debug output is enabled.", text);
        Assert.Contains("SOLNOTEC hello", text);
        Assert.Contains("SOLNOTEC v1.0 debug output is disabled.", text);
    }

    [Fact]
    public void ToolkitAllFlag_TurnsDebugOn_UntilDisposed()
    {
        var debug = Started();
        SOLNOTECLicenseFiles.writeFlag(SOLNOTECLicensePaths.cDebug, allFlag);
        WaitFor(true);

        // After Dispose, deleting the flag and waiting 1.5 s, longer than the one-second check,
        // must add no false to the recorded changes.
        debug.Dispose();
        SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cDebug, allFlag);
        Thread.Sleep(1500);
        WaitFor(true);
    }

    [Fact]
    public void AtStartOrAlsoOn_KeepDebugOn()
    {
        using (var debug = new SOLNOTECDebugSwitch(library, "SOLNOTEC", true))
            Assert.True(debug.isOn);

        // An alsoOn that returns true keeps isOn set while the driver flag comes and goes.
        using (var debug = Started(alsoOn: () => true))
        {
            WaitFor(true);
            SOLNOTECLicenseFiles.writeFlag(SOLNOTECLicensePaths.cDebug, "SOLNOTEC");
            SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cDebug, "SOLNOTEC");
            Thread.Sleep(1500);
            Assert.True(debug.isOn);
        }
    }

    [Fact]
    public void AssemblySettings_ReadFromTheShippedResource()
    {
        Assert.Equal("1.0", SOLNOTECLicenseFiles.driverVersion(library));
        Assert.True(SOLNOTECLicenseFiles.licenseRequired(library));

        Assert.Equal(string.Empty, SOLNOTECLicenseFiles.driverVersion(typeof(DebugSwitchTests).Assembly));
        Assert.Null(SOLNOTECLicenseFiles.licenseRequired(typeof(DebugSwitchTests).Assembly));
    }
}
