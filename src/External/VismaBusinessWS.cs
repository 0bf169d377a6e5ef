/*
 * Declares the WCF contract of the report service's GetReportData operation and a client that
 * forwards each call unchanged over its channel. The client reads its address from app settings
 * when it is constructed, so a missing ReportServiceUrl makes EndpointAddress throw there.
 */
using System.Configuration;
using System.ServiceModel;

namespace Selletec.ErpLink.FileExport.External.VismaBusinessWS
{
	public enum OutputFormat
	{
		XML
	}

	public class Parameter
	{
		public string Name { get; set; }

		public string Value { get; set; }
	}

	[ServiceContract]
	public interface IReportExternal
	{
		[OperationContract]
		string GetReportData(string clientId, string parentClientId, string reportName, OutputFormat outputFormat, Parameter[] parameters, string language);
	}

	/// <summary>
	/// Client of the ERP report service at the ReportServiceUrl app setting; the user name and
	/// password go with each call (HTTP Basic).
	/// </summary>
	public class ReportExternalClient : ClientBase<IReportExternal>, IReportExternal
	{
		public ReportExternalClient()
			: base(CreateBinding(), new EndpointAddress(ConfigurationManager.AppSettings["ReportServiceUrl"]))
		{
		}

		public string GetReportData(string clientId, string parentClientId, string reportName, OutputFormat outputFormat, Parameter[] parameters, string language)
		{
			return Channel.GetReportData(clientId, parentClientId, reportName, outputFormat, parameters, language);
		}

		private static BasicHttpBinding CreateBinding()
		{
			var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
			binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
			return binding;
		}
	}
}
