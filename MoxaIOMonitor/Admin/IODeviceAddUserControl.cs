using System.Windows.Forms;
using MoxaIOMonitor.Properties;

namespace MoxaIOMonitor.Admin
{
    /// <summary>
    /// Add control of an I/O box: the name the new box gets.
    /// </summary>
    public class IODeviceAddUserControl : UserControl
    {
        private readonly TextBox txtName = new TextBox { Dock = DockStyle.Top };

        public IODeviceAddUserControl()
        {
            Controls.Add(txtName);
            Controls.Add(new Label { Text = UIMessagesAndLabels.Admin_Label_Name, Dock = DockStyle.Top });
        }

        public string ItemName
        {
            get { return txtName.Text; }
        }
    }
}
