using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Reflection;

using DALTALIX.SecureImpl;
using LFS;
using LFS.Structs;
using KBK;
using static KBK.KBKRead;

namespace CallaVan
{
  // This class manages copying or encrypting files or directories from one location
  // to another, optionally deleting the source files.
  public static class CopyMgr
  {
    // Prototype for a function which displays the password entry modal dialog
    // Output arguments:
    //    Password       Specified password
    //    NewHint        New Password hint
    public delegate CopyStatus PasswordEntryDelegate(string Source, string Hint, bool PopUp, out string Password, out string NewHint);

    // Prototype for function which queries the user if he wishes to overwrite a file
    // Output arguments:
    //    ApplyToSubsequent: whether to overwrite or skip all subsequent files
    public delegate CopyStatus OverwritePromptDelegate(string Dest, out bool ApplyToSubsequent);

    // Prototype for callback to display progress
    public delegate void ShowProgressDelegate(ProgressFunctions Func, string Source, string Dest, CopyTypes Type, long Value);
    public enum ProgressFunctions
    {
      Begin = 0,
      Update,
      End
    }

    // Prototype for callback to show results of copy operations
    public delegate void ShowResultsDelegate(bool ShowDetailedResults, string Message, string Source, string Dest);

    // Simple struct to hold a 16 byte key and 20 byte hash code
    public struct KeyAndHash
    {
      public byte[] Key;
      public byte[] Hash;
      public KeyAndHash(byte[] NewKey, byte[] NewHash)
      {
        Key = NewKey;
        Hash = NewHash;
      }
    }

    // Public data
    public static List<IndexKeyAndGuidKey> DecryptionKeyList = null;
    public static List<KeyAndHash> DecryptionPasswordList = new List<KeyAndHash>();

    // Imports
    private static DALTALIX.SecureImpl.Net2 CryptoObj = null;

    // Exports
    public static int FilesCopied = 0;
    public static int FilesSkipped = 0;

    // Constants
    private const int MINIMUM_MULTITHREADED_SIZE = 4194304;

    // Defines
    public enum CopyTypes
    {
      Copy = 0,
      Encrypt = 1,
      Decrypt = 2
    }

    public enum DecryptOptions
    {
      CopyOrDecryptFiles = 0,
      DecryptSesFiles = 1,
      DecryptPasswordedFiles = 2
    }

    public enum OverwriteFlags
    {
      Prompt = 1,
      AlwaysSkip = 2,
      AlwaysOverwrite = 3
    }

    public enum CopyStatus
    {
      OK = 0,
      Copied,
      Decrypted,
      Encrypted,
      Skip,
      Error,
      Abort,
      ErrorAndAbort
    }

    // Private data
    private static PasswordEntryDelegate InternalPasswordEntryHandler;
    private static bool InternalShowProgress;
    private static ShowProgressDelegate InternalShowProgressHandler;  
    private static OverwritePromptDelegate InternalOverwritePromptHandler;
    private static OverwriteFlags InternalOverwriteOpts;
    private static bool InternalShowResults;
    private static ShowResultsDelegate InternalShowResultsHandler;
    private static int DirectoryPrefixLength;
    private static CopyTypes RequestedCopyType;
    private static bool RequestedShowProgress;

    // Exports
    public static CopyTypes InternalCopyType;
    public static DecryptOptions InternalDecryptOption;
    public static string StatusString;
    internal static CopyStatus CancelStatus;

    private static bool CompareByteArrays(byte[] Array1, byte[] Array2)
    {
      if (Array1.Length != Array2.Length)
      {
        return false;
      }

      for (int i = 0; i < Array1.Length; i++)
      {
        if (Array1[i] != Array2[i])
        {
          return false;
        }
      }
      return true;
    }

    private static uint GetComparisonHashAndStreamKey(uint PasswordGlobType, byte[] Key, byte[] IV, byte[] Hash,
      byte[] EncryptedStreamKey, out byte[] ComparisonHash, out byte[] StreamKey)
    {
      uint Status = DecryptStreamKey(Key, IV, EncryptedStreamKey, out StreamKey);
      if (Status != 0)
      {
        StreamKey = null;
        ComparisonHash = null;
        return Status;
      }

      // Glob type 3 XORs the first 16 bytes of the hash with the decrypted stream key before
      // comparing, which ties the stored hash to that key.
      if (PasswordGlobType != Const.STREAM_GLOB_TYPE_V2_PASSWORD)
      {
        ComparisonHash = new byte[20];
        Array.Copy(Hash, 0, ComparisonHash, 0, 20);
      }
      else
      {
        ComparisonHash = new byte[20];
        Array.Copy(Hash, 0, ComparisonHash, 0, 20);
        XorArray(StreamKey, ComparisonHash, 0, 16);
      }
      return 0;
    }

    // Create the path portion up to the last directory portion
    private static CopyStatus CreatePathElements(string Dest)
    {
      // Creates only the parent directories; an index of 0 or 1 (a bare or drive-relative name)
      // creates nothing.
      int endpath = Dest.LastIndexOfAny(new char[] { Path.DirectorySeparatorChar, '\\' });
      if (endpath > 1)
      {
        string path = Dest.Substring(0, endpath);
        try
        {
          Directory.CreateDirectory(path);
        }
        catch (Exception e)
        {
          StatusString = ResultsStrings.PathCreateFailed + " - " + e.ToString();
          return CopyStatus.Error;
        }
      }
      return CopyStatus.OK;
    }

