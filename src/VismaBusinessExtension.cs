/*
 * XSLT extension that looks up an order number through a report web service and records a returned
 * number with the order service.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;

using Selletec.ErpLink.FileExport.External.VismaBusinessWS;

using Parameter = Selletec.ErpLink.FileExport.External.VismaBusinessWS.Parameter;


namespace Selletec.ErpLink.FileExport
{
	public class VismaBusinessExtension
	{
		public string FetchOrderNumber(
			string orderId,
			string reportName,
			string username,
			string password,
			string clientId,
			string parentClientId)
		{
			var fetchParameters = new[]
			{
				new Parameter {Name = "CsOrdNo", Value = orderId}
			};

			var client = new ReportExternalClient
			{
				ClientCredentials =
				{
					UserName =
					{
						UserName = username,
						Password = password
					}
				}
			};
			try
			{
				// The report is requested as XML with the order ID passed as CsOrdNo, and the
				// first DataSet/Table1/OrdNo element holds the number.
				string response = client.GetReportData(clientId, parentClientId, reportName, OutputFormat.XML, fetchParameters, "NO");
				string ordNo = (string) XDocument.Parse(response).XPathSelectElement("DataSet/Table1/OrdNo");
				_log.Debug(!string.IsNullOrEmpty(ordNo)
					? "VismaBusiness.FetchOrderNumber(CsOrdNo=" + orderId + ") = " + ordNo
					: "VismaBusiness.FetchOrderNumber(CsOrdNo=" + orderId + ") response:\n " + response);
				client.Close();
				// A missing element gives an empty string, the same as a failure, so a stylesheet
				// only needs to test for empty.
				return ordNo ?? string.Empty;
			}
			catch (Exception e)
			{
				// Abort is used instead of Close after an error, since Close can throw on a
				// faulted channel.
				client.Abort();
				_log.Warn("VismaBusiness.FetchOrderNumber(CsOrdNo=" + orderId + ")", e);
				return string.Empty;
			}
		}

		public bool SaveOrderNumber(int orderId, string clientOrderId)
		{
			// An empty number is not recorded and returns false to the stylesheet.
			if (string.IsNullOrEmpty(clientOrderId))
				return false;

			ServiceAgent.Current.OrderImportSuccess(orderId, clientOrderId, false);
			return true;
		}

		private static readonly log4net.ILog _log = Logger.Get<VismaBusinessExtension>();
	}
}
