/*
 * The interlock kind of button list: setMode makes one button the only one that is on.
 */
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Extension
{
	public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
	{
		public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, int coverType, int joinOffset, string item, int number) : base(owner, coverType, joinOffset, item, number)
		{
		}

		/// <summary>
		/// The button that is on; null before any setMode.
		/// </summary>
		public string Current { get; private set; }

		public void setMode(string mode)
		{
			Current = mode;
		}
	}
}
