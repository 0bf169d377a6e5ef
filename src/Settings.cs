/*
 * Per-folder options read from Settings.xml by XmlSerializer. Elements that are left out keep the
 * initial values set here, so Filter and Targets start as empty objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Selletec.ErpLink.FileExport
{
	public class Settings
	{
		public string Email { get; set; }

		public bool UpdateOrderStatus { get; set; }

		public int? ExportJobId { get; set; }

		public bool MultipleOrdersPerFile { get; set; }

		public FilterSettings Filter { get; set; } = new FilterSettings();

		/// <summary>
		/// Each child of Targets picks its target type by element name: Folder, Ftp or Sftp.
		/// </summary>
		[XmlArrayItem("Folder", typeof(FolderTarget))]
		[XmlArrayItem("Ftp", typeof(FtpTarget))]
		[XmlArrayItem("Sftp", typeof(SftpTarget))]
		public List<BaseExportTarget> Targets { get; set; } = new List<BaseExportTarget>();

		public static Settings Load(string path)
		{
			using (Stream stream = System.IO.File.OpenRead(path))
			{
				// A missing file throws FileNotFoundException, which Main reports as an error.
				return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
			}
		}
	}
}
