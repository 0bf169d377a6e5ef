/*
 * Turns FileExport's command-line words into options. Each word is split at its first colon only,
 * so "-folder:C:\x" keeps "C:\x". Any word that is not a known switch, including an unknown one,
 * becomes the command, and the last such word wins.
 */
using System;

namespace Selletec.ErpLink.FileExport
{
	/// <summary>
	/// FileExport COMMAND [-folder:PATH] [-order:ID] [-xslt:NAME] [-number:TEXT] [-confirm]
	/// </summary>
	public class CommandLineArguments
	{
		public string Command { get; set; }

		public string WorkingFolder { get; set; } = Environment.CurrentDirectory;

		public FilterSettings Filter { get; set; }

		public string XsltFile { get; set; }

		public string ExternalNumber { get; set; }

		public bool ConfirmOrders { get; set; }

		public CommandLineArguments(string[] args)
		{
			foreach (string arg in args)
			{
				string[] parts = arg.Split(new[] { ':' }, 2);
				switch (parts[0])
				{
					case "-folder":
						WorkingFolder = parts[1];
						break;
					case "-order":
						// Filter stays null unless -order is given. A non-numeric id makes
						// int.Parse throw FormatException, which Main reports.
						Filter = new FilterSettings { OrderId = int.Parse(parts[1]) };
						break;
					case "-xslt":
						XsltFile = parts[1];
						break;
					case "-number":
						ExternalNumber = parts[1];
						break;
					case "-confirm":
						ConfirmOrders = true;
						break;
					default:
						Command = arg;
						break;
				}
			}
		}
	}
}
