/*
 * Marks one order as imported. The constructor checks its inputs and takes the order ID from the
 * command-line filter or the configured one. Execute then sends a confirmation to the service and
 * prints OK.
 */
using System;
using System.Globalization;

using Selletec.ErpLink.Contracts;
using Selletec.ErpLink.Properties;

namespace Selletec.ErpLink.FileExport
{
	public class ConfirmCommand : ICommand
	{
		private readonly Settings _settings;
		private readonly string _externalNumber;
		private readonly int _orderId;

		public ConfirmCommand(CommandLineArguments arguments, Settings settings)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}

			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			// Confirmation must be requested on the command line, or construction fails.
			if (arguments.ConfirmOrders == false)
			{
				throw new InvalidOperationException("Order confirmation is disabled.");
			}

			_orderId = GetOrderId(arguments, settings);

			_settings = settings;
			_externalNumber = arguments.ExternalNumber;
		}

		public void Execute()
		{
			// Without an external number, the code becomes Exported plus today's short date in
			// invariant culture.
			string externalOrderCode = _externalNumber
				 ?? String.Format(CultureInfo.InvariantCulture, "Exported {0:d}", DateTime.Today);

			var command = new ConfirmOrderImportCommand
			{
				OrderId = _orderId,
				ExternalOrderCode = externalOrderCode,
				UpdateOrderStatus = _settings.UpdateOrderStatus,
				ExportJobId = _settings.ExportJobId
			};

			ServiceAgent.Current.ConfirmOrderImport(command);
			Console.WriteLine(Resources.Text_Ok);
		}

		private static int GetOrderId(CommandLineArguments arguments, Settings settings)
		{
			// A command-line filter replaces the configured one entirely; the two are not merged.
			FilterSettings filter = arguments.Filter ?? settings.Filter;

			if (filter.OrderId.HasValue == false)
			{
				throw new InvalidOperationException("Order is not specified.");
			}

			return filter.OrderId.Value;
		}
	}
}
