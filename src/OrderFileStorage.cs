/*
 * Keeps order and import XML files on disk under the working folder. Saves and lookups share the
 * same two subfolders, so a file saved under an order id is found again by that id. A batch saved
 * under another name, such as a time stamp, is not.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Selletec.ErpLink.FileExport
{
	/// <summary>
	/// Order files live in {WorkingFolder}/Orders and import files in {WorkingFolder}/Import, each
	/// named {name}.xml.
	/// </summary>
	public class OrderFileStorage
	{
		private readonly string _ordersFolder;
		private readonly string _importFolder;

		public OrderFileStorage(string workingFolder)
		{
			_ordersFolder = Path.Combine(workingFolder, "Orders");
			_importFolder = Path.Combine(workingFolder, "Import");
		}

		public void SaveOrderFile(XmlDocument content, string name)
		{
			Save(_ordersFolder, content, name);
		}

		public void SaveImportFile(XmlDocument content, string name)
		{
			Save(_importFolder, content, name);
		}

		public IList<string> GetOrderFiles(int orderId, string extension)
		{
			return GetFiles(_ordersFolder, orderId, extension);
		}

		public IList<string> GetImportFiles(int orderId, string extension)
		{
			return GetFiles(_importFolder, orderId, extension);
		}

		private static void Save(string folder, XmlDocument content, string name)
		{
			// CreateDirectory does nothing when the folder exists, so the first save into a new
			// working folder still succeeds.
			Directory.CreateDirectory(folder);
			// The name gets .xml appended, and an existing file of that name is overwritten.
			content.Save(Path.Combine(folder, name + ".xml"));
		}

		private static IList<string> GetFiles(string folder, int orderId, string extension)
		{
			return Directory.Exists(folder)
				? Directory.GetFiles(folder, orderId + extension)
				: new string[0];
		}
	}
}
