/*
 * Registers the two extension objects under their namespace URIs so stylesheets can call their
 * public methods.
 */
using System.Xml.Xsl;

using Selletec.ErpLink.Xml;

namespace Selletec.ErpLink.FileExport
{
	public class ExtensionsProvider : IExtensionProvider
	{
		public void AddXsltExtensions(XsltArgumentList arguments)
		{
			arguments.AddExtensionObject("urn:visma-business", new VismaBusinessExtension());
			arguments.AddExtensionObject("urn:common-helper", new CommonExtension());
		}
	}
}
