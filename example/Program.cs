/*
 * Does the host's part for the mount driver: the console stands for the serial port, and each
 * argument becomes a lift call: up, down, left, right, stop, home, preset N, swap, rx TEXT.
 */
using System;
using System.Threading;
using SOLNOTEC.Devices;

var driver = new SOLNOTECFutureAutomation();
driver.setConsole(Console.WriteLine);
driver.onSend = line => Console.WriteLine("serial >> " + line.Replace("\r", "\\r"));
driver.Link();

var lift = driver.Lift;
for (var i = 0; i < args.Length; ++i)
{
    switch (args[i])
    {
        case "up": lift.setJogUp(); break;
        case "down": lift.setJogDown(); break;
        case "left": lift.setJogLeft(); break;
        case "right": lift.setJogRight(); break;
        case "stop": lift.setStop(); break;
        case "home": lift.setHome(); break;
        case "preset": lift.setPresetRecall(int.Parse(args[++i])); break;
        case "swap": lift.swapUpDown = !lift.swapUpDown; break;
        case "rx": driver.received(args[++i]); break;
        default: Console.WriteLine("unknown argument " + args[i]); break;
    }
}

// Each line keeps the queue busy for cTxPacing ms, so this covers every line queued above.
Thread.Sleep((args.Length + 2) * SOLNOTECFutureAutomation.cTxPacing);
driver.Dispose();
