/*
 * Runs CopyMgr.CopyToDestination end to end in a temporary folder for each test. It covers
 * encrypting files and folders into LFS containers, decrypting them back, mixed folders, key
 * files, overwrite prompts, deleting the source and cancelling. Each test writes its sources under
 * Dir and calls Run, which passes this class's handlers for passwords, overwrite prompts, progress
 * and results. The test then checks what those handlers recorded, along with the files on disk.
 * The constructor resets the static password and key state. NewSession clears the remembered
 * passwords partway through a test, and LFSFile.Open confirms that an output is a readable
 * container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Crypto;
using KBK;
using LFS;
using Xunit;
using static CallaVan.CopyMgr;

namespace CallaVan.Tests
{
    // CopyMgr and Copier keep static state, so these tests never run beside others that use them.
    [CollectionDefinition("CopyMgr", DisableParallelization = true)]
    public class CopyMgrCollection { }

    /// <summary>
    /// xUnit creates a new instance for each test, so Dir and the recording lists start fresh every
    /// time. Dispose deletes the folder together with everything the test wrote.
    /// </summary>
    [Collection("CopyMgr")]
    public class CopyEngineTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps separate runs from sharing or deleting each other's
        /// files.
        /// </summary>
        readonly string Dir = Path.Combine(Path.GetTempPath(), "copyengine-" + Guid.NewGuid().ToString("N"));
        readonly List<string> Hints = new List<string>();
        readonly List<string> Results = new List<string>();
        readonly List<ProgressFunctions> Progress = new List<ProgressFunctions>();
        /// <summary>
        /// Each overwrite prompt dequeues one answer. Dequeue throws on an empty queue, so a test
        /// must enqueue an answer for every prompt it expects.
        /// </summary>
        readonly Queue<Tuple<CopyStatus, bool>> OverwriteAnswers = new Queue<Tuple<CopyStatus, bool>>();
        int OverwritePrompts;
        string PasswordToGive = "secret";

        public CopyEngineTests()
        {
            Directory.CreateDirectory(Dir);
            // The decryption passwords, key list, encryption password and glob-type switch are
            // static and outlive a test, so all four are reset. The last call undoes the switch
            // that OldPasswordGlobTypeDecrypts turns on.
            DecryptionPasswordList.Clear();
            ClearKeyList();
            SetEncryptionPassword(null, null);
            SetEncryptionWithOldPasswordGlob(false);
        }

        public void Dispose() { Directory.Delete(Dir, true); }

        // Like MainForm.PasswordEntryHandler: a null hint asks for an encryption password.
        CopyStatus PasswordEntry(string File, string Hint, bool PopUp, out string Password, out string NewHint)
        {
            // Recording each hint lets tests count the password requests. Encrypting asks once
            // with a null hint. Decrypting in a new session asks once with the hint stored at
            // encryption, "the usual".
            Hints.Add(Hint);
            Password = PasswordToGive;
            NewHint = null;
            // A null hint stores the password for both encryption and decryption. Later files in
            // the same run are therefore not prompted again, which is why three encrypted files
            // yield a single null in Hints.
            if (Hint == null)
            {
                NewHint = "the usual";
                SetEncryptionPassword(Password, NewHint);
                AddDecryptionPassword(Password);
            }
            return CopyStatus.OK;
        }

        CopyStatus OverwritePrompt(string Dest, out bool ApplyToSubsequent)
        {
            OverwritePrompts++;
            Tuple<CopyStatus, bool> Answer = OverwriteAnswers.Dequeue();
            ApplyToSubsequent = Answer.Item2;
            return Answer.Item1;
        }

        // Like MainForm's handlers: the message is a format string for source and destination.
        void ShowResults(bool Detailed, string Message, string Source, string Dest) { Results.Add(String.Format(Message, Source, Dest)); }
        /// <summary>
        /// Only the function is kept. Counting Begin entries shows how often the progress path with
        /// Begin and End ran.
        /// </summary>
        void ShowProgress(ProgressFunctions Func, string Source, string Dest, CopyTypes Type, long Value) { Progress.Add(Func); }

        CopyStatus Run(string Source, string Dest, CopyTypes Type, DecryptOptions Option = DecryptOptions.CopyOrDecryptFiles,
            OverwriteFlags Overwrite = OverwriteFlags.AlwaysOverwrite, bool DeleteSource = false)
        {
            // Every call uses the same handlers. Only the paths, copy type, decrypt option,
            // overwrite mode and delete flag vary, and the defaults always overwrite and either
            // copy or decrypt each file.
            return CopyToDestination(P(Source), P(Dest), true, Type, Option, DeleteSource, PasswordEntry,
                Overwrite, OverwritePrompt, true, ShowProgress, true, ShowResults);
        }

        string P(string Name) { return Path.Combine(Dir, Name); }

        byte[] Write(string Name, byte[] Bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(P(Name)));
            File.WriteAllBytes(P(Name), Bytes);
            return Bytes;
        }

        byte[] Write(string Name, string Text) { return Write(Name, Encoding.UTF8.GetBytes(Text)); }

        static byte[] RandomBytes(int Count)
        {
            byte[] Bytes = new byte[Count];
            // Seeding Random with Count makes the bytes depend only on the size, so two calls with
            // the same Count return equal content.
            new Random(Count).NextBytes(Bytes);
            return Bytes;
        }

        byte[] Read(string Name) { return File.ReadAllBytes(P(Name)); }

        uint OpenStatus(string Name)
        {
            LFSFile Reader = new LFSFile();
            // Returns Open's status and closes straight away. Zero means the file passed every
            // container check.
            uint Status = Reader.Open(P(Name));
            Reader.Close();
            return Status;
        }

        // A later session: nothing remembered from the encryption
        void NewSession()
        {
            // The key list is left as it is. Only the password state is cleared, so the next
            // decryption must ask again.
            DecryptionPasswordList.Clear();
            SetEncryptionPassword(null, null);
        }

        [Fact]
        public void EncryptFileAndFolderByPassword()
        {
            byte[] A = Write("src/a.txt", "a plain text file to protect");
            byte[] B = Write("src/sub/b.bin", RandomBytes(5000));

            // Encrypts a folder, then a single file to a different name. Each result is then
            // opened as a container.
            Assert.Equal(CopyStatus.Copied, Run("src", "enc", CopyTypes.Encrypt));
            Assert.Equal(CopyStatus.Copied, Run("src/a.txt", "one.lfs", CopyTypes.Encrypt));

            // One prompt for three files shows the password given for the first file was reused.
            Assert.Equal(new string[] { null }, Hints);
            Assert.Equal(3, Results.Count(r => r == ResultsStrings.EncryptedTo));
            foreach (string Name in new[] { "enc/a.txt", "enc/sub/b.bin", "one.lfs" })
            {
                Assert.Equal(0u, OpenStatus(Name));
            }
            // The tail of the container, as long as the plain text, must not equal the plain text.
            // This shows the plain bytes are not simply stored at the end.
            Assert.NotEqual(A, Read("one.lfs").Skip(Read("one.lfs").Length - A.Length));
            Assert.NotEqual(B, Read("enc/sub/b.bin").Skip(Read("enc/sub/b.bin").Length - B.Length));

            // A folder named with a trailing separator keeps the whole relative names
            Assert.Equal(CopyStatus.Copied, Run("src" + Path.DirectorySeparatorChar, "enc2", CopyTypes.Encrypt));
            // The nested file lands under enc2/sub, just as it does without the separator.
            Assert.Equal(0u, OpenStatus("enc2/sub/b.bin"));
        }

        [Fact]
        public void DecryptSmallLargeAndEmptyFilesAskingOnceWithTheHint()
        {
            // Subfolders are walked first, so the large file comes last, after small ones
            byte[] Tiny = Write("src/sub/sub2/tiny.txt", "hi!");
            byte[] Empty = Write("src/sub/sub2/empty.bin", new byte[0]);
            // 4 MiB plus 12345 bytes, that is 4,206,649. This is the only file here large enough
            // to produce Begin and End progress.
            byte[] Big = Write("src/big.bin", RandomBytes(4 * 1024 * 1024 + 12345));
            Assert.Equal(CopyStatus.Copied, Run("src", "enc", CopyTypes.Encrypt));
            // Encryption already produced one Begin, from the big file.
            Assert.Equal(1, Progress.Count(f => f == ProgressFunctions.Begin));
            // A plain file placed among the containers must be copied as it is, not rejected.
            byte[] Note = Write("enc/sub/note.txt", "plain");

            NewSession();
            Results.Clear();
            Assert.Equal(CopyStatus.Copied, Run("enc", "dec", CopyTypes.Decrypt));

            // Only one prompt during decryption, with the hint stored at encryption, serves all
            // three containers.
            Assert.Equal(new[] { null, "the usual" }, Hints);
            Assert.Equal(Tiny, Read("dec/sub/sub2/tiny.txt"));
            Assert.Equal(Empty, Read("dec/sub/sub2/empty.bin"));
            Assert.Equal(Note, Read("dec/sub/note.txt"));
            // Skip(2) in the next assertion drops the encryption's Begin and End. What remains
            // must be exactly the decryption's single Begin and End.
            Assert.Equal(Big, Read("dec/big.bin"));
            // The threaded path showed progress and reported its own result
            Assert.Equal(new[] { ProgressFunctions.Begin, ProgressFunctions.End }, Progress.Where(f => f != ProgressFunctions.Update).Skip(2).ToArray());
            // Expected order: tiny and empty from sub/sub2 are decrypted, then note.txt from sub
            // is copied, then big.bin is decrypted.
            string D = ResultsStrings.DecryptedTo;
            Assert.Equal(new[] { D, D, ResultsStrings.CopiedTo, D }, Results);
        }

        [Fact]
        public void WrongPasswordOrDamagedContainerIsSkipped()
        {
            byte[] A = Write("a.txt", "some text");
            Run("a.txt", "a.lfs", CopyTypes.Encrypt);
            byte[] Container = Read("a.lfs");
            // Flipping one bit at byte 200 damages the area where the checkpoint is read from
            // offset 0. The second copy flips a bit past the first 4096 bytes.
            Container[200] ^= 1;
            Write("bad/check.lfs", Container);
            Container = Read("a.lfs");
            Container[4096 + 10] ^= 1;
            Write("bad/table.lfs", Container);

            NewSession();
            PasswordToGive = "wrong";
            // A wrong password fails with Error and reports NoMatchingKeyOrPassword. No output
            // file is created.
            Assert.Equal(CopyStatus.Error, Run("a.lfs", "out.txt", CopyTypes.Decrypt));
            Assert.False(File.Exists(P("out.txt")));
            Assert.Equal(ResultsStrings.NoMatchingKeyOrPassword, Results.Last());

            Results.Clear();
            // Both damaged containers are skipped as failing examination. The folder as a whole
            // returns Skip, and its output folder is never created.
            Assert.Equal(CopyStatus.Skip, Run("bad", "out", CopyTypes.Decrypt));
            Assert.Equal(2, Results.Count(r => r == ResultsStrings.Skipped + " - " + ResultsStrings.ExamineFileFailed));
            Assert.False(Directory.Exists(P("out")));
        }

        [Fact]
        public void OpenTellsPlainMissingAndDamagedFilesApart()
        {
            Write("empty", new byte[0]);
            Write("plain", RandomBytes(9000));
            Write("a.txt", "x");
            Run("a.txt", "a.lfs", CopyTypes.Encrypt);

            // The empty file fails the length check and the random file fails the signature check.
            // Both report LFS_ERROR_NO_CHECKPOINT rather than a damage error.
            Assert.Equal(Errors.LFS_ERROR_NO_CHECKPOINT, OpenStatus("empty"));
            Assert.Equal(Errors.LFS_ERROR_NO_CHECKPOINT, OpenStatus("plain"));
            Errors.LastDotNetException = null;
            // A missing file makes the FileStream constructor throw. Open stores the message and
            // returns LFS_NET_EXCEPTION.
            Assert.Equal(Errors.LFS_NET_EXCEPTION, OpenStatus("missing"));
            Assert.NotNull(Errors.LastDotNetException);

            LFSFile Reader = new LFSFile();
            Assert.Equal(0u, Reader.Open(P("a.lfs")));
            // The one-byte source "x" gives a plain length of 1 and a data stream of 1. Password
            // encryption writes the V2 password glob and no key glob.
            Assert.Equal(1, Reader.FileSize);
            Assert.Equal(1, Reader.GetDataStreamSize());
            Assert.Equal(Const.STREAM_GLOB_TYPE_V2_PASSWORD, Reader.PasswordGlobType);
            Assert.Null(Reader.KeyGlob);
            Reader.Close();
        }

        [Fact]
        public void OldPasswordGlobTypeDecrypts()
        {
            // The constructor resets this switch, so it affects only this test.
            SetEncryptionWithOldPasswordGlob(true);
            byte[] A = Write("a.txt", "the hash is stored as is");
            Run("a.txt", "a.lfs", CopyTypes.Encrypt);
            LFSFile Reader = new LFSFile();
            Assert.Equal(0u, Reader.Open(P("a.lfs")));
            Assert.Equal(Const.STREAM_GLOB_TYPE_PASSWORD, Reader.PasswordGlobType);
            Reader.Close();

            NewSession();
            // Decryption in a new session still works with the older glob type, after one prompt
            // with the hint.
            Assert.Equal(CopyStatus.Copied, Run("a.lfs", "a.out", CopyTypes.Decrypt));
            Assert.Equal(A, Read("a.out"));
            Assert.Equal(new[] { null, "the usual" }, Hints);
        }

        [Fact]
        public void DecryptMixedFolderCopiesPlainAndDecryptsEncrypted()
        {
            // The plain file (in the subfolder) comes before the encrypted ones
            byte[] Plain = Write("mix/a/plain.txt", "not secret");
            byte[] X = Write("x.txt", "secret one");
            byte[] Y = Write("y.txt", "secret two");
            Run("x.txt", "mix/x.txt", CopyTypes.Encrypt);
            Run("y.txt", "mix/y.txt", CopyTypes.Encrypt);

            // The default option copies the plain file and decrypts both containers.
            Assert.Equal(CopyStatus.Copied, Run("mix", "out1", CopyTypes.Decrypt));
            Assert.Equal(Plain, Read("out1/a/plain.txt"));
            Assert.Equal(X, Read("out1/x.txt"));
            Assert.Equal(Y, Read("out1/y.txt"));

            Results.Clear();
            // With DecryptPasswordedFiles the plain file is skipped as FileNotEncrypted, while
            // x.txt is still decrypted. Joined results serve as the failure message.
            Run("mix", "out2", CopyTypes.Decrypt, DecryptOptions.DecryptPasswordedFiles);
            Assert.False(File.Exists(P("out2/a/plain.txt")), string.Join("|", Results));
            Assert.Contains(ResultsStrings.Skipped + " - " + ResultsStrings.FileNotEncrypted, Results);
            Assert.True(File.Exists(P("out2/x.txt")), string.Join("|", Results));
            Assert.Equal(X, Read("out2/x.txt"));

            // Encrypting an existing container is refused with FileAlreadyEncrypted, and nothing
            // is written.
            Assert.Equal(CopyStatus.Error, Run("mix/x.txt", "again.lfs", CopyTypes.Encrypt));
            Assert.Equal(ResultsStrings.FileAlreadyEncrypted, Results.Last());
            Assert.False(File.Exists(P("again.lfs")));
        }

        [Fact]
        public void KeyFilesEncryptWithTheCurrentKeyAndDecryptWithoutPassword()
        {
            // Three keys, with only the middle one marked IsCurrent. Encryption must pick that
            // one.
            Guid Current = Guid.NewGuid();
            string Xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Keys>" +
                "<SesKey KeyIndex=\"" + Guid.NewGuid() + "\" KeyValue=\"" + Guid.NewGuid() + "\" />" +
                "<SesKey KeyIndex=\"" + Current + "\" KeyValue=\"" + Guid.NewGuid() + "\" IsCurrent=\"true\" />" +
                "<SesKey KeyIndex=\"" + Guid.NewGuid() + "\" KeyValue=\"" + Guid.NewGuid() + "\" /></Keys>";
            Write("keys.xml", Xml);
            // A password-encrypted key file: IV and AES ciphertext, as Base64 text
            byte[] IV = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            // The AES key is HashCustom of the UTF-16 bytes of "master". The file is Base64 of the
            // 16-byte IV followed by the ciphertext.
            byte[] Cipher = CryptoHelper.Encrypt(Encoding.UTF8.GetBytes(Xml), CryptoHelper.HashCustom(Encoding.Unicode.GetBytes("master")), IV);
            Write("keys.kbk", Convert.ToBase64String(IV.Concat(Cipher).ToArray()));

            int Status;
            Assert.Null(KBKRead.ReadKeysFromFile(P("keys.kbk"), "not the master", out Status));
            // A wrong master password returns null with status 3. The right one returns the list
            // with status 0.
            Assert.Equal(3, Status);
            List<KBKRead.IndexKeyAndGuidKey> Keys = KBKRead.ReadKeysFromFile(P("keys.kbk"), "master", out Status);
            Assert.Equal(0, Status);
            SetKeyList(Keys);

            byte[] A = Write("a.txt", "keyed secret");
            Assert.Equal(CopyStatus.Copied, Run("a.txt", "a.lfs", CopyTypes.Encrypt));
            // With a key list set, encryption takes the current key and asks for no password.
            Assert.Empty(Hints);
            LFSFile Reader = new LFSFile();
            Assert.Equal(0u, Reader.Open(P("a.lfs")));
            // The key glob begins with the current key's index GUID as 16 bytes, and no password
            // glob is written.
            Assert.Equal(Current.ToByteArray(), Reader.KeyGlob.Take(16));
            Assert.Null(Reader.PasswordGlob);
            Reader.Close();

            ClearKeyList();
            // The plain XML key file is read with a null password. Decryption then needs only the
            // matching key, again without a prompt.
            Keys = KBKRead.ReadKeysFromFile(P("keys.xml"), null, out Status);
            Assert.Equal(0, Status);
            SetKeyList(Keys);
            Assert.Equal(CopyStatus.Copied, Run("a.lfs", "a.out", CopyTypes.Decrypt));
            Assert.Equal(A, Read("a.out"));
            Assert.Empty(Hints);
        }

        [Fact]
        public void OverwritePromptSkipAndOverwrite()
        {
            // Walked in the order x1, x2, x3
            byte[] Plain = Write("src/a/b/x1", "new");
            Write("src/a/x2", "new");
            Write("src/x3", "new");
            Run("src", "enc", CopyTypes.Encrypt);
            string[] Names = { "out/a/b/x1", "out/a/x2", "out/x3" };
            byte[] Old = Encoding.UTF8.GetBytes("an older and longer file");
            // Before each run, all three outputs are rewritten with the older, longer content and
            // the prompt count is reset. Each run's outputs can then be compared with Old or
            // Plain.
            Func<OverwriteFlags, byte[][]> Decrypt = Flags =>
            {
                foreach (string Name in Names) Write(Name, Old);
                OverwritePrompts = 0;
                Run("enc", "out", CopyTypes.Decrypt, DecryptOptions.CopyOrDecryptFiles, Flags);
                return Names.Select(Read).ToArray();
            };

            // The first answer overwrites x1 without applying to the rest. The second skips x2 and
            // applies to later files, so x3 is skipped without a third prompt.
            OverwriteAnswers.Enqueue(Tuple.Create(CopyStatus.OK, false));
            OverwriteAnswers.Enqueue(Tuple.Create(CopyStatus.Skip, true));
            Assert.Equal(new[] { Plain, Old, Old }, Decrypt(OverwriteFlags.Prompt));
            Assert.Equal(2, OverwritePrompts);

            // Overwrite applied to subsequent files: one prompt writes all three.
            OverwriteAnswers.Enqueue(Tuple.Create(CopyStatus.OK, true));
            Assert.Equal(new[] { Plain, Plain, Plain }, Decrypt(OverwriteFlags.Prompt));
            Assert.Equal(1, OverwritePrompts);

            // Abort on the first prompt stops the walk, so no file is written.
            OverwriteAnswers.Enqueue(Tuple.Create(CopyStatus.Abort, false));
            Assert.Equal(new[] { Old, Old, Old }, Decrypt(OverwriteFlags.Prompt));
            Assert.Equal(1, OverwritePrompts);

            // Neither fixed mode prompts. The count checked is the one from the last run, since
            // each run resets it.
            Assert.Equal(new[] { Old, Old, Old }, Decrypt(OverwriteFlags.AlwaysSkip));
            Assert.Equal(new[] { Plain, Plain, Plain }, Decrypt(OverwriteFlags.AlwaysOverwrite));
            Assert.Equal(0, OverwritePrompts);
        }

        [Fact]
        public void OverwritePromptAnsweredNoIsReportedAsSkippedByUser()
        {
            Write("a.txt", "new");
            byte[] Old = Write("b.txt", "old");
            // StatusString is static in CopyMgr and is cleared so this run starts without a
            // leftover value.
            StatusString = null;
            OverwriteAnswers.Enqueue(Tuple.Create(CopyStatus.Skip, false));
            Run("a.txt", "b.txt", CopyTypes.Copy, Overwrite: OverwriteFlags.Prompt);
            // Exactly one result is reported, and it names SkippedByUser. The existing destination
            // keeps its old content.
            Assert.Contains(ResultsStrings.SkippedByUser, Assert.Single(Results));
            Assert.Equal(Old, Read("b.txt"));
        }

        [Fact]
        public void ContainerSkippedBeforeItsCopyIsClosed()
        {
            Write("a.txt", "x");
            Run("a.txt", "a.lfs", CopyTypes.Encrypt);
            Write("out.txt", "existing");
            // Decrypting onto an existing file with AlwaysSkip ends in Error.
            Assert.Equal(CopyStatus.Error, Run("a.lfs", "out.txt", CopyTypes.Decrypt, Overwrite: OverwriteFlags.AlwaysSkip));
            // FileShare.None fails if any handle to a.lfs is still open. Opening it this way
            // checks that the skipped decryption closed the container.
            new FileStream(P("a.lfs"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void DeleteOriginalAndEncryptDecryptInPlace()
        {
            byte[] A = Write("a.txt", "delete me after");
            // With DeleteSource, each direction removes its input, and the round trip restores the
            // original bytes.
            Assert.Equal(CopyStatus.Copied, Run("a.txt", "a.lfs", CopyTypes.Encrypt, DeleteSource: true));
            Assert.False(File.Exists(P("a.txt")));
            Assert.Equal(CopyStatus.Copied, Run("a.lfs", "a.txt", CopyTypes.Decrypt, DeleteSource: true));
            Assert.False(File.Exists(P("a.lfs")));
            Assert.Equal(A, Read("a.txt"));

            // Source and destination are the same path, so the file is encrypted in place and
            // later decrypted in place.
            Assert.Equal(CopyStatus.Copied, Run("a.txt", "a.txt", CopyTypes.Encrypt, DeleteSource: true));
            Assert.Equal(0u, OpenStatus("a.txt"));
            Assert.Equal(CopyStatus.Copied, Run("a.txt", "a.txt", CopyTypes.Decrypt));
            Assert.Equal(A, Read("a.txt"));
            // Only a.txt remains, so in-place runs leave no temporary files behind.
            Assert.Equal(new[] { "a.txt" }, Directory.GetFileSystemEntries(Dir).Select(Path.GetFileName));
        }

        [Fact]
        public void CancelDuringALargeCopyAbortsAndStopsTheWalk()
        {
            Write("src/sub/big.bin", RandomBytes(8 * 1024 * 1024));
            Write("src/small.txt", "after the big one");
            // BytesCopied is static and must start at zero, or the canceller would fire at once.
            Copier.BytesCopied = 0;
            Thread Canceller = new Thread(() =>
            {
                while (Volatile.Read(ref Copier.BytesCopied) == 0) Thread.Yield();
                // Once copying has begun, the background thread requests an abort through the
                // static CancelStatus.
                CancelStatus = CopyStatus.Abort;
            });
            // As a background thread, it cannot keep the test process alive if it never ends.
            Canceller.IsBackground = true;
            Canceller.Start();

            // The subfolder is walked first, so the abort arrives during big.bin. No partial
            // big.bin is left, and small.txt is never reached.
            Assert.Equal(CopyStatus.Abort, Run("src", "enc", CopyTypes.Encrypt));
            Canceller.Join();
            Assert.False(File.Exists(P("enc/sub/big.bin")));
            Assert.False(File.Exists(P("enc/small.txt")));
        }
    }
}
