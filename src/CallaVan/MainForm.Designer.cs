namespace CallaVan
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Designer-generated controls for MainForm.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TextBox DecryptDestinationTextBox;
        private Label DecryptDestinationLabel;
        private Button DecryptDestinationBrowseButton;
        private Button DecryptShowResultsButton;
        private Button DecryptButton;
        private Button DecryptExitButton;
        private Label ResultsLabel;
        private TextBox ResultsTextBox;
        private MenuStrip MenuStrip;
        private ToolStripMenuItem OptionsToolStripMenuItem;
        private ToolStripMenuItem CopyAllFilesToolStripMenuItem;
        private ToolStripMenuItem HelpToolStripMenuItem;
        private ToolStripMenuItem ViewHelpToolStripMenuItem;
        private ToolStripMenuItem AboutToolStripMenuItem;
        private ToolStripMenuItem CopyEncryptedFilesOnlyToolStripMenuItem;
        private ToolStripSeparator ToolStripOptionMenuSeparator2;
        private ToolStripMenuItem PromptBeforeOverwriteToolStripMenuItem;
        private ToolStripMenuItem SkipOnOverwriteToolStripMenuItem;
        private ToolStripMenuItem AlwaysOverwriteToolStripMenuItem;
        private ToolStripSeparator ToolStripOptionMenuSeparator3;
        private ToolStripMenuItem LanguageToolStripMenuItem;
        private HelpProvider HelpProvider;
        private CheckBox DecryptSubdirectoriesCheckBox;
        private Button DecryptSourceBrowseButton;
        private Label DecryptSourceLabel;
        private TextBox DecryptSourceTextBox;
        private RadioButton DecryptFilesRadioButton;
        private RadioButton DecryptFoldersRadioButton;
        private Label SourceAndDestinationFilesLabel;
        private ProgressBar FileProgressBar;
        private Label FilesCopiedLabel;
        private Button DecryptLoadKeysButton;
        private PictureBox DecryptLogoPictureBox;
        private Panel BackgroundPanel;
        private TabControl EncryptDecryptTabControl;
        private TabPage DecryptTabPage;
        private TabPage EncryptTabPage;
        private ToolStripMenuItem DeleteOriginalFileAfterCopyToolStripMenuItem;
        private Button EncryptSourceBrowseButton;
        private Button EncryptShowResultsButton;
        private Button EncryptExitButton;
        private Button EncryptDestinationBrowseButton;
        private Label EncryptSourceLabel;
        private Button EncryptButton;
        private TextBox EncryptSourceTextBox;
        private Label EncryptDestinationLabel;
        private CheckBox EncryptSubdirectoriesCheckBox;
        private TextBox EncryptDestinationTextBox;
        private RadioButton EncryptFoldersRadioButton;
        private RadioButton EncryptFilesRadioButton;
        private PictureBox EncryptLogoPictureBox;
        private Button EncryptPasswordButton;
        private ToolStripSeparator ToolStripOptionMenuSeparator1;

        /// <summary>
        /// Path to the help file.
        /// </summary>
        public static string HelpFileName;

        /// <summary>
        /// True if designed for Administrator version.
        /// </summary>
        public bool AdministratorVersion;

        /// <summary>
        /// True if the detailed results are being currently displayed.
        /// </summary>
        private bool ResultsShown;

        /// <summary>
        /// True if the destination text box was typed into.
        /// </summary>
        private bool DestTextWasTyped;

        /// <summary>
        /// Maximum bytes for copying the current file, for updating the progress bar.
        /// </summary>
        private long ProgressMaximumBytes;

        /// <summary>
        /// GUI language.
        /// </summary>
        public string GuiLanguage;

        /// <summary>
        /// New GUI language.
        /// </summary>
        public string NewLanguage;

        /// <summary>
        /// Original text for decrypt button.
        /// </summary>
        private string DecryptButtonText;

        /// <summary>
        /// Original text for encrypt button.
        /// </summary>
        private string EncryptButtonText;

        /// <summary>
        /// Original text for decryption keys button.
        /// </summary>
        private string DecryptKeysButtonText;

        /// <summary>
        /// Original text for encryption password button.
        /// </summary>
        private string PasswordButtonText;


        /// <summary>
        /// Initialize all components.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.DecryptDestinationTextBox = new System.Windows.Forms.TextBox();
            this.DecryptDestinationLabel = new System.Windows.Forms.Label();
            this.DecryptDestinationBrowseButton = new System.Windows.Forms.Button();
            this.DecryptShowResultsButton = new System.Windows.Forms.Button();
            this.DecryptButton = new System.Windows.Forms.Button();
            this.DecryptExitButton = new System.Windows.Forms.Button();
            this.ResultsLabel = new System.Windows.Forms.Label();
            this.ResultsTextBox = new System.Windows.Forms.TextBox();
            this.MenuStrip = new System.Windows.Forms.MenuStrip();
            this.OptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyAllFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyEncryptedFilesOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripOptionMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.DeleteOriginalFileAfterCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripOptionMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.PromptBeforeOverwriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SkipOnOverwriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AlwaysOverwriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripOptionMenuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.LanguageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpProvider = new System.Windows.Forms.HelpProvider();
            this.DecryptSubdirectoriesCheckBox = new System.Windows.Forms.CheckBox();
            this.DecryptSourceBrowseButton = new System.Windows.Forms.Button();
            this.DecryptSourceLabel = new System.Windows.Forms.Label();
            this.DecryptSourceTextBox = new System.Windows.Forms.TextBox();
            this.DecryptFilesRadioButton = new System.Windows.Forms.RadioButton();
            this.DecryptFoldersRadioButton = new System.Windows.Forms.RadioButton();
            this.SourceAndDestinationFilesLabel = new System.Windows.Forms.Label();
            this.FileProgressBar = new System.Windows.Forms.ProgressBar();
            this.FilesCopiedLabel = new System.Windows.Forms.Label();
            this.DecryptLoadKeysButton = new System.Windows.Forms.Button();
            this.DecryptLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.BackgroundPanel = new System.Windows.Forms.Panel();
            this.EncryptDecryptTabControl = new System.Windows.Forms.TabControl();
            this.DecryptTabPage = new System.Windows.Forms.TabPage();
            this.EncryptTabPage = new System.Windows.Forms.TabPage();
            this.EncryptPasswordButton = new System.Windows.Forms.Button();
            this.EncryptSourceBrowseButton = new System.Windows.Forms.Button();
            this.EncryptShowResultsButton = new System.Windows.Forms.Button();
            this.EncryptExitButton = new System.Windows.Forms.Button();
            this.EncryptDestinationBrowseButton = new System.Windows.Forms.Button();
            this.EncryptSourceLabel = new System.Windows.Forms.Label();
            this.EncryptButton = new System.Windows.Forms.Button();
            this.EncryptSourceTextBox = new System.Windows.Forms.TextBox();
            this.EncryptDestinationLabel = new System.Windows.Forms.Label();
            this.EncryptSubdirectoriesCheckBox = new System.Windows.Forms.CheckBox();
            this.EncryptDestinationTextBox = new System.Windows.Forms.TextBox();
            this.EncryptFoldersRadioButton = new System.Windows.Forms.RadioButton();
            this.EncryptFilesRadioButton = new System.Windows.Forms.RadioButton();
            this.EncryptLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.MenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DecryptLogoPictureBox)).BeginInit();
            this.BackgroundPanel.SuspendLayout();
            this.EncryptDecryptTabControl.SuspendLayout();
            this.DecryptTabPage.SuspendLayout();
            this.EncryptTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EncryptLogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // DecryptDestinationTextBox
            // 
            resources.ApplyResources(this.DecryptDestinationTextBox, "DecryptDestinationTextBox");
            this.HelpProvider.SetHelpKeyword(this.DecryptDestinationTextBox, resources.GetString("DecryptDestinationTextBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptDestinationTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptDestinationTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptDestinationTextBox, resources.GetString("DecryptDestinationTextBox.HelpString"));
            this.DecryptDestinationTextBox.Name = "DecryptDestinationTextBox";
            this.HelpProvider.SetShowHelp(this.DecryptDestinationTextBox, ((bool)(resources.GetObject("DecryptDestinationTextBox.ShowHelp"))));
            this.DecryptDestinationTextBox.TextChanged += new System.EventHandler(this.DecryptDestinationTextBox_TextChanged);
            this.DecryptDestinationTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DecryptDestinationTextBox_KeyPress);
            // 
            // DecryptDestinationLabel
            // 
            resources.ApplyResources(this.DecryptDestinationLabel, "DecryptDestinationLabel");
            this.DecryptDestinationLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.DecryptDestinationLabel, resources.GetString("DecryptDestinationLabel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptDestinationLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptDestinationLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptDestinationLabel, resources.GetString("DecryptDestinationLabel.HelpString"));
            this.DecryptDestinationLabel.Name = "DecryptDestinationLabel";
            this.HelpProvider.SetShowHelp(this.DecryptDestinationLabel, ((bool)(resources.GetObject("DecryptDestinationLabel.ShowHelp"))));
            // 
            // DecryptDestinationBrowseButton
            // 
            resources.ApplyResources(this.DecryptDestinationBrowseButton, "DecryptDestinationBrowseButton");
            this.HelpProvider.SetHelpKeyword(this.DecryptDestinationBrowseButton, resources.GetString("DecryptDestinationBrowseButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptDestinationBrowseButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptDestinationBrowseButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptDestinationBrowseButton, resources.GetString("DecryptDestinationBrowseButton.HelpString"));
            this.DecryptDestinationBrowseButton.Name = "DecryptDestinationBrowseButton";
            this.HelpProvider.SetShowHelp(this.DecryptDestinationBrowseButton, ((bool)(resources.GetObject("DecryptDestinationBrowseButton.ShowHelp"))));
            this.DecryptDestinationBrowseButton.UseVisualStyleBackColor = true;
            this.DecryptDestinationBrowseButton.Click += new System.EventHandler(this.DecryptDestinationBrowseButton_Click);
            // 
            // DecryptShowResultsButton
            // 
            resources.ApplyResources(this.DecryptShowResultsButton, "DecryptShowResultsButton");
            this.HelpProvider.SetHelpKeyword(this.DecryptShowResultsButton, resources.GetString("DecryptShowResultsButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptShowResultsButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptShowResultsButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptShowResultsButton, resources.GetString("DecryptShowResultsButton.HelpString"));
            this.DecryptShowResultsButton.Name = "DecryptShowResultsButton";
            this.HelpProvider.SetShowHelp(this.DecryptShowResultsButton, ((bool)(resources.GetObject("DecryptShowResultsButton.ShowHelp"))));
            this.DecryptShowResultsButton.UseVisualStyleBackColor = true;
            this.DecryptShowResultsButton.Click += new System.EventHandler(this.ShowResultsButton_Click);
            // 
            // DecryptButton
            // 
            resources.ApplyResources(this.DecryptButton, "DecryptButton");
            this.HelpProvider.SetHelpKeyword(this.DecryptButton, resources.GetString("DecryptButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptButton, resources.GetString("DecryptButton.HelpString"));
            this.DecryptButton.Name = "DecryptButton";
            this.HelpProvider.SetShowHelp(this.DecryptButton, ((bool)(resources.GetObject("DecryptButton.ShowHelp"))));
            this.DecryptButton.UseVisualStyleBackColor = true;
            this.DecryptButton.Click += new System.EventHandler(this.DecryptButton_Click);
            // 
            // DecryptExitButton
            // 
            resources.ApplyResources(this.DecryptExitButton, "DecryptExitButton");
            this.HelpProvider.SetHelpKeyword(this.DecryptExitButton, resources.GetString("DecryptExitButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptExitButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptExitButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptExitButton, resources.GetString("DecryptExitButton.HelpString"));
            this.DecryptExitButton.Name = "DecryptExitButton";
            this.HelpProvider.SetShowHelp(this.DecryptExitButton, ((bool)(resources.GetObject("DecryptExitButton.ShowHelp"))));
            this.DecryptExitButton.UseVisualStyleBackColor = true;
            this.DecryptExitButton.Click += new System.EventHandler(this.ExitButton_Click);
            // 
            // ResultsLabel
            // 
            resources.ApplyResources(this.ResultsLabel, "ResultsLabel");
            this.ResultsLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.ResultsLabel, resources.GetString("ResultsLabel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.ResultsLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("ResultsLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.ResultsLabel, resources.GetString("ResultsLabel.HelpString"));
            this.ResultsLabel.Name = "ResultsLabel";
            this.HelpProvider.SetShowHelp(this.ResultsLabel, ((bool)(resources.GetObject("ResultsLabel.ShowHelp"))));
            // 
            // ResultsTextBox
            // 
            resources.ApplyResources(this.ResultsTextBox, "ResultsTextBox");
            this.ResultsTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.HelpProvider.SetHelpKeyword(this.ResultsTextBox, resources.GetString("ResultsTextBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.ResultsTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("ResultsTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.ResultsTextBox, resources.GetString("ResultsTextBox.HelpString"));
            this.ResultsTextBox.Name = "ResultsTextBox";
            this.ResultsTextBox.ReadOnly = true;
            this.HelpProvider.SetShowHelp(this.ResultsTextBox, ((bool)(resources.GetObject("ResultsTextBox.ShowHelp"))));
            // 
            // MenuStrip
            // 
            resources.ApplyResources(this.MenuStrip, "MenuStrip");
            this.HelpProvider.SetHelpKeyword(this.MenuStrip, resources.GetString("MenuStrip.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.MenuStrip, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("MenuStrip.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.MenuStrip, resources.GetString("MenuStrip.HelpString"));
            this.MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OptionsToolStripMenuItem,
            this.HelpToolStripMenuItem});
            this.MenuStrip.Name = "MenuStrip";
            this.HelpProvider.SetShowHelp(this.MenuStrip, ((bool)(resources.GetObject("MenuStrip.ShowHelp"))));
            // 
            // OptionsToolStripMenuItem
            // 
            resources.ApplyResources(this.OptionsToolStripMenuItem, "OptionsToolStripMenuItem");
            this.OptionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CopyAllFilesToolStripMenuItem,
            this.CopyEncryptedFilesOnlyToolStripMenuItem,
            this.ToolStripOptionMenuSeparator1,
            this.DeleteOriginalFileAfterCopyToolStripMenuItem,
            this.ToolStripOptionMenuSeparator2,
            this.PromptBeforeOverwriteToolStripMenuItem,
            this.SkipOnOverwriteToolStripMenuItem,
            this.AlwaysOverwriteToolStripMenuItem,
            this.ToolStripOptionMenuSeparator3,
            this.LanguageToolStripMenuItem});
            this.OptionsToolStripMenuItem.Name = "OptionsToolStripMenuItem";
            // 
            // CopyAllFilesToolStripMenuItem
            // 
            resources.ApplyResources(this.CopyAllFilesToolStripMenuItem, "CopyAllFilesToolStripMenuItem");
            this.CopyAllFilesToolStripMenuItem.Name = "CopyAllFilesToolStripMenuItem";
            this.CopyAllFilesToolStripMenuItem.Click += new System.EventHandler(this.CopyAllFilesToolStripMenuItem_Click);
            // 
            // CopyEncryptedFilesOnlyToolStripMenuItem
            // 
            resources.ApplyResources(this.CopyEncryptedFilesOnlyToolStripMenuItem, "CopyEncryptedFilesOnlyToolStripMenuItem");
            this.CopyEncryptedFilesOnlyToolStripMenuItem.Name = "CopyEncryptedFilesOnlyToolStripMenuItem";
            this.CopyEncryptedFilesOnlyToolStripMenuItem.Click += new System.EventHandler(this.CopyEncryptedFilesOnlyToolStripMenuItem_Click);
            // 
            // ToolStripOptionMenuSeparator1
            // 
            resources.ApplyResources(this.ToolStripOptionMenuSeparator1, "ToolStripOptionMenuSeparator1");
            this.ToolStripOptionMenuSeparator1.Name = "ToolStripOptionMenuSeparator1";
            // 
            // DeleteOriginalFileAfterCopyToolStripMenuItem
            // 
            resources.ApplyResources(this.DeleteOriginalFileAfterCopyToolStripMenuItem, "DeleteOriginalFileAfterCopyToolStripMenuItem");
            this.DeleteOriginalFileAfterCopyToolStripMenuItem.Name = "DeleteOriginalFileAfterCopyToolStripMenuItem";
            this.DeleteOriginalFileAfterCopyToolStripMenuItem.Click += new System.EventHandler(this.DeleteOriginalFileAfterCopyToolStripMenuItem_Click);
            // 
            // ToolStripOptionMenuSeparator2
            // 
            resources.ApplyResources(this.ToolStripOptionMenuSeparator2, "ToolStripOptionMenuSeparator2");
            this.ToolStripOptionMenuSeparator2.Name = "ToolStripOptionMenuSeparator2";
            // 
            // PromptBeforeOverwriteToolStripMenuItem
            // 
            resources.ApplyResources(this.PromptBeforeOverwriteToolStripMenuItem, "PromptBeforeOverwriteToolStripMenuItem");
            this.PromptBeforeOverwriteToolStripMenuItem.Name = "PromptBeforeOverwriteToolStripMenuItem";
            this.PromptBeforeOverwriteToolStripMenuItem.Click += new System.EventHandler(this.PromptBeforeOverwriteToolStripMenuItem_Click);
            // 
            // SkipOnOverwriteToolStripMenuItem
            // 
            resources.ApplyResources(this.SkipOnOverwriteToolStripMenuItem, "SkipOnOverwriteToolStripMenuItem");
            this.SkipOnOverwriteToolStripMenuItem.Name = "SkipOnOverwriteToolStripMenuItem";
            this.SkipOnOverwriteToolStripMenuItem.Click += new System.EventHandler(this.SkipOnOverwriteToolStripMenuItem_Click);
            // 
            // AlwaysOverwriteToolStripMenuItem
            // 
            resources.ApplyResources(this.AlwaysOverwriteToolStripMenuItem, "AlwaysOverwriteToolStripMenuItem");
            this.AlwaysOverwriteToolStripMenuItem.Name = "AlwaysOverwriteToolStripMenuItem";
            this.AlwaysOverwriteToolStripMenuItem.Click += new System.EventHandler(this.AlwaysOverwriteToolStripMenuItem_Click);
            // 
            // ToolStripOptionMenuSeparator3
            // 
            resources.ApplyResources(this.ToolStripOptionMenuSeparator3, "ToolStripOptionMenuSeparator3");
            this.ToolStripOptionMenuSeparator3.Name = "ToolStripOptionMenuSeparator3";
            // 
            // LanguageToolStripMenuItem
            // 
            resources.ApplyResources(this.LanguageToolStripMenuItem, "LanguageToolStripMenuItem");
            this.LanguageToolStripMenuItem.Name = "LanguageToolStripMenuItem";
            this.LanguageToolStripMenuItem.Click += new System.EventHandler(this.LanguageToolStripMenuItem_Click);
            // 
            // HelpToolStripMenuItem
            // 
            resources.ApplyResources(this.HelpToolStripMenuItem, "HelpToolStripMenuItem");
            this.HelpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ViewHelpToolStripMenuItem,
            this.AboutToolStripMenuItem});
            this.HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
            // 
            // ViewHelpToolStripMenuItem
            // 
            resources.ApplyResources(this.ViewHelpToolStripMenuItem, "ViewHelpToolStripMenuItem");
            this.ViewHelpToolStripMenuItem.Name = "ViewHelpToolStripMenuItem";
            this.ViewHelpToolStripMenuItem.Click += new System.EventHandler(this.ViewHelpToolStripMenuItem_Click);
            // 
            // AboutToolStripMenuItem
            // 
            resources.ApplyResources(this.AboutToolStripMenuItem, "AboutToolStripMenuItem");
            this.AboutToolStripMenuItem.Name = "AboutToolStripMenuItem";
            this.AboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
            // 
            // HelpProvider
            // 
            resources.ApplyResources(this.HelpProvider, "HelpProvider");
            // 
            // DecryptSubdirectoriesCheckBox
            // 
            resources.ApplyResources(this.DecryptSubdirectoriesCheckBox, "DecryptSubdirectoriesCheckBox");
            this.DecryptSubdirectoriesCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.DecryptSubdirectoriesCheckBox, resources.GetString("DecryptSubdirectoriesCheckBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptSubdirectoriesCheckBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptSubdirectoriesCheckBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptSubdirectoriesCheckBox, resources.GetString("DecryptSubdirectoriesCheckBox.HelpString"));
            this.DecryptSubdirectoriesCheckBox.Name = "DecryptSubdirectoriesCheckBox";
            this.HelpProvider.SetShowHelp(this.DecryptSubdirectoriesCheckBox, ((bool)(resources.GetObject("DecryptSubdirectoriesCheckBox.ShowHelp"))));
            this.DecryptSubdirectoriesCheckBox.UseVisualStyleBackColor = false;
            // 
            // DecryptSourceBrowseButton
            // 
            resources.ApplyResources(this.DecryptSourceBrowseButton, "DecryptSourceBrowseButton");
            this.HelpProvider.SetHelpKeyword(this.DecryptSourceBrowseButton, resources.GetString("DecryptSourceBrowseButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptSourceBrowseButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptSourceBrowseButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptSourceBrowseButton, resources.GetString("DecryptSourceBrowseButton.HelpString"));
            this.DecryptSourceBrowseButton.Name = "DecryptSourceBrowseButton";
            this.HelpProvider.SetShowHelp(this.DecryptSourceBrowseButton, ((bool)(resources.GetObject("DecryptSourceBrowseButton.ShowHelp"))));
            this.DecryptSourceBrowseButton.UseVisualStyleBackColor = true;
            this.DecryptSourceBrowseButton.Click += new System.EventHandler(this.DecryptSourceBrowseButton_Click);
            // 
            // DecryptSourceLabel
            // 
            resources.ApplyResources(this.DecryptSourceLabel, "DecryptSourceLabel");
            this.DecryptSourceLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.DecryptSourceLabel, resources.GetString("DecryptSourceLabel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptSourceLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptSourceLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptSourceLabel, resources.GetString("DecryptSourceLabel.HelpString"));
            this.DecryptSourceLabel.Name = "DecryptSourceLabel";
            this.HelpProvider.SetShowHelp(this.DecryptSourceLabel, ((bool)(resources.GetObject("DecryptSourceLabel.ShowHelp"))));
            // 
            // DecryptSourceTextBox
            // 
            resources.ApplyResources(this.DecryptSourceTextBox, "DecryptSourceTextBox");
            this.HelpProvider.SetHelpKeyword(this.DecryptSourceTextBox, resources.GetString("DecryptSourceTextBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptSourceTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptSourceTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptSourceTextBox, resources.GetString("DecryptSourceTextBox.HelpString"));
            this.DecryptSourceTextBox.Name = "DecryptSourceTextBox";
            this.HelpProvider.SetShowHelp(this.DecryptSourceTextBox, ((bool)(resources.GetObject("DecryptSourceTextBox.ShowHelp"))));
            this.DecryptSourceTextBox.TextChanged += new System.EventHandler(this.DecryptSourceTextBox_TextChanged);
            // 
            // DecryptFilesRadioButton
            // 
            resources.ApplyResources(this.DecryptFilesRadioButton, "DecryptFilesRadioButton");
            this.DecryptFilesRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.DecryptFilesRadioButton.Checked = true;
            this.HelpProvider.SetHelpKeyword(this.DecryptFilesRadioButton, resources.GetString("DecryptFilesRadioButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptFilesRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptFilesRadioButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptFilesRadioButton, resources.GetString("DecryptFilesRadioButton.HelpString"));
            this.DecryptFilesRadioButton.Name = "DecryptFilesRadioButton";
            this.HelpProvider.SetShowHelp(this.DecryptFilesRadioButton, ((bool)(resources.GetObject("DecryptFilesRadioButton.ShowHelp"))));
            this.DecryptFilesRadioButton.TabStop = true;
            this.DecryptFilesRadioButton.UseVisualStyleBackColor = false;
            this.DecryptFilesRadioButton.CheckedChanged += new System.EventHandler(this.DecryptFilesRadioButton_CheckedChanged);
            // 
            // DecryptFoldersRadioButton
            // 
            resources.ApplyResources(this.DecryptFoldersRadioButton, "DecryptFoldersRadioButton");
            this.DecryptFoldersRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.DecryptFoldersRadioButton, resources.GetString("DecryptFoldersRadioButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptFoldersRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptFoldersRadioButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptFoldersRadioButton, resources.GetString("DecryptFoldersRadioButton.HelpString"));
            this.DecryptFoldersRadioButton.Name = "DecryptFoldersRadioButton";
            this.HelpProvider.SetShowHelp(this.DecryptFoldersRadioButton, ((bool)(resources.GetObject("DecryptFoldersRadioButton.ShowHelp"))));
            this.DecryptFoldersRadioButton.UseVisualStyleBackColor = false;
            // 
            // SourceAndDestinationFilesLabel
            // 
            resources.ApplyResources(this.SourceAndDestinationFilesLabel, "SourceAndDestinationFilesLabel");
            this.SourceAndDestinationFilesLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.SourceAndDestinationFilesLabel, resources.GetString("SourceAndDestinationFilesLabel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.SourceAndDestinationFilesLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("SourceAndDestinationFilesLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.SourceAndDestinationFilesLabel, resources.GetString("SourceAndDestinationFilesLabel.HelpString"));
            this.SourceAndDestinationFilesLabel.Name = "SourceAndDestinationFilesLabel";
            this.HelpProvider.SetShowHelp(this.SourceAndDestinationFilesLabel, ((bool)(resources.GetObject("SourceAndDestinationFilesLabel.ShowHelp"))));
            // 
            // FileProgressBar
            // 
            resources.ApplyResources(this.FileProgressBar, "FileProgressBar");
            this.HelpProvider.SetHelpKeyword(this.FileProgressBar, resources.GetString("FileProgressBar.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.FileProgressBar, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("FileProgressBar.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.FileProgressBar, resources.GetString("FileProgressBar.HelpString"));
            this.FileProgressBar.Name = "FileProgressBar";
            this.HelpProvider.SetShowHelp(this.FileProgressBar, ((bool)(resources.GetObject("FileProgressBar.ShowHelp"))));
            // 
            // FilesCopiedLabel
            // 
            resources.ApplyResources(this.FilesCopiedLabel, "FilesCopiedLabel");
            this.FilesCopiedLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.FilesCopiedLabel, resources.GetString("FilesCopiedLabel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.FilesCopiedLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("FilesCopiedLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.FilesCopiedLabel, resources.GetString("FilesCopiedLabel.HelpString"));
            this.FilesCopiedLabel.Name = "FilesCopiedLabel";
            this.HelpProvider.SetShowHelp(this.FilesCopiedLabel, ((bool)(resources.GetObject("FilesCopiedLabel.ShowHelp"))));
            // 
            // DecryptLoadKeysButton
            // 
            resources.ApplyResources(this.DecryptLoadKeysButton, "DecryptLoadKeysButton");
            this.HelpProvider.SetHelpKeyword(this.DecryptLoadKeysButton, resources.GetString("DecryptLoadKeysButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptLoadKeysButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptLoadKeysButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptLoadKeysButton, resources.GetString("DecryptLoadKeysButton.HelpString"));
            this.DecryptLoadKeysButton.Name = "DecryptLoadKeysButton";
            this.HelpProvider.SetShowHelp(this.DecryptLoadKeysButton, ((bool)(resources.GetObject("DecryptLoadKeysButton.ShowHelp"))));
            this.DecryptLoadKeysButton.UseVisualStyleBackColor = true;
            this.DecryptLoadKeysButton.Click += new System.EventHandler(this.LoadKeysButton_Click);
            // 
            // DecryptLogoPictureBox
            // 
            resources.ApplyResources(this.DecryptLogoPictureBox, "DecryptLogoPictureBox");
            this.DecryptLogoPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.DecryptLogoPictureBox, resources.GetString("DecryptLogoPictureBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptLogoPictureBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptLogoPictureBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptLogoPictureBox, resources.GetString("DecryptLogoPictureBox.HelpString"));
            this.DecryptLogoPictureBox.Name = "DecryptLogoPictureBox";
            this.HelpProvider.SetShowHelp(this.DecryptLogoPictureBox, ((bool)(resources.GetObject("DecryptLogoPictureBox.ShowHelp"))));
            this.DecryptLogoPictureBox.TabStop = false;
            // 
            // BackgroundPanel
            // 
            resources.ApplyResources(this.BackgroundPanel, "BackgroundPanel");
            this.BackgroundPanel.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundPanel.Controls.Add(this.EncryptDecryptTabControl);
            this.BackgroundPanel.Controls.Add(this.FileProgressBar);
            this.BackgroundPanel.Controls.Add(this.FilesCopiedLabel);
            this.BackgroundPanel.Controls.Add(this.SourceAndDestinationFilesLabel);
            this.HelpProvider.SetHelpKeyword(this.BackgroundPanel, resources.GetString("BackgroundPanel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.BackgroundPanel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("BackgroundPanel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.BackgroundPanel, resources.GetString("BackgroundPanel.HelpString"));
            this.BackgroundPanel.Name = "BackgroundPanel";
            this.HelpProvider.SetShowHelp(this.BackgroundPanel, ((bool)(resources.GetObject("BackgroundPanel.ShowHelp"))));
            // 
            // EncryptDecryptTabControl
            // 
            resources.ApplyResources(this.EncryptDecryptTabControl, "EncryptDecryptTabControl");
            this.EncryptDecryptTabControl.Controls.Add(this.DecryptTabPage);
            this.EncryptDecryptTabControl.Controls.Add(this.EncryptTabPage);
            this.HelpProvider.SetHelpKeyword(this.EncryptDecryptTabControl, resources.GetString("EncryptDecryptTabControl.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptDecryptTabControl, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptDecryptTabControl.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptDecryptTabControl, resources.GetString("EncryptDecryptTabControl.HelpString"));
            this.EncryptDecryptTabControl.Name = "EncryptDecryptTabControl";
            this.EncryptDecryptTabControl.SelectedIndex = 0;
            this.HelpProvider.SetShowHelp(this.EncryptDecryptTabControl, ((bool)(resources.GetObject("EncryptDecryptTabControl.ShowHelp"))));
            this.EncryptDecryptTabControl.SelectedIndexChanged += new System.EventHandler(this.EncryptDecryptTabControl_SelectedIndexChanged);
            // 
            // DecryptTabPage
            // 
            resources.ApplyResources(this.DecryptTabPage, "DecryptTabPage");
            this.DecryptTabPage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.DecryptTabPage.Controls.Add(this.DecryptFilesRadioButton);
            this.DecryptTabPage.Controls.Add(this.DecryptSourceBrowseButton);
            this.DecryptTabPage.Controls.Add(this.DecryptLogoPictureBox);
            this.DecryptTabPage.Controls.Add(this.DecryptShowResultsButton);
            this.DecryptTabPage.Controls.Add(this.DecryptFoldersRadioButton);
            this.DecryptTabPage.Controls.Add(this.DecryptExitButton);
            this.DecryptTabPage.Controls.Add(this.DecryptDestinationBrowseButton);
            this.DecryptTabPage.Controls.Add(this.DecryptLoadKeysButton);
            this.DecryptTabPage.Controls.Add(this.DecryptSourceLabel);
            this.DecryptTabPage.Controls.Add(this.DecryptButton);
            this.DecryptTabPage.Controls.Add(this.DecryptSourceTextBox);
            this.DecryptTabPage.Controls.Add(this.DecryptDestinationLabel);
            this.DecryptTabPage.Controls.Add(this.DecryptSubdirectoriesCheckBox);
            this.DecryptTabPage.Controls.Add(this.DecryptDestinationTextBox);
            this.HelpProvider.SetHelpKeyword(this.DecryptTabPage, resources.GetString("DecryptTabPage.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.DecryptTabPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("DecryptTabPage.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.DecryptTabPage, resources.GetString("DecryptTabPage.HelpString"));
            this.DecryptTabPage.Name = "DecryptTabPage";
            this.HelpProvider.SetShowHelp(this.DecryptTabPage, ((bool)(resources.GetObject("DecryptTabPage.ShowHelp"))));
            this.DecryptTabPage.UseVisualStyleBackColor = true;
            // 
            // EncryptTabPage
            // 
            resources.ApplyResources(this.EncryptTabPage, "EncryptTabPage");
            this.EncryptTabPage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.EncryptTabPage.Controls.Add(this.EncryptPasswordButton);
            this.EncryptTabPage.Controls.Add(this.EncryptSourceBrowseButton);
            this.EncryptTabPage.Controls.Add(this.EncryptShowResultsButton);
            this.EncryptTabPage.Controls.Add(this.EncryptExitButton);
            this.EncryptTabPage.Controls.Add(this.EncryptDestinationBrowseButton);
            this.EncryptTabPage.Controls.Add(this.EncryptSourceLabel);
            this.EncryptTabPage.Controls.Add(this.EncryptButton);
            this.EncryptTabPage.Controls.Add(this.EncryptSourceTextBox);
            this.EncryptTabPage.Controls.Add(this.EncryptDestinationLabel);
            this.EncryptTabPage.Controls.Add(this.EncryptSubdirectoriesCheckBox);
            this.EncryptTabPage.Controls.Add(this.EncryptDestinationTextBox);
            this.EncryptTabPage.Controls.Add(this.EncryptFoldersRadioButton);
            this.EncryptTabPage.Controls.Add(this.EncryptFilesRadioButton);
            this.EncryptTabPage.Controls.Add(this.EncryptLogoPictureBox);
            this.HelpProvider.SetHelpKeyword(this.EncryptTabPage, resources.GetString("EncryptTabPage.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptTabPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptTabPage.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptTabPage, resources.GetString("EncryptTabPage.HelpString"));
            this.EncryptTabPage.Name = "EncryptTabPage";
            this.HelpProvider.SetShowHelp(this.EncryptTabPage, ((bool)(resources.GetObject("EncryptTabPage.ShowHelp"))));
            this.EncryptTabPage.UseVisualStyleBackColor = true;
            // 
            // EncryptPasswordButton
            // 
            resources.ApplyResources(this.EncryptPasswordButton, "EncryptPasswordButton");
            this.HelpProvider.SetHelpKeyword(this.EncryptPasswordButton, resources.GetString("EncryptPasswordButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptPasswordButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptPasswordButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptPasswordButton, resources.GetString("EncryptPasswordButton.HelpString"));
            this.EncryptPasswordButton.Name = "EncryptPasswordButton";
            this.HelpProvider.SetShowHelp(this.EncryptPasswordButton, ((bool)(resources.GetObject("EncryptPasswordButton.ShowHelp"))));
            this.EncryptPasswordButton.UseVisualStyleBackColor = true;
            this.EncryptPasswordButton.Click += new System.EventHandler(this.EncryptionPasswordButton_Click);
            // 
            // EncryptSourceBrowseButton
            // 
            resources.ApplyResources(this.EncryptSourceBrowseButton, "EncryptSourceBrowseButton");
            this.HelpProvider.SetHelpKeyword(this.EncryptSourceBrowseButton, resources.GetString("EncryptSourceBrowseButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptSourceBrowseButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptSourceBrowseButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptSourceBrowseButton, resources.GetString("EncryptSourceBrowseButton.HelpString"));
            this.EncryptSourceBrowseButton.Name = "EncryptSourceBrowseButton";
            this.HelpProvider.SetShowHelp(this.EncryptSourceBrowseButton, ((bool)(resources.GetObject("EncryptSourceBrowseButton.ShowHelp"))));
            this.EncryptSourceBrowseButton.UseVisualStyleBackColor = true;
            this.EncryptSourceBrowseButton.Click += new System.EventHandler(this.EncryptSourceBrowseButton_Click);
            // 
            // EncryptShowResultsButton
            // 
            resources.ApplyResources(this.EncryptShowResultsButton, "EncryptShowResultsButton");
            this.HelpProvider.SetHelpKeyword(this.EncryptShowResultsButton, resources.GetString("EncryptShowResultsButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptShowResultsButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptShowResultsButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptShowResultsButton, resources.GetString("EncryptShowResultsButton.HelpString"));
            this.EncryptShowResultsButton.Name = "EncryptShowResultsButton";
            this.HelpProvider.SetShowHelp(this.EncryptShowResultsButton, ((bool)(resources.GetObject("EncryptShowResultsButton.ShowHelp"))));
            this.EncryptShowResultsButton.UseVisualStyleBackColor = true;
            this.EncryptShowResultsButton.Click += new System.EventHandler(this.ShowResultsButton_Click);
            // 
            // EncryptExitButton
            // 
            resources.ApplyResources(this.EncryptExitButton, "EncryptExitButton");
            this.HelpProvider.SetHelpKeyword(this.EncryptExitButton, resources.GetString("EncryptExitButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptExitButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptExitButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptExitButton, resources.GetString("EncryptExitButton.HelpString"));
            this.EncryptExitButton.Name = "EncryptExitButton";
            this.HelpProvider.SetShowHelp(this.EncryptExitButton, ((bool)(resources.GetObject("EncryptExitButton.ShowHelp"))));
            this.EncryptExitButton.UseVisualStyleBackColor = true;
            this.EncryptExitButton.Click += new System.EventHandler(this.ExitButton_Click);
            // 
            // EncryptDestinationBrowseButton
            // 
            resources.ApplyResources(this.EncryptDestinationBrowseButton, "EncryptDestinationBrowseButton");
            this.HelpProvider.SetHelpKeyword(this.EncryptDestinationBrowseButton, resources.GetString("EncryptDestinationBrowseButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptDestinationBrowseButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptDestinationBrowseButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptDestinationBrowseButton, resources.GetString("EncryptDestinationBrowseButton.HelpString"));
            this.EncryptDestinationBrowseButton.Name = "EncryptDestinationBrowseButton";
            this.HelpProvider.SetShowHelp(this.EncryptDestinationBrowseButton, ((bool)(resources.GetObject("EncryptDestinationBrowseButton.ShowHelp"))));
            this.EncryptDestinationBrowseButton.UseVisualStyleBackColor = true;
            this.EncryptDestinationBrowseButton.Click += new System.EventHandler(this.EncryptDestinationBrowseButton_Click);
            // 
            // EncryptSourceLabel
            // 
            resources.ApplyResources(this.EncryptSourceLabel, "EncryptSourceLabel");
            this.EncryptSourceLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.EncryptSourceLabel, resources.GetString("EncryptSourceLabel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptSourceLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptSourceLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptSourceLabel, resources.GetString("EncryptSourceLabel.HelpString"));
            this.EncryptSourceLabel.Name = "EncryptSourceLabel";
            this.HelpProvider.SetShowHelp(this.EncryptSourceLabel, ((bool)(resources.GetObject("EncryptSourceLabel.ShowHelp"))));
            // 
            // EncryptButton
            // 
            resources.ApplyResources(this.EncryptButton, "EncryptButton");
            this.HelpProvider.SetHelpKeyword(this.EncryptButton, resources.GetString("EncryptButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptButton, resources.GetString("EncryptButton.HelpString"));
            this.EncryptButton.Name = "EncryptButton";
            this.HelpProvider.SetShowHelp(this.EncryptButton, ((bool)(resources.GetObject("EncryptButton.ShowHelp"))));
            this.EncryptButton.UseVisualStyleBackColor = true;
            this.EncryptButton.Click += new System.EventHandler(this.EncryptButton_Click);
            // 
            // EncryptSourceTextBox
            // 
            resources.ApplyResources(this.EncryptSourceTextBox, "EncryptSourceTextBox");
            this.HelpProvider.SetHelpKeyword(this.EncryptSourceTextBox, resources.GetString("EncryptSourceTextBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptSourceTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptSourceTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptSourceTextBox, resources.GetString("EncryptSourceTextBox.HelpString"));
            this.EncryptSourceTextBox.Name = "EncryptSourceTextBox";
            this.HelpProvider.SetShowHelp(this.EncryptSourceTextBox, ((bool)(resources.GetObject("EncryptSourceTextBox.ShowHelp"))));
            this.EncryptSourceTextBox.TextChanged += new System.EventHandler(this.EncryptSourceTextBox_TextChanged);
            // 
            // EncryptDestinationLabel
            // 
            resources.ApplyResources(this.EncryptDestinationLabel, "EncryptDestinationLabel");
            this.EncryptDestinationLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.EncryptDestinationLabel, resources.GetString("EncryptDestinationLabel.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptDestinationLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptDestinationLabel.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptDestinationLabel, resources.GetString("EncryptDestinationLabel.HelpString"));
            this.EncryptDestinationLabel.Name = "EncryptDestinationLabel";
            this.HelpProvider.SetShowHelp(this.EncryptDestinationLabel, ((bool)(resources.GetObject("EncryptDestinationLabel.ShowHelp"))));
            // 
            // EncryptSubdirectoriesCheckBox
            // 
            resources.ApplyResources(this.EncryptSubdirectoriesCheckBox, "EncryptSubdirectoriesCheckBox");
            this.EncryptSubdirectoriesCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.EncryptSubdirectoriesCheckBox, resources.GetString("EncryptSubdirectoriesCheckBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptSubdirectoriesCheckBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptSubdirectoriesCheckBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptSubdirectoriesCheckBox, resources.GetString("EncryptSubdirectoriesCheckBox.HelpString"));
            this.EncryptSubdirectoriesCheckBox.Name = "EncryptSubdirectoriesCheckBox";
            this.HelpProvider.SetShowHelp(this.EncryptSubdirectoriesCheckBox, ((bool)(resources.GetObject("EncryptSubdirectoriesCheckBox.ShowHelp"))));
            this.EncryptSubdirectoriesCheckBox.UseVisualStyleBackColor = false;
            // 
            // EncryptDestinationTextBox
            // 
            resources.ApplyResources(this.EncryptDestinationTextBox, "EncryptDestinationTextBox");
            this.HelpProvider.SetHelpKeyword(this.EncryptDestinationTextBox, resources.GetString("EncryptDestinationTextBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptDestinationTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptDestinationTextBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptDestinationTextBox, resources.GetString("EncryptDestinationTextBox.HelpString"));
            this.EncryptDestinationTextBox.Name = "EncryptDestinationTextBox";
            this.HelpProvider.SetShowHelp(this.EncryptDestinationTextBox, ((bool)(resources.GetObject("EncryptDestinationTextBox.ShowHelp"))));
            this.EncryptDestinationTextBox.TextChanged += new System.EventHandler(this.EncryptDestinationTextBox_TextChanged);
            this.EncryptDestinationTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EncryptDestinationTextBox_KeyPress);
            // 
            // EncryptFoldersRadioButton
            // 
            resources.ApplyResources(this.EncryptFoldersRadioButton, "EncryptFoldersRadioButton");
            this.EncryptFoldersRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.HelpProvider.SetHelpKeyword(this.EncryptFoldersRadioButton, resources.GetString("EncryptFoldersRadioButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptFoldersRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptFoldersRadioButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptFoldersRadioButton, resources.GetString("EncryptFoldersRadioButton.HelpString"));
            this.EncryptFoldersRadioButton.Name = "EncryptFoldersRadioButton";
            this.HelpProvider.SetShowHelp(this.EncryptFoldersRadioButton, ((bool)(resources.GetObject("EncryptFoldersRadioButton.ShowHelp"))));
            this.EncryptFoldersRadioButton.UseVisualStyleBackColor = false;
            // 
            // EncryptFilesRadioButton
            // 
            resources.ApplyResources(this.EncryptFilesRadioButton, "EncryptFilesRadioButton");
            this.EncryptFilesRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.EncryptFilesRadioButton.Checked = true;
            this.HelpProvider.SetHelpKeyword(this.EncryptFilesRadioButton, resources.GetString("EncryptFilesRadioButton.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptFilesRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptFilesRadioButton.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptFilesRadioButton, resources.GetString("EncryptFilesRadioButton.HelpString"));
            this.EncryptFilesRadioButton.Name = "EncryptFilesRadioButton";
            this.HelpProvider.SetShowHelp(this.EncryptFilesRadioButton, ((bool)(resources.GetObject("EncryptFilesRadioButton.ShowHelp"))));
            this.EncryptFilesRadioButton.TabStop = true;
            this.EncryptFilesRadioButton.UseVisualStyleBackColor = false;
            this.EncryptFilesRadioButton.CheckedChanged += new System.EventHandler(this.EncryptFilesRadioButton_CheckedChanged);
            // 
            // EncryptLogoPictureBox
            // 
            resources.ApplyResources(this.EncryptLogoPictureBox, "EncryptLogoPictureBox");
            this.HelpProvider.SetHelpKeyword(this.EncryptLogoPictureBox, resources.GetString("EncryptLogoPictureBox.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this.EncryptLogoPictureBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("EncryptLogoPictureBox.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this.EncryptLogoPictureBox, resources.GetString("EncryptLogoPictureBox.HelpString"));
            this.EncryptLogoPictureBox.Name = "EncryptLogoPictureBox";
            this.HelpProvider.SetShowHelp(this.EncryptLogoPictureBox, ((bool)(resources.GetObject("EncryptLogoPictureBox.ShowHelp"))));
            this.EncryptLogoPictureBox.TabStop = false;
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.BackgroundPanel);
            this.Controls.Add(this.ResultsTextBox);
            this.Controls.Add(this.ResultsLabel);
            this.Controls.Add(this.MenuStrip);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.HelpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.HelpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.HelpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MainMenuStrip = this.MenuStrip;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.HelpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.CancelButton_Click);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MenuStrip.ResumeLayout(false);
            this.MenuStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DecryptLogoPictureBox)).EndInit();
            this.BackgroundPanel.ResumeLayout(false);
            this.BackgroundPanel.PerformLayout();
            this.EncryptDecryptTabControl.ResumeLayout(false);
            this.DecryptTabPage.ResumeLayout(false);
            this.DecryptTabPage.PerformLayout();
            this.EncryptTabPage.ResumeLayout(false);
            this.EncryptTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EncryptLogoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
