using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MoxaIOMonitor;
using TORDABEX.Common;
using TORDABEX.MoxaIO.Definitions;

namespace TORDABEX.MoxaIO.Utils
{
    /// <summary>
    /// The events the plug-in registers with the host, with their ids and source kinds.
    /// </summary>
    public static class MoxaEventsHelper
    {
        /// <summary>
        /// Every MoxaEvents member.
        /// </summary>
        public static IEnumerable<MoxaEvents> GetEventsToSendOrCreate()
        {
            return Enum.GetValues(typeof(MoxaEvents)).Cast<MoxaEvents>();
        }

        /// <summary>
        /// A fixed id for each event: the same for a member in every run and build.
        /// </summary>
        public static Guid GetEventId(MoxaEvents moxaEvent)
        {
            return new Guid(string.Format("6F1D2C3A-8B47-4E59-9A0C-0000000000{0:X2}", (int)moxaEvent));
        }

        /// <summary>
        /// The kind of item that raises the event, by its Category: the box, an input or an output.
        /// </summary>
        public static Guid GetEventDefaultSource(MoxaEvents moxaEvent)
        {
            switch (typeof(MoxaEvents).GetField(moxaEvent.ToString()).GetCustomAttribute<CategoryAttribute>().Category)
            {
                case "Device status change":
                    return MoxaIOMonitorDefinition.MoxaIOMonitorKind;
                case "Input status change":
                    return MoxaIOMonitorDefinition.MoxaIOMonitorInputKind;
                default:
                    return MoxaIOMonitorDefinition.MoxaIOMonitorOutputKind;
            }
        }
    }
}
