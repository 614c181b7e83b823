using QConnect.Entities;
using TORDABEX.MoxaIO.Communication;
using TORDABEX.MoxaIO.Configuration;
using TORDABEX.UtilsMoxa.Log;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace EventGeneratorHost
{
    /// <summary>
    /// Does the messaging host's part for one module: starts the event generator and prints the
    /// messages it puts on the queue until Enter is pressed.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments: model code (E1210, E1211, E1214 or E2210), IP address, port.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: EventGeneratorHost.exe <model code> <IP address> <port>");
                return;
            }
            Logger.LogInMilestone(true, (isError, where, text) => Console.WriteLine("{0} {1}: {2}", isError ? "ERROR" : "INFO", where, text));
            Logger.InitializeLog4Net(typeof(Program).Assembly, new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));

            IMoxaModel model = MoxaModel.Get((MoxaModelCodes)Enum.Parse(typeof(MoxaModelCodes), args[0]));
            var settings = new MoxaSettings()
            {
                IPAddress = args[1],
                Port = int.Parse(args[2]),
                InputsCount = model.InputsCount,
                OutputsCount = model.OutputsCount,
                MoxaCommunicationType = model.MoxaCommunicationType,
                MoxaOutputType = model.MoxaOutputType
            };
            var queue = new ConcurrentQueue<InterProcessMessage>();
            var signal = new AutoResetEvent(false);

            IEventGenerator generator = new MoxaEventGenerator();
            generator.Init(settings, queue, signal);
            generator.Start();
            Console.WriteLine("Polling {0} ({1}) at {2}:{3} - press Enter to stop", model.ModelCode, model.Description, settings.IPAddress, settings.Port);

            new Thread(() =>
            {
                while (true)
                {
                    signal.WaitOne();
                    InterProcessMessage message;
                    while (queue.TryDequeue(out message))
                    {
                        Console.WriteLine(message.Text);
                    }
                }
            }) { IsBackground = true }.Start();

            Console.ReadLine();
            generator.Stop();
            // Stop lets the poll in progress end; it gets that time before the process exits.
            Thread.Sleep(1500);
        }
    }
}
