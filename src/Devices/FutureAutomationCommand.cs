/*
 * The mount commands that SOLNOTECFutureAutomation.Code maps to text lines.
 */
namespace SOLNOTEC.Devices
{
    public enum FutureAutomationCommand
    {
        In,
        Out,
        Stop,
        Home,
        Left,
        Right,
        A,
        B,
        C,
        D,
        E,
        F,
        Preset,
    }
}
