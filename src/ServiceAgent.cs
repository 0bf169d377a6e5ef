/*
 * Wraps each integration-service method as a blocking call. Post serializes the request with
 * Json.NET, posts it, and returns the raw response text, which each method deserializes as it
 * needs. Current holds the instance that Program sets and the commands use.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Xml;

using Newtonsoft.Json;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink.FileExport
{
	/// <summary>
	/// Client of the integration service: one JSON POST to {ServiceUrl}{method} a call.
	/// </summary>
	public class ServiceAgent
	{
		/// <summary>
		/// One HttpClient is shared by every instance and every call.
		/// </summary>
		private static readonly HttpClient _client = new HttpClient();
		private readonly string _serviceUrl;

		public static ServiceAgent Current { get; set; }

		public ServiceAgent(string serviceUrl)
		{
			_serviceUrl = serviceUrl;
		}

		public IList<int> GetOrderKeys(FilterSettings filter)
		{
			return JsonConvert.DeserializeObject<List<int>>(Post("GetOrderKeys", filter));
		}

		public XmlDocument GetOrderDocument(List<int> orderKeys)
		{
			var document = new XmlDocument();
			// The service returns the order XML as a JSON string, so it is decoded first and then
			// parsed. Malformed XML throws XmlException.
			document.LoadXml(JsonConvert.DeserializeObject<string>(Post("GetOrderDocument", orderKeys)));
			return document;
		}

		public void ConfirmOrderImport(ConfirmOrderImportCommand command)
		{
			Post("ConfirmOrderImport", command);
		}

		public void OrderImportSuccess(int orderId, string clientOrderId, bool updateOrderStatus)
		{
			Post("OrderImportSuccess", new { orderId, clientOrderId, updateOrderStatus });
		}

		public string GetCommonSettings()
		{
			// Returns the JSON text unparsed. A null request is posted as the JSON literal null.
			return Post("GetCommonSettings", null);
		}

		public string GetTransform(string name)
		{
			return JsonConvert.DeserializeObject<string>(Post("GetTransform", name));
		}

		private string Post(string method, object request)
		{
			var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
			HttpResponseMessage response = _client.PostAsync(_serviceUrl + method, content).GetAwaiter().GetResult();
			// A non-success status throws HttpRequestException here, so callers never see an error
			// body.
			response.EnsureSuccessStatusCode();
			return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
		}
	}
}
