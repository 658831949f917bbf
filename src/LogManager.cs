/*
 * Keeps one process-wide log that mirrors text to the console and to a file through a FileManager,
 * and counts errors and warnings by the prefix of each message. Initialize must run before any
 * Write, WriteLine, Flush or Filepath use. It resets the counters and replaces any earlier
 * FileManager, and Close disposes that writer and returns the class to the uninitialized state.
 * Every write goes through the counters first, then the console, then the file. LogException
 * builds on WriteLine to dump a whole exception chain.
 */
using System;
using System.Diagnostics;
using GallaVia.Debug;
using GallaVia.Files;
using Console = System.Console;

namespace GallaVia {
	public static class LogManager
	{
		/// <summary>
		/// The single shared file writer; it is null before the first Initialize and after Close,
		/// so Flush and Filepath need an initialized manager.
		/// </summary>
		private static FileManager fm;
		public static bool HadErrors => Errors > 0;
		public static bool HadWarnings => Warnings > 0;
		public static int Errors { get; private set; } = 0;
		public static int Warnings { get; private set; } = 0;
		public static bool IsInitialized { get; private set; } = false;

		/// <summary>
		/// This event is static, so handlers added here stay attached across repeated Initialize
		/// calls, and each new FileManager forwards its failed bytes to them.
		/// </summary>
		public static event Action<byte[]> OnSaveFailed;

		public static string Filepath => fm.Filepath;

		/// <summary>
		/// Immediate mode: the file writer flushes by itself and is given a zero interval.
		/// </summary>
		public static void Initialize(string filePath, bool autoFlush = true)
		{
			Errors = Warnings = 0;
			fm?.Dispose();
			fm = FileManager.Create(filePath);
			fm.AutoFlush = autoFlush;
			fm.FlushInterval = TimeSpan.Zero;
			fm.OnSaveFailed += (bytes) => OnSaveFailed?.Invoke(bytes);
			IsInitialized = true;
		}

		/// <summary>
		/// Buffered mode: automatic flushing is turned off and the writer is given this interval
		/// instead.
		/// </summary>
		public static void Initialize(string filePath, TimeSpan flushInterval)
		{
			Errors = Warnings = 0;
			fm?.Dispose();
			fm = FileManager.Create(filePath);
			fm.AutoFlush = false;
			fm.FlushInterval = flushInterval;
			fm.OnSaveFailed += Fm_OnSaveFailed;
			IsInitialized = true;
		}

		private static void Fm_OnSaveFailed(byte[] bytes)
		{
			OnSaveFailed?.Invoke(bytes);
		}

		/// <summary>
		/// The prefix check is case-sensitive and runs before any output, so a message is counted
		/// even when console and file writing are both off. The result is true when the file is
		/// skipped, otherwise the file writer's result; for example, writeToFile false always gives
		/// true.
		/// </summary>
		public static bool Write(string text, bool writeToConsole = true, bool writeToFile = true, bool verifyFileSave = false)
		{
			if (IsInitialized)
			{
				if (text.StartsWith("ERROR")) Errors++;
				else if (text.StartsWith("WARNING")) Warnings++;

				if (writeToConsole) Console.Write(text);
				return !writeToFile || fm.Write(text, verifyFileSave);
			}

			throw NotInitializedException;
		}

		/// <summary>
		/// Always writes to the console. The previous foreground color is read before the
		/// initialization check and restored right after the text, so only this text is colored.
		/// </summary>
		public static bool Write(string text, ConsoleColor fColor, bool writeToFile = true, bool verifyFileSave = false)
		{
			var prevClr = Console.ForegroundColor;
			if (IsInitialized)
			{
				if (text.StartsWith("ERROR")) Errors++;
				else if (text.StartsWith("WARNING")) Warnings++;

				Console.ForegroundColor = fColor;
				Console.Write(text);
				Console.ForegroundColor = prevClr;
				return !writeToFile || fm.Write(text, verifyFileSave);
			}

			throw NotInitializedException;
		}

		/// <summary>
		/// Counts and returns by the same rules as Write, but the console line goes through
		/// InternalLog.WriteLine.
		/// </summary>
		public static bool WriteLine(string text, bool writeToConsole = true, bool writeToFile = true, bool verifyFileSave = false)
		{
			if (IsInitialized)
			{
				if (text.StartsWith("ERROR")) Errors++;
				else if (text.StartsWith("WARNING")) Warnings++;

				if (writeToConsole) InternalLog.WriteLine(text);
				return !writeToFile || fm.WriteLine(text, verifyFileSave);
			}

			throw NotInitializedException;
		}

		public static bool WriteLine(string text, ConsoleColor fColor, bool writeToFile = true, bool verifyFileSave = false)
		{
			var prevClr = Console.ForegroundColor;
			if (IsInitialized)
			{
				if (text.StartsWith("ERROR")) Errors++;
				else if (text.StartsWith("WARNING")) Warnings++;

				Console.ForegroundColor = fColor;
				InternalLog.WriteLine(text);
				Console.ForegroundColor = prevClr;
				return !writeToFile || fm.WriteLine(text, verifyFileSave);
			}

			throw NotInitializedException;
		}

		/// <summary>
		/// Does nothing instead of throwing when the class is uninitialized, so it can be called
		/// from any catch block. Inner exceptions are written after the outer one, deepest last,
		/// and all come before the single closing dash line.
		/// </summary>
		public static void LogException(Exception e)
		{
			if (LogManager.IsInitialized)
			{
				LogManager.WriteLine("", true, true, false);
				LogManager.WriteLine("------------------------------------", true, true, false);
				LogManager.WriteLine("----------Exception Thrown----------", true, true, false);
				LogManager.WriteLine("------------------------------------", true, true, false);
				LogManager.WriteLine("Exception: " + e.GetType()?.ToString(), true, true, false);
				LogManager.WriteLine("Message: " + e.Message, true, true, false);
				LogManager.WriteLine("Source: " + e.Source, true, true, false);
				LogManager.WriteLine("Target Site: " + e.TargetSite?.ToString(), true, true, false);
				LogManager.WriteLine("At: " + e.StackTrace, true, true, false);
				if (e.InnerException != null) LogInnerException(e.InnerException);
				LogManager.WriteLine("------------------------------------", true, true, false);
			}
		}

		public static bool Flush (bool verify = false) => fm.Flush(verify);
		public static void Close ()
		{
			fm.Dispose();
			fm = null;
			IsInitialized = false;
		}

		/// <summary>
		/// Recurses once per nesting level, and each level writes its own header.
		/// </summary>
		private static void LogInnerException(Exception e)
		{
			LogManager.WriteLine("", true, true, false);
			LogManager.WriteLine("------------------------------------", true, true, false);
			LogManager.WriteLine("----------Inner Exception----------", true, true, false);
			LogManager.WriteLine("------------------------------------", true, true, false);
			LogManager.WriteLine("Exception: " + e.GetType()?.ToString(), true, true, false);
			LogManager.WriteLine("Message: " + e.Message, true, true, false);
			LogManager.WriteLine("Source: " + e.Source, true, true, false);
			LogManager.WriteLine("Target Site: " + e.TargetSite?.ToString(), true, true, false);
			LogManager.WriteLine("At: " + e.StackTrace, true, true, false);
			if (e.InnerException != null) LogInnerException(e.InnerException);

		}

		/// <summary>
		/// A fresh exception is built for each throw, so each one gets its own stack trace.
		/// </summary>
		private static InvalidOperationException NotInitializedException => new InvalidOperationException("Class was not initialized");
	}
}
