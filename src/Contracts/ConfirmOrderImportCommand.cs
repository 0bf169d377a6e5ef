/*
 * Body of the ConfirmOrderImport call; Json.NET sends these property names as keys.
 */
namespace Selletec.ErpLink.Contracts
{
	public class ConfirmOrderImportCommand
	{
		public int OrderId { get; set; }

		public string ExternalOrderCode { get; set; }

		public bool UpdateOrderStatus { get; set; }

		public int? ExportJobId { get; set; }
	}
}
