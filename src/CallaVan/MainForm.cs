using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Media;
using System.Threading;
using System.Windows.Forms;

namespace CallaVan {
    /// <summary>
    /// Main form.
    /// </summary>
    public partial class MainForm : Form {
        public MainForm() {
            InitializeComponent();
        }

        /// <summary>
        /// Start with copy into destination folder, with prompt to overwrite.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e) {
            // Set help file based on current language.
            GuiLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            // Help folders are named per culture. Portuguese always maps to pt-BR. Chinese maps to
            // zh-CHS for zh-CN and zh-SG (and zh-CHS itself), and to zh-CHT for any other Chinese
            // culture, such as zh-TW.
            if (String.Equals(GuiLanguage, "pt")) {
                GuiLanguage = "pt-BR";
            } else if (String.Equals(GuiLanguage, "zh")) {
                GuiLanguage = Thread.CurrentThread.CurrentUICulture.Name;
                if (String.Equals(GuiLanguage, "zh-CHS") || String.Equals(GuiLanguage, "zh-CN") || 
                    String.Equals(GuiLanguage, "zh-SG")) {
                    GuiLanguage = "zh-CHS";
                } else {
                    GuiLanguage = "zh-CHT";
                }
            }

            if (String.Equals(GuiLanguage, "en")) {
                // Use the default help file.
                HelpFileName = AppDomain.CurrentDomain.BaseDirectory + "CallaVan.chm";
            } else {
                // For example, German looks for BaseDirectory + "de\CallaVan.chm". If that file
                // does not exist, it falls back to the default help file in BaseDirectory.
                HelpFileName = AppDomain.CurrentDomain.BaseDirectory + GuiLanguage + @"\CallaVan.chm";

                if (!File.Exists(HelpFileName)) {
                    HelpFileName = AppDomain.CurrentDomain.BaseDirectory + "CallaVan.chm";
                }
            }

            HelpProvider.HelpNamespace = HelpFileName;
            HelpProvider.SetHelpNavigator(this, HelpNavigator.TableOfContents);


            // Height 295 is the collapsed layout with results hidden. ShowResultsButton_Click
            // switches between this and the 600-high layout.
            Size = new Size(650, 295);
            ResultsShown = false;

            // Default source directory and subdirectories, using directory structure
            CopyAllFilesToolStripMenuItem.Enabled = true;
            CopyEncryptedFilesOnlyToolStripMenuItem.Enabled = true;

            DeleteOriginalFileAfterCopyToolStripMenuItem.Checked = false;
            PromptBeforeOverwriteToolStripMenuItem.Checked = true;
            SkipOnOverwriteToolStripMenuItem.Checked = false;
            AlwaysOverwriteToolStripMenuItem.Checked = false;

            DecryptFilesRadioButton.Checked = true;
            DecryptFoldersRadioButton.Checked = false;
            DecryptSubdirectoriesCheckBox.Checked = true;
            DecryptSubdirectoriesCheckBox.Enabled = false;
            DecryptButton.Enabled = false;
            // The designer captions are saved before anything replaces them with "Cancel", so End
            // can put them back.
            DecryptButtonText = DecryptButton.Text;
            DecryptKeysButtonText = DecryptLoadKeysButton.Text;

            EncryptFilesRadioButton.Checked = true;
            EncryptFoldersRadioButton.Checked = false;
            EncryptSubdirectoriesCheckBox.Checked = true;
            EncryptSubdirectoriesCheckBox.Enabled = false;
            EncryptButton.Enabled = false;
            EncryptButtonText = EncryptButton.Text;
            PasswordButtonText = EncryptPasswordButton.Text;

            DestTextWasTyped = false;

            FileProgressBar.Visible = false;
            FileProgressBar.Value = 0;

            SourceAndDestinationFilesLabel.Visible = false;
            FilesCopiedLabel.Text = "";

            AdministratorVersion = false;

            SetKeysButtonText();
            SetPasswordButtonText();
            // AdministratorVersion is set to false just above, so the key-loading button is always
            // hidden here.
            if (!AdministratorVersion) {
                // Hide administrator option buttons.
                DecryptLoadKeysButton.Visible = false;
            }
        }

        /// <summary>
        /// Show indication of key load on the keys button.
        /// </summary>
        private void SetKeysButtonText() {
            // A check mark is shown only when at least one decryption key is loaded. A null list
            // counts as none.
            if (CopyMgr.DecryptionKeyList == null || CopyMgr.DecryptionKeyList.Count == 0) {
                DecryptLoadKeysButton.Text = DecryptKeysButtonText;
            } else {
                DecryptLoadKeysButton.Text = DecryptKeysButtonText + " ✓";
            }
        }

