/*
 * Tests the Net2 cryptographic API and the module gate in front of Secure. The areas covered are
 * password key derivation, stream and buffer encryption, password-protected text files, file
 * encryption with RSA key pairs, signatures, challenge and response, license data, override keys
 * and SHA-1 hashing. Each test uses a fresh Net2 instance and a unique temporary folder, and tests
 * that need RSA keys generate a new pair with MakeKeys. Net2 calls return 0 on success, and a
 * failure is asserted as any nonzero status.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DALTALIX;
using DALTALIX.Auth;
using DALTALIX.SecureImpl;
using Xunit;

namespace CallaVan.Tests
{
    /// <summary>
    /// Each test gets its own instance, so Crypto and Dir are never shared, and Dispose deletes the
    /// folder.
    /// </summary>
    public class DaltalixTests : IDisposable
    {
        readonly Net2 Crypto = new Net2();
        readonly string Dir = Path.Combine(Path.GetTempPath(), "daltalix-" + Guid.NewGuid().ToString("N"));

        public DaltalixTests() { Directory.CreateDirectory(Dir); }
        public void Dispose() { Directory.Delete(Dir, true); }

        string PathOf(string Name) { return Path.Combine(Dir, Name); }

        string WriteFile(string Name, string Text)
        {
            File.WriteAllText(PathOf(Name), Text);
            return PathOf(Name);
        }

        void MakeKeys(out string PrivateKeyFile, out string PublicKeyFile)
        {
            PrivateKeyFile = PathOf("private.key");
            PublicKeyFile = PathOf("public.key");
            // Writes a private and a public key file. Calling it again with the same names
            // overwrites that pair.
            Assert.Equal(0u, Crypto.CreateRSAKeys(PrivateKeyFile, PublicKeyFile));
        }

        [Fact]
        public void DeriveKeyAndHashIsFixedPerPassword()
        {
            // Derivation is deterministic: the same password gives the same 16-byte key and
            // 20-byte hash, and a different password changes both.
            Assert.Equal(0u, Crypto.DeriveKeyAndHash("secret", out byte[] Key1, out byte[] Hash1));
            Assert.Equal(0u, Crypto.DeriveKeyAndHash("secret", out byte[] Key2, out byte[] Hash2));
            Assert.Equal(0u, Crypto.DeriveKeyAndHash("other", out byte[] Key3, out byte[] Hash3));
            Assert.Equal(16, Key1.Length);
            Assert.Equal(20, Hash1.Length);
            Assert.Equal(Key1, Key2);
            Assert.Equal(Hash1, Hash2);
            Assert.NotEqual(Key1, Key3);
            Assert.NotEqual(Hash1, Hash3);
        }

        [Fact]
        public void StreamEncryptionRoundTripsAtAnOffset()
        {
            byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] IV = Enumerable.Range(50, 16).Select(i => (byte)i).ToArray();
            // The stream offset is passed as the 8 bytes BitConverter produces for 4096, in
            // machine byte order.
            byte[] Offset = BitConverter.GetBytes(4096UL);
            byte[] Plain = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            byte[] Data = (byte[])Plain.Clone();

            // Encrypts only the 4096 bytes starting at index 100. The bytes before 100 and from
            // 4196 onward must stay unchanged.
            Assert.Equal(0u, Crypto.BufferStreamEncryption(Key, IV, Offset, Data, 100, 4096));
            Assert.Equal(Plain.Take(100), Data.Take(100));
            Assert.NotEqual(Plain.Skip(100).Take(4096), Data.Skip(100).Take(4096));
            Assert.Equal(Plain.Skip(4196), Data.Skip(4196));
            // The same block under another offset decrypts to something else.
            byte[] Other = (byte[])Data.Clone();
            // Decrypting with offset zero must not restore the plain text, which shows the result
            // depends on the offset. The status of this call is not checked.
            Crypto.BufferStreamDecryption(Key, IV, BitConverter.GetBytes(0UL), Other, 100, 4096);
            Assert.NotEqual(Plain, Other);
            Assert.Equal(0u, Crypto.BufferStreamDecryption(Key, IV, Offset, Data, 100, 4096));
            Assert.Equal(Plain, Data);
        }

        [Fact]
        public void BufferEncryptionRoundTripsInBothVariants()
        {
            // The string variant round-trips, and a wrong password is rejected with a nonzero
            // status. The B variant does the same for byte arrays.
            Assert.Equal(0u, Crypto.BufferEncryption("pw", "Hello, world", out byte[] Cipher));
            Assert.Equal(0u, Crypto.BufferDecryption("pw", Cipher, out string Clear));
            Assert.Equal("Hello, world", Clear);
            Assert.NotEqual(0u, Crypto.BufferDecryption("wrong", Cipher, out string _));

            byte[] Plain = Encoding.ASCII.GetBytes("binary data 0123456789");
            Assert.Equal(0u, Crypto.BufferEncryptionB("pw", Plain, out byte[] CipherB));
            Assert.Equal(0u, Crypto.BufferDecryptionB("pw", CipherB, out byte[] ClearB));
            Assert.Equal(Plain, ClearB);
        }

        [Fact]
        public void TextFileWriteAndReadWithPassword()
        {
            string FileName = PathOf("text.enc");
            Assert.Equal(0u, Crypto.Write(FileName, "pw", "Some text\r\nand more"));
            // The text must not appear in the file as written.
            Assert.DoesNotContain("Some text", File.ReadAllText(FileName));
            Assert.Equal(0u, Crypto.Read(FileName, "pw", out string Text));
            Assert.Equal("Some text\r\nand more", Text);
            Assert.NotEqual(0u, Crypto.Read(FileName, "wrong", out string _));
        }

        [Fact]
        public void FileEncryptAndDecryptWithPasswordAndWithKeyPair()
        {
            MakeKeys(out string PrivateKeyFile, out string PublicKeyFile);
            string Source = WriteFile("plain.txt", new string('x', 3000) + "end");
            string PublicKey = File.ReadAllText(PublicKeyFile);
            string PrivateKey = File.ReadAllText(PrivateKeyFile);

            // With false, the file needs the password to decrypt. The private key is still passed
            // through to Decrypt.
            Assert.Equal(0u, Crypto.Encrypt("pw", false, Source, PublicKey, PathOf("pw.enc")));
            Assert.Equal(0u, Crypto.Decrypt("pw", PathOf("pw.enc"), PrivateKey, PathOf("pw.out")));
            Assert.Equal(File.ReadAllBytes(Source), File.ReadAllBytes(PathOf("pw.out")));

            // A wrapped password travels in the file, encrypted to the public key.
            Assert.Equal(0u, Crypto.Encrypt("pw", true, Source, PublicKey, PathOf("key.enc")));
            // A null password makes Decrypt recover the wrapped password with the private key.
            Assert.Equal(0u, Crypto.Decrypt(null, PathOf("key.enc"), PrivateKey, PathOf("key.out")));
            Assert.Equal(File.ReadAllBytes(Source), File.ReadAllBytes(PathOf("key.out")));
        }

        [Fact]
        public void EncryptsToTheShippedPublicKey()
        {
            // The matching private key is read from the Data folder under the test's base
            // directory.
            string PrivateKey = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Public_Key.private.txt"));
            // The built-in public key is checked only by its hex prefix.
            Assert.StartsWith("30820122", Secure.PublicKey());
            string Source = WriteFile("plain.txt", "to the shipped key");
            // This overload takes no public key, so encryption goes to the built-in key.
            Assert.Equal(0u, Crypto.Encrypt("pw", true, Source, PathOf("out.enc")));
            Assert.Equal(0u, Crypto.Decrypt(null, PathOf("out.enc"), PrivateKey, PathOf("out.txt")));
            Assert.Equal("to the shipped key", File.ReadAllText(PathOf("out.txt")));
        }

        [Fact]
        public void FileSignatureVerifiesAndRefusesAChangedFile()
        {
            MakeKeys(out string PrivateKeyFile, out string PublicKeyFile);
            string Signed = WriteFile("signed.txt", "signed content");
            Assert.Equal(0u, Crypto.CreateRSAFileSignature(PrivateKeyFile, Signed, PathOf("sig")));
            Assert.Equal(0u, Crypto.VerifyRSAFileSignature(PublicKeyFile, Signed, PathOf("sig")));
            WriteFile("signed.txt", "signed contenT");
            // Changing a single character of the signed file makes verification fail.
            Assert.NotEqual(0u, Crypto.VerifyRSAFileSignature(PublicKeyFile, Signed, PathOf("sig")));
        }

        [Fact]
        public void ChallengeIsAnsweredOnlyWithThePrivateKey()
        {
            MakeKeys(out string PrivateKeyFile, out string PublicKeyFile);
            // The challenge is made with the public key. Only the matching private key reproduces
            // the expected response.
            Assert.Equal(0u, Crypto.CreateChallengeResponse(PublicKeyFile, out string Challenge, out string Expected));
            Assert.Equal(0u, Crypto.GetResponseFromChallenge(PrivateKeyFile, Challenge, out string Response));
            Assert.Equal(Expected, Response);

            MakeKeys(out string OtherPrivateKeyFile, out string _);
            // A response from another key pair must differ. Its status is not checked.
            Crypto.GetResponseFromChallenge(OtherPrivateKeyFile, Challenge, out string Wrong);
            Assert.NotEqual(Expected, Wrong);
        }

        [Fact]
        public void LicenseDataRoundTrips()
        {
            // The name and expiration put into the license come back unchanged from
            // GetLicenseData.
            Assert.Equal(0u, Crypto.GenerateLicense("2027-06-30", "Jane Doe", out string License));
            Assert.Equal(0u, Crypto.GetLicenseData(License, out string Name, out string Expiration));
            Assert.Equal("Jane Doe", Name);
            Assert.Equal("2027-06-30", Expiration);
        }

        [Fact]
        public void OverrideKeyDependsOnEveryInput()
        {
            // The same inputs give the same key, while changing the date or the user changes it.
            Assert.Equal(0u, Crypto.CreateOverrideKey("user", "admin", "2027-01-01", out string Key));
            Crypto.CreateOverrideKey("user", "admin", "2027-01-01", out string Same);
            Crypto.CreateOverrideKey("user", "admin", "2027-01-02", out string OtherDate);
            Crypto.CreateOverrideKey("usex", "admin", "2027-01-01", out string OtherUser);
            Assert.False(string.IsNullOrEmpty(Key));
            Assert.Equal(Key, Same);
            Assert.NotEqual(Key, OtherDate);
            Assert.NotEqual(Key, OtherUser);
        }

        [Fact]
        public void HashesMatchTheStandardDigests()
        {
            byte[] Data = Encoding.ASCII.GetBytes("abc");
            Assert.Equal(0u, Crypto.GetBufferHash(Data, out byte[] Sha1));
            // Compared with the standard SHA-1 digest of "abc", written as uppercase hex without
            // dashes.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", BitConverter.ToString(Sha1).Replace("-", ""));

            Assert.Equal(0u, Crypto.InitHash(Net2.ZESM_HASHTYPE_SHA1, out IntPtr Handle, out IntPtr Context));
            // Hashing "a" and then "bc" through one context must equal the one-shot digest of
            // "abc".
            Crypto.UpdateHash(Handle, Context, Encoding.ASCII.GetBytes("a"));
            Crypto.UpdateHash(Handle, Context, Encoding.ASCII.GetBytes("bc"));
            Assert.Equal(0u, Crypto.FinalizeHash(Handle, Context, out byte[] Incremental));
            Assert.Equal(Sha1, Incremental);
        }

        [Fact]
        public void SecureStaysBehindModuleAuthentication()
        {
            // Before any successful Load, the module is not authenticated and Secure.Init throws
            // ArgumentException.
            Assert.False(CommonModule.Instance.IsAuthenticated());
            Assert.Throws<ArgumentException>(() => Secure.Init(Secure.LOAD_DOT_NET2, out string _));
            // A delegate that ignores its input and returns a fixed hash must be refused, and the
            // module stays unauthenticated.
            Authenticate Wrong = (Guid[] Input, out uint Hash) => { Hash = 12345; };
            Assert.False(CommonModule.Instance.Load(Wrong));
            Assert.False(CommonModule.Instance.IsAuthenticated());
        }
    }
}