    private static CopyStatus CanWriteDestinationFile(string Destination)
    {
      if (!File.Exists(Destination))
      {
        return CopyStatus.OK;
      }

      // An existing file with an overwrite option in effect; no prompt involved
      if (InternalOverwriteOpts == OverwriteFlags.AlwaysOverwrite)
      {
        return CopyStatus.OK;
      }
      else if (InternalOverwriteOpts == OverwriteFlags.AlwaysSkip)
      {
        StatusString = ResultsStrings.FileExists;
        return CopyStatus.Skip;
      }
      else
      {
        // An existing file algorithm, and need to consult with the user about overwriting
        bool ApplyToSubsequent = false;
        // The prompt's Skip answer may also set AlwaysSkip, and any other non-Abort answer means
        // overwrite.
        CopyStatus Status = InternalOverwritePromptHandler(Destination, out ApplyToSubsequent);
        if (Status == CopyStatus.Abort)
        {
          StatusString = ResultsStrings.OperationCancelled;
          return CopyStatus.Abort;
        }
        else if (Status == CopyStatus.Skip)
        {
          if (ApplyToSubsequent)
          {
            // Apply to subsequent overwrite decisions
            InternalOverwriteOpts = OverwriteFlags.AlwaysSkip;
          }
          StatusString = ResultsStrings.SkippedByUser;
          return CopyStatus.Skip;
        }
        else
        {
          // No subsequent prompting if overwrite of source file
          if (ApplyToSubsequent)
          {
            InternalOverwriteOpts = OverwriteFlags.AlwaysOverwrite;
          }
          return CopyStatus.OK;
        }
      }
    }

    private static string AddExecPath(string File)
    {
      string ExecutingAssemblyPath = Assembly.GetExecutingAssembly().Location;
      string ExecutablePath = Path.GetDirectoryName(ExecutingAssemblyPath);
      return Path.Combine(ExecutablePath, File);
    }

