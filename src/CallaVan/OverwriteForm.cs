/*
 * Asks whether to overwrite a file and records the answer in Result: Copied for Yes, Skip for No
 * and Abort for Cancel. Yes and No also copy the checkbox into ApplyToFutureCopies, so the caller
 * can reuse the answer for later files. Cancel clears the checkbox and leaves ApplyToFutureCopies
 * as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CallaVan
{
    public class OverwriteForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label OverwriteLabel;
        private System.Windows.Forms.Button YesButton;
        private System.Windows.Forms.Button NoButton;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.CheckBox ApplyToFutureCopiesCheckBox;
		
        /// <summary>
        /// Keeps its default value if the dialog is closed without pressing any of the three
        /// buttons.
        /// </summary>
        public CopyMgr.CopyStatus Result;
        public bool ApplyToFutureCopies;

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
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverwriteForm));
			this.OverwriteLabel = new System.Windows.Forms.Label();
			this.YesButton = new System.Windows.Forms.Button();
			this.NoButton = new System.Windows.Forms.Button();
			this._CancelButton = new System.Windows.Forms.Button();
			this.ApplyToFutureCopiesCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// OverwriteLabel
			// 
			this.OverwriteLabel.AccessibleDescription = null;
			this.OverwriteLabel.AccessibleName = null;
			resources.ApplyResources(this.OverwriteLabel, "OverwriteLabel");
			this.OverwriteLabel.Font = null;
			this.OverwriteLabel.Name = "OverwriteLabel";
			// 
			// YesButton
			// 
			this.YesButton.AccessibleDescription = null;
			this.YesButton.AccessibleName = null;
			resources.ApplyResources(this.YesButton, "YesButton");
			this.YesButton.BackgroundImage = null;
			this.YesButton.Font = null;
			this.YesButton.Name = "YesButton";
			this.YesButton.UseVisualStyleBackColor = true;
			this.YesButton.Click += new System.EventHandler(this.YesButton_Click);
			// 
			// NoButton
			// 
			this.NoButton.AccessibleDescription = null;
			this.NoButton.AccessibleName = null;
			resources.ApplyResources(this.NoButton, "NoButton");
			this.NoButton.BackgroundImage = null;
			this.NoButton.Font = null;
			this.NoButton.Name = "NoButton";
			this.NoButton.UseVisualStyleBackColor = true;
			this.NoButton.Click += new System.EventHandler(this.NoButton_Click);
			// 
			// _CancelButton
			// 
			this._CancelButton.AccessibleDescription = null;
			this._CancelButton.AccessibleName = null;
			resources.ApplyResources(this._CancelButton, "_CancelButton");
			this._CancelButton.BackgroundImage = null;
			this._CancelButton.Font = null;
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.UseVisualStyleBackColor = true;
			this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
			// 
			// ApplyToFutureCopiesCheckBox
			// 
			this.ApplyToFutureCopiesCheckBox.AccessibleDescription = null;
			this.ApplyToFutureCopiesCheckBox.AccessibleName = null;
			resources.ApplyResources(this.ApplyToFutureCopiesCheckBox, "ApplyToFutureCopiesCheckBox");
			this.ApplyToFutureCopiesCheckBox.BackgroundImage = null;
			this.ApplyToFutureCopiesCheckBox.Font = null;
			this.ApplyToFutureCopiesCheckBox.Name = "ApplyToFutureCopiesCheckBox";
			this.ApplyToFutureCopiesCheckBox.UseVisualStyleBackColor = true;
			// 
			// OverwriteForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.ApplyToFutureCopiesCheckBox);
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this.NoButton);
			this.Controls.Add(this.YesButton);
			this.Controls.Add(this.OverwriteLabel);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "OverwriteForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();
        }
        #endregion

        public OverwriteForm()
        {
            InitializeComponent();
            ApplyToFutureCopiesCheckBox.Checked = false;
		}

        /// <summary>
        /// Inside this constructor, Text refers to the parameter, so only the label changes and the
        /// form caption keeps its resource value.
        /// </summary>
        public OverwriteForm(String Text)
        {
            InitializeComponent();
            ApplyToFutureCopiesCheckBox.Checked = false;
            OverwriteLabel.Text = Text;
            ApplyToFutureCopies = false;
        }

        private void YesButton_Click(object sender, System.EventArgs e)
        {
            Result = CopyMgr.CopyStatus.Copied;
            ApplyToFutureCopies = ApplyToFutureCopiesCheckBox.Checked;
            this.Close();
        }

        private void NoButton_Click(object sender, System.EventArgs e)
        {
            Result = CopyMgr.CopyStatus.Skip;
            ApplyToFutureCopies = ApplyToFutureCopiesCheckBox.Checked;
            this.Close();
        }

        private void _CancelButton_Click(object sender, System.EventArgs e)
        {
            Result = CopyMgr.CopyStatus.Abort;
            // Only the checkbox is cleared, not ApplyToFutureCopies, so this abort is not marked
            // as applying to later copies.
            ApplyToFutureCopiesCheckBox.Checked = false;
            this.Close();
        }
    }
}
