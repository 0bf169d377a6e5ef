/*
 * Implements the transform command. It fetches the named stylesheet from the service first, so an
 * unknown name fails even when no order file exists. It then runs the stylesheet over the order's
 * saved file, with the extension functions added, and stores the output as the import file. The
 * order id is resolved the same way the export command resolves it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;

using Selletec.ErpLink.Properties;

namespace Selletec.ErpLink.FileExport
{
	/// <summary>
	/// Transforms the order's first order file with the stylesheet that the service holds under the
	/// XSLT name, and saves the result as the order's import file, which export then sends.
	/// </summary>
	public class TransformCommand : ICommand
	{
		private readonly OrderFileStorage _storage;
		private readonly string _xsltFile;
		private readonly int _orderId;

		public TransformCommand(CommandLineArguments arguments, Settings settings)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}

			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			_orderId = ExportCommand.GetOrderId(arguments, settings);
			_xsltFile = arguments.XsltFile;

			_storage = new OrderFileStorage(arguments.WorkingFolder);
		}

		public void Execute()
		{
			string stylesheet = ServiceAgent.Current.GetTransform(_xsltFile);

			if (stylesheet == null)
			{
				throw new InvalidOperationException("Transform is not found.");
			}

			IList<string> orderFiles = _storage.GetOrderFiles(_orderId, ".xml");

			// With no order file for the id, the command ends with success and writes nothing.
			if (orderFiles.Count == 0)
			{
				return;
			}

			Console.Write(Resources.Text_TransformingOrderFromFile, Path.GetFileName(orderFiles.First()));

			var transform = new XslCompiledTransform();
			transform.Load(XmlReader.Create(new StringReader(stylesheet)));

			var arguments = new XsltArgumentList();
			// Adds the extension objects to the argument list so the stylesheet can call them.
			new ExtensionsProvider().AddXsltExtensions(arguments);

			var result = new XmlDocument();
			// The result is built straight into an XmlDocument through its navigator; nothing
			// reaches disk until SaveImportFile.
			using (XmlWriter writer = result.CreateNavigator().AppendChild())
			{
				transform.Transform(orderFiles.First(), arguments, writer);
			}

			// Saved as Import/{orderId}.xml, overwriting any earlier result for the order.
			_storage.SaveImportFile(result, Convert.ToString(_orderId));
			Console.WriteLine(Resources.Text_Ok);
		}
	}
}
