using MoxaIOMonitor;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Data;

namespace ManagementClientHost
{
    /// <summary>
    /// Does the Management Client's part for the plug-in: initialises its definition, prints the event
    /// group and event types its item manager registers, and shows the I/O boxes' window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var definition = new MoxaIOMonitorDefinition();
            definition.Init();
            ItemNode node = definition.ItemNodes.Single();
            Console.WriteLine("{0}: item node \"{1}\"", definition.Name, node.Name);
            foreach (EventGroup group in node.ItemManager.GetKnownEventGroups(CultureInfo.CurrentCulture))
            {
                Console.WriteLine("Event group {0} \"{1}\"", group.ID, group.Name);
            }
            foreach (EventType type in node.ItemManager.GetKnownEventTypes(CultureInfo.CurrentCulture))
            {
                Console.WriteLine("Event type {0} \"{1}\", source kind {2}", type.ID, type.Message, type.DefaultSourceKind);
            }
            Application.Run(new ManagementClientForm(node));
        }
    }
}
