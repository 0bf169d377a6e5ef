/*
 * Export target for FTP-style servers. It opens one client session per Export call, uploads every
 * file through it and disconnects even after a failure. Subclasses choose plain FTP or SFTP
 * through Sftp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink.FileExport
{
	public abstract class BaseFtpTarget : BaseExportTarget
	{
		public string Host { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }

		public string TargetFolder { get; set; }

		protected abstract bool Sftp { get; }

		public override void Export(IEnumerable<File> files, Settings settings)
		{
			var encoding = string.IsNullOrEmpty(EncodingName)
				? Encoding.UTF8
				: Encoding.GetEncoding(EncodingName);

			// The FTP log folder comes from shared settings fetched as JSON, and the job's e-mail
			// setting names the log subfolder for each session.
			CommonSettings commonSettings = JsonConvert.DeserializeObject<CommonSettings>(ServiceAgent.Current.GetCommonSettings());

			using (FtpAdapter client = CreateFtpAdapter(commonSettings.FtpLogDirectory, settings.Email))
			{
				try
				{
					client.Connect();

					foreach (File f in files)
					{
						_log.Info($"Exporting file to export target. [File: \"{f.Name}\" Host: \"{Host}\" Sftp: \"{Sftp}\"]");
						client.Upload(GetFullFileName(f), f.GetContent(encoding), encoding);
					}
				}
				finally
				{
					// Runs even when Connect or an upload throws, so the connection is closed
					// before the using block disposes the client.
					client.Disconnect();
				}
			}
		}

		protected override void Export(File file, Encoding encoding)
		{
			// Per-file export is bypassed because the public override sends every file over one
			// connection.
			throw new NotSupportedException();
		}

		private FtpAdapter CreateFtpAdapter(string baseLogDirectory, string logDirectory)
		{
			if (string.IsNullOrEmpty(Host))
			{
				throw new InvalidOperationException("Host");
			}

			return new FtpAdapter(Host, baseLogDirectory, logDirectory, Sftp)
			{
				UserName = Username,
				Password = Password
			};
		}

		private string GetFullFileName(File file)
		{
			if (string.IsNullOrEmpty(TargetFolder))
			{
				return file.Name;
			}
			// Remote paths use forward slashes: folder out and file a.xml give out/a.xml.
			return TargetFolder + "/" + file.Name;
		}

		private static readonly log4net.ILog _log = Logger.Get<BaseFtpTarget>();
	}
}