    private static CopyStatus CopyFile(string SourceFile, string Destination, bool DeleteSource, out string DestinationFile)
    {
      InternalCopyType = RequestedCopyType;
      InternalShowProgress = RequestedShowProgress;
      // The outer test reads as (trailing backslash AND non-empty) OR existing directory; when it
      // holds, the destination names a folder and the source's path below DirectoryPrefixLength is
      // appended to it.
      if ((Destination.Length > 0) && (Destination[Destination.Length - 1] == '\\') || Directory.Exists(Destination))
      {
        // DirectoryPrefixLength is the index of the separator ending the source root, so +1 starts
        // at the first character of the relative path; e.g. root "C:\data" (length 7) and file
        // "C:\data\a\b.pst" give "a\b.pst".
        string Filename = SourceFile.Substring(DirectoryPrefixLength + 1);
        // Adds a separator only when neither side supplies one, so "D:\out" + "a\b.pst" becomes
        // "D:\out\a\b.pst" rather than "D:\outa\b.pst".
        if (Filename[0] != '\\' && Destination.Length > 1 && Destination[Destination.Length - 1] != '\\')
        {
          DestinationFile = Destination + '\\' + Filename;
        }
        else
        {
          DestinationFile = Destination + Filename;
        }
      }
      else
      {
        DestinationFile = Destination;
      }

      // Receives datastream size.
      long DataStreamSize = -1;

      LFSFile LfsFileReader = new LFSFile();

      // Test to see if the LFS file can be opened
      uint Status = LfsFileReader.Open(SourceFile);
      
      // This open status means the file could not be opened as a protected file at all; it is
      // skipped rather than counted as an error.
      if (Status == Errors.LFS_NET_EXCEPTION)
      {
        StatusString = ResultsStrings.FileNotOpened;
        LfsFileReader.Close();
        return CopyStatus.Skip;
      }
      else if (Status == Errors.LFS_ERROR_NO_CHECKPOINT)
      {
        if (InternalCopyType == CopyTypes.Decrypt)
        {
          if (InternalDecryptOption != DecryptOptions.CopyOrDecryptFiles)
          {
            StatusString = ResultsStrings.FileNotEncrypted;
            LfsFileReader.Close();
            return CopyStatus.Skip;
          }
          InternalCopyType = CopyTypes.Copy;
        }
      }
      else if (Status == 0)
      {
        if ((InternalCopyType == CopyTypes.Encrypt) || (InternalCopyType == CopyTypes.Copy))
        {
          StatusString = ResultsStrings.FileAlreadyEncrypted;
          // The stream size is read before Close, so the size estimate can use it instead of the
          // on-disk length.
          DataStreamSize = LfsFileReader.GetDataStreamSize();
          LfsFileReader.Close();
          return CopyStatus.Skip;
        }
      }
      else
      {
        StatusString = ResultsStrings.ExamineFileFailed;
        LfsFileReader.Close();
        return CopyStatus.Skip;
      }

      long SizeEstimate = DataStreamSize;
      // With no stream size known, the on-disk length is rounded up to a 4096-byte multiple; e.g.
      // 10000 bytes gives an estimate of 12288.
      if (DataStreamSize < 0)
      {
        FileInfo FileInformation = new FileInfo(SourceFile);

        SizeEstimate = (FileInformation.Length + 4095) & ~4095;
        DataStreamSize = FileInformation.Length;
      }

      if (InternalCopyType == CopyTypes.Encrypt)
      {
        // Encryption overhead: 24 bytes per 64 KiB block plus 16 spare blocks, plus 16384; e.g.
        // 1,000,000 bytes is 16 blocks, so (16+16)*24+16384 = 17152 extra.
        SizeEstimate += (((DataStreamSize + 65535) / 65536) + 16) * 24 + 16384;
      }

      // Determine how much free space there is on the volume 
      // of the destination.
      try
      {
        // DriveInfo accepts a full path and uses its root; any failure here just skips the space
        // check and the copy goes ahead.
        DriveInfo di = new System.IO.DriveInfo(DestinationFile);
        long FreeSpace = di.TotalFreeSpace;

        if (SizeEstimate > FreeSpace) 
        {
          StatusString = ResultsStrings.InsufficientSpaceOnTarget;
          LfsFileReader.Close();
          return CopyStatus.Skip;
        }
      }
      catch
      { }

      // Check if file to copy to exists or not and possibly prompt for and act on overwrite
      CopyStatus CheckResult = CanWriteDestinationFile(DestinationFile);
      if (CheckResult != CopyStatus.OK)
      {
        LfsFileReader.Close();
        return CheckResult;
      }

      // Check if the correct precondidions for encryption are in order
      if (InternalCopyType == CopyTypes.Encrypt)
      {
        // A password is asked for only when neither a key index nor a session password is set;
        // once entered it is reused for every later file.
        if ((Copier.EncryptionKeyIndex == null) && (Copier.EncryptionPassword == null))
        {
          // Get password for overall encryption
          CheckResult = InternalPasswordEntryHandler(SourceFile, null, true, out Copier.EncryptionPassword, out Copier.EncryptionPasswordHint);
          if (CheckResult != CopyStatus.OK)
          {
            LfsFileReader.Close();
            return CheckResult;
          }

          // If they want password encryption added, then also add the password
          // to the decryption list
          CheckResult = AddDecryptionPassword(Copier.EncryptionPassword);
          if (CheckResult != CopyStatus.OK)
          {
            LfsFileReader.Close();
            return CheckResult;
          }
        }
      }
      else
      {
        if (Status == 0)
        {
          // Cleared first so a stream key from the previous file can never be reused for this one.
          Copier.DecryptionStreamKey = null;

          // Stream is present; check that any prior encryption is known to us
          byte[] KeyIndex = new byte[16];

          // Bytes 0-15 of KeyGlob are the key index, 16-31 the IV and 32-47 the encrypted stream
          // key.
          if (LfsFileReader.KeyGlob != null)
          {
            Array.Copy(LfsFileReader.KeyGlob, 0, KeyIndex, 0, 16);
          }

          // Try DALTALIX/KBK decryption first
          if ((LfsFileReader.KeyGlob != null) &&
              !CompareByteArrays(KeyIndex, Const.NoSesKeyGuid.ToByteArray()) &&
              (DecryptionKeyList != null))
          {
            // This source file has an encryption KeyGlob
            // See if the key (in the KeyGlob) is decrypted
            byte[] DecryptionKey = null;

            for (int j = 0; j < DecryptionKeyList.Count; j++)
            {
              if (CompareByteArrays(DecryptionKeyList[j].Index, KeyIndex))
              {
                // Key is decrypted
                DecryptionKey = new byte[16];
                Array.Copy(DecryptionKeyList[j].Value, 0, DecryptionKey, 0, 16);
                break;
              }
            }

            if (DecryptionKey == null)
            {
              // Key is not decrypted
              if (LfsFileReader.PasswordGlob == null)
              {
                StatusString = ResultsStrings.NoMatchingKeyOrPassword;
                LfsFileReader.Close();
                return CopyStatus.Skip;
              }
              else
              {
                Copier.DecryptionStreamKey = null;
              }
            }
            else
            {
              // Now we have the key (DecryptionKey), decypt the stream key,
              // confirming its validity as we go
              byte[] DecryptionStreamIV = new byte[16];
              Array.Copy(LfsFileReader.KeyGlob, 16, DecryptionStreamIV, 0, 16);

              // Hash the confirmation values
              ulong Tally = 0;
              int i;
              for (i = 0; i < 16; i++)
              {
                Tally += DecryptionKey[i];
              }
              for (i = 0; i < 16; i++)
              {
                Tally += DecryptionStreamIV[i];
              }

              Copier.DecryptionStreamKey = new byte[16];
              Array.Copy(LfsFileReader.KeyGlob, 32, Copier.DecryptionStreamKey, 0, 16);

              Net2 localCryptoObj = GetCryptoObj();
              Status = localCryptoObj.BufferStreamDecryption(DecryptionKey, DecryptionStreamIV,
                GetBytesFromULong(Tally), Copier.DecryptionStreamKey);

              if (Status != 0)
              {
                // If encrpytion is by password, then do not return error but
                // proceed with attempting password decryption
                if (LfsFileReader.PasswordGlob == null)
                {
                  StatusString = ResultsStrings.DecryptionOfFileKeyFailed;
                  LfsFileReader.Close();
                  return CopyStatus.Error;
                }
                else
                {
                  Copier.DecryptionStreamKey = null;
                }
              }
            }
          }

          if ((Copier.DecryptionStreamKey == null) && (LfsFileReader.PasswordGlob != null))
          {
            // If here, there was no KeyGlob, and/or one exists but could not be 
            // decrypted and/or there was no key in the key list.
            // Before raising a password entry dialog, check the list of passwords
            // decrypted from previous files.
            DPS_PASSWORD_GLOB PasswordGlob = (DPS_PASSWORD_GLOB)Raw.RawDeserialize(LfsFileReader.PasswordGlob, 0, typeof(DPS_PASSWORD_GLOB));

            if (PasswordGlob == null)
            {
              StatusString = ResultsStrings.DecryptionOfFileKeyFailed;
              LfsFileReader.Close();
              return CopyStatus.Error;
            }

            byte[] ComparisonHash, CandidateKey;

            Net2 localCryptoObj = GetCryptoObj();

            int i;
            // Each stored password is tried first; a hash match means the password is known and
            // its decrypted stream key is used with no prompt.
            for (i = 0; i < DecryptionPasswordList.Count; i++)
            {
              // A failed derivation leaves ComparisonHash null, so only a zero status is compared.
              Status = GetComparisonHashAndStreamKey(LfsFileReader.PasswordGlobType, DecryptionPasswordList[i].Key, PasswordGlob.InitVector, PasswordGlob.Hash, PasswordGlob.StreamKeyBytes, out ComparisonHash, out CandidateKey);
              
              if (Status == 0 && CompareByteArrays(DecryptionPasswordList[i].Hash, ComparisonHash))
              {
                // Matching password was previously entered
                Copier.DecryptionStreamKey = CandidateKey;
                break;
              }
            }
            // Reaching the end of the list means no stored password matched, so the user is
            // prompted with the file's hint.
            if (i == DecryptionPasswordList.Count)
            {
              // File can be encrypted by a password & a password is not familiar
              string Hint = Formatting.BytePairsToString(PasswordGlob.Hint, 0, (int)PasswordGlob.HintLength);
              CheckResult = InternalPasswordEntryHandler(SourceFile, Hint, true, out string Password, out string NewHint);
              if (CheckResult != CopyStatus.OK)
              {
                LfsFileReader.Close();
                return(CheckResult);
              }
              CheckResult = AddDecryptionPassword(Password);
              if (CheckResult != CopyStatus.OK)
              {
                LfsFileReader.Close();
                return CheckResult;
              }

              // Newly added password will be the last element in the list
              i = DecryptionPasswordList.Count - 1;
              Status = GetComparisonHashAndStreamKey(LfsFileReader.PasswordGlobType, DecryptionPasswordList[i].Key, PasswordGlob.InitVector, PasswordGlob.Hash, PasswordGlob.StreamKeyBytes, out byte[] NewComparisonHash, out byte[] NewCandidateKey);
            
              if (Status == 0 && CompareByteArrays(DecryptionPasswordList[i].Hash, NewComparisonHash))
              {
                // Matching password was previously entered
                Copier.DecryptionStreamKey = NewCandidateKey;
              }
            }
          }

          // Both routes failed or the password was wrong, so the file is skipped rather than
          // written as garbage.
          if (Copier.DecryptionStreamKey == null)
          {
            StatusString = ResultsStrings.NoMatchingKeyOrPassword;
            LfsFileReader.Close();
            return CopyStatus.Skip;
          }
        }
      }

      // Here only if
      //  1) Not overwriting a file; or
      //  2) Overwriting a file with a valid destination file name and
      //     overwrite confirmation or rule to write
      //     Note that overwriting a file with a destination directory causes
      //     the destination file to be the name of the directory (awkward and 
      //     undocumented) e.g.:
      //     src:  d:\1.txt
      //     dst:  d:\2.txt\
      //     That just copies d:\1.txt to d:\2.txt under the current directory
      //     because Copier.Copy opens the destination as File not Directory
      CopyStatus CPResult = CreatePathElements(DestinationFile);
      if (CPResult != CopyStatus.OK)
      {
        LfsFileReader.Close();
        return CPResult;
      }

      // The source/destination are now OK for copying
      // Configure the file reader/writers
      if (InternalCopyType == CopyTypes.Decrypt)
      {
        // For decryption the open LFS reader is handed to Copier, so it must not be closed here.
        Copier.LfsFileReader = LfsFileReader;
        Copier.DecryptionStreamIV = LfsFileReader.InitVector;

        // LfsFileReader is closed by Copier.Copy
      }
      else
      {
        // For copy or encrypt the LFS reader was only used for probing; the source is reopened as
        // a plain byte stream.
        LfsFileReader.Close();
        try
        {
          FileStream InputFileStream = new FileStream(SourceFile, FileMode.Open, FileAccess.Read);
          Copier.PlainFileReader = new BinaryReader(InputFileStream);
        }
        catch (Exception e)
        {
          Copier.StatusString = ResultsStrings.FileNotOpened;
          Copier.StatusString += e.ToString();
          return CopyStatus.Error;
        }
      }

      bool CopyingOverItself = false;
      // Only the full path strings are compared, ignoring case; different spellings of the same
      // file are not detected.
      if (String.Equals(SourceFile, DestinationFile, StringComparison.OrdinalIgnoreCase))
      {
        // This check which does not consider the path is consistent with
        // Windows Explorer and it's better than only checking that
        // encryption is in place because that leaves the possibility open
        // to overwrite a file with a file with a different name (but
        // saved at the same pathname)
        if (InternalCopyType == CopyTypes.Copy)
        {
          Copier.StatusString = ResultsStrings.CannotCopyFileOverItself;
          Copier.PlainFileReader.Close();
          return CopyStatus.Error;
        }
        // Encrypting or decrypting in place writes to "<name>.new" and swaps files afterwards,
        // since the source is still open for reading.
        CopyingOverItself = true;

        // Write to .new file, because cannot have reader and writer on same file
        DestinationFile = DestinationFile + ".new";
      }

      try
      {
        FileStream OutputFileStream = new FileStream(DestinationFile, FileMode.Create, FileAccess.Write);
        Copier.PlainFileWriter = new BinaryWriter(OutputFileStream);
      }
      catch (Exception e)
      {
        Copier.StatusString = ResultsStrings.FileNotOpened;
        Copier.StatusString += e.ToString();
        if (InternalCopyType == CopyTypes.Decrypt)
        {
          LfsFileReader.Close();
        }
        else
        {
          Copier.PlainFileReader.Close();
        }
        return CopyStatus.Error;
      }

      // Only show progress and setup the monitoring thread if the
      // file is larger than a minimum size - else copying should be quick
      if (DataStreamSize < MINIMUM_MULTITHREADED_SIZE)
      {
        InternalShowProgress = false;
      }

      CopyStatus CopyResult;
      if (!InternalShowProgress)
      {
        Copier.Copy();
        StatusString = Copier.StatusString;
        CopyResult = Copier.Status;
      }
      else
      {
        // Show the progress bar modal dialog
        if (InternalShowProgress)
        {
          InternalShowProgressHandler(ProgressFunctions.Begin, SourceFile, DestinationFile, InternalCopyType, DataStreamSize);
        }

        // Create a thread to perform the copy
        Copier.BytesCopied = 0;
        // The copy runs on a worker thread while this thread polls Copier.BytesCopied; the UI
        // culture is copied so its messages use the same language.
        ThreadStart l_executer = new ThreadStart(Copier.Copy);
        Thread copierThread = new Thread(l_executer);
        copierThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
        copierThread.Start();

        // Cycle on say 1/2 second intervals, retrieving back the bytes copied
        // and updating the progress dialog
        try
        {
          long UpdateCopied = 0;

          while (true)
          {
            Thread.Sleep(500);

            // Has the copy function ended?
            if (Copier.Status != CopyStatus.OK)
            {
              break; 
            }

            // Should the progress bar be updated?
            if (Copier.BytesCopied > UpdateCopied)
            {
              UpdateCopied = Copier.BytesCopied;
              if (InternalShowProgress)
              {
                InternalShowProgressHandler(ProgressFunctions.Update, null, null, CopyTypes.Copy, UpdateCopied);
              }
            }
          }
          CopyResult = Copier.Status;
        }
        catch (Exception e)
        {
          StatusString = ResultsStrings.CopyFailedTo + " - " + e.ToString();
          CopyResult = CopyStatus.Error;
        }
      }// End else there is no progress display

      try
      {
        // Writer and reader are closed before any move or delete, since open handles would block
        // them.
        Copier.PlainFileWriter.Close();
        if (InternalCopyType == CopyTypes.Decrypt)
        {
          LfsFileReader.Close();
        }
        else
        {
          Copier.PlainFileReader.Close();
        }
      }
      catch
      { }

      // If copying over itself, and the copy was successful, move the original to
      // .old and then move the .new file to the original filename
      if (CopyResult == CopyStatus.Copied)
      {
        if (CopyingOverItself)
        {
          try
          {
            FileInfo oldFileInfo = new FileInfo(SourceFile);
            // Swap order: original to ".old", ".new" to the original name, then delete ".old"; a
            // failure at the second step restores ".old".
            oldFileInfo.MoveTo(SourceFile + ".old");
          }
          catch (Exception e)
          {
            StatusString = ResultsStrings.CopyFailedTo + " - " + e.ToString();
            CopyResult = CopyStatus.Error;
          }

          if (CopyResult == CopyStatus.Copied)
          {
            try
            {
              FileInfo newFileInfo = new FileInfo(DestinationFile);
              newFileInfo.MoveTo(SourceFile);
            }
            catch (Exception e)
            {
              StatusString = ResultsStrings.CopyFailedTo + " - " + e.ToString();
              CopyResult = CopyStatus.Error;
              // Restore the .old file being careful not to clobber a .new file if something odd happened
              try
              {
                FileInfo oldFileInfo = new FileInfo(SourceFile + ".old");
                oldFileInfo.MoveTo(SourceFile);
              }
              catch
              { }
            }
          }

          if (CopyResult == CopyStatus.Copied)
          {
            // Cool - no errors; delete the originals
            File.Delete(SourceFile + ".old");        
            // In place, the source has become the result, so it must not be deleted below.
            DeleteSource = false;
          }
        }
      }

      // Tidy up
      if (CopyResult != CopyStatus.Copied)
      {
        // If not already copied; in place this is the ".new" file
        File.Delete(DestinationFile);
      }
      if (DeleteSource && (CopyResult == CopyStatus.Copied))
      {
        File.Delete(SourceFile);
      }

      if (InternalShowProgress)
      {
        // Forces the bar to 100% before closing it, since polling may have stopped short of the
        // end.
        InternalShowProgressHandler(ProgressFunctions.Update, null, null, CopyTypes.Copy, DataStreamSize);
        InternalShowProgressHandler(ProgressFunctions.End, null, null, CopyTypes.Copy, 0);
      }
      return CopyResult;
    }

