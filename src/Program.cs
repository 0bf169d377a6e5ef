/*
 * Entry point. It configures logging, parses the arguments, loads Settings.xml from the working
 * folder, points the shared ServiceAgent at the ServiceUrl app setting, and runs the command the
 * arguments name. Any exception, from a bad argument or missing settings file to a failed command,
 * is printed, logged and turned into exit code 1; success returns 0.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;

using log4net;
using log4net.Config;
using Selletec.ErpLink.Properties;

namespace Selletec.ErpLink.FileExport
{
	public class Program
	{
		public static int Main(string[] args)
		{
			XmlConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly));
			// Targets may name code-page encodings such as windows-1252.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

			try
			{
				var arguments = new CommandLineArguments(args);
				Settings settings = Settings.Load(Path.Combine(arguments.WorkingFolder, "Settings.xml"));
				// Must be set before Execute, since commands reach the service only through
				// ServiceAgent.Current.
				ServiceAgent.Current = new ServiceAgent(ConfigurationManager.AppSettings["ServiceUrl"]);

				CreateCommand(arguments, settings).Execute();
				return 0;
			}
			catch (Exception ex)
			{
				Console.WriteLine(Resources.Text_ErrorMessage, ex.Message);
				_log.Error(ex);
				return 1;
			}
		}

		private static ICommand CreateCommand(CommandLineArguments arguments, Settings settings)
		{
			switch (arguments.Command)
			{
				case "get":
					return new GetCommand(arguments, settings);
				case "export":
					return new ExportCommand(arguments, settings);
				case "confirm":
					return new ConfirmCommand(arguments, settings);
				case "transform":
					return new TransformCommand(arguments, settings);
				default:
					// An unknown or missing command throws with the usage text as its message,
					// which the catch above prints.
					throw new ArgumentException(Resources.Text_Usage);
			}
		}

		private static readonly ILog _log = Logger.Get<Program>();
	}
}
