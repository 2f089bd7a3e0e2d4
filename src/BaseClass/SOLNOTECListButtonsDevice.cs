/*
 * A device shown as a list of buttons: its name and the cover type of its list.
 */
namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECListButtonsDevice
    {
        public string Name { get; set; }
        public int coverType { get; set; }
    }
}
