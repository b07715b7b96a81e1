using System;
using System.Diagnostics;

namespace DALTALIX.Utils
{
	/// <summary>
	/// Holds the library's shared services.
	/// </summary>
	public static class Service
	{
		public static readonly Log Log = new Log();
	}

	/// <summary>
	/// Writes the library's events to the trace listeners, one line each with its level,
	/// category and sensitivity.
	/// </summary>
	public class Log
	{
		public enum LogCat
		{
			Secure
		}

		public void Error(LogCat Cat, eSensitivity Sensitivity, string Message)
		{
			Write("Error", Cat, Sensitivity, Message);
		}

		public void Error(LogCat Cat, eSensitivity Sensitivity, string Message, Exception Ex)
		{
			Write("Error", Cat, Sensitivity, Message + Ex);
		}

		public void Warning(LogCat Cat, eSensitivity Sensitivity, string Message)
		{
			Write("Warning", Cat, Sensitivity, Message);
		}

		public void Warning(LogCat Cat, eSensitivity Sensitivity, string Message, Exception Ex)
		{
			Write("Warning", Cat, Sensitivity, Message + Ex);
		}

		public void Info(LogCat Cat, eSensitivity Sensitivity, string Message)
		{
			Write("Info", Cat, Sensitivity, Message);
		}

		public void Info(LogCat Cat, eSensitivity Sensitivity, string Message, Exception Ex)
		{
			Write("Info", Cat, Sensitivity, Message + Ex);
		}

		public void Debug(LogCat Cat, eSensitivity Sensitivity, string Message)
		{
			Write("Debug", Cat, Sensitivity, Message);
		}

		public void Debug(LogCat Cat, eSensitivity Sensitivity, string Message, Exception Ex)
		{
			Write("Debug", Cat, Sensitivity, Message + Ex);
		}

		private static void Write(string Level, LogCat Cat, eSensitivity Sensitivity, string Message)
		{
			Trace.WriteLine(String.Format("{0} {1} ({2}): {3}", Level, Cat, Sensitivity, Message));
		}
	}
}
