/*
 * Hosts one item node's manager in a window, as a management client would: a tree of boxes and
 * their children, the manager's detail control, and three buttons. Each button action goes through
 * the manager, and LoadTree then rebuilds the tree. The rebuild clears the selection, so
 * ShowSelected empties the detail control and disables Save and Delete until a box is picked
 * again. Only top-level nodes carry their Item in Tag, which is what SelectedBox reads.
 */
using MoxaIOMonitor;
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace ManagementClientHost
{
    /// <summary>
    /// The tree of I/O boxes with their inputs and outputs, the detail control of the selected box, and
    /// Add (only when the item manager allows it), Save and Delete.
    /// </summary>
    public class ManagementClientForm : Form
    {
        private readonly ItemManager manager;
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 200 };
        private readonly Button btnAdd = new Button { Text = "Add" };
        private readonly Button btnSave = new Button { Text = "Save" };
        private readonly Button btnDelete = new Button { Text = "Delete" };

        public ManagementClientForm(ItemNode node)
        {
            manager = node.ItemManager;
            Text = node.Name;
            ClientSize = new Size(620, 260);
            Control detail = manager.GenerateDetailUserControl();
            detail.Dock = DockStyle.Fill;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            buttons.Controls.AddRange(new Control[] { btnAdd, btnSave, btnDelete });
            // The detail control is added first so that, docked last, it fills the space the tree
            // and button bar leave.
            Controls.AddRange(new Control[] { detail, tree, buttons });

            tree.AfterSelect += (sender, e) => ShowSelected();
            btnAdd.Click += (sender, e) => Add();
            btnSave.Click += (sender, e) =>
            {
                // The tree is rebuilt only when the manager accepts and saves, so rejected input
                // stays in the fields for the user to correct.
                if (manager.ValidateAndSaveUserControl())
                    LoadTree();
            };
            btnDelete.Click += (sender, e) =>
            {
                // Delete is enabled only while a box is selected, so SelectedBox is not null here.
                manager.DeleteItem(SelectedBox);
                LoadTree();
            };
            LoadTree();
        }

        /// <summary>
        /// The box of the selected top-level node; null when none or an input or output is selected.
        /// </summary>
        private Item SelectedBox
        {
            // Child nodes have no Tag, so the Level check keeps an input or output from being read
            // as a box.
            get { return tree.SelectedNode != null && tree.SelectedNode.Level == 0 ? (Item)tree.SelectedNode.Tag : null; }
        }

        private void LoadTree()
        {
            tree.Nodes.Clear();
            foreach (Item box in manager.GetItems())
            {
                TreeNode boxNode = tree.Nodes.Add(box.Name);
                boxNode.Tag = box;
                if (box.HasChildren == VideoOS.Platform.HasChildren.Yes)
                {
                    foreach (Item child in box.GetChildren())
                        boxNode.Nodes.Add(child.Name);
                }
            }
            tree.ExpandAll();
            // This is re-evaluated on every rebuild, so adding or deleting a box can turn Add on
            // or off.
            btnAdd.Enabled = manager.IsContextMenuValid("ADD");
            Console.WriteLine("{0} I/O boxes; Add is {1}", tree.Nodes.Count, btnAdd.Enabled ? "offered" : "not offered (IsContextMenuValid(\"ADD\") is false)");
            ShowSelected();
        }

        private void ShowSelected()
        {
            Item box = SelectedBox;
            if (box != null)
                manager.FillUserControl(box);
            else
                manager.ClearUserControl();
            btnSave.Enabled = btnDelete.Enabled = box != null;
        }

        /// <summary>
        /// Asks for the new box's name in the add control and creates the box.
        /// </summary>
        private void Add()
        {
            // The same FQID goes to the add control and to CreateItem, so the created box gets
            // this id.
            var fqid = new FQID { ObjectId = Guid.NewGuid(), Kind = MoxaIOMonitorDefinition.MoxaIOMonitorKind };
            UserControl addControl = manager.GenerateAddUserControl(null, fqid);
            using (var dialog = new Form { Text = btnAdd.Text, ClientSize = new Size(300, 80) })
            {
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                addControl.Dock = DockStyle.Fill;
                dialog.Controls.AddRange(new Control[] { addControl, ok });
                dialog.AcceptButton = ok;
                // Closing the dialog any other way, or a name the manager rejects, creates
                // nothing.
                if (dialog.ShowDialog(this) == DialogResult.OK && manager.ValidateAddUserControl(addControl))
                {
                    manager.CreateItem(null, fqid, addControl);
                    LoadTree();
                }
            }
        }
    }
}