    // Displays the results of copying a file.
    //   Inputs:  Status        Result of copying  
    //            Source        Full Source path
    //            Destination   Full Destination path
    private static void DisplayResults(CopyStatus Status, string Source, string Destination)
    {
      // Aborts count as skips and errors as skipped files; OK and other results change neither
      // counter.
      if (Status == CopyStatus.Skip || Status == CopyStatus.Abort)
      {
        FilesSkipped++;
        InternalShowResultsHandler(InternalShowResults, ResultsStrings.Skipped + " - " + StatusString, Source, Destination);
      }
      else if (Status == CopyStatus.Error || Status == CopyStatus.ErrorAndAbort)
      {
        FilesSkipped++;
        InternalShowResultsHandler(InternalShowResults, StatusString, Source, Destination);
      }
      else if (Status == CopyStatus.Copied)
      {
        FilesCopied++;
        InternalShowResultsHandler(InternalShowResults, StatusString, Source, Destination);
      }
    }

    private static CopyStatus TraverseSubdirectory(DirectoryInfo DirInfo, string Destination, 
      bool DeleteSource, bool IncludeSubdirectories, bool ParentIsRoot,
      bool GrandparentIsRoot)
    {
      CopyStatus Status = CopyStatus.OK;

      try
      {
        if (IncludeSubdirectories)
        {
          foreach (DirectoryInfo SubDirInfo in DirInfo.GetDirectories())
          {
            // Entries "." and ".." are never returned by GetDirectories; the check is only a
            // guard.
            if (!SubDirInfo.Name.Equals(".") && !SubDirInfo.Name.Equals(".."))
            {
              // Skip SVI: DALTALIX_DmkDC
              if (!GrandparentIsRoot || 
                !String.Equals(DirInfo.Name, "System Volume Information", StringComparison.OrdinalIgnoreCase) || 
                !SubDirInfo.Name.Equals(@"DALTALIX_DmkDC"))
              {
                // The parent's ParentIsRoot becomes the child's GrandparentIsRoot, moving the root
                // flags one level down.
                Status = TraverseSubdirectory(SubDirInfo, Destination, DeleteSource, true, false, ParentIsRoot);
                if (Status == CopyStatus.Abort || Status == CopyStatus.ErrorAndAbort)
                {
                  return Status; 
                }
              }
            }
          }
        }

        FileInfo[] fileInfos = DirInfo.GetFiles();
        foreach (FileInfo fInfo in fileInfos)
        {
          try
          {
            FileAttributes FileAttrs = fInfo.Attributes;

            // Device, offline, reparse-point, system and hidden files are silently skipped and
            // never counted.
            if (((FileAttrs & FileAttributes.Device) == 0) && 
              ((FileAttrs & FileAttributes.Offline) == 0) && 
              ((FileAttrs & FileAttributes.ReparsePoint) == 0) && 
              ((FileAttrs & FileAttributes.System) == 0) && 
              ((FileAttrs & FileAttributes.Hidden) == 0))
            {
              string DestinationFile;
              Status = CopyFile(fInfo.FullName, Destination, DeleteSource, out DestinationFile);
              DisplayResults(Status, fInfo.FullName, DestinationFile);
              // Only Abort and ErrorAndAbort stop the walk; a plain error or skip moves to the
              // next file.
              if (Status == CopyStatus.Abort || Status == CopyStatus.ErrorAndAbort)
              {
                return Status; 
              }
            }
          }
          catch (Exception e)
          {
            StatusString = ResultsStrings.CopyFailedTo + " - " + e.ToString();
            return CopyStatus.Error;
          }
        }
      }
      catch (Exception e)
      {
        StatusString = ResultsStrings.CopyFailedTo + " - " + e.ToString();
        return CopyStatus.Error;
      }
      return Status;
    }

