/*
 * The owner that a caller hands to a device: the extension that shows the device's list.
 */
namespace SOLNOTEC.SDK.Device
{
	public interface ICPLLCOwner
	{
	}
}
