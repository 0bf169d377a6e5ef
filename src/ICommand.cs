/*
 * One FileExport command; Program builds one from the arguments and runs Execute once.
 */
namespace Selletec.ErpLink.FileExport
{
	public interface ICommand
	{
		void Execute();
	}
}
