using System;
using System.Windows.Forms;

using MoxaIOMonitor.Admin.ItemsManagement;
using MoxaIOMonitor.Properties;

namespace MoxaIOMonitor.Admin.ItemsUserControls
{
    /// <summary>
    /// Aux form to show the progress of the save operation.
    /// </summary>
    public partial class SaveProgressForm : Form
    {
        /// <summary>
        /// Reference to the MoxaIO Monitor devices saver, in order to be able to cancel operation.
        /// </summary>
        private MoxaIODeviceItemSaver saver = null;

        /// <summary>
        /// Indicates if the save operation has finished.
        /// </summary>
        private bool processFinished = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="saver">Item saver with the status of the save process</param>
        internal SaveProgressForm(MoxaIODeviceItemSaver saver)
        {
            InitializeComponent();
            txtSaveProgress.Text = "";

            this.saver = saver;
        }

        /// <summary>
        /// This method is called to update the form with the progress messages and values.
        /// </summary>
        /// <param name="state">Updated state</param>
        internal void UpdateProgress(MoxaIODeviceItemSaverState state)
        {
            // The "00" format pads to at least two digits, so 5 shows as "05" and 100 stays "100".
            // AppendText keeps earlier lines and scrolls to the newest.
            txtSaveProgress.AppendText(state.Percentage.ToString("00") + "% - " + state.Message + Environment.NewLine);
        }

        /// <summary>
        /// Checks the status when the form is closing.
        /// </summary>
        private void SaveProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close while unfinished asks for confirmation, whether from the window's close
            // button or Close(false).
            if (processFinished)
                e.Cancel = false;
            else
            {
                // Answering No keeps the dialog open and the save running.
                if (MessageBox.Show("Are you sure you want to cancel the process?", "Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    saver.Cancel();
                    e.Cancel = false;
                }
                else
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when the form is to be closed.
        /// </summary>
        internal void Close(bool processFinished)
        {
            // Set the flag before base.Close(), because Close raises FormClosing synchronously and
            // that handler reads it. Otherwise a finished save would still show the cancel prompt.
            this.processFinished = processFinished;
            base.Close();
        }

        /// <summary>
        /// Set the labels and tooltips on load, in order to be able to use localization.
        /// </summary>
        private void SaveProgressForm_Load(object sender, EventArgs e)
        {
            this.Text = UIMessagesAndLabels.Admin_Form_SaveProgress;
        }
    }
}
