/*
 * Drives the plug-in as the host would: a definition is initialised, and the item manager of its
 * single item node is kept for every test. The tests then add, save, validate and delete boxes,
 * check how the licence gates adding, list the event types, and run the save progress dialog.
 * Saving goes through the detail control, so that control is generated before any box is filled or
 * saved.
 */
using MoxaIOMonitor;
using MoxaIOMonitor.Admin;
using MoxaIOMonitor.Admin.ItemsManagement;
using MoxaIOMonitor.Admin.ItemsUserControls;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TORDABEX.MoxaIO.License;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using Xunit;

namespace TORDABEX.MoxaIO.Tests
{
    /// <summary>
    /// The plug-in through the item manager that its definition builds, as the host drives it.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test starts from a
        /// freshly initialised definition and manager.
        /// </summary>
        private readonly ItemManager manager;

        public PluginTests()
        {
            var definition = new MoxaIOMonitorDefinition();
            definition.Init();
            manager = definition.ItemNodes.Single().ItemManager;
            // SaveBox fills and saves through the detail control, so it must exist before any test
            // calls FillUserControl.
            manager.GenerateDetailUserControl();
        }

        private static FQID NewBoxFQID()
        {
            // The box kind makes the manager treat the item as a device box and not as one of its
            // inputs or outputs.
            return new FQID { ObjectId = Guid.NewGuid(), Kind = MoxaIOMonitorDefinition.MoxaIOMonitorKind };
        }

        private static Item NewBox(string name, string ipAddress, string port, string modelCode)
        {
            var item = new Item(NewBoxFQID(), name);
            item.Properties["IPAddress"] = ipAddress;
            item.Properties["Port"] = port;
            // A null model leaves the property absent, which the "Select a model." case relies on.
            if (modelCode != null)
                item.Properties["ModelCode"] = modelCode;
            return item;
        }

        /// <summary>
        /// Shows the box in the detail control, saves it and gives it back as the manager lists it.
        /// </summary>
        private Item SaveBox(Item box)
        {
            manager.FillUserControl(box);
            Assert.True(manager.ValidateAndSaveUserControl());
            // Single fails if the save left the box missing or listed twice.
            return manager.GetItems().Single(item => item.FQID.ObjectId == box.FQID.ObjectId);
        }

        [Fact]
        public void CreateItemInBothFormsThenGetItemsFindsTheBox()
        {
            FQID added = NewBoxFQID(), placeholder = NewBoxFQID();
            // One box is created through the add form; the other is created with no form at all.
            UserControl addControl = manager.GenerateAddUserControl(null, added);
            // The add form is expected to hold exactly one text box, the name; Single throws if
            // there are more or none.
            addControl.Controls.OfType<TextBox>().Single().Text = "Gate";
            Assert.True(manager.ValidateAddUserControl(addControl));
            manager.CreateItem(null, added, addControl);
            manager.CreateItem(null, placeholder);

            var items = manager.GetItems();
            Assert.Equal("Gate", items.Single(item => item.FQID.ObjectId == added.ObjectId).Name);
            // A box created with no form gets the placeholder name instead of a real one.
            Assert.Equal("Enter a name", items.Single(item => item.FQID.ObjectId == placeholder.ObjectId).Name);
            Assert.All(items, item => Assert.IsType<IODeviceItem>(item));
        }

        [Fact]
        public void SavingABoxLeavesOneInputOrOutputPerChannelOfItsModel()
        {
            Item box = SaveBox(NewBox("Gate", "127.0.0.1", "502", "E1214"));
            // Saving the same box a second time must not duplicate its channels; the list below
            // still holds twelve.
            box = SaveBox(box);

            var children = box.GetChildren();
            // Model E1214 gives six digital inputs and then six relays, with inputs ordered first.
            Assert.Equal(new[] { "DI-00", "DI-01", "DI-02", "DI-03", "DI-04", "DI-05", "RELAY-00", "RELAY-01", "RELAY-02", "RELAY-03", "RELAY-04", "RELAY-05" },
                children.Select(child => child.Name));
            Assert.All(children.Take(6), child => Assert.Equal(MoxaIOMonitorDefinition.MoxaIOMonitorInputKind, child.FQID.Kind));
            Assert.All(children.Skip(6), child => Assert.Equal(MoxaIOMonitorDefinition.MoxaIOMonitorOutputKind, child.FQID.Kind));
            // Child 11 is RELAY-05, and its id is "5": the id counts within its own channel kind,
            // not across all twelve children.
            Assert.Equal("5", children[11].Properties["InputOutputId"]);
            Assert.Equal(new[] { "Gate", "127.0.0.1", "502", "E1214" }, new[] { box.Name, box.Properties["IPAddress"], box.Properties["Port"], box.Properties["ModelCode"] });
        }

