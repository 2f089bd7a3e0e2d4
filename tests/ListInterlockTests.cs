/*
 * Checks that a list interlock device logs its creation through the shared static onConsole,
 * starts with an empty Current and keeps only the last setMode.
 */
using System.Collections.Generic;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;

public class ListInterlockTests
{
    class Owner : ICPLLCOwner
    {
    }

    [Fact]
    public void Interlock_KeepsTheLastModeOn()
    {
        var console = new List<string>();
        // Static and shared by every list device, so it is set before construction and reset in
        // finally.
        CPLLCSDKDeviceButtonList.onConsole = console.Add;
        try
        {
            var device = new CPLLCSDKDeviceListInterlock(new Owner(), new SOLNOTECListButtonsDevice { Name = "TV", coverType = 2 }, "Input");

            Assert.Contains("TV.Input: Begin Create the CPLLCSDKExtensionUIListInterlock Class(10)", console);
            Assert.Equal(string.Empty, device.Current);

            device.setMode("A");
            device.setMode("B");
            Assert.Equal("B", device.Current);
        }
        finally
        {
            CPLLCSDKDeviceButtonList.onConsole = null;
        }
    }
}
