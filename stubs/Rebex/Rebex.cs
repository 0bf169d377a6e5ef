// Stand-in for the paid Rebex FTP/SFTP library: only the members that FtpAdapter and BaseFtpClient
// call. Ftp hands on to FluentFTP, Sftp to SSH.NET; each call writes one line into the log file
// where a LogWriter is set.
using System;
using System.IO;
using System.Net;
using FluentFTP;
using Renci.SshNet;

namespace Rebex
{
	public enum LogLevel
	{
		Debug
	}

	public class FileLogWriter
	{
		private readonly string _path;

		/// <summary>
		/// This stub ignores the level and writes every call, unlike Rebex, which logs only
		/// messages at or above the level.
		/// </summary>
		public FileLogWriter(string path, LogLevel level)
		{
			_path = path;
		}

		internal void Write(string message)
		{
			System.IO.File.AppendAllText(_path, $"{DateTime.Now:HH:mm:ss.fff} {message}{Environment.NewLine}");
		}
	}
}

namespace Rebex.Net
{
	public interface IFtp
	{
		FileLogWriter LogWriter { get; set; }

		void Login(string userName, string password);

		void PutFile(Stream sourceStream, string remotePath);

		void Disconnect();
	}

	public class Ftp : IFtp, IDisposable
	{
		private FtpClient _client;

		public FileLogWriter LogWriter { get; set; }

		/// <summary>
		/// This stub only creates the client here and connects in Login, unlike Rebex, whose
		/// Connect opens the connection.
		/// </summary>
		public void Connect(string serverName, int serverPort)
		{
			LogWriter?.Write($"FTP Connect {serverName}:{serverPort}");
			_client = new FtpClient(serverName, serverPort);
		}

		public void Login(string userName, string password)
		{
			LogWriter?.Write($"FTP Login {userName}");
			_client.Credentials = new NetworkCredential(userName, password);
			_client.Connect();
		}

		public void PutFile(Stream sourceStream, string remotePath)
		{
			LogWriter?.Write($"FTP PutFile {remotePath}");
			_client.UploadStream(sourceStream, remotePath, FtpRemoteExists.Overwrite);
		}

		public void Disconnect()
		{
			LogWriter?.Write("FTP Disconnect");
			_client?.Disconnect();
		}

		public void Dispose()
		{
			_client?.Dispose();
		}
	}

	public class Sftp : IFtp, IDisposable
	{
		private string _host;
		private int _port;
		private SftpClient _client;

		public FileLogWriter LogWriter { get; set; }

		public void Connect(string serverName, int serverPort)
		{
			LogWriter?.Write($"SFTP Connect {serverName}:{serverPort}");
			_host = serverName;
			_port = serverPort;
		}

		public void Login(string userName, string password)
		{
			LogWriter?.Write($"SFTP Login {userName}");
			_client = new SftpClient(_host, _port, userName, password);
			_client.Connect();
		}

		public void PutFile(Stream sourceStream, string remotePath)
		{
			LogWriter?.Write($"SFTP PutFile {remotePath}");
			_client.UploadFile(sourceStream, remotePath);
		}

		public void Disconnect()
		{
			LogWriter?.Write("SFTP Disconnect");
			_client?.Disconnect();
		}

		public void Dispose()
		{
			_client?.Dispose();
		}
	}
}