        /// <summary>
        /// Show indication of password set on the password button.
        /// </summary>
        public void SetPasswordButtonText() {
            // A check mark is shown only when a non-empty encryption password is set.
            if (String.IsNullOrEmpty(CopyMgr.GetEncryptionPassword())) {
                EncryptPasswordButton.Text = PasswordButtonText;
            } else {
                EncryptPasswordButton.Text = PasswordButtonText + " ✓";
            }
        }

        /// <summary>
        /// Event handler for a request for an encryption or decryption password.
        /// If encryption, allow hint.
        /// </summary>
        /// <param name="File">Source file name.</param>
        /// <param name="Hint">Null if encryption, or hint if decryption.</param>
        /// <param name="PopUp">True to ask always, false to ask once per batch or only if it fails.</param>
        /// <param name="NewHint">Hint entered for encryption.</param>
        /// <param name="Password">Password entered.</param>
        /// <returns>Status</returns>
        private static CopyMgr.CopyStatus PasswordEntryHandler(string File, string Hint, bool PopUp, out string Password, out string NewHint) {
            // A null Hint means an encryption request; any non-null hint, even an empty one, means
            // decryption.
            if (Hint == null) {
                // For encryption.
                EncryptionPasswordForm f;
                f = new EncryptionPasswordForm("", "", PopUp);
                f.ShowDialog();
                Password = EncryptionPasswordForm.Password;
                NewHint = EncryptionPasswordForm.Hint;
                // The entered password becomes the current encryption password and is also added
                // to the decryption passwords. That lets files encrypted in this session be
                // decrypted without typing it again.
                CopyMgr.SetEncryptionPassword(Password, NewHint);
                CopyMgr.AddDecryptionPassword(Password);
                // This handler is static, so it reaches the form through CallaVanProg.AppMainForm
                // to refresh the check mark.
                CallaVanProg.AppMainForm.SetPasswordButtonText();
                return EncryptionPasswordForm.Status;
            } else {
                // For decryption.
                DecryptionPasswordForm f;

                f = new DecryptionPasswordForm(File, Hint);
                f.ShowDialog();
                Password = DecryptionPasswordForm.Password;
                NewHint = null;
                return DecryptionPasswordForm.Status;
            }
        }

        /// <summary>
        /// Event handler to prompt the user whether to overwrite the destination.  Defaults to No (cancel overwrite).
        /// </summary>
        /// <param name="Destination">Destination file name.</param>
        /// <param name="ApplyToSubsequent">Resulting flag whether user wishes subsequent file overwrites to be the
        ///     same (Yes to All, or No to All).</param>
        /// <returns>Status</returns>
        private static CopyMgr.CopyStatus OverwritePromptHandler(string Destination, out bool ApplyToSubsequent) {
            String Text;
            OverwriteForm f;

            // The destination is shortened to 30 characters to fit the prompt text.
            Text = String.Format(ResultsStrings.Replace1ArgQuestion, 
                CopyMgr.ShortenFileName(Destination, 30));
            f = new OverwriteForm(Text);
            f.ShowDialog();
            ApplyToSubsequent = f.ApplyToFutureCopies;

            return f.Result;
        }

