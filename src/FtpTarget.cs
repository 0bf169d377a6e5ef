/*
 * Export target that uploads over plain FTP, on port 21 unless Host names another.
 */
namespace Selletec.ErpLink.FileExport
{
	public class FtpTarget : BaseFtpTarget
	{
		protected override bool Sftp => false;
	}
}
