/*
 * Runs MoxaEventGenerator against an IoModule served on a free loopback port and reads the
 * messages it puts on the shared queue. StartModule builds the settings from a model code, Next
 * waits on the signal for each message, and Dispose stops the generator and the module after each
 * test. The first test follows connect, initial channel states, restart, one change and
 * disconnect; the second sets outputs through MoxaCommunicator.
 */
using MoxaIODevice;
using QConnect.Entities;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TORDABEX.MoxaIO.Communication;
using TORDABEX.MoxaIO.Configuration;
using Xunit;

namespace TORDABEX.MoxaIO.Tests
{
    public class MoxaEventGeneratorTests : IDisposable
    {
        private readonly ConcurrentQueue<InterProcessMessage> queue = new ConcurrentQueue<InterProcessMessage>();
        private readonly AutoResetEvent signal = new AutoResetEvent(false);
        private readonly IEventGenerator generator = new MoxaEventGenerator();
        private MoxaSettings settings;
        private IoModule module;

        private void StartModule(MoxaModelCodes code)
        {
            IMoxaModel model = MoxaModel.Get(code);
            // Port 0 lets the system pick a free port, which is read and then released so IoModule
            // can bind it.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            settings = new MoxaSettings
            {
                IPAddress = "127.0.0.1", Port = ((IPEndPoint)freePort.LocalEndpoint).Port, InputsCount = model.InputsCount, OutputsCount = model.OutputsCount,
                MoxaCommunicationType = model.MoxaCommunicationType, MoxaOutputType = model.MoxaOutputType
            };
            freePort.Stop();
            // Relay models get relay outputs, all others digital outputs, and the module's log is
            // discarded.
            module = new IoModule(settings.Port, model.InputsCount, model.OutputsCount, model.MoxaOutputType == MoxaOutputTypes.Relay, TextWriter.Null);
            module.Start();
        }

        /// <summary>
        /// The next message the generator signals, or null when none comes in time.
        /// </summary>
        private string Next(int milliseconds = 5000)
        {
            InterProcessMessage message;
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            // Waiting in 100 ms steps rechecks the queue and the deadline even when a signal was
            // set before WaitOne.
            while (!queue.TryDequeue(out message))
            {
                if (DateTime.Now > until)
                {
                    return null;
                }
                signal.WaitOne(100);
            }
            return message.Text;
        }

        public void Dispose()
        {
            generator.Stop();
            module.Stop();
        }

        [Theory]
        [InlineData(MoxaModelCodes.E1214)]
        [InlineData(MoxaModelCodes.E2210)]
        public void ReportsConnectionAndChannelChanges(MoxaModelCodes code)
        {
            StartModule(code);
            // Input 1 is set before Init, so the first read reports it as activated.
            module.InputStatus[1] = 1;
            generator.Init(settings, queue, signal);
            generator.Start();
            string device = "127.0.0.1:" + settings.Port;

            Assert.Equal("Event:DeviceConnected:" + device, Next());
            // After the connect event each channel is reported once, inputs first and then
            // outputs, with its current state.
            var channels = Enumerable.Range(0, settings.InputsCount + settings.OutputsCount).Select(i => Next()).ToList();
            Assert.Equal("Event:InputDeactivated:" + device + ":0", channels[0]);
            Assert.Equal("Event:InputActivated:" + device + ":1", channels[1]);
            Assert.Equal("Event:OutputDeactivated:" + device + ":" + (settings.OutputsCount - 1), channels.Last());

            generator.Stop();
            // After a restart no channel is reported again: only input 2's change comes, and the
            // next 2.5 s stay quiet.
            generator.Start();
            module.InputStatus[2] = 1;
            Assert.Equal("Event:InputActivated:" + device + ":2", Next());
            Assert.Null(Next(2500));

            module.Stop();
            // Once the module stops answering, the generator reports a disconnect within 10 s.
            Assert.Equal("Event:DeviceDisconnected:" + device, Next(10000));
        }

        [Theory]
        [InlineData(MoxaModelCodes.E1211)]
        [InlineData(MoxaModelCodes.E1214)]
        [InlineData(MoxaModelCodes.E2210)]
        public void SetsOutputStatusAndMode(MoxaModelCodes code)
        {
            StartModule(code);
            generator.Init(settings, queue, signal);
            generator.Start();
            // Drains up to 40 startup messages, stopping after 2.5 s with none, and expects the
            // connect event plus one per channel.
            Assert.Equal(1 + settings.InputsCount + settings.OutputsCount, Enumerable.Range(0, 40).Select(i => Next(2500)).TakeWhile(m => m != null).Count());
            var communicator = new MoxaCommunicator(settings);

            Assert.Equal("OK", communicator.SetOutputStatus(2, 1)["StatusCode"]);
            Assert.Equal("OK", communicator.SetOutputMode(3, 1)["StatusCode"]);
            // Only channel 2's status and channel 3's mode change, and the other channels stay 0.
            Assert.Equal(new[] { 0, 0, 1, 0 }, module.OutputStatus.Take(4));
            Assert.Equal(new[] { 0, 0, 0, 1 }, module.OutputMode.Take(4));
            Assert.Equal("Event:OutputActivated:127.0.0.1:" + settings.Port + ":2", Next());
        }
    }
}