    // Ensures reused instance of cryptography object.
    internal static Net2 GetCryptoObj()
    {
      // caution: This is not thread safe because there could be a race condition.
      if (CryptoObj == null)
      {
        CryptoObj = new Net2();
      }
      return CryptoObj;
    }

    // Xors an array into another array.
    //   Inputs:    From - The array to be xord with another array
    //              To - The array to be changed
    //              Offset - offset in 'To' array to 'Put' the result.
    //              Count - number of bytes to xor
    internal static void XorArray(byte[] From, byte[] To, int Offset, int Count)
    {
      for (int i = 0; i < Count; i++)
      {
        To[Offset + i] = (byte) (To[Offset + i] ^ From[i]);
      }
    }

    // Shortens the file path down to NumChars.
    //   Inputs:    Name - The path to be shortened
    //              NumChars - Length in chars to which to shorten path
    //   Returns:   string - shortened path
    internal static string ShortenFileName(string Name, int NumChars)
    {
      int Len = Name.Length;
      // Names shorter than NumChars are returned unchanged.
      if (Len < NumChars)
      {
        return Name;
      }
      
      // Get the index of the directory char that is as close to before the boundary 
      // as possible; if there is none in the boundary, search forward
      int BoundaryBeforeStart = Name.Length - NumChars;

      // Search forward from before the boundary
      int IndexOfPathChar = Name.IndexOf(Path.DirectorySeparatorChar, BoundaryBeforeStart);

      // File has a root drive
      if (IndexOfPathChar >= 0 && Len > 2 && Name[1] == ':' && ((Name[0] >= 'A' && Name[0] <= 'Z') || (Name[0] >= 'a' && Name[0] <= 'z')))
      {
        // Found close to boundary
        if (IndexOfPathChar < (BoundaryBeforeStart + 16))
        {
          return Name.Substring(0, 2) + "..." + Name.Substring(IndexOfPathChar);
        }

        // Found but not close to boundary; punt
        return Name.Substring(0, 2) + "..." + Name.Substring(Len - NumChars + 5);
      }

      // File is on a PC
      if (IndexOfPathChar >= 3 && IndexOfPathChar < 16)
      {
        return "..." + Name.Substring(IndexOfPathChar);
      }

      // File does not contain directory separator or located beyond 16 chars
      return "..." + Name.Substring(Len - NumChars + 3);
    }

