namespace MoxaIOMonitor.Admin.ItemsUserControls
{
    partial class SaveProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveProgressForm));
            this.txtSaveProgress = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtSaveProgress
            // 
            this.txtSaveProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSaveProgress.Location = new System.Drawing.Point(0, 0);
            this.txtSaveProgress.Multiline = true;
            this.txtSaveProgress.Name = "txtSaveProgress";
            this.txtSaveProgress.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSaveProgress.Size = new System.Drawing.Size(278, 241);
            this.txtSaveProgress.TabIndex = 0;
            // 
            // SaveProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(278, 241);
            this.Controls.Add(this.txtSaveProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SaveProgessForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SaveProgressForm_FormClosing);
            this.Load += new System.EventHandler(this.SaveProgressForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtSaveProgress;
    }
}