        /// <summary>
        /// Event handler to show progress.
        /// When Func == Start, show the files and begin the progress bar;
        /// when Func == Update, update the progress bar, and
        /// when Func == End, reset the progress bar.
        /// </summary>
        /// <param name="Func">Progress function, either Start, Update, or End.</param>
        /// <param name="Source">Source full path name.</param>
        /// <param name="Destination">Destination full path name.</param>
        /// <param name="Type">Type of copy to be shown - Encrypt, Decrypt, or Copy.</param>
        /// <param name="Bytes">For Start, the file length; for other functions, the amount remaining to copy.</param>
        private void ShowProgressHandler(CopyMgr.ProgressFunctions Func, string Source, string Destination, 
                CopyMgr.CopyTypes Type, long Bytes) {
            string Arrow;

            // When called from another thread, re-run the same call on the thread that owns the
            // form and return. Controls may only be touched from their creating thread, and Invoke
            // waits until the call finishes.
            if (InvokeRequired) {
                Invoke(new CopyMgr.ShowProgressDelegate(ShowProgressHandler), Func, Source, Destination, Type, Bytes);
                return;
            }

            if (Func == CopyMgr.ProgressFunctions.Begin) {
                Arrow = " >-- ";
                // Arrow style by copy type: " --- " for decrypt, " --> " for encrypt, and " >-- "
                // for any other type.
                if (Type == CopyMgr.CopyTypes.Decrypt) {
                    Arrow = " --- ";
                } else if (Type == CopyMgr.CopyTypes.Encrypt) {
                    Arrow = " --> ";
                }
                // Each path is shortened to 36 characters so both fit on the single label.
                SourceAndDestinationFilesLabel.Text = CopyMgr.ShortenFileName(Source, 36) + Arrow +
                    CopyMgr.ShortenFileName(Destination, 36);
                SourceAndDestinationFilesLabel.Visible = true;
                // At Start, Bytes is the whole file length. It is kept as the divisor for every
                // later Update.
                ProgressMaximumBytes = Bytes;
                FileProgressBar.Value = 0;
                // A fixed maximum of 100 keeps ProgressBar's int range independent of file length,
                // so files larger than int.MaxValue bytes still fit.
                FileProgressBar.Maximum = 100;
                FileProgressBar.Visible = true;
                // From here until End, the caption "Cancel" on both action buttons is the only
                // marker that a copy is running. The click handlers, the TextChanged handlers and
                // FormClosing all test it, so any change to this caption must keep those checks in
                // step.
                DecryptButton.Text = UIStrings.Cancel;
                EncryptButton.Text = UIStrings.Cancel;
                DecryptButton.Enabled = true;
                EncryptButton.Enabled = true;
                DecryptLoadKeysButton.Enabled = false;
                DecryptExitButton.Enabled = false;
                EncryptExitButton.Enabled = false;
                OptionsToolStripMenuItem.Enabled = false;
                Refresh();
            } else if (Func == CopyMgr.ProgressFunctions.Update) {
                // The bar is always on a 0-100 scale, whatever the file size. The long multiply
                // comes before the divide so small ratios are not truncated to zero. Example: 250
                // bytes against a 1000-byte maximum gives 25.
                FileProgressBar.Value = (int)(Bytes * 100 / ProgressMaximumBytes);
                // Pumps queued window messages between updates, so repaints and a click on the
                // Cancel button are handled while the copy is in progress.
                Application.DoEvents();
            } else if (Func == CopyMgr.ProgressFunctions.End) {
                // Re-enable items that were only disabled during copying.
                OptionsToolStripMenuItem.Enabled = true;
                EncryptButton.Enabled = true;
                DecryptButton.Enabled = true;
                DecryptLoadKeysButton.Enabled = true;
                DecryptExitButton.Enabled = true;
                EncryptExitButton.Enabled = true;
                // After both buttons are re-enabled, Decrypt is enabled again only if both its
                // source and destination boxes hold text.
                if (!String.IsNullOrEmpty(DecryptDestinationTextBox.Text) &&
                        !String.IsNullOrEmpty(DecryptSourceTextBox.Text)) {
                    DecryptButton.Enabled = true;
                } else {
                    DecryptButton.Enabled = false;
                }
                // Restores the captions saved in MainForm_Load. This also clears the "Cancel"
                // state marker.
                DecryptButton.Text = DecryptButtonText;
                EncryptButton.Text = EncryptButtonText;
                FileProgressBar.Value = 0;
                FileProgressBar.Visible = false;
                SourceAndDestinationFilesLabel.Visible = false;
            }
        }

        /// <summary>
        /// Event handler to show results of copy, if ShowDetailedResults is true.
        /// </summary>
        /// <param name="ShowDetailedResults">True to show individual files; false to only type up the number of
        ///     copies.</param>
        /// <param name="Message">The message to show.</param>
        /// <param name="Source">Source full path name.</param>
        /// <param name="Destination">Destination full path name.</param>
        private void ShowResultsHandler(bool ShowDetailedResults, string Message, string Source, string Destination) {
            string Text;

            // Same thread marshalling as the progress handler, so the results text box is only
            // changed on the form's thread.
            if (InvokeRequired) {
                Invoke(new CopyMgr.ShowResultsDelegate(ShowResultsHandler), ShowDetailedResults, Message, 
                    Source, Destination);
                return;
            }

            // The copied and skipped counters are refreshed on every call, even when per-file
            // details are not shown.
            FilesCopiedLabel.Text = String.Format("{0} {1}; {2} {3}", CopyMgr.FilesCopied, 
                ResultsStrings.FilesCopied, CopyMgr.FilesSkipped, ResultsStrings.FilesSkipped);

            if (ShowDetailedResults) {
                // Message is a format string where {0} is the source and {1} is the destination.
                Text = String.Format(Message, Source, Destination);
                ResultsTextBox.Text += Text + "\r\n";
            }
        }