    // Converts a 64 bit int into an 8-byte array, least significant byte first.
    //   Inputs:    Value - value to be converted into array of bytes   
    //   Returns:   8 byte array containing the bytes of the value
    internal static byte[] GetBytesFromULong(ulong Value)
    {
      byte[] ret = new byte[8];

      ret[0] = (byte) ((Value >> 0) & 0xff);
      ret[1] = (byte) ((Value >> 8) & 0xff);
      ret[2] = (byte) ((Value >> 16) & 0xff);
      ret[3] = (byte) ((Value >> 24) & 0xff);
      ret[4] = (byte) ((Value >> 32) & 0xff);
      ret[5] = (byte) ((Value >> 40) & 0xff);
      ret[6] = (byte) ((Value >> 48) & 0xff);
      ret[7] = (byte) ((Value >> 56) & 0xff);

      return ret;
    }

    internal static uint EncryptStreamKey(byte[] Key, byte[] IV, byte[] StreamKey,
        out byte[] EncryptedStreamKey)
    {
      // The tally is at most 32*255 = 8160, so it never overflows; it must match the tally used
      // when the key was encrypted.
      ulong Tally = 0;
      int i;
      // Sum the bytes of key and IV
      for (i = 0; i < 16; i++)
      {
        Tally += Key[i];
      }
      for (i = 0; i < 16; i++)
      {
        Tally += IV[i];
      }

      EncryptedStreamKey = new byte[16];
      Array.Copy(StreamKey, 0, EncryptedStreamKey, 0, 16);

      uint Status = GetCryptoObj().BufferStreamEncryption(Key, IV,
        GetBytesFromULong(Tally), EncryptedStreamKey);

      return Status;
    }

