/*
 * Drives the main window end to end. OnSta builds MainForm on an STA thread under the en-US UI
 * culture, shows it, and hands it to the test body, which sets paths, toggles menu items and
 * clicks buttons. Controls are private fields read by reflection through Get. A click that opens a
 * modal dialog blocks until that dialog closes, so WhenShown is armed before the click; its timer
 * finds the dialog and answers it from inside the dialog's modal loop. Failures inside a dialog go
 * to DialogErrors, and OnSta rethrows them after the form thread ends. Each test works in its own
 * temporary directory, created in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CallaVan.Tests
{
    // Each main-window job driven as a user would: MainForm shown on an STA thread, its buttons and
    // menu items clicked, and the dialogs they open answered by clicks once they are on screen. A
    // missing MainForm resource throws in the constructor.
    [Collection("Forms")]
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with its own empty
        /// folder.
        /// </summary>
        readonly string Dir = Path.Combine(Path.GetTempPath(), "mainform-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Written from timer handlers on the form thread and read by OnSta after the join. OnSta
        /// clears it at the start of each run.
        /// </summary>
        static readonly List<Exception> DialogErrors = new List<Exception>();

        /// <summary>
        /// Resets CopyMgr's static state (password, remembered decryption passwords, loaded keys,
        /// counters) and the Rerun flag, which earlier tests in the Forms collection may have left
        /// set.
        /// </summary>
        public MainFormTests()
        {
            Directory.CreateDirectory(Dir);
            CopyMgr.SetEncryptionPassword(null, null);
            CopyMgr.DecryptionPasswordList.Clear();
            CopyMgr.ClearKeyList();
            CallaVanProg.Rerun = false;
            CopyMgr.FilesCopied = CopyMgr.FilesSkipped = 0;
        }

        /// <summary>
        /// The recursive delete removes whatever the copies wrote under Dir.
        /// </summary>
        public void Dispose() { Directory.Delete(Dir, true); }

        /// <summary>
        /// Writes Text to a path under Dir and returns the full path. Subfolders in Name, such as
        /// out/, are created first.
        /// </summary>
        string Put(string Name, string Text)
        {
            string P = Path.Combine(Dir, Name);
            Directory.CreateDirectory(Path.GetDirectoryName(P));
            File.WriteAllText(P, Text);
            return P;
        }

        static void OnSta(Action<MainForm> Body)
        {
            Exception Error = null;
            DialogErrors.Clear();
            Thread T = new Thread(() => {
                try {
                    // The culture is fixed before MainForm is built, so the loaded resources and
                    // the English texts asserted below do not depend on the machine's language.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    MainForm F = new MainForm();
                    CallaVanProg.AppMainForm = F;
                    F.Show();
                    // Processes the messages queued by Show, such as the Shown event, before the
                    // body inspects the form.
                    Application.DoEvents();
                    // Dispose runs even when the body throws, so the window does not outlive its
                    // thread.
                    try { Body(F); } finally { F.Dispose(); }
                } catch (Exception e) { Error = e; }
            });
            T.SetApartmentState(ApartmentState.STA);
            T.Start();
            // Waits at most 120000 ms (two minutes) for the whole body, including the large copy.
            Assert.True(T.Join(120000), "form thread hung");
            // ExceptionDispatchInfo keeps the original stack trace. An error from the body wins
            // over dialog errors, and only the first dialog error is rethrown.
            if (Error != null) ExceptionDispatchInfo.Capture(Error).Throw();
            if (DialogErrors.Count > 0) ExceptionDispatchInfo.Capture(DialogErrors[0]).Throw();
        }

        static T Get<T>(object O, string Name)
        {
            // Looks only at private instance fields, which is where designer-generated controls
            // live. A wrong name makes GetField return null, and GetValue then throws.
            return (T)O.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(O);
        }

        static void Click(object O, string Name) { Get<Button>(O, Name).PerformClick(); }

        static void Menu(MainForm F, string Name) { Get<ToolStripMenuItem>(F, Name).PerformClick(); }

        static bool Checked(MainForm F, string Name) { return Get<ToolStripMenuItem>(F, Name).Checked; }

        // Answers the next dialog of type D through Act once its modal loop runs; a failure inside
        // closes the dialog and is rethrown by OnSta.
        static void WhenShown<D>(Action<D> Act) where D : Form
        {
            // A Windows Forms timer ticks on the thread that pumps messages, and a modal dialog's
            // loop pumps them too. That is how Act reaches the dialog while the click that opened
            // it is still blocked.
            System.Windows.Forms.Timer Tm = new System.Windows.Forms.Timer { Interval = 100 };
            Tm.Tick += (s, e) => {
                // Only a visible D counts, so an instance of the same type that is not on screen
                // is passed over.
                D Dlg = Application.OpenForms.OfType<D>().FirstOrDefault(f => f.Visible);
                if (Dlg == null) return;
                // The timer is stopped and disposed before Act, so a click inside Act that starts
                // another modal loop cannot make this handler run again.
                Tm.Stop();
                Tm.Dispose();
                // Closing the dialog on failure ends its modal loop, so the blocked click returns
                // instead of running into the OnSta timeout.
                try { Act(Dlg); } catch (Exception x) { DialogErrors.Add(x); Dlg.Close(); }
            };
            Tm.Start();
        }

        static void SetPaths(MainForm F, string Tab, string Source, string Destination)
        {
            Get<TextBox>(F, Tab + "SourceTextBox").Text = Source;
            Get<TextBox>(F, Tab + "DestinationTextBox").Text = Destination;
        }

        static string Results(MainForm F) { return Get<TextBox>(F, "ResultsTextBox").Text; }

        [Fact]
        public void MainWindowOpensWithBothTabsAndEnablesCopyOnlyWithBothPaths()
        {
            OnSta(F => {
                TabControl Tabs = Get<TabControl>(F, "EncryptDecryptTabControl");
                Assert.Equal(new[] { "Decrypt", "Encrypt" }, Tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                // 650x295 is the collapsed size. The results test below expects 650x600 while the
                // results box is shown.
                Assert.Equal(new System.Drawing.Size(650, 295), F.Size);
                Assert.False(Get<ProgressBar>(F, "FileProgressBar").Visible);
                Button Decrypt = Get<Button>(F, "DecryptButton"), Encrypt = Get<Button>(F, "EncryptButton");
                // Both buttons share one enabled state, and it needs both a source and a
                // destination.
                Assert.False(Decrypt.Enabled || Encrypt.Enabled);
                SetPaths(F, "Decrypt", Path.Combine(Dir, "a.txt"), "");
                Assert.False(Decrypt.Enabled || Encrypt.Enabled);
                Get<TextBox>(F, "DecryptDestinationTextBox").Text = Dir;
                Assert.True(Decrypt.Enabled && Encrypt.Enabled);
                // The Encrypt tab takes over the paths; emptying one there disables both again.
                Tabs.SelectedIndex = 1;
                Assert.Equal(Dir, Get<TextBox>(F, "EncryptDestinationTextBox").Text);
                Get<TextBox>(F, "EncryptSourceTextBox").Text = "";
                Assert.False(Decrypt.Enabled || Encrypt.Enabled);
            });
        }

        [Fact]
        public void HelpFileShipsBesideTheProgram()
        {
            // CodeBase is a URI, so Uri.LocalPath turns it into a file path. The help file must
            // sit in the same folder as the assembly that holds MainForm.
            string Help = Path.Combine(Path.GetDirectoryName(new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath), "CallaVan.chm");
            // The first four bytes must read ITSF, the signature of a compiled HTML Help file, so
            // an empty or wrong file fails as well as a missing one.
            Assert.Equal("ITSF", new string(File.ReadAllBytes(Help).Take(4).Select(b => (char)b).ToArray()));
        }

        [Fact]
        public void OptionsMenuSteersTheCopyAndLanguageAndAboutAnswer()
        {
            // Source holds "new" and out/a.txt holds "old", so the destination's text shows which
            // overwrite option took effect.
            string Source = Put("a.txt", "new"), Old = Put("out/a.txt", "old"), Out = Path.GetDirectoryName(Old);
            OnSta(F => {
                SetPaths(F, "Decrypt", Source, Out);
                // With only encrypted files copied, a plain source is reported as not encrypted
                // instead of being copied.
                Menu(F, "CopyEncryptedFilesOnlyToolStripMenuItem");
                Assert.False(Checked(F, "CopyAllFilesToolStripMenuItem"));
                Click(F, "DecryptButton");
                Assert.Contains(ResultsStrings.FileNotEncrypted, Results(F));
                Menu(F, "CopyAllFilesToolStripMenuItem");
                Menu(F, "SkipOnOverwriteToolStripMenuItem");
                // Each group of options behaves like radio items: picking one unchecks the others
                // in its group.
                Assert.False(Checked(F, "PromptBeforeOverwriteToolStripMenuItem") || Checked(F, "CopyEncryptedFilesOnlyToolStripMenuItem"));
                Click(F, "DecryptButton");
                Assert.Equal("old", File.ReadAllText(Old));
                Menu(F, "AlwaysOverwriteToolStripMenuItem");
                // With always-overwrite and delete-original both on, the destination gets "new"
                // and the source file is removed.
                Menu(F, "DeleteOriginalFileAfterCopyToolStripMenuItem");
                Assert.False(Checked(F, "SkipOnOverwriteToolStripMenuItem"));
                Click(F, "DecryptButton");
                Assert.Equal("new", File.ReadAllText(Old));
                Assert.False(File.Exists(Source));

                WhenShown<AboutBox>(A => {
                    Assert.Contains("CallaVan", A.Text);
                    Assert.Contains("1.0.0", Get<Label>(A, "LabelVersion").Text);
                    Click(A, "OkButton");
                });
                Menu(F, "AboutToolStripMenuItem");

                // Cancel in the language dialog must leave Rerun false and the main window
                // visible.
                WhenShown<LanguageForm>(L => Click(L, "_CancelButton"));
                Menu(F, "LanguageToolStripMenuItem");
                Assert.False(CallaVanProg.Rerun);
                Assert.True(F.Visible);
                // Choosing German must set Rerun, switch this thread's UI culture to "de" and hide
                // the main window.
                WhenShown<LanguageForm>(L => { Get<RadioButton>(L, "GermanRadioButton").Checked = true; Click(L, "OkButton"); });
                Menu(F, "LanguageToolStripMenuItem");
                Assert.True(CallaVanProg.Rerun);
                Assert.Equal("de", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.False(F.Visible);
                // The program then builds the window again under the new culture.
                using (MainForm Again = new MainForm()) {
                    Assert.Equal("Decrypt", Get<TabControl>(Again, "EncryptDecryptTabControl").TabPages[0].Text);
                    // With no German help file, View help falls back to the default one, as the load does
                    Again.Show();
                    Menu(Again, "ViewHelpToolStripMenuItem");
                    Assert.Equal("CallaVan.chm", Path.GetFileName(Get<HelpProvider>(Again, "HelpProvider").HelpNamespace));
                }
            });
            // The culture change ended with the form thread, but Rerun and the counters are
            // static, so they are reset for the tests that follow.
            CallaVanProg.Rerun = false;
            CopyMgr.FilesCopied = CopyMgr.FilesSkipped = 0;
        }

        [Fact]
        public void PasswordsAreAskedWithHintAndExistingDestinationAsksToOverwrite()
        {
            // plain.txt is encrypted into enc and then decrypted from there into dec.
            string Source = Put("plain.txt", "secret text"), Enc = Directory.CreateDirectory(Path.Combine(Dir, "enc")).FullName;
            string Dec = Directory.CreateDirectory(Path.Combine(Dir, "dec")).FullName;
            OnSta(F => {
                Button PasswordButton = Get<Button>(F, "EncryptPasswordButton");
                Assert.DoesNotContain("✓", PasswordButton.Text);
                Get<TabControl>(F, "EncryptDecryptTabControl").SelectedIndex = 1;
                SetPaths(F, "Encrypt", Source, Enc);
                // No password set: the copy asks for one.
                WhenShown<EncryptionPasswordForm>(E => {
                    Get<TextBox>(E, "PasswordTextBox").Text = "pw1";
                    Get<TextBox>(E, "HintTextBox").Text = "first pet";
                    Click(E, "OkButton");
                });
                // The click blocks until the copy ends, and the password dialog armed above is
                // answered while it runs.
                Click(F, "EncryptButton");
                string Protected = Path.Combine(Enc, "plain.txt");
                Assert.NotEqual("secret text", File.ReadAllText(Protected));
                // A check mark at the end of the button text shows that an encryption password is
                // set.
                Assert.EndsWith("✓", PasswordButton.Text);
                // The password button opens with what is set; Cancel keeps it.
                WhenShown<EncryptionPasswordForm>(E => {
                    Assert.Equal("pw1", Get<TextBox>(E, "PasswordTextBox").Text);
                    Assert.Equal("first pet", Get<TextBox>(E, "HintTextBox").Text);
                    Click(E, "_CancelButton");
                });
                Click(F, "EncryptPasswordButton");
                Assert.Equal("pw1", CopyMgr.GetEncryptionPassword());
                Assert.EndsWith("✓", PasswordButton.Text);

                // Clearing the remembered decryption passwords makes the decrypt ask again. The
                // dialog must show the hint given at encryption.
                CopyMgr.DecryptionPasswordList.Clear();
                Get<TabControl>(F, "EncryptDecryptTabControl").SelectedIndex = 0;
                SetPaths(F, "Decrypt", Protected, Dec);
                WhenShown<DecryptionPasswordForm>(D => {
                    Assert.Equal("first pet", Get<TextBox>(D, "HintTextBox").Text);
                    Get<TextBox>(D, "PasswordTextBox").Text = "pw1";
                    Click(D, "OkButton");
                });
                Click(F, "DecryptButton");
                string Plain = Path.Combine(Dec, "plain.txt");
                Assert.Equal("secret text", File.ReadAllText(Plain));

                // Writing "stale" makes the next decrypt meet an existing destination. Yes in the
                // overwrite dialog must bring back the decrypted text.
                File.WriteAllText(Plain, "stale");
                WhenShown<OverwriteForm>(O => Click(O, "YesButton"));
                Click(F, "DecryptButton");
                Assert.Equal("secret text", File.ReadAllText(Plain));
            });
        }

        [Fact]
        public void ResultsListEachFileAndALargeCopyShowsProgressAndCancels()
        {
            // Two small files are for the folder copy. The 1L << 30 = 1,073,741,824-byte (1 GiB)
            // file makes the single-file copy last long enough to be cancelled.
            Put("src/one.txt", "1");
            Put("src/two.txt", "2");
            string Big = Path.Combine(Dir, "big.bin"), Out = Directory.CreateDirectory(Path.Combine(Dir, "out")).FullName;
            // SetLength gives the file its size without writing its contents.
            using (FileStream S = File.Create(Big)) S.SetLength(1L << 30);
            OnSta(F => {
                Click(F, "DecryptShowResultsButton");
                TextBox ResultsBox = Get<TextBox>(F, "ResultsTextBox");
                Assert.Equal(new System.Drawing.Size(650, 600), F.Size);
                Assert.Equal(UIStrings.HideResults, Get<Button>(F, "EncryptShowResultsButton").Text);
                // The results box must lie fully inside the enlarged client area.
                Assert.True(F.ClientRectangle.Contains(ResultsBox.Bounds));

                Get<RadioButton>(F, "DecryptFoldersRadioButton").Checked = true;
                SetPaths(F, "Decrypt", Path.Combine(Dir, "src"), Out);
                Click(F, "DecryptButton");
                // Splits the results on CRLF and counts the lines that contain the copied-to text:
                // one per file, so two here. The counter label must start with "2" followed by a
                // space.
                Assert.Equal(2, Results(F).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Count(l => l.Contains(ResultsStrings.CopiedTo)));
                Assert.StartsWith("2 ", Get<Label>(F, "FilesCopiedLabel").Text);

                // During the copy, Cancel asks through StopCopyingForm, and Yes stops it.
                Get<RadioButton>(F, "DecryptFilesRadioButton").Checked = true;
                SetPaths(F, "Decrypt", Big, Out);
                bool ProgressShown = false;
                // The test depends on the copy pumping messages while it runs. This timer's ticks
                // then arrive while the DecryptButton click below is still running.
                System.Windows.Forms.Timer Tm = new System.Windows.Forms.Timer { Interval = 100 };
                Tm.Tick += (s, e) => {
                    // The button text reads Cancel while a copy is running; before that, the tick
                    // does nothing.
                    if (Get<Button>(F, "DecryptButton").Text != UIStrings.Cancel) return;
                    Tm.Stop();
                    ProgressShown = Get<ProgressBar>(F, "FileProgressBar").Visible && Get<Label>(F, "SourceAndDestinationFilesLabel").Visible;
                    // Armed before the second click, because that click opens StopCopyingForm
                    // modally.
                    WhenShown<StopCopyingForm>(S => Click(S, "YesButton"));
                    Click(F, "DecryptButton");
                };
                Tm.Start();
                Click(F, "DecryptButton");
                Assert.True(ProgressShown);
                Assert.Contains(ResultsStrings.OperationCancelled, Results(F));
                // A cancelled copy must leave no big.bin in out, hide the progress bar and restore
                // the button's text.
                Assert.False(File.Exists(Path.Combine(Out, "big.bin")));
                Assert.False(Get<ProgressBar>(F, "FileProgressBar").Visible);
                Assert.Equal("Decrypt", Get<Button>(F, "DecryptButton").Text);

                // Clicking the results button again collapses the window back to 650x295.
                Click(F, "DecryptShowResultsButton");
                Assert.Equal(new System.Drawing.Size(650, 295), F.Size);
                Assert.Equal(UIStrings.ShowResults, Get<Button>(F, "DecryptShowResultsButton").Text);
            });
        }
    }
}
