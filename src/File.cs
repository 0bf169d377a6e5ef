using System;
using System.Text;
using System.Xml.Linq;

namespace Selletec.ErpLink.FileExport
{
	/// <summary>
	/// One file to export: either plain text, or an XML document that gets a declaration of the
	/// target's encoding.
	/// </summary>
	public class File
	{
		private readonly string _text;
		private readonly XDocument _document;

		public string Name { get; }

		public File(string name, string text)
		{
			Name = name;
			_text = text;
		}

		public File(string name, XDocument document)
		{
			Name = name;
			_document = document;
		}

		public string GetContent(Encoding encoding)
		{
			return _document == null
				? _text
				: new XDeclaration("1.0", encoding.WebName, null) + Environment.NewLine + _document;
		}
	}
}