    internal static uint DecryptStreamKey(byte[] Key, byte[] IV, byte[] EncryptedStreamKey,
        out byte[] StreamKey)
    {
      ulong Tally = 0;
      int i;
      // Sum the bytes of key and IV
      for (i = 0; i < 16; i++)
      {
        Tally += Key[i];
      }
      for (i = 0; i < 16; i++)
      {
        Tally += IV[i];
      }

      StreamKey = new byte[16];
      Array.Copy(EncryptedStreamKey, 0, StreamKey, 0, 16);

      uint Status = GetCryptoObj().BufferStreamDecryption(Key, IV,
        GetBytesFromULong(Tally), StreamKey);

      return(Status);
    }

    // Sets the old password glob type for encryption into EncryptionOldPasswordGlobType
    public static void SetEncryptionWithOldPasswordGlob(bool UseOldPasswordGlob)
    {
      Copier.EncryptionOldPasswordGlobType = UseOldPasswordGlob;
    }

    // Set the key list control variables from an incoming key list
    public static void SetKeyList(List<IndexKeyAndGuidKey> KeyList)
    {
      CopyMgr.DecryptionKeyList = KeyList;
      // An empty list still replaces DecryptionKeyList but leaves the current encryption key
      // unchanged.
      if (KeyList.Count > 0)
      {
        // Find and set the current encryption key
        foreach (IndexKeyAndGuidKey IndexKeyAndGuid in KeyList)
        {
          if (IndexKeyAndGuid.IsCurrent)
          {
            Copier.EncryptionKeyIndex = IndexKeyAndGuid.Index;
            Copier.EncryptionKeyValue = IndexKeyAndGuid.Value;
            return;
          }
        }

        // If here, none in the list was marked as current; default to the last one added
        Copier.EncryptionKeyIndex = KeyList[KeyList.Count - 1].Index;
        Copier.EncryptionKeyValue = KeyList[KeyList.Count - 1].Value;
      }
    }

    // Close the key list
    public static void ClearKeyList()
    {
      if (CopyMgr.DecryptionKeyList != null)
      {
        CopyMgr.DecryptionKeyList.Clear();
        CopyMgr.DecryptionKeyList = null;
      }
      // EncryptionKeyValue is left set; only the index decides whether key encryption is used.
      Copier.EncryptionKeyIndex = null;
    }

    public static void ClearEncryptionKey()
    {
      Copier.EncryptionKeyIndex = null;
    }

