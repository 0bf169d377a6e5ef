namespace Selletec.ErpLink.FileExport
{
	/// <summary>
	/// SFTP; the default port is 22 unless the host gives one.
	/// </summary>
	public class SftpTarget : BaseFtpTarget
	{
		protected override bool Sftp => true;
	}
}
