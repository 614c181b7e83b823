// Console start of the I/O module stand-in (see IoModule.cs).
using System;

namespace MoxaIODevice
{
    public static class Program
    {
        /// <summary>
        /// Arguments: port, number of inputs, number of outputs, and "relay" when the outputs are relays.
        /// A line "di 3 1" sets input 3 to 1; an empty line or the end of input stops the module.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: MoxaIODevice.exe <port> <inputs> <outputs> [relay]");
                return;
            }
            var module = new IoModule(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2]), args.Length > 3 && args[3] == "relay", Console.Out);
            module.Start();
            Console.WriteLine("I/O module on http://127.0.0.1:{0}/ - type \"di <index> <0|1>\" to set an input, an empty line to stop", args[0]);
            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            {
                string[] words = line.Split(' ');
                int index, status;
                if (words.Length == 3 && words[0] == "di" && int.TryParse(words[1], out index) && int.TryParse(words[2], out status) && index < module.InputStatus.Length)
                {
                    lock (module)
                    {
                        module.InputStatus[index] = status;
                    }
                    Console.WriteLine("DI-{0:00} = {1}", index, status);
                }
                else
                {
                    Console.WriteLine("usage: di <index> <0|1>");
                }
            }
            module.Stop();
        }
    }
}
