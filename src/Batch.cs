/*
 * Groups order keys into download batches. Each order gets its own batch named by its key, or all
 * orders share one batch named by the current timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selletec.ErpLink.FileExport
{
	internal class Batch
	{
		public string Name { get; set; }

		public List<int> OrderKeys { get; set; }

		public Batch(string name, List<int> orderKeys)
		{
			if (String.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			if (orderKeys == null)
			{
				throw new ArgumentNullException("orderKeys");
			}

			Name = name;
			OrderKeys = orderKeys;
		}

		public static IEnumerable<Batch> Split(IEnumerable<int> orderKeys, bool asSingleBatch)
		{
			// Keys 5 and 7 give batches named 5 and 7 when asSingleBatch is false, or one
			// timestamp-named batch holding both.
			return !asSingleBatch
				? CreateMultiple(orderKeys)
				: CreateOne(orderKeys);
		}

		public override string ToString()
		{
			return OrderKeys.Count == 1
				? String.Format("Order #{0}", OrderKeys[0])
				: String.Format("{0} orders", OrderKeys.Count);
		}

		private static IEnumerable<Batch> CreateMultiple(IEnumerable<int> orderKeys)
		{
			return orderKeys.Select(orderId => new Batch
				(
					Convert.ToString(orderId),
					new List<int> { orderId }
				));
		}

		/// <summary>
		/// As an iterator, this takes the timestamp and the key list only when the result is first
		/// enumerated.
		/// </summary>
		private static IEnumerable<Batch> CreateOne(IEnumerable<int> orderKeys)
		{
			yield return new Batch
				(
					DateTime.Now.ToString("yyyyMMddHHmmss"),
					orderKeys.ToList()
				);
		}
	}
}