        /// <summary>
        /// Each row breaks exactly one field: a whitespace name, an octet above 255, a port just
        /// outside 1 to 65535 on each side, and a missing model.
        /// </summary>
        [Theory]
        [InlineData(" ", "127.0.0.1", "502", "E1214", "Enter a name.")]
        [InlineData("Gate", "127.0.0.300", "502", "E1214", "Enter a valid IP address.")]
        [InlineData("Gate", "127.0.0.1", "65536", "E1214", "Enter a port from 1 to 65535.")]
        [InlineData("Gate", "127.0.0.1", "0", "E1214", "Enter a port from 1 to 65535.")]
        [InlineData("Gate", "127.0.0.1", "502", null, "Select a model.")]
        public void ABadFieldIsRefusedWithItsMessage(string name, string ipAddress, string port, string modelCode, string expected)
        {
            var control = new IODeviceUserControl();
            control.FillContent(NewBox(name, ipAddress, port, modelCode));
            string msg;
            Assert.False(control.ConfigurationIsValid(out msg));
            Assert.Equal(expected, msg);
        }

        [Fact]
        public void DeleteItemRemovesTheBoxAndItsChildren()
        {
            Item box = SaveBox(NewBox("Gate", "127.0.0.1", "502", "E2210"));
            // Model E2210 yields twenty children.
            Assert.Equal(20, box.GetChildren().Count);

            manager.DeleteItem(box);

            Assert.DoesNotContain(manager.GetItems(), item => item.FQID.ObjectId == box.FQID.ObjectId);
            // Deleting the box also removes its children, not just its entry in the manager.
            Assert.Empty(box.GetChildren());
        }

        [Fact]
        public void AddingIsRefusedWithoutAValidLicence()
        {
            // With no licence file next to the assembly, adding is refused but deleting stays
            // allowed.
            Assert.False(manager.IsContextMenuValid("ADD"));
            Assert.True(manager.IsContextMenuValid("DELETE"));

            int maxDevices;
            string errorMsg;
            Assert.False(MoxaIOLicenseManager.Instance.IsValidAddNew(manager.GetItems(), out maxDevices, out errorMsg));
            Assert.StartsWith("No licence file at ", errorMsg);

            // The licence is read from beside the licence manager's own assembly, so the test
            // writes it there.
            string licenseFile = Path.Combine(Path.GetDirectoryName(typeof(MoxaIOLicenseManager).Assembly.Location), "MoxaIOMonitor.lic");
            // This file gives a device count but has no signature, so it is rejected and no
            // devices are granted.
            File.WriteAllText(licenseFile, "<License><NumMoxaIODevices>10</NumMoxaIODevices></License>");
            try
            {
                Assert.False(MoxaIOLicenseManager.Instance.IsValidAddNew(manager.GetItems(), out maxDevices, out errorMsg));
                Assert.Equal(0, maxDevices);
                Assert.Equal("The licence's signature cannot be verified.", errorMsg);
            }
            finally
            {
                // The file is removed even when an assert fails, so later tests still see no
                // licence.
                File.Delete(licenseFile);
            }
        }

        [Fact]
        public void OneEventTypePerEventWithItsNameAndSourceKind()
        {
            var group = manager.GetKnownEventGroups(CultureInfo.InvariantCulture).Single();
            var types = manager.GetKnownEventTypes(CultureInfo.InvariantCulture);

            // There are eight distinct event ids, and all of them are in the single known group.
            Assert.Equal(8, types.Select(type => type.ID).Distinct().Count());
            Assert.All(types, type => Assert.Equal(group.ID, type.GroupID));
            // Each type accepts only its default source kind.
            Assert.All(types, type => Assert.Equal(new[] { type.DefaultSourceKind }, type.SourceKinds));
            Assert.Equal(new[]
            {
                "Supervisor - Device Connected", "Supervisor - Device Disconnected", "Supervisor - Input Activated", "Supervisor - Input Deactivated",
                "Supervisor - Output Activated", "Supervisor - Output Deactivated", "Supervisor - Test Output Result OK", "Supervisor - Test Output Result Failed"
            }, types.Select(type => type.Message));
            // Connection events come from the box, input events from an input, and output and
            // test-result events from an output.
            Assert.Equal(new[] { MoxaIOMonitorDefinition.MoxaIOMonitorKind, MoxaIOMonitorDefinition.MoxaIOMonitorInputKind, MoxaIOMonitorDefinition.MoxaIOMonitorOutputKind, MoxaIOMonitorDefinition.MoxaIOMonitorOutputKind },
                new[] { 0, 2, 4, 7 }.Select(index => types[index].DefaultSourceKind));
        }

        [Fact]
        public void SaveDialogShowsProgressLinesAndACancelledSaveIsNotFinished()
        {
            var control = new IODeviceUserControl();
            Item box = NewBox("Gate", "127.0.0.1", "502", "E1210");
            var saver = new MoxaIODeviceItemSaver(box, null, null, control);

            var form = new SaveProgressForm(saver);
            form.UpdateProgress(new MoxaIODeviceItemSaverState { Percentage = 5, Message = "Saving Gate" });
            // The percentage is padded to two digits, so 5 shows as "05", and each message ends
            // its own line.
            Assert.Equal("05% - Saving Gate" + Environment.NewLine, form.Controls[0].Text);
            form.Show();
            // Closing with true disposes the form, which the next assert checks.
            form.Close(true);
            Assert.True(form.IsDisposed);

            // Cancelling before Run means the save never finishes, so the box never reaches the
            // manager.
            saver.Cancel();
            saver.Run();
            control.ShowSaveProgressStart(saver);
            Assert.False(saver.FinishedOk);
            Assert.Null(manager.GetItem(box.FQID));
        }
    }
}
