/*
 * Helpers for FTP session logging. GetLogFilePath builds a log file path under a dated folder for
 * each call and, when that day's folder is missing, first prunes old day folders. GetFileLogWriter
 * wraps a path in a Rebex debug-level writer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Rebex;
using Newtonsoft.Json;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink.FileExport
{
	public class BaseFtpClient
	{
		/// <summary>
		/// Number of newest day folders that CleanupLogs keeps.
		/// </summary>
		private const int LOG_DAYS_LIMIT = 15;

		protected FileLogWriter GetFileLogWriter(string logPath)
		{
			return new FileLogWriter(logPath, Rebex.LogLevel.Debug);
		}

		protected string GetLogFilePath(string baseLogDirectory, string logDirectory)
		{
			if (string.IsNullOrWhiteSpace(baseLogDirectory))
			{
				return null;
			}

			if (!Path.IsPathRooted(baseLogDirectory))
			{
				baseLogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, baseLogDirectory);
			}

			// Day folders are named yyyy-MM-dd, so name order matches date order, which
			// CleanupLogs relies on.
			string baseDirectory = Path.Combine(baseLogDirectory, DateTime.Now.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo));

			if (!Directory.Exists(baseDirectory))
			{
				CleanupLogs(baseLogDirectory);
			}

			// Time of day down to milliseconds keeps separate sessions in one day apart.
			string fileName = DateTime.Now.ToString("HHmmss-fff", DateTimeFormatInfo.InvariantInfo);
			string directory = Path.Combine(baseDirectory, logDirectory);

			Directory.CreateDirectory(directory);

			return Path.Combine(directory, fileName + ".txt");
		}

		private static void CleanupLogs(string baseLogDirectory)
		{
			try
			{
				// CreateDirectory also returns an existing folder. Names sort newest first, so
				// with 18 day folders the 3 oldest are deleted with their contents.
				List<DirectoryInfo> deleteList = Directory.CreateDirectory(baseLogDirectory)
															.GetDirectories()
															.OrderByDescending(d => d.Name)
															.Skip(LOG_DAYS_LIMIT)
															.ToList();

				if (deleteList.Count == 0)
				{
					_log.Debug("Logs cleanup: nothing to delete");
					return;
				}

				deleteList.ForEach(d => d.Delete(true));

				_log.Debug(string.Format("Logs cleanup: deleted {0} days", deleteList.Count));
			}
			catch (Exception exc)
			{
				_log.Error("Error cleanup ftp log. [LogDirectory: \"" + baseLogDirectory + "\"", exc);
			}
		}

		private static readonly log4net.ILog _log = Logger.Get<BaseFtpClient>();
	}
}
