using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using System.Linq.Expressions;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Data;
using MoxaIOMonitor.Properties;
using TORDABEX.MoxaIO.License;
using TORDABEX.MoxaIO.Definitions;
using TORDABEX.MoxaIO.Utils;
using TORDABEX.MoxaIO.Common;

namespace MoxaIOMonitor.Admin
{
    /// <summary>
    /// Provides all the standard functionality for handling your Item Type items
    /// </summary>
    /// <remarks>
    /// <para>Item Managers provide the functionality required for working with the Management Application with your configuration object.<br/>
    /// They are implemented by inheriting from the abstract VideoOS.Platform.Admin.ItemManager class.<br/>
    /// The Item Manager defines the creation of the configuration user interface, initialization and cleanup for your custom
    /// configuration windows.<br />
    /// The item manager is called with methods such as LoadItemList, ClearUserControl and FillUserControl that can be used to initialize a specific user
    /// control as needed.</para>
    /// </remarks>
    public class IODeviceItemManager : ItemManager
    {
        private IODeviceUserControl _userControl;

        /// <summary>
        /// Item kind this manager serves; all reads filter on it.
        /// </summary>
        private Guid _kind;

        public int MaxDevices { get; set; }

        internal EventGroup eventGroup = new EventGroup
        {
            ID = MoxaIOMonitorDefinition.EventGroupId,
            Name = UIMessagesAndLabels.MoxaIOEventGroupName
        };

        public IODeviceItemManager(Guid kind)
        {
            _kind = kind;
        }

