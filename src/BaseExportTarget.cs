/*
 * Base for export destinations: the public Export resolves the text encoding once, then passes
 * each file with that encoding to the subclass's per-file Export and logs each one.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace Selletec.ErpLink.FileExport
{
	public abstract class BaseExportTarget
	{
		[XmlAttribute("encoding")]
		public string EncodingName { get; set; }

		public virtual void Export(IEnumerable<File> files, Settings settings)
		{
			// An unset encoding attribute means UTF-8; an unknown name makes GetEncoding throw
			// before any file is written.
			var encoding = string.IsNullOrEmpty(EncodingName)
				? Encoding.UTF8
				: Encoding.GetEncoding(EncodingName);

			foreach (var f in files)
			{
				_log.InfoFormat("Exporting file to export target. [File: \"{0}\" Target: \"{1}\"]", f.Name, this);
				Export(f, encoding);
			}
		}

		protected abstract void Export(File file, Encoding encoding);

		private static readonly log4net.ILog _log = Logger.Get<BaseExportTarget>();
	}
}
