/*
 * Drives each copy dialog by itself. Sta runs every test body on a fresh STA thread and waits for
 * it to finish. Show opens a dialog modally, acts on it from its Shown handler, and closes it if
 * it is still open. Get finds a control by Name anywhere in the form's control tree, and Click
 * presses a button, so the tests set and read what a user would see. The dialogs report through
 * static fields on their form classes and on CopyMgr, so tests reset those fields before reading
 * them. The Forms collection stops xUnit from running these tests alongside the other tests in
 * that collection.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CallaVan;
using Crypto;
using Xunit;

namespace CallaVan.Tests
{
    /// <summary>
    /// Each dialog is shown modally on an STA thread (under xvfb in CI) and driven by clicks from
    /// its Shown event, as a user would. What MainFormTests drives through the main window
    /// (About, Language pick and Cancel, the password button's Cancel, overwrite Yes) is not
    /// repeated here.
    /// </summary>
    [Collection("Forms")]
    public class DialogTests
    {
        /// <summary>
        /// Windows Forms dialogs need a single-threaded apartment, so Body gets its own STA thread.
        /// The wait is capped at 60000 ms (one minute), so a dialog that never closes fails the
        /// join assertion instead of hanging the run.
        /// </summary>
        static void Sta(Action Body)
        {
            // An exception thrown on the worker thread would be lost there, so it is kept here. It
            // is rethrown on the test thread below, with the original as the InnerException.
            Exception Error = null;
            Thread t = new Thread(() => { try { Body(); } catch (Exception e) { Error = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(60000), "dialog did not close");
            if (Error != null) throw new Exception("on the STA thread", Error);
        }

        // Shows f modally and runs Act once it is on screen; whatever Act leaves open is closed,
        // and a failed assertion inside Act is rethrown here rather than in the message loop.
        static void Show(Form f, Action<Form> Act)
        {
            Exception Error = null;
            // Act runs from Shown because PerformClick does nothing on a button that cannot be
            // selected, and no button can be selected before its form is visible.
            f.Shown += (s, e) => {
                try { Act(f); } catch (Exception x) { Error = x; }
                // If Act's click has already ended the dialog, Close is skipped. Otherwise Close
                // ends ShowDialog so the thread can finish.
                if (f.Visible) f.Close();
            };
            f.ShowDialog();
            // ShowDialog hides the form but does not dispose it, so it is disposed here.
            f.Dispose();
            if (Error != null) throw new Exception("in " + f.Name, Error);
        }

        static T Get<T>(Form f, string Name) where T : Control
        {
            // Find with searchAll set to true also looks inside nested containers. Index [0]
            // throws when no control has the name, so a renamed control fails the test at once.
            return (T)f.Controls.Find(Name, true)[0];
        }

        static void Click(Form f, string Name) { Get<Button>(f, Name).PerformClick(); }

        /// <summary>
        /// OK starts disabled while the password is empty and becomes enabled once it has text.
        /// Clicking it copies the password and hint into the form's static Password, Hint and
        /// Status fields.
        /// </summary>
        [Fact]
        public void EncryptionPassword_OkDisabledWhileEmpty_OkStores()
        {
            Sta(() => {
                Show(new EncryptionPasswordForm("", "", false), f => {
                    Assert.False(Get<Button>(f, "OkButton").Enabled);
                    Get<TextBox>(f, "PasswordTextBox").Text = "secret";
                    Get<TextBox>(f, "HintTextBox").Text = "the usual";
                    Assert.True(Get<Button>(f, "OkButton").Enabled);
                    Click(f, "OkButton");
                });
                Assert.Equal("secret", EncryptionPasswordForm.Password);
                Assert.Equal("the usual", EncryptionPasswordForm.Hint);
                Assert.Equal(CopyMgr.CopyStatus.OK, EncryptionPasswordForm.Status);
            });
        }

        [Fact]
        public void EncryptionPassword_CancelDuringCopy_Aborts()
        {
            Sta(() => {
                // Status and StatusString are static and may hold leftovers from another test.
                // They are first set to values the assertions can tell apart from Abort and the
                // cancelled text.
                EncryptionPasswordForm.Status = CopyMgr.CopyStatus.OK;
                CopyMgr.StatusString = "";
                Show(new EncryptionPasswordForm("", "", true), f => Click(f, "_CancelButton"));
                Assert.Equal(CopyMgr.CopyStatus.Abort, EncryptionPasswordForm.Status);
                Assert.Equal(ResultsStrings.Cancelled, CopyMgr.StatusString);
            });
        }

        [Fact]
        public void StopCopying_NoGoesOn_YesAborts()
        {
            Sta(() => {
                // No must leave CancelStatus and StatusString as they were set. Yes must set Abort
                // and the cancelled message. The reset at the end leaves CancelStatus at OK for
                // later tests.
                CopyMgr.CancelStatus = CopyMgr.CopyStatus.OK;
                CopyMgr.StatusString = "";
                Show(new StopCopyingForm(), f => Click(f, "NoButton"));
                Assert.Equal(CopyMgr.CopyStatus.OK, CopyMgr.CancelStatus);
                Assert.Equal("", CopyMgr.StatusString);
                Show(new StopCopyingForm(), f => Click(f, "YesButton"));
                Assert.Equal(CopyMgr.CopyStatus.Abort, CopyMgr.CancelStatus);
                Assert.Equal(ResultsStrings.OperationCancelled, CopyMgr.StatusString);
                CopyMgr.CancelStatus = CopyMgr.CopyStatus.OK;
            });
        }

        [Fact]
        public void KeyForm_WrongPasswordShowsStatus_RightOneLoadsKeys_ClearDrops()
        {
            // A password-encrypted key file as KBKRead reads it: Base64 of IV + AES(XML).
            Guid Index1 = Guid.NewGuid(), Value1 = Guid.NewGuid(), Index2 = Guid.NewGuid(), Value2 = Guid.NewGuid();
            // The test expects DecryptionKeyList in document order: entry 0 carries Index1 and
            // entry 1 carries Value2, each compared in its Guid.ToByteArray form.
            string Xml = "<Keys><SesKey KeyIndex=\"" + Index1 + "\" KeyValue=\"" + Value1 + "\" IsCurrent=\"true\" />" +
                "<SesKey KeyIndex=\"" + Index2 + "\" KeyValue=\"" + Value2 + "\" /></Keys>";
            byte[] IV = new byte[16];
            // Builds a fixed IV from 7*i+1: bytes 1, 8, 15 and so on, up to 106 at i = 15.
            for (int i = 0; i < 16; i++) IV[i] = (byte)(7 * i + 1);
            // The test depends on these encodings: the XML is encrypted as UTF-8, and the key is
            // HashCustom over the UTF-16 (Encoding.Unicode) bytes of the password.
            byte[] Cipher = CryptoHelper.Encrypt(Encoding.UTF8.GetBytes(Xml),
                CryptoHelper.HashCustom(Encoding.Unicode.GetBytes("master")), IV);
            // The file holds the 16 IV bytes followed by the ciphertext. The whole array is then
            // written as one Base64 text.
            byte[] FileBytes = new byte[16 + Cipher.Length];
            IV.CopyTo(FileBytes, 0);
            Cipher.CopyTo(FileBytes, 16);
            // Each run gets a unique temporary name, and the finally block deletes the file even
            // when an assertion fails.
            string KeyFile = Path.Combine(Path.GetTempPath(), "DialogTests-" + Guid.NewGuid() + ".kbk");
            File.WriteAllText(KeyFile, Convert.ToBase64String(FileBytes));
            // The wrong-password message is read from KeyForm's own resources under the current UI
            // culture, so the check does not depend on the language.
            string WrongPassword = new ComponentResourceManager(typeof(KeyForm)).GetString("KeyFileStatus3");
            try {
                Sta(() => {
                    // Starts with no keys loaded, so the Null check after the wrong password shows
                    // that nothing was loaded.
                    CopyMgr.ClearKeyList();
                    Show(new KeyForm(), f => {
                        Get<TextBox>(f, "KeyFileTextBox").Text = KeyFile;
                        Get<TextBox>(f, "PasswordTextBox").Text = "wrong";
                        Click(f, "OkButton");
                        // A wrong password keeps the form open and shows the status text. The
                        // right password closes the form.
                        Assert.True(f.Visible);
                        Assert.Equal(WrongPassword, Get<Label>(f, "StatusLabel").Text);
                        Assert.Null(CopyMgr.DecryptionKeyList);
                        Get<TextBox>(f, "PasswordTextBox").Text = "master";
                        Click(f, "OkButton");
                        Assert.False(f.Visible);
                    });
                    Assert.Equal(2, CopyMgr.DecryptionKeyList.Count);
                    Assert.Equal(Index1.ToByteArray(), CopyMgr.DecryptionKeyList[0].Index);
                    Assert.Equal(Value2.ToByteArray(), CopyMgr.DecryptionKeyList[1].Value);
                    // ClearKeysButton sets the list back to null, not to an empty list.
                    Show(new KeyForm(), f => Click(f, "ClearKeysButton"));
                    Assert.Null(CopyMgr.DecryptionKeyList);
                });
            } finally {
                File.Delete(KeyFile);
            }
        }

        [Fact]
        public void LanguageForm_ChecksTheCurrentLanguageAndOkGivesItsCodeBack()
        {
            // Load and OK must use the same codes, or the current language shows as English.
            Sta(() => {
                using (MainForm m = new MainForm()) {
                    // LanguageForm is expected to reach m through CallaVanProg.AppMainForm. The
                    // test sets m.GuiLanguage and reads back m.NewLanguage.
                    CallaVanProg.AppMainForm = m;
                    foreach (string Code in new[] { "en", "de", "es", "fr", "it", "pt-BR", "ja", "zh-CHS", "zh-CHT" }) {
                        m.GuiLanguage = Code;
                        // NewLanguage is cleared on every round, so a code left over from the
                        // previous language cannot pass the check.
                        m.NewLanguage = null;
                        Show(new LanguageForm(), f => Click(f, "OkButton"));
                        Assert.Equal(Code, m.NewLanguage);
                    }
                }
            });
        }

        [Fact]
        public void DecryptionPasswordWithoutHint_SkipOverwriteForAllLaterFiles()
        {
            Sta(() => {
                DecryptionPasswordForm.Status = CopyMgr.CopyStatus.OK;
                Show(new DecryptionPasswordForm("protected.txt", ""), f => {
                    Assert.Equal(UIStrings.NoHint, Get<TextBox>(f, "HintTextBox").Text);
                    Assert.False(Get<Button>(f, "OkButton").Enabled);
                    Click(f, "SkipFileButton");
                });
                Assert.Equal(CopyMgr.CopyStatus.Skip, DecryptionPasswordForm.Status);
                Assert.Equal(ResultsStrings.SkippedByUser, CopyMgr.StatusString);

                // With ApplyToFutureCopies checked before No, the instance must report Skip and
                // also carry the apply-to-later-files flag.
                OverwriteForm o = new OverwriteForm("Replace it?");
                Show(o, f => {
                    Get<CheckBox>(f, "ApplyToFutureCopiesCheckBox").Checked = true;
                    Click(f, "NoButton");
                });
                Assert.Equal(CopyMgr.CopyStatus.Skip, o.Result);
                Assert.True(o.ApplyToFutureCopies);
            });
        }
    }
}
