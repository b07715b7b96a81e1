/*
 * Dialog that lets the user pick the interface language from nine choices and passes the choice
 * back to the main form. On load it checks the radio button that matches AppMainForm.GuiLanguage,
 * and any unlisted code falls back to English. OK writes the matching culture code to
 * AppMainForm.NewLanguage and closes the dialog. Cancel closes it without setting that value.
 * InitializeComponent builds the controls from the form's resources.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CallaVan
{
    /// <summary>
    /// Summary description for LanguageForm.
    /// </summary>
    public class LanguageForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Designer container, released in Dispose when non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton EnglishRadioButton;
		private System.Windows.Forms.RadioButton SpanishRadioButton;
		private System.Windows.Forms.RadioButton FrenchRadioButton;
		private System.Windows.Forms.RadioButton ItalianRadioButton;
		private System.Windows.Forms.RadioButton PortugueseRadioButton;
		private System.Windows.Forms.RadioButton JapaneseRadioButton;
		private System.Windows.Forms.RadioButton SimplifiedChineseRadioButton;
		private System.Windows.Forms.RadioButton TraditionalChineseRadioButton;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button _CancelButton;
		private System.Windows.Forms.HelpProvider HelpProvider;
		private System.Windows.Forms.RadioButton GermanRadioButton;
        
        public LanguageForm()
        {
            InitializeComponent();
        }
        
        private void LanguageForm_Load(object sender, System.EventArgs e)
        {
            // Points F1 and the help button at the application help file. Whether each control
            // shows help comes from the resources.
            HelpProvider.HelpNamespace = MainForm.HelpFileName;
			// These codes must match the ones written in OkButton_Click exactly, including case
			// such as "pt-BR" and "zh-CHS"; "en" and any other value select English.
			if (CallaVanProg.AppMainForm.GuiLanguage == "de") {
				GermanRadioButton.Checked = true;
			} else if (CallaVanProg.AppMainForm.GuiLanguage == "es") {
				SpanishRadioButton.Checked = true;
			} else if (CallaVanProg.AppMainForm.GuiLanguage == "fr") {
				FrenchRadioButton.Checked = true;
			} else if (CallaVanProg.AppMainForm.GuiLanguage == "it") {
				ItalianRadioButton.Checked = true;
			} else if (CallaVanProg.AppMainForm.GuiLanguage == "pt-BR") {
				PortugueseRadioButton.Checked = true;
			} else if (CallaVanProg.AppMainForm.GuiLanguage == "ja") {
				JapaneseRadioButton.Checked = true;
			} else if (CallaVanProg.AppMainForm.GuiLanguage == "zh-CHS") {
				SimplifiedChineseRadioButton.Checked = true;
			} else if (CallaVanProg.AppMainForm.GuiLanguage == "zh-CHT") {
				TraditionalChineseRadioButton.Checked = true;
			} else {
				EnglishRadioButton.Checked = true;
			}
        }
        
        /// <summary>
        /// This button also carries DialogResult.Cancel and is the form's CancelButton, so Escape
        /// closes the dialog the same way, leaving NewLanguage untouched.
        /// </summary>
        private void _CancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        
        private void OkButton_Click(object sender, System.EventArgs e)
        {
			// All radio buttons sit in the form's one container, so at most one is checked. If
			// none is checked, NewLanguage keeps its previous value.
			if (GermanRadioButton.Checked) {
				CallaVanProg.AppMainForm.NewLanguage = "de";
			} else if (EnglishRadioButton.Checked) {
				CallaVanProg.AppMainForm.NewLanguage = "en";
			} else if (SpanishRadioButton.Checked) {
                CallaVanProg.AppMainForm.NewLanguage = "es";
            } else if (FrenchRadioButton.Checked) {
                CallaVanProg.AppMainForm.NewLanguage = "fr";
            } else if (ItalianRadioButton.Checked) {
                CallaVanProg.AppMainForm.NewLanguage = "it";
            } else if (PortugueseRadioButton.Checked) {
                CallaVanProg.AppMainForm.NewLanguage = "pt-BR";
            } else if (JapaneseRadioButton.Checked) {
                CallaVanProg.AppMainForm.NewLanguage = "ja";
            } else if (SimplifiedChineseRadioButton.Checked) {
                CallaVanProg.AppMainForm.NewLanguage = "zh-CHS";
            } else if (TraditionalChineseRadioButton.Checked) {
                CallaVanProg.AppMainForm.NewLanguage = "zh-CHT";
            }
            // The choice reaches the caller only through NewLanguage, because this button sets no
            // DialogResult.
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not from a finalizer.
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
        private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanguageForm));
			this.EnglishRadioButton = new System.Windows.Forms.RadioButton();
			this.SpanishRadioButton = new System.Windows.Forms.RadioButton();
			this.FrenchRadioButton = new System.Windows.Forms.RadioButton();
			this.ItalianRadioButton = new System.Windows.Forms.RadioButton();
			this.PortugueseRadioButton = new System.Windows.Forms.RadioButton();
			this.JapaneseRadioButton = new System.Windows.Forms.RadioButton();
			this.SimplifiedChineseRadioButton = new System.Windows.Forms.RadioButton();
			this.TraditionalChineseRadioButton = new System.Windows.Forms.RadioButton();
			this.OkButton = new System.Windows.Forms.Button();
			this._CancelButton = new System.Windows.Forms.Button();
			this.HelpProvider = new System.Windows.Forms.HelpProvider();
			this.GermanRadioButton = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// EnglishRadioButton
			// 
			resources.ApplyResources(this.EnglishRadioButton, "EnglishRadioButton");
			this.EnglishRadioButton.Name = "EnglishRadioButton";
			this.HelpProvider.SetShowHelp(this.EnglishRadioButton, ((bool)(resources.GetObject("EnglishRadioButton.ShowHelp"))));
			this.EnglishRadioButton.TabStop = true;
			this.EnglishRadioButton.UseVisualStyleBackColor = true;
			// 
			// SpanishRadioButton
			// 
			resources.ApplyResources(this.SpanishRadioButton, "SpanishRadioButton");
			this.SpanishRadioButton.Name = "SpanishRadioButton";
			this.HelpProvider.SetShowHelp(this.SpanishRadioButton, ((bool)(resources.GetObject("SpanishRadioButton.ShowHelp"))));
			this.SpanishRadioButton.TabStop = true;
			this.SpanishRadioButton.UseVisualStyleBackColor = true;
			// 
			// FrenchRadioButton
			// 
			resources.ApplyResources(this.FrenchRadioButton, "FrenchRadioButton");
			this.FrenchRadioButton.Name = "FrenchRadioButton";
			this.HelpProvider.SetShowHelp(this.FrenchRadioButton, ((bool)(resources.GetObject("FrenchRadioButton.ShowHelp"))));
			this.FrenchRadioButton.TabStop = true;
			this.FrenchRadioButton.UseVisualStyleBackColor = true;
			// 
			// ItalianRadioButton
			// 
			resources.ApplyResources(this.ItalianRadioButton, "ItalianRadioButton");
			this.ItalianRadioButton.Name = "ItalianRadioButton";
			this.HelpProvider.SetShowHelp(this.ItalianRadioButton, ((bool)(resources.GetObject("ItalianRadioButton.ShowHelp"))));
			this.ItalianRadioButton.TabStop = true;
			this.ItalianRadioButton.UseVisualStyleBackColor = true;
			// 
			// PortugueseRadioButton
			// 
			resources.ApplyResources(this.PortugueseRadioButton, "PortugueseRadioButton");
			this.PortugueseRadioButton.Name = "PortugueseRadioButton";
			this.HelpProvider.SetShowHelp(this.PortugueseRadioButton, ((bool)(resources.GetObject("PortugueseRadioButton.ShowHelp"))));
			this.PortugueseRadioButton.TabStop = true;
			this.PortugueseRadioButton.UseVisualStyleBackColor = true;
			// 
			// JapaneseRadioButton
			// 
			resources.ApplyResources(this.JapaneseRadioButton, "JapaneseRadioButton");
			this.JapaneseRadioButton.Name = "JapaneseRadioButton";
			this.HelpProvider.SetShowHelp(this.JapaneseRadioButton, ((bool)(resources.GetObject("JapaneseRadioButton.ShowHelp"))));
			this.JapaneseRadioButton.TabStop = true;
			this.JapaneseRadioButton.UseVisualStyleBackColor = true;
			// 
			// SimplifiedChineseRadioButton
			// 
			resources.ApplyResources(this.SimplifiedChineseRadioButton, "SimplifiedChineseRadioButton");
			this.SimplifiedChineseRadioButton.Name = "SimplifiedChineseRadioButton";
			this.HelpProvider.SetShowHelp(this.SimplifiedChineseRadioButton, ((bool)(resources.GetObject("SimplifiedChineseRadioButton.ShowHelp"))));
			this.SimplifiedChineseRadioButton.TabStop = true;
			this.SimplifiedChineseRadioButton.UseVisualStyleBackColor = true;
			// 
			// TraditionalChineseRadioButton
			// 
			resources.ApplyResources(this.TraditionalChineseRadioButton, "TraditionalChineseRadioButton");
			this.TraditionalChineseRadioButton.Name = "TraditionalChineseRadioButton";
			this.HelpProvider.SetShowHelp(this.TraditionalChineseRadioButton, ((bool)(resources.GetObject("TraditionalChineseRadioButton.ShowHelp"))));
			this.TraditionalChineseRadioButton.TabStop = true;
			this.TraditionalChineseRadioButton.UseVisualStyleBackColor = true;
			// 
			// OkButton
			// 
			resources.ApplyResources(this.OkButton, "OkButton");
			this.OkButton.Name = "OkButton";
			this.HelpProvider.SetShowHelp(this.OkButton, ((bool)(resources.GetObject("OkButton.ShowHelp"))));
			this.OkButton.UseVisualStyleBackColor = true;
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// _CancelButton
			// 
			this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._CancelButton, "_CancelButton");
			this._CancelButton.Name = "_CancelButton";
			this.HelpProvider.SetShowHelp(this._CancelButton, ((bool)(resources.GetObject("_CancelButton.ShowHelp"))));
			this._CancelButton.UseVisualStyleBackColor = true;
			this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
			// 
			// HelpProvider
			// 
			resources.ApplyResources(this.HelpProvider, "HelpProvider");
			// 
			// GermanRadioButton
			// 
			resources.ApplyResources(this.GermanRadioButton, "GermanRadioButton");
			this.GermanRadioButton.Name = "GermanRadioButton";
			this.HelpProvider.SetShowHelp(this.GermanRadioButton, ((bool)(resources.GetObject("GermanRadioButton.ShowHelp"))));
			this.GermanRadioButton.TabStop = true;
			this.GermanRadioButton.UseVisualStyleBackColor = true;
			// 
			// LanguageForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ControlBox = false;
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.TraditionalChineseRadioButton);
			this.Controls.Add(this.SimplifiedChineseRadioButton);
			this.Controls.Add(this.JapaneseRadioButton);
			this.Controls.Add(this.PortugueseRadioButton);
			this.Controls.Add(this.ItalianRadioButton);
			this.Controls.Add(this.FrenchRadioButton);
			this.Controls.Add(this.SpanishRadioButton);
			this.Controls.Add(this.EnglishRadioButton);
			this.Controls.Add(this.GermanRadioButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.HelpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "LanguageForm";
			this.HelpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.LanguageForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
        }
        #endregion
    }
}