        /// <summary>
        /// Handle a change to the EncryptDecrypt tab control.  This changes both tabs to either encrypt or decrypt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EncryptDecryptTabControl_SelectedIndexChanged(object sender, EventArgs e) {
            // Index 0 is the Decrypt tab, which is added first in the designer. On each switch,
            // the tab being shown takes its paths, file/folder choice and subdirectory settings
            // from the other tab, so both always show the same selection.
            if (EncryptDecryptTabControl.SelectedIndex == 0) {
                // Decrypt tab selected.  Copy from Encrypt tab.
                DecryptSourceTextBox.Text = EncryptSourceTextBox.Text;
                DecryptDestinationTextBox.Text = EncryptDestinationTextBox.Text;
                DecryptFilesRadioButton.Checked = EncryptFilesRadioButton.Checked;
                DecryptFoldersRadioButton.Checked = EncryptFoldersRadioButton.Checked;
                DecryptSubdirectoriesCheckBox.Checked = EncryptSubdirectoriesCheckBox.Checked;
                DecryptSubdirectoriesCheckBox.Enabled = EncryptSubdirectoriesCheckBox.Enabled;
                // The copy-all and encrypted-only filters only apply to decryption. They are
                // enabled on the Decrypt tab and disabled on the Encrypt tab.
                CopyAllFilesToolStripMenuItem.Enabled = true;
                CopyEncryptedFilesOnlyToolStripMenuItem.Enabled = true;
            } else {
                // Encrypt tab selected.  Copy from Decrypt tab.
                EncryptSourceTextBox.Text = DecryptSourceTextBox.Text;
                EncryptDestinationTextBox.Text = DecryptDestinationTextBox.Text;
                EncryptFilesRadioButton.Checked = DecryptFilesRadioButton.Checked;
                EncryptFoldersRadioButton.Checked = DecryptFoldersRadioButton.Checked;
                EncryptSubdirectoriesCheckBox.Checked = DecryptSubdirectoriesCheckBox.Checked;
                EncryptSubdirectoriesCheckBox.Enabled = DecryptSubdirectoriesCheckBox.Enabled;
                CopyAllFilesToolStripMenuItem.Enabled = false;
                CopyEncryptedFilesOnlyToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Close button.
        /// </summary>
        private void ExitButton_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Event handler after closing - empty.
        /// </summary>
        private void CancelButton_Click(object sender, FormClosedEventArgs e) {
            return;
        }

        /// <summary>
        /// Event handler before closing - check if still copying.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            // While a copy is running, the form refuses to close and only beeps. The Exit buttons
            // and the Options menu are already disabled at that point, so this check covers the
            // title-bar close and Alt+F4.
            if (DecryptButton.Text == UIStrings.Cancel) {
                SystemSounds.Exclamation.Play();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Show detailed results button.
        /// </summary>
        private void ShowResultsButton_Click(object sender, EventArgs e) {
            ResultsShown = !ResultsShown;
            if (ResultsShown) {
                DecryptShowResultsButton.Text = UIStrings.HideResults;
                EncryptShowResultsButton.Text = UIStrings.HideResults;
                Size = new Size(650, 600);
            } else {
                DecryptShowResultsButton.Text = UIStrings.ShowResults;
                EncryptShowResultsButton.Text = UIStrings.ShowResults;
                Size = new Size(650, 295);
            }
        }

        /// <summary>
        /// Given a source file name text box, return the calculated destination text box default.
        /// </summary>
        /// <param name="SourceText">Source file name.</param>
        /// <returns>Calculated destination file name.</returns>
        private string CalculateDefaultDestination(string SourceText) {
            // A bare drive root has no file name, so its letter is used instead. Example: "E:\"
            // gives Desktop\E, and "D:\Data\Report.txt" gives Desktop\Report.txt.
            if (SourceText.Length == 3 && SourceText[1] == ':' && SourceText[2] == '\\') {
                return Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + SourceText[0];
            } else {
                return Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + Path.GetFileName(SourceText);
            }
        }

        /// <summary>
        /// Select source file(s), common function for both Decrypt and Encrypt source selection (if EncryptTab is
        /// false, then decrypt tab is selected).
        /// </summary>
        private void SourceBrowse(bool EncryptTab, object sender, EventArgs e) {
            if (EncryptTab ? EncryptFilesRadioButton.Checked : DecryptFilesRadioButton.Checked) {
                // File(s)
                OpenFileDialog Dialog = new OpenFileDialog();
                Dialog.Filter = UIStrings.AllFiles + "|*.*";
                Dialog.Title = UIStrings.SelFile;
                Dialog.Multiselect = false;
                if (Dialog.ShowDialog() == DialogResult.OK) {
                    if (EncryptTab) {
                        EncryptSourceTextBox.Text = Dialog.FileName;
                        // The handler is also called directly, because picking the same path again
                        // does not change Text and so raises no TextChanged.
                        EncryptSourceTextBox_TextChanged(sender, e);
                    } else {
                        DecryptSourceTextBox.Text = Dialog.FileName;
                        DecryptSourceTextBox_TextChanged(sender, e);
                    }
                }
            } else {
                FolderBrowserDialog Dialog = new FolderBrowserDialog();
                Dialog.ShowNewFolderButton = true;
                Dialog.Description = UIStrings.SelFolderForSource;
                if (Dialog.ShowDialog() == DialogResult.OK) {
                    if (EncryptTab) {
                        EncryptSourceTextBox.Text = Dialog.SelectedPath;
                        EncryptSourceTextBox_TextChanged(sender, e);
                    } else {
                        DecryptSourceTextBox.Text = Dialog.SelectedPath;
                        DecryptSourceTextBox_TextChanged(sender, e);
                    }
                }
            }

            if (!String.IsNullOrEmpty(EncryptTab ? EncryptSourceTextBox.Text : DecryptSourceTextBox.Text)) {
                // An empty destination clears the typed flag, so the default destination is
                // calculated again from the new source.
                if (String.IsNullOrEmpty(EncryptTab ? EncryptDestinationTextBox.Text : DecryptDestinationTextBox.Text)) {
                    // If only one of the text boxes has been modified by the user, then don't calculate the other
                    // one.
                    DestTextWasTyped = false;
                }
                // A destination that was typed or browsed is never overwritten by a later source
                // choice.
                if (!DestTextWasTyped) {
                    // Only if the target box hasn't been typed into yet.  Once it has, don't modify it with
                    // source box changes.
                    if (EncryptTab) {
                        EncryptDestinationTextBox.Text = CalculateDefaultDestination(EncryptSourceTextBox.Text);
                    } else {
                        DecryptDestinationTextBox.Text = CalculateDefaultDestination(DecryptSourceTextBox.Text);
                    }
                }
            }
        }
        
        /// <summary>
        /// Handle source browse button click.
        /// </summary>
        private void DecryptSourceBrowseButton_Click(object sender, EventArgs e) {
            SourceBrowse(false, sender, e);
        }

        private void EncryptSourceBrowseButton_Click(object sender, EventArgs e) {
            SourceBrowse(true, sender, e);
        }

        /// <summary>
        /// Browse the destination directory, then compute the default source folder name appended to the destination
        /// directory.
        /// </summary>
        private void DecryptDestinationBrowseButton_Click(object sender, EventArgs e) {
            FolderBrowserDialog Dialog = new FolderBrowserDialog();
            Dialog.ShowNewFolderButton = true;
            Dialog.Description = UIStrings.SelFolderForTarget;
            if (Dialog.ShowDialog() == DialogResult.OK) {
                DecryptDestinationTextBox.Text = Dialog.SelectedPath;
                DecryptDestinationTextBox_TextChanged(sender, e);
                // A browsed destination counts as typed. The flag is set after the TextChanged
                // call, and later source picks leave it alone.
                DestTextWasTyped = true;
            }
        }

        private void EncryptDestinationBrowseButton_Click(object sender, EventArgs e) {
            FolderBrowserDialog Dialog = new FolderBrowserDialog();
            Dialog.ShowNewFolderButton = true;
            Dialog.Description = UIStrings.SelFolderForTarget;
            if (Dialog.ShowDialog() == DialogResult.OK) {
                EncryptDestinationTextBox.Text = Dialog.SelectedPath;
                EncryptDestinationTextBox_TextChanged(sender, e);
                DestTextWasTyped = true;
            }
        }

        /// <summary>
        /// Handle destination directory getting typed in.
        /// </summary>
        private void DecryptDestinationTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            // Any key press at all, including Backspace, marks the destination as user-entered.
            DestTextWasTyped = true;
        }

        private void EncryptDestinationTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            DestTextWasTyped = true;
        }

