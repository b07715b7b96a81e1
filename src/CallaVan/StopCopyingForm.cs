using System;
using System.Drawing;
using System.Windows.Forms;

namespace CallaVan
{
    /// <summary>
    /// Asks whether to stop the running copy. Yes sets CopyMgr.CancelStatus, which the copiers
    /// poll; No lets the copy go on.
    /// </summary>
    public class StopCopyingForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label StopCopyingLabel;
        private System.Windows.Forms.Button YesButton;
        private System.Windows.Forms.Button NoButton;

        public StopCopyingForm()
        {
            InitializeComponent();
        }

        private void YesButton_Click(object sender, System.EventArgs e)
        {
            CopyMgr.StatusString = ResultsStrings.OperationCancelled;
            CopyMgr.CancelStatus = CopyMgr.CopyStatus.Abort;
            this.Close();
        }

        private void NoButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StopCopyingForm));
			this.StopCopyingLabel = new System.Windows.Forms.Label();
			this.YesButton = new System.Windows.Forms.Button();
			this.NoButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// StopCopyingLabel
			// 
			resources.ApplyResources(this.StopCopyingLabel, "StopCopyingLabel");
			this.StopCopyingLabel.Name = "StopCopyingLabel";
			// 
			// YesButton
			// 
			resources.ApplyResources(this.YesButton, "YesButton");
			this.YesButton.Name = "YesButton";
			this.YesButton.UseVisualStyleBackColor = true;
			this.YesButton.Click += new System.EventHandler(this.YesButton_Click);
			// 
			// NoButton
			// 
			resources.ApplyResources(this.NoButton, "NoButton");
			this.NoButton.Name = "NoButton";
			this.NoButton.UseVisualStyleBackColor = true;
			this.NoButton.Click += new System.EventHandler(this.NoButton_Click);
			// 
			// StopCopyingForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.NoButton;
			this.ControlBox = false;
			this.Controls.Add(this.NoButton);
			this.Controls.Add(this.YesButton);
			this.Controls.Add(this.StopCopyingLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "StopCopyingForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();
        }
        #endregion
    }
}