    // Sets an encryption password and hint for the session (i.e. no prompting)
    public static void SetEncryptionPassword(string Password, string Hint)
    {
      Copier.EncryptionPassword = Password;
      Copier.EncryptionPasswordHint = Hint;
    }

    // Get Password for the session
    public static string GetEncryptionPassword()
    {
      return Copier.EncryptionPassword;
    }

    // Get Password Hint for the session
    public static string GetEncryptionPasswordHint()
    {
      return Copier.EncryptionPasswordHint;
    }

    // Whenever a new password is entered, make a hash for it for comparison with
    // PSTs we encounter, and if no password is present in a new PST, decrypt this password
    // and use it to decrypt the PST stream key
    public static CopyStatus AddDecryptionPassword(string Password)
    {
      // Null or empty passwords are ignored and still return OK.
      if (!string.IsNullOrEmpty(Password))
      {
        byte[] Key, Hash;
        // Generate the key and hash for this password
        Net2 localCryptoObj = GetCryptoObj();
        uint Status = localCryptoObj.DeriveKeyAndHash(Password, out Key, out Hash);

        if (Status != 0)
        {
          StatusString = ResultsStrings.Error + " " + String.Format("0x{0:X08}", Status);
          return CopyStatus.Error;
        }

        // Push the key and hash onto the list of available keys
        KeyAndHash NewKeyAndHash = new KeyAndHash(Key, Hash);
        DecryptionPasswordList.Add(NewKeyAndHash);
      }
      return CopyStatus.OK;
    }

    // Entry point into decryption/encryption copying
    public static CopyStatus CopyToDestination(string Source, string Destination, bool IncludeSubdirectories,
      CopyTypes CopyType, DecryptOptions DecryptOptions, bool DeleteSource, 
      PasswordEntryDelegate PasswordEntryHandler, OverwriteFlags OverwriteOpts, OverwritePromptDelegate OverwritePromptHandler,
      bool ShowProgress, ShowProgressDelegate ShowProgressHandler,
      bool ShowResults, ShowResultsDelegate ShowResultsHandler)
    {
      // Set internal data
      InternalCopyType = CopyType;
      RequestedCopyType = CopyType;
      InternalDecryptOption = DecryptOptions;
      InternalPasswordEntryHandler = PasswordEntryHandler;
      InternalOverwriteOpts = OverwriteOpts;
      InternalOverwritePromptHandler = OverwritePromptHandler;
      InternalShowProgress = ShowProgress;
      RequestedShowProgress = ShowProgress;
      InternalShowProgressHandler = ShowProgressHandler;
      InternalShowResults = ShowResults;
      InternalShowResultsHandler = ShowResultsHandler;

      CopyStatus Status;
      if (Directory.Exists(Source))
      {
        // Source is a directory; note that DirectoryInformation will also accept a file
        // specification, but will not traverse through it
        DirectoryInfo DirectoryInformation = new DirectoryInfo(Source);
        // Prefix handling: "C:" or "C:\" gives length 2 after the -1, so the path after the drive
        // is kept in the destination; a longer name ending in '\' steps back onto that separator.
        DirectoryPrefixLength = DirectoryInformation.FullName.Length;

        // Tidy up ambiguous directory name prefix specifications
        // "c:" and "c:\", but "c:\file"
        if (DirectoryInformation.FullName.Length > 3)
        {
          if (DirectoryInformation.FullName[DirectoryInformation.FullName.Length - 1] == Path.DirectorySeparatorChar)
          {
            DirectoryPrefixLength -= 1;
          }
        }
        else
        {
          DirectoryPrefixLength -= 1;
        }
        
        // Note that if c:\ specified for the source, then c:\temp\source-path\source-file
        // gets copied to c:\temp\dest-path\source-path\source-file.  Ditto if c: specified.
        Status = TraverseSubdirectory(DirectoryInformation, (Destination + '\\'), DeleteSource, IncludeSubdirectories,
          (Source.Length == 2 || Source.Length == 3) && (Source[1] == ':') && ((Source.Length == 2) || (Source[2] == '\\')), false);
      }
      else
      {
        try
        {
          // Ensure full path is present in the Source, and figure out how many path chars there are
          FileInfo FileInformation = new FileInfo(Source);
          Source = FileInformation.FullName;

          // For a single file the prefix ends at its last separator, so only the file name is
          // appended to a folder destination.
          DirectoryPrefixLength = Source.LastIndexOf(Path.DirectorySeparatorChar);
          if (DirectoryPrefixLength < 0)
          {
            throw new ArgumentOutOfRangeException();
          }
          if (Source.Length > 3 && Source[Source.Length - 1] == '\\')
          {
            DirectoryPrefixLength++;
          }

          string DestinationFile;
          Status = CopyFile(Source, Destination, DeleteSource, out DestinationFile);
          // For a single file a skip is reported as an error, since nothing was done.
          if (Status == CopyStatus.Skip)
          {
            Status = CopyStatus.Error;
          }
          DisplayResults(Status, Source, DestinationFile);
          if (Status == CopyStatus.Abort || Status == CopyStatus.ErrorAndAbort)
          {
            return Status;
          }
        }
        catch (Exception e)
        {
          StatusString = e.ToString();
          Status = CopyStatus.ErrorAndAbort;
        }
      }
      return Status;
    }
  }
}