        /// <summary>
        /// Handle changed text in the source and destination text boxes.
        /// </summary>
        private void HandleTextBoxTextChanged(string SourceTextBoxText, string DestinationTextBoxText) {
            // The action buttons on both tabs are enabled only when both source and destination
            // are non-empty. They are always toggled together, whichever tab raised the change.
            if (!String.IsNullOrEmpty(DestinationTextBoxText) && !String.IsNullOrEmpty(SourceTextBoxText)) {
                DecryptButton.Enabled = true;
                EncryptButton.Enabled = true;
            } else {
                DecryptButton.Enabled = false;
                EncryptButton.Enabled = false;
            }
        }

        private void DecryptSourceTextBox_TextChanged(object sender, EventArgs e) {
            // Text changes are ignored while a copy runs. Otherwise the enable logic could disable
            // the button that is currently serving as Cancel.
            if (!DecryptButton.Text.Equals(UIStrings.Cancel)) {
                HandleTextBoxTextChanged(DecryptSourceTextBox.Text, DecryptDestinationTextBox.Text);
            }
        }

        private void EncryptSourceTextBox_TextChanged(object sender, EventArgs e) {
            if (!EncryptButton.Text.Equals(UIStrings.Cancel)) {
                HandleTextBoxTextChanged(EncryptSourceTextBox.Text, EncryptDestinationTextBox.Text);
            }
        }

