/*
 * Filter posted to GetOrderKeys; OrderId stays null unless one order is chosen.
 */
namespace Selletec.ErpLink.FileExport
{
	public class FilterSettings
	{
		public int? OrderId { get; set; }
	}
}
