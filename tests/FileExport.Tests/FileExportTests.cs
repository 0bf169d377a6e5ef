using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selletec.ErpLink.FileExport.Tests
{
	/// <summary>
	/// Each test runs FileExport in an empty working folder against the stand-in, served at the
	/// App.config address on a copy of its sample data.
	/// </summary>
	public class FileExportTests : IDisposable
	{
		private readonly string _data = NewFolder();
		private readonly string _work = NewFolder();
		private readonly StandIn _standIn;

		public FileExportTests()
		{
			// The sample data sits five folders above the test output, under stubs/Services/data.
			// Each file is copied with its relative path, so a test can change the data without
			// touching the sample.
			string sample = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Services/data");
			foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(_data, Path.GetRelativePath(sample, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				System.IO.File.Copy(file, target);
			}
			// Every test starts a listener on the same address, which is why Dispose must stop it
			// before the next test begins.
			_standIn = new StandIn(_data, ConfigurationManager.AppSettings["ServiceUrl"]);
			_standIn.Start();
		}

		public void Dispose()
		{
			_standIn.Stop();
		}

		[Fact]
		public void GetWritesOneOrderFileAnOrder()
		{
			var (code, output) = Run("", "get");

			Assert.Equal(0, code);
			// The sample data yields two orders; the name Bjørn checks that non-ASCII text
			// survives the trip.
			Assert.Contains("Found 2 order(s).", output);
			Assert.Contains("Bjørn", Read("Orders/1001.xml"));
			Assert.Contains("<Id>1002</Id>", Read("Orders/1002.xml"));
		}

		[Fact]
		public void GetWithMultipleOrdersPerFileWritesOneFileHoldingAll()
		{
			Run("<MultipleOrdersPerFile>true</MultipleOrdersPerFile>", "get");

			string file = Assert.Single(Directory.GetFiles(Path.Combine(_work, "Orders")));
			// A file holding several orders is named by a 14-digit time stamp instead of an order
			// id.
			Assert.Matches(@"^\d{14}\.xml$", Path.GetFileName(file));
			Assert.Equal(2, XDocument.Load(file).Root.Elements("Order").Count());
		}

		[Fact]
		public void GetWithAnOrderGetsThatOrderAlone()
		{
			Run("", "get", "-order:1002");

			Assert.Equal("1002.xml", Path.GetFileName(Assert.Single(Directory.GetFiles(Path.Combine(_work, "Orders")))));
		}

		[Fact]
		public void GetGoesOnPastAFailedBatch()
		{
			// The malformed order 1000 fails its own batch. The error is printed, yet the other
			// two orders are still written and the exit code stays 0.
			System.IO.File.WriteAllText(Path.Combine(_data, "orders/1000.xml"), "<Order>");

			var (code, output) = Run("", "get");

			Assert.Equal(0, code);
			Assert.Contains("Error: ", output);
			Assert.Equal(2, Directory.GetFiles(Path.Combine(_work, "Orders")).Length);
		}

		[Fact]
		public void ExportWritesTheOrderInEachTargetsEncodingAndConfirmsIt()
		{
			Run("", "get");
			Directory.CreateDirectory(Path.Combine(_work, "Latin"));
			Directory.CreateDirectory(Path.Combine(_work, "Utf"));

			// Each Folder target carries its own encoding; the second target gives none and is
			// expected in UTF-8.
			var (code, _) = Run("<Targets><Folder encoding=\"iso-8859-1\">" + _work + "/Latin/</Folder><Folder>" + _work + "/Utf/</Folder></Targets>",
				"export", "-order:1001", "-confirm");

			Assert.Equal(0, code);
			string latin = System.IO.File.ReadAllText(Path.Combine(_work, "Latin/1001.xml"), Encoding.Latin1);
			Assert.StartsWith("<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>", latin);
			Assert.Contains("Bjørn", latin);
			Assert.Contains("encoding=\"utf-8\"?>", Read("Utf/1001.xml"));
			Assert.Contains("Bjørn", Read("Utf/1001.xml"));
			// After -confirm the exported order is no longer found, which leaves one of the two.
			Assert.Contains("Found 1 order(s).", Run("", "get").Output);
		}

		[Fact]
		public void ExportOfAnOrderWithNoFileDoesNothing()
		{
			// Order 1002 has no saved file because get was not run. Nothing is written or
			// confirmed, yet the exit code is 0.
			Assert.Equal(0, Run(FolderTarget(), "export", "-order:1002", "-confirm").Code);

			Assert.Empty(Directory.GetFiles(Path.Combine(_work, "Out")));
			Assert.False(Directory.Exists(Path.Combine(_data, "confirmed")));
		}

		[Fact]
		public void ExportSendsTheOrderToFtpAndSftpAndLogsEachSession()
		{
			string logs = NewFolder();
			// Sixteen dated log folders exist before the export; it is expected to remove the
			// oldest, 2000-01-01, and keep the others.
			for (int day = 1; day <= 16; day++)
			{
				Directory.CreateDirectory(Path.Combine(logs, "2000-01-" + day.ToString("00")));
			}
			System.IO.File.WriteAllText(Path.Combine(_data, "CommonSettings.json"), "{ \"FtpLogDirectory\": \"" + logs + "\" }");
			Run("", "get", "-order:1001");

			var (code, _) = Run("<Targets>" + FtpTarget("Ftp", "localhost:2121", "secret", "iso-8859-1") + FtpTarget("Sftp", "localhost:2222", "secret") + "</Targets>",
				"export", "-order:1001");

			Assert.Equal(0, code);
			Assert.Contains("Bjørn", System.IO.File.ReadAllText(Environment.GetEnvironmentVariable("FTP_ROOT") + "/out/1001.xml", Encoding.Latin1));
			Assert.Contains("Bjørn", System.IO.File.ReadAllText(Environment.GetEnvironmentVariable("SFTP_ROOT") + "/out/1001.xml"));
			Assert.False(Directory.Exists(Path.Combine(logs, "2000-01-01")));
			Assert.True(Directory.Exists(Path.Combine(logs, "2000-01-02")));
			// Sessions are logged under today's date and the settings' Email, one file per session
			// named by its time of day.
			string[] sessions = Directory.GetFiles(Path.Combine(logs, DateTime.Now.ToString("yyyy-MM-dd"), "shop@example.com"));
			Assert.Equal(2, sessions.Length);
			Assert.All(sessions, s => Assert.Matches(@"^\d{6}-\d{3}\.txt$", Path.GetFileName(s)));
			Assert.Contains("PutFile out/1001.xml", System.IO.File.ReadAllText(sessions[0]));
		}

		[Fact]
		public void ExportWithAWrongPasswordFailsAndLeavesTheOrderUnconfirmed()
		{
			Run("", "get", "-order:1001");

			// A rejected login ends the export with exit code 1 before any confirmation is
			// recorded.
			var (code, output) = Run("<Targets>" + FtpTarget("Ftp", "localhost:2121", "wrong") + "</Targets>", "export", "-order:1001", "-confirm");

			Assert.Equal(1, code);
			Assert.Contains("Error: ", output);
			Assert.False(Directory.Exists(Path.Combine(_data, "confirmed")));
		}

		[Theory]
		[InlineData("", "localhost:2121", "logDirectory")]
		[InlineData("shop@example.com", "", "Host")]
		public void AnFtpTargetRefusesAnEmptyEmailOrHost(string email, string host, string message)
		{
			Run("", "get", "-order:1001");

			// The Email written here comes before the one Run appends, and the test relies on it
			// being the one that takes effect.
			var (code, output) = Run("<Email>" + email + "</Email><Targets>" + FtpTarget("Ftp", host, "secret") + "</Targets>", "export", "-order:1001");

			Assert.Equal(1, code);
			Assert.Contains(message, output);
		}

		[Fact]
		public void ConfirmRecordsTheExternalNumberAndTheSettings()
		{
			const string settings = "<UpdateOrderStatus>true</UpdateOrderStatus><ExportJobId>7</ExportJobId>";

			Assert.Equal(0, Run(settings, "confirm", "-order:1002", "-confirm", "-number:ABC").Code);
			JObject confirmation = Confirmation(1002);
			Assert.Equal("ABC", (string)confirmation["ExternalOrderCode"]);
			Assert.True((bool)confirmation["UpdateOrderStatus"]);
			Assert.Equal(7, (int)confirmation["ExportJobId"]);

			// Without -number, the code sent is "Exported" plus today's date in MM/dd/yyyy, in the
			// invariant culture.
			Run(settings, "confirm", "-order:1002", "-confirm");
			Assert.Equal("Exported " + DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), (string)Confirmation(1002)["ExternalOrderCode"]);
		}

		[Theory]
		[InlineData("Order confirmation is disabled.", "confirm", "-order:1002")]
		[InlineData("Order is not specified.", "confirm", "-confirm")]
		public void ConfirmErrorsArePrinted(string message, params string[] args)
		{
			// Without -confirm, or without an order, confirm fails with exit code 1 and prints the
			// reason.
			var (code, output) = Run("", args);

			Assert.Equal(1, code);
			Assert.Contains("Error: " + message, output);
		}

		[Fact]
		public void TransformMakesTheImportFileThatExportSends()
		{
			Run("", "get", "-order:1001");

			Assert.Equal(0, Run("", "transform", "-order:1001", "-xslt:fixed-width.xslt").Code);
			Assert.Equal(0, Run(FolderTarget(), "export", "-order:1001", "-xslt:fixed-width.xslt").Code);

			// Export sends the import file, not the order XML, as Out/1001.txt; 50001 is also
			// recorded as the order's import success.
			Assert.Equal("1   50001     20240107 01 7 A-100     2   \n", Read("Out/1001.txt"));
			Assert.Equal("50001", (string)JObject.Parse(System.IO.File.ReadAllText(Path.Combine(_data, "imports/1001.json")))["clientOrderId"]);
		}

		[Fact]
		public void TransformWithAnUnknownStylesheetWritesNothingAndExportSendsTheOrder()
		{
			Run("", "get", "-order:1001");

			var (code, output) = Run("", "transform", "-order:1001", "-xslt:missing.xslt");
			// The failed transform leaves no Import folder, so export sends the order XML instead.
			Run(FolderTarget(), "export", "-order:1001", "-xslt:missing.xslt");

			Assert.Equal(1, code);
			Assert.Contains("Error: Transform is not found.", output);
			Assert.False(Directory.Exists(Path.Combine(_work, "Import")));
			Assert.Contains("<Id>1001</Id>", Read("Out/1001.xml"));
		}

		[Fact]
		public void CommonExtensionFormatsPadsSplitsAndCounts()
		{
			var common = new CommonExtension();

			// 2024-01-07 is a Sunday, shown as week 01 day 7; the next day starts week 02 as day
			// 1.
			Assert.Equal("01 7|02 1", common.FormatDate("2024-01-07", "{WW} {D}") + "|" + common.FormatDate("2024-01-08", "{WW} {D}"));
			// PadRight pads to the width and turns a blank string into spaces; with false it cuts
			// an overlong string, and without it an overlong string throws.
			Assert.Equal("ab  |    |abc", common.PadRight("ab", 4) + "|" + common.PadRight(" ", 4) + "|" + common.PadRight("abcdef", 3, false));
			Assert.Throws<InvalidOperationException>(() => common.PadRight("abcdef", 3));
			Assert.Equal(new[] { "AB", "CD", "E" }, common.Split("ABCDE", 2).Cast<XPathNavigator>().Select(n => n.Value));
			// Expected: the two increases return 1 and then 2, GetIndex then reads 3, and
			// ClearIndex gives 1 again.
			Assert.Equal(new[] { 1, 2, 3, 1 }, new[] { common.GetIncreasedIndex(), common.GetIncreasedIndex(), common.GetIndex(), common.ClearIndex() });
		}

		[Fact]
		public void VismaBusinessExtensionGivesEmptyForAMissingOrderOrAWrongPasswordAndSavesNoEmptyId()
		{
			var erp = new VismaBusinessExtension();

			// Order 1002 has no ERP number in the report data, and a wrong password gets 401; both
			// must give an empty string, not an exception.
			Assert.Equal("", erp.FetchOrderNumber("1002", "OrderNumbers", "erp", "secret", "1", "0"));
			Assert.Equal("", erp.FetchOrderNumber("1001", "OrderNumbers", "erp", "wrong", "1", "0"));
			// An empty id is not saved and gives false.
			Assert.False(erp.SaveOrderNumber(1001, ""));
		}

		private (int Code, string Output) Run(string settings, params string[] args)
		{
			// Every run rewrites Settings.xml, with the fixed Email placed after the test's own
			// settings.
			System.IO.File.WriteAllText(Path.Combine(_work, "Settings.xml"), "<Settings>" + settings + "<Email>shop@example.com</Email></Settings>");
			var output = new StringWriter();
			// Console output is redirected so each run's text can be checked.
			Console.SetOut(output);
			// The appended -folder runs the program in this test's working folder.
			int code = Program.Main(args.Append("-folder:" + _work).ToArray());
			return (code, output.ToString());
		}

		private string FolderTarget()
		{
			Directory.CreateDirectory(Path.Combine(_work, "Out"));
			return "<Targets><Folder>" + _work + "/Out/</Folder></Targets>";
		}

		private static string FtpTarget(string element, string host, string password, string encoding = "utf-8")
		{
			return $"<{element} encoding=\"{encoding}\"><Host>{host}</Host><Username>fileexport</Username><Password>{password}</Password><TargetFolder>out</TargetFolder></{element}>";
		}

		private string Read(string path)
		{
			return System.IO.File.ReadAllText(Path.Combine(_work, path));
		}

		private JObject Confirmation(int orderId)
		{
			return JObject.Parse(System.IO.File.ReadAllText(Path.Combine(_data, "confirmed", orderId + ".json")));
		}

		private static string NewFolder()
		{
			// Each call gives a new, uniquely named temp folder with the fileexport prefix.
			return Directory.CreateTempSubdirectory("fileexport").FullName;
		}
	}
}
