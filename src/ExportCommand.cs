/*
 * Exports one order that was downloaded earlier. Execute picks the stored files for the order and
 * loads the first as XML. Its files go through a FileSet to every configured target, and the order
 * may then be confirmed with the service. The order ID comes from the command-line filter, or else
 * the configured filter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Xsl;

using Selletec.ErpLink.Contracts;
using Selletec.ErpLink.Properties;

namespace Selletec.ErpLink.FileExport
{
	public class ExportCommand : ICommand
	{
		private readonly Settings _settings;
		private readonly OrderFileStorage _storage;
		private readonly string _xsltFile;
		private readonly string _externalNumber;
		private readonly bool _confirmOrders;
		private readonly int _orderId;

		public ExportCommand(CommandLineArguments arguments, Settings settings)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}

			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			_orderId = GetOrderId(arguments, settings);
			_xsltFile = arguments.XsltFile;

			_settings = settings;
			_externalNumber = arguments.ExternalNumber;
			_confirmOrders = arguments.ConfirmOrders;

			_storage = new OrderFileStorage(arguments.WorkingFolder);
		}

		public void Execute()
		{
			// When the service returns a transform for the XSLT argument, import files are read
			// from storage instead of raw order files.
			IList<string> orderFiles = ServiceAgent.Current.GetTransform(_xsltFile) == null
				? _storage.GetOrderFiles(_orderId, ".xml")
				: _storage.GetImportFiles(_orderId, ".xml");

			// With no stored file, nothing is exported and no confirmation is sent.
			if (orderFiles.Count == 0)
			{
				return;
			}

			// Only the first matching file is exported.
			Export(orderFiles.First());
		}

		private void Export(string file)
		{
			Console.WriteLine(Resources.Text_ExportingOrderFromFile, Path.GetFileName(file));
			Export(XDocument.Load(file), Convert.ToString(_orderId));
			// Confirmation comes after export, so it is skipped if any target throws.
			ConfirmOrder(_orderId);
			Console.WriteLine(Resources.Text_ExportComplete);
		}

		private void Export(XDocument content, string batchName)
		{
			var exportSet = new FileSet(content, batchName);
			// Targets run in configured order, and an exception from one stops the rest.
			_settings.Targets.ForEach(t => t.Export(exportSet.Files, _settings));
		}

		private void ConfirmOrder(int orderId)
		{
			if (_confirmOrders == false)
			{
				return;
			}

			string externalOrderCode = _externalNumber
				?? String.Format(CultureInfo.InvariantCulture, "Exported {0:d}", DateTime.Today);

			var command = new ConfirmOrderImportCommand
			{
				OrderId = orderId,
				ExternalOrderCode = externalOrderCode,
				UpdateOrderStatus = _settings.UpdateOrderStatus,
				ExportJobId = _settings.ExportJobId
			};

			ServiceAgent.Current.ConfirmOrderImport(command);
		}

		internal static int GetOrderId(CommandLineArguments arguments, Settings settings)
		{
			FilterSettings filter = arguments.Filter ?? settings.Filter;

			if (filter.OrderId.HasValue == false)
			{
				throw new InvalidOperationException("Order is not specified.");
			}

			return filter.OrderId.Value;
		}
	}
}
