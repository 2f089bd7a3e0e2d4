/*
 * A list of number buttons named after item, shown for an owner with the given cover type and
 * join offset.
 */
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Extension
{
	public class CPLLCSDKExtensionUIButtonList
	{
		protected readonly ICPLLCOwner _owner;
		protected readonly int _coverType;
		protected readonly int _joinOffset;
		protected readonly string _item;
		protected readonly int _number;

		public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, int coverType, int joinOffset, string item, int number)
		{
			_owner = owner;
			_coverType = coverType;
			_joinOffset = joinOffset;
			_item = item;
			_number = number;
		}
	}
}
