/*
 * Prompts for the password of one file, showing a shortened file name and the stored hint or a
 * no-hint text. Each button closes the form and records the outcome in static fields. OK stores
 * the typed Password with Status OK, while Skip and Cancel set CopyMgr.StatusString and set Status
 * to Skip or Abort. The caller reads Password and Status after the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CallaVan
{
	public class DecryptionPasswordForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static, so every instance shares it. It keeps the last choice until a button sets it
		/// again, and constructing a form does not reset it.
		/// </summary>
		public static CopyMgr.CopyStatus Status;
		public static string Password;
		public byte[] Key;
		public byte[] Hash;
		
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label FileLabel;
		private System.Windows.Forms.TextBox PasswordTextBox;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button SkipFileButton;
		private System.Windows.Forms.Button _CancelButton;
		private System.Windows.Forms.TextBox HintTextBox;
		private System.Windows.Forms.HelpProvider HelpProvider;
		private System.Windows.Forms.Label PasswordLabel;
		private System.Windows.Forms.Label HintLabel;
		private System.Windows.Forms.Label FileNameTextBox;

		private DecryptionPasswordForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			OkButton.Enabled = false;
		}
		public DecryptionPasswordForm(string FileName, string HintString) : this()
		{
			FileNameTextBox.Text = CopyMgr.ShortenFileName(FileName, 50);
			if(string.IsNullOrEmpty(HintString))
			{
				HintTextBox.Text = UIStrings.NoHint;
			}
			else
			{
				HintTextBox.Text = HintString;
			}
			OkButton.Enabled = false;
		}

		private void OkButton_Click(object sender, System.EventArgs e)
		{
			// The handler keeps running after Close, so Password and Status are set before the
			// click returns.
			Close();
			Password = PasswordTextBox.Text;
			Status = CopyMgr.CopyStatus.OK;
		}

		private void _CancelButton_Click(object sender, System.EventArgs e)
		{
			Close();
			CopyMgr.StatusString = ResultsStrings.Cancelled;
			Status = CopyMgr.CopyStatus.Abort;
		}

		private void SkipFileButton_Click(object sender, System.EventArgs e)
		{
			Close();
			CopyMgr.StatusString = ResultsStrings.SkippedByUser;
			Status = CopyMgr.CopyStatus.Skip;
		}

		private void PasswordTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// OK is enabled only while the box holds text, so OkButton_Click never stores an empty
			// Password.
			OkButton.Enabled = !string.IsNullOrEmpty(PasswordTextBox.Text);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DecryptionPasswordForm));
            this.FileLabel = new System.Windows.Forms.Label();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.SkipFileButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this.HintTextBox = new System.Windows.Forms.TextBox();
            this.HelpProvider = new System.Windows.Forms.HelpProvider();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.HintLabel = new System.Windows.Forms.Label();
            this.FileNameTextBox = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // FileLabel
            // 
            this.FileLabel.AccessibleDescription = null;
            this.FileLabel.AccessibleName = null;
            resources.ApplyResources(this.FileLabel, "FileLabel");
            this.FileLabel.Font = null;
            this.HelpProvider.SetHelpKeyword(this.FileLabel, null);
            this.HelpProvider.SetHelpNavigator(this.FileLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("FileLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.FileLabel, null);
            this.FileLabel.Name = "FileLabel";
            this.HelpProvider.SetShowHelp(this.FileLabel, ((bool)(resources.GetObject("FileLabel.ShowHelp"))));
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.AccessibleDescription = null;
            this.PasswordTextBox.AccessibleName = null;
            resources.ApplyResources(this.PasswordTextBox, "PasswordTextBox");
            this.PasswordTextBox.BackgroundImage = null;
            this.PasswordTextBox.Font = null;
            this.HelpProvider.SetHelpKeyword(this.PasswordTextBox, null);
            this.HelpProvider.SetHelpNavigator(this.PasswordTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("PasswordTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.PasswordTextBox, null);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.HelpProvider.SetShowHelp(this.PasswordTextBox, ((bool)(resources.GetObject("PasswordTextBox.ShowHelp"))));
            this.PasswordTextBox.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
            // 
            // OkButton
            // 
            this.OkButton.AccessibleDescription = null;
            this.OkButton.AccessibleName = null;
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.BackgroundImage = null;
            this.OkButton.Font = null;
            this.HelpProvider.SetHelpKeyword(this.OkButton, null);
            this.HelpProvider.SetHelpNavigator(this.OkButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("OkButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.OkButton, null);
            this.OkButton.Name = "OkButton";
            this.HelpProvider.SetShowHelp(this.OkButton, ((bool)(resources.GetObject("OkButton.ShowHelp"))));
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // SkipFileButton
            // 
            this.SkipFileButton.AccessibleDescription = null;
            this.SkipFileButton.AccessibleName = null;
            resources.ApplyResources(this.SkipFileButton, "SkipFileButton");
            this.SkipFileButton.BackgroundImage = null;
            this.SkipFileButton.Font = null;
            this.HelpProvider.SetHelpKeyword(this.SkipFileButton, null);
            this.HelpProvider.SetHelpNavigator(this.SkipFileButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("SkipFileButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.SkipFileButton, null);
            this.SkipFileButton.Name = "SkipFileButton";
            this.HelpProvider.SetShowHelp(this.SkipFileButton, ((bool)(resources.GetObject("SkipFileButton.ShowHelp"))));
            this.SkipFileButton.UseVisualStyleBackColor = true;
            this.SkipFileButton.Click += new System.EventHandler(this.SkipFileButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.AccessibleDescription = null;
            this._CancelButton.AccessibleName = null;
            resources.ApplyResources(this._CancelButton, "_CancelButton");
            this._CancelButton.BackgroundImage = null;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Font = null;
            this.HelpProvider.SetHelpKeyword(this._CancelButton, null);
            this.HelpProvider.SetHelpNavigator(this._CancelButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_CancelButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this._CancelButton, null);
            this._CancelButton.Name = "_CancelButton";
            this.HelpProvider.SetShowHelp(this._CancelButton, ((bool)(resources.GetObject("_CancelButton.ShowHelp"))));
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // HintTextBox
            // 
            this.HintTextBox.AccessibleDescription = null;
            this.HintTextBox.AccessibleName = null;
            resources.ApplyResources(this.HintTextBox, "HintTextBox");
            this.HintTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.HintTextBox.BackgroundImage = null;
            this.HintTextBox.Font = null;
            this.HelpProvider.SetHelpKeyword(this.HintTextBox, null);
            this.HelpProvider.SetHelpNavigator(this.HintTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("HintTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.HintTextBox, null);
            this.HintTextBox.Name = "HintTextBox";
            this.HintTextBox.ReadOnly = true;
            this.HelpProvider.SetShowHelp(this.HintTextBox, ((bool)(resources.GetObject("HintTextBox.ShowHelp"))));
            // 
            // HelpProvider
            // 
            resources.ApplyResources(this.HelpProvider, "HelpProvider");
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AccessibleDescription = null;
            this.PasswordLabel.AccessibleName = null;
            resources.ApplyResources(this.PasswordLabel, "PasswordLabel");
            this.PasswordLabel.Font = null;
            this.HelpProvider.SetHelpKeyword(this.PasswordLabel, null);
            this.HelpProvider.SetHelpNavigator(this.PasswordLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("PasswordLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.PasswordLabel, null);
            this.PasswordLabel.Name = "PasswordLabel";
            this.HelpProvider.SetShowHelp(this.PasswordLabel, ((bool)(resources.GetObject("PasswordLabel.ShowHelp"))));
            // 
            // HintLabel
            // 
            this.HintLabel.AccessibleDescription = null;
            this.HintLabel.AccessibleName = null;
            resources.ApplyResources(this.HintLabel, "HintLabel");
            this.HintLabel.Font = null;
            this.HelpProvider.SetHelpKeyword(this.HintLabel, null);
            this.HelpProvider.SetHelpNavigator(this.HintLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("HintLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.HintLabel, null);
            this.HintLabel.Name = "HintLabel";
            this.HelpProvider.SetShowHelp(this.HintLabel, ((bool)(resources.GetObject("HintLabel.ShowHelp"))));
            // 
            // FileNameTextBox
            // 
            this.FileNameTextBox.AccessibleDescription = null;
            this.FileNameTextBox.AccessibleName = null;
            resources.ApplyResources(this.FileNameTextBox, "FileNameTextBox");
            this.FileNameTextBox.Font = null;
            this.HelpProvider.SetHelpKeyword(this.FileNameTextBox, null);
            this.HelpProvider.SetHelpNavigator(this.FileNameTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("FileNameTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.FileNameTextBox, null);
            this.FileNameTextBox.Name = "FileNameTextBox";
            this.HelpProvider.SetShowHelp(this.FileNameTextBox, ((bool)(resources.GetObject("FileNameTextBox.ShowHelp"))));
            // 
            // DecryptionPasswordForm
            // 
            this.AcceptButton = this.OkButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this._CancelButton;
            this.ControlBox = false;
            this.Controls.Add(this.FileNameTextBox);
            this.Controls.Add(this.HintLabel);
            this.Controls.Add(this.PasswordLabel);
            this.Controls.Add(this.HintTextBox);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this.SkipFileButton);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.PasswordTextBox);
            this.Controls.Add(this.FileLabel);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.HelpProvider.SetHelpKeyword(this, null);
            this.HelpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this, null);
            this.MaximizeBox = false;
            this.Name = "DecryptionPasswordForm";
            this.HelpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
