/*
 * Turns the communicator's polled snapshots into change messages: Init builds the communicator and
 * subscribes to its four events, Start and Stop pass straight through, and the status handlers
 * compare each channel with its last kept value before enqueuing. Init must run before Start or
 * Stop, because the communicator is only created there. The handlers run on the communicator's
 * polling task, so both status dictionaries are written from that task.
 */
using QConnect.Entities;
using TORDABEX.MoxaIO.Common.Definitions;
using TORDABEX.MoxaIO.Configuration;
using TORDABEX.MoxaIO.Definitions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace TORDABEX.MoxaIO.Communication
{
    /// <summary>
    /// Polls one module through a MoxaCommunicator and puts a message on the shared queue for each
    /// connection change and each input or output change, setting the signal after each.
    /// A message reads "Event:{MoxaEvents member}:{address}:{port}", followed by ":{channel index}"
    /// for an input or output.
    /// </summary>
    public class MoxaEventGenerator : IEventGenerator
    {
        private MoxaSettings settings;
        private ConcurrentQueue<InterProcessMessage> sharedQueue;
        private AutoResetEvent signal;
        private MoxaCommunicator communicator;

        /// <summary>
        /// The last status seen of each channel; a channel not yet seen counts as changed.
        /// </summary>
        private readonly Dictionary<int, int?> inputStatuses = new Dictionary<int, int?>();
        private readonly Dictionary<int, int?> outputStatuses = new Dictionary<int, int?>();

        /// <summary>
        /// Each call creates a fresh communicator and handlers; the connection handlers pass no
        /// channel index, so their messages end at the port.
        /// </summary>
        public void Init(MoxaSettings settings, ConcurrentQueue<InterProcessMessage> sharedQueue, AutoResetEvent are)
        {
            this.settings = settings;
            this.sharedQueue = sharedQueue;
            this.signal = are;
            communicator = new MoxaCommunicator(settings);
            communicator.ConnectionEstablished += (sender, e) => Enqueue(MoxaEvents.DeviceConnected, null);
            communicator.ConnectionLost += (sender, e) => Enqueue(MoxaEvents.DeviceDisconnected, null);
            communicator.InputStatusReceived += Communicator_InputStatusReceived;
            communicator.OutputStatusReceived += Communicator_OutputStatusReceived;
        }

        public void Start()
        {
            communicator.Start();
        }

        public void Stop()
        {
            communicator.Stop();
        }

        private void Communicator_InputStatusReceived(object sender, MoxaCommunicator.CustomEventArgsForInputs e)
        {
            foreach (var di in e.responseData.io.digitalInput)
            {
                // Inputs keep their own dictionary, so input 2 and output 2 never mask each
                // other's changes.
                OnChannelStatus(inputStatuses, di.diIndex, di.diStatus, MoxaEvents.InputActivated, MoxaEvents.InputDeactivated);
            }
        }

        private void Communicator_OutputStatusReceived(object sender, MoxaCommunicator.CustomEventArgsForOutputs e)
        {
            // A relay module reports its outputs under "relay".
            if (e.responseData.io.relayOutput != null)
            {
                // Relay and digital outputs share outputStatuses, keyed only by channel index.
                foreach (var relay in e.responseData.io.relayOutput)
                {
                    OnChannelStatus(outputStatuses, relay.relayIndex.Value, relay.relayStatus, MoxaEvents.OutputActivated, MoxaEvents.OutputDeactivated);
                }
            }
            if (e.responseData.io.digitalOutput != null)
            {
                foreach (var output in e.responseData.io.digitalOutput)
                {
                    OnChannelStatus(outputStatuses, output.doIndex.Value, output.doStatus, MoxaEvents.OutputActivated, MoxaEvents.OutputDeactivated);
                }
            }
        }

        private void OnChannelStatus(Dictionary<int, int?> lastStatuses, int index, int? status, MoxaEvents activated, MoxaEvents deactivated)
        {
            int? lastStatus;
            // Example: a stored 1 followed by a new 1 returns with no message; a first report, or
            // a change from 1 to 0, stores the new value and enqueues.
            if (lastStatuses.TryGetValue(index, out lastStatus) && lastStatus == status)
            {
                return;
            }
            lastStatuses[index] = status;
            // Any status other than 1, null included, counts as deactivated, so a first poll with
            // input 2 at 0 still yields InputDeactivated for channel 2.
            Enqueue(status == 1 ? activated : deactivated, index);
        }

        private void Enqueue(MoxaEvents moxaEvent, int? channelIndex)
        {
            // The enum is formatted by member name, not number, e.g.
            // "...:DeviceConnected:{address}:{port}".
            string text = string.Format("{0}:{1}:{2}:{3}", Constants.MessageIdentifiers.EventLiteral, moxaEvent, settings.IPAddress, settings.Port);
            if (channelIndex.HasValue)
            {
                text += ":" + channelIndex.Value;
            }
            sharedQueue.Enqueue(new InterProcessMessage(text));
            // An AutoResetEvent releases one waiter, and several sets before a wait merge into a
            // single wake-up, while the queue still holds every message.
            signal.Set();
        }
    }
}
