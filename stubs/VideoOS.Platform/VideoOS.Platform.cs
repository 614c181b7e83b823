// Stand-in for the host SDK of the video management system's Management Client (VideoOS.Platform), a
// host program that is not rebuilt here. It holds only the members the plug-in uses: items and their
// ids, an in-memory item configuration, the item manager and plug-in definition bases that the host
// drives, and the event group and type descriptions the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform.Admin;

namespace VideoOS.Platform
{
    /// <summary>
    /// Whether the tree shows an expander for an item.
    /// </summary>
    public enum HasChildren
    {
        No,
        Yes
    }

    /// <summary>
    /// Identifies an item: its own id, the id of the item it belongs to and its kind.
    /// </summary>
    public class FQID
    {
        public Guid ObjectId { get; set; }

        public Guid ParentId { get; set; }

        public Guid Kind { get; set; }
    }

    /// <summary>
    /// One configured item, with its name and string properties.
    /// </summary>
    public class Item
    {
        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; }

        public string Name { get; set; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public virtual List<Item> GetChildren()
        {
            return new List<Item>();
        }

        public virtual HasChildren HasChildren { get; set; }
    }

    /// <summary>
    /// The host's store of item configurations, here kept in memory for the life of the process.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Each stored item with the id of the plug-in it belongs to.
        /// </summary>
        private readonly List<KeyValuePair<Guid, Item>> items = new List<KeyValuePair<Guid, Item>>();

        public static Configuration Instance { get; } = new Configuration();

        /// <summary>
        /// Stores the item, replacing the one with the same object id.
        /// </summary>
        public void SaveItemConfiguration(Guid pluginId, Item item)
        {
            lock (items)
            {
                DeleteItemConfiguration(pluginId, item);
                items.Add(new KeyValuePair<Guid, Item>(pluginId, item));
            }
        }

        public void DeleteItemConfiguration(Guid pluginId, Item item)
        {
            lock (items)
            {
                items.RemoveAll(stored => stored.Key == pluginId && stored.Value.FQID.ObjectId == item.FQID.ObjectId);
            }
        }

        /// <summary>
        /// The plug-in's items of the kind; with a parent, only those that belong to it.
        /// </summary>
        public List<Item> GetItemConfigurations(Guid pluginId, Item parentItem, Guid kind)
        {
            lock (items)
            {
                return items.Where(stored => stored.Key == pluginId && stored.Value.FQID.Kind == kind
                    && (parentItem == null || stored.Value.FQID.ParentId == parentItem.FQID.ObjectId)).Select(stored => stored.Value).ToList();
            }
        }

        public Item GetItemConfiguration(Guid pluginId, Guid kind, Guid objectId)
        {
            return GetItemConfigurations(pluginId, null, kind).FirstOrDefault(item => item.FQID.ObjectId == objectId);
        }
    }

    /// <summary>
    /// What a plug-in hands the host when it is loaded: its id, its name and its item nodes.
    /// </summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract void Init();

        public abstract void Close();

        public abstract List<ItemNode> ItemNodes { get; }
    }
}

namespace VideoOS.Platform.Admin
{
    /// <summary>
    /// The state colour the host shows for an item.
    /// </summary>
    public enum OperationalState
    {
        Ok
    }

    /// <summary>
    /// A node of the host's configuration tree: a kind of item, its name and the manager serving it.
    /// </summary>
    public class ItemNode
    {
        public ItemNode(Guid kind, string name, ItemManager itemManager)
        {
            Kind = kind;
            Name = name;
            ItemManager = itemManager;
        }

        public Guid Kind { get; }

        public string Name { get; }

        public ItemManager ItemManager { get; }
    }

    /// <summary>
    /// What the host calls to list, show, add, save and delete the items of one kind.
    /// </summary>
    public abstract class ItemManager
    {
        /// <summary>
        /// The item shown in the detail control.
        /// </summary>
        protected Item CurrentItem { get; set; }

        /// <summary>
        /// The host marks the shown configuration as changed; the stand-in keeps no such mark.
        /// </summary>
        protected void ConfigurationChangedByUserHandler(object sender, EventArgs e)
        {
        }

        public abstract void Init();
        public abstract void Close();
        public abstract UserControl GenerateDetailUserControl();
        public abstract void ReleaseUserControl();
        public abstract void ClearUserControl();
        public abstract void FillUserControl(Item item);
        public abstract UserControl GenerateAddUserControl(Item parentItem, FQID suggestedFQID);
        public abstract bool ValidateAddUserControl(UserControl addUserControl);
        public abstract string GetItemName();
        public abstract void SetItemName(string name);
        public abstract bool ValidateAndSaveUserControl();
        public abstract Item CreateItem(Item parentItem, FQID suggestedFQID, UserControl addUserControl);
        public abstract Item CreateItem(Item parentItem, FQID suggestedFQID);
        public abstract void DeleteItem(Item item);
        public abstract List<Item> GetItems();
        public abstract List<Item> GetItems(Item parentItem);
        public abstract Item GetItem(FQID fqid);
        public abstract System.Collections.ObjectModel.Collection<Data.EventGroup> GetKnownEventGroups(System.Globalization.CultureInfo culture);
        public abstract System.Collections.ObjectModel.Collection<Data.EventType> GetKnownEventTypes(System.Globalization.CultureInfo culture);
        public abstract OperationalState GetOperationalState(Item item);
        public abstract bool IsContextMenuValid(string command);
    }
}

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// A group of event types, as the host lists it.
    /// </summary>
    public class EventGroup
    {
        public Guid ID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// One event type a plug-in can raise, with the kinds of item that can be its source.
    /// </summary>
    public class EventType
    {
        public Guid GroupID { get; set; }

        public Guid ID { get; set; }

        public string Message { get; set; }

        public Guid DefaultSourceKind { get; set; }

        public List<Guid> SourceKinds { get; set; }
    }
}
