using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using MoxaIOMonitor.Admin;

namespace MoxaIOMonitor
{
    /// <summary>
    /// The plug-in's start: the host loads it, calls Init and serves the I/O boxes through its item node.
    /// </summary>
    public class MoxaIOMonitorDefinition : PluginDefinition
    {
        #region Ids

        public static readonly Guid MoxaIOMonitorPluginId = new Guid("6F1D2C3A-8B47-4E59-9A0C-1D2E3F405162");

        /// <summary>
        /// Kind of an I/O box item.
        /// </summary>
        public static readonly Guid MoxaIOMonitorKind = new Guid("6F1D2C3A-8B47-4E59-9A0C-1D2E3F405163");

        /// <summary>
        /// Kind of an input item; its parent is the box.
        /// </summary>
        public static readonly Guid MoxaIOMonitorInputKind = new Guid("6F1D2C3A-8B47-4E59-9A0C-1D2E3F405164");

        /// <summary>
        /// Kind of an output item; its parent is the box.
        /// </summary>
        public static readonly Guid MoxaIOMonitorOutputKind = new Guid("6F1D2C3A-8B47-4E59-9A0C-1D2E3F405165");

        public static readonly Guid EventGroupId = new Guid("6F1D2C3A-8B47-4E59-9A0C-1D2E3F405166");

        #endregion

        private List<ItemNode> itemNodes = new List<ItemNode>();

        public override Guid Id
        {
            get { return MoxaIOMonitorPluginId; }
        }

        public override string Name
        {
            get { return "Moxa IO Monitor"; }
        }

        public override List<ItemNode> ItemNodes
        {
            get { return itemNodes; }
        }

        public override void Init()
        {
            itemNodes = new List<ItemNode>
            {
                new ItemNode(MoxaIOMonitorKind, "Moxa IO Boxes", new IODeviceItemManager(MoxaIOMonitorKind))
            };
        }

        public override void Close()
        {
            itemNodes.Clear();
        }
    }
}
