/*
 * Drives a motorized TV mount over a serial link by turning lift commands into text lines and
 * sending them through a paced queue. Link builds a fresh send queue and marks the owned lift
 * available. Each send maps a command to its text, appends a carriage return and enqueues it. The
 * queue's dequeue callback hands each line to onSend and then sleeps for the pacing interval.
 * UnLink retires the queue, and a line dequeued from a retired queue is logged but not sent;
 * incoming text is only logged.
 */
using System;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;

namespace SOLNOTEC.Devices
{
    public class SOLNOTECFutureAutomation : SOLNOTECBaseActions
    {
        public const long cBaud = 9600;
        /// <summary>
        /// Milliseconds txPop sleeps after handing a line to onSend; this keeps the dequeue
        /// callback busy for that long after every line, which is what paces the output.
        /// </summary>
        public const int cTxPacing = 100;
        /// <summary>
        /// Number of recallable presets, matching the 1 to 7 range that Memory maps.
        /// </summary>
        public const int cMemories = 7;

        /// <summary>
        /// Receives each outgoing line, carriage return included, from the queue's callback; if it
        /// is unset the line is only logged.
        /// </summary>
        public Action<string> onSend;
        private SOLNOTECFutureAutomationLift _lift;

        #region implementation
        /// <summary>
        /// The live send queue, null while unlinked and replaced on every Link, so send reads it
        /// once into a local before using it.
        /// </summary>
        private PCQueue<string> _txQueue;
        #endregion

        public SOLNOTECFutureAutomation()
        {
            setLift(new SOLNOTECFutureAutomationLift(this));

            pollingSeconds = 0;
        }

        public SOLNOTECFutureAutomationLift Lift { get { return _lift; } }
        private void setLift(SOLNOTECFutureAutomationLift lift)
        {
            _lift = lift;
        }

        public override string ToString()
        {
            return string.Empty;
        }

        public override void Dispose()
        {
            onConsole?.Invoke("Dispose");

            UnLink();

            base.Dispose();
        }

        public void Link()
        {
            onConsole?.Invoke("Link");

            try
            {
                // Retires any queue from an earlier Link first, so calling Link twice leaves only
                // the new queue able to deliver.
                UnLink();

                onBegin?.Invoke();

                var queue = new PCQueue<string>("FA", System.Threading.ThreadPriority.Normal, 50);
                // The handler captures this queue instance so txPop can tell whether it is still
                // the live one after a later Link or UnLink.
                queue.onDequeued += text => txPop(queue, text);
                queue.onException = onException;

                _txQueue = queue;

                isLinked = true;

                Lift.isAvailable = true;

                onAdd?.Invoke(Lift);

                onEnd?.Invoke();
            }
            catch (Exception ex)
            {
                onException?.Invoke("Link", ex);
            }
        }

        public void setConsole(Action<string> console)
        {
            onConsole = console;
            Lift.onConsole = console;
            onConsole?.Invoke("setConsole");
        }

        public void UnLink()
        {
            onConsole?.Invoke("UnLink");

            isLinked = false;
            Lift.isAvailable = false;

            // Clears the field before clearing and disposing the old queue, so later sends find no
            // queue and txPop treats anything the old queue still delivers as retired.
            var queue = _txQueue;
            _txQueue = null;

            queue?.Clear();
            queue?.Dispose();
        }

        public void received(string text)
        {
            // No reply is parsed; received data is only shown as hex on the console.
            onConsole?.Invoke("received << " + SOLNOTECDump.Hex("NULL", text));
        }

        public void send(FutureAutomationCommand command)
        {
            onConsole?.Invoke($"Send [{command}]");

            try
            {
                // Null means the command has no text mapping in Code.
                var message = Message(command);
                if (message == null)
                {
                    onConsole?.Invoke($"Message not available [{command}]");
                    return;
                }

                var queue = _txQueue;
                // A missing queue (not linked) or a refused enqueue is logged, and the command is
                // dropped rather than retried.
                if (queue == null || !queue.TryEnqueue(message))
                    onConsole?.Invoke($"Send not available [{command}]");
            }
            catch (Exception ex)
            {
                onException?.Invoke("send", ex);
            }
        }

        /// <summary>
        /// Appends the carriage return that ends each line; for example Stop gives OperTiltStop
        /// followed by a carriage return, and an unmapped command stays null.
        /// </summary>
        public static string Message(FutureAutomationCommand command)
        {
            var code = Code(command);
            if (code != null)
                return code + "\r";

            return null;
        }

        public static string Code(FutureAutomationCommand command)
        {
            switch (command)
            {
                case FutureAutomationCommand.In: return "OperTiltUp";
                case FutureAutomationCommand.Out: return "OperTiltDn";
                case FutureAutomationCommand.Stop: return "OperTiltStop";
                case FutureAutomationCommand.Home: return "OperTiltHome";
                case FutureAutomationCommand.Left: return "OperSwivRt";
                case FutureAutomationCommand.Right: return "OperSwivLt";
                case FutureAutomationCommand.A: return "OperVisMem0";
                case FutureAutomationCommand.B: return "OperVisMem1";
                case FutureAutomationCommand.C: return "OperVisMem2";
                case FutureAutomationCommand.D: return "OperVisMem3";
                case FutureAutomationCommand.E: return "OperVisMem4";
                case FutureAutomationCommand.F: return "OperVisMem5";
                case FutureAutomationCommand.Preset: return "OperVisMem6";

                default: return null;
            }
        }

        /// <summary>
        /// Maps a 1-based preset number to its command, so preset n recalls memory slot n-1; for
        /// example 7 gives Preset, which sends OperVisMem6. Any number outside 1 to 7, including 0,
        /// gives null.
        /// </summary>
        public static FutureAutomationCommand? Memory(int preset)
        {
            switch (preset)
            {
                case 1: return FutureAutomationCommand.A;
                case 2: return FutureAutomationCommand.B;
                case 3: return FutureAutomationCommand.C;
                case 4: return FutureAutomationCommand.D;
                case 5: return FutureAutomationCommand.E;
                case 6: return FutureAutomationCommand.F;
                case 7: return FutureAutomationCommand.Preset;

                default: return null;
            }
        }

        #region implementation

        void txPop(PCQueue<string> queue, string text)
        {
            onConsole?.Invoke($"TX [{SOLNOTECDump.Hex("TX.out:", text)}{(queue != _txQueue ? " retired" : string.Empty)}");

            try
            {
                // A line still draining from a queue that UnLink or a newer Link has replaced is
                // not sent; the log line above marks it as retired.
                if (queue != _txQueue)
                    return;

                onSend?.Invoke(text);

                System.Threading.Thread.Sleep(cTxPacing);
            }
            catch (Exception ex)
            {
                onException?.Invoke("txPop", ex);
            }
        }
    }
    #endregion
}
