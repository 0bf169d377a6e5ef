/*
 * Adds extension objects that XSLT stylesheets may call to the argument list.
 */
using System.Xml.Xsl;

namespace Selletec.ErpLink.Xml
{
	public interface IExtensionProvider
	{
		void AddXsltExtensions(XsltArgumentList arguments);
	}
}