        private void DecryptDestinationTextBox_TextChanged(object sender, EventArgs e) {
            if (!DecryptButton.Text.Equals(UIStrings.Cancel)) {
                HandleTextBoxTextChanged(DecryptSourceTextBox.Text, DecryptDestinationTextBox.Text);
            }
        }

        private void EncryptDestinationTextBox_TextChanged(object sender, EventArgs e) {
            if (!EncryptButton.Text.Equals(UIStrings.Cancel)) {
                HandleTextBoxTextChanged(EncryptSourceTextBox.Text, EncryptDestinationTextBox.Text);
            }
        }

        /// <summary>
        /// Copy all files menu option checkboxes.
        /// </summary>
        private void CopyAllFilesToolStripMenuItem_Click(object sender, EventArgs e) {
            // The two filter items behave as a radio pair, so exactly one is checked. Invalidate
            // repaints the open menu.
            CopyAllFilesToolStripMenuItem.Checked = true;
            CopyEncryptedFilesOnlyToolStripMenuItem.Checked = false;
            OptionsToolStripMenuItem.Invalidate();
        }

        /// <summary>
        /// Copy encrypted files only menu option checkboxes.
        /// </summary>
        private void CopyEncryptedFilesOnlyToolStripMenuItem_Click(object sender, EventArgs e) {
            CopyAllFilesToolStripMenuItem.Checked = false;
            CopyEncryptedFilesOnlyToolStripMenuItem.Checked = true;
            OptionsToolStripMenuItem.Invalidate();
        }

        /// <summary>
        /// Delete original file after copy option.
        /// </summary>
        private void DeleteOriginalFileAfterCopyToolStripMenuItem_Click(object sender, EventArgs e) {
            DeleteOriginalFileAfterCopyToolStripMenuItem.Checked = !DeleteOriginalFileAfterCopyToolStripMenuItem.Checked;
            OptionsToolStripMenuItem.Invalidate();
        }

        /// <summary>
        /// Prompt before overwrite option.
        /// </summary>
        private void PromptBeforeOverwriteToolStripMenuItem_Click(object sender, EventArgs e) {
            // The three overwrite items form a radio group, so exactly one is checked at a time.
            PromptBeforeOverwriteToolStripMenuItem.Checked = true;
            SkipOnOverwriteToolStripMenuItem.Checked = false;
            AlwaysOverwriteToolStripMenuItem.Checked = false;
            OptionsToolStripMenuItem.Invalidate();
        }

        /// <summary>
        /// Skip on overwrite option.
        /// </summary>
        private void SkipOnOverwriteToolStripMenuItem_Click(object sender, EventArgs e) {
            PromptBeforeOverwriteToolStripMenuItem.Checked = false;
            SkipOnOverwriteToolStripMenuItem.Checked = true;
            AlwaysOverwriteToolStripMenuItem.Checked = false;
            OptionsToolStripMenuItem.Invalidate();
        }

        /// <summary>
        /// Always overwrite option.
        /// </summary>
        private void AlwaysOverwriteToolStripMenuItem_Click(object sender, EventArgs e) {
            PromptBeforeOverwriteToolStripMenuItem.Checked = false;
            SkipOnOverwriteToolStripMenuItem.Checked = false;
            AlwaysOverwriteToolStripMenuItem.Checked = true;
            OptionsToolStripMenuItem.Invalidate();
        }

