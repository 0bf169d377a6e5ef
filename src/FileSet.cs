using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Selletec.ErpLink.FileExport
{
	/// <summary>
	/// A &lt;Files&gt; document holds one text file per &lt;File name="..."&gt; child; any other
	/// document is one XML file named after the batch.
	/// </summary>
	public class FileSet
	{
		public List<File> Files { get; }

		public FileSet(XDocument content, string batchName)
		{
			Files = content.Root.Name == "Files"
				? content.Root.Elements("File").Select(e => new File((string)e.Attribute("name"), e.Value)).ToList()
				: new List<File> { new File(batchName + ".xml", content) };
		}
	}
}