        public override void Init()
        {
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Generate one instance of a user control used for showing configuration for one item within the admin Management Client<br/>
        /// </summary>
        /// <remarks>
        /// <para>The user control generated should be saved and reused for Clear, Fill and Create user control below</para>
        /// </remarks>
        /// <returns>User control for details display</returns>
        public override System.Windows.Forms.UserControl GenerateDetailUserControl()
        {
            _userControl = new IODeviceUserControl();
            _userControl.ConfigurationChangedByUser += new EventHandler(ConfigurationChangedByUserHandler);
            return _userControl;
        }

        /// <summary>
        /// Release the user control, only called once when closing down the Management Application.
        /// </summary>
        public override void ReleaseUserControl()
        {
            if (_userControl != null)
            {
                // A new delegate over the same method compares equal to the subscribed one, so
                // this removes the handler added in GenerateDetailUserControl.
                _userControl.ConfigurationChangedByUser -= new EventHandler(ConfigurationChangedByUserHandler);
                _userControl = null;
            }
        }

        /// <summary>
        /// Update the user control (generated in GenerateDetailUserControl) to show no configuration.
        /// </summary>
        public override void ClearUserControl()
        {
            // Clearing CurrentItem means a later ValidateAndSaveUserControl reports the null-item
            // message instead of saving a stale item.
            CurrentItem = null;
            if (_userControl != null)
            {
                _userControl.ClearContent();
            }
        }

        /// <summary>
        /// Update the user control (generated in GenerateDetailUserControl) to show the configuration provided in the parameter Item.<br/>
        /// The item specified will have been selected in the Management Client user interface for configuration in the tree like setup.
        /// </summary>
        /// <param name="item">The item with configuration.</param>
        public override void FillUserControl(VideoOS.Platform.Item item)
        {
            // CurrentItem is the item later saved by ValidateAndSaveUserControl.
            CurrentItem = item;
            if (_userControl != null)
            {
                _userControl.FillContent(item);
            }
        }

        /// <summary>
        /// Called when the Management client user selects to add an item of this type.<br/>
        /// Use any configuration that might have been entered in a user control (if any) and may return null, if item is not to be added.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The created user UI control object should be kept updated with data and in Validate... and Create... methods some configuration
        /// or data can be saved to the item passed in.
        /// </para></remarks>
        /// <param name="parentItem">The parent item.</param>
        /// <param name="suggestedFQID">Suggested FQID to be used for the created item.</param>
        /// <returns>Generated UserControl to support user information input when adding item</returns>
        public override System.Windows.Forms.UserControl GenerateAddUserControl(VideoOS.Platform.Item parentItem, VideoOS.Platform.FQID suggestedFQID)
        {
            return new IODeviceAddUserControl();
        }

        /// <summary>
        /// Called when user control indicate Add action, to last check if item should be added.<br/>
        /// If this returns false, the CreateItem methods is not called and cannot access any configuration changes in the user control.
        /// </summary>
        /// <param name="addUserControl">The user control used in GenerateAddUserControl</param>
        /// <returns>true if ok to add CreateItem; false to cancel Add action.</returns>
        public override bool ValidateAddUserControl(System.Windows.Forms.UserControl addUserControl)
        {
            return true;
        }

        public override string GetItemName()
        {
            if (_userControl != null)
            {
                return _userControl.DisplayName;
            }
            // Without a detail control the name is empty.
            return "";
        }
        public override void SetItemName(string name)
        {
            if (_userControl != null)
            {
                _userControl.DisplayName = name;
            }
        }

        /// <summary>
        /// Called when user indicate Save - if any configuration have been changed.<br/>
        /// This is called within the tree structure (the user selected item with configuration), so the CurrentItem is the Item with configuration.
        /// </summary>
        /// <returns>true if save was ok; false if problem..then the Management Application will not leave the user control until problem resolved.</returns>
        public override bool ValidateAndSaveUserControl()
        {
            if (CurrentItem != null
                    && _userControl != null)
            {
                string msg;
                if (_userControl.ConfigurationIsValid(out msg))
                {
                    IEnumerable<string> affectedMqttClient, missingSerialport;
                    // UpdateItem writes the edited values into CurrentItem and reports which MQTT
                    // clients are affected and which serial ports are missing, so the saver can
                    // act on both.
                    _userControl.UpdateItem(CurrentItem, out affectedMqttClient, out missingSerialport);

                    // The save runs before the progress display starts, and its FinishedOk result
                    // decides whether the Management Client lets the user leave the control; false
                    // keeps the user on the unsaved configuration.
                    ItemsManagement.MoxaIODeviceItemSaver saveTask = new ItemsManagement.MoxaIODeviceItemSaver(CurrentItem, affectedMqttClient, missingSerialport, _userControl);
                    saveTask.Run();

                    _userControl.ShowSaveProgressStart(saveTask);
                    return saveTask.FinishedOk;
                }
                MessageBox.Show(msg);
                return false;
            }
            MessageBox.Show(UIMessagesAndLabels.MSG_ITEMNULL);
            return false;
        }

        /// <summary>
        /// Create a new Item based on data in the user control (which has been generated by this object in GenerateAddUserControl).<br/>
        /// Return the new item or null if no item to be created.
        /// </summary>
        /// <param name="parentItem">The parent item.</param>
        /// <param name="suggestedFQID">Suggested FQID to be used for the created item.</param>
        /// <param name="addUserControl">The user control used in GenerateAddUserControl</param>
        /// <returns>The create VideoOS.Platform.Item or null if no item to be created.</returns>
        public override VideoOS.Platform.Item CreateItem(Item parentItem, VideoOS.Platform.FQID suggestedFQID, System.Windows.Forms.UserControl addUserControl)
        {
            // The name comes from the add control; the item is saved at once so it exists in
            // configuration before the client shows it.
            CurrentItem = new Item(suggestedFQID, ((IODeviceAddUserControl)addUserControl).ItemName);
          
            Configuration.Instance.SaveItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, CurrentItem);
            return CurrentItem;
        }

        public override VideoOS.Platform.Item CreateItem(VideoOS.Platform.Item parentItem, FQID suggestedFQID)
        {
            // Placeholder name until the user edits it in the detail control.
            CurrentItem = new Item(suggestedFQID, "Enter a name");

            if (_userControl != null)
            {
                // The detail control is filled before saving so it shows the new item immediately.
                _userControl.FillContent(CurrentItem);
            }

            Configuration.Instance.SaveItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, CurrentItem);
            return CurrentItem;
        }

