// Stand-in for the integration service (one JSON POST a method) and for the ERP report service (a
// SOAP call at /report), working on a data folder:
//   orders/{id}.xml        one order each; an order with confirmed/{id}.json is no longer found
//   transforms/{name}      stylesheets
//   CommonSettings.json    the shared settings
//   report.json            the report's User, Password and OrdNo rows (shop order id -> ERP order number)
// Confirmations go to confirmed/{id}.json, import successes to imports/{id}.json.
// Start: dotnet run --project stubs/Services -- DATA_FOLDER [PREFIX]
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

public class StandIn
{
	private static readonly XNamespace _soap = "http://schemas.xmlsoap.org/soap/envelope/";
	private static readonly XNamespace _tempuri = "http://tempuri.org/";
	private readonly HttpListener _listener = new HttpListener();
	private readonly string _data;

	public StandIn(string dataFolder, string prefix)
	{
		_data = dataFolder;
		_listener.Prefixes.Add(prefix);
	}

	public static void Main(string[] args)
	{
		new StandIn(args[0], args.Length > 1 ? args[1] : "http://localhost:8731/").Start();
		Console.WriteLine("Listening; Ctrl+C stops.");
		Thread.Sleep(Timeout.Infinite);
	}

	public void Start()
	{
		_listener.Start();
		Task.Run(() =>
		{
			while (_listener.IsListening)
			{
				Handle(_listener.GetContext());
			}
		});
	}

	public void Stop()
	{
		_listener.Close();
	}

	private void Handle(HttpListenerContext context)
	{
		string body = new StreamReader(context.Request.InputStream).ReadToEnd();
		string method = context.Request.Url.AbsolutePath.Trim('/');
		string answer;
		try
		{
			answer = method == "report" ? Report(context, body) : Call(method, JsonNode.Parse(body), body);
		}
		catch (Exception e)
		{
			context.Response.StatusCode = 500;
			answer = e.Message;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer);
		context.Response.OutputStream.Write(bytes);
		context.Response.Close();
	}

	private string Call(string method, JsonNode request, string body)
	{
		switch (method)
		{
			case "GetOrderKeys":
				int? orderId = (int?)request?["OrderId"];
				IEnumerable<int> ids = Directory.GetFiles(Path.Combine(_data, "orders"), "*.xml")
					.Select(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
					.Order();
				return JsonSerializer.Serialize(orderId.HasValue
					? ids.Where(id => id == orderId)
					: ids.Where(id => !File.Exists(Path.Combine(_data, "confirmed", id + ".json"))));
			case "GetOrderDocument":
				var orders = new XElement("Orders", request.AsArray().Select(id => XElement.Load(Path.Combine(_data, "orders", id + ".xml"))));
				return JsonSerializer.Serialize(orders.ToString());
			case "ConfirmOrderImport":
				return Record("confirmed", (int)request["OrderId"], body);
			case "OrderImportSuccess":
				return Record("imports", (int)request["orderId"], body);
			case "GetCommonSettings":
				return File.ReadAllText(Path.Combine(_data, "CommonSettings.json"));
			case "GetTransform":
				string path = Path.Combine(_data, "transforms", (string)request ?? "");
				return JsonSerializer.Serialize(File.Exists(path) ? File.ReadAllText(path) : null);
			default:
				throw new InvalidOperationException("Unknown method " + method);
		}
	}

	private string Record(string folder, int orderId, string body)
	{
		Directory.CreateDirectory(Path.Combine(_data, folder));
		File.WriteAllText(Path.Combine(_data, folder, orderId + ".json"), body);
		return "null";
	}

	/// <summary>
	/// Answers GetReportData with the OrdNo rows of the asked CsOrdNo, or 401 where the Basic
	/// credentials are not the data's.
	/// </summary>
	private string Report(HttpListenerContext context, string body)
	{
		JsonNode report = JsonNode.Parse(File.ReadAllText(Path.Combine(_data, "report.json")));
		string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(report["User"] + ":" + report["Password"]));
		if (context.Request.Headers["Authorization"] != "Basic " + credentials)
		{
			context.Response.StatusCode = 401;
			context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"report\"");
			return "";
		}

		string csOrdNo = XDocument.Parse(body).Descendants()
			.Where(e => e.Name.LocalName == "Parameter" && e.Elements().First(n => n.Name.LocalName == "Name").Value == "CsOrdNo")
			.Select(e => e.Elements().First(v => v.Name.LocalName == "Value").Value)
			.FirstOrDefault();
		string ordNo = (string)report["OrdNo"][csOrdNo ?? ""];
		var dataSet = new XElement("DataSet", ordNo == null ? null : new XElement("Table1", new XElement("OrdNo", ordNo)));

		context.Response.ContentType = "text/xml; charset=utf-8";
		return new XElement(_soap + "Envelope", new XElement(_soap + "Body",
			new XElement(_tempuri + "GetReportDataResponse", new XElement(_tempuri + "GetReportDataResult", dataSet.ToString())))).ToString();
	}
}
