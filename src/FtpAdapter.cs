/*
 * Wraps a Rebex FTP or SFTP client for uploads. The constructor picks the protocol and, when a
 * base log folder is given, attaches a debug log file under a dated folder. Callers then Connect,
 * Upload strings as encoded bytes, Disconnect and Dispose. Starting a new day's log folder also
 * prunes day folders beyond the newest fifteen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Rebex;
using Rebex.Net;

namespace Selletec.ErpLink.FileExport
{
	public class FtpAdapter : IDisposable
	{
		private readonly IFtp _client;
		private readonly string _logFilePath;
		private readonly bool _sftp;

		private const int LOG_DAYS_LIMIT = 15;
		private static readonly log4net.ILog _log = Logger.Get<FtpAdapter>();

		public string UserName { get; set; }

		public string Password { get; set; }

		private string Server { get; }

		public FtpAdapter(string server, string baseLogDirectory, string logDirectory, bool sftp)
		{
			if (string.IsNullOrEmpty(server))
			{
				throw new ArgumentNullException(paramName: "server");
			}

			// A log subfolder name is required even when no base log folder is given.
			if (string.IsNullOrEmpty(logDirectory))
			{
				throw new ArgumentNullException(paramName: "logDirectory");
			}

			Server = server;
			_sftp = sftp;
			_logFilePath = GetLogFilePath(baseLogDirectory, logDirectory);

			_client = CreateClient(sftp);
			// A null path means logging is off, so no writer is attached.
			if (!string.IsNullOrWhiteSpace(_logFilePath))
			{
				_client.LogWriter = new FileLogWriter(_logFilePath, Rebex.LogLevel.Debug);
			}
		}

		public void Upload(string filePath, string data, Encoding encoding)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException(paramName: "filePath");
			}

			// Empty content is rejected, so an empty file cannot be uploaded.
			if (string.IsNullOrEmpty(data))
			{
				throw new ArgumentNullException(paramName: "data");
			}

			if (encoding == null)
			{
				throw new ArgumentNullException(paramName: "encoding");
			}

			// GetBytes adds no byte order mark.
			using (Stream stream = new MemoryStream(encoding.GetBytes(data)))
			{
				_client.PutFile(stream, filePath);
			}
		}

		public void Connect()
		{
			_log.Debug($"Starting ftp session. [Server: \"{Server}\" LogFilePath: \"{_logFilePath}\" Sftp: \"{_sftp}\"]");

			// Server may carry a port after a colon, so host:2222 uses port 2222. Without one,
			// SFTP uses 22 and FTP uses 21. A non-numeric port makes int.Parse throw.
			string[] serverParts = Server.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
			string serverAddress = serverParts[0];
			int? port = serverParts.Length > 1 ? int.Parse(serverParts[1]) : null;
			var sftp = _client as Sftp;
			if (sftp != null)
			{
				sftp.Connect(serverAddress, port ?? 22);
			}
			else
			{
				var ftp = _client as Ftp;
				if (ftp != null)
				{
					ftp.Connect(serverAddress, port ?? 21);
				}
				else
				{
					throw new NotSupportedException("Unknown type of FTP client.");
				}
			}
			// Login happens only when both user name and password are set; otherwise the session
			// stays connected without logging in.
			if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
			{
				_client.Login(UserName, Password);
			}
		}

		public void Disconnect()
		{
			_client.Disconnect();

			_log.Debug($"End of ftp session. [Server: \"{Server}\" Sftp: \"{_sftp}\"]");
		}

		public void Dispose()
		{
			((IDisposable)_client).Dispose();
		}

		private IFtp CreateClient(bool sftp)
		{
			return sftp
				? new Sftp()
				: new Ftp();
		}

		private string GetLogFilePath(string baseLogDirectory, string logDirectory)
		{
			if (string.IsNullOrWhiteSpace(baseLogDirectory))
			{
				return null;
			}

			if (!Path.IsPathRooted(baseLogDirectory))
			{
				baseLogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, baseLogDirectory);
			}

			string baseDirectory = Path.Combine(baseLogDirectory, DateTime.Now.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo));

			// Cleanup runs only when today's folder does not exist yet, which means the first
			// session of the day.
			if (!Directory.Exists(baseDirectory))
			{
				CleanupLogs(baseLogDirectory);
			}

			string fileName = DateTime.Now.ToString("HHmmss-fff", DateTimeFormatInfo.InvariantInfo);
			string directory = Path.Combine(baseDirectory, logDirectory);

			Directory.CreateDirectory(directory);

			return Path.Combine(directory, fileName + ".txt");
		}

		private static void CleanupLogs(string baseLogDirectory)
		{
			try
			{
				// yyyy-MM-dd names sort newest first, and Skip keeps fifteen, so with 20 day
				// folders the 5 oldest are deleted with their contents.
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

				_log.Debug($"Logs cleanup: deleted {deleteList.Count} days");
			}
			catch (Exception exc)
			{
				// Cleanup errors are only logged, so they do not stop the session from being set
				// up.
				_log.Error("Error cleanup ftp log. [LogDirectory: \"" + baseLogDirectory + "\"", exc);
			}
		}
	}
}
