/*
 * Base of a motorized mount: what it declares it can do, whether it is available, and the jog,
 * stop, home and preset requests that each mount driver carries out.
 */
using System;

namespace SOLNOTEC.BaseClass
{
    public abstract class SOLNOTECMountDevice
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }

        public bool hasPosition { get; set; }
        public bool hasJog { get; set; }
        public bool hasStop { get; set; }
        public bool hasHome { get; set; }
        public int presets { get; set; }
        public bool hasPresetSave { get; set; }
        public bool isAvailable { get; set; }

        public Action<string> onConsole;

        public abstract void setJogUp();
        public abstract void setJogDown();
        public abstract void setJogLeft();
        public abstract void setJogRight();
        public abstract void setStop();
        public abstract void setHome();
        public abstract void setPresetRecall(int preset);
    }
}
