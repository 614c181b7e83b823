/*
 * Wraps a stored plugin configuration item so that the Management Client tree lists its input and
 * output configuration items as its children. The constructor copies the source item's properties,
 * and GetChildren queries the configuration store again on every call. HasChildren calls
 * GetChildren each time it is read.
 */
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using TORDABEX.MoxaIO.Common;

namespace MoxaIOMonitor.Admin
{
    public class IODeviceItem : Item
    {
        public IODeviceItem(Item item)
            : base(item.FQID, item.Name)
        {
            // Each property key is copied over, so the wrapper carries the same settings as the
            // item it was built from.
            foreach (string key in item.Properties.Keys)
            {
                Properties[key] = item.Properties[key];
            }
        }

        #region Public Methods

        public override List<Item> GetChildren()
        {
            List<Item> retList = new List<Item>();

            List<Item> inputs = Configuration.Instance.GetItemConfigurations(
                MoxaIOMonitorDefinition.MoxaIOMonitorPluginId,
                this,
                MoxaIOMonitorDefinition.MoxaIOMonitorInputKind);
            List<Item> outputs = Configuration.Instance.GetItemConfigurations(
                MoxaIOMonitorDefinition.MoxaIOMonitorPluginId,
                this,
                MoxaIOMonitorDefinition.MoxaIOMonitorOutputKind);

            // Inputs are added before outputs, so children appear in that order.
            retList.AddRange(inputs);
            retList.AddRange(outputs);

            return retList;
        }

        #endregion

        #region Public properties

        public override HasChildren HasChildren
        {
            get
            {
                // GetChildren returns a newly built list, so this reports Yes even when both
                // queries come back empty.
                if (GetChildren() == null)
                    return HasChildren.No;
                return HasChildren.Yes;
            }

            set
            {
                // The value goes to the base property, which the getter above does not read.
                base.HasChildren = value;
            }
        }

        #endregion
    }
}
