/*
 * Writes the count of order keys to the console through the Text_BatchSize format.
 */
using System;
using System.Collections.Generic;

using Selletec.ErpLink.Properties;

namespace Selletec.ErpLink.FileExport
{
	public static class Dialogs
	{
		public static void ReportBatchSize(IList<int> orderKeys)
		{
			Console.WriteLine(Resources.Text_BatchSize, orderKeys.Count);
		}
	}
}
