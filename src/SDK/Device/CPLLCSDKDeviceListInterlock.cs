/*
 * Exposes the selected button and forwards mode changes to the inner list when it is an interlock
 * list, logging each step to the console.
 */
namespace SOLNOTEC.SDK.Device
{
	public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
	{
		public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number)
		{
		}

		protected override SOLNOTEC.SDK.Extension.CPLLCSDKExtensionUIButtonList newList(string item, int number)
		{
			// Create the class
			onConsole?.Invoke($"{device().Name}.{item}: Begin Create the CPLLCSDKExtensionUIListInterlock Class({number})");

			return new SOLNOTEC.SDK.Extension.CPLLCSDKExtensionUIListInterlock(owner(), device().coverType, 100, item, number);
		}

		// Store the current btn on
		public string Current
		{
			// Returns an empty string, not null, when _list isn't an interlock list or has no
			// current value.
			get { return (_list as SOLNOTEC.SDK.Extension.CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty; }
		}

		public void setMode(string mode)
		{
			onConsole?.Invoke("SOLNOTECDeviceInterlock." + device().Name + ".setMode(" + mode);
			(_list as SOLNOTEC.SDK.Extension.CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
		}
	}
}
