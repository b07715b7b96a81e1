/*
 * Streams everything the reader yields into the writer in 1 MiB chunks, reporting progress and
 * outcome through static fields on Copier and CopyMgr. The loop re-checks CopyMgr.CancelStatus
 * before each chunk, so a status other than OK set during the copy stops it and becomes
 * Copier.Status; any exception records Error along with its text.
 */
using System;
using System.IO;


namespace CallaVan
{
	
	
	class PlainFileCopier
	{
		const int COPY_BUFFER_SIZE = 1048576;
		
		public static void CopyFile(System.IO.BinaryReader Reader,
		                            System.IO.BinaryWriter Writer)
		{
			Copier.BytesCopied = 0;
			
			try
			{
				Copier.Status = CopyMgr.CopyStatus.OK;
				// A cancel request made before this call is wiped here, so only requests made
				// during the copy take effect.
				CopyMgr.CancelStatus = CopyMgr.CopyStatus.OK;
				
				// Fastest copy method with C#.
				byte[] Buffer = new byte[COPY_BUFFER_SIZE];
				
				while (CopyMgr.CancelStatus == CopyMgr.CopyStatus.OK)
				{
					int BytesRead = Reader.Read(Buffer, 0, COPY_BUFFER_SIZE);
					
					if (BytesRead == 0)
					{
						Copier.StatusString = ResultsStrings.CopiedTo;
						Copier.Status = CopyMgr.CopyStatus.Copied;
						
						return;
					}
					
					Writer.Write(Buffer, 0, BytesRead);
					
					Copier.BytesCopied += BytesRead;
				}
				
				Copier.Status = CopyMgr.CancelStatus;
			}
			catch(Exception CopyException)
			{
				Copier.StatusString = ResultsStrings.CopyFailedTo + " - " + CopyException.ToString();
				
				Copier.Status = CopyMgr.CopyStatus.Error;
			}
		}
	}
}
