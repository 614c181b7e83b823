using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using VideoOS.Platform;
using MoxaIOMonitor.Admin.ItemsManagement;
using MoxaIOMonitor.Admin.ItemsUserControls;
using MoxaIOMonitor.Properties;
using TORDABEX.MoxaIO.Configuration;
using TORDABEX.MoxaIO.Definitions;

namespace MoxaIOMonitor.Admin
{
    /// <summary>
    /// Detail control of one I/O box: its name, IP address, port and model.
    /// </summary>
    public class IODeviceUserControl : UserControl
    {
        private readonly TextBox txtName = new TextBox();
        private readonly TextBox txtIPAddress = new TextBox();
        private readonly TextBox txtPort = new TextBox();
        private readonly ComboBox cmbModel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Description" };

        /// <summary>
        /// Set while the fields are filled from an item, so that only the user's edits raise ConfigurationChangedByUser.
        /// </summary>
        private bool filling;

        /// <summary>
        /// The save dialog while ShowSaveProgressStart shows it.
        /// </summary>
        private SaveProgressForm saveProgressForm;

        /// <summary>
        /// Raised when the user edits a field.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;

        public IODeviceUserControl()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            AddField(layout, UIMessagesAndLabels.Admin_Label_Name, txtName);
            AddField(layout, UIMessagesAndLabels.Admin_Label_IPAddress, txtIPAddress);
            AddField(layout, UIMessagesAndLabels.Admin_Label_Port, txtPort);
            AddField(layout, UIMessagesAndLabels.Admin_Label_Model, cmbModel);
            foreach (MoxaModelCodes modelCode in Enum.GetValues(typeof(MoxaModelCodes)))
            {
                cmbModel.Items.Add(MoxaModel.Get(modelCode));
            }
            cmbModel.SelectedIndexChanged += OnFieldChanged;
            Controls.Add(layout);
        }

        #region Public properties

        public string DisplayName
        {
            get { return txtName.Text; }
            set { txtName.Text = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the item's name and settings; a setting the item lacks shows empty.
        /// </summary>
        public void FillContent(Item item)
        {
            MoxaModelCodes modelCode;
            filling = true;
            txtName.Text = item.Name;
            txtIPAddress.Text = GetProperty(item, MoxaIOSettingsKey.IPAddress);
            txtPort.Text = GetProperty(item, MoxaIOSettingsKey.Port);
            cmbModel.SelectedItem = Enum.TryParse(GetProperty(item, MoxaIOSettingsKey.ModelCode), out modelCode) ? MoxaModel.Get(modelCode) : null;
            filling = false;
        }

        public void ClearContent()
        {
            filling = true;
            txtName.Text = txtIPAddress.Text = txtPort.Text = "";
            cmbModel.SelectedItem = null;
            filling = false;
        }

        /// <summary>
        /// Checks the fields in order and gives the message of the first one that is wrong.
        /// </summary>
        public bool ConfigurationIsValid(out string msg)
        {
            IPAddress address;
            int port;
            if (string.IsNullOrWhiteSpace(txtName.Text))
                msg = UIMessagesAndLabels.MSG_NAME_EMPTY;
            else if (!IPAddress.TryParse(txtIPAddress.Text, out address))
                msg = UIMessagesAndLabels.MSG_IPADDRESS_INVALID;
            else if (!int.TryParse(txtPort.Text, out port) || port < 1 || port > IPEndPoint.MaxPort)
                msg = UIMessagesAndLabels.MSG_PORT_INVALID;
            else if (cmbModel.SelectedItem == null)
                msg = UIMessagesAndLabels.MSG_MODEL_MISSING;
            else
                msg = "";
            return msg == "";
        }

        /// <summary>
        /// Writes the fields into the item. An I/O box has neither MQTT clients nor serial ports, so
        /// both lists are empty.
        /// </summary>
        public void UpdateItem(Item item, out IEnumerable<string> affectedMqttClient, out IEnumerable<string> missingSerialport)
        {
            item.Name = txtName.Text;
            item.Properties[MoxaIOSettingsKey.IPAddress.ToString()] = txtIPAddress.Text;
            item.Properties[MoxaIOSettingsKey.Port.ToString()] = txtPort.Text;
            item.Properties[MoxaIOSettingsKey.ModelCode.ToString()] = ((IMoxaModel)cmbModel.SelectedItem).ModelCode.ToString();
            affectedMqttClient = missingSerialport = Enumerable.Empty<string>();
        }

        /// <summary>
        /// Shows the save dialog modally until the saver ends or the user cancels it.
        /// </summary>
        internal void ShowSaveProgressStart(MoxaIODeviceItemSaver saver)
        {
            using (saveProgressForm = new SaveProgressForm(saver))
            {
                saveProgressForm.ShowDialog();
            }
            saveProgressForm = null;
        }

        /// <summary>
        /// Adds a step of the save to the dialog, while it is shown.
        /// </summary>
        internal void ShowSaveProgress(MoxaIODeviceItemSaverState state)
        {
            if (saveProgressForm != null)
                saveProgressForm.UpdateProgress(state);
        }

        /// <summary>
        /// Closes the dialog, without asking, when the save has ended.
        /// </summary>
        internal void ShowSaveProgressEnd()
        {
            if (saveProgressForm != null)
                saveProgressForm.Close(true);
        }

        #endregion

        #region Private Methods

        private void AddField(TableLayoutPanel layout, string label, Control field)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            field.Width = 300;
            field.TextChanged += OnFieldChanged;
            layout.Controls.Add(field);
        }

        private void OnFieldChanged(object sender, EventArgs e)
        {
            if (!filling && ConfigurationChangedByUser != null)
                ConfigurationChangedByUser(this, EventArgs.Empty);
        }

        private static string GetProperty(Item item, MoxaIOSettingsKey key)
        {
            string value;
            return item.Properties.TryGetValue(key.ToString(), out value) ? value : "";
        }

        #endregion
    }
}
