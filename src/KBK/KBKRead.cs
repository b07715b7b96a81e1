/*
 * Loads index/value GUID key pairs from a key file that is read whole and then classified into one
 * of three formats. A file with an .xml extension that starts with a fixed five-byte prefix is
 * parsed as it is. Any other file is decrypted with a hash of the password, after base64 decoding
 * if its first 16 bytes look like text. The resulting XML is scanned for key elements. The out
 * Status code tells which stage failed, and null is returned on every failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Crypto;
using System.IO;

namespace KBK
{
    /// <summary>
    /// Has no fields; ReadKeysFromFile keeps all its working state in locals.
    /// </summary>
    public class KBKRead
    {
        /// <summary>
        /// Read the keys from a kbk file.
        /// </summary>
        /// <param name="KbkFile">KBK File Path</param>
        /// <param name="Password">Master Password</param>
        /// <param name="Status">0 Okay, 1 File could not be opened, 2 File could not be read, 3 Decryption failed, 4 XML Error</param>
        /// <returns>The Keys that are saved in the KBK File</returns>
        public static List<IndexKeyAndGuidKey> ReadKeysFromFile(string KbkFile, string Password, out int Status)
        {
            // Read in the file.
            byte[] KeyFileBytes = null;
            FileStream DaltalixKeyFile = null;
            try
            {
                // FileShare.Read lets other readers keep the file open during the load; any open
                // failure, including a missing file, gives Status 1.
                DaltalixKeyFile = new FileStream(KbkFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch
            {
                Status = 1;
                return null;
            }
            KeyFileBytes = new byte[DaltalixKeyFile.Length];

            try
            {
                DaltalixKeyFile.Read(KeyFileBytes, 0, (int)DaltalixKeyFile.Length);
                DaltalixKeyFile.Close();
            }
            catch
            {
                // The file is also closed on this path, so a failed read does not leave the handle
                // open.
                DaltalixKeyFile.Close();
                Status = 2;
                return null;
            }


            byte[] KeyAreaInPlain;
            KeyFileFormat Format;
            // Probably the la31 version file.
            if (Path.GetExtension(KbkFile).Equals(".xml", StringComparison.InvariantCultureIgnoreCase) &&
                KeyFileBytes.Length > 5 &&
                KeyFileBytes[0] == 0x3C && KeyFileBytes[1]  == 0x3F &&
                KeyFileBytes[2] == 0x78 && KeyFileBytes[3]  == 0x6D &&
                KeyFileBytes[4] == 0x6C)
            {
                // Plain XML path: the bytes are copied unchanged and never decrypted, so the
                // password goes unused.
                Format = KeyFileFormat.XmlKeyFileFormat;
                KeyAreaInPlain = new byte[KeyFileBytes.Length];
                Array.Copy(KeyFileBytes, 0, KeyAreaInPlain, 0, KeyFileBytes.Length);
            }
            else
            {
                byte[] PasswordBytes = Encoding.Unicode.GetBytes(Password);
                // The custom hash of the UTF-16 password bytes becomes the key passed to Decrypt
                // below.
                byte[] PasswordHash = CryptoHelper.HashCustom(PasswordBytes);

                // Determine the type of KeyFile
                if (KeyFileBytes.Length < 16)
                    Format = KeyFileFormat.OldKeyFileFormat;
                else
                {
                    // The file is assumed to be base64 text unless one of its first 16 bytes fails
                    // the check below; a file under 16 bytes is always treated as the old binary
                    // format.
                    Format = KeyFileFormat.NewKeyFileFormat;
                    // 43 = + in ascii, 13 = Carriage return, 10 = newline feed, unix.
                    for (int i = 0; i < 16; i++)
                    {
                        // Only bytes 43 through 122 plus CR and LF are accepted; for example, a
                        // first byte of 0x00 or 0x7F marks the file as old-format binary, while a
                        // run of letters and digits keeps it as new.
                        if ((KeyFileBytes[i] < 43 && KeyFileBytes[i] != 13 && KeyFileBytes[i] != 10)
                            || KeyFileBytes[i] > 122)
                        {
                            Format = KeyFileFormat.OldKeyFileFormat;
                            break;
                        }
                    }
                }

                // Descrypt the stream
                try
                {
                    // New-format text decodes to the same layout as old-format bytes, so both
                    // paths read the IV and ciphertext in the same way from here on.
                    if (Format == KeyFileFormat.NewKeyFileFormat)
                    {
                        //Convert it back to ascii for the length when it can contain high bytes.
                        string SignatureStr = CryptoHelper.MakeUnicodeStringFromLowBytes(KeyFileBytes);
                        KeyFileBytes = Convert.FromBase64String(SignatureStr);
                    }

                    byte[] KeyFileIV = new byte[16];
                    // The first 16 bytes are the IV and the rest is ciphertext; in a file shorter
                    // than 16 bytes this copy throws, which ends as Status 3.
                    Array.Copy(KeyFileBytes, 0, KeyFileIV, 0, 16);

                    KeyAreaInPlain = CryptoHelper.Decrypt(KeyFileBytes, 16, KeyFileBytes.Length - 16,
                                                          PasswordHash, KeyFileIV);
                }
                catch
                {
                    Status = 3;
                    return null;
                }
            }
            // Read in all the keys into KeyInfo structs
            List<IndexKeyAndGuidKey> AllKeys = new List<IndexKeyAndGuidKey>();

            XmlDocument XmlDoc = new XmlDocument();
            // The null resolver keeps LoadXml from fetching external DTDs or entities referenced
            // by the text.
            XmlDoc.XmlResolver = null;
            XmlNodeList NodeList;
            try
            {

                if (Format == KeyFileFormat.OldKeyFileFormat)
                {
                    // Old-format plaintext is UTF-16; an empty plaintext makes the index check
                    // throw, which ends as Status 4.
                    string KeyFileXml = Encoding.Unicode.GetString(KeyAreaInPlain);
                    // BOM = 65279
                    if (KeyFileXml[0] != 65279)
                    {
                        Status = 4;
                        return null;
                    }
                    XmlDoc.LoadXml(KeyFileXml.Substring(1));
                    NodeList = XmlDoc.GetElementsByTagName("Item");
                }
                else
                {
                    // The new and the plain XML formats both arrive here as UTF-8 and use SesKey
                    // elements.
                    string KeyFileXml = Encoding.UTF8.GetString(KeyAreaInPlain);
                    XmlDoc.LoadXml(KeyFileXml);
                    NodeList = XmlDoc.GetElementsByTagName("SesKey");
                }
                // Each Key
                for (int i = 0; i < NodeList.Count; i++)
                {
                    XmlNode KeyNode = NodeList.Item(i);
                    XmlAttributeCollection Attrs = KeyNode.Attributes;

                    // If an index or value attribute is missing, or a GUID is malformed, the code
                    // throws and the whole load fails with Status 4, discarding keys already read.
                    XmlNode IndexNode = Attrs.GetNamedItem(Format == KeyFileFormat.OldKeyFileFormat ? "Index" : "KeyIndex");
                    Guid Index = new Guid(IndexNode.Value.ToString());

                    XmlNode ValueNode = Attrs.GetNamedItem(Format == KeyFileFormat.OldKeyFileFormat ? "Key" : "KeyValue");
                    Guid Value = new Guid(ValueNode.Value.ToString());

                    bool IsCurrent = false;
                    try
                    {
                        // IsCurrent is optional: when it is absent, the null node throws, the
                        // empty catch swallows the exception and the key stays non-current.
                        XmlNode IsCurrentNode = Attrs.GetNamedItem("IsCurrent");
                        IsCurrent = String.Equals(IsCurrentNode.Value, "true", StringComparison.OrdinalIgnoreCase);
                    }catch { }
                    // Guid.ToByteArray stores the first three groups little-endian, so the bytes
                    // differ from the textual digit order.
                    AllKeys.Add(new IndexKeyAndGuidKey(Index.ToByteArray(), Value.ToByteArray(), IsCurrent));

                }
            }
            catch
            {
                Status = 4;
                return null;
            }

            Status = 0;
            return AllKeys;
        }
        /// <summary>
        /// Records which decoding path was taken; only Old and New pass through decryption.
        /// </summary>
        private enum KeyFileFormat
        {
            OldKeyFileFormat = 0,
            NewKeyFileFormat = 1,
            XmlKeyFileFormat = 2
        }
        /// <summary>
        /// A key that can be used to decrypt a stream, indexed by a guid.
        /// </summary>
        public struct IndexKeyAndGuidKey
        {
            /// <summary>
            /// Index and Value each hold 16 bytes from Guid.ToByteArray; the struct keeps the array
            /// references it is given.
            /// </summary>
            public byte[] Index;
            public byte[] Value;
            public Boolean IsCurrent;
            public IndexKeyAndGuidKey(byte[] NewIndex, byte[] Newvalue, bool NewIsCurrent) 
            {
                Index = NewIndex;
                Value = Newvalue;
                IsCurrent = NewIsCurrent;
            }
        }
    }
}