        /// <summary>
        /// Handle decrypt button click (or Cancel button).
        /// </summary>
        private void DecryptButton_Click(object sender, EventArgs e) {
            StopCopyingForm f;
            CopyMgr.DecryptOptions DecryptOption;
            CopyMgr.OverwriteFlags Overwrite;

            // During a copy this button acts as Cancel. It opens StopCopyingForm and returns, so a
            // second copy can never start while one is running.
            if (DecryptButton.Text.Equals(UIStrings.Cancel)) {
                f = new StopCopyingForm();
                f.ShowDialog();
                return;
            }
            // The default copies plain files and decrypts protected ones. The encrypted-only menu
            // choice maps to DecryptPasswordedFiles.
            DecryptOption = CopyMgr.DecryptOptions.CopyOrDecryptFiles;
            if (CopyEncryptedFilesOnlyToolStripMenuItem.Checked) {
                DecryptOption = CopyMgr.DecryptOptions.DecryptPasswordedFiles;
            }
            // Prompt is the default. If menu states were ever inconsistent, Always overwrite would
            // win over Skip.
            Overwrite = CopyMgr.OverwriteFlags.Prompt;
            if (AlwaysOverwriteToolStripMenuItem.Checked) {
                Overwrite = CopyMgr.OverwriteFlags.AlwaysOverwrite;
            } else if (SkipOnOverwriteToolStripMenuItem.Checked) {
                Overwrite = CopyMgr.OverwriteFlags.AlwaysSkip;
            }
            try {
                CopyMgr.CopyToDestination(
                    DecryptSourceTextBox.Text,
                    DecryptDestinationTextBox.Text,
                    DecryptSubdirectoriesCheckBox.Checked,
                    CopyMgr.CopyTypes.Decrypt,
                    DecryptOption,
                    DeleteOriginalFileAfterCopyToolStripMenuItem.Checked,
                    PasswordEntryHandler,
                    Overwrite,
                    OverwritePromptHandler,
                    true,       // Check for valid file name
                    ShowProgressHandler,
                    true,       // Check for progress cancel request
                    ShowResultsHandler
                );
            } catch (Exception ex) {
                // Any failure from the copy is reported with the full exception text, and the form
                // stays usable.
                MessageBox.Show(UIStrings.Error + " " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle encrypt button click (or Cancel button).
        /// </summary>
        private void EncryptButton_Click(object sender, EventArgs e) {
            StopCopyingForm f;
            CopyMgr.OverwriteFlags Overwrite;

            if (EncryptButton.Text.Equals(UIStrings.Cancel)) {
                f = new StopCopyingForm();
                f.ShowDialog();
                return;
            }
            Overwrite = CopyMgr.OverwriteFlags.Prompt;
            if (AlwaysOverwriteToolStripMenuItem.Checked) {
                Overwrite = CopyMgr.OverwriteFlags.AlwaysOverwrite;
            } else if (SkipOnOverwriteToolStripMenuItem.Checked) {
                Overwrite = CopyMgr.OverwriteFlags.AlwaysSkip;
            }
            // Each encrypt run calls ClearEncryptionKey before copying starts.
            CopyMgr.ClearEncryptionKey();
            try {
                // Encryption always passes CopyOrDecryptFiles, because the filter menu items are
                // disabled on this tab.
                CopyMgr.CopyToDestination(
                    EncryptSourceTextBox.Text,
                    EncryptDestinationTextBox.Text,
                    EncryptSubdirectoriesCheckBox.Checked,
                    CopyMgr.CopyTypes.Encrypt,
                    CopyMgr.DecryptOptions.CopyOrDecryptFiles,
                    DeleteOriginalFileAfterCopyToolStripMenuItem.Checked,
                    PasswordEntryHandler,
                    Overwrite,
                    OverwritePromptHandler,
                    true,       // Check for valid file name
                    ShowProgressHandler,
                    true,       // Check for progress cancel request
                    ShowResultsHandler
                );
            } catch (Exception ex) {
                MessageBox.Show(UIStrings.Error + " " + ex.ToString());
            }
        }

        /// <summary>
        /// Show "About" form.
        /// </summary>
        private void AboutToolStripMenuItem_Click(object sender, EventArgs e) {
            AboutBox f = new AboutBox();
            f.ShowDialog();
        }

        /// <summary>
        /// Show Language selection form and change language if changed.
        /// </summary>
        private void LanguageToolStripMenuItem_Click(object sender, EventArgs e) {
            NewLanguage = GuiLanguage;
            LanguageForm f = new LanguageForm();
            f.ShowDialog();

            // The comparison ignores case. NewLanguage is preset to the current language, so it
            // only differs if the language form changed it.
            if (!String.Equals(NewLanguage, GuiLanguage, StringComparison.OrdinalIgnoreCase)) {
                // Set the new language and restart.
                CultureInfo ci = new CultureInfo(NewLanguage);
                Thread.CurrentThread.CurrentUICulture = ci;

                // The new UI culture applies to forms created afterwards, so the form is closed
                // and Rerun is set so the program builds it again in the new language.
                CallaVanProg.Rerun = true;
                Close();
            }
        }

        /// <summary>
        /// Bring up help file.
        /// </summary>
        private void ViewHelpToolStripMenuItem_Click(object sender, EventArgs e) {
            string Path;

            Path = Application.ExecutablePath;
            if (!String.IsNullOrEmpty(Path)) {
                String FileName, Ext;
                FileName = System.IO.Path.GetFileNameWithoutExtension(Path);
                Ext = System.IO.Path.GetExtension(Path);
                // Cuts the file name and extension off the executable path and keeps the directory
                // with its trailing separator. For example, "C:\App\CallaVan.exe" becomes
                // "C:\App\".
                Path = Path.Substring(0, Path.Length - FileName.Length - Ext.Length);
            }

            String Help = "";
            if (String.Compare(GuiLanguage, "en", true) != 0) {
                // As at load: "de\CallaVan.chm" in the executable's directory for German, falling
                // back to the default help file when that does not exist.
                Help = Path + GuiLanguage + @"\CallaVan.chm";
                if (!File.Exists(Help)) {
                    Help = Path + "CallaVan.chm";
                }
            } else {
                Help = Path + "CallaVan.chm";
            }

            HelpProvider.HelpNamespace = Help;
            System.Windows.Forms.Help.ShowHelp(this, HelpProvider.HelpNamespace, HelpNavigator.TableOfContents, "");
        }

        /// <summary>
        /// Handle click on the file and directory radio buttons, so they are always 
        /// opposites.
        /// </summary>
        private void SetFileAndDirButtons(bool FileButtonChecked) {
            DecryptFilesRadioButton.Checked = FileButtonChecked;
            EncryptFilesRadioButton.Checked = FileButtonChecked;
            // Subdirectories are only meaningful for folder copies. Choosing files unchecks and
            // disables the option on both tabs, and choosing folders checks and enables it.
            DecryptSubdirectoriesCheckBox.Checked = !FileButtonChecked;
            EncryptSubdirectoriesCheckBox.Checked = !FileButtonChecked;
            DecryptSubdirectoriesCheckBox.Enabled = !FileButtonChecked;
            EncryptSubdirectoriesCheckBox.Enabled = !FileButtonChecked;
        }

        private void DecryptFilesRadioButton_CheckedChanged(object sender, EventArgs e) {
            // Keeps the subdirectory option usable only while Folders is the selected choice.
            DecryptSubdirectoriesCheckBox.Enabled = !DecryptFilesRadioButton.Checked;
        }

        private void EncryptFilesRadioButton_CheckedChanged(object sender, EventArgs e) {
            EncryptSubdirectoriesCheckBox.Enabled = !EncryptFilesRadioButton.Checked;
        }

        /// <summary>
        /// Invoke keys dialog, and then indicate keys loaded on the button.
        /// </summary>
        private void LoadKeysButton_Click(object sender, EventArgs e) {
            KeyForm f = new KeyForm();
            f.ShowDialog();
            SetKeysButtonText();
        }

        /// <summary>
        /// Show encryption password form, and afterwards show new password set on the button.  Set
        /// new password and hint.
        /// </summary>
        private void EncryptionPasswordButton_Click(object sender, EventArgs e) {
            // The form opens with the current password and hint already filled in. Passing false
            // for PopUp distinguishes this from the per-copy prompt.
            EncryptionPasswordForm f = new EncryptionPasswordForm(CopyMgr.GetEncryptionPassword(), 
                CopyMgr.GetEncryptionPasswordHint(), false);
            f.ShowDialog();
            // Whatever the form left in its static Password and Hint is stored, so the button's
            // check mark always matches the stored password.
            CopyMgr.SetEncryptionPassword(EncryptionPasswordForm.Password, EncryptionPasswordForm.Hint);
            SetPasswordButtonText();
        }
    }
}
