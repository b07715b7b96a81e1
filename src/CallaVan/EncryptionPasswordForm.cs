using System;
using System.Windows.Forms;
using System.Drawing;

namespace CallaVan
{
	/// <summary>
	/// Asks for the encryption password and its hint. Results go to the static Status, Password
	/// and Hint fields, as in DecryptionPasswordForm.
	/// </summary>
	public class EncryptionPasswordForm : System.Windows.Forms.Form
	{
		public static CopyMgr.CopyStatus Status;
		public static string Password;
		public static string Hint;

		// True when asked during a copy, where Cancel stops the copy.
		private bool PopUp;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label PasswordLabel;
		private System.Windows.Forms.TextBox PasswordTextBox;
		private System.Windows.Forms.Label HintLabel;
		private System.Windows.Forms.TextBox HintTextBox;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button _CancelButton;

		public EncryptionPasswordForm(string Password, string Hint, bool PopUp)
		{
			InitializeComponent();
			this.PopUp = PopUp;
			PasswordTextBox.Text = Password;
			HintTextBox.Text = Hint;
			OkButton.Enabled = !string.IsNullOrEmpty(PasswordTextBox.Text);
		}

		private void OkButton_Click(object sender, System.EventArgs e)
		{
			Close();
			// Password and Hint are set only on OK. Cancel leaves the previous values in place.
			Password = PasswordTextBox.Text;
			Hint = HintTextBox.Text;
			Status = CopyMgr.CopyStatus.OK;
		}

		private void _CancelButton_Click(object sender, System.EventArgs e)
		{
			Close();
			// During a copy, Cancel stops it and sets StatusString for the results report.
			if (PopUp)
			{
				CopyMgr.StatusString = ResultsStrings.Cancelled;
				Status = CopyMgr.CopyStatus.Abort;
			}
		}

		private void PasswordTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// OK stays disabled while the box is empty, so an empty password is never returned
			// through OK.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptionPasswordForm));
			this.PasswordLabel = new System.Windows.Forms.Label();
			this.PasswordTextBox = new System.Windows.Forms.TextBox();
			this.HintLabel = new System.Windows.Forms.Label();
			this.HintTextBox = new System.Windows.Forms.TextBox();
			this.OkButton = new System.Windows.Forms.Button();
			this._CancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// PasswordLabel
			// 
			resources.ApplyResources(this.PasswordLabel, "PasswordLabel");
			this.PasswordLabel.Name = "PasswordLabel";
			// 
			// PasswordTextBox
			// 
			resources.ApplyResources(this.PasswordTextBox, "PasswordTextBox");
			this.PasswordTextBox.Name = "PasswordTextBox";
			this.PasswordTextBox.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
			// 
			// HintLabel
			// 
			resources.ApplyResources(this.HintLabel, "HintLabel");
			this.HintLabel.Name = "HintLabel";
			// 
			// HintTextBox
			// 
			resources.ApplyResources(this.HintTextBox, "HintTextBox");
			this.HintTextBox.Name = "HintTextBox";
			// 
			// OkButton
			// 
			resources.ApplyResources(this.OkButton, "OkButton");
			this.OkButton.Name = "OkButton";
			this.OkButton.UseVisualStyleBackColor = true;
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// _CancelButton
			// 
			resources.ApplyResources(this._CancelButton, "_CancelButton");
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.UseVisualStyleBackColor = true;
			this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
			// 
			// EncryptionPasswordForm
			// 
			this.AcceptButton = this.OkButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ControlBox = false;
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.HintTextBox);
			this.Controls.Add(this.HintLabel);
			this.Controls.Add(this.PasswordTextBox);
			this.Controls.Add(this.PasswordLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "EncryptionPasswordForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
