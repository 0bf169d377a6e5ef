/*
 * Settings shared through the service; holds only the FTP log directory.
 */
namespace Selletec.ErpLink.Contracts
{
	public class CommonSettings
	{
		public string FtpLogDirectory { get; set; }
	}
}
