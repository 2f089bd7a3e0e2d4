/*
 * Exposes the serial mount as a lift device. Each jog, stop, home or preset request from the base
 * mount interface is logged and forwarded as a command to the owning SOLNOTECFutureAutomation,
 * which queues it for sending. The constructor declares jog, stop, home and seven recallable
 * presets, with no position feedback and no preset saving.
 */
using System;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
    public class SOLNOTECFutureAutomationLift : SOLNOTECMountDevice
    {
        private readonly SOLNOTECFutureAutomation _owner;

        #region implementation
        private bool _swapUpDown;
        #endregion

        /// <summary>
        /// Internal, so only the owning driver creates it; the owner reference is readonly and
        /// fixed for the lift's lifetime.
        /// </summary>
        internal SOLNOTECFutureAutomationLift(SOLNOTECFutureAutomation caller)
        {
            _owner = caller;

            ID = "LIFT";
            Name = "";
            Manufacturer = "";
            Model = "FA-VA6400 + SOLNOTEC-RS232-FA4";

            hasPosition = false;
            hasJog = true;
            hasStop = true;
            hasHome = true;

            presets = SOLNOTECFutureAutomation.cMemories;
            hasPresetSave = false;
        }

        /// <summary>
        /// When true, up sends Out (OperTiltDn) and down sends In (OperTiltUp); left and right jogs
        /// are unaffected.
        /// </summary>
        public bool swapUpDown
        {
            get { return _swapUpDown; }
            set { _swapUpDown = value; }
        }

        public override void setJogUp()
        {
            onConsole?.Invoke($"{Name} JogUp [{swapUpDown}]");
            _owner.send(swapUpDown ? FutureAutomationCommand.Out
                : FutureAutomationCommand.In);
        }

        public override void setJogDown()
        {
            onConsole?.Invoke($"{Name} JogDown [{swapUpDown}]");
            _owner.send(swapUpDown ? FutureAutomationCommand.In
                : FutureAutomationCommand.Out);
        }

        public override void setJogLeft()
        {
            onConsole?.Invoke(Name + " JogLeft");
            _owner.send(FutureAutomationCommand.Left);
        }

        public override void setJogRight()
        {
            onConsole?.Invoke(Name + " JogRight");
            _owner.send(FutureAutomationCommand.Right);
        }

        public override void setStop()
        {
            onConsole?.Invoke(Name + " Stop");
            _owner.send(FutureAutomationCommand.Stop);
        }

        public override void setHome()
        {
            onConsole?.Invoke(Name + " Home");
            _owner.send(FutureAutomationCommand.Home);
        }

        public override void setPresetRecall(int preset)
        {
            onConsole?.Invoke($"{Name} PresetRecall {preset}");

            // Presets outside 1 to 7 map to no command and are ignored after the log line above.
            var command = SOLNOTECFutureAutomation.Memory(preset);
            if (command.HasValue)
                _owner.send(command.Value);
        }
    }
}
