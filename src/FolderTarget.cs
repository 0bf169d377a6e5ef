/*
 * Export target that writes each file into a local folder given as the element text.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace Selletec.ErpLink.FileExport
{
	public class FolderTarget : BaseExportTarget
	{
		[XmlText]
		public string Folder { get; set; }

		public override string ToString()
		{
			return String.Format("Folder \"{0}\"", Folder);
		}

		protected override void Export(File file, Encoding encoding)
		{
			System.IO.File.WriteAllText(GetPath(file), file.GetContent(encoding), encoding);
		}

		private string GetPath(File file)
		{
			bool endsWithSeparator = Folder.EndsWith("/") || Folder.EndsWith("\\");
			// A backslash is added only when no separator is present: out plus a.xml gives
			// out\a.xml, while out/ gives out/a.xml.
			return Folder + (endsWithSeparator ? "" : "\\") + file.Name;
		}
	}
}
