using System;
using System.IO;
using System.Text;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo
{
	public enum LogLevel
	{
		Trace,
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}

	/// <summary>
	/// The snap-in's log. It sits in the root namespace so that every file reaches it by the bare
	/// name, whichever of the tool namespaces it imports. Lines go to QUAVINIX.log in the temp
	/// folder, or to the file named by the environment variable QUAVINIX_LOG.
	/// </summary>
	public static class Log
	{
		private static readonly object sync_ = new object();

		public static string FilePath { get; } = Environment.GetEnvironmentVariable("QUAVINIX_LOG") ?? Path.Combine(Path.GetTempPath(), "QUAVINIX.log");

		public static void Trace(string message, string tag = null) => Write(LogLevel.Trace, tag, message);

		public static void Debug(string message, string tag = null) => Write(LogLevel.Debug, tag, message);

		public static void Info(string message, string tag = null) => Write(LogLevel.Info, tag, message);

		public static void Warn(string message, string tag = null) => Write(LogLevel.Warn, tag, message);

		public static void Fatal(string message, string tag = null) => Write(LogLevel.Fatal, tag, message);

		public static void Err(string message, string tag = null) => Write(LogLevel.Error, tag, message);

		public static void Err(Exception exception, string message = null, string tag = null) => Write(LogLevel.Error, tag, $"{message} {exception}");

		/// <summary>
		/// A log of its own for one task, e.g. a resync, in a new file the user can be pointed at.
		/// </summary>
		public static IProtocolLog CreateProtocolLogger(string name) => new ProtocolLog(name);

		private static void Write(LogLevel level, string tag, string message) => Append(FilePath, level, tag, message);

		private static void Append(string path, LogLevel level, string tag, string message)
		{
			string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {(tag != null ? tag + ": " : string.Empty)}{message}{Environment.NewLine}";
			lock (sync_)
			{
				try
				{
					File.AppendAllText(path, line, Encoding.UTF8);
				}
				catch (IOException)
				{
					// A log that cannot be written must not stop the console.
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}

		private class ProtocolLog : IProtocolLog
		{
			public ProtocolLog(string name)
			{
				FilePath = Path.Combine(Path.GetTempPath(), $"{name}_{DateTime.Now:yyyyMMdd_HHmmss_fff}.log");
			}

			public string FilePath { get; }

			public void Log(LogLevel level, string memberName, string message, params object[] argument) =>
				Append(FilePath, level, memberName, argument.Length > 0 ? string.Format(message, argument) : message);

			public void Error(Exception x, string memberName, string message, params object[] args) =>
				Log(LogLevel.Error, memberName, $"{(args.Length > 0 ? string.Format(message, args) : message)} {x}");

			public void Dispose()
			{
			}
		}
	}
}
