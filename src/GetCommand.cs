/*
 * Downloads the orders that match the filter. Execute asks the service for matching order keys and
 * reports the count. It splits the keys into batches and saves each batch's order document to
 * working storage under the batch name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Selletec.ErpLink.Properties;

namespace Selletec.ErpLink.FileExport
{
	public class GetCommand : ICommand
	{
		private readonly Settings _settings;
		private readonly OrderFileStorage _storage;
		private readonly FilterSettings _filter;

		public GetCommand(CommandLineArguments arguments, Settings settings)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}

			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			_settings = settings;
			_storage = new OrderFileStorage(arguments.WorkingFolder);
			// A command-line filter replaces the configured filter entirely.
			_filter = arguments.Filter ?? settings.Filter;
		}

		public void Execute()
		{
			IList<int> orderKeys = ServiceAgent.Current.GetOrderKeys(_filter);

			Dialogs.ReportBatchSize(orderKeys);
			// With zero keys, Execute stops after the count is reported.
			if (orderKeys.Count == 0)
			{
				return;
			}

			IEnumerable<Batch> batches = GetBatches(orderKeys);

			DownloadBatches(batches);
		}

		private IEnumerable<Batch> GetBatches(IEnumerable<int> orderKeys)
		{
			return Batch.Split(orderKeys, _settings.MultipleOrdersPerFile);
		}

		private void DownloadBatches(IEnumerable<Batch> batches)
		{
			// Each batch is handled on its own: a failure is printed and logged, and the loop
			// moves on to the next batch.
			foreach (Batch batch in batches)
			{
				try
				{
					DownloadBatch(batch);
				}
				catch (Exception ex)
				{
					Console.WriteLine();
					Console.WriteLine(Resources.Text_ErrorMessage, ex.Message);
					_log.Error(ex);
				}
			}
		}

		private void DownloadBatch(Batch batch)
		{
			// Written without a newline so that OK finishes the same console line after the save.
			Console.Write(Resources.Text_DownloadBatch, batch);

			XmlDocument content = ServiceAgent.Current.GetOrderDocument(batch.OrderKeys);
			_storage.SaveOrderFile(content, batch.Name);

			Console.WriteLine(Resources.Text_Ok);
		}

		private static readonly log4net.ILog _log = Logger.Get<GetCommand>();
	}
}
