/*
 * A device shown through its owner as a list of buttons. The constructor keeps the owner and the
 * device, then creates the list through newList, which a derived device overrides for another kind
 * of list.
 */
using System;

namespace SOLNOTEC.SDK.Device
{
	public class CPLLCSDKDeviceButtonList
	{
		/// <summary>
		/// Shared by every list device, so it reaches the lines written while the constructor
		/// creates the list.
		/// </summary>
		public static Action<string> onConsole;

		protected SOLNOTEC.SDK.Extension.CPLLCSDKExtensionUIButtonList _list;

		#region implementation
		readonly ICPLLCOwner _owner;
		readonly SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice _device;
		#endregion

		public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice device, string item, int number)
		{
			_owner = owner;
			_device = device;

			_list = newList(item, number);
		}

		protected virtual SOLNOTEC.SDK.Extension.CPLLCSDKExtensionUIButtonList newList(string item, int number)
		{
			return new SOLNOTEC.SDK.Extension.CPLLCSDKExtensionUIButtonList(owner(), device().coverType, 100, item, number);
		}

		/// <summary>
		/// The device, whose Name heads the log lines and whose coverType the list is shown with.
		/// </summary>
		protected SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice device() { return _device; }

		/// <summary>
		/// The owner the list is shown through.
		/// </summary>
		protected ICPLLCOwner owner() { return _owner; }
	}
}