        /// <summary>
        /// Called when the Management client user selects to remove an item of this type.<br/>
        /// The generated user control can be used in Validate... and Create... methods to do any needed cleanup.
        /// </summary>
        /// <param name="item">The item to delete.</param>
        public override void DeleteItem(VideoOS.Platform.Item item)
        {
            if (item != null)
            {
                // Children are deleted before the box itself, because once the box configuration
                // is gone its inputs and outputs can no longer be found through it as parent.
                foreach (var child in item.GetChildren())
                {
                    // Delete all inputs and outputs for this item.
                    Configuration.Instance.DeleteItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, child);
                }
                // Finally; Remove us.
                Configuration.Instance.DeleteItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, item);
            }
        }

        /// <summary>
        /// Called when the Management client shows configuration for this type of item.<br/>
        /// Return all items that should be accepted for this item manager.
        /// </summary>
        /// <returns>List of item that this item manager should handle.</returns>
        public override List<VideoOS.Platform.Item> GetItems()
        {
            // A null parent returns items of this manager's kind regardless of parent.
            return VideoOS.Platform.Configuration.Instance.GetItemConfigurations(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, null, _kind).ConvertAll<Item>(item => new IODeviceItem(item));
        }

        public override List<Item> GetItems(Item parentItem)
        {
            return VideoOS.Platform.Configuration.Instance.GetItemConfigurations(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, parentItem, _kind).ConvertAll<Item>(item => new IODeviceItem(item));
        }

        public override Item GetItem(FQID fqid)
        {
            // Lookup uses only the object id and this manager's kind; the server part of the FQID
            // is ignored.
            return VideoOS.Platform.Configuration.Instance.GetItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, _kind, fqid.ObjectId);
        }

        /// <summary>
        /// Returns a list of the EventGroups that this item manager is able to generate.
        /// </summary>
        /// <remarks>
        /// Only called once and the items are cached in the toolkit
        ///</remarks>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// List of event groups
        /// </returns>
        public override Collection<EventGroup> GetKnownEventGroups(CultureInfo culture)
        {
            Collection<EventGroup> groupCollection = new Collection<EventGroup>();
            // The single group whose ID matches the GroupID used by every event type below.
            groupCollection.Add(eventGroup);
            return groupCollection;
        }

        public override Collection<VideoOS.Platform.Data.EventType> GetKnownEventTypes(CultureInfo culture)
        {
            Collection<EventType> eventCollection = new Collection<EventType>();
            // Each event gets exactly one source kind, the same as its default source.
            foreach (var eventToCreate in MoxaEventsHelper.GetEventsToSendOrCreate())
            {
                eventCollection.Add(new EventType()
                {
                    GroupID = MoxaIOMonitorDefinition.EventGroupId,
                    ID = MoxaEventsHelper.GetEventId(eventToCreate),
                    Message = EventTranslator.GetEventName(eventToCreate),
                    DefaultSourceKind = MoxaEventsHelper.GetEventDefaultSource(eventToCreate),
                    SourceKinds = new List<Guid>() { MoxaEventsHelper.GetEventDefaultSource(eventToCreate) }
                });
            }
            return eventCollection;
        }

        // The result of this function is used to set the color which indicated the state of the item in the management client.
        public override OperationalState GetOperationalState(Item item)
        {
            // Always Ok, so the client shows every item in the normal state.
            return OperationalState.Ok;
        }


        public override bool IsContextMenuValid(string command)
        {
            int maxDevices;
            string errorMsg;
            // Only the ADD command is gated; every other command is always valid.
            if (command == "ADD")
            {
                // Check if a new device can be added.
                // Pass the current items to the license control so it can check the number of 'Moxa IO Boxes' that currently exists.
                if (!MoxaIOLicenseManager.Instance.IsValidAddNew(this.GetItems(), out maxDevices, out errorMsg))
                    return false;
            }
            return true;

        }
    }
}
