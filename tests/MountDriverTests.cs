/*
 * Tests the lift of the mount driver by recording the lines handed to onSend and to the console;
 * each test gets a new driver, which is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;

// The debug and licence tests share the real folders and the console, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MountDriverTests : IDisposable
{
    readonly SOLNOTECFutureAutomation driver = new SOLNOTECFutureAutomation();
    readonly List<string> sent = new List<string>();
    readonly List<string> console = new List<string>();

    public MountDriverTests()
    {
        driver.setConsole(line => { lock (console) console.Add(line); });
        driver.onSend = line => { lock (sent) sent.Add(line); };
    }

    public void Dispose() => driver.Dispose();

    /// <summary>
    /// Waits up to 5 s for count lines, then two pacing periods more, so a line that should not be
    /// sent has time to show. A count of 0 is only that wait.
    /// </summary>
    string[] Sent(int count)
    {
        SpinWait.SpinUntil(() => { lock (sent) return sent.Count >= count; }, 5000);
        Thread.Sleep(2 * SOLNOTECFutureAutomation.cTxPacing);
        lock (sent) return sent.ToArray();
    }

    [Fact]
    public void LinkedLift_SendsEachCallInOrder()
    {
        var events = new List<string>();
        driver.onBegin = () => events.Add("begin");
        driver.onAdd = device => events.Add("add " + device.ID);
        driver.onEnd = () => events.Add("end");

        driver.Link();
        Assert.Equal(new[] { "begin", "add LIFT", "end" }, events);
        Assert.True(driver.Lift.isAvailable);

        driver.Lift.setJogUp();
        driver.Lift.setJogDown();
        driver.Lift.setJogLeft();
        driver.Lift.setJogRight();
        driver.Lift.setStop();
        driver.Lift.setHome();
        driver.Lift.setPresetRecall(1);

        // Left sends OperSwivRt and right sends OperSwivLt, and preset 1 goes out as OperVisMem0:
        // preset N is sent as memory N-1.
        Assert.Equal(new[] { "OperTiltUp\r", "OperTiltDn\r", "OperSwivRt\r", "OperSwivLt\r", "OperTiltStop\r", "OperTiltHome\r", "OperVisMem0\r" }, Sent(7));
    }

    [Fact]
    public void SwapUpDown_ExchangesUpAndDown()
    {
        driver.Link();
        driver.Lift.swapUpDown = true;
        driver.Lift.setJogUp();
        driver.Lift.setJogDown();

        Assert.Equal(new[] { "OperTiltDn\r", "OperTiltUp\r" }, Sent(2));
    }

    [Fact]
    public void PresetOutsideOneToSeven_SendsNothing()
    {
        driver.Link();
        driver.Lift.setPresetRecall(0);
        driver.Lift.setPresetRecall(8);
        driver.Lift.setPresetRecall(7);

        // Presets 0 and 8 fall outside 1 to 7 and send nothing; 7 goes out as OperVisMem6.
        Assert.Equal(new[] { "OperVisMem6\r" }, Sent(1));
    }

    [Fact]
    public void SendWhileUnlinked_IsLoggedAndDropped()
    {
        driver.Lift.setStop();

        Assert.Contains("Send not available [Stop]", console);
        Assert.Empty(Sent(0));
    }

    [Fact]
    public void LineFromRetiredQueue_IsNotSent()
    {
        // The console callback unlinks as soon as a TX line is logged, so the line already taken
        // from the retired queue must not reach onSend.
        driver.setConsole(line => { if (line.StartsWith("TX [")) driver.UnLink(); });
        driver.Link();
        driver.Lift.setStop();

        Thread.Sleep(3 * SOLNOTECFutureAutomation.cTxPacing);
        Assert.Empty(Sent(0));
    }
}
